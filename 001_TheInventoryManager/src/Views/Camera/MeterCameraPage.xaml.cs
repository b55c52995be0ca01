/*
 * Runs the camera screen that photographs one meter record, picked by inventory id, section name
 * and type name, and stores each shot in the local database. A photo result is stamped by
 * PhotoProcessing.DrawTextOnImage and written through SavePhotos, which creates the meter's
 * invdata row on first use and then adds an invphoto row. Layout follows the size the page is
 * given, while on iOS the Xamarin.Essentials orientation sensor feeds CheckAndShowUIAlert, which
 * may show an orientation-lock message. A one-second timer started in OnAppearing keeps the camera
 * texture refreshed until OnDisappearing sets isPageDisappeard. Flash and orientation controls
 * track the current state by the file name of their icon.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using invdata1 = TheInventoryManager.Domain.Local.invdata;
using invphoto1 = TheInventoryManager.Domain.Local.invphoto;
using local = TheInventoryManager.Domain.Local;
using Settings = TheInventoryManager.Utility.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using System.Numerics;
using SKBitmap = SkiaSharp.SKBitmap;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterCameraPage : ContentPage, IDisposable
    {
        #region variables
        /// <summary>
        /// Raised from OnDisappearing so the page that opened this one can refresh; nothing here
        /// checks for subscribers before raising it.
        /// </summary>
        public event EventHandler isRefresh;
        public Services.AlarmsService alarmsService = new AlarmsService();
        public TheInventoryManager.Services.MeterService meterService = new Services.MeterService();
        private Services.SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Hand-off between DrawOnImage, which fills it with the screen-sized photo, and the canvas
        /// paint handler, which draws and saves it once and then sets it back to null.
        /// </summary>
        SKImage imgcanvasBackground;
        int inventoryId;
        string sectionName;
        string typeName;
        /// <summary>
        /// One-shot flag for Windows devices without a camera, so the first portrait layout calls
        /// Camera.UIRecall(true) only once.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// Starts at 1 because the first photo only shows the thumbnail; each later photo, taken
        /// while frmImg is visible, adds one.
        /// </summary>
        public int totalClick;
        bool isFirstVisit;
        public bool isPageDisappeard;
        /// <summary>
        /// Last X of btnTakePhoto seen by the timer; 0 means no reading yet.
        /// </summary>
        public double lastControleTrasnform;
        /// <summary>
        /// True while the orientation sensor was last asked to run; ShowDisplayAlert checks it
        /// after its delay so no message appears once sensing has stopped.
        /// </summary>
        bool isServiceInProgress;

        /// <summary>
        /// "Portrait" or "Landscape" as set by OnSizeAllocated; empty until the first non-square
        /// layout.
        /// </summary>
        string CurrentOrientation = string.Empty;
        SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// Last orientation name passed on by CheckAndShowUIAlert, used to react only to changes.
        /// </summary>
        String PresentView = String.Empty;
        #endregion
        /// <summary>
        /// The three arguments are the key under which SavePhotos looks up or creates the meter
        /// record, so every photo from this page goes to that one record.
        /// </summary>
        public MeterCameraPage(int inventoryId, string sectionName, string typeName)
        {
            #region Init
            InitializeComponent();
            // Cleared again on back navigation, both by the hardware back button and by the back
            // control.
            Common.isCurrentCameraPage = true;

            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            this.typeName = typeName;
            totalClick = 1;
            isFirstVisit = true;
            #endregion
            // The counter badge and zoom slider differ by platform: Windows hides the slider, iOS
            // gets a zoom range of 0 to 10 and other platforms 0 to 100, the range
            // SldZoom_ValueChanged passes to the camera.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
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
        #region Events
        /// <summary>
        /// Sets up orientation handling each time the page shows and restarts the layout-watch
        /// timer.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                // Sensor-driven rotation is turned back off with Unspecified in OnDisappearing and
                // BtnBack_Tapped.
                DependencyService.Get<IOrientationService>().SensorOriented();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                // Only iOS subscribes to the orientation sensor; its readings go through
                // GetDegreeOfOrientation to CheckRotationValueForiOS.
                OrientationSensing(true);
            }

            if (Device.OS == TargetPlatform.Windows)
            {
                if (!Common.IsDevicehasCameraHardware)
                {
                    lblDisplayMessage.IsVisible = false;
                }
                lblDisplayLandscapeMessgae.IsVisible = false;
                grdSwitch.IsVisible = false;

            }

            // Returning false is what ends a Device.StartTimer loop, so the timer stops on the
            // first tick after OnDisappearing sets isPageDisappeard.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!isPageDisappeard)
                {
                    GetControleTransformation();
                    return true;
                }
                else
                {
                    return false;
                }
            }
          );
        }

        /// <summary>
        /// This method is used for refresh UI content after change space arround the controlers.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
                // The texture is refreshed only when btnTakePhoto.X matches the value stored one
                // tick earlier; for example X moves to 450 on one tick, is stored, and the next
                // tick at 450 calls UpdateCameraTexture, as does every later tick while it stays
                // there. An X of exactly 0 keeps taking the first branch, so no refresh happens
                // then.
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Undoes what the constructor and OnAppearing set up, in reverse.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops the one-second timer on its next tick.
            isPageDisappeard = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }
            // Throws if no handler was attached, since the event is raised without a null check.
            isRefresh(this, EventArgs.Empty);
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

        }
        /// <summary>
        /// Returning false lets the platform carry on with its normal back navigation after the
        /// flag is cleared.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                Common.isCurrentCameraPage = false;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Chooses the layout by comparing the size the page is given; a square size (width equal
        /// to height) matches neither branch and keeps the previous layout.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);


            // On Windows without camera hardware only the first portrait size is acted on, through
            // isUpdateUI.
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    if ((width < height) && isUpdateUI)
                    {
                        Camera.UIRecall(true);
                        isUpdateUI = false;
                    }
                }

            }

            // Devices with a camera and mobile platforms both get the full repositioning of the
            // controls below.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android || Common.IsDevicehasCameraHardware)
            {
                // Besides moving controls, this stores "Portrait" in CurrentOrientation, which
                // CheckAndShowUIAlert compares against sensor readings.
                if (width < height) //Portrait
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
                else if (width > height) //Landscape
                {
                    CurrentOrientation = "Landscape";
                    // Once iOS lays out in landscape the sensor is stopped, so ShowDisplayAlert's
                    // isServiceInProgress check then fails and no lock message follows.
                    if (Device.RuntimePlatform == "iOS")
                    {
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


        /// <summary>
        /// Handles a photo result: a null image shows a message and returns, success shows the
        /// flash overlay for 300 ms, stamps and saves the photo, then updates the thumbnail and
        /// counter. Example: first photo leaves totalClick at 1 and reveals frmImg; the second sees
        /// frmImg visible and makes it 2.
        /// </summary>
        async private void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result != null && result.Success)
                {
                    if (result.Image == null)
                    {
                        frmFlash.IsVisible = false;
                        Common.DisplayInfoTopMessage("Image could not be taken.");
                        return;
                    }

                    byte[] imagedata = result.Image;

                    frmFlash.IsVisible = true;
                    // The 300 ms pause lets the flash overlay show before ProcessPhoto, which
                    // waits for the stamped image synchronously.
                    await Task.Delay(300);

                    ProcessPhoto(imagedata);

                    // The visibility check has to come before frmImg is shown, or the first photo
                    // would count twice.
                    if (frmImg.IsVisible)
                    {
                        totalClick++;
                    }
                    frmImg.IsVisible = true;

                    // iOS gets the bytes rotated by IRotedImage for the preview only; the saved
                    // photo was already stamped from the unrotated bytes.
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        var rotatedImage = DependencyService.Get<IRotedImage>().RotedImage(imagedata);
                        // The lambda makes a new MemoryStream each time the image source is read,
                        // so the byte array is what must stay alive.
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(rotatedImage));
                    }
                    else
                    {
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagedata));
                    }


                }
                else
                {
                    return;
                }
                lblImageCount.Text = Convert.ToString(totalClick);
                frmFlash.IsVisible = false;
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
        /// Fits the photo to the screen and hands it to the canvas: decodes the bytes, resizes to
        /// the display size with box filtering, stores it in imgcanvasBackground and invalidates
        /// the surface, which makes the paint handler stamp and save it.
        /// </summary>
        public void DrawOnImage(byte[] imgBytes)
        {
              SKBitmap bitmap =  SKBitmap.Decode(imgBytes);
            try
            {
                CaptureimageCanvas.IsVisible = true;
                using (var stream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap decodedBitmap = SKBitmap.Decode(stream))
                    {
                        SKImageInfo imageinfo = decodedBitmap.Info;

                        // MainDisplayInfo reports width and height in pixels, so the saved canvas
                        // image matches the screen's pixel size rather than the camera's.
                        var device = DeviceDisplay.MainDisplayInfo;
                        imageinfo.Width = Convert.ToInt32(device.Width);
                        imageinfo.Height = Convert.ToInt32(device.Height);

                        bitmap = decodedBitmap.Resize(imageinfo, SKBitmapResizeMethod.Box);
                        // Must be set before InvalidateSurface, because the paint handler draws
                        // nothing and saves nothing while it is null.
                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                        CaptureimageCanvas.InvalidateSurface();
                    }
                }


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// The canvas snapshot is taken after drawing, so the saved bytes are the screen-sized
        /// image with the timestamp baked in. The background is then dropped, so a later paint
        /// saves no other photo.
        /// </summary>
        async private void CaptureimageCanvas_PaintSurface1(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));


                    SKPaint paint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1f,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,

                    };



                    // With right-aligned text the timestamp ends 50 px from the right edge on a
                    // baseline 20 px above the bottom; e.g. a 1080 by 2340 background puts the
                    // text's end at (1030, 2320).
                    canvas.DrawText(Convert.ToString(DateTime.Now), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, paint);

                    var image = e.Surface.Snapshot();
                    SKData data = image.Encode();
                    var ImageTaken = data.ToArray();

                    SavePhotos(ImageTaken);
                    imgcanvasBackground = null;
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        canvas.Clear();
                    }

                    // Copying to the device gallery happens only when the StorePhotos setting
                    // holds "1"; the file name comes from the current time down to milliseconds,
                    // in the "TimPhotos" folder.
                    var imgSetting = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    if (imgSetting != null && imgSetting.sValue == "1")
                    {
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", ImageTaken);
                    }
                    CaptureimageCanvas.IsVisible = false;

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
        #region Methods
        /// <summary>
        /// Adds one photo to the meter identified by the page's inventory id, section name and type
        /// name, first creating the meter's invdata row when IsExistItemId finds none.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                int? ItemId = 0;
                // Both lookups run every time; data decides whether a new meter row is needed and
                // ItemId is the id the photo is filed under.
                var data = meterService.IsExistItemId(inventoryId, sectionName, typeName);
                ItemId = meterService.GetItemIdByInvData(inventoryId, sectionName, typeName);
                local.invphoto photo = null;
                if (data == null)
                {

                    //save the meter information  
                    ItemId = ItemId == null ? null : ItemId + 1;
                    // New meter rows are filed in "Meter Cupboard" with empty text fields, zero
                    // quantity and DateTimeAdded in year-month-day form with six fraction digits.
                    var meter = new local.invdata
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Meter Cupboard",
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = Convert.ToInt32(ItemId),
                        Notes = "",
                        SectionName = sectionName,
                        TypeName = typeName
                    };
                    meterService.SaveMeterDataPhoto(meter);
                }

                //savethe images
                photo = new local.invphoto
                {
                    InventoryID = inventoryId,
                    item_id = ItemId,
                    itemPhoto = itemPhoto,

                };
                // Runs whether or not a meter row was created, so an existing meter just gains
                // another photo.
                meterService.InsertMeterPhoto(photo);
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

        /// <summary>
        /// Leaves the camera page from the on-screen back control and hides the capture canvas so a
        /// pending paint saves nothing.
        /// </summary>
        void BtnBack_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;

                CaptureimageCanvas.IsVisible = false;
                // PopAsync is not awaited, so the orientation reset below runs while the page is
                // still being removed.
                Navigation.PopAsync();

                if (Device.OS != TargetPlatform.Windows && Device.OS != TargetPlatform.WinPhone)
                {
                    DependencyService.Get<IOrientationService>().Unspecified();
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
        /// A failed result hides the flash overlay and enables btnTakePhoto again before returning.
        /// Camera_OnCaptureProcess disabled it.
        /// </summary>
        async private void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    byte[] imagedata = result.Image;

                    frmFlash.IsVisible = true;
                    await Task.Delay(300);

                    // Same result path as CameraPage_OnPhotoResult, but it assumes result is not
                    // null and does not test result.Image before processing.
                    ProcessPhoto(imagedata);

                    // Checked before frmImg is shown, so the first photo leaves the counter at 1.
                    if (frmImg.IsVisible)
                    {
                        totalClick++;
                    }
                    frmImg.IsVisible = true;

                    if (Device.OS == TargetPlatform.iOS)
                    {
                        var rotatedImage = DependencyService.Get<IRotedImage>().RotedImage(imagedata);
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(rotatedImage));
                    }
                    else
                    {
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagedata));
                    }


                }
                else
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                    return;
                }
                lblImageCount.Text = Convert.ToString(totalClick);
                frmFlash.IsVisible = false;
                // Re-enabling here and in the failure branch ends the lock set by
                // Camera_OnCaptureProcess; an exception skips both lines and leaves the button
                // disabled.
                btnTakePhoto.IsEnabled = true;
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
        /// Shows the flash overlay at once; the photo itself comes back through the photo result
        /// handlers, which hide it again.
        /// </summary>
        void BtnTakePhoto_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                frmFlash.IsVisible = true;
                Camera.TakePhoto();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        void ChangeViewTap_Tapped(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Asks the camera for the next flash mode based on the current icon: Android toggles
        /// between two states, iOS cycles through three. The icon itself changes only when
        /// Camera_OnFlashResult reports success.
        /// </summary>
        void ChangeFlash_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // A file image source prints as "File: name", so stripping the prefix leaves the
                // bare file name to compare.
                string result = imgFlash.Source.ToString().Replace("File: ", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    if (result == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (result == "FlashButton.png")
                    {
                        Camera.ChangeFlash(0);
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (result == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (result == "iconFlashAuto.png")
                    {
                        Camera.ChangeFlash(2);
                    }
                    else if (result == "FlashButton.png")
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
        /// Switches the controls between portrait and landscape by hand: the switch icon's file
        /// name gives the current state, Camera.UIRecall gets the new one, and four controls rotate
        /// to 90 or 0 degrees over 250 ms.
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                if (imgSwitch.Source.ToString().Replace("File: ", "") == "iconPotrait.png")
                {
                    imgSwitch.Source = "iconLandscape.png";
                    Camera.UIRecall(true);

                    grdSwitch.RotateTo(90, 250, Easing.Linear);
                    imgFlash.RotateTo(90, 250, Easing.Linear);
                    btnBack.RotateTo(90, 250, Easing.Linear);
                    frmImg.RotateTo(90, 250, Easing.Linear);
                }
                else
                {
                    imgSwitch.Source = "iconPotrait.png";
                    Camera.UIRecall(false);

                    grdSwitch.RotateTo(0, 250, Easing.Linear);
                    imgFlash.RotateTo(0, 250, Easing.Linear);
                    btnBack.RotateTo(0, 250, Easing.Linear);
                    frmImg.RotateTo(0, 250, Easing.Linear);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Stamps the current time onto the photo with empty text and saves the result; Result
        /// blocks until the stamped bytes exist, so the save finishes before the caller continues.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes)
        {
            try
            {

                Task<byte[]> Backdata = (PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now));
                // A failure inside the stamping task surfaces here as an AggregateException and is
                // logged by the catch below.
                SavePhotos(Backdata.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void SldZoom_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            try
            {
                var value = sldZoom.Value;
                // The slider value is rounded to an integer before it reaches the camera, within
                // the range set in the constructor.
                Camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Disables the shutter while a capture is underway so a second tap cannot start another
        /// before the result arrives.
        /// </summary>
        void Camera_OnCaptureProcess(PhotoResultEventArgs result)
        {
            try
            {
                btnTakePhoto.IsEnabled = false;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Moves the flash icon to the next state only after the camera confirms the change,
        /// keeping icon and actual mode in step. Android: NoFlash to Flash to NoFlash; iOS: NoFlash
        /// to Auto to Flash to NoFlash.
        /// </summary>
        void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    string flashIconName = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (flashIconName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (flashIconName == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
                        }
                    }

                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        if (flashIconName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        else if (flashIconName == "iconFlashAuto.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (flashIconName == "FlashButton.png")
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
        /// Disposing only forces a full garbage collection; no fields are released here.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Shows a focus marker where the camera focused: moves it to a quarter of the reported
        /// point, pulses it and hides it after a second.
        /// </summary>
        void Camera_OnFocusNewResult(PhotoResultEventArgs result)
        {
            try
            {
                // The reported point is scaled by 0.25 before moving the marker; e.g. X 800, Y 400
                // moves it by (200, 100).
                frmFocus.TranslateTo(Convert.ToDouble(result.X) * 0.25, Convert.ToDouble(result.Y) * 0.25, 0, Easing.Linear);
                // Pulses to 1.1 and back over 100 ms each, holds for 1 s, then hides the marker
                // and moves it back to the origin ready for the next focus.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    frmFocus.IsVisible = true;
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


        #region Orientation
        /// <summary>
        /// Starts or stops the orientation sensor and its handler; any exception, such as on a
        /// device without the sensor, is ignored.
        /// </summary>
        public void OrientationSensing(bool isStartService)
        {
            try
            {
                isServiceInProgress = isStartService;
                // A running sensor is stopped first in both cases, so a start always begins from a
                // stopped state.
                if (OrientationSensor.IsMonitoring)
                {
                    OrientationSensor.Stop();
                }
                if (isStartService)
                {
                    OrientationSensor.Start(speed);
                    // The handler is attached on every start call and removed only on a stop call.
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
        void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;
            GetDegreeOfOrientation(data.Orientation);

        }

        /// <summary>
        /// Turns the sensor's quaternion into an angle from 0 to 360 and passes it to the iOS
        /// checks.
        /// </summary>
        void GetDegreeOfOrientation(Quaternion quaternion)
        {
            // Atan2 gives -180 to 180 degrees; adding 360 and taking modulo 360 moves it to 0 to
            // 360. Example: X -1, Y 0 gives -90, then 270.
            var degree = (Math.Atan2(quaternion.X, quaternion.Y) * (180 / Math.PI) + 360) % 360;

            CheckRotationValueForiOS(Convert.ToInt32(degree));
        }

        /// <summary>
        /// Exclusive ranges: 131 to 139 is named left, 41 to 49 right, anything else Portrait, so
        /// this always passes a name on.
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            var currentOrientation = string.Empty;

            if (Between(degree, 130, 140))
            {
                currentOrientation = "Lansacape Left";
            }
            else if (Between(degree, 40, 50))
            {
                currentOrientation = "Lansacape Right";
            }
            else
            {
                currentOrientation = "Portrait";
            }

            if (!string.IsNullOrEmpty(currentOrientation))
            {
                CheckAndShowUIAlert(currentOrientation);
            }
        }

        /// <summary>
        /// Only the listed ranges name a side, e.g. 70 gives left and 340 right, while 90 gives an
        /// empty name and no call.
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            var currentOrientation = string.Empty;

            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                currentOrientation = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                currentOrientation = "Lansacape Right";
            }

            if (!string.IsNullOrEmpty(currentOrientation))
            {
                CheckAndShowUIAlert(currentOrientation);
            }
        }

        /// <summary>
        /// Bounds are excluded unless inclusive is true, so Between(75, 65, 75) is false and
        /// Between(75, 65, 75, true) is true.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }

        /// <summary>
        /// Reacts only when the named view differs from PresentView and the page is not laid out in
        /// landscape; in that case the name is stored and may lead to ShowDisplayAlert.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {


            var result = false;


            if (String.IsNullOrEmpty(PresentView))
            {
                result = true;
            }
            else if (!PresentView.Equals(currentUI))
            {
                result = true;
            }


            if (result)
            {
                // Returning here leaves PresentView unchanged, so the same reading is treated as
                // new again once the layout leaves landscape.
                if (!String.IsNullOrEmpty(CurrentOrientation) && CurrentOrientation.Equals("Landscape"))
                {
                    return;
                }



                // Stored before the checks below, so a repeated reading of the same view does
                // nothing further.
                PresentView = currentUI;

                if (!PresentView.Equals("Portrait"))
                {
                    if (String.IsNullOrEmpty(CurrentOrientation))
                    {
                        ShowDisplayAlert();
                    }
                    else
                    {
                        // The first word of a side name is "Lansacape", which never equals
                        // "Portrait", so with the page in portrait every left or right reading
                        // shows the alert.
                        var cureentView = currentUI.Split(' ').FirstOrDefault();

                        if (!String.IsNullOrEmpty(cureentView) && !cureentView.Equals(CurrentOrientation))
                        {
                            ShowDisplayAlert();
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Shows the orientation-lock message for 3 s, after a 1 s wait during which sensing may
        /// already have been stopped.
        /// </summary>
        public async void ShowDisplayAlert()
        {

            // The wait lets OnSizeAllocated or OnDisappearing turn sensing off first;
            // isServiceInProgress is read only after it.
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
