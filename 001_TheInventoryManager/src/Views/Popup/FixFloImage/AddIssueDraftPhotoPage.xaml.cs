/*
 * Shows an issue-draft photo in a popup and lets the user store it on the device, hand it to
 * Dropbox, email it, or delete its draft media record. The photo bytes and ids come only from the
 * constructor, and OnAppearing draws the image. Each action that finishes closes the popup through
 * PopupService and then raises isRefresh with a sender string naming the outcome: "Device",
 * "Dropbox" (with the bytes in an EventPara), "Remove", or an empty string for a plain close.
 * Every handler catches its own exceptions and logs them through FileManager.SaveLog.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using PCLStorage;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using Acr.UserDialogs;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;

namespace TheInventoryManager.Views.Popup.FixFloImage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddIssueDraftPhotoPage : PopupPage, IDisposable
    {
        int inventoryId = 0;
        /// <summary>
        /// Identifies the draft media record that btnDelete_Clicked removes through
        /// issueDraftService.
        /// </summary>
        int issueDraftMediaId = 0;
        /// <summary>
        /// Raw image bytes, passed unchanged to display, device storage, email and the Dropbox
        /// event.
        /// </summary>
        byte[] photo = null;
        IssueDraftService issueDraftService = new IssueDraftService();
        public AddIssueDraftPhotoPage(int inventoryId, byte[] photo, int issueDraftMediaId)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.photo = photo;
            this.issueDraftMediaId = issueDraftMediaId;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Decodes the bytes into imgPhoto on each appearance; the fill options stretch the
            // view, and AspectFit keeps the whole image visible without cropping.
            Common.ByteToImage(photo, imgPhoto);
            imgPhoto.VerticalOptions = LayoutOptions.FillAndExpand;
            imgPhoto.HorizontalOptions = LayoutOptions.FillAndExpand;
            imgPhoto.Aspect = Aspect.AspectFit;
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open on an outside tap, so only the close controls
            // or an action dismiss it.
            return false;
        }
        /// <summary>
        /// Subscribers tell the outcome apart by the sender string, and the event is raised right
        /// after the popup closes.
        /// </summary>
        public event EventHandler isRefresh;
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                // An empty sender means the popup closed with no action taken.
                isRefresh(string.Empty, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        void DrpAttechment_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // Nothing happens until a destination is picked in drpAttechment.
                if (drpAttechment.SelectedIndex == -1)
                    return;
                if (drpAttechment.SelectedItem == "Device")
                {
                    // The file name is a 17-digit timestamp down to milliseconds, so repeated
                    // saves get distinct names in the "TimPhotos" folder; the popup closes only
                    // when StoreImageFile returns true.
                    if (await DependencyService.Get<IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo))
                    {
                        PopupService.ClosePopup();
                        isRefresh("Device", EventArgs.Empty);
                    }
                }
                else if (drpAttechment.SelectedItem == "Dropbox")
                {
                    PopupService.ClosePopup();
                    isRefresh("Dropbox", new EventPara { dropboxImage = photo });
                }
                else if (drpAttechment.SelectedItem == "Email")
                {
                    // Email leaves the popup open and raises no event.
                    DependencyService.Get<IEmailSend>().SendMail(photo);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh(string.Empty, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await btnStorePhone.ScaleTo(1, 100, Easing.Linear);
                // Same storage path as the "Device" choice in btnSave_Clicked, but this handler
                // also shows a success message once the file is stored.
                if (await DependencyService.Get<IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo))
                {
                    PopupService.ClosePopup();
                    isRefresh("Device", EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                // This handler and the other two direct-store buttons log the exception without
                // showing the user a message.
                string mssg = ex.Message;
            }
        }
        async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreMail.ScaleTo(1, 100, Easing.Linear);
                // Hands the bytes straight to the platform mail service, without closing the popup
                // or raising isRefresh.
                DependencyService.Get<IEmailSend>().SendMail(photo);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                string mssg = ex.Message;
            }
        }
        async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnStoreDropBox.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreDropBox.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                // The bytes travel to the subscriber inside EventPara, and the upload itself is
                // left to whoever handles "Dropbox".
                isRefresh("Dropbox", new EventPara { dropboxImage = photo });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                string mssg = ex.Message;
            }
        }
        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1, 100, Easing.Linear);
                // Deletion needs an explicit "Yes". DeleteDraftMediaById returns a bool, and the
                // popup closes and raises "Remove" only when it is true; otherwise it stays open
                // and shows an error.
                if (await DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No"))
                {
                    if (issueDraftService.DeleteDraftMediaById(issueDraftMediaId))
                    {
                        PopupService.ClosePopup();
                        isRefresh("Remove", EventArgs.Empty);

                        Common.DisplaySuccessMessage(ResourceMessage.imgDeleted, 2);
                    }
                    else
                    {
                        Common.DisplayErrorMessage(ResourceMessage.imgNotDeleted);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        public void Dispose()
        {
            // Releases nothing held by the page directly; it only forces a full garbage collection
            // across every generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
