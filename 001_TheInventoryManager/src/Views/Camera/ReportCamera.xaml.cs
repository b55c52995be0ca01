/*
 * Runs a camera page that takes photos for an inventory report and stores each one against a room
 * and item. The constructor and OnSizeAllocated size and place the camera controls for the current
 * platform and orientation. A photo-result handler flashes an overlay, stamps the image with the
 * current date through PhotoProcessing, and passes it to SavePhotos, which finds or creates the
 * room and item records in ReportService before inserting the photo. On iOS, orientation-sensor
 * readings are turned into degrees and compared with the current layout; this can briefly show a
 * message about the orientation lock. OnDisappearing stops the sensor and the one-second texture
 * timer, then raises isRefresh.
 */
using System;
using TheInventoryManager.Utility;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using TheInventoryManager.Services;
using TheInventoryManager.Extention;
using System.Linq;
using System.IO;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Plugin.Connectivity;
using Xamarin.Essentials;
using System.Globalization;
using Rg.Plugins.Popup.Extensions;

namespace TheInventoryManager.Views.Camera
{
    /// <summary>  
    /// Report Camera
    /// </summary>  
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCamera : ContentPage
    {
        /// <summary>
        /// Set by DrawOnImage together with isImgDraw and used once by
        /// CaptureimageCanvas_PaintSurface1, which sets it back to null after saving.
        /// </summary>
        SKImage imgcanvasBackground;

        /// <summary>  
        /// Get Set Invemtory Id
        /// </summary>  
        private int inventroyId;

        /// <summary>  
        /// Get Image Type
        /// </summary>  
        private string photoType;

        /// <summary>  
        /// Get Type
        /// </summary>  
        private string type;

        /// <summary>  
        /// Get Set Total Image Click Count
        /// </summary>  
        public int totalClick;

        /// <summary>  
        /// Get Set Is Image Draw
        /// </summary>  
        private bool isImgDraw;

        /// <summary>  
        /// Get Set Image
        /// </summary>  
        private byte[] image;

        /// <summary>  
        /// Get Set Is First Visit
        /// </summary>  
        private bool isFirstVisit;

        /// <summary>  
        /// Get Set Is FOC Photo
        /// </summary>  
        private bool isFOCPhoto;

        /// <summary>  
        /// Get Set Is Reports Refresh
        /// </summary>  
        public event EventHandler isRefresh;

        /// <summary>  
        /// Services
        /// </summary>  
        public ReportService reportService = new ReportService();
        /// <summary>
        /// Read in CaptureimageCanvas_PaintSurface1 to decide whether a drawn photo is also written
        /// to the device's media storage.
        /// </summary>
        public SettingsService settingsService = new SettingsService();

        /// <summary>  
        /// Get Set Is Page is Diappeared
        /// </summary>  
        public bool isPageDisappeard;

        /// <summary>  
        /// last Controle Transformation
        /// </summary>  
        public double lastControleTrasnform;

        /// <summary>  
        /// Get Set Is Update UI
        /// </summary>  
        public bool isUpdateUI = true;

        /// <summary>  
        /// Get Current Orientation Type
        /// </summary>  
        string CurrentOrientation = string.Empty;

        /// <summary>  
        /// Get Sensor speed
        /// </summary>  
        SensorSpeed speed = SensorSpeed.UI;

        /// <summary>  
        /// Check Sensing Service is in inprogress
        /// </summary>  
        private bool isServiceInProgress = false;

        /// <summary>  
        /// Get Present view
        /// </summary>  
        string PresentView = string.Empty;

        /// <summary>  
        /// Get Set Inventroy Id
        /// Get Image Type
        /// Get Type
        /// Get Set Is FOC Photo
        /// </summary>  
        /// <param name="inVentroyId"></param>  
        /// <param name="photoType"></param>  
        /// <param name="type"></param>  
        /// <param name="isFOCPhoto"></param>  
        public ReportCamera(int inVentroyId, string photoType, string type, bool isFOCPhoto)
        {
            InitializeComponent();

            // Stays set until the back button or BtnBack_Tapped clears it. The flyout swipe
            // gesture is switched off while the camera is shown, and OnDisappearing switches it
            // back on.
            Common.isCurrentCameraPage = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;

            // These values decide in SavePhotos which room record (photoType), whether a room row
            // is needed (type) and which item (isFOCPhoto) each photo is attached to.
            inventroyId = inVentroyId;
            this.photoType = photoType;
            this.type = type;
            this.isFOCPhoto = isFOCPhoto;

            // Starts at 1 because the photo handlers only increment once the thumbnail frame is
            // already visible. The first photo makes the frame visible and shows 1, the second
            // shows 2, and so on.
            totalClick = 1;
            isFirstVisit = true;

            // Windows gets a larger count badge and no zoom slider. iOS caps the zoom slider at 10
            // and other platforms cap it at 100; the slider value goes straight to
            // Camera.ZoomTextureUI.
            if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
            {
                frameCount.HeightRequest = 30;
                frameCount.WidthRequest = 30;
                frameCount.CornerRadius = 20;

                stkZoomSlider.IsVisible = false;
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                frameCount.HeightRequest = 20;
                frameCount.WidthRequest = 20;
                frameCount.CornerRadius = 10;

                stkZoomSlider.Spacing = 20;
                sldZoom.Maximum = 10;
            }
            else
            {
                frameCount.HeightRequest = 23;
                frameCount.WidthRequest = 23;
                frameCount.CornerRadius = 17;

                stkZoomSlider.Spacing = 12;
                sldZoom.Maximum = 100;
            }
        }

        /// <summary>  
        /// On Appearing page
        /// </summary>  
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Follow the sensor orientation
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                // Lets the page rotate with the device while the camera is open. OnDisappearing
                // and BtnBack_Tapped reset it with Unspecified.
                DependencyService.Get<DependencyServices.IOrientationService>().SensorOriented();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                // Only iOS listens to the orientation sensor. It is stopped in OnDisappearing and
                // again when OnSizeAllocated applies the landscape layout.
                OrientationSensing(true);
            }

