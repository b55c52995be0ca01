/*
 * Shows a set of key exchange photos in a carousel popup and lets the user step through them and
 * act on the one on screen: save it to the device, mail it, send it to Dropbox, move it or delete
 * it. On appearing, the page loads the photos for the inventory, room, section, type and item
 * given to the constructor, and opens at the photo numbered by indexNo. Each action reads
 * invphotos at the carousel's current position. The page then reports to its opener through
 * isRefresh, using the sender argument as a tag for what happened.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.KeyExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyExchangePhotoPopupPage :
        Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        #region Cosntructor
        int inventoryId;
        int? itemId;
        string typeName;
        string RoomName;
        /// <summary>
        /// One-based number of the photo to show first. It is also the fallback title number in
        /// GetInvData.
        /// </summary>
        int indexNo;
        int invPhotoId;
        string sectionName;
        string itemName;
        /// <summary>
        /// Zero-based index of the last photo (Count - 1), which sets the upper limit for
        /// BtnNext_Clicked.
        /// </summary>
        int totalItems;
        private SectionItemService sectionItemService = new SectionItemService();
        private ReportService reportService = new ReportService();
        /// <summary>
        /// Only stores the query values. Photos are not loaded until OnAppearing, so the carousel
        /// and title stay empty until the page is shown.
        /// </summary>
        public KeyExchangePhotoPopupPage(int inventoryId, int? itemId, string typeName, string RoomName, int indexNo, int invPhotoId, string sectionName, string itemName)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.typeName = typeName;
            this.RoomName = RoomName;
            this.indexNo = indexNo;
            this.invPhotoId = invPhotoId;
            this.sectionName = sectionName;
            this.itemName = itemName;
        }
        #endregion
        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so the carousel position resets to indexNo each time.
            GetPhotosByInvId(inventoryId, RoomName, sectionName, typeName, itemName, itemId);
        }
        /// <summary>
        /// Sets the title from indexNo alone and ignores its parameters.
        /// </summary>
        public void GetInvData(int inventoryId, int? itemId, string typeName, string roomName)
        {
            try
            {
                lblImageTitle.Text = "Key Exchange " + indexNo;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Holds the list in the same order as the carousel ItemsSource, so a carousel Position
        /// indexes straight into it.
        /// </summary>
        public List<invphoto> invphotos { get; set; }
        public void GetPhotosByInvId(int inventoryId, string RoomName, string sectionName, string typeName, string itemName, int? itemId)
        {
            try
            {
                // Filters the photos by all six values passed in from OnAppearing.
                invphotos = sectionItemService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName, itemName, itemId);
                if (invphotos != null && invphotos.Count > 0)
                {
                    CvKeyPhotos.ItemsSource = invphotos.ToList();
                    // Turns the one-based indexNo into a zero-based position. For example, indexNo
                    // 3 with 5 photos gives Position 2, totalItems 4 and the title "Key Exchange
                    // 3".
                    CvKeyPhotos.Position = indexNo - 1;
                    totalItems = invphotos.Count - 1;
                    var position = CvKeyPhotos.Position + 1;
                    lblImageTitle.Text = "Key Exchange " + position;
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.itemPhotosUnavailable);
                    // Closes only when a popup is on the stack, so an empty result never tries to
                    // pop from an empty stack.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                    {
                        PopupService.ClosePopup();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// The sender argument carries the event type: string.Empty on close, "Device", "Dropbox"
        /// (with EventPara holding the image), "Remove", or a photo id for a move, which comes with
        /// null args. Handlers must branch on it.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// In Rg.Plugins.Popup, returning false keeps the popup open when the dimmed background is
        /// tapped, so the close label is the way out.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        private void bntClose_Clicked(object sender, EventArgs e)
        {
        }
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                // Raised after the popup closes, with an empty-string tag that means closed with
                // no action.
                isRefresh(string.Empty, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Every action image pulses to 1.1 scale and back, 100 ms each way, before the
                // action runs.
                var ImageButton = sender as Image;
                await ImageButton.ScaleTo(1.1, 100, Easing.Linear);
                await ImageButton.ScaleTo(1, 100, Easing.Linear);
                // The current carousel position picks which photo is acted on.
                var currentImage = invphotos[CvKeyPhotos.Position];
                if (currentImage != null)
                {
                    // The file name is a timestamp down to milliseconds, so repeated saves get
                    // different names. The popup closes and listeners are told only when the store
                    // call returns true.
                    if (await DependencyService.Get<DependencyServices.IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", currentImage.itemPhoto))
                    {
                        PopupService.ClosePopup();
                        isRefresh("Device", EventArgs.Empty);
                        Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Mails the current photo's data and leaves the popup open. No isRefresh event is raised.
        /// </summary>
        private async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                var ImageButton = sender as Image;
                await ImageButton.ScaleTo(1.1, 100, Easing.Linear);
                await ImageButton.ScaleTo(1, 100, Easing.Linear);
                var currentImage = invphotos[CvKeyPhotos.Position];
                if (currentImage != null)
                {
                    DependencyService.Get<DependencyServices.IEmailSend>().SendMail(currentImage.itemPhoto);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        private async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                var ImageButton = sender as Image;
                await ImageButton.ScaleTo(1.1, 100, Easing.Linear);
                await ImageButton.ScaleTo(1, 100, Easing.Linear);
                // Closes before reading the current photo. The carousel's Position is still read
                // after the close, and the image goes to the handler in EventPara.dropboxImage.
                PopupService.ClosePopup();
                var currentImage = invphotos[CvKeyPhotos.Position];
                if (currentImage != null)
                {
                    // Raised only when a handler is attached.
                    if (isRefresh != null)
                        isRefresh("Dropbox", new EventPara { dropboxImage = currentImage.itemPhoto });
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                var ImageButton = sender as Image;
                await ImageButton.ScaleTo(1.1, 100, Easing.Linear);
                await ImageButton.ScaleTo(1, 100, Easing.Linear);
                // Asks for confirmation first. Choosing "No" leaves everything as it is.
                var result = await this.DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No");
                if (result)
                {
                    var currentImage = invphotos[CvKeyPhotos.Position];
                    if (currentImage != null)
                    {
                        // Deletes by the photo's InventoryID and id. On success it closes and
                        // raises "Remove" so the opener can reload. On failure the popup stays
                        // open with an error.
                        if (reportService.DeleteInvPhotoById(currentImage.InventoryID, currentImage.id))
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
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Forces a full, blocking garbage collection of all generations. It releases nothing that
        /// the page holds.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stops at the first photo. Position never goes below 0.
                if (CvKeyPhotos.Position > 0)
                {
                    CvKeyPhotos.Position = CvKeyPhotos.Position - 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stops at totalItems, the last valid index, so Next does nothing on the final
                // photo.
                if (CvKeyPhotos.Position < totalItems)
                {
                    CvKeyPhotos.Position = CvKeyPhotos.Position + 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Closes first, then passes the current photo's id as the sender with null args. The
        /// handler tells a move request from the other events by this id.
        /// </summary>
        private async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                var ImageButton = sender as Image;
                await ImageButton.ScaleTo(1.1, 100, Easing.Linear);
                await ImageButton.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                var currentImage = invphotos[CvKeyPhotos.Position];
                if (currentImage != null)
                {
                    if (isRefresh != null)
                        isRefresh(currentImage.id, null);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }
        #endregion

        /// <summary>
        /// Keeps the title's one-based number in step with the carousel after any swipe or
        /// Prev/Next change.
        /// </summary>
        private void MainCarouselView_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            var position = CvKeyPhotos.Position + 1;
            lblImageTitle.Text = "Key Exchange " + position;
        }
    }
}
