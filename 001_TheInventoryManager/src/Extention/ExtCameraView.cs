namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext camera view.
    /// </summary>
    public class ExtCameraView : ContentView
    {
        public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);

        /// <summary>
        /// Occurs when on photo result.
        /// </summary>
        public event PhotoResultEventHandler OnPhotoResult;

        /// <summary>
        /// Sets the photo result.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetPhotoResult(byte[] image, int width = -1, int height = -1)
        {
            // Width and height default to -1 when the caller does not know them. Handlers should
            // treat negative sizes as unknown.
            if (OnPhotoResult != null)
            {
                OnPhotoResult(new PhotoResultEventArgs(image, width, height));
            }
        }

        /// <summary>
        /// Occurs when on capture process.
        /// </summary>
        public event PhotoResultEventHandler OnCaptureProcess;

        /// <summary>
        /// Sets the capture process.
        /// </summary>
        /// <param name="isProcessStart">If set to <c>true</c> is process start.</param>
        public void SetCaptureProcess(bool isProcessStart)
        {
            if (OnCaptureProcess != null)
            {
                // Success is reused as the start or stop flag. True means capture has begun and
                // false means it has ended; no image is attached.
                OnCaptureProcess(new PhotoResultEventArgs(isProcessStart));
            }
        }

        /// <summary>
        /// Cancel this instance.
        /// </summary>
        public void Cancel()
        {
            if (OnPhotoResult != null)
            {
                // Cancel reuses the photo-result event with Success false and a null Image.
                // Handlers must check Success first.
                OnPhotoResult(new PhotoResultEventArgs());
            }
        }

        /// <summary>
        /// Occurs when photo click.
        /// </summary>
        public event System.EventHandler PhotoClick;

        /// <summary>
        /// Takes the photo.
        /// </summary>
        public void TakePhoto()
        {
            if (PhotoClick != null)
            {
                PhotoClick(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when recall UI.
        /// </summary>
        public event System.EventHandler RecallUI;

        /// <summary>
        /// UIs the recall.
        /// </summary>
        /// <param name="isUpdate">If set to <c>true</c> is update.</param>
        public void UIRecall(bool isUpdate)
        {
            if (RecallUI != null)
            {
                RecallUI(isUpdate, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when flash change.
        /// </summary>
        public event System.EventHandler FlashChange;

        /// <summary>
        /// Changes the flash.
        /// </summary>
        /// <param name="opration">Opration.</param>
        public void ChangeFlash(int opration)
        {
            if (FlashChange != null)
            {
                // The flash operation code is passed boxed as the sender. Handlers must cast
                // sender back to int.
                FlashChange(opration, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when camera zoom.
        /// </summary>
        public event System.EventHandler CameraZoom;

        /// <summary>
        /// Zooms the texture ui.
        /// </summary>
        /// <param name="value">Value.</param>
        public void ZoomTextureUI(int value)
        {
            if (CameraZoom != null)
            {
                // The zoom value arrives boxed as the sender, so handlers cast sender to int.
                CameraZoom(value, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when on flash result.
        /// </summary>
        public event PhotoResultEventHandler OnFlashResult;

        /// <summary>
        /// Sets the flash result.
        /// </summary>
        /// <param name="isFlashSupported">If set to <c>true</c> is flash supported.</param>
        public void SetFlashResult(bool isFlashSupported)
        {
            if (OnFlashResult != null)
            {
                // Success reports whether the device supports flash here, not whether a photo
                // succeeded.
                OnFlashResult(new PhotoResultEventArgs(isFlashSupported));
            }
        }

        /// <summary>
        /// Occurs when updatetexture.
        /// </summary>
        public event System.EventHandler Updatetexture;

        /// <summary>
        /// Updates the camera texture.
        /// </summary>
        public void UpdateCameraTexture()
        {
            if (Updatetexture != null)
            {
                // The sender is a fresh object, not this view, so handlers cannot use it to
                // identify the source.
                Updatetexture(new object(), System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when on focus result.
        /// </summary>
        public event PhotoResultEventHandler OnFocusResult;

        /// <summary>
        /// Sets the focus result.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public void SetFocusResult(double x, double y)
        {
            if (OnFocusResult != null)
            {
                // The tap position is carried in X and Y. Success stays false, so handlers must
                // not read it as a failure.
                OnFocusResult(new PhotoResultEventArgs(x, y));
            }
        }


        /// <summary>
        /// Occurs when on focus new result.
        /// </summary>
        public event PhotoResultEventHandler OnFocusNewResult;

        /// <summary>
        /// Sets the focus new result.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public void SetFocusNewResult(double x, double y)
        {
            // This carries the same X and Y payload as OnFocusResult. Subscribers choose which of
            // the two events they listen to.
            this.OnFocusNewResult?.Invoke(new PhotoResultEventArgs(x, y));
        }
    }
}
