namespace TheInventoryManager.Extention
{
    using System;

    /// <summary>
    /// Photo result event arguments.
    /// </summary>
    public class PhotoResultEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public byte[] Image { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TheInventoryManager.Extention.PhotoResultEventArgs"/> success.
        /// </summary>
        /// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
        public bool Success { get; private set; }

        /// <summary>
        /// Gets the x coordinate.
        /// </summary>
        /// <value>The x coordinate.</value>
        public double X { get; private set; }

        /// <summary>
        /// Gets the y coordinate.
        /// </summary>
        /// <value>The y coordinate.</value>
        public double Y { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.PhotoResultEventArgs"/> class.
        /// </summary>
        public PhotoResultEventArgs()
        {
            // Image stays null and Width and Height stay 0 here. Note that 0 is not the -1 the
            // camera setters use for an unknown size.
            this.Success = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.PhotoResultEventArgs"/> class.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public PhotoResultEventArgs(double x, double y)
        {
            // Success stays false for a focus position. Only the event it arrives on tells it
            // apart from a cancel.
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.PhotoResultEventArgs"/> class.
        /// </summary>
        /// <param name="isProcessStart">If set to <c>true</c> is process start.</param>
        public PhotoResultEventArgs(bool isProcessStart)
        {
            // Success is reused as a plain flag, for capture start or flash support. It says
            // nothing about a photo.
            this.Success = isProcessStart;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.PhotoResultEventArgs"/> class.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public PhotoResultEventArgs(byte[] image, int width, int height)
        {
            // Success is true whenever this constructor runs, even if the image is null or empty.
            this.Success = true;
            this.Image = image;
            this.Width = width;
            this.Height = height;
        }
    }
}
