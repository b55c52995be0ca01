/*
 * Shows an inventory item's photos in a carousel popup and lets the user page through them, save
 * the shown photo to the device, e-mail it, pass it on for Dropbox, move it or delete it. The
 * photo list is loaded each time the popup appears, and the carousel position indexes into that
 * list. Delete and move read the list entry at that position, while save, e-mail and Dropbox use
 * the photo field, which a swipe keeps in step with the position. Most actions close the popup and
 * then raise isRefresh, whose sender tells the subscriber what happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Add_Room_Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPhotoPopupPage : PopupPage, IDisposable
    {
        private int inventoryId;
        private int? itemId;
        private byte[] photo;
        /// <summary>
        /// Raised with a sender tag: an empty string on a plain close, "Device" after a device
        /// save, "Dropbox" with an EventPara carrying the image, "Remove" after a delete, or the
        /// photo's id for a move.
        /// </summary>
        public event EventHandler isRefresh;
        private string typeName;
        private string RoomName;
        private string itemName;
        SectionItemService sectionItemService = new SectionItemService();
        ReportService reportService = new ReportService();
        private int indexNo;
        private bool isExported;
        /// <summary>
        /// Last valid carousel position, the photo count minus one; BtnNext_Clicked stops here.
        /// </summary>
        private int totalItems;
        /// <summary>
        /// False only while OnAppearing loads the photos and sets the first position.
        /// </summary>
        public bool IsUpdateLayout = true;
        private int ScrolledValues;

        /// <summary>
        /// indexNo is 1-based: the photo shown first sits at carousel position indexNo - 1.
        /// invPhotoId is not stored. photo is the image used by save, e-mail and cloud storage; a
        /// swipe makes it the shown slide's image.
        /// </summary>
        public AddItemPhotoPopupPage(int inventoryId, int? itemId, byte[] photo, string typeName, string RoomName, string itemName, int invPhotoId, int indexNo, bool isExported)
        {

            InitializeComponent();

            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.photo = photo;
            this.typeName = typeName;
            this.RoomName = RoomName;
            this.itemName = itemName;
            this.indexNo = indexNo;
            this.isExported = isExported;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag brackets the load, so anything reading it during GetItemPhotos sees false.
            IsUpdateLayout = false;
            GetItemPhotos(inventoryId, itemId);
            IsUpdateLayout = true;
        }

        public List<invphoto> invphotos { get; set; }

        public void GetItemPhotos(int inventoryId, int? itemId)
        {
            try
            {
                // Queried again on every appearance, so a photo deleted or moved elsewhere is gone
                // when the popup reopens. A null result leaves the carousel, title and totalItems
                // unchanged.
                this.invphotos = sectionItemService.GetPhotoByInvId(inventoryId, itemId);
                if (invphotos != null)
                {
                    MainCarouselView.ItemsSource = invphotos;
                    // Example: 4 photos give totalItems 3, so positions 0 to 3 are reachable.
                    totalItems = invphotos.Count - 1;
                    // indexNo is 1-based. Example: indexNo 3 selects position 2, and the title
                    // ends in " 3".
                    MainCarouselView.Position = this.indexNo - 1;
                    int index = MainCarouselView.Position + 1;
                    lblImageTitle.Text = this.RoomName + " - " + this.typeName + " - " + this.itemName + " " + index.ToString();
                }
            }
            catch (Exception e)
            {
                Common.DisplayErrorMessage(e.Message);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area around it is tapped, so only the
            // close controls and actions dismiss it.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void bntClose_Clicked(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
            // The empty-string sender tells the subscriber that nothing changed.
            isRefresh(string.Empty, EventArgs.Empty);
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The two ScaleTo calls give a 100 ms grow and shrink as tap feedback before the
                // action runs.
                var btnSave = sender as StackLayout;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // The file name is the current time down to milliseconds, so repeated saves get
                // distinct names. The popup closes and success is shown only when StoreImageFile
                // returns true; on false it stays open with no message.
                if (await DependencyService.Get<IMediaService>().StoreImageFile(System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo))
                {
                    PopupService.ClosePopup();
                    isRefresh("Device", EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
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

        private async void btnStorePhone_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnStorePhone = sender as Image;
                await btnStorePhone.ScaleTo(1.1, 100, Easing.Linear);
                await btnStorePhone.ScaleTo(1, 100, Easing.Linear);
                // Same steps as btnSave_Clicked, but an exception is only logged and no error is
                // shown.
                if (await DependencyService.Get<IMediaService>().StoreImageFile(System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo))
                {
                    PopupService.ClosePopup();
                    isRefresh("Device", EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.imgStored, 2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        private async void btnStoreMail_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnStoreMail = sender as Image;
                await btnStoreMail.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreMail.ScaleTo(1, 100, Easing.Linear);
                // The popup stays open and isRefresh is not raised, so the user can still act on
                // the same photo.
                DependencyService.Get<IEmailSend>().SendMail(photo);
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
                var btnStoreDropbox = sender as Image;
                await btnStoreDropbox.ScaleTo(1.1, 100, Easing.Linear);
                await btnStoreDropbox.ScaleTo(1, 100, Easing.Linear);
                // The popup closes before the event is raised. The subscriber receives the image
                // bytes in the EventPara and does the upload.
                PopupService.ClosePopup();
                EventPara eventPara = new EventPara();
                eventPara.dropboxImage = photo;
                isRefresh("Dropbox", eventPara);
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
                var btnDelete = sender as Image;
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1, 100, Easing.Linear);
                bool answer = await DisplayAlert(ResourceMessage.deletePhoto, ResourceMessage.dltPhoto, "Yes", "No");
                if (answer)
                {
                    // The carousel position is the index into invphotos, so this is the photo
                    // currently shown.
                    invphoto invphoto = invphotos[MainCarouselView.Position];
                    if (invphoto != null)
                    {
                        // Draft media for the photo is removed first. Only the result of
                        // DeleteInvPhotoById decides whether success or failure is shown.
                        reportService.DeleteDraftMedia(inventoryId, invphoto.id);
                        if (reportService.DeleteInvPhotoById(inventoryId, invphoto.id))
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

        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            try
            {
                // The buffer is sized to the whole read stream, so one Read usually copies
                // everything. The loop still runs until Read returns 0, in case a read returns
                // fewer bytes. A zero-length stream writes nothing.
                int Length = (int)readStream.Length;
                Byte[] buffer = new Byte[Length];
                int bytesRead = readStream.Read(buffer, 0, Length);

                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = readStream.Read(buffer, 0, Length);
                }
                // Both streams are closed here, so a caller cannot use either one afterwards.
                readStream.Close();
                writeStream.Close();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Keeps the title number, and the photo that save, e-mail and cloud storage use, in step
        /// with a swipe or a button move. The shown number is the position plus 1.
        /// </summary>
        private void MainCarouselView_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            // The shown number is the position plus one. Example: position 0 shows " 1".
            int index = MainCarouselView.Position + 1;
            // Save, e-mail and Dropbox then act on the photo now shown rather than the one passed
            // to the constructor.
            this.photo = invphotos[MainCarouselView.Position].itemPhoto;
            lblImageTitle.Text = this.RoomName + " - " + this.typeName + " - " + this.itemName + " " + index.ToString();
        }

        private void BtnPrev_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stops at the first photo. A valid move raises PositionSelected, which updates
                // the photo and the title.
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
                // Stops at the last photo, position totalItems.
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

        private async void btnMovePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                var btnMovePhotoImage = sender as Image;
                await btnMovePhotoImage.ScaleTo(1.1, 100, Easing.Linear);
                await btnMovePhotoImage.ScaleTo(1, 100, Easing.Linear);
                // The popup closes first. The subscriber gets the photo id as the sender with null
                // event args, which sets a move apart from the string-tagged outcomes.
                PopupService.ClosePopup();
                invphoto invphoto = invphotos[MainCarouselView.Position];
                // The event is raised only when the subscriber list is non-null, unlike the other
                // handlers.
                if (invphoto != null && isRefresh != null)
                {
                    isRefresh(invphoto.id, null);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        #region IDispose
        public void Dispose()
        {
            // Forces a blocking collection of every generation. It does not release anything this
            // page holds directly.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
