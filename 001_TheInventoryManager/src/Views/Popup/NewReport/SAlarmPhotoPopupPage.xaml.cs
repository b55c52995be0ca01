/*
 * Shows one inventory's photos for a given section and type in a carousel, opened at a chosen
 * photo, and lets the user step through them and save, mail, send to Dropbox, move or delete the
 * photo on screen. Photos load in OnAppearing through the alarms service. The carousel position
 * indexes both the visible image and the invphotos list, so each action reads invphotos[Position].
 * Results go back to the page that opened the popup through the isRefresh event, whose sender
 * names the action: an empty string on close, "Device", "Dropbox", "Remove", or the photo id for a
 * move.
 */
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SAlarmPhotoPopupPage : PopupPage, IDisposable
    {
        #region DECLARATION
        private int? inventoryId;
        private int? itemId;
        private int photoId;
        private byte[] photo;
        private bool isExported;
        /// <summary>
        /// 1-based number of the photo to show first; the carousel position is this minus one.
        /// </summary>
        private int indexNo;
        private string sectionName;
        private string typeName;
        /// <summary>
        /// Last valid carousel index (photo count minus one), used as the upper bound by the Next
        /// button.
        /// </summary>
        private int totalItems;
        /// <summary>
        /// Subscribers tell the actions apart by the sender argument; the Dropbox action also
        /// passes the image bytes in an EventPara as the event args.
        /// </summary>
        public event EventHandler isRefresh;
        ReportService reportService = new ReportService();
        public AlarmsService alarmsService = new AlarmsService();
        #endregion

        #region CONSTRUCTOR
        public SAlarmPhotoPopupPage(int? inventoryId, int? itemId, byte[] photo, bool isExported, int indexNo, int photoId, string sectionName, string typeName)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.isExported = isExported;
            this.indexNo = indexNo;
            this.photoId = photoId;
            this.sectionName = sectionName;
            this.typeName = typeName;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null inventory id is passed as 0, and the photos reload every time the popup
            // appears.
            GetPhotosByInvId(inventoryId.GetValueOrDefault(), sectionName, typeName);
        }
        #endregion

        #region PROPERTIES
        public List<invphoto> invphotos { get; set; }
        #endregion

        #region METHODS
        public void GetPhotosByInvId(int inventoryId, string sectionName, string typeName)
        {
            try
            {
                invphotos = alarmsService.GetPhotoByInvId(inventoryId, sectionName, typeName);
                // If the service returns null, the carousel, title and totalItems keep their
                // previous values.
                if (invphotos != null)
                {
                    MainCarouselView.ItemsSource = invphotos.ToList();
                    // For example, indexNo 3 gives position 2 and the title "Section - 3"; with 5
                    // photos, totalItems becomes 4.
                    MainCarouselView.Position = indexNo - 1;
                    totalItems = invphotos.Count - 1;
                    int index = MainCarouselView.Position + 1;
                    lblImageTitle.Text = this.sectionName + " - " + index;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region EVENT HANDLER

        /// <summary>
        /// Returning false keeps a tap outside the popup from closing it, so it is left through the
        /// close controls, an action or the back button.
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
            PopupService.ClosePopup();
            // The empty-string sender marks a plain close, so the opener only refreshes.
            isRefresh.Invoke(string.Empty, EventArgs.Empty);
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh.Invoke(string.Empty, EventArgs.Empty);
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
                var btnStorePhone = sender as Image;
                // A quick 100 ms grow-and-shrink pulse gives tap feedback; the sender is expected
                // to be an Image.
                await btnStorePhone.ScaleTo(1.1, 100);
                await btnStorePhone.ScaleTo(1, 100);

                invphoto invphoto = invphotos[MainCarouselView.Position];
                if (invphoto != null)
                {
                    // A timestamp down to milliseconds gives each saved file a distinct name
                    // inside the "TimPhotos" folder.
                    string imageName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    if (await DependencyService.Get<IMediaService>().StoreImageFile(imageName, "TimPhotos", invphoto.itemPhoto))
                    {
                        // The popup closes and the opener is notified only when the media service
                        // reports that the save succeeded.
                        PopupService.ClosePopup();
                        isRefresh.Invoke("Device", EventArgs.Empty);
                        Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var message = ex.Message;
            }
        }

        private async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnStoreMail = sender as Image;
                await btnStoreMail.ScaleTo(1.1, 100);
                await btnStoreMail.ScaleTo(1, 100);

                invphoto invphoto = invphotos[MainCarouselView.Position];
                if (invphoto != null)
                {
                    // Mailing leaves the popup open and raises no event.
                    DependencyService.Get<IEmailSend>().SendMail(invphoto.itemPhoto);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var message = ex.Message;
            }
        }

        private async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnStoreDropbox = sender as Image;
                await btnStoreDropbox.ScaleTo(1.1, 100);
                await btnStoreDropbox.ScaleTo(1, 100);

                // The popup closes before the photo is read, and the opener takes the bytes from
                // the EventPara to do the upload.
                PopupService.ClosePopup();

                invphoto invphoto = invphotos[MainCarouselView.Position];
                if (invphoto != null)
                {
                    EventPara eventPara = new EventPara();
                    eventPara.dropboxImage = invphoto.itemPhoto;
                    isRefresh.Invoke("Dropbox", eventPara);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var message = ex.Message;
            }
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnDelete = sender as Image;
                await btnDelete.ScaleTo(1.1, 100);
                await btnDelete.ScaleTo(1, 100);

                // Nothing happens unless the user confirms with Yes.
                bool isDeleteConfirm = await DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No");
                if (isDeleteConfirm)
                {
                    invphoto invphoto = invphotos[MainCarouselView.Position];
                    if (invphoto != null)
                    {
                        // The photo is deleted by its own id together with the inventory id taken
                        // from the constructor.
                        bool isDltPhoto = reportService.DeleteInvPhotoById(inventoryId, invphoto.id);
                        if (isDltPhoto)
                        {
                            PopupService.ClosePopup();
                            isRefresh.Invoke("Remove", EventArgs.Empty);
                            Common.DisplaySuccessMessage(ResourceMessage.imgDeleted, 2);
                        }
                        else
                        {
                            // If the delete fails, the popup stays open so the user can try again
                            // or close it.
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

        public void Dispose()
        {
            // Forces a full collection across all generations; no fields are released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stops at the first photo, so position never goes below 0.
                if (MainCarouselView.Position > 0)
                {
                    MainCarouselView.Position--;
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
                // Stops at the last photo, using the bound set when the photos were loaded.
                if (MainCarouselView.Position < totalItems)
                {
                    MainCarouselView.Position++;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void MainCarouselView_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            // Keeps the 1-based title in step when the user swipes instead of using the Prev and
            // Next buttons.
            int index = MainCarouselView.Position + 1;
            lblImageTitle.Text = sectionName + " - " + index;
        }

        private async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                var btnMovePhoto = sender as Image;
                await btnMovePhoto.ScaleTo(1.1, 100);
                await btnMovePhoto.ScaleTo(1, 100);
                // The popup closes before the event is raised, so the opener handles the move
                // after this page is gone.
                PopupService.ClosePopup();
                invphoto invphoto = invphotos[MainCarouselView.Position];
                if (invphoto != null)
                {
                    if(isRefresh != null)
                    {
                        // The photo id is passed as the sender with null args, which is how the
                        // opener tells a move apart from the string-tagged actions.
                        isRefresh.Invoke(invphoto.id, null);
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
    }
}
