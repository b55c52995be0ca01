namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext camera page.
    /// </summary>
    public class ExtCameraPage : ContentPage
    {
        /// <summary>
        /// Handlers receive only the event arguments, with no sender.
        /// </summary>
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
            // With no subscribers, the captured image is dropped and nothing else is signalled.
            if (OnPhotoResult != null)
            {
                OnPhotoResult(new PhotoResultEventArgs(image, width, height));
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
                // The flash operation code is passed boxed as the sender argument. Handlers must
                // cast sender back to int to read it.
                FlashChange(opration, System.EventArgs.Empty);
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
                // The update flag travels as the boxed sender. EventArgs carries nothing.
                RecallUI(isUpdate, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancel this instance.
        /// </summary>
        public void Cancel()
        {
            // Cancel reuses the photo-result event with Success false and a null Image. Handlers
            // must check Success before touching Image.
            if (OnPhotoResult != null)
            {
                OnPhotoResult(new PhotoResultEventArgs());
            }
        }
    }
}