            if (Device.OS == TargetPlatform.Windows)
            {
                // On Windows the landscape hint and the switch grid are always hidden, and the
                // display message is hidden as well when no camera hardware is present.
                if (!Common.IsDevicehasCameraHardware)
                {
                    lblDisplayMessage.IsVisible = false;
                }

                lblDisplayLandscapeMessgae.IsVisible = false;
                grdSwitch.IsVisible = false;
            }

            // Polls once a second. Returning false after OnDisappearing sets isPageDisappeard
            // stops the timer, so no texture updates run once the page is gone.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!isPageDisappeard)
                {
                    GetControleTransformation();
                    return true;
                }
                return false;
            });
        }

        /// <summary>  
        /// Get Controle Transformation
        /// </summary>  
        public void GetControleTransformation()
        {
            try
            {
                // Compares the take-photo button's X position with the value seen on the previous
                // tick and refreshes the camera texture only when the layout has stayed still.
                // Example: tick one sees X=120 and stores it; tick two sees 300 because of a
                // rotation and stores it; tick three sees 300 again and calls UpdateCameraTexture,
                // which then repeats every second while X stays at 300.
                if (lastControleTrasnform == 0)
                {
                    lastControleTrasnform = btnTakePhoto.X;
                }
                else if (lastControleTrasnform != btnTakePhoto.X)
                {
                    lastControleTrasnform = btnTakePhoto.X;
                }
                else if (lastControleTrasnform == btnTakePhoto.X)
                {
                    Camera.UpdateCameraTexture();
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the log file and also shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); 
            }
        }

        /// <summary>  
        /// On Page Disappearing
        /// </summary>  
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stops the timer started in OnAppearing at its next tick.
            isPageDisappeard = true;

            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<DependencyServices.IOrientationService>().Unspecified();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }

            // Lets the page that opened the camera react once it is left, for example by reloading
            // its report with the new photos.
            isRefresh(this, EventArgs.Empty);

            // Forces a full collection to release the image buffers and Skia objects used by the
            // page.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>  
        /// On Back Button Pressed
        /// </summary>  
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Returning false leaves the back press unhandled, so the platform still performs
                // its default back navigation after the flag is cleared.
                base.OnBackButtonPressed();

                Common.isCurrentCameraPage = false;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            return false;
        }

        /// <summary>  
        /// OnSizeAllocated for Check and Change Device Orientation
        /// </summary>  
        /// <param name="width"></param>  
        /// <param name="height"></param>  
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // On Windows without camera hardware, the first portrait-shaped allocation switches
            // the camera UI once; isUpdateUI keeps later allocations from repeating it.
            if (!Common.IsDevicehasCameraHardware) 
            {
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    if (width < height)
                    {
                        if (isUpdateUI)
                        {
                            Camera.UIRecall(true);
                            isUpdateUI = false;
                        }
                    }
                }
            }

            // Width less than height gives the portrait layout with the controls along the bottom,
            // and width greater than height gives the landscape layout with the shutter on the
            // right. An exactly square size matches neither branch and leaves the layout as it
            // was. CurrentOrientation set here is what CheckAndShowUIAlert compares sensor
            // readings against.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android || Common.IsDevicehasCameraHardware)
            {
                if (width < height) // Portrait
                {
                    CurrentOrientation = "Portrait";

                    Camera.UIRecall(false);

                    lblDisplayMessage.Text = "Taking photo in Portrait";

                    lblDisplayMessage.Margin = new Thickness(0, 0, 0, 100);

                    grdFlash.Margin = new Thickness(15, 35, 0, 0);
                    grdFlash.VerticalOptions = LayoutOptions.StartAndExpand;

                    btnTakePhoto.Margin = new Thickness(0, 0, 0, 25);
                    btnTakePhoto.VerticalOptions = LayoutOptions.EndAndExpand;
                    btnTakePhoto.HorizontalOptions = LayoutOptions.CenterAndExpand;

                    stkBack.HorizontalOptions = LayoutOptions.StartAndExpand;
                    stkBack.Margin = new Thickness(5, 0, 0, 20);

                    frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    frmImg.VerticalOptions = LayoutOptions.EndAndExpand;
                    frmImg.Margin = new Thickness(0, 0, 20, 20);

                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        stkZoomSlider.VerticalOptions = LayoutOptions.Center;
                    }
                }
                else if (width > height) // Landscape
                {
                    CurrentOrientation = "Landscape";

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Once the layout is landscape, iOS stops listening to the sensor;
                        // CheckAndShowUIAlert would return early in landscape anyway.
                        OrientationSensing(false);
                    }

                    Camera.UIRecall(true);

                    lblDisplayMessage.Text = "Taking photo in Landscape";

                    lblDisplayMessage.Margin = new Thickness(0, 0, 0, 20);

                    grdFlash.Margin = new Thickness(15, 0, 0, 35);
                    grdFlash.VerticalOptions = LayoutOptions.EndAndExpand;

                    btnTakePhoto.Margin = new Thickness(0, 0, 25, 0);
                    btnTakePhoto.VerticalOptions = LayoutOptions.CenterAndExpand;
                    btnTakePhoto.HorizontalOptions = LayoutOptions.EndAndExpand;

                    stkBack.HorizontalOptions = LayoutOptions.EndAndExpand;
                    stkBack.Margin = new Thickness(0, 0, 20, 20);

                    frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    frmImg.VerticalOptions = LayoutOptions.StartAndExpand;
                    frmImg.Margin = new Thickness(0, 20, 20, 0);

                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        stkZoomSlider.VerticalOptions = LayoutOptions.Start;
                    }
                }
            }
        }

        #region "Take and Focus Photo"

        /// <summary>  
        /// Show the taken photo and store it
        /// </summary>  
        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // A null or failed result returns without touching the overlay or the button.
                if (result == null || result.Success == false)
                {
                    return;
                }

                if (result.Image != null)
                {
                    byte[] image = result.Image;

                    frmFlash.IsVisible = true;
                    // Keeps the flash overlay visible for 300 ms as a capture effect.
                    await Task.Delay(300);
                    frmFlash.IsVisible = false;

                    // Stamps the unrotated bytes and saves them to the database before the
                    // thumbnail is updated.
                    ProcessPhoto(image);

                    if (frmImg.IsVisible)
                    {
                        totalClick++;
                    }

                    frmImg.IsVisible = true;

                    // On iOS the bytes are rotated through IRotedImage for the thumbnail only; the
                    // saved copy comes from ProcessPhoto above.
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        byte[] imagebyte = DependencyService.Get<DependencyServices.IRotedImage>().RotedImage(image);
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    }
                    else
                    {
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(image));
                    }
                }
                else
                {
                    // An empty image shows a message and leaves the counter unchanged.
                    frmFlash.IsVisible = false;
                    Common.DisplayInfoTopMessage("Image could not be taken.");
                    return;
                }

                lblImageCount.Text = Convert.ToString(totalClick);

                frmFlash.IsVisible = false;
                btnTakePhoto.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// Draw First One Clicked image for view.
        /// </summary>  
        /// <param name="imgBytes"></param>  
        public void DrawOnImage(byte[] imgBytes)
        {
            // Decodes the bytes, resizes them to the main display's width and height with box
            // filtering, and keeps the result in imgcanvasBackground. Setting isImgDraw lets the
            // next paint of the canvas draw and save it. Decode errors are only logged, so the
            // canvas then has nothing new to draw.
            var bitmap = SKBitmap.Decode(imgBytes);

            try
            {
                using (var stream = new SKManagedStream(new System.IO.MemoryStream(imgBytes)))
                {
                    using (var bmp = SKBitmap.Decode(stream))
                    {
                        SKImageInfo imageInfo = bmp.Info;
                        var currentDisplayInfo = DeviceDisplay.MainDisplayInfo;
                        imageInfo.Width = Convert.ToInt32(currentDisplayInfo.Width);
                        // MainDisplayInfo reports pixels, so the bitmap matches the screen's pixel
                        // size whatever the photo's own size.
                        imageInfo.Height = Convert.ToInt32(currentDisplayInfo.Height);

                        bitmap = bmp.Resize(imageInfo, SKBitmapResizeMethod.Box);

                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                        isImgDraw = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>  
        /// Used for Draw and Save photos
        /// </summary>  
        private async void CaptureimageCanvas_PaintSurface1(object sender, SKPaintSurfaceEventArgs e)
        {
            // Draws and saves only once per DrawOnImage call: isImgDraw is cleared before drawing,
            // and imgcanvasBackground is set back to null after saving, so later repaints just
            // clear the canvas.
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();

                if (imgcanvasBackground != null)
                {
                    if (isImgDraw)
                    {
                        isImgDraw = false;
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

                        // Draws the current date and time right-aligned, 50 px from the right and
                        // 20 px above the bottom of the image. For a 1080×1920 image the text ends
                        // at x=1030, y=1900.
                        canvas.DrawText(Convert.ToString(DateTime.Now), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, paint);
                        // Snapshots the whole surface, so the saved bytes include the drawn text
                        // and are encoded in Skia's default format.
                        byte[] itemPhoto = e.Surface.Snapshot().Encode().ToArray();

                        SavePhotos(itemPhoto);

                        imgcanvasBackground = null;

                        if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                        {
                            canvas.Clear();
                        }

                        // The StorePhotos setting must exist and hold "1" before a copy is written
                        // to the device. The file name is the current time from year down to
                        // milliseconds.
                        var photosSetting = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                        if (photosSetting != null)
                        {
                            if (photosSetting.sValue == "1")
                            {
                                await DependencyService.Get<DependencyServices.IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", itemPhoto);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        #endregion

        #region "Photos Save of Inventory"

        /// <summary>  
        /// Save Photos
        /// </summary>  
        /// <param name="itemPhoto"></param>  
        public void SavePhotos(Byte[] itemPhoto)
        {
            try
            {
                int? itemId = 0;

                // For the report type, a room row named after photoType is created with order 0
                // when the service counts none for this inventory and photo type.
                if (type == "Report Type")
                {
                    int? result = reportService.GetInvRoomsCount(inventroyId, photoType);

                    if (result == 0)
                    {
                        Domain.Local.invrooms invRooms = new Domain.Local.invrooms()
                        {
                            InventoryID = inventroyId,
                            RoomLabel = photoType,
                            RoomName = photoType,
                            RoomOrder = 0,
                        };

                        reportService.SaveInvRooms(invRooms);
                    }
                }

                // The next item id is the service's value plus one; for example 7 gives 8. A null
                // value stays null and becomes 0 later through GetValueOrDefault.
                itemId = reportService.GetItemIdByInventory(inventroyId);

                itemId = itemId == null ? null : itemId + 1;

                // A result of 0 means no item exists yet for this room. Any other value is reused
                // as the photo's item id, except for FOC photos, which always take item id 0.
                int? result1 = reportService.GetItemIdByInventory(inventroyId, photoType);

                // When the room has no item yet, or the photo is a FOC photo, a placeholder
                // "Photo" item in the General section and type is prepared so that the photo has
                // an item to attach to.
                if (result1 == 0 || isFOCPhoto)
                {
                    //add invtory data at first for photos
                    Domain.Local.invdata invData = new Domain.Local.invdata()
                    {
                        AdditionalComments = "",
                        InventoryID = inventroyId,
                        RoomName = photoType,
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                        ItemName = "Photo",
                        Notes = "",
                        Qty = 0,
                        RoomLabel = photoType,
                        SectionName = "General",
                        TypeName = "General"
                    };

                    // FOC photos always use item id 0. The placeholder row with id 0 is created
                    // only if the service finds no row for item 0.
                    if (isFOCPhoto)
                    {
                        Domain.Local.invdata invdatas = reportService.GetInvData(inventroyId, 0);

                        if (invdatas == null)
                        {
                            invData.item_id = 0;
                            reportService.SaveInvData(invData);
                            itemId = 0;
                        }
                        else
                        {
                            itemId = 0;
                        }
                    }
                    else
                    {
                        // Other photos reuse an existing General/General "Photo" item for this
                        // room if one exists; otherwise the placeholder is saved under the next
                        // item id computed above.
                        Domain.Local.invdata invdatas = reportService.GetInvData(inventroyId, photoType, "General", "General", "Photo");
                        if (invdatas == null)
                        {
                            invData.item_id = itemId.GetValueOrDefault();
                            reportService.SaveInvData(invData);
                        }
                        else
                        {
                            itemId = invdatas.item_id;
                        }
                    }
                }
                else
                {
                    itemId = result1;
                }

                // One photo row is inserted per call, holding the stamped bytes and the chosen
                // item id.
                Domain.Local.invphoto invPhoto = new Domain.Local.invphoto
                {
                    InventoryID = inventroyId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };

                reportService.InsertItemPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region "UI Events"

        /// <summary>  
        /// Go back to the previous page
        /// </summary>  
        private void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Cleared before the pop so that other code checking this flag sees the camera as
                // closed.
                Common.isCurrentCameraPage = false;

                // The pop is not awaited, so the orientation reset below runs while navigation is
                // still going on.
                Navigation.PopAsync();

                if (Device.OS != TargetPlatform.WinPhone && Device.OS != TargetPlatform.Windows)
                {
                    // Windows is skipped here because OnAppearing never set a sensor orientation
                    // on that platform.
                    DependencyService.Get<DependencyServices.IOrientationService>().Unspecified();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>  
        /// Take photo when click on button then call and get image in result event
        /// </summary>  
        private void BtnTakePhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Shows the flash overlay straight away. Camera_OnCaptureProcess disables the
                // button during the capture, and the image comes back asynchronously through a
                // photo-result handler.
                frmFlash.IsVisible = true;
                Camera.TakePhoto();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// Show the taken photo and store it
        /// </summary>  
        private async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // On failure the overlay is hidden and the button re-enabled, so the user can try
                // again.
                if (!result.Success)
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                    return;
                }

                byte[] image = result.Image;

                frmFlash.IsVisible = true;
                await Task.Delay(300);

                ProcessPhoto(image);

                // Increments only after the first photo, because totalClick already starts at 1.
                if (frmImg.IsVisible)
                {
                    totalClick++;
                }
                
                frmImg.IsVisible = true;

                if (Device.OS == TargetPlatform.iOS)
                {
                    byte[] imagebyte = DependencyService.Get<DependencyServices.IRotedImage>().RotedImage(image);
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(image));
                }

                lblImageCount.Text = Convert.ToString(totalClick);

                frmFlash.IsVisible = false;
                btnTakePhoto.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// ChangeView Tapped for uiRecall
        /// </summary>  
        private void ChangeViewTap_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>  
        /// Change Flash Auto,On,Off
        /// </summary>  
        private void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Reads the current flash mode from the file name shown on the flash icon, with
                // the "File: " prefix that the image source's text form carries removed.
                string sourceName = imgFlash.Source.ToString().Replace("File: ", "");

                // Android moves between two icons and iOS between three. The icon itself is
                // changed only by Camera_OnFlashResult once the camera reports success. Android
                // maps NoFlashButton to 1 and FlashButton to 0; iOS maps NoFlashButton to 1,
                // iconFlashAuto to 2 and FlashButton to 0.
                if (Device.OS == TargetPlatform.Android)
                {
                    if (sourceName == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (sourceName == "FlashButton.png")
                    {
                        Camera.ChangeFlash(0);
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (sourceName == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (sourceName == "iconFlashAuto.png")
                    {
                        Camera.ChangeFlash(2);
                    }
                    else if (sourceName == "FlashButton.png")
                    {
                        Camera.ChangeFlash(0);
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
        /// Change Orientation
        /// </summary>  
        public void ChangeOrientation()
        {
            try
            {
                // The switch icon's file name holds the current state: iconPotrait means portrait
                // is active. Switching rotates the side controls by 90 degrees over 250 ms and
                // puts the camera UI into landscape.
                string imgSourceName = imgSwitch.Source.ToString().Replace("File: ", "");

                if (imgSourceName == "iconPotrait.png")
                {
                    imgSwitch.Source = "iconLandscape.png";
                    Camera.UIRecall(true);
                    grdSwitch.RotateTo(90, 250, Easing.Linear);
                    imgFlash.RotateTo(90, 250, Easing.Linear);
                    btnBack.RotateTo(90, 250, Easing.Linear);
                    frmImg.RotateTo(90, 250, Easing.Linear);

                    lblActiveView.Text = "Switch to" + Environment.NewLine + "Portrait";
                }
                else
                {
                    imgSwitch.Source = "iconPotrait.png";
                    Camera.UIRecall(false);
                    grdSwitch.RotateTo(0, 250, Easing.Linear);
                    imgFlash.RotateTo(0, 250, Easing.Linear);
                    btnBack.RotateTo(0, 250, Easing.Linear);
                    frmImg.RotateTo(0, 250, Easing.Linear);

                    lblActiveView.Text = "Switch to" + Environment.NewLine + "Landscape";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// Change Orientation1
        /// </summary>  
        public void ChangeOrientation1()
        {
            try
            {
                // Performs the same toggle as ChangeOrientation, with the same icons, rotations
                // and labels.
                string imgSourceName = imgSwitch.Source.ToString().Replace("File: ", "");

                if (imgSourceName == "iconPotrait.png")
                {
                    imgSwitch.Source = "iconLandscape.png";
                    Camera.UIRecall(true);
                    grdSwitch.RotateTo(90, 250, Easing.Linear);
                    imgFlash.RotateTo(90, 250, Easing.Linear);
                    btnBack.RotateTo(90, 250, Easing.Linear);
                    frmImg.RotateTo(90, 250, Easing.Linear);

                    lblActiveView.Text = "Switch to" + Environment.NewLine + "Portrait";
                }
                else
                {
                    imgSwitch.Source = "iconPotrait.png";
                    Camera.UIRecall(false);
                    grdSwitch.RotateTo(0, 250, Easing.Linear);
                    imgFlash.RotateTo(0, 250, Easing.Linear);
                    btnBack.RotateTo(0, 250, Easing.Linear);
                    frmImg.RotateTo(0, 250, Easing.Linear);

                    lblActiveView.Text = "Switch to" + Environment.NewLine + "Landscape";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// Draw the current date on the image and save it
        /// </summary>  
        /// <param name="imageBytes"></param>  
        public void ProcessPhoto(Byte[] imageBytes)
        {
            try
            {
                // DrawTextOnImage returns a task. Reading Result blocks until the stamped bytes
                // are ready, and a failure in that task reaches the catch below wrapped in an
                // AggregateException.
                var buildTextOnImage = PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);

                SavePhotos(buildTextOnImage.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region "Camera Effect"

        /// <summary>  
        /// Change camera zoom slider value
        /// </summary>  
        private void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                // The slider value is rounded to an int with banker's rounding: 4.5 gives 4 and
                // 5.5 gives 6.
                Camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// when you click on camera recording and inprogress storing into device
        /// </summary>  
        private void Camera_OnCaptureProcess(PhotoResultEventArgs result)
        {
            try
            {
                // Disabled while a capture is in progress; the photo-result handlers enable it
                // again.
                btnTakePhoto.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>  
        /// Change Flash and Apply Flash in On/OFF/AUTO
        /// On - When camera take photo flash will be high, when when you record the vidoe then flash will be in torch mode
        /// OFF - When camera take photo flash will not be on, when when you record the vidoe then flash will no be on
        /// AUTO - When camera take photo flash will light, when when you record the vidoe then flash will be in torch mode
        /// </summary>  
        private void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                // The icon moves to the next mode only when the camera reports success, so it
                // matches the mode actually applied. The iOS cycle is NoFlash, then Auto, then
                // Flash, then back to NoFlash.
                if (result.Success)
                {
                    string imgSourceName = imgFlash.Source.ToString().Replace("File: ", "");

                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (imgSourceName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgSourceName == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
                        }
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        if (imgSourceName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        else if (imgSourceName == "iconFlashAuto.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgSourceName == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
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
        /// Set TranslateTo of focus image when clicked on camera
        /// </summary>  
        private void Camera_OnFocusResult(PhotoResultEventArgs result)
        {
            // The focus frame is moved at once (duration 0) to a quarter of the reported tap
            // position; for example X=800, Y=400 places it at 200,100.
            frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 0, Easing.Linear);

            // Shows the frame for one second, then hides it and moves it back to the origin for
            // the next tap.
            Device.BeginInvokeOnMainThread(async () =>
            {
                frmFocus.IsVisible = true;
                await Task.Delay(1000);
                frmFocus.IsVisible = false;
                frmFocus.TranslateTo(0, 0, 0, Easing.Linear);
            });
        }

        /// <summary>  
        /// Set TranslateTo of focus image when clicked on camera and set zoom also
        /// </summary>  
        private void Camera_OnFocusNewResult(PhotoResultEventArgs result)
        {
            try
            {
                frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 0, Easing.Linear);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    frmFocus.IsVisible = true;
                    // Adds a short pulse, growing to 110% and back over 100 ms each, before the
                    // one-second display.
                    await frmFocus.ScaleTo(1.1, 100, Easing.Linear);
                    await frmFocus.ScaleTo(1, 100, Easing.Linear);
                    await Task.Delay(1000);
                    frmFocus.IsVisible = false;
                    frmFocus.TranslateTo(0, 0, 0, Easing.Linear);
                });
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region "Orientation"

        /// <summary>
        /// OrientationSensing
        /// Used for Check the device orientation.
        /// </summary> 
        public void OrientationSensing(bool isStartService)
        {
            try
            {
                // ShowDisplayAlert reads this flag, so a message queued before sensing stopped is
                // not shown.
                isServiceInProgress = isStartService;

                // Stops any running sensor first, so that Start always begins from a stopped
                // sensor.
                if (OrientationSensor.IsMonitoring)
                {
                    OrientationSensor.Stop();
                }

                if (isStartService)
                {
                    OrientationSensor.Start(speed);
                    // The handler is attached on start and detached on stop. Any exception from
                    // the sensor is ignored here.
                    OrientationSensor.ReadingChanged += OrientationSensor_ReadingChanged;
                }
                else 
                {
                    OrientationSensor.ReadingChanged -= OrientationSensor_ReadingChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// OrientationSensor_ReadingChanged
        /// Used for get degree and pass
        /// </summary> 
        private void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;

            GetDegreeOfOrientation(data.Orientation);
        }

        /// <summary>
        /// GetDegreeOfOrientation
        /// Used for get degree value
        /// </summary> 
        void GetDegreeOfOrientation(System.Numerics.Quaternion quaternion)
        {
            // Converts the angle from atan2(X, Y) from radians to degrees and adds 360, then the
            // modulo maps it into 0–359. For example, -90° becomes 270 and 90° becomes 450 % 360 =
            // 90.
            var roll = Math.Atan2(quaternion.X, quaternion.Y) * 57.29577951308232 + 360;
            var degree = roll % 360;

            // The rounded degree is always checked against the iOS ranges.
            CheckRotationValueForiOS(Convert.ToInt32(degree));
        }

        /// <summary>
        /// CheckRotationValueForAndroid
        /// Used for Check the device orientation.
        /// </summary> 
        public void CheckRotationValueForAndroid(int degree)
        {
            var currentUI = string.Empty;

            // The ranges are exclusive: 131–139 gives the left label, 41–49 gives the right label,
            // and every other degree gives Portrait.
            if (Between(degree, 130, 140))
            {
                currentUI = "Lansacape Left";
            }
            else if (Between(degree, 40, 50))
            {
                currentUI = "Lansacape Right";
            }
            else
            {
                currentUI = "Portrait";
            }

            if (!string.IsNullOrEmpty(currentUI))
            {
                CheckAndShowUIAlert(currentUI);
            }
        }

        /// <summary>
        /// CheckRotationValueForiOS
        /// Used for Check the device orientation.
        /// </summary> 
        public async void CheckRotationValueForiOS(int degree)
        {
            var currentUI = string.Empty;

            // The ranges are exclusive: 66–74 or 241–254 gives the left label, and 151–164 or
            // 331–349 gives the right label. Any other degree, such as 100, gives no label, so no
            // check runs.
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                currentUI = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                currentUI = "Lansacape Right";
            }

            if (!string.IsNullOrEmpty(currentUI))
            {
                CheckAndShowUIAlert(currentUI);
            }
        }

        /// <summary>
        /// Between
        /// Used for between rotation value
        /// </summary> 
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            // Exclusive unless inclusive is true. Between(65, 65, 75) is false, while Between(65,
            // 65, 75, true) is true.
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }

        /// <summary>
        /// CheckAndShowUIAlert
        /// Used for check and display info
        /// </summary> 
        public void CheckAndShowUIAlert(string currentUI)
        {
            var canShow = false;

            // Acts only when the label differs from the last one recorded, so a steady reading
            // shows the message at most once.
            if (string.IsNullOrEmpty(PresentView))
            {
                canShow = true;
            }
            else
            {
                if (!PresentView.Equals(currentUI))
                {
                    canShow = true;
                }
            }

            if (canShow)
            {
                // In the landscape layout the method returns without recording the label, so
                // nothing is shown while the layout is already landscape.
                if (!string.IsNullOrEmpty(CurrentOrientation) && CurrentOrientation.Equals("Landscape"))
                {
                    return;
                }

                PresentView = currentUI;

                if (!PresentView.Equals("Portrait"))
                {
                    if (string.IsNullOrEmpty(CurrentOrientation))
                    {
                        ShowDisplayAlert();
                    }
                    else
                    {
                        // Compares the label's first word with CurrentOrientation. With the layout
                        // set to "Portrait", a reading of "Lansacape Left" gives "Lansacape",
                        // which differs, so the message is shown.
                        var currentCheck = currentUI.Split(' ').FirstOrDefault();

                        if (!string.IsNullOrEmpty(currentCheck))
                        {
                            if (!currentCheck.Equals(CurrentOrientation))
                            {
                                ShowDisplayAlert();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ShowDisplayAlert
        /// Show alert for unlock orientation lock.
        /// </summary> 
        public async void ShowDisplayAlert()
        {
            // Waits one second first; if OrientationSensing(false) runs in the meantime, the
            // message is skipped. Otherwise the message stays visible for three seconds.
            await Task.Delay(1000);

            if (isServiceInProgress)
            {
                frmLockOreintationMsg.IsVisible = true;
                await Task.Delay(3000);
                frmLockOreintationMsg.IsVisible = false;
            }
        }
        #endregion
    }
}
