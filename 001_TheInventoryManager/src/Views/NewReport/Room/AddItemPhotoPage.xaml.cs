/*
 * Shows the photos stored for one inventory report item as a grid, and adds new ones from the
 * camera, the device gallery or Dropbox. Picked images go through drawOnImage, which compresses
 * them, stamps a date and encodes them as JPEG. Camera shots go through DrawOnImage and then the
 * canvas paint handler instead. Both paths store the bytes with SavePhotos, and GetPhotosByInvId
 * then reloads the grid. The methods share the invPhotos list, whose IsCheck marks drive deletion,
 * and the isRefresh flag, which decides whether OnAppearing reloads. The "Photos" MessagingCenter
 * subscription made in OnAppearing handles gallery picks on iOS and Android.
 */
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using DLToolkit.Forms.Controls;
using Dropbox.Api.Files;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Add_Room_Items;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SKPaintSurfaceEventArgs = SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs;

namespace TheInventoryManager.Views.NewReport.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// With itemId, this report id keys every photo query and insert on this page, and the move
        /// and delete calls.
        /// </summary>
        private int inventoryId;
        /// <summary>
        /// The room, label, section, type and item names are only passed on to AddItemCamera and
        /// AddItemPhotoPopupPage; this page reads none of them itself.
        /// </summary>
        private string RoomName;
        private string RoomLabel;
        private string sectionName;
        private string typeName;
        private string itemName;
        SectionItemService sectionItemService = new SectionItemService();
        SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Set by DrawOnImage and read, then cleared, by CaptureimageCanvas_PaintSurface. While it
        /// is null, a repaint draws nothing and saves nothing.
        /// </summary>
        private SKImage imgcanvasBackground;
        /// <summary>
        /// The photos loaded last, numbered through indexNo. They are the same objects bound to the
        /// grid, so the IsCheck marks set by the check-mark tap are visible here for counting and
        /// deleting.
        /// </summary>
        List<invphoto> invPhotos;
        /// <summary>
        /// May be null. It is passed unchanged to the service, the camera page and the photo
        /// inserts.
        /// </summary>
        private int? itemId = null;
        /// <summary>
        /// When true, OnAppearing reloads the grid. Paths that have just reloaded set it to false,
        /// so returning from a picker does not query again. The camera paths set it back to true so
        /// the grid reloads after the camera page closes.
        /// </summary>
        private bool isRefresh = true;

        public AddItemPhotoPage(int inventoryId, string RoomName, string RoomLabel, string sectionName, string typeName, string itemName, int? itemId)
        {
            InitializeComponent();
            // Turns off the iOS safe-area insets, so the content is laid out to the screen edges.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Orientation.Unspecified);
            // AnnimationIn is async void and is not awaited, so the title slide runs while the
            // constructor goes on.
            AnnimationIn();
            this.inventoryId = inventoryId;
            this.RoomName = RoomName;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.RoomLabel = RoomLabel;
            invPhotos = new List<invphoto>();
            this.itemId = itemId;
            this.itemName = itemName;
            // Windows and Windows Phone get their own toolbar icon file.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                btnGetPoto.Icon = "icon_Photo1.png";
            }
        }
        #region OnAppearing
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Marks this instance as the current photo page; the "Photos" handler below checks it
            // and returns early on any other instance.
            App.currPhotoPage = this;
            lblTitle.Text = "Photos";
            // Sets the portrait column count each time the page appears; OnSizeAllocated switches
            // to the landscape count when the width exceeds the height.
            ImageRow3();


            if (isRefresh)
            {
                GetPhotosByInvId(inventoryId, itemId);
            }
           

            List<ImageDetails> imgBytes = new List<ImageDetails>();
            // Removing any earlier subscription first keeps repeated appearances from stacking
            // handlers, which would save each picked image once per handler.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                // Only the photo page shown last takes the pick; the others stay subscribed.
                if (App.currPhotoPage != this) return;
                imgBytes = arg.ToList();
                if (imgBytes.Count() > 0)
                {
                    foreach (var img in imgBytes)
                    {
                        // drawOnImage runs synchronously up to its optional device-save await, so
                        // SavePhotos has already inserted each image before the reload below.
                        drawOnImage(img.image, img.imgPath);
                    }
                    // The grid is reloaded right here, so the next OnAppearing need not reload it
                    // again.
                    isRefresh = false;
                    GetPhotosByInvId(inventoryId, itemId);
                    MessagingCenter.Unsubscribe<App, List<byte[]>>(this, "Photos");
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
			// Forces a blocking collection of all generations each time the page leaves the
			// screen.
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A width greater than the height is treated as landscape and gets the wider column
            // layout.
            if (width > height)
            {
                ImageRow4();
            }
            else
            {
                ImageRow3();
            }
        }
        #endregion

        #region Annimation
        public async void AnnimationIn()
        {
            try
            {
                // Moves the title 500 units to the right with zero duration, then slides it back
                // into place over 250 ms.
                await lblTitle.TranslateTo(500, 0, 0, Easing.Linear);
                await lblTitle.TranslateTo(0, 0, 250, Easing.Linear);

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region get photo quality    
        /// <summary>
        /// Maps the CompressPhotos setting to Common.ImageQuality: "0" gives Low, "1" Normal and
        /// "2" High. A missing setting or any other value leaves the current quality unchanged.
        /// </summary>
        public void GetImageQuality()
        {
            try
            {
                var CompressPhotos = settingsService.GetSettingByName(Utility.Settings.CompressPhotos.ToString());
                if (CompressPhotos != null)
                {
                    if (CompressPhotos.sValue == Convert.ToString(1))
                    {
                        Common.ImageQuality = ImageQuality.Normal;
                    }
                    else if (CompressPhotos.sValue == Convert.ToString(0))
                    {
                        Common.ImageQuality = ImageQuality.Low;
                    }
                    else if (CompressPhotos.sValue == Convert.ToString(2))
                    {
                        Common.ImageQuality = ImageQuality.High;
                    }
                }

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region GetPhotosByInvId
        public void GetPhotosByInvId(int inventoryId, int? itemId)
        {
            try
            {
                // This local hides the field, which is replaced only when the service returns a
                // non-null list.
                var invPhotos = sectionItemService.GetPhotoByInvId(inventoryId, itemId);
                if (invPhotos != null)
                {
                    int count = 1;
                    foreach (var photo in invPhotos)
                    {
                        // Numbers the photos from 1 in the order the service returns them, so
                        // three photos get 1, 2 and 3; the number is passed to the photo popup.
                        photo.indexNo = count++;
                    }
                    this.invPhotos = invPhotos;
                    // ToList builds a new list holding the same photo objects, so the grid and
                    // invPhotos share items.
                    flvItemPhotos.FlowItemsSource = invPhotos.ToList();

                }
                // An empty result shows the no-image panel. The delete frame is hidden in both
                // cases, after every reload.
                if (invPhotos.Count() > 0)
                {

                    slNoImage.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                    frmDeletePhoto.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Device rotation method
        /// <summary>
        /// Portrait layout: 3 columns on phones, 4 on every other idiom.
        /// </summary>
        private void ImageRow3()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    flvItemPhotos.FlowColumnCount = 3;
                    break;
                case TargetIdiom.Tablet:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                case TargetIdiom.Desktop:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                case TargetIdiom.TV:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                default:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
            }
        }
        /// <summary>
        /// Landscape layout: 4 columns everywhere except desktop, which gets 8.
        /// </summary>
        private void ImageRow4()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                case TargetIdiom.Tablet:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                case TargetIdiom.Desktop:
                    flvItemPhotos.FlowColumnCount = 8;
                    break;
                case TargetIdiom.TV:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
                default:
                    flvItemPhotos.FlowColumnCount = 4;
                    break;
            }
        }
        #endregion

        #region Tool bar button get photo click
        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            // Cleared up front so that closing the chooser does not reload the grid. Only the
            // camera choice sets it back to true.
            isRefresh = false;
            MediaFile file = new MediaFile("", null, null, null, null);

            try
            {
                // iOS uses the app's own popup menu; Android and Windows use the Acr action sheet
                // with the same two choices.
                if (Device.OS == TargetPlatform.iOS)
                {
                    var popup = new SearchReportMenuPopupPage(new string[] { "Camera", "Gallery" }, ResourceMessage.addPhoto);
                    PopupNavigation.PushAsync(popup, true);
                    // The popup raises isRefresh with the chosen option's text as the sender.
                    popup.isRefresh += async (s1, e1) =>
                    {
                        var status = s1.ToString();

                        if (status == "Camera")
                        {
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                                return;
                            }

                            // Permission is requested only when not already granted. Camera and
                            // storage are asked for together, but only the camera result decides
                            // whether the camera opens.
                            var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                            if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage });
                                cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                            }
                            if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                var camera = new AddItemCamera(inventoryId, RoomName, RoomLabel, sectionName, typeName, itemId);
                                // The camera page raises isRefresh after its own save, and the
                                // grid reloads from the database.
                                camera.isRefresh += (s2, e2) => GetPhotosByInvId(inventoryId, itemId);
                                Navigation.PushAsync(camera);
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                            }
                        }
                        else if (status == "Gallery")
                        {
                            // On iOS and Android this only opens the native picker; the picked
                            // images arrive through the "Photos" subscription.
                            OpenGallary();
                        }
                    };
                }
                else if (Device.OS == TargetPlatform.Android)
                {
                    var actionConfig = new ActionSheetConfig();
                    actionConfig.SetTitle("Add Photo");
                    actionConfig.SetCancel(null, null, null);
                    actionConfig.Add("Camera", async () => {
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                            return;
                        }
                        var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage });
                            cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                        }
                        if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            isRefresh = true;
                            var camera = new AddItemCamera(inventoryId, RoomName, RoomLabel, sectionName, typeName, itemId);
                            camera.isRefresh += (s1, e1) => GetPhotosByInvId(inventoryId, itemId);
                            Navigation.PushAsync(camera);
                        }
                        else
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                        }
                    }, "2130837895");
                    actionConfig.Add("Gallery", () => { OpenGallary(); }, "2130837912");
                    UserDialogs.Instance.ActionSheet(actionConfig);
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    var actionConfig = new ActionSheetConfig();
                    actionConfig.SetTitle("Add Photo");
                    actionConfig.SetCancel(null, null, null);
                    // The Windows camera action skips the permission check used on iOS and
                    // Android.
                    actionConfig.Add("Camera", () => {
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                            return;
                        }
                        isRefresh = true;
                        var camera = new AddItemCamera(inventoryId, RoomName, RoomLabel, sectionName, typeName, itemId);
                        camera.isRefresh += (s1, e1) => GetPhotosByInvId(inventoryId, itemId);
                        Navigation.PushAsync(camera);
                    }, "2130837895");
                    actionConfig.Add("Gallery", () => { OpenGallary(); }, "2130837912");
                    UserDialogs.Instance.ActionSheet(actionConfig);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion 

        #region On Save Gallery Photo
        /// <summary>
        /// The photo goes to this page's item, as the camera's do (AddItemCamera.SavePhotos).
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                // The bytes are stored as given. drawOnImage passes a compressed JPEG; the canvas
                // path passes the snapshot's default Encode() output.
                invphoto invPhoto = new invphoto()
                {
                    InventoryID = inventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                sectionItemService.InsertRoomItemPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region ListView selected Event
        private void flvItemPhotos_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var invPhoto = e.Item as invphoto;

                // The popup gets the tapped photo's bytes, ids and 1-based indexNo, with the
                // page's names for its display.
                var popup = new AddItemPhotoPopupPage(inventoryId, invPhoto.item_id, invPhoto.itemPhoto, typeName, RoomName, itemName, invPhoto.id, invPhoto.indexNo, false);
                // The sender says which popup action ran: an int photo id means move, otherwise
                // its text is "Dropbox" or "Remove", and for Dropbox the bytes come in EventPara.
                popup.isRefresh += async (s1, e1) =>
                {
                    try
                    {
                        // The popup's move button sends the photo's id: it goes to the item picked next.
                        if (s1 is int photoId)
                        {
                            // Opens the item picker. It reports the chosen row as an invdata, and
                            // the photo is reassigned only when that row has a positive item_id.
                            var movePopup = new MoveItemPhotosPopup(inventoryId, false);
                            movePopup.Refresh += (s2, e2) =>
                            {
                                var item = s2 as invdata;
                                if (item != null && item.item_id > 0)
                                {
                                    sectionItemService.UpdateInvPhotoItemIDById(item.item_id, photoId, inventoryId);
                                }
                                // The grid reloads whether or not an item was picked.
                                GetPhotosByInvId(inventoryId, itemId);
                            };
                            await PopupNavigation.PushAsync(movePopup);
                            // Returning here keeps the move out of the internet check and the
                            // upload spinner below.
                            return;
                        }

                        // This check runs before the action is read, so when offline a "Remove"
                        // action also shows this message and skips the reload.
                        if (!Common.isInternetConnected(this))
                        {
                            Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                            return;
                        }
                        // The finally block hides this spinner on every exit, including the
                        // exception path.
                        UserDialogs.Instance.ShowLoading("Uploading...");
                        if (s1.ToString() == "Dropbox")
                        {
                            var image = ((EventPara)e1).dropboxImage;
                            var dropBoxSettings = settingsService.GetSettingByName(Utility.Settings.DropboxToken.ToString());
                            if (dropBoxSettings != null)
                            {
                                // Uses the stored Dropbox token. Each upload gets a new name under
                                // /Inventory/Inv-<guid>.jpg, so Overwrite mode never meets an
                                // existing file of the same name.
                                using (var dbx = new Dropbox.Api.DropboxClient(dropBoxSettings.sValue))
                                {
                                    Stream mem = new MemoryStream(image);
                                    await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid() + ".jpg", WriteMode.Overwrite.Instance, false, body: mem);
                                    Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                    GetPhotosByInvId(inventoryId, itemId);
                                }

                            }
                            else
                            {
                                // With no stored token, the bytes and the photo's ids go to
                                // UploadDropBoxPage, and the grid reloads at once without waiting
                                // for that page.
                                Navigation.PushAsync(new UploadDropBoxPage(image, invPhoto.id, invPhoto.InventoryID));
                                GetPhotosByInvId(inventoryId, itemId);
                            }
                        }
                        else if (s1.ToString() == "Remove")
                        {
                            // "Remove" only reloads the grid; this handler deletes nothing itself.
                            GetPhotosByInvId(inventoryId, itemId);
                        }

                    }
                    catch (Exception ex)
                    {
                        Common.DisplayErrorMessage(ex.Message);
                        UserDialogs.Instance.HideLoading();
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                };
                PopupNavigation.PushAsync(popup, true);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Compress Image method
        /// <summary>
        /// Common.Image_Quality is used twice: as the target longest edge in ReSizeImage and as the
        /// JPEG quality. On failure it shows the error and returns null.
        /// </summary>
        public byte[] CompressImage(byte[] imgBytes)
        {
            byte[] redimension = null;
            try
            {
                redimension = SKImage.FromBitmap(ReSizeImage(imgBytes)).Encode(SKEncodedImageFormat.Jpeg, Common.Image_Quality).ToArray();

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            return redimension;
        }

        /// <summary>
        /// Scales so the longer side equals Common.Image_Quality and keeps the aspect ratio. With a
        /// value of 1000, a 4000x3000 image gives ratio 0.25 and 1000x750, and 3000x4000 gives
        /// 750x1000. Smaller images are scaled up. Returns null on any failure.
        /// </summary>
        public SKBitmap ReSizeImage(byte[] imgBytes)
        {
            SKBitmap bitmap = null;
            try
            {
                using (var stream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap original = SKBitmap.Decode(stream))
                    {
                        int width = original.Width;
                        int height = original.Height;
                        float ratioX = 0;
                        float ratioY = 0;
                        if (width >= height)
                        {
                            ratioX = (float)Common.Image_Quality / width;
                            ratioY = ratioX;
                        }
                        else
                        {
                            ratioY = (float)Common.Image_Quality / height;
                            ratioX = ratioY;
                        }
                        // The int casts truncate, so a fractional result such as 749.9 becomes
                        // 749.
                        width = (int)(width * ratioX);
                        height = (int)(height * ratioY);
                        var info = original.Info;
                        info.Width = width;
                        info.Height = height;
                        bitmap = original.Resize(info, SKBitmapResizeMethod.Box);

                    }
                }

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            return bitmap;
        }
        #endregion

        #region Gallary Button 
        /// <summary>
        /// Opens the platform picker. Only the Windows path returns the images here; iOS and
        /// Android hand them to the "Photos" subscription.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> imgBytes = new List<ImageDetails>();
                if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                {
                    await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // Windows returns the picked images directly, and they are handled as the
                    // "Photos" message handler does.
                    imgBytes = await DependencyService.Get<DependencyServices.IMediaService>().OpenGalleryWindow();
                    if (imgBytes.Count() > 0)
                    {
                        foreach (var img in imgBytes)
                        {
                            drawOnImage(img.image, img.imgPath);
                        }
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, itemId);
                    }
                }

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // HideLoading also runs on iOS and Android, where no spinner was shown.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Lets the user choose between Gallery and Dropbox. Cancel or an empty result does
        /// nothing; the Gallery choice runs the same steps as OpenGallary.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                string result = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                if (!string.IsNullOrEmpty(result) && result != "Cancel")
                {
                    if (result == "Dropbox")
                    {

                        var dropBoxSettings = settingsService.GetSettingByName(Utility.Settings.DropboxToken.ToString());
                        // With a stored token, the Dropbox browser opens at once.
                        if (dropBoxSettings != null)
                        {
                            OpenDropboxUI(dropBoxSettings);
                        }
                        else
                        {
                            // Without a token, UploadDropBoxPage opens first. When it raises
                            // refreshPage, OpenDropboxUI runs with no argument and reads the token
                            // from settings again.
                            UploadDropBoxPage dropBoxUploadPage = new UploadDropBoxPage(false);
                            dropBoxUploadPage.refreshPage += (s1, e1) =>
                            {
                                OpenDropboxUI();
                            };
                            Navigation.PushAsync(dropBoxUploadPage);
                        }
                    }
                    else
                    {
                        List<ImageDetails> imgBytes = new List<ImageDetails>();
                        if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                        {
                            await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery();
                        }
                        else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            imgBytes = await DependencyService.Get<DependencyServices.IMediaService>().OpenGalleryWindow();
                            if (imgBytes.Count() > 0)
                            {
                                foreach (var img in imgBytes)
                                {
                                    drawOnImage(img.image, img.imgPath);
                                }
                                isRefresh = false;
                                GetPhotosByInvId(inventoryId, itemId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// A null argument makes it read the token from settings. The popup raises refresh with the
        /// chosen image's bytes as the sender, and anything that is not a byte array is ignored.
        /// </summary>
        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(Utility.Settings.DropboxToken.ToString());
            }
            var popup = new DropboxImagesPopup(dropBoxSettings);
            popup.refresh += (s1, e1) =>
            {
                byte[] imgBytes = s1 as byte[];
                if (imgBytes != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // The null path means the stamp uses the current time, since there is no file
                    // to read a taken date from.
                    drawOnImage(imgBytes, null);
                    isRefresh = false;
                    GetPhotosByInvId(inventoryId, itemId);
                    UserDialogs.Instance.HideLoading();
                }
            };
            PopupNavigation.PushAsync(popup, true);
        }
        #endregion

        #region On Camera Button click
        /// <summary>
        /// Takes a small rear-camera photo at compression quality 100 without saving it to the
        /// album. After a fixed 5000 ms wait it shows the capture canvas and passes the bytes to
        /// DrawOnImage. The save itself happens later, in CaptureimageCanvas_PaintSurface.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                MediaFile file = new MediaFile("", null, null, null, null);               

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    base.DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                    return;
                }

                file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100
                });
                if (file != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    await Task.Delay(5000);
                    CaptureimageCanvas.IsVisible = true;
                    // The bytes are copied out before the media file is disposed below.
                    byte[] imageBytes = Common.MediaFileToByte(file);
                  
                    await DrawOnImage(imageBytes);
                    isRefresh = false;
                  
                    file.Dispose();
                }
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion 

        #region DrawOnImage method
        /// <summary>
        /// Resizes the photo to the main display's pixel size without keeping its aspect ratio, and
        /// stores it as the canvas background. The repaint it triggers is what saves the photo. Any
        /// exception is swallowed, so a failed decode gives no repaint, no save and no message.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            SKBitmap imageBase = SKBitmap.Decode(imgBytes);
            try
            {
                using (var stream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap original = SKBitmap.Decode(stream))
                    {
                        var info = original.Info;
                        var device = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

                        // For a 1080x2340 display, any photo is stretched to exactly 1080x2340.
                        info.Width = Convert.ToInt32(device.Width);
                        info.Height = Convert.ToInt32(device.Height);
                        SKBitmap bitmap = original.Resize(info, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                        CaptureimageCanvas.InvalidateSurface();
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region api paint surface event 
        /// <summary>
        /// Acts only while a background is pending. It draws the background, stamps the time,
        /// snapshots the surface, saves it, then clears the background so later repaints save
        /// nothing.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                SKCanvas canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    var paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right
                    };
                    // Right-aligned yellow outline text with its end 50 units from the image's
                    // right edge and its baseline at y = 20.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, 20, paint);
                    // The snapshot is the whole surface, so it has the surface's size, which may
                    // differ from the image's.
                    var snap = e.Surface.Snapshot();
                    byte[] imageBytes = snap.Encode().ToArray();

                    SavePhotos(imageBytes);
                    // Clearing the background before the reload is what keeps each camera shot
                    // from being saved more than once.
                    imgcanvasBackground = null;
                    CaptureimageCanvas.IsVisible = false;

                    canvas.Clear();   
                    GetPhotosByInvId(inventoryId, itemId);
                    // When the StorePhotos setting is "1", the photo is also written to the device
                    // under "TimPhotos", named by the current time to the millisecond.
                    var StorePhotos = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                    if (StorePhotos != null && StorePhotos.sValue == "1")
                    {
                        await DependencyService.Get<DependencyServices.IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", imageBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region Check mark event for select the image
        /// <summary>
        /// Toggles the tapped photo's check mark. The image source's string form is compared after
        /// removing a "File: " prefix. The number of checked photos then drives the delete button:
        /// two checked photos show "Delete (2)", and none hides it.
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                string Check = "icon_CheckAns.png";
                string Uncheck = "icon_UnCheckWhite.png";
                var layout = (StackLayout)sender;
                var invPhoto = layout.BindingContext as invphoto;
                // The first child of the tapped layout is the check-mark Image.
                var img = (layout.Children[0] as Image);
                if (img.Source.ToString().Replace("File: ", "") == Check)
                {
                    img.Source = Uncheck;
                    invPhoto.IsCheck = Uncheck;
                }
                else
                {
                    img.Source = Check;
                    invPhoto.IsCheck = Check;
                }
                // Counting over invPhotos works because its items are the same objects the grid
                // binds to.
                int count = invPhotos.Where(r => r.IsCheck == Check).ToList().Count();

                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({count})";
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({count})";
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Delete Button Event
        /// <summary>
        /// Pulses the delete frame, asks for confirmation with the number of checked photos, then
        /// deletes and reloads. The confirmation also appears when the count is zero, and then
        /// nothing is deleted.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                var selectPhotos = invPhotos.Where(p => p.IsCheck == "icon_CheckAns.png").ToList();
                if (await DisplayAlert(ResourceMessage.notification, "Are you sure you wan't to delete selected " + selectPhotos.Count.ToString() + " photos?", "Yes", "No"))
                {
                    if (selectPhotos.Count() > 0)
                    {
                        foreach (var photos in selectPhotos)
                        {
                            // Both delete calls take the inventory id and the photo's item_id; the
                            // returned flags do not change the flow.
                            var isData = sectionItemService.DeleteInvDataPhoto(inventoryId, photos.item_id);
                            var isPhoto = sectionItemService.DeleteInvPhoto(inventoryId,photos.item_id);
                            if(isData && isPhoto)
                            {
                                continue;
                            }
                        }                        
                        // The frame is hidden before the reload; GetPhotosByInvId also hides it.
                        frmDeletePhoto.IsVisible = false;
                        GetPhotosByInvId(inventoryId, itemId);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    
        /// <summary>
        /// Compresses through Common.CompressImage, then stamps the date in yellow at the bottom
        /// right, 10 units from the right edge and 5 from the bottom. It encodes the result as JPEG
        /// at quality 100 and saves it, and also writes it to the device when StorePhotos is "1".
        /// Exceptions are swallowed, so a failed image is neither saved nor reported.
        /// </summary>
        public async Task drawOnImage(byte[] imageBytes, string imagePath)
        {           
            try
            {                
                Stream mem = new MemoryStream(Common.CompressImage(imageBytes));
                    using (var stream = new SKManagedStream(mem))
                    {
                        using (SKBitmap bitmap = SKBitmap.Decode(stream))
                        {
                            SKCanvas canvas = new SKCanvas(bitmap);
                            var paint = new SKPaint
                            {
                                Style = SKPaintStyle.StrokeAndFill,
                                Color = new SKColor(255, 255, 0),
                                StrokeWidth = 0.6F,
                                TextSize = 15,
                                IsAntialias = true,
                                TextAlign = SKTextAlign.Right
                            };
                            DateTime? dt = null;
                            // A file path lets the stamp use the photo's taken date. Without a
                            // path, or when no date is found, the current time is used.
                            if(!string.IsNullOrEmpty(imagePath))
                            {
                                dt = Common.GetTakenDateFromImage(imagePath);
                            }                           
                            canvas.DrawText((dt ?? DateTime.Now).ToString("dd MMM yyyy hh:mm"), bitmap.Width - 10, bitmap.Height - 5, paint);
                            Image img = new Image();
                            var snap = SKImage.FromBitmap(bitmap);
                            byte[] imagesBytes = snap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
                            SavePhotos(imagesBytes);
                         
                            var StorePhotos = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                            if (StorePhotos != null && StorePhotos.sValue == "1")
                            {
                                await DependencyService.Get<DependencyServices.IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", imagesBytes);
                            }
                        }
                    }
            }
            catch (Exception ex)
            { 
            }
        }
        /// <summary>
        /// Forces a blocking collection of all generations, as OnDisappearing does.
        /// </summary>
        public void Dispose()
        {
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
