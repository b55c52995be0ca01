/*
 * Runs a camera screen that takes photos for one issue draft, stamps each with the current date
 * and time, and stores it as draft media under the page's inventory and draft ids. In one capture
 * path, CameraView_OnPhotoResult hands the bytes to ProcessPhoto, which saves the stamped result
 * through SavePhotos. In the other, CameraPage_OnPhotoResult has DrawOnImage keep a resized
 * background in imgcanvasBackground, and the next canvas paint draws, encodes and saves it. Layout
 * is rearranged whenever the page size flips between portrait and landscape, and flash icons and
 * zoom are handed to the Camera control. On iOS the orientation sensor tracks how the device is
 * held and briefly shows a lock-orientation message when it is turned sideways while the screen
 * stays portrait.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Diagnostics;
using TheInventoryManager.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Extention;
using TheInventoryManager.Utility;
using Plugin.LatestVersion;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FixFloIssueCameraPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Background bitmap waiting to be painted. DrawOnImage sets it, and
        /// CaptureimageCanvas_PaintSurface consumes it and sets it back to null.
        /// </summary>
        SKImage imgcanvasBackground;
        int inventoryId, IssueDrafId;
        /// <summary>
        /// Number shown on the thumbnail badge. It starts at 1 and only rises from the second photo
        /// on, because the first result only makes the thumbnail visible.
        /// </summary>
        public int totalClick;
        /// <summary>
        /// Ensures the Windows no-camera portrait fix in OnSizeAllocated calls Camera.UIRecall only
        /// once.
        /// </summary>
        public bool isUpdateUI = true;
        bool isFirstVisit;
        IssueDraftService draftService = new IssueDraftService();
        /// <summary>
        /// Holds "Portrait" or "Landscape" from the last OnSizeAllocated, or empty before the first
        /// one. CheckAndShowUIAlert reads it to decide whether a sideways warning applies.
        /// </summary>
        string CurrentOrientation = string.Empty;
        /// <summary>
        /// Once true, the one-second timer started in OnAppearing returns false and stops.
        /// </summary>
        public Boolean isPageDisappeard = false;
        /// <summary>
        /// Last seen X position of the capture button, used by GetControleTransformation to detect
        /// when the layout has stopped moving.
        /// </summary>
        public double lastControleTrasnform = 0;
        SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// Mirrors the last OrientationSensing request. ShowDisplayAlert only shows its message
        /// while this is still true.
        /// </summary>
        bool isServiceInProgress = false;
        /// <summary>
        /// Last band reported by the sensor ("Lansacape Left", "Lansacape Right" or "Portrait"). It
        /// stops the same band from alerting again on every reading.
        /// </summary>
        string PresentView = string.Empty;
        /// <summary>
        /// Raised unconditionally from OnDisappearing.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// Stores the ids that each saved photo is filed under and marks the camera page as
        /// current. It also turns off the master page's swipe gesture, which OnDisappearing turns
        /// back on.
        /// </summary>
        public FixFloIssueCameraPage(int inventoryId, int IssueDrafId)
        {
            InitializeComponent();
            Common.isCurrentCameraPage = true;
            Common.MasterPage.IsGestureEnabled = false;
            this.inventoryId = inventoryId;
            this.IssueDrafId = IssueDrafId;
            totalClick = 1;
            isFirstVisit = true;
            #region Normalize view before face break
            // Sizes the image-count badge per platform and sets the zoom slider range: hidden on
            // Windows, up to 10 on iOS and up to 100 elsewhere, values that SldZoom_ValueChanged
            // passes straight to the camera.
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
            #endregion
        }
        /// <summary>
        /// Locks orientation to the sensor on phones, hides the orientation messages and switch on
        /// Windows, starts the sensor on iOS, and starts a polling timer.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IOrientationService>().SensorOriented();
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
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(true);
            }
            
            // Fires every second until OnDisappearing sets isPageDisappeard. Returning false ends
            // the timer.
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
        /// Calls Camera.UpdateCameraTexture only when the capture button's X has stayed the same
        /// across two ticks. Example: ticks reading X=0 only re-record 0; then 300 is recorded, and
        /// the next tick at 300 updates the texture, as does every later tick while X stays 300.
        /// </summary>
        public  void GetControleTransformation()
        {
            try
            {
                if (lastControleTrasnform == 0)
                {
                    lastControleTrasnform = btnTakePhoto.X; ;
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
            catch(Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine+" [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// Stops the polling timer, restores swipe gestures, notifies isRefresh listeners, releases
        /// the orientation lock on phones and stops the iOS sensor.
        /// </summary>
        protected override void OnDisappearing()
        {
            
            base.OnDisappearing();
            isPageDisappeard = true;
            Common.MasterPage.IsGestureEnabled = true;
            isRefresh.Invoke(this, EventArgs.Empty);
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Clears the camera-page flag. Returning false lets the default back navigation go ahead.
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
                Common.DisplayErrorMessage(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Rearranges the controls whenever the allocated size changes. A square size (width equal
        /// to height) matches neither branch and leaves the layout as it was.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // On Windows without camera hardware, the first portrait allocation switches the
            // camera UI to its landscape mode once, guarded by isUpdateUI.
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    if (width < height && isUpdateUI)
                    {
                        Camera.UIRecall(true);
                        isUpdateUI = false;
                    }
                }
            }            
            // Portrait puts the capture button at the bottom centre and the thumbnail at bottom
            // right. Landscape moves the button to the right edge and the thumbnail to the top
            // right.
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS || Common.IsDevicehasCameraHardware)
            {
                if (width < height)
                {
                    CurrentOrientation = "Portrait";
                    Camera.UIRecall(false);
                    lblDisplayMessage.Text = "Taking photo in Portrait";
                    lblDisplayMessage.Margin = new Thickness(0, 0, 0, 100);
                    grdFlash.Margin = new Thickness(15,35,0, 0);
                    grdFlash.VerticalOptions = LayoutOptions.StartAndExpand;
                    btnTakePhoto.Margin = new Thickness(0, 0, 0, 25);
                    btnTakePhoto.VerticalOptions = LayoutOptions.EndAndExpand;
                    btnTakePhoto.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    stkBack.HorizontalOptions = LayoutOptions.StartAndExpand;
                    stkBack.Margin = new Thickness(5,0,0,20);
                    frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    frmImg.VerticalOptions = LayoutOptions.EndAndExpand;
                    frmImg.Margin = new Thickness(0, 0, 20, 20);
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        stkZoomSlider.VerticalOptions = LayoutOptions.Center;
                    }

                }
                else if (width > height)
                {
                    CurrentOrientation = "Landscape";
                    // Turning to landscape stops sensing on iOS, so a pending ShowDisplayAlert
                    // sees isServiceInProgress false and shows nothing.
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
                    stkBack.Margin = new Thickness(0,0,20,20);
                    frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    frmImg.VerticalOptions = LayoutOptions.StartAndExpand;
                    frmImg.Margin = new Thickness(0, 20,20, 0);
                    if (Device.Idiom==TargetIdiom.Tablet)
                    {
                        stkZoomSlider.VerticalOptions = LayoutOptions.Start;
                    }

                }
            }
            
        }
        /// <summary>
        /// Capture path that goes through the SkiaSharp canvas: it shows the flash overlay, waits
        /// 300 ms, builds the canvas background and then updates the thumbnail and count. Failed or
        /// null results return silently, while a successful result with no image shows a message.
        /// </summary>
        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result == null || !result.Success)
                {
                    return;
                }
                if (result.Image == null)
                {
                    frmFlash.IsVisible = false;
                    Common.DisplayInfoTopMessage("Image could not be taken.");
                    return;
                }
                byte[] result_Image = result.Image;
                frmFlash.IsVisible = true;
                await Task.Delay(300);
                await DrawOnImage(result_Image);
                // The counter only rises once a thumbnail is already visible, so the first photo
                // shows 1 and the second shows 2.
                if (frmImg.IsVisible)
                {
                    totalClick = totalClick + 1;                    
                }
                frmImg.IsVisible = true;
                // On iOS the preview uses bytes rotated by the platform service, while the saved
                // copy comes from the unrotated bytes.
                if (Device.OS == TargetPlatform.iOS)
                {
                    byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(result_Image);
                    imgStore.Source = ImageSource.FromStream(() => { return new MemoryStream(imagebyte); });
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => { return new MemoryStream(result_Image); });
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
                System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Decodes the captured bytes, resizes them with the Box method to the main display's pixel
        /// width and height, and keeps the result as the canvas background. On a decode or resize
        /// error it only logs, leaving the background unchanged.
        /// </summary>
        public async Task DrawOnImage(Byte[] imgBytes)
        {
            var finalBitmap = SKBitmap.Decode(imgBytes);
            try
            {
                using (SKManagedStream stream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (var original = SKBitmap.Decode(stream))
                    {
                        var newImageInfo = original.Info;
                        // Example: on a 1080 × 1920 display the photo is scaled to exactly 1080 ×
                        // 1920, whatever its original aspect ratio.
                        newImageInfo.Width = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width);
                        newImageInfo.Height = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height);
                        finalBitmap = original.Resize(newImageInfo, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(finalBitmap);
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
        /// Clears the surface. When a background is waiting, it draws it at the origin, stamps the
        /// time and saves the encoded surface as a photo.
        /// </summary>
        void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                SKCanvas canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    SKPaint textPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };
                    // The stamp is right-aligned, so it ends 50 px from the right edge with its
                    // baseline 20 px above the bottom, in yellow 20-point outline text. The hh in
                    // the format gives a 12-hour hour.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, textPaint);
                    // The paint with a background image encodes the whole surface and saves it as
                    // a new draft photo; the background is then dropped, so a repaint adds nothing.
                    byte[] itemPhoto = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(itemPhoto);
                    imgcanvasBackground = null;
                    // On phones the canvas is wiped again after saving, so the stamped image does
                    // not stay on screen.
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        canvas.Clear();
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
                System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Files one photo's bytes under this page's inventory and draft ids through
        /// IssueDraftService. Errors are logged and shown, not thrown.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                IssueDraftMedia issueDraftMedia = new IssueDraftMedia();
                issueDraftMedia.InventoryId = inventoryId;
                issueDraftMedia.IssueDrafId = IssueDrafId;
                issueDraftMedia.EncodedByte = itemPhoto;
                draftService.InsertIssueDraftMedia(issueDraftMedia);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Clears the camera-page flag and pops the page, then releases the orientation lock on
        /// every platform except Windows.
        /// </summary>
        async void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;
                await Navigation.PopAsync();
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
                System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Main capture path: it shows the flash overlay for at least 300 ms, saves a stamped copy
        /// through ProcessPhoto and updates the thumbnail and count. Null or failed results return
        /// silently, and a missing image shows a message.
        /// </summary>
        async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result == null || !result.Success)
                {
                    return;
                }
                if (result.Image == null)
                {
                    frmFlash.IsVisible = false;
                    Common.DisplayInfoTopMessage("Image could not be taken.");
                    return;
                }
                byte[] result_Image = result.Image;
                frmFlash.IsVisible = true;
                await Task.Delay(300);
                // ProcessPhoto is async void and not awaited, so stamping and saving continue
                // while the thumbnail and counter update below.
                ProcessPhoto(result_Image);
                if (frmImg.IsVisible)
                {
                    totalClick = totalClick + 1;
                }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(result_Image);
                    imgStore.Source = ImageSource.FromStream(() => { return new MemoryStream(imagebyte); });
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => { return new MemoryStream(result_Image); });
                }
                lblImageCount.Text = Convert.ToString(totalClick);
                frmFlash.IsVisible = false;
                // Turns the capture button back on. Camera_OnCaptureProcess turned it off when
                // capture started; the finally block below also covers early returns and errors.
                btnTakePhoto.IsEnabled = true;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                frmFlash.IsVisible = false;
                btnTakePhoto.IsEnabled = true;
            }
        }
        /// <summary>
        /// Shows the flash overlay and asks the camera for a photo. The result arrives later
        /// through the photo-result handlers, which hide the overlay again.
        /// </summary>
        void BtnTakePhoto_Clicked(System.Object sender, System.EventArgs e)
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
        void ChangeViewTap_Tapped(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Toggles between portrait and landscape camera UI based on the switch icon's file name,
        /// rotating the switch, flash icon, back button and thumbnail to 90° or 0° over 250 ms.
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                // The image source's text carries a "File: " prefix before the file name, which is
                // stripped before comparing.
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
        /// Asks the camera for the flash mode that follows the current icon but leaves the icon
        /// alone; Camera_OnFlashResult swaps the icon only after the camera reports success.
        /// Android toggles NoFlash to 1 and Flash to 0. iOS maps NoFlash to 1, Auto to 2 and Flash
        /// to 0.
        /// </summary>
        void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                string currentImage = imgFlash.Source.ToString().Replace("File: ", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    #region Normal On/Off Flash
                    if (currentImage == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (currentImage == "FlashButton.png")
                    {

                        Camera.ChangeFlash(0);
                    }
                    #endregion
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    #region Normal On/Off Flash
                    if (currentImage == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (currentImage == "iconFlashAuto.png")
                    {

                        Camera.ChangeFlash(2);
                    }
                    else if (currentImage == "FlashButton.png")
                    {

                        #region normal on off flash
                        Camera.ChangeFlash(0);
                        #endregion
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Passes the bytes with empty text and the current time to PhotoProcessing.DrawTextOnImage
        /// and saves whatever it returns as a draft photo.
        /// </summary>
        public async void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                var resizedPhoto = await PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);
                SavePhotos(resizedPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Convert.ToInt32 rounds the slider value to the nearest integer, with halves going to the
        /// even number, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        void SldZoom_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            try
            {
                var myZoomValue = sldZoom.Value;
                Camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Disables the capture button as soon as a capture starts, so a second tap cannot begin
        /// another capture before CameraView_OnPhotoResult re-enables it.
        /// </summary>
        void Camera_OnCaptureProcess(PhotoResultEventArgs result)
        {
            try
            {
                btnTakePhoto.IsEnabled = false;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// Advances the flash icon only when the camera confirms the change. Android alternates
        /// between two icons; iOS cycles NoFlash → Auto → Flash → NoFlash, matching the requests
        /// sent by ChangeFlash_Tapped.
        /// </summary>
        void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    string currentImage = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        #region Normal On/Off Flash
                        if (currentImage == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (currentImage == "FlashButton.png")
                        {

                            imgFlash.Source = "NoFlashButton.png";
                        }
                        #endregion
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {

                        #region Normal On/Off Flash
                        if (currentImage == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        else if (currentImage == "iconFlashAuto.png")
                        {

                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (currentImage == "FlashButton.png")
                        {

                            #region normal on off flash
                            imgFlash.Source = "NoFlashButton.png";
                            #endregion
                        }
                        #endregion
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
        /// Forces a full garbage collection. No resources are released here.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Stops any running sensor first, then either restarts it at UI speed and subscribes to
        /// readings, or unsubscribes. Any exception is ignored.
        /// </summary>
        public void OrientationSensing(bool isStartService)
        {
            try
            {
                isServiceInProgress = isStartService;
                if (OrientationSensor.IsMonitoring)
                {
                    OrientationSensor.Stop();
                }
                if (isStartService)
                {
                    OrientationSensor.Start(speed);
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

            // Process Orientation Quaternion
            var quaternion = data.Orientation;
            GetDegreeOfOrientation(quaternion);
        }
        /// <summary>
        /// Turns the quaternion's X and Y parts into a heading from 0 to 359 degrees and checks it
        /// against the iOS bands.
        /// </summary>
        void GetDegreeOfOrientation(System.Numerics.Quaternion quaternion)
        {
            // Example: X=0.5 and Y=−0.5 give atan2 = 135°, and (135+360)%360 = 135. X=−0.5 and
            // Y=0.5 give −45°, which becomes 315.
            var thetaZ = (Math.Atan2(quaternion.X, quaternion.Y) * 180 / Math.PI + 360) % 360;
            CheckRotationValueForiOS(Convert.ToInt32(thetaZ));
        }

        /// <summary>
        /// Unlike the iOS version, every degree outside the two bands counts as "Portrait", so
        /// CheckAndShowUIAlert is always called. Example: 135 gives "Lansacape Left" and 90 gives
        /// "Portrait".
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            string CurrentUI = string.Empty;
            if (Between(degree, 130, 140))
            {
                CurrentUI = "Lansacape Left";
            }
            else if (Between(degree, 40, 50))
            {
                CurrentUI = "Lansacape Right";
            }
            else
            {
                CurrentUI = "Portrait";
            }
            if (!String.IsNullOrEmpty(CurrentUI))
            {
                CheckAndShowUIAlert(CurrentUI);
            }
        }
        /// <summary>
        /// Maps a heading to a band: 66–74 or 241–254 is "Lansacape Left", and 151–164 or 331–349
        /// is "Lansacape Right". Other degrees give an empty band and trigger nothing; for example
        /// 315 matches no band.
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            string CurrentUI = string.Empty;
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                CurrentUI = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                CurrentUI = "Lansacape Right";
            }
            if (!String.IsNullOrEmpty(CurrentUI))
            {
                CheckAndShowUIAlert(CurrentUI);
            }
        }
        /// <summary>
        /// The bounds are excluded by default, so Between(65, 65, 75) is false and Between(66, 65,
        /// 75) is true.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }
        /// <summary>
        /// Acts only when the band differs from PresentView. While the screen is in landscape it
        /// returns without recording the band. A readings gap leaves PresentView unchanged, so
        /// returning to the same band does not alert again.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            bool isChanged = false;
            if (string.IsNullOrEmpty(PresentView))
            {
                isChanged = true;
            }
            else if (!PresentView.Equals(currentUI))
            {
                isChanged = true;
            }
            if (isChanged)
            {
                // Example: CurrentOrientation "Portrait" with band "Lansacape Left": the band is
                // recorded, its first word "Lansacape" differs from "Portrait", and the alert is
                // shown.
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
                        var alertBasedOn = currentUI.Split(new char[] { ' ' }).FirstOrDefault();
                        if (!String.IsNullOrEmpty(alertBasedOn) && !alertBasedOn.Equals(CurrentOrientation))
                        {
                            ShowDisplayAlert();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Waits one second so that a landscape OnSizeAllocated can stop sensing first. If sensing
        /// is still on, it shows the lock-orientation message for three seconds.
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
