/*
 * A camera page that takes photos for one inventory record, stamps each with the date and time,
 * stores it against the page's InventoryId and itemId, and shows a thumbnail with a running shot
 * count. A capture starts in BtnTakePhoto_Clicked, which shows the flash overlay and calls
 * Camera.TakePhoto. Camera_OnCaptureProcess then disables the button, and CameraView_OnPhotoResult
 * receives the bytes, hands them to ProcessPhoto (stamp, then SavePhotos) and updates the
 * thumbnail. OnSizeAllocated rearranges the controls for portrait or landscape and records the
 * result in CurrentOrientation. On iOS an orientation sensor feeds CheckAndShowUIAlert, which
 * compares readings with CurrentOrientation and PresentView before showing a lock-orientation
 * message. A one-second timer started in OnAppearing runs until OnDisappearing sets
 * isPageDisappeard, and that method also raises IsRefresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditItemTemplateCamera : ContentPage, IDisposable
    {
        /// <summary>
        /// Raised from OnDisappearing with null event args, so a subscriber learns each time this
        /// page leaves the screen.
        /// </summary>
        public event EventHandler IsRefresh;
        SectionItemService sectionItemService = new SectionItemService();
        SettingsService settingsService = new SettingsService();
       
        /// <summary>
        /// Screen-sized image set by DrawOnImage and used once by CaptureimageCanvas_PaintSurface,
        /// which draws, saves and then nulls it, so later paints only clear the canvas.
        /// </summary>
        private SKImage imgcanvasBackground;
        private int InventoryId;
        private int? itemId;
        /// <summary>
        /// Starts at 1 and grows only when the thumbnail frame is already visible: the first photo
        /// reveals the frame and shows 1, the second shows 2.
        /// </summary>
        public int totalClick;

        bool isFirstVisit;
        /// <summary>
        /// Stops the one-second timer from OnAppearing, whose callback returns the negation of this
        /// flag.
        /// </summary>
        public bool isPageDisappeard;
        /// <summary>
        /// Ensures the Windows no-camera portrait call to Camera.UIRecall(true) happens at most
        /// once per page instance.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// Last sampled X of btnTakePhoto; 0 means nothing has been sampled yet.
        /// </summary>
        public double lastControleTrasnform;
        /// <summary>
        /// Holds "Portrait" or "Landscape" from OnSizeAllocated, and stays empty until a non-square
        /// size arrives; CheckAndShowUIAlert reads it.
        /// </summary>
        private string CurrentOrientation = String.Empty;
        /// <summary>
        /// Mirrors the last argument to OrientationSensing; ShowDisplayAlert shows its message only
        /// while this is true.
        /// </summary>
        bool isServiceInProgress;
        SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// Last orientation label passed to CheckAndShowUIAlert, used to skip alerts when
        /// consecutive readings give the same label.
        /// </summary>
        private string PresentView = String.Empty;

        /// <summary>
        /// InventoryId and the nullable itemId are stored and attached to every photo SavePhotos
        /// inserts. The global camera flag and the disabled flyout gesture are undone by
        /// OnBackButtonPressed, BtnBack_Tapped and OnDisappearing.
        /// </summary>
        public EditItemTemplateCamera(int InventoryId, int? itemId)
        {
            InitializeComponent();
            Common.isCurrentCameraPage = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;
            this.InventoryId = InventoryId;
            this.itemId = itemId;
            totalClick = 1;
            isFirstVisit = true;

            // Per-platform sizing of the count badge and zoom slider: Windows hides the slider,
            // iOS caps zoom at 10 and other platforms at 100. SldZoom_ValueChanged passes the
            // slider value to the camera as an integer.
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

        /// <summary>
        /// Alternative result path that goes through DrawOnImage, which prepares
        /// imgcanvasBackground for the canvas paint handler to stamp and save. Unlike
        /// CameraView_OnPhotoResult, it does not re-enable btnTakePhoto and does not check for a
        /// null image.
        /// </summary>
        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (!result.Success)
                    return;

                var buffer = result.Image;
                frmFlash.IsVisible = true;
                // Holds the flash overlay on screen for 300 ms before the image work starts.
                await Task.Delay(300);
                await DrawOnImage(buffer);
                if (frmImg.IsVisible == true)
                { totalClick = totalClick + 1; }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    // On iOS the thumbnail is built from the bytes IRotedImage returns, while
                    // processing received the buffer as captured.
                    var imageRotaterService = DependencyService.Get<IRotedImage>();
                    var imagebyte = imageRotaterService.RotedImage(buffer);
                    // The lambda creates a fresh MemoryStream each time the source is read, so the
                    // image can be loaded again.
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(buffer));
                }
                lblImageCount.Text = Convert.ToString(totalClick);
                frmFlash.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // SensorOriented is paired with Unspecified in OnDisappearing and BtnBack_Tapped.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android){
                var orientationService = DependencyService.Get<IOrientationService>();
                orientationService.SensorOriented();
            }

            // On iOS, sensing also stops in OnDisappearing, or earlier when OnSizeAllocated sees a
            // landscape size.
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(true);
            }

            // On Windows the switch grid and landscape message are always hidden; the display
            // message is hidden only when there is no camera hardware.
            if (Device.OS == TargetPlatform.Windows)
            {
                if (!Common.IsDevicehasCameraHardware)
                {
                    lblDisplayMessage.IsVisible = false;   
                }
                lblDisplayLandscapeMessgae.IsVisible = false;
                grdSwitch.IsVisible = false;
            }
            // Returning false ends the timer, so the first tick after OnDisappearing sets
            // isPageDisappeard is also the last.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if(isPageDisappeard == false)
                {
                    GetControleTransformation();
                }
                return !isPageDisappeard;
            });
        }
        /// <summary>
        /// Calls Camera.UpdateCameraTexture only when btnTakePhoto.X is the same on two consecutive
        /// ticks. For example, tick 1 records 150, tick 2 sees 150 and updates, tick 3 sees 300
        /// after a rotation and only records it, and tick 4 updates again. An X of exactly 0 counts
        /// as unsampled, so no update happens while X is 0.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
                if(lastControleTrasnform == 0)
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
        /// Setting isPageDisappeard first means the next timer tick stops. The orientation lock is
        /// then released, the iOS sensor stopped and IsRefresh raised before a forced collection.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isPageDisappeard = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                var orientationService = DependencyService.Get<IOrientationService>();
                orientationService.Unspecified();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }
            if (IsRefresh != null)
                IsRefresh(this, null);
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced); 
        }

        /// <summary>
        /// Returning false lets the default back navigation go ahead; the camera-page flag is
        /// cleared first, and the base result is ignored.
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
        /// Orientation comes from comparing width with height. On Windows without camera hardware,
        /// the first portrait size calls Camera.UIRecall(true) once, guarded by isUpdateUI.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    if (width < height)
                    {
                        if (isUpdateUI == true)
                        {
                            Camera.UIRecall(true);
                            isUpdateUI = false;
                        }
                    }
                }
            }

            // A square size (width equal to height) matches neither branch, so the layout and
            // CurrentOrientation stay as they were.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android || Common.IsDevicehasCameraHardware)
            {
                if (width < height)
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
                else if (width > height)
                {
                    // Once the layout is landscape, iOS sensing stops, and CheckAndShowUIAlert
                    // also returns early while CurrentOrientation is "Landscape".
                    CurrentOrientation = "Landscape";
                    if (Device.RuntimePlatform == Device.iOS)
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

        // Convert down the camera photo resolution to screen true resolution.
        public async Task DrawOnImage(byte[] imgBytes)
        {
            // The photo is resized to the main display's pixel width and height, with both set
            // independently. A 4032×3024 photo on a 1080×2340 display becomes exactly 1080×2340,
            // using box resampling.
            SKBitmap inputBitmap = SKBitmap.Decode(imgBytes);
            try
            {
                using (var inputStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap bitmap = SKBitmap.Decode(inputStream))
                    {

                        SKImageInfo newInfo = bitmap.Info;
                        // DeviceDisplay.MainDisplayInfo reports Width and Height in pixels, and
                        // ToInt32 rounds them to whole numbers.
                        var displayInfo = DeviceDisplay.MainDisplayInfo;
                        newInfo.Width = Convert.ToInt32(displayInfo.Width);
                        newInfo.Height = Convert.ToInt32(displayInfo.Height);
       
                        inputBitmap = bitmap.Resize(newInfo, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(inputBitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and imgcanvasBackground keeps whatever value it had
                // before.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
               
            }
        }

        /// <summary>
        /// Does nothing beyond clearing the canvas until imgcanvasBackground is set. It then draws
        /// the image at the origin, adds the timestamp, and encodes a snapshot of the whole
        /// surface, so the saved bytes have the canvas size rather than the image size.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    SKPaint skPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                };
                // The text uses a 12-hour clock with no AM/PM marker and is right-aligned 50 px
                // from the image's right edge and 20 px above its bottom.
                canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, skPaint);
                    var photo = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(photo);
                    // Nulling the image before any await keeps a later repaint from saving the
                    // same photo a second time.
                    imgcanvasBackground = null;
                    if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                    {
                        canvas.Clear();
                    }
                    // The gallery copy is written only when the StorePhotos setting exists and its
                    // value is exactly "1"; its file name is the current time down to
                    // milliseconds.
                    settings settings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    if (settings != null && settings.sValue == "1")
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photo);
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
        /// Builds an invphoto that links the bytes to InventoryId and the nullable itemId, then
        /// inserts it. On failure it logs and shows the error, and finally still runs the forced
        /// collection.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                invphoto invPhoto = new invphoto
                {
                    InventoryID = InventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                sectionItemService.InsertInspItemPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// PopAsync removes this page, which also runs OnDisappearing; the orientation is released
        /// afterwards on every platform except Windows and WinPhone.
        /// </summary>
        private async void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;
                await Navigation.PopAsync();
                if (Device.OS != TargetPlatform.WinPhone && Device.OS != TargetPlatform.Windows)
                {
                    var orientationService = DependencyService.Get<IOrientationService>();
                    orientationService.Unspecified();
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
        /// Handler wired in XAML. A null Image hides the flash overlay and shows a message, and
        /// btnTakePhoto is re-enabled on that path, on a failed result and at the end of the
        /// success path.
        /// </summary>
        private async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The order of checks is a failed or missing result, then a missing image; both
                // return early with the overlay hidden and the button enabled again.
                if (result == null || !result.Success)
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                    return;
                }

                if(result.Image == null)
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                    Common.DisplayInfoTopMessage("Image could not be taken.");
                    return;
                }
                var buffer = result.Image;
                frmFlash.IsVisible = true;
                await Task.Delay(300);
                // ProcessPhoto is async void and is not awaited, so the thumbnail and count update
                // while stamping and saving are still running; its errors are handled inside it.
                ProcessPhoto(buffer);
                if (frmImg.IsVisible == true)
                { totalClick = totalClick + 1; }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    var imageRotaterService = DependencyService.Get<IRotedImage>();
                    var imagebyte = imageRotaterService.RotedImage(buffer);
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(buffer));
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
        /// The flash overlay shown here is hidden by CameraView_OnPhotoResult, and
        /// Camera_OnCaptureProcess disables the button while the capture runs.
        /// </summary>
        private void BtnTakePhoto_Clicked(object sender, EventArgs e)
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

        private void ChangeViewTap_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The current flash state is read from the icon's file name after removing the "File: "
        /// prefix that a file image source reports. Android cycles between two codes and iOS
        /// between three. The icon changes only later, in Camera_OnFlashResult, and other platforms
        /// do nothing.
        /// </summary>
        private void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {

                string strImageValue = imgFlash.Source.ToString().Replace("File: ", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    if (strImageValue == "NoFlashButton.png")
                        Camera.ChangeFlash(1);
                    else if (strImageValue == "FlashButton.png")
                        Camera.ChangeFlash(0);
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (strImageValue == "NoFlashButton.png")
                        Camera.ChangeFlash(1);
                    else if (strImageValue == "iconFlashAuto.png")
                        Camera.ChangeFlash(2);
                    else if (strImageValue == "FlashButton.png")
                        Camera.ChangeFlash(0);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The current mode is kept only in imgSwitch's icon name. Each call toggles it, tells the
        /// camera, and rotates four controls to 90 or 0 degrees over 250 ms.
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
        /// Stamps the photo with an empty text and the current time, then stores the result.
        /// Because this method is async void, callers cannot wait for the save to finish.
        /// </summary>
        public async void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                byte[] buffer = await PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);
                SavePhotos(buffer);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and sends ties to the even value, so 4.5
        /// becomes 4 and 5.5 becomes 6.
        /// </summary>
        private void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                var sliderValue = sldZoom.Value;
                Camera.ZoomTextureUI(Convert.ToInt32( sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Keeps a second capture from starting; CameraView_OnPhotoResult enables the button again
        /// on every path except an exception.
        /// </summary>
        private void Camera_OnCaptureProcess(PhotoResultEventArgs result)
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
        /// Advances the icon only when the camera reports success, matching the code
        /// ChangeFlash_Tapped sent. On iOS the icon goes NoFlash, then Auto, then Flash, then back
        /// to NoFlash; Android swaps between two icons.
        /// </summary>
        private void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    string strImageValue = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (strImageValue == "NoFlashButton.png")
                            imgFlash.Source = "FlashButton.png";
                        else if (strImageValue == "FlashButton.png")
                            imgFlash.Source = "NoFlashButton.png";
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        if (strImageValue == "NoFlashButton.png")
                            imgFlash.Source = "iconFlashAuto.png";
                        else if (strImageValue == "iconFlashAuto.png")
                            imgFlash.Source = "FlashButton.png";
                        else if (strImageValue == "FlashButton.png")
                            imgFlash.Source = "NoFlashButton.png";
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
        /// Disposal only forces a full collection.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Jumps frmFocus at once to a quarter of the reported coordinates, so a point at (400,
        /// 800) moves it to (100, 200). It then pulses the frame, hides it after a second and
        /// resets its position. Errors are shown to the user but not logged.
        /// </summary>
        private void Camera_OnFocusNewResult(PhotoResultEventArgs result)
        {
            try
            {
                frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 00, Easing.Linear);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    frmFocus.IsVisible = true;
                    await frmFocus.ScaleTo(1.1, 100, Easing.Linear);
                    await frmFocus.ScaleTo(1, 100, Easing.Linear);

                    await Task.Delay(1000);
                    frmFocus.IsVisible = false;
                    frmFocus.TranslateTo(0, 0, 00, Easing.Linear);

                });

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Monitoring that is already running is stopped first, so Start is not called on a running
        /// sensor. Exceptions such as Essentials' FeatureNotSupportedException on devices without
        /// the sensor are ignored.
        /// </summary>
        public void OrientationSensing(bool isStartService)
        {
            try
            {
                isServiceInProgress = isStartService;
                if (OrientationSensor.IsMonitoring)
                    OrientationSensor.Stop();

                if (isStartService)
                {
                    // Start service
                    OrientationSensor.Start(speed);

                    // Register to read changes, be sure to unsubscribe when finished
                    OrientationSensor.ReadingChanged += OrientationSensor_ReadingChanged;
                }
                else
                {
                    // Stop service
                    OrientationSensor.ReadingChanged -= OrientationSensor_ReadingChanged;
                }
            }
            catch (Exception)
            {
            }
        }
        private void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;
            GetDegreeOfOrientation(data.Orientation);
        }

       /// <summary>
       /// Converts atan2(X, Y) to degrees and shifts it into the range 0 to 360. For example, X=0.5
       /// and Y=0.5 give 45, and X=-0.5 and Y=0.5 give 315. The result is rounded and always goes
       /// to the iOS check.
       /// </summary>
       private void GetDegreeOfOrientation(System.Numerics.Quaternion quaternion)
        {
            double theta = (Math.Atan2(quaternion.X, quaternion.Y) * 180 / Math.PI + 360) % 360;

            CheckRotationValueForiOS(Convert.ToInt32(theta));
        }

        /// <summary>
        /// Bounds are exclusive: 131–139 maps to the left label, 41–49 to the right label, and
        /// every other angle to "Portrait". So 135 gives left, while 130 gives "Portrait".
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            string currentUI = String.Empty;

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

            if (String.IsNullOrEmpty(currentUI) == false)
            {
                CheckAndShowUIAlert(currentUI);
            }
        }

        /// <summary>
        /// Left is 66–74 or 241–254 and right is 151–164 or 331–349. Any other angle leaves the
        /// label empty and raises no alert, so this path never reports "Portrait".
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            string currentUI = String.Empty;
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                currentUI = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                currentUI = "Lansacape Right";
            }

            if (String.IsNullOrEmpty(currentUI) == false)
            {
                CheckAndShowUIAlert(currentUI);
            }
        }
        /// <summary>
        /// With the default exclusive mode, Between(65, 65, 75) is false and Between(66, 65, 75) is
        /// true.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }

        /// <summary>
        /// Continues only when the label differs from PresentView. While the layout is landscape it
        /// returns before updating PresentView. For example, with PresentView empty,
        /// CurrentOrientation "Portrait" and a reading of 70, the label's first word "Lansacape"
        /// differs from "Portrait", so the alert shows. A following reading of 72 gives the same
        /// label and is skipped.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            bool isToShowDisplayAlert = false;

            if (String.IsNullOrEmpty(PresentView))
            {
                isToShowDisplayAlert = true;
            }
            else if (PresentView.Equals(currentUI) == false)
            {
                isToShowDisplayAlert = true;
            }

            if (isToShowDisplayAlert)
            {
                if(String.IsNullOrEmpty(CurrentOrientation) == false && CurrentOrientation.Equals("Landscape"))
                {
                    return;
                }

                PresentView = currentUI;
                if (PresentView.Equals("Portrait") == false)
                {
                    if(String.IsNullOrEmpty(CurrentOrientation))
                    {
                        ShowDisplayAlert();
                    }
                    else
                    {
                        var searchableString = currentUI.Split(' ').FirstOrDefault();
                        if (String.IsNullOrEmpty(searchableString) == false)
                        {
                            if (searchableString.Equals(CurrentOrientation) == false)
                            {
                                ShowDisplayAlert();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits a second and shows the lock-orientation message for three seconds, but only if
        /// sensing is still active after the wait. Stopping the sensor within that second, for
        /// example on a landscape size, suppresses the message.
        /// </summary>
        public async void ShowDisplayAlert()
        {
            await Task.Delay(1000);
            if (isServiceInProgress)
            {
                frmLockOreintationMsg.IsVisible = true;
                await Task.Delay(3000);
                frmLockOreintationMsg.IsVisible = false;
            }
        }
    }
}
