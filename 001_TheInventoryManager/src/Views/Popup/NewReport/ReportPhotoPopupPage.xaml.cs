/*
 * Shows an inventory's photos in a popup carousel, opened at a chosen photo, and lets the user
 * page through them and save, mail, hand off, delete or move the photo on screen. Each time the
 * page appears, OnAppearing loads the photo list from ReportService, sets the carousel to indexNo
 * - 1, and builds the title from the room, section and item names it fetches. Every action reads
 * invphotos[cvReportPhotos.Position], so that list and the carousel's items must stay in the same
 * order. Results go back to the opener through isRefresh, whose sender ("Device", "Dropbox",
 * "Remove", an empty string or a photo id) tells which action ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPhotoPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Nullable inventory id; OnAppearing turns null into 0 with GetValueOrDefault before
        /// loading photos.
        /// </summary>
        int? inventoryId;
        int? itemId;
        private int invPhotoId;
        byte[] photo;
        /// <summary>
        /// Picks the photo filter passed to GetAllPhotoByItemId: 0 when true, -1 when false.
        /// </summary>
        bool isFCPhoto;
        /// <summary>
        /// One-based start index; the carousel position is indexNo - 1, so indexNo 3 opens at
        /// position 2.
        /// </summary>
        int indexNo;
        string photoType;
        /// <summary>
        /// Last valid carousel position (Count - 1), used as BtnNext's upper bound; 5 photos give
        /// 4, and an empty list gives -1.
        /// </summary>
        int totalItems;
        public string roomLabel { get; set; }
        public string sectionName { get; set; }
        public string itemName { get; set; }
        /// <summary>
        /// Raised when the popup finishes an action; the close, save, Dropbox and delete handlers
        /// call Invoke without a null check, so the opener must subscribe before those run.
        /// </summary>
        public event EventHandler isRefresh;
        ReportService reportService = new ReportService();
        /// <summary>
        /// Only stores its arguments; no data is loaded until OnAppearing.
        /// </summary>
        public ReportPhotoPopupPage(int? inventoryId, int? itemId, byte[] photo, int invPhotoId, int indexNo, string photoType, bool isFCPhoto = false)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.isFCPhoto = isFCPhoto;
            this.invPhotoId = invPhotoId;
            this.indexNo = indexNo;
            this.photoType = photoType;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list reloads and the carousel returns to indexNo
            // each time.
            GetImageByItemId(inventoryId.GetValueOrDefault(), photoType, isFCPhoto);
        }

        public void GetInvDataOnItemId(int? inventoryId, int? itemId)
        {
            try
            {
                invdata invData = reportService.GetInvData(inventoryId, itemId);
                // When no record comes back, the three names keep their earlier values (null at
                // first), and null parts join the title as empty text.
                if (invData != null)
                {
                    roomLabel = invData.RoomLabel;
                    sectionName = invData.SectionName;
                    itemName = invData.ItemName;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public List<invphoto> invphotos { get; set; }
        public void GetImageByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            try
            {
                // Turns the bool into the numeric filter GetAllPhotoByItemId expects.
                int photo = 0;
                if (!isFCPhoto)
                {
                    photo = -1;
                }

                invphotos = reportService.GetAllPhotoByItemId(InventoryId, photoType, photo);
                if (invphotos != null)
                {
                    // The carousel gets its own copy from ToList, while invphotos stays the list
                    // the action handlers index by position.
                    cvReportPhotos.ItemsSource = invphotos.ToList();
                    // Set the position before computing the title, which reads it back for the
                    // one-based number.
                    cvReportPhotos.Position = indexNo - 1;
                    totalItems = invphotos.Count - 1;
                    // The names must be loaded before the title line below concatenates them.
                    GetInvDataOnItemId(inventoryId, itemId);
                    int index = cvReportPhotos.Position + 1;
                    lblImageTitle.Text = roomLabel + " - " + sectionName + " - " + itemName + " - " + index.ToString();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps a tap outside the popup from closing it, so only the close
        /// controls dismiss it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Closes first, then notifies the opener with an empty sender and no event data.
        /// </summary>
        private void bntClose_Clicked(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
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

        /// <summary>
        /// Saves the current photo's bytes through the platform IMediaService; the file name is a
        /// timestamp down to milliseconds, so repeated saves get distinct names.
        /// </summary>
        private async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStorePhone = sender as Image;
                await btnStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await btnStorePhone.ScaleTo(1.0, 100, Easing.Linear);
                var data = invphotos[cvReportPhotos.Position];
                if (data != null)
                {
                    string fname = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    var storeImage = await DependencyService.Get<IMediaService>().StoreImageFile(fname, "TimPhotos", data.itemPhoto);
                    // Only a true result closes the popup and raises "Device"; a false result
                    // shows nothing and leaves the popup open.
                    if (storeImage)
                    {
                        Common.DisplaySuccessMessage(ResourceMessage.imgStored);
                        PopupService.ClosePopup();
                        isRefresh.Invoke("Device", EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Passes the current photo's bytes to the platform IEmailSend service and leaves the popup
        /// open.
        /// </summary>
        private async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreMail = sender as Image;
                await btnStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreMail.ScaleTo(1.0, 100, Easing.Linear);
                var data = invphotos[cvReportPhotos.Position];
                if (data != null)
                {
                    DependencyService.Get<IEmailSend>().SendMail(data.itemPhoto);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        private async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreDropbox = sender as Image;
                await btnStoreDropbox.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreDropbox.ScaleTo(1.0, 100, Easing.Linear);
                // The popup closes before the photo is read; the bytes then reach the opener
                // inside an EventPara with sender "Dropbox".
                PopupService.ClosePopup();
                var data = invphotos[cvReportPhotos.Position];
                if (data != null)
                {
                    isRefresh.Invoke("Dropbox", new EventPara { dropboxImage = data.itemPhoto });
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnDelete = sender as Image;
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1.0, 100, Easing.Linear);
                // Nothing is deleted unless the user answers Yes.
                var answer = await DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No");
                if (answer)
                {
                    var data = invphotos[cvReportPhotos.Position];
                    if (data != null)
                    {
                        // Deletes by inventory id and the photo record's id, not by carousel
                        // position.
                        var isDelete = reportService.DeleteInvPhotoById(inventoryId, data.id);
                        if (isDelete)
                        {
                            // On success the popup closes, the opener gets "Remove", then the
                            // success message shows; on failure the popup stays open with an
                            // error.
                            PopupService.ClosePopup();
                            isRefresh.Invoke("Remove", EventArgs.Empty);
                            Common.DisplaySuccessMessage(ResourceMessage.imgDeleted);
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
        /// Forces a full garbage collection; it releases no fields itself.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                int pos = cvReportPhotos.Position;
                // Stops at the first photo, so Prev at position 0 does nothing.
                if (cvReportPhotos.Position > 0)
                {
                    cvReportPhotos.Position = pos - 1;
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
                int pos = cvReportPhotos.Position;
                // Stops at totalItems; with no photos totalItems is -1, so Next never moves.
                if (cvReportPhotos.Position < totalItems)
                {
                    cvReportPhotos.Position = pos + 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other actions this handler has no try/catch, and it uses null-conditionals so
        /// a missing list or subscriber skips the notify.
        /// </summary>
        private async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            Image btnMovePhoto = sender as Image;
            await btnMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
            await btnMovePhoto.ScaleTo(1.0, 100, Easing.Linear);
            PopupService.ClosePopup();
            var data = invphotos?[cvReportPhotos.Position];
            if (data != null)
            {
                // Sends the photo's id as the sender with null event data, which is how the opener
                // tells a move from the string-tagged actions.
                isRefresh?.Invoke(data.id, null);
            }
        }

        private void MainCarouselView_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            // Keeps the title in step with swipes and Prev/Next, using the same format and
            // one-based number as GetImageByItemId.
            int index = cvReportPhotos.Position + 1;
            lblImageTitle.Text = roomLabel + " - " + sectionName + " - " + itemName + " - " + index.ToString();
        }
    }
}
