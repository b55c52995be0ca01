/*
 * Shows an inventory item's photos in a carousel popup and lets the user step through them and act
 * on the one shown: save it to the device, mail it, hand it to the listener for Dropbox, delete
 * it, or move it. The constructor records which inventory, item and photo to open on. OnAppearing
 * then loads all of the item's photos and jumps to the 1-based indexNo. The fields InvPhotoId,
 * photo and indexNo track the photo currently shown and are rewritten by the carousel's Scrolled
 * handler, so each action works on that photo. Most actions close the popup and report back to the
 * owner through isRefresh, using the sender argument as a tag for what happened.
 */
using System;
using System.Linq;

using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using TheInventoryManager.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPhotoPopupPage : PopupPage, IDisposable
    {
        int inventoryId;
        int? itemId;
        /// <summary>
        /// Bytes of the photo that the store, mail and Dropbox actions send; starts as the
        /// constructor's value and is replaced on each scroll along with InvPhotoId.
        /// </summary>
        byte[] photo;
        string itemName;
        int InvPhotoId;
        /// <summary>
        /// 1-based index of the shown photo, turned into the 0-based carousel Position by
        /// subtracting one.
        /// </summary>
        int indexNo;
        /// <summary>
        /// Last valid 0-based carousel position (photo count minus one), used as the upper bound
        /// for Next; it stays 0 until photos load.
        /// </summary>
        int totalItems;
        ReportService reportService = new ReportService();
        SectionItemService sectionItemService = new SectionItemService();
        /// <summary>
        /// Raised after the popup closes, with the sender telling the listener what happened: an
        /// empty string for a plain close, "Device", "Dropbox", "Remove", or the boxed photo id for
        /// a move.
        /// </summary>
        public event EventHandler isRefresh;

        public AddItemPhotoPopupPage(int inventoryId, int? itemId, byte[] photo, string itemName, int InvPhotoId, int indexNo)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.itemName = itemName;
            this.InvPhotoId = InvPhotoId;
            this.indexNo = indexNo;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.lblImageTitle.Text = this.itemName;
            GetImageByItemId(this.inventoryId, this.itemId);
        }

        /// <summary>
        /// Loads the item's photos and opens the carousel at indexNo. For example, indexNo 3 with 5
        /// photos gives Position 2 and totalItems 4. With no photos, the carousel's source is left
        /// unset and totalItems keeps its old value.
        /// </summary>
        public void GetImageByItemId(int InventoryId, int? itemId)
        {
            try
            {
                var itemPhotos = sectionItemService.GetAllItemPhotoByItemId(InventoryId, itemId);

                if (itemPhotos.Count > 0)
                {
                    this.CvItemPhotos.ItemsSource = itemPhotos.ToList();
                    this.CvItemPhotos.Position = this.indexNo - 1;
                    this.totalItems = itemPhotos.Count - 1;
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged to file and shown to the user, whereas the store, mail,
                // Dropbox and move handlers below only log them.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        // ### Overrided methods which can prevent closing a page
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        /// <summary>
        /// Hardware back defers to the base page's behaviour, while a background tap is always
        /// blocked.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Return false if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }

        void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                // An empty-string sender marks a plain close with nothing changed.
                isRefresh.Invoke(string.Empty, EventArgs.Empty);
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

        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh.Invoke(string.Empty, EventArgs.Empty);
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
           		var iconStorePhone= (sender as Image);
                await iconStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await iconStorePhone.ScaleTo(1, 100, Easing.Linear);
                // The file name is a timestamp down to milliseconds, so saves made at different
                // milliseconds get distinct names. The popup closes and reports "Device" only when
                // the media service returns true.
                if (await DependencyService.Get<DependencyServices.IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo))
                {
                    PopupService.ClosePopup();
                    isRefresh.Invoke("Device", EventArgs.Empty);
                    Common.DisplaySuccessMessage(Resource.ResourceMessage.imgStored, 2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
				var iconStoreMail=(sender as Image);
                await iconStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await iconStoreMail.ScaleTo(1, 100, Easing.Linear);
                // Mailing leaves the popup open and raises no event.
                DependencyService.Get<DependencyServices.IEmailSend>().SendMail(photo);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
				var iconStoreDropbox=(sender as Image);
                await iconStoreDropbox.ScaleTo(1.1, 100, Easing.Linear);
                await iconStoreDropbox.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                // No upload happens here; the bytes of the shown photo are passed to the listener
                // inside EventPara.
                isRefresh.Invoke("Dropbox", new EventPara { dropboxImage = photo });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                var msg = ex.Message;
            }
        }

        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
				var iconDelete=(sender as Image);
                await iconDelete.ScaleTo(1.1, 100, Easing.Linear);
                await iconDelete.ScaleTo(1, 100, Easing.Linear);
                // Nothing is deleted unless the user answers Yes.
                if (await DisplayAlert(Resource.ResourceMessage.deletePhoto, Resource.ResourceMessage.dltPhoto, "Yes", "No"))
                {
                    // Draft media for the photo is removed first, but only the result of
                    // DeleteInspPhoto decides whether success or failure is shown.
                    reportService.DeleteDraftMedia(inventoryId, this.InvPhotoId);
                    if (sectionItemService.DeleteInspPhoto(inventoryId, InvPhotoId))
                    {
                        PopupService.ClosePopup();
                        isRefresh.Invoke("Remove", EventArgs.Empty);
                        Common.DisplaySuccessMessage(Resource.ResourceMessage.imgDeleted, 2);
                    }
                    else
                    {
                        Common.DisplayErrorMessage(Resource.ResourceMessage.imgNotDeleted);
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
            // Disposal only forces a full garbage collection across all generations; it releases
            // no fields of this page.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        void BtnPrev_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Stops at position 0, so Prev on the first photo does nothing, and indexNo is
                // kept 1-based after each step.
                if (this.CvItemPhotos.Position > 0)
                {
                    this.CvItemPhotos.Position--;
                    indexNo = this.CvItemPhotos.Position + 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BtnNext_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The bound is totalItems, so with 5 photos Next stops at position 4.
                if (this.CvItemPhotos.Position < this.totalItems)
                {
                    this.CvItemPhotos.Position++;
                    indexNo = this.CvItemPhotos.Position + 1;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void CvItemPhotos_Scrolled(object sender, CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
            try
            {
                var carouselView = sender as CarouselView.FormsPlugin.Abstractions.CarouselViewControl;
                // Swipes don't go through the buttons, so indexNo, and the photo the actions work
                // on, are resynced from Position here.
                this.indexNo = carouselView.Position + 1;
                // The shown photo is found by casting the source to invphoto and taking the
                // element at Position, so the source must hold invphoto items.
                invphoto shownPhoto = carouselView.ItemsSource.Cast<invphoto>().ElementAt(carouselView.Position);
                this.InvPhotoId = shownPhoto.id;
                this.photo = shownPhoto.itemPhoto;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
            async void btnMovePhoto_Tapped(object sender, EventArgs e)
            {
                try
                {      
                    var iconMovePhoto=(sender as Image);

                    await iconMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                    await iconMovePhoto.ScaleTo(1, 100, Easing.Linear);
                    PopupService.ClosePopup();
                    // The photo id itself is sent as the event sender with null args, which lets
                    // the listener tell a move apart from the string-tagged events.
                    isRefresh.Invoke(this.InvPhotoId, null);
                }
                catch (Exception ex)
                {
                    FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                    var msg = ex.Message;
                }
            }
    }
}
