/*
 * Shows a popup carousel of initial-report photos and lets the user page through them, save one to
 * the device, mail it, hand it to Dropbox, move it or copy it. Each of the four constructors
 * stores its arguments in fields and then calls one loader, which fills invphotos from
 * ReportService, binds a copy to the carousel and jumps to the requested photo. invphotos and the
 * carousel Position together pick the "current" photo that every action handler reads. Results go
 * back to the opener through isRefresh, whose sender argument says which action happened.
 */
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using TheInventoryManager.Resource;

namespace TheInventoryManager.Views.Popup.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialReportPhotoPopupPage : PopupPage, IDisposable
    {
        #region Initialization       

        #region Property

        /// <summary>
        /// Starting values for the loaders and the title text; each constructor fills only the
        /// fields its page kind needs and leaves the rest at their defaults.
        /// </summary>
        private int originCheckInId;
        private int? inventoryId;
        private int? itemId;
        private byte[] photo;
        private string typeName;
        private string roomName;
        private string itemName;
        private int invPhotoId;
        /// <summary>
        /// One-based number of the photo to open on; each loader turns it into a zero-based
        /// carousel position.
        /// </summary>
        private int indexNo;
        private bool isFCPhoto = false;
        /// <summary>
        /// Index of the last photo (Count - 1), the upper bound BtnNext_Clicked checks.
        /// </summary>
        private int totalItems;

        private string photoType;
        /// <summary>
        /// Holds an InnitialPhotoPage member name, which UpdateTitleLabel compares against to
        /// choose the title format.
        /// </summary>
        private string innitalPhotoPage;
        private string sectionName;

        /// <summary>
        /// Raised to the opener as a popup closes; the sender is string.Empty for a plain close,
        /// "Device" or "Dropbox" for those actions, or the photo id for a move.
        /// </summary>
        public event EventHandler isRefresh;

        SectionItemService sectionItemService = new SectionItemService();
        ReportService reportService = new ReportService();
        MeterService meterService = new MeterService();

        #endregion

        #region Initial

        /// <summary>
        /// Initilization for InitialReportPhotoPopupPage
        /// </summary>
        public InitialReportPhotoPopupPage(int originCheckinId, int? inventoryId, int? itemId, byte[] photo, int invPhotoId, int indexNo, bool isFCPhoto, string photoType, string innitalPhotoPage)
        {
            InitializeComponent();
            this.originCheckInId = originCheckinId;
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.invPhotoId = invPhotoId;
            this.indexNo = indexNo;
            this.isFCPhoto = isFCPhoto;
            this.photoType = photoType;
            this.innitalPhotoPage = innitalPhotoPage;
            GetInnitialPropertyPhotos();
        }

        /// <summary>
        /// Builds the popup for room-item photos. No invPhotoId is passed, and sectionName keeps
        /// its default null, which the query receives.
        /// </summary>
        public InitialReportPhotoPopupPage(int originCheckinId, int inventoryId, int? itemId, string typeName, string roomName, byte[] photo, string itemName, int indexNo, string innitalPhotoPage)
        {
            InitializeComponent();
            this.originCheckInId = originCheckinId;
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.typeName = typeName;
            this.roomName = roomName;
            this.photo = photo;
            this.itemName = itemName;
            this.indexNo = indexNo;
            this.innitalPhotoPage = innitalPhotoPage;
            GetInnitialImageByItemId(inventoryId, itemId);
        }

        /// <summary>
        /// Builds the popup for meter photos, the only overload that sets sectionName.
        /// </summary>
        public InitialReportPhotoPopupPage(int originCheckinId,
            int? inventoryId,
            int? itemId,
            byte[] photo,
            string typeName,
            int invPhotoId,
            int indexNo,
            string innitalPhotoPage,
            string roomName,
            string sectionName)
        {
            InitializeComponent();
            this.originCheckInId = originCheckinId;
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.typeName = typeName;
            this.invPhotoId = invPhotoId;
            this.indexNo = indexNo;
            this.innitalPhotoPage = innitalPhotoPage;
            this.roomName = roomName;
            this.sectionName = sectionName;
            GetInnitialMetersPhotos(this.inventoryId.GetValueOrDefault(), roomName, sectionName, typeName);
        }

        /// <summary>
        /// Builds the popup for key-exchange photos. sectionName is not assigned here, so the query
        /// gets null for it.
        /// </summary>
        public InitialReportPhotoPopupPage(int originCheckinId,
            int inventoryId,
            int? itemId,
            byte[] photo,
            string typeName,
            string roomName,
            int indexNo, int invPhotoId,
            string innitalPhotoPage,
            string itemName)
        {
            InitializeComponent();
            this.originCheckInId = originCheckinId;
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.typeName = typeName;
            this.roomName = roomName;
            this.invPhotoId = invPhotoId;
            this.indexNo = indexNo;
            this.innitalPhotoPage = innitalPhotoPage;
            this.itemName = itemName;

            // Casting inventoryId is fine here because this overload takes it as a non-nullable
            // int.
            GetInnitialKeyExchangePhotos((int)this.inventoryId, this.roomName, sectionName, typeName, itemName, itemId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped, so only the
        /// close controls dismiss it.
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
            isRefresh(string.Empty, EventArgs.Empty);
        }

        

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh(string.Empty, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the shown photo to device storage. The two ScaleTo calls, 100 ms each, give a
        /// short press effect before the work runs.
        /// </summary>
        private async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStorePhone = sender as Image;
                await btnStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await btnStorePhone.ScaleTo(1, 100, Easing.Linear);


                // The carousel position indexes invphotos, which matches because the carousel is
                // bound to a copy of the same list in the same order.
                invphoto item = invphotos[cvInnitialItemPhoto.Position];
                if (item != null)
                {
                    // The file name is the local time down to milliseconds, so saves made a moment
                    // apart get different names.
                    bool result = await DependencyService.Get<IMediaService>().StoreImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", item.itemPhoto);
                    // The popup closes and the opener is told only when the save reports success.
                    // A failed save leaves the popup open.
                    if (result)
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
            }
        }

        /// <summary>
        /// Passes the shown photo's bytes to the platform mail service. The popup stays open.
        /// </summary>
        private async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreMail = sender as Image;
                await btnStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreMail.ScaleTo(1, 100, Easing.Linear);

                invphoto item = invphotos[cvInnitialItemPhoto.Position];
                if (item != null)
                {
                    DependencyService.Get<IEmailSend>().SendMail(item.itemPhoto);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private async void btnStoreDropBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                Image btnStoreDropbox = sender as Image;
                await btnStoreDropbox.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreDropbox.ScaleTo(1, 100, Easing.Linear);

                // The popup closes before the photo is read. The bytes then go to the opener
                // inside an EventPara as the event args.
                PopupService.ClosePopup();
                invphoto item = invphotos[cvInnitialItemPhoto.Position];
                if (item != null)
                {
                    isRefresh("Dropbox", new EventPara() { dropboxImage = item.itemPhoto });
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The list loaded by the last loader call. The carousel and every action handler read from
        /// it by position.
        /// </summary>
        public List<invphoto> invphotos
        {
            get;
            set;
        }
        /// <summary>
        /// Loads property photos. If none come back, it shows a message and closes the popup, but
        /// only when the popup stack has an entry.
        /// </summary>
        public void GetInnitialPropertyPhotos()
        {
            try
            {
                //Generate photos for properties
                invphotos = reportService.GetPropertyInitialPhotos(originCheckInId, (int)inventoryId, photoType, isFCPhoto ? 0 : -1);

                if (invphotos != null && invphotos.Count > 0)
                {
                    cvInnitialItemPhoto.ItemsSource = invphotos.ToList();
                    totalItems = invphotos.Count - 1;
                    // indexNo is one-based. For example, indexNo 3 with four photos sets Position
                    // 2 and totalItems 3.
                    cvInnitialItemPhoto.Position = indexNo - 1;
                    UpdateTitleLabel();
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.itemPhotosUnavailable);
                    if (PopupNavigation.PopupStack.Count > 0)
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

        #region Initial Image

        /// <summary>
        /// Loads room-item photos. The query reads the fields rather than the InventoryId and
        /// itemId parameters, and the constructor set those fields to the same values. With no
        /// photos the carousel stays empty and the popup stays open.
        /// </summary>
        public void GetInnitialImageByItemId(int InventoryId, int? itemId)
        {
            try
            {
                invphotos = reportService.GetInitialReporyPhotoByInvId(originCheckInId, (int)inventoryId, this.itemId, roomName, sectionName, typeName);



                if (invphotos != null && invphotos.Count > 0)
                {
                    cvInnitialItemPhoto.ItemsSource = invphotos.ToList();
                    totalItems = invphotos.Count - 1;
                    cvInnitialItemPhoto.Position = indexNo - 1;
                    UpdateTitleLabel();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Loads meter photos. As in the other loaders, the query uses the instance fields, which
        /// the constructor has already set.
        /// </summary>
        public void GetInnitialMetersPhotos(int inventoryId, string RoomName, string sectionName, string typeName)

        {
            try
            {
                invphotos = reportService.GetInitialReporyPhotoByInvId(originCheckInId, (int)this.inventoryId, itemId, roomName, this.sectionName, this.typeName);

                // Unlike the property loader, this one checks only for null. An empty list is
                // still bound and gives totalItems of -1.
                if (invphotos != null)
                {
                    cvInnitialItemPhoto.ItemsSource = invphotos.ToList();
                    totalItems = invphotos.Count - 1;
                    cvInnitialItemPhoto.Position = indexNo - 1;
                    UpdateTitleLabel();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Loads key-exchange photos with the same service query as the room-item and meter
        /// loaders. What differs between the three is the field values passed in.
        /// </summary>
        public void GetInnitialKeyExchangePhotos(int inventoryId, string RoomName, string sectionName, string typeName, string itemName, int? itemId)
        {
            try
            {
                invphotos = reportService.GetInitialReporyPhotoByInvId(originCheckInId, (int)this.inventoryId, this.itemId, roomName, this.sectionName, this.typeName);
                if (invphotos != null)
                {
                    cvInnitialItemPhoto.ItemsSource = invphotos.ToList();
                    totalItems = invphotos.Count - 1;
                    cvInnitialItemPhoto.Position = indexNo - 1;
                    UpdateTitleLabel();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #endregion

        #region Temp Methods

        /// <summary>
        /// Forces a full blocking collection of every generation. It releases nothing held by this
        /// page.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Moves back one photo and stops at position 0.
        /// </summary>
        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (cvInnitialItemPhoto.Position > 0)
                {
                    cvInnitialItemPhoto.Position--;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves forward one photo and stops at totalItems. With four photos, Next does nothing
        /// once Position reaches 3.
        /// </summary>
        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (cvInnitialItemPhoto.Position < totalItems)
                {
                    cvInnitialItemPhoto.Position++;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Closes the popup and hands the shown photo's id to the opener as the event sender, with
        /// null args. Nothing is raised when no handler is attached.
        /// </summary>
        private async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                Image btnMovePhotoImage = sender as Image;
                await btnMovePhotoImage.ScaleTo(1.1, 100, Easing.Linear);
                await btnMovePhotoImage.ScaleTo(1, 100, Easing.Linear);

                PopupService.ClosePopup();
                invphoto currentDisplayImage = invphotos[cvInnitialItemPhoto.Position];
                if (currentDisplayImage != null && isRefresh != null)
                {
                    isRefresh(currentDisplayImage.id, null);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Keeps the title number in step when the user swipes the carousel.
        /// </summary>
        private void MainCarouselView_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            UpdateTitleLabel();
        }

        /// <summary>
        /// Assemble carouselview innitial image title 
        /// </summary>
        public void UpdateTitleLabel()
        {
            // The title counts from one. Position 0 shows as 1.
            int intCurrentIndex = cvInnitialItemPhoto.Position + 1;

            // If innitalPhotoPage matches none of the four names, the label keeps its previous
            // text. For example, MetersDetails with typeName "Water" at Position 1 gives "Water
            // Meter - 2".
            if (innitalPhotoPage == InnitialPhotoPage.PropertyDetails.ToString())
            {
                lblImageTitle.Text = photoType + " - General - " + (intCurrentIndex).ToString();
            }
            else if (innitalPhotoPage == InnitialPhotoPage.AddRoomItem.ToString())
            {
                lblImageTitle.Text = roomName + " - " + itemName + " Boards " + (intCurrentIndex).ToString();
            }
            else if (innitalPhotoPage == InnitialPhotoPage.MetersDetails.ToString())
            {
                lblImageTitle.Text = typeName + " Meter - " + (intCurrentIndex).ToString();
            }
            else if (innitalPhotoPage == InnitialPhotoPage.KeyExchange.ToString())
            {
                lblImageTitle.Text = "Key Exchange " + (intCurrentIndex).ToString();
            }
        }

        /// <summary>
        /// Copies the shown photo under this page's inventory.
        /// </summary>
        private async void CopyPhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                var btnCopyPhoto = sender as Image;
                await btnCopyPhoto.ScaleTo(1.1, 100, Easing.Linear);
                await btnCopyPhoto.ScaleTo(1, 100, Easing.Linear);

                // An index or service error is caught and logged below.
                var currentDisplayImage = invphotos[cvInnitialItemPhoto.Position];

                if (currentDisplayImage != null)
                {
                    // Stamps the photo with this popup's inventoryId before the copy, so the copy
                    // belongs to that inventory. This changes the object held in invphotos itself.
                    currentDisplayImage.InventoryID = inventoryId;
                    if (reportService.CopyInitialPhoto(currentDisplayImage))
                    {
                        Common.DisplaySuccessTopMessage("Photo copied successfully.");
                    }
                }
                // The popup closes whether the copy returned true or false. Only an exception
                // keeps it open.
                PopupService.ClosePopup();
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
