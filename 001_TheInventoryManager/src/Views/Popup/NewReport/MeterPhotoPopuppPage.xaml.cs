/*
 * A popup that shows the photos of one meter type in an inventory room section as a carousel,
 * opening on a given photo, and lets the user save, email, send to Dropbox, delete or move the
 * shown photo. Each time it appears it loads the photos through the meter service and sets the
 * carousel position and title. The photo actions pick their photo by reading the carousel's
 * current position as an index into the loaded list. Results go back to the opener through the
 * isRefresh event, whose sender tells which action ran.
 */
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;

using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterPhotoPopuppPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Each popup instance creates its own service objects; deletion goes through the report
        /// service and loading through the meter service.
        /// </summary>
        ReportService reportService = new ReportService();
        MeterService meterService = new MeterService();

        /// <summary>
        /// Nullable; OnAppearing passes GetValueOrDefault, so a null id is queried as 0.
        /// </summary>
        private int? inventoryId;
        private int? itemId;
        private byte[] photo;
        private string typeName;
        private int invPhotoId;

        /// <summary>
        /// One-based number of the photo to show first; GetPhotosByInvId turns it into a zero-based
        /// carousel position, so indexNo 3 becomes position 2 and the title "... Meter - 3".
        /// </summary>
        private int indexNo;
        private string roomName;
        private string sectionName;
        /// <summary>
        /// The sender carries the outcome: an empty string for close, "Device" after saving,
        /// "Dropbox" with an EventPara holding the image, "Remove" after deleting, or the photo id
        /// for a move.
        /// </summary>
        public event EventHandler isRefresh;

        public MeterPhotoPopuppPage(int? inventoryId, int? itemId, byte[] photo, string typeName, int invPhotoId, int indexNo, string roomName, string sectionName)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.typeName = typeName;
            this.invPhotoId = invPhotoId;
            this.indexNo = indexNo;
            this.roomName = roomName;
            this.sectionName = sectionName;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The photo list is queried again every time the popup appears.
            GetPhotosByInvId(inventoryId.GetValueOrDefault(), roomName, sectionName, typeName);
        }

        public List<invphoto> invphotos { get; set; }
        /// <summary>
        /// Highest valid carousel index, not the photo count; BtnNext_Clicked uses it as its upper
        /// bound.
        /// </summary>
        int TotalItems;
        public void GetPhotosByInvId(int inventoryId, string RoomName, string sectionName, string typeName)
        {
            try
            {
                invphotos = meterService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName);

                if (invphotos != null && invphotos.Count > 0)
                {
                    // The carousel gets a copy of the list in the same order, so a carousel
                    // position still indexes invphotos in the action handlers.
                    CvMeterPhotos.ItemsSource = invphotos.ToList();
                    CvMeterPhotos.Position = indexNo-1;
                    // With 4 photos the positions run 0 to 3, so TotalItems is 3.
                    TotalItems = invphotos.Count - 1;
                    int dpos = CvMeterPhotos.Position + 1;
                    lblImageTitle.Text = this.typeName + " Meter - " + dpos;
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.itemPhotosUnavailable);
                    // Closes only when a popup is on the stack, so an empty result shows the
                    // message and then dismisses this popup.
                    if(PopupNavigation.PopupStack.Count > 0)
                    {
                        PopupService.ClosePopup();
                    }
                }
            }
            catch (Exception e)
            {
                // The full exception text goes to the log file; the user sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false means a tap outside the popup does not close it; it closes only
            // through its own controls or actions.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Btn close clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void bntClose_Clicked(object sender, EventArgs e)
        {
            
            // The popup is closed first, then the opener is told with an empty sender, which marks
            // a plain close.
            PopupService.ClosePopup();
            isRefresh(string.Empty,EventArgs.Empty);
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
                Common.DisplayErrorMessage(ex.Message);
            }
        }       

        async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStorePhone = sender as Image;
                // A 100 ms grow-and-shrink pulse gives tap feedback before the action runs; the
                // same pulse opens each photo action.
                await btnStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await btnStorePhone.ScaleTo(1.0, 100, Easing.Linear);

                // The photo is picked by the carousel's current position.
                invphoto _photoIndex = invphotos[CvMeterPhotos.Position];
                if (_photoIndex != null)
                {
                    // The file name is the current time down to milliseconds, in the "TimPhotos"
                    // folder; the popup closes and "Device" is raised only when the store reports
                    // success.
                    bool flage = await DependencyService.Get<IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", _photoIndex.itemPhoto);
                    if (flage)
                    {
                        PopupService.ClosePopup();
                        isRefresh("Device",EventArgs.Empty);
                        Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                    }
                }
               
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Failures here are only logged; no message is shown to the user.
                var exerror = ex.Message;
            }
        }

        async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreMail = sender as Image;
                await btnStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreMail.ScaleTo(1.0, 100, Easing.Linear);

                invphoto _photoIndex = invphotos[CvMeterPhotos.Position];
                if (_photoIndex != null)
                {
                    // Emailing leaves the popup open and raises no event.
                    DependencyService.Get<IEmailSend>().SendMail(_photoIndex.itemPhoto);
                }  
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exerror = ex.Message;
            }
        }

        async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreDropbox = sender as Image;
                await btnStoreDropbox.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreDropbox.ScaleTo(1.0, 100, Easing.Linear);

                //Close Popup
                PopupService.ClosePopup();

                // The popup is already closed here; the photo bytes go to the opener in an
                // EventPara with the sender "Dropbox".
                invphoto _photoIndex = invphotos[CvMeterPhotos.Position];
                if (_photoIndex != null)
                {
                    isRefresh("Dropbox",new EventPara { dropboxImage = _photoIndex.itemPhoto });
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exerror = ex.Message;
            }
        }

        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnDelete = sender as Image;
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1.0, 100, Easing.Linear);

                // Nothing is deleted unless the user answers "Yes".
                bool answer = await DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No");
                if (answer)
                {
                    invphoto _photoIndex = invphotos[CvMeterPhotos.Position];
                    if (_photoIndex != null)
                    {
                        // On success the popup closes and "Remove" tells the opener to reload; on
                        // failure the popup stays open with an error message.
                        if (reportService.DeleteInvPhotoById(inventoryId, _photoIndex.id))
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
        /// Release unused objects to Clear Memory.
        /// </summary>
        public void Dispose()
        {
            // Forces a full blocking collection of every generation; it does not release any field
            // of this page itself.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stops at the first photo, so the position never goes below 0.
                if (CvMeterPhotos.Position > 0)
                {
                    CvMeterPhotos.Position -= 1;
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
                // Stops at the last index, TotalItems, so the position never passes the final
                // photo.
                if (CvMeterPhotos.Position < TotalItems)
                {
                    CvMeterPhotos.Position += 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            Image btnMovePhoto = sender as Image;
            await btnMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
            await btnMovePhoto.ScaleTo(1.0, 100, Easing.Linear);

            //Close Popup
             PopupService.ClosePopup();

            // The photo is read after the popup is closed, from the position the carousel held at
            // the tap.
            invphoto _photoIndex = invphotos[CvMeterPhotos.Position];
            if (_photoIndex != null && isRefresh != null)
            {
                // Here the sender is the photo's id instead of a string and the args are null,
                // which sets a move apart from the other outcomes.
                isRefresh(_photoIndex.id, null);
            }
        }

        private void MainCarouselView_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            // Keeps the title in step with swipes and the Prev/Next buttons, showing the one-based
            // number: position 0 reads "Meter - 1".
            int dpos = CvMeterPhotos.Position + 1;
            lblImageTitle.Text = typeName + " Meter - " + dpos;
        }
    } 
}
