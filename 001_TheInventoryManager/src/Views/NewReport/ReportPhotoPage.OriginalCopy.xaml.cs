/*
 * Shows and edits the photos stored for one inventory under one photo type, as the code-behind of
 * a Xamarin.Forms page. The constructor stores the inventory id, the type and the flags, then
 * makes sure a room row exists for that pair. Each appearance reloads the photo grid from
 * ReportService and subscribes to the "Photos" message, through which other pages hand back
 * images. The add button runs a Camera/Gallery chooser for each platform with permission checks;
 * it either pushes ReportCamera or captures with the media plugin and passes the bytes to
 * ProcessPhoto, then reloads. Tapping a tile opens a popup whose callback uploads the image to
 * Dropbox or reloads after a removal, and isExported blocks both adding and tapping.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using DLToolkit.Forms.Controls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.NewReport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Every room, item and photo read or write on this page goes through this one instance,
        /// including the room check in the constructor.
        /// </summary>
        public ReportService reportService = new ReportService();
        /// <summary>
        /// Used only to look up the stored Dropbox token when a tapped photo is sent to Dropbox.
        /// </summary>
        public SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Decides whether OnAppearing reloads the grid. The add button clears it so that coming
        /// back from a gallery picker does not reload. A granted camera path sets it again so that
        /// returning from the camera does reload. The "Photos" handler clears it after doing its
        /// own reload.
        /// </summary>
        bool isRefresh = true;
        private BackgroundWorker backgroundWorker;
        private bool isBack;
        private string typeName;
        private int inventroyId;
        private bool isExported;
        private string photoType = "";
        private string type = "";
        List<ImageDetails> imageDetails = new List<ImageDetails>();
        SKImage imgcanvasBackground;
        /// <summary>
        /// Replaced with an empty dictionary each time a non-empty gallery batch arrives, before
        /// any image of that batch is processed.
        /// </summary>
        Dictionary<SKImage, string> sKImages = new Dictionary<SKImage, string>();
        /// <summary>
        /// Holds the rows last loaded for the grid. GetImageByItemId assigns a new list to it on
        /// every reload and binds that list as the grid's FlowItemsSource.
        /// </summary>
        List<invphoto> invPhotos;
        private bool isFCPhoto;
        private int originalCheckInId;
        /// <summary>
        /// When false, the add path pushes the ReportCamera page. When true, it captures through
        /// the media plugin on this page and processes the bytes here.
        /// </summary>
        private bool isUseCustomCamera;

        /// <summary>
        /// photoType becomes both the room name and the room label for anything this page creates.
        /// An originalCheckInId above zero makes btnInitialReportPhoto visible and stores the id as
        /// text in its ClassId. With the default of 0 the button keeps its XAML visibility.
        /// </summary>
        public ReportPhotoPage(string typeName, int inventoryId, string photoType, string type, bool isExported, bool isFCPhoto = false, int originalCheckInId = 0)
        {
            InitializeComponent();
            // Turns off safe-area padding on iOS, so the page content is laid out to the screen
            // edges.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

            Utility.Common.Orientation(Utility.Orientation.Unspecified);
            // On Windows and Windows Phone the system navigation bar, back button and toolbar
            // items are removed, and the page's own grdNavigationBar is shown instead.
            if (Xamarin.Forms.Device.OS == TargetPlatform.WinPhone || Xamarin.Forms.Device.OS == TargetPlatform.Windows)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
                this.ToolbarItems.Clear();
            }
            this.typeName = typeName;
            this.inventroyId = inventoryId;
            this.photoType = photoType;
            this.type = type;
            this.isExported = isExported;
            this.isFCPhoto = isFCPhoto;
            this.originalCheckInId = originalCheckInId;
            if (this.originalCheckInId > 0)
            {
                btnInitialReportPhoto.ClassId = this.originalCheckInId.ToString();
                btnInitialReportPhoto.IsVisible = true;
            }
            invPhotos = new List<invphoto>();
            if (Xamarin.Forms.Device.OS == TargetPlatform.WinPhone || Xamarin.Forms.Device.OS == TargetPlatform.Windows)
            {
                btnGetPoto.Icon = "icon_Photo1.png";
            }
            // Runs last because it reads the inventory id and photo type just stored. It creates
            // the room row when missing, so a room exists before any photo is added.
            InsertRoom(inventroyId, photoType);
        }

        /// <summary>
        /// Runs on every appearance, including returns from the camera, gallery and popup pages.
        /// The subscription and the worker below are therefore set up again each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The message handler compares against this field and ignores "Photos" messages that
            // arrive while a different photo page is current.
            App.currPhotoPage = this;
            // Forces a collection of all generations whenever the page appears; OnDisappearing
            // does the same when it leaves.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            // Example: a photoType of "Kitchen" gives the title "Photos (Kitchen)".
            lblTitle.Text = "Photos (" + photoType.ToString() + ")";
            // Skipped when isRefresh is false, for instance right after the add button opened a
            // picker; in that case the "Photos" handler does the reload.
            if (isRefresh)
            {
                GetImageByItemId(inventroyId, photoType);
            }

            // With App.isGallaryPhoto set and a non-empty batch, each ImageDetails goes to
            // ProcessPhoto with its bytes, path and taken date, and the grid is reloaded
            // afterwards. Any message without the gallery flag just reloads the grid.
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", async (s1, arg) =>
            {
                if (App.currPhotoPage != this) return;

                if (App.isGallaryPhoto)
                {
                    List<ImageDetails> details = new List<ImageDetails>();
                    details = arg.ToList();
                    // An empty batch does nothing at all, and App.isGallaryPhoto then stays set
                    // for the next message.
                    if (details.Count() > 0)
                    {
                        // Cleared before processing, so the next message is treated as a plain
                        // reload request unless something sets the flag again.
                        App.isGallaryPhoto = false;
                        sKImages = new Dictionary<SKImage, string>();
                        foreach (ImageDetails item in details)
                        {
                            ProcessPhoto(item.image, item.imgPath, item.takenDate);
                        }
                        // Cleared so that the next OnAppearing does not load the grid a second
                        // time after this handler's own reload.
                        isRefresh = false;
                        GetImageByItemId(inventroyId, photoType);
                    }
                }
                else
                {
                    GetImageByItemId(inventroyId, photoType);
                }

            });
            GetCustomCameraByType();
            TheInventoryManager.Utility.LoadingProcessing.bindGIF(loading);
            // A new worker that supports cancellation and progress reporting is created on each
            // appearance, with its DoWork, ProgressChanged and RunWorkerCompleted handlers
            // attached.
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Reloads the grid. It resets the selection UI, shows the loader, waits 500 ms, reads the
        /// rows for the inventory and photo type, sorts them by indexNo and rebinds them. Because
        /// it is async void, callers do not wait for it, so code placed after a call runs before
        /// the list has loaded.
        /// </summary>
        public async void GetImageByItemId(int InventoryId, string photoType)
        {
            // A reload always drops any selection, so the select-all icon, the delete frame and
            // the "Selected (0)" label are reset together.
            imgCheckAll.Source = "icon_checkoffs.png";
            frmDeletePhoto.IsVisible = false;
            slNoImage.IsVisible = true;
            await LoadingProcessing.Show();
            slNoImage.IsVisible = false;
            lblNoImage.Text = "Fetching the photos....";
            await Task.Delay(500);
            // Runs before the read, so whatever it changes is already in place when GetItemImages
            // loads the rows.
            Common.UpdateInvPhotoIndexNo();
            invPhotos = new List<invphoto>();
            invPhotos = reportService.GetItemImages(InventoryId, photoType);
            // Ascending indexNo sets the order of the grid. LINQ OrderBy is stable, so rows with
            // equal indexNo keep the order in which they were returned.
            invPhotos = invPhotos.OrderBy(x => x.indexNo).ToList();
            flvItemPhotos.FlowItemsSource = invPhotos;
            lblPhotoCount.Text = invPhotos.Count().ToString();
            lblPhotoCount1.Text = "Selected (0)";
            // On an empty result the grid is hidden and the label and panel show strNoPhotoFound.
            // With five rows the grid is shown and the count label reads "5".
            flvItemPhotos.IsVisible = invPhotos.Count() > 0;
            lblNoImage.IsVisible = invPhotos.Count() == 0;
            slNoImage.IsVisible = (invPhotos.Count() == 0);
            lblNoImage.Text = ResourceMessage.strNoPhotoFound;
            await LoadingProcessing.Hide();
        }

        /// <summary>
        /// Adds an invrooms row with photoType as both name and label and RoomOrder 0, but only
        /// when the inventory has no room for that type yet. A second call therefore adds no
        /// duplicate. Errors are logged and shown instead of thrown.
        /// </summary>
        public void InsertRoom(int inventroyId, string photoType)
        {
            try
            {
                if (reportService.GetInvRoomsCount(inventroyId, photoType) == 0)
                {
                    invrooms invAttribute = new invrooms
                    {
                        InventoryID = inventroyId,
                        RoomLabel = photoType,
                        RoomName = photoType,
                        RoomOrder = 0
                    };
                    reportService.SaveInvRooms(invAttribute);
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Sets the grid's column count by device idiom: 3 on a phone and 4 on a tablet, desktop or
        /// any other idiom.
        /// </summary>
        private void ImageRow3()
        {
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
                flvItemPhotos.FlowColumnCount = 3;
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
                flvItemPhotos.FlowColumnCount = 4;
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Desktop)
                flvItemPhotos.FlowColumnCount = 4;
            else
                flvItemPhotos.FlowColumnCount = 4;
        }
        /// <summary>
        /// Sets the grid's column count by device idiom: 8 on a desktop and 4 on a phone, tablet or
        /// any other idiom.
        /// </summary>
        private void ImageRow4()
        {
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
                flvItemPhotos.FlowColumnCount = 4;
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
                flvItemPhotos.FlowColumnCount = 4;
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Desktop)
                flvItemPhotos.FlowColumnCount = 8;
            else
                flvItemPhotos.FlowColumnCount = 4;
        }
        /// <summary>
        /// Entry point for adding photos. For an exported report it only shows rptNotEdited.
        /// Otherwise it offers Camera or Gallery: through the native action sheet on iOS, and
        /// through Acr.UserDialogs on Android and Windows. Any exception thrown before the first
        /// await is logged and shown.
        /// </summary>
        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!(isExported))
                {
                    // Cleared first so that returning from a gallery picker does not reload in
                    // OnAppearing. The camera path sets it back once permission is granted.
                    isRefresh = false;
                    MediaFile file = new MediaFile("", null, null, null, null);
                    if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                    {
                        // Cancel, or any other answer that is not "Camera" or "Gallery", falls to
                        // the default case and nothing happens.
                        string action = await this.DisplayActionSheet(ResourceMessage.addPhoto, "Cancel", null, "Camera", "Gallery");
                        switch (action)
                        {
                            case "Camera":
                                // Stops before any permission prompt when the device has no camera
                                // or cannot take photos.
                                if ((!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported))
                                {
                                    this.DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                                    return;
                                }
                                // Requests Camera and Storage only when Camera is not yet granted,
                                // and keeps the Camera result. The status is then read again. If
                                // it is still not granted, a toast explains why and the app
                                // settings page opens.
                                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                                if (cameraStatus != PermissionStatus.Granted)
                                {
                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                                    cameraStatus = results[Permission.Camera];
                                }

                                var permissionCameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                                if (permissionCameraStatus != PermissionStatus.Granted)
                                {
                                    Xamarin.Forms.DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                                    CrossPermissions.Current.OpenAppSettings();
                                    return;
                                }

                                if (cameraStatus == PermissionStatus.Granted)
                                {
                                    // Set so that coming back from the camera reloads the grid in
                                    // OnAppearing.
                                    isRefresh = true;
                                    if (!isUseCustomCamera)
                                    {
                                        Navigation.PushAsync(new ReportCamera(inventroyId, photoType, type, isFCPhoto));
                                    }
                                    else
                                    {
                                        // Captures with the rear camera at the plugin's Small size
                                        // and full JPEG quality.
                                        MediaFile photoFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                        {
                                            DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                            CompressionQuality = 100
                                        });
                                        if (photoFile != null)
                                        {
                                            byte[] img;
                                            using (var stream = new MemoryStream())
                                            {
                                                // The rotated stream is copied into memory so that
                                                // ProcessPhoto receives a plain byte array.
                                                Stream source = photoFile.GetStreamWithImageRotatedForExternalStorage();
                                                source.CopyTo(stream);
                                                img = stream.ToArray();
                                                file.Dispose();
                                            }

                                            // The taken time is the moment the plugin returned the
                                            // photo; it is not read from the image.
                                            DateTime takenTime = DateTime.Now;
                                            ProcessPhoto(img, photoFile.Path, takenTime);

                                            // The reload starts right after ProcessPhoto returns,
                                            // and the captured file is disposed while that reload
                                            // is still pending.
                                            GetImageByItemId(inventroyId, photoType);
                                            photoFile.Dispose();
                                        }
                                    }
                                }
                                else
                                {
                                    Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                                }
                                break;
                            case "Gallery":
                                OpenGallary();
                                break;
                            default:
                                break;
                        }
                    }
                    else if (Device.OS == TargetPlatform.Android)
                    {
                        // Follows the same permission and camera flow as iOS. Here the bytes come
                        // from Common.MediaFileToByte, and ProcessPhoto is called without a taken
                        // time.
                        ActionSheetConfig actionSheetConfig = new ActionSheetConfig();
                        actionSheetConfig.SetTitle("Add Photo");
                        actionSheetConfig.SetCancel();
                        actionSheetConfig.Add("Camera", async () =>
                        {
                            if ((!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported))
                            {
                                this.DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                                return;
                            }

                            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                            if (cameraStatus != PermissionStatus.Granted)
                            {
                                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                                cameraStatus = results[Permission.Camera];
                            }

                            var permissionCameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                            if (permissionCameraStatus != PermissionStatus.Granted)
                            {
                                Xamarin.Forms.DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                                CrossPermissions.Current.OpenAppSettings();
                                return;
                            }

                            if (cameraStatus == PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                if (!isUseCustomCamera)
                                {
                                    Navigation.PushAsync(new ReportCamera(inventroyId, photoType, type, isFCPhoto));
                                }
                                else
                                {
                                    MediaFile photoFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                    {
                                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                        CompressionQuality = 100
                                    });
                                    if (photoFile != null)
                                    {
                                        byte[] itemPhoto = Common.MediaFileToByte(photoFile);
                                        ProcessPhoto(itemPhoto, photoFile.Path);

                                        GetImageByItemId(inventroyId, photoType);
                                        photoFile.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                            }
                        }, "2130837895");
                        // Gallery only calls OpenGallary. Picked images come back later through
                        // the "Photos" message handled in OnAppearing.
                        actionSheetConfig.Add("Gallery", async () => { OpenGallary(); }, "2130837912");
                        UserDialogs.Instance.ActionSheet(actionSheetConfig);
                    }
                    else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                    {
                        // Unlike iOS and Android, this branch has no second status check and no
                        // settings redirect. A Camera result other than Granted after the request
                        // shows strPermissionDenied.
                        ActionSheetConfig actionSheetConfig = new ActionSheetConfig();
                        actionSheetConfig.SetTitle("Add Photo");
                        actionSheetConfig.SetCancel();
                        actionSheetConfig.Add("Camera", async () =>
                        {
                            if ((!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported))
                            {
                                this.DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                                return;
                            }

                            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                            if (cameraStatus != PermissionStatus.Granted)
                            {
                                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                                cameraStatus = results[Permission.Camera];
                            }

                            if (cameraStatus == PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                if (!isUseCustomCamera)
                                {
                                    Navigation.PushAsync(new ReportCamera(inventroyId, photoType, type, isFCPhoto));
                                }
                                else
                                {
                                    MediaFile photoFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                    {
                                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                        CompressionQuality = 100
                                    });
                                    if (photoFile != null)
                                    {
                                        byte[] itemPhoto = Common.MediaFileToByte(photoFile);
                                        DateTime takenTime = DateTime.Now;
                                        ProcessPhoto(itemPhoto, photoFile.Path, takenTime);
                                        GetImageByItemId(inventroyId, photoType);
                                        photoFile.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                            }

                        }, "2130837895");
                        actionSheetConfig.Add("Gallery", async () => { OpenGallary();}, "2130837912");

                        UserDialogs.Instance.ActionSheet(actionSheetConfig);
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stores one photo. When type is "Report Type" it first makes sure the room exists. It
        /// then finds or creates the invdata "Photo" item that the photo belongs to and inserts an
        /// invphoto row holding the bytes. Errors are logged and shown, not thrown.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                if (type == "Report Type")
                {
                    if (reportService.GetInvRoomsCount(inventroyId, photoType) == 0)
                    {
                        invrooms invAttribute = new invrooms
                        {
                            InventoryID = inventroyId,
                            RoomLabel = photoType,
                            RoomName = photoType,
                            RoomOrder = 0
                        };
                        reportService.SaveInvRooms(invAttribute);
                    }
                }

                // The candidate item id is one above what GetItemIdByInventory returns, so 7 gives
                // 8. A null result stays null after adding 1, and GetValueOrDefault later turns it
                // into 0.
                int? itemId = 0;
                itemId = reportService.GetItemIdByInventory(inventroyId);
                itemId = itemId + 1;
                // Template for a new item: photoType as room name and label, General section and
                // type, quantity 0, and a timestamp with six fractional-second digits. It is saved
                // only when no matching item already exists.
                invdata invData = new invdata
                {
                    AdditionalComments = "",
                    InventoryID = inventroyId,
                    RoomName = photoType,
                    Colour = "",
                    Condition = "",
                    DateTimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                    ItemName = "Photo",
                    Notes = "",
                    Qty = 0,
                    RoomLabel = photoType,
                    SectionName = "General",
                    TypeName = "General"
                };
                // These photos always hang off item_id 0. An item with id 0 is created once if it
                // is missing, and itemId is forced to 0 even when such an item already exists.
                if (isFCPhoto)
                {
                    var d = reportService.GetInvData(inventroyId, 0);
                    if (d == null)
                    {
                        invData.item_id = 0;
                        reportService.SaveInvData(invData);
                    }
                    itemId = 0;
                }
                else
                {
                    // Otherwise the "Photo" item in the General section and type for this room is
                    // reused with its own item_id. The candidate id is saved only when no such
                    // item exists.
                    var d = reportService.GetInvData(inventroyId, photoType, "General", "General", "Photo");
                    if (d == null)
                    {
                        invData.item_id = itemId.GetValueOrDefault();
                        reportService.SaveInvData(invData);
                    }
                    else
                    {
                        itemId = d.item_id;
                    }
                }
                // The new row carries the inventory id, the chosen item id and the raw bytes;
                // InsertItemPhoto stores it.
                invphoto invPhoto = new invphoto
                {
                    InventoryID = inventroyId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                reportService.InsertItemPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Opens ReportPhotoPopupPage for the tapped photo and listens to the popup's isRefresh
        /// event. It does not open the popup for an exported report or for a row without image
        /// bytes; in those cases it shows a notice instead.
        /// </summary>
        private void flvItemPhotos_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                invphoto invPhoto = e.Item as invphoto;
                if (!(isExported))
                {
                    if (invPhoto.itemPhoto == null)
                    {
                        Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                        return;
                    }
                    ReportPhotoPopupPage photoPage = new ReportPhotoPopupPage(invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, invPhoto.id,invPhoto.indexNo,photoType, isFCPhoto);
                    // The sender's text chooses the action: "Dropbox" uploads the bytes carried in
                    // EventPara, "Remove" reloads the grid, and any other text does nothing. The
                    // internet check runs first for every action, including "Remove".
                    photoPage.isRefresh += async delegate (object s1, EventArgs e1)
                    {
                        try
                        {
                            if (!Common.isInternetConnected(this))
                            {
                                Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                return;
                            }
                            if (s1.ToString() == "Dropbox")
                            {
                                UserDialogs.Instance.ShowLoading("Uploading...");
                                byte[] DropBoxImage = (e1 as EventPara).dropboxImage;

                                // With a stored Dropbox token, the image is uploaded at once and
                                // the grid reloads. Without one, UploadDropBoxPage is pushed with
                                // the bytes, the photo id and the inventory id.
                                settings dpBoxSettings = settingsService.GetSettingByName(Utility.Settings.DropboxToken.ToString());
                                if (dpBoxSettings != null)
                                {
                                    using (var dbx = new DropboxClient(dpBoxSettings.sValue))
                                    {
                                        Stream mem = new MemoryStream(DropBoxImage);
                                        // A new GUID in every file name keeps uploads under
                                        // /Inventory apart, so the Overwrite mode does not replace
                                        // an earlier upload in practice.
                                        await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid() + ".jpg", WriteMode.Overwrite.Instance, false, body: mem);
                                        Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                        GetImageByItemId(inventroyId, photoType);
                                    }
                                }
                                else
                                {
                                    Navigation.PushAsync(new UploadDropBoxPage(DropBoxImage, invPhoto.id, invPhoto.InventoryID));
                                    GetImageByItemId(inventroyId, photoType);
                                }
                            }
                            else if (s1.ToString() == "Remove")
                            {
                                GetImageByItemId(inventroyId, photoType);
                            }
                        }
                        catch (Exception ex)
                        {
                            Common.DisplayErrorMessage(ex.Message);
                            UserDialogs.Instance.HideLoading();
                        }
                        finally
                        {
                            // Because HideLoading sits in finally, the loader is dismissed after
                            // success, after failure and after the early return for a missing
                            // connection.
                            UserDialogs.Instance.HideLoading();
                        }
                    };

                    PopupNavigation.PushAsync(photoPage);

                    isBack = true;
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }

}
