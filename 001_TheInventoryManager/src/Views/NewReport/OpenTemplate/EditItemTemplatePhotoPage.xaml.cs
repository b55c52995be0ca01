/*
 * Shows the photos stored locally for one inventory item in a grid, and lets the user add photos
 * from the camera, the device gallery or Dropbox, select photos for deletion, or open a tapped
 * photo in a popup that can remove it or upload it to Dropbox. Gallery and Dropbox images go
 * through drawOnImage, which stamps a date onto the bitmap, encodes it as JPEG, stores it through
 * SavePhotos and may also write a copy to device storage. OpenCamera instead goes through
 * DrawOnImage and the canvas PaintSurface handler, which stamp the current time, snapshot the
 * canvas and save it. After each change GetImageByItemId reloads the grid from the local store and
 * replaces invPhotos, the list that selection and deletion read. The isRefresh flag decides
 * whether OnAppearing reloads the list, and isExported makes the add button and photo taps show a
 * message instead of editing.
 */
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.NewTemplate;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditItemTemplatePhotoPage : ContentPage, IDisposable
    {
        #region page propertie
        /// <summary>
        /// InventoryId and itemId together select which photo rows are loaded, and both are written
        /// onto every new invphoto; itemId may be null and is passed on unchanged.
        /// </summary>
        int InventoryId;
        int? itemId;
        string itemName;
        /// <summary>
        /// When true, the add button and tapping a photo only show the rptNotEdited message.
        /// </summary>
        bool isExported;
        /// <summary>
        /// Set by DrawOnImage and consumed by CaptureimageCanvas_PaintSurface: the first paint
        /// after it is set saves the photo and sets it back to null, so later repaints save
        /// nothing.
        /// </summary>
        SKImage imgcanvasBackground;
        /// <summary>
        /// Holds the list last loaded by GetImageByItemId; its items are the same objects bound to
        /// the grid, so IsCheck values set through a cell's BindingContext are visible here.
        /// </summary>
        List<invphoto> invPhotos;
        SectionItemService sectionItemService = new SectionItemService();
        ReportService reportService = new ReportService();
        SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Starts true so the first OnAppearing loads the photos; the add button sets it false so
        /// returning from a picker does not reload, and the camera path sets it back to true so
        /// returning from the camera page does.
        /// </summary>
        bool isRefresh = true;
        #endregion

        #region page load events
        //page constructor and loads fire first when you navigate to this page
        public EditItemTemplatePhotoPage(int InventoryId, int? itemId, string itemName, bool isExported)
        {
            InitializeComponent();
            // Turns off the iOS safe area, so the page layout extends under the status bar and
            // notch.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Utility.Orientation.Unspecified);
            // Not awaited, so the title animation runs while construction continues.
            AnnimationIn();

            this.InventoryId = InventoryId;
            this.itemId = itemId;
            this.itemName = itemName;
            this.isExported = isExported;

            // Starts empty so the selection and delete handlers have a list to filter before the
            // first load.
            invPhotos = new List<invphoto>();

            // On Windows platforms the add button uses a different icon file.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                btnGetPoto.Icon = "icon_Photo1.png";
        }

        //after onload page is ready and this event fire
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The page shown last is the one a gallery pick belongs to.
            App.currPhotoPage = this;

            //set page title
            lblTitle.Text = "Photos";

            #region load all item photos from local
            // Applies the portrait column count; OnSizeAllocated switches to the landscape count
            // whenever width exceeds height.
            ImageRow3();
            // Skipped while isRefresh is false, so returning from the gallery or Dropbox pickers
            // keeps the list those paths already reloaded.
            if (isRefresh)
            {
                GetImageByItemId(InventoryId, itemId);

            }
            #endregion
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a blocking collection of every generation each time the page leaves the
            // screen, including when the camera page is pushed on top of it.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }       
        #endregion

        #region Other methods
        //title label animation in
        public async void AnnimationIn()
        {
            try
            {
                // Moves the title 500 units right with zero duration, then slides it back over 250
                // ms, so it appears to enter from the right.
                await lblTitle.TranslateTo(500, 0, 0);
                await lblTitle.TranslateTo(0, 0, 250);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        //Bind item images 
        public void GetImageByItemId(int InventoryId, int? itemId)
        {
            try
            {
                // The service returns the photo rows that match this InventoryId and itemId pair.
                var imgdata = sectionItemService.GetAllItemPhotoByItemId(InventoryId, itemId);
                if (imgdata != null)
                {
                    invPhotos = imgdata;
                    // ToList gives the grid its own list instance, while the invphoto objects are
                    // shared with invPhotos.
                    flvItemPhotos.FlowItemsSource = imgdata.ToList();
                }
                // The delete frame is hidden in both branches, so after any reload it stays hidden
                // until ChkImgSelect_Tapped shows it again.
                if (imgdata.Count() > 0)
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

        /// <summary>
        /// Landscape uses ImageRow4 and portrait ImageRow3: a phone shows 3 columns in portrait and
        /// 4 in landscape, a tablet 4 in both, and a desktop 4 in portrait and 8 in landscape.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            //Make adjustments to your layout for each orienation
            if (width > height)
                ImageRow4();
            else
                ImageRow3();
        }
        /// <summary>
        /// Portrait layout: 3 columns on a phone and 4 on every other idiom.
        /// </summary>
        private void ImageRow3()
        {
            /** list appear on phone**/
            if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
                flvItemPhotos.FlowColumnCount = 3;


            /** list appear on tablet**/
            else if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet)
                flvItemPhotos.FlowColumnCount = 4;


            /** list appear on Desktop**/
            else if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Desktop)
                flvItemPhotos.FlowColumnCount = 4;
            else
                flvItemPhotos.FlowColumnCount = 4;
        }

        /// <summary>
        /// Landscape layout: 8 columns on a desktop and 4 on every other idiom.
        /// </summary>
        private void ImageRow4()
        {
            /** list appear on phone**/
            if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
                flvItemPhotos.FlowColumnCount = 4;


            /** list appear on tablet**/
            else if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet)
                flvItemPhotos.FlowColumnCount = 4;


            /** list appear on Desktop**/
            else if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Desktop)
                flvItemPhotos.FlowColumnCount = 8;
            else
                flvItemPhotos.FlowColumnCount = 4;
        }
        #endregion

        #region events
        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (isExported == false)
                {
                    // Cleared so that returning from the action sheet or a gallery picker does not
                    // trigger a reload in OnAppearing; the camera choice sets it back to true just
                    // before pushing the camera page.
                    isRefresh = false;
                    var mediaFile = new MediaFile("", null);
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        // On iOS the choice comes from a popup page that raises its isRefresh
                        // event with the chosen option string as the sender.
                        var popUpMenuPage = new Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(new string[] { "Camera", "Gallery" }, Resource.ResourceMessage.addPhoto);
                        PopupNavigation.PushAsync(popUpMenuPage, true);
                        popUpMenuPage.isRefresh += async (se, ev) => {
                            string action = (string)se;
                            switch (action)
                            {
                                case "Camera":
                                    // Without a usable camera, an alert is shown and nothing else
                                    // happens.
                                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                                    {
                                        await DisplayAlert(Resource.ResourceMessage.notification, Resource.ResourceMessage.noCamera, "OK");
                                        return;
                                    }
                                    // If the camera permission is not granted yet, camera and
                                    // storage are requested together, but only the camera result
                                    // decides whether to continue.
                                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                    {
                                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage });
                                        status = results[Plugin.Permissions.Abstractions.Permission.Camera];
                                    }
                                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                    {
                                        isRefresh = true;
                                        // The camera page receives InventoryId and itemId; this
                                        // page sees the new photo through the OnAppearing reload
                                        // that isRefresh now allows.
                                        Navigation.PushAsync(new Views.Camera.EditItemTemplateCamera(InventoryId, itemId));
                                    }
                                    else
                                    {
                                        Common.DisplayInfoMessage(Resource.ResourceMessage.strPermissionDenied);
                                    }


                                    break;
                                case "Gallery":
                                    // Gallery picks are saved and reloaded inside OpenGallary,
                                    // which is started without awaiting.
                                    OpenGallary();
                                    break;
                            }
                        };
                    }
                    else if (Device.OS == TargetPlatform.Android)
                    {
                        // Android shows the same two options through an Acr.UserDialogs action
                        // sheet with a cancel button; the third argument of each Add is the
                        // option's icon, passed as given.
                        ActionSheetConfig config = new ActionSheetConfig();
                        config.SetTitle("Add Photo");
                        config.SetCancel();
                        config.Add("Camera", async () => {
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert(Resource.ResourceMessage.notification, "No camera avaialble.", "OK");
                                return;
                            }
                            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage });
                                status = results[Plugin.Permissions.Abstractions.Permission.Camera];
                            }
                            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                Navigation.PushAsync(new Views.Camera.EditItemTemplateCamera(InventoryId, itemId));
                            }
                            else
                            {
                                Common.DisplayInfoMessage(Resource.ResourceMessage.strPermissionDenied);
                            }

                        }, "2130837895");
                        config.Add("Gallery", async () => { OpenGallary(); }, "2130837912");
                        UserDialogs.Instance.ActionSheet(config);
                    }
                    else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                    {
                        // The Windows branch checks only that a camera exists and asks for no
                        // permissions before opening the camera page.
                        ActionSheetConfig config = new ActionSheetConfig();
                        config.SetTitle("Add Photo");
                        config.SetCancel();
                        config.Add("Camera", async () =>
                        {
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert(Resource.ResourceMessage.notification, Resource.ResourceMessage.noCamera, "OK");
                                return;
                            }

                            isRefresh = true;
                            Navigation.PushAsync(new Views.Camera.EditItemTemplateCamera(InventoryId, itemId));
                        }, "2130837895");
                        config.Add("Gallery", async () => { OpenGallary(); }, "2130837912");
                        UserDialogs.Instance.ActionSheet(config);
                    }

                }
                else
                {
                    // Exported reports cannot get new photos; only a message is shown.
                    Common.DisplayInfoMessage(Resource.ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        //save imgages in localdatabase
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                // Ties the encoded bytes to this page's InventoryId and itemId; the grid is not
                // refreshed here, so callers reload with GetImageByItemId afterwards.
                invphoto inspectorItemsPhoto = new invphoto
                {
                    InventoryID = InventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };

                sectionItemService.InsertInspItemPhoto(inspectorItemsPhoto);
            }
            catch (Exception ex)
            {
                // Errors are shown and not rethrown, so callers continue as though the insert
                // succeeded.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void flvItemPhotos_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            invphoto invPhoto = new invphoto();
            try
            {
                invPhoto = (invphoto)e.Item;

                if (isExported == false)
                {
                    // The popup gets the tapped photo's own item_id, bytes, id and indexNo, plus
                    // the page's itemName.
                    var popUp = new Views.Popup.NewTemplate.AddItemPhotoPopupPage(InventoryId, invPhoto.item_id, invPhoto.itemPhoto, itemName, invPhoto.id,invPhoto.indexNo);
                    // The popup raises isRefresh with its action string as the sender: "Dropbox"
                    // uploads and "Remove" reloads, while any other value only shows and hides the
                    // loading dialog.
                    popUp.isRefresh += async (s1, e1) =>
                    {
                        try
                        {
                            // The connection is checked before the loading dialog appears;
                            // returning here still runs the finally block, which hides the dialog.
                            if (s1.ToString() == "Dropbox" && !Common.isInternetConnected(this))
                            {
                                Common.DisplayInfoMessage(Resource.ResourceMessage.checkIntenet);
                                return;
                            }
                            UserDialogs.Instance.ShowLoading("Uploading...");
                            if (s1.ToString() == "Dropbox")
                            {
                                byte[] dropboxImage = (e1 as EventPara).dropboxImage;
                                // A stored Dropbox token allows an immediate upload; without one,
                                // the upload page handles the image.
                                var dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                if (dropBoxSettings != null)
                                {
                                    using (var dbx = new Dropbox.Api.DropboxClient(dropBoxSettings.sValue))
                                    {
                                        Stream mem = new MemoryStream(dropboxImage);
                                        // Each upload goes under /Inventory with a new GUID in the
                                        // file name, so the Overwrite mode only matters if a name
                                        // were ever reused.
                                        var updated = await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", Dropbox.Api.Files.WriteMode.Overwrite.Instance, body: mem);
                                        Common.DisplaySuccessMessage(Resource.ResourceMessage.imgUploaded, 2);
                                        GetImageByItemId(InventoryId, itemId);
                                    }

                                }
                                else
                                {
                                    // The upload page gets the image plus the photo and inventory
                                    // ids; the list is reloaded at once, without waiting for that
                                    // page.
                                    Navigation.PushAsync(new UploadDropBoxPage(dropboxImage, invPhoto.id, invPhoto.InventoryID));
                                    GetImageByItemId(InventoryId, itemId);
                                }



                            }
                            else if (s1.ToString() == "Remove")
                            {
                                // Only the reload happens here; this handler does not delete
                                // anything itself.
                                GetImageByItemId(InventoryId, itemId);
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
                    // The popup is pushed after its handler is attached, so its first event is not
                    // missed.
                    PopupNavigation.PushAsync(popUp, true);

                }
                else
                {
                    Common.DisplayInfoMessage(Resource.ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void OpenGallary()
        {
            try
            {
                var imgBytes = new List<Utility.ImageDetails>();
                // On iOS and Android the picked images do not come back from OpenGallery; they
                // arrive later as a "Photos" message, handled by the subscription below.
                if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                    await DependencyService.Get<IMediaService>().OpenGallery();
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // On Windows the picker returns the images directly; if it returns none,
                    // control falls through to the message subscription.
                    var imgx = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    if (imgx.Count() > 0)
                    {
                        imgBytes = imgx.ToList();
                        foreach (var item in imgBytes)
                        {
                            // drawOnImage is not awaited, but it runs synchronously up to its
                            // first await, which comes after SavePhotos, so the rows already exist
                            // when the list reloads.
                            drawOnImage(item.image, item.imgPath);

                        }
                        isRefresh = false;
                        GetImageByItemId(InventoryId, itemId);
                        return;
                    }
                }
                // Unsubscribing first keeps at most one handler for this page, so repeated gallery
                // opens do not save each picked image several times.
                MessagingCenter.Unsubscribe<App, List<Utility.ImageDetails>>(this, "Photos");
                MessagingCenter.Subscribe<App, List<Utility.ImageDetails>>(this, "Photos", (s1, arg) =>
                {
                    // Each ImageDetails carries the image bytes and its file path; the path lets
                    // drawOnImage stamp the date the photo was taken.
                    imgBytes = arg.ToList();
                    if (imgBytes.Count() > 0)
                    {
                        foreach (var item in imgBytes)
                        {
                            drawOnImage(item.image, item.imgPath);
                        }
                        isRefresh = false;
                        GetImageByItemId(InventoryId, itemId);
                        // The handler removes itself after the first non-empty batch; an empty
                        // message leaves it subscribed.
                        MessagingCenter.Unsubscribe<App, List<Utility.ImageDetails>>(this, "Photos");
                    }
                });
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs once OpenGallery returns, even on iOS and Android where no loading dialog
                // was shown.
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void OpenGallaryWithDropbox()
        {
            try
            {
                // The sheet is shown on the application's main page, not on this page; it returns
                // the chosen label, "Cancel", or null when dismissed.
                string action = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");


                if (!string.IsNullOrEmpty(action))
                {
                    if (action != "Cancel")
                    {
                        if (action == "Dropbox")
                        {
                            var dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                            if (dropBoxSettings == null)
                            {
                                // Without a token the upload page is opened first, and its
                                // refreshPage event opens the Dropbox browser, which then reads
                                // the token again from settings.
                                var UploadPage = new UploadDropBoxPage(false);
                                UploadPage.refreshPage += (s1, e1) =>
                                {
                                    OpenDropboxUI();
                                };
                                Navigation.PushAsync(UploadPage);
                            }
                            else
                            {
                                OpenDropboxUI(dropBoxSettings);
                            }
                        }
                        else
                        {
                            // Same gallery steps as OpenGallary, including the single "Photos"
                            // subscription that removes itself after one non-empty batch.
                            var imgBytes = new List<Utility.ImageDetails>();
                            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                                await DependencyService.Get<IMediaService>().OpenGallery();
                            else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                            {
                                UserDialogs.Instance.ShowLoading("Loading..");
                                var imgx = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                                if (imgx.Count() > 0)
                                {
                                    imgBytes = imgx.ToList();
                                    foreach (var item in imgBytes)
                                    {
                                        drawOnImage(item.image, item.imgPath);

                                    }
                                    isRefresh = false;
                                    GetImageByItemId(InventoryId, itemId);
                                    return;
                                }
                            }
                            MessagingCenter.Unsubscribe<App, List<Utility.ImageDetails>>(this, "Photos");
                            MessagingCenter.Subscribe<App, List<Utility.ImageDetails>>(this, "Photos", (s1, arg) =>
                            {
                                imgBytes = arg.ToList();
                                if (imgBytes.Count() > 0)
                                {
                                    foreach (var item in imgBytes)
                                    {
                                        drawOnImage(item.image, item.imgPath);
                                    }
                                    isRefresh = false;
                                    GetImageByItemId(InventoryId, itemId);
                                    MessagingCenter.Unsubscribe<App, List<Utility.ImageDetails>>(this, "Photos");
                                }
                            });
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

        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            // Called without an argument from the upload page's event, so the token is read from
            // settings here.
            if (dropBoxSettings == null)
                dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());

            var dropboxPopup = new DropboxImagesPopup(dropBoxSettings);
            dropboxPopup.refresh += (s1, e1) =>
            {
                // The popup passes the chosen image bytes as the sender; a null or non-byte sender
                // is ignored.
                var dropboxImage = s1 as byte[];
                if (dropboxImage != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // A null path makes drawOnImage stamp the current time instead of a taken
                    // date.
                    drawOnImage(dropboxImage, null);
                    isRefresh = false;
                    GetImageByItemId(InventoryId, itemId);
                    UserDialogs.Instance.HideLoading();
                }
            };
            PopupNavigation.PushAsync(dropboxPopup, true);
        }
        //open camera
        public async void OpenCamera()
        {
            try
            {
                MediaFile file = new MediaFile("", null);
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(Resource.ResourceMessage.alert, Resource.ResourceMessage.noCamera, "OK");
                    return;
                }

                // Uses the rear camera and small photo size, does not save to the album, and
                // returns null when the user cancels.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100
                });

                if (file != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    // Waits five seconds with the loading dialog shown before the canvas is made
                    // visible and the photo decoded.
                    await Task.Delay(5000);
                    // The canvas must be visible to be painted; the save happens in
                    // CaptureimageCanvas_PaintSurface, not here.
                    CaptureimageCanvas.IsVisible = true;
                    byte[] imgBytes = Common.MediaFileToByte(file);
                    await DrawOnImage(imgBytes);
                    isRefresh = false;
                    // The media file is disposed only after its bytes have been copied out.
                    file.Dispose();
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

        //draw on image  
        public async Task DrawOnImage(byte[] imgBytes)
        {
            var _image = SKBitmap.Decode(imgBytes);
            try
            {

                using (SKManagedStream skstream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap sKBitmap = SKBitmap.Decode(skstream))
                    {
                        var info = sKBitmap.Info;
                        // The target size is the main display's size in pixels, so the aspect
                        // ratio is not kept: a 4000x3000 photo on a 1080x1920 display becomes
                        // 1080x1920.
                        info.Width = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width);
                        info.Height = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height);

                        //resize
                        _image = sKBitmap.Resize(info, SKBitmapResizeMethod.Box);
                        // Kept as an SKImage for the paint handler, which draws and saves it.
                        imgcanvasBackground = SKImage.FromBitmap(_image);

                        // Invalidating raises PaintSurface, where the timestamp is drawn and the
                        // photo saved.
                        CaptureimageCanvas.InvalidateSurface(); // Trigger redraw
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only read into a local; the user sees nothing, and if the failure
                // comes before the assignment above, imgcanvasBackground keeps its previous value.
                var str = ex.Message;
            }
        }

        //draw Text on image
        private async void CaptureimageCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();

                // Only a pending background triggers drawing and saving; paints without one just
                // clear the canvas.
                if (imgcanvasBackground != null)
                {
                    // The image is drawn unscaled at the top-left corner of the canvas surface.
                    canvas.DrawImage(this.imgcanvasBackground, new SKPoint(0, 0));
                    var text = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };
                    // The text uses DateTime.Now in the current culture's default format,
                    // right-aligned 50 px in from the image width at baseline 20: for a 1080 px
                    // wide image it ends at x = 1030.
                    canvas.DrawText(System.Convert.ToString(DateTime.Now), this.imgcanvasBackground.Width - 50, 20, text);
                    // The snapshot covers the whole canvas surface, not only the image area.
                    using (var data = e.Surface.Snapshot().Encode())
                    {
                        var imgBytes = data.ToArray();
                        SavePhotos(imgBytes);
                        // Cleared right after saving, so later paints, such as one after hiding
                        // the canvas, do not store the same photo again.
                        imgcanvasBackground = null;
                        CaptureimageCanvas.IsVisible = false;
                        canvas.Clear();
                        GetImageByItemId(InventoryId, itemId);
                        // When the StorePhotos setting is "1", a copy is also written to device
                        // storage in the "TimPhotos" folder, named by the current time from year
                        // to milliseconds.
                        var storePhotoSettings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                        if (storePhotoSettings != null)
                        {
                            if (storePhotoSettings.sValue == "1")
                                await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", imgBytes);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        #region image functionality
        //check and unchek to select images
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                string Check = "icon_CheckAns.png";
                string UnCheck = "icon_UnCheckWhite.png";
                // The sender is the tapped StackLayout: its first child is the check icon and its
                // BindingContext is the photo.
                var stackLayout = (StackLayout)sender;
                var photoDetails = ((StackLayout)sender).BindingContext as invphoto;
                var result = stackLayout.Children[0] as Image;
                // A file image source's ToString gives "File: " plus the file name, so stripping
                // that prefix leaves the icon name to compare.
                if (result.Source.ToString().Replace("File: ", "") == Check)
                {
                    result.Source = UnCheck;
                    // Selection is stored as the icon file name in IsCheck; the delete handler
                    // filters on the same literal.
                    photoDetails.IsCheck = UnCheck;
                }
                else
                {
                    result.Source = Check;
                    photoDetails.IsCheck = Check;
                }
                // Counting works because invPhotos holds the same objects as the grid cells'
                // binding contexts.
                var selectPhotos = invPhotos.Where(r => r.IsCheck == Check).ToList().Count();
                if (selectPhotos > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    // With two photos checked, the label reads "Delete (2)".
                    lblPhotoCount.Text = $"Delete ({selectPhotos})";
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({selectPhotos})";
                }
                else
                {
                    // With nothing checked, the delete frame is hidden again.
                    frmDeletePhoto.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        //delete selected images
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Scales the delete frame up to 1.1 and back to 1, 100 ms each, as tap feedback.
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                var selectPhotos = invPhotos.Where(p => p.IsCheck == "icon_CheckAns.png").ToList();
                // The message is built by appending the count and " photo?" to the resource text.
                if (await DisplayAlert(Resource.ResourceMessage.confirmation, Resource.ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?", "Yes", "No"))
                {
                    // Answering Yes with nothing selected deletes nothing and leaves the frame as
                    // it is.
                    if (selectPhotos.Count() > 0)
                    {
                        foreach (var item in selectPhotos)
                        {
                            // Each selected row is deleted by its own id within this inventory.
                            sectionItemService.DeleteInspItemPhoto(InventoryId, item.id);
                        }
                        frmDeletePhoto.IsVisible = false;
                        // Reloading replaces invPhotos and the grid items, and GetImageByItemId
                        // hides the delete frame again.
                        GetImageByItemId(InventoryId, itemId);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        //draw on image
        public async Task drawOnImage(byte[] imageBytes, string imagePath)
        {
            try
            {
                // The bytes go through Common.CompressImage before decoding, and the stamp is
                // drawn on the result.
                using (SKManagedStream stream = new SKManagedStream(new MemoryStream(Common.CompressImage(imageBytes))))
                {
                    using (SKBitmap bitmap = SKBitmap.Decode(stream))
                    {
                        // The canvas draws straight into the decoded bitmap, so the text becomes
                        // part of the saved pixels.
                        SKCanvas customCanvas = new SKCanvas(bitmap);

                        SKPaint paint = new SKPaint
                        {
                            Style = SKPaintStyle.StrokeAndFill,
                            Color = new SKColor(255, 255, 0),
                            StrokeWidth = 0.6f,
                            TextSize = 15,
                            IsAntialias = true,
                            TextAlign = SKTextAlign.Right,
                        };

                        DateTime? takenDateTime = null;
                        if (!string.IsNullOrEmpty(imagePath))
                        {
                            // A path lets the photo's own taken date be read; a null result or a
                            // missing path falls back to the current time.
                            takenDateTime = Common.GetTakenDateFromImage(imagePath);
                        }

                        // The date is formatted as month/day/year with a 12-hour clock and AM/PM,
                        // right-aligned 10 px in from the right edge with its baseline 5 px above
                        // the bottom: on an 800x600 bitmap it anchors at (790, 595).
                        customCanvas.DrawText((takenDateTime ?? DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss tt"), bitmap.Width - 10, bitmap.Height - 5, paint);
                        //save images
                        var test = new Xamarin.Forms.Image();
                        // Encoded as JPEG at quality 100.
                        var imgBytes = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
                        // SavePhotos runs before the first await, so a caller that does not await
                        // this method still finds the row stored when it returns.
                        SavePhotos(imgBytes);
                        // When the StorePhotos setting is "1", a copy is also written to device
                        // storage in the "TimPhotos" folder, named by the current time from year
                        // to milliseconds.
                        var storePhotoSettings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                        if (storePhotoSettings != null)
                        {
                            if (storePhotoSettings.sValue == "1")
                                await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", imgBytes);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only read into a local; nothing is shown, and the image is not saved
                // if the failure comes before SavePhotos.
                var str = ex.Message;
            }
        }
        #endregion

        /// <summary>
        /// Dispose only forces a blocking collection of every generation, the same as
        /// OnDisappearing.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion

    }
}
