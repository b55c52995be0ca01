/*
 * Camera screen that captures photos for one inventory item, stamps each with the current date and
 * time, and stores it against the inventory and item ids passed to the constructor. A shutter tap
 * asks the Camera control to capture, and the result comes back through one of two photo-result
 * handlers. CameraPage_OnPhotoResult resizes the image into imgcanvasBackground, and the canvas
 * paint handler then stamps, snapshots and saves it. CameraView_OnPhotoResult instead stamps
 * through PhotoProcessing and saves directly. OnSizeAllocated records CurrentOrientation and
 * rearranges controls, and on iOS an orientation-sensor chain reads that value to decide whether
 * to show a rotation banner. A one-second timer started in OnAppearing refreshes the camera
 * texture until the page disappears.
 */
using CarouselView.FormsPlugin.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Plugin.Media;
using System.IO;
using TheInventoryManager.Services;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Extention;
using TheInventoryManager.Utility;
using TheInventoryManager.DependencyServices;
using Xamarin.Essentials;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddItemCamera : ContentPage, IDisposable
	{ 
        /// <summary>
        /// Raised from OnDisappearing to notify the subscriber that the camera page is closing.
        /// </summary>
        public event EventHandler isRefresh;

        #region -- Private Variables --       
        /// <summary>
        /// Resized capture waiting to be drawn. DrawOnImage fills it, and
        /// CaptureimageCanvas_PaintSurface draws it once and then clears it, so it is saved only
        /// once.
        /// </summary>
        private SKImage imgcanvasBackground = null;
        private int inventoryId;

        private string RoomName;
        private string RoomLabel;
        private string sectionName;
        private string typeName;
        /// <summary>
        /// Number shown on the thumbnail badge. It starts at 1 because the first capture only
        /// reveals the thumbnail, and each later capture adds one.
        /// </summary>
        public int totalClick = 1;
        private bool isFirstVisit = true;
        SectionItemService sectionItemService = new SectionItemService();
        SettingsService settingsService = new SettingsService();
        private int? itemId = null;
        /// <summary>
        /// Guards the Windows no-camera branch of OnSizeAllocated so UIRecall(true) runs only on
        /// the first portrait allocation.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// Set in OnDisappearing. The texture timer started in OnAppearing returns false once this
        /// is true, which stops it.
        /// </summary>
        public bool isPageDisappeard;
        /// <summary>
        /// X position of btnTakePhoto seen on the previous timer tick. GetControleTransformation
        /// uses it to tell whether the layout is still moving.
        /// </summary>
        public double lastControleTrasnform;
        /// <summary>
        /// Either "Portrait" or "Landscape", written by OnSizeAllocated from the page's width and
        /// height. It stays empty until the first size allocation, and CheckAndShowUIAlert reads
        /// it.
        /// </summary>
        private string CurrentOrientation = string.Empty;
        SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// True while the iOS orientation sensor has been requested. ShowDisplayAlert checks it
        /// after its delay, so stopping sensing suppresses a pending banner.
        /// </summary>
        private bool isServiceInProgress = false;
        /// <summary>
        /// Last orientation advice accepted by CheckAndShowUIAlert, used to skip repeated readings
        /// that give the same advice.
        /// </summary>
        private string PresentView = string.Empty;
        #endregion

        #region -- Public Constructor --
        /// <summary>
        /// Stores the target ids and names, marks the camera page as current and turns off the
        /// flyout swipe gesture. OnDisappearing turns the gesture back on. Badge size and zoom
        /// range are set per platform: the zoom slider goes up to 10 on iOS, up to 100 elsewhere,
        /// and is hidden on Windows.
        /// </summary>
        public AddItemCamera(int inventoryId, string RoomName, string RoomLabel, string sectionName, string typeName, int? itemId)
        {
            InitializeComponent();
            Common.isCurrentCameraPage = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;

            this.inventoryId = inventoryId;
            this.RoomName = RoomName;
            this.RoomLabel = RoomLabel;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.itemId = itemId;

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
        #endregion

        #region -- Overrided Event --
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Asks the platform service to follow the sensor orientation while the camera is open.
            // OnDisappearing and the back handlers reset it with Unspecified.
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

            // iOS also starts raw orientation sensing so the page can advise the user to rotate
            // while the layout itself stays as it is.
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(true);
            }

            // Runs GetControleTransformation each second. Returning false stops the timer once the
            // page has disappeared.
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

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isPageDisappeard = true;            

            var check = ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;

            // Invokes the event directly, so it relies on a subscriber having been attached.
            this.isRefresh(this, EventArgs.Empty);

            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }
            // Forces a full garbage collection, as most handlers here do in their finally blocks
            // after handling large image byte arrays.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion

        #region -- Private Helper --
        /// <summary>
        /// Refreshes the camera texture only once the layout has settled. The first tick records
        /// the shutter button's X. A later tick with a different X just records the new value. Only
        /// a tick where X is unchanged since the previous one calls UpdateCameraTexture. For
        /// example, X reads 300 and then 420 during a rotation: no refresh. If the next tick reads
        /// 420 again, the texture is refreshed.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
                if (lastControleTrasnform == 0)
                {
                    lastControleTrasnform = btnTakePhoto.X;
                }
                else if(lastControleTrasnform != btnTakePhoto.X)
                {
                    lastControleTrasnform = btnTakePhoto.X;
                }
                else if(lastControleTrasnform == btnTakePhoto.X)
                {
                    Camera.UpdateCameraTexture();
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Clears the camera-page flag and pops this page itself, then returns true so the platform
        /// does not run its own back navigation as well.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                Common.isCurrentCameraPage = false;
                Navigation.PopAsync();
                if (Device.OS != TargetPlatform.WinPhone && Device.OS != TargetPlatform.Windows)
                {
                    DependencyService.Get<IOrientationService>().Unspecified();
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Width smaller than height counts as portrait, width larger as landscape, and equal sizes
        /// change nothing. Each branch records CurrentOrientation, tells the Camera control the UI
        /// mode and moves the flash, shutter, back and thumbnail controls to match.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Windows devices without camera hardware get one UIRecall(true) on the first portrait
            // allocation. They skip the orientation layout below unless they run on iOS or
            // Android.
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    if (width < height && isUpdateUI)
                    {
                        Camera.UIRecall(true);
                        isUpdateUI = false;
                    }
                }
            }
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
                    CurrentOrientation = "Landscape";
                    // Entering landscape on iOS stops orientation sensing, which also cancels any
                    // rotation banner that is still waiting.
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
        #endregion

        #region ---------------------ANDROID, IOS CAMERA CODE START HERE--------------
        /// <summary>
        /// Result path that goes through the SkiaSharp canvas. The flash overlay is shown for 300
        /// ms while DrawOnImage prepares imgcanvasBackground. Then the thumbnail and counter are
        /// updated. A null or unsuccessful result leaves the UI untouched, while a successful
        /// result with no image hides the overlay and shows a message.
        /// </summary>
        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result != null && result.Success)
                {
                    if (result.Image != null)
                    {
                        byte[] image = result.Image;
                        frmFlash.IsVisible = true;
                        await Task.Delay(300);
                        await DrawOnImage(image);
                        // The counter only grows once the thumbnail is already visible. The first
                        // capture shows "1", and the second shows "2".
                        if (frmImg.IsVisible)
                        {
                            totalClick = totalClick + 1;
                        }
                        frmImg.IsVisible = true;
                        // On iOS only the thumbnail uses bytes rotated by IRotedImage. The stored
                        // photo is built from the unrotated capture.
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(image);
                            imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                        }
                        else
                        {
                            imgStore.Source = ImageSource.FromStream(() => new MemoryStream(image));
                        }
                        lblImageCount.Text = Convert.ToString(totalClick);
                        frmFlash.IsVisible = false;
                    }
                    else
                    {
                        frmFlash.IsVisible = false;
                        Common.DisplayInfoTopMessage("Image could not be taken.");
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

        /// <summary>
        /// Decodes the captured bytes and resizes them with box filtering to the main display's
        /// pixel width and height, which may change the aspect ratio. The result is kept as
        /// imgcanvasBackground for the paint handler. A decode or resize failure is logged and not
        /// rethrown, so imgcanvasBackground keeps its previous value.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            SKBitmap bitmap = SKBitmap.Decode(imgBytes);

            try
            {
                using (var sKManagedStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (var original = SKBitmap.Decode(sKManagedStream))
                    {
                        var info = original.Info;
                        info.Width = Convert.ToInt32(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width);
                        info.Height = Convert.ToInt32(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height);                        
                        bitmap = original.Resize(info, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var strMsg = ex.Message;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        #endregion ---------------------ANDROID, IOS CAMERA CODE CODE END HERE--------------

        /// <summary>
        /// Runs whenever the canvas repaints, but does work only while imgcanvasBackground is set.
        /// It draws the image at the origin and writes the date and time 50 px in from the right
        /// edge and 20 px up from the bottom. It then encodes a snapshot of the surface as the
        /// stored photo.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {                
                var canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0), null);
                    SKPaint paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,

                    };

                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, paint);

                    byte[] itemPhoto = e.Surface.Snapshot().Encode().ToArray();
                    // Cleared before saving so a later repaint cannot store the same capture a
                    // second time.
                    imgcanvasBackground = null;

                    SavePhotos(itemPhoto);
                    if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                    {
                        canvas.Clear();
                    }
                    // When the StorePhotos setting is "1", a copy also goes to device media under
                    // the "TimPhotos" folder. The file name is a timestamp to the millisecond,
                    // such as 20240105143012345.
                    var settings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    if (settings != null && settings.sValue == "1")
                    {
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", itemPhoto);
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

        /// <summary>
        /// Builds an invphoto record from the page's inventoryId and the optional itemId and
        /// inserts it through SectionItemService. Failures are logged and shown to the user, not
        /// rethrown to the caller.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                invphoto invphoto = new invphoto
                {
                    InventoryID = inventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto,
                };
                sectionItemService.InsertRoomItemPhoto(invphoto);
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

        #region ---------------------EVENTS---------------------
        /// <summary>
        /// Clears the camera-page flag and pops the page. Because of ConfigureAwait(false), the
        /// orientation reset after the await may run off the UI thread.
        /// </summary>
        private async void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;
                await Navigation.PopAsync().ConfigureAwait(false);
                if (Device.OS != TargetPlatform.WinPhone && Device.OS != TargetPlatform.Windows)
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
        /// Result path that stamps the photo through PhotoProcessing. ProcessPhoto is not awaited,
        /// so the thumbnail and counter update while stamping and saving continue. Both the success
        /// and failure branches re-enable the shutter that Camera_OnCaptureProcess disabled.
        /// </summary>
        private async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    byte[] image = result.Image;
                    frmFlash.IsVisible = true;
                    await Task.Delay(300);
                    ProcessPhoto(image);
                    if (frmImg.IsVisible)
                    {
                        totalClick = totalClick + 1;
                    }
                    frmImg.IsVisible = true;
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(image);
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
                else
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Shows the flash overlay and starts a capture. The photo arrives later through an
        /// OnPhotoResult handler, which hides the overlay again.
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
        /// Maps the current flash icon to a flash mode for the Camera control. NoFlash requests 1
        /// and Flash requests 0, and on iOS Auto requests 2. The icon itself only changes in
        /// Camera_OnFlashResult once the control reports success. The source's ToString starts with
        /// "File: ", which is removed to leave the file name.
        /// </summary>
        private void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                string imgName = imgFlash.Source.ToString().Replace("File: ", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    if (imgName == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    else if (imgName == "FlashButton.png")
                    {
                        Camera.ChangeFlash(0);
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (imgName == "NoFlashButton.png")
                    {
                        Camera.ChangeFlash(1);
                    }
                    if (imgName == "iconFlashAuto.png")
                    {
                        Camera.ChangeFlash(2);
                    }
                    else if (imgName == "FlashButton.png")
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
        /// Switches between portrait and landscape capture modes based on the current switch icon.
        /// It tells the Camera control the mode and rotates the switch, flash, back and thumbnail
        /// controls to 90 or 0 degrees over 250 ms.
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                var imgName = imgSwitch.Source.ToString().Replace("File: ", "");
                if (imgName == "iconPotrait.png")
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
        /// Stamps the capture with the current time through PhotoProcessing.DrawTextOnImage and
        /// saves it. As an async void method, its errors are handled here and never reach the
        /// caller.
        /// </summary>
        public async void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                var itemPhoto = await PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);
                SavePhotos(itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds the slider value to the nearest whole zoom step before it is
        /// passed to the Camera control.
        /// </summary>
        private void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                var newValue = sldZoom.Value;
                Camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Disables the shutter while a capture is processing so it cannot be triggered again.
        /// CameraView_OnPhotoResult re-enables it.
        /// </summary>
        private void Camera_OnCaptureProcess(PhotoResultEventArgs result)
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
        /// Advances the flash icon after the control confirms a flash change. Android toggles
        /// between Flash and NoFlash. iOS cycles NoFlash to Auto to Flash and back to NoFlash. Each
        /// test reads the name captured before any change, so only one step applies per result.
        /// </summary>
        private void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    string imgName = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (imgName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgName == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
                        }
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        if (imgName == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        if (imgName == "iconFlashAuto.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgName == "FlashButton.png")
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
        #endregion

        /// <summary>
        /// Only forces a full garbage collection and releases no fields.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #region ---------------------FOCUS CAMERA FLOW ---------------------
        /// <summary>
        /// Moves the focus frame at once to the reported point scaled by 0.25, pulses it to 1.1x
        /// and back, and hides it after one second. It then resets the translation so the next
        /// focus starts from the origin.
        /// </summary>
        private void Camera_OnFocusNewResult(PhotoResultEventArgs result)
        {
            try
            {
                frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 0, Easing.Linear);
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
        #endregion
        #region ---------------------------GIROSCOPE SENSING FOR IOS---------------------------
        /// <summary>
        /// Always stops the sensor first if it is running. With true it restarts at UI speed and
        /// subscribes the reading handler, and with false it only unsubscribes. Errors are
        /// swallowed, but isServiceInProgress is set before anything that could fail.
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
                    // Subscribe to orientation sensor changes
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

        private void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;
            GetDegreeOfOrientation(data.Orientation);
        }

        /// <summary>
        /// Turns the orientation quaternion into a heading from 0 to 359 degrees. Atan2 of X over Y
        /// is converted from radians to degrees, shifted by 360 and wrapped. For example, -0.5 rad
        /// gives -28.6, then 331.4, then 331, which falls in the 330 to 350 "Lansacape Right" band.
        /// </summary>
        private void GetDegreeOfOrientation(System.Numerics.Quaternion quaternion)
        {
            double num = (Math.Atan2(quaternion.X, quaternion.Y) * 57.29577951308232 + 360d) % 360d;
            CheckRotationValueForiOS(Convert.ToInt32(num));
        }

        /// <summary>
        /// Uses exclusive bands: 131 to 139 is left and 41 to 49 is right. Anything else counts as
        /// Portrait, so this method always passes some advice on.
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            string advice = string.Empty;
            if (Between(degree, 130, 140))
            {
                advice = "Lansacape Left";
            }
            else if (Between(degree, 40, 50))
            {
                advice = "Lansacape Right";
            }
            else
            {
                advice = "Portrait";
            }

            if (!string.IsNullOrEmpty(advice))
            {
                CheckAndShowUIAlert(advice);
            }
        }

        /// <summary>
        /// Uses exclusive bands: 66 to 74 or 241 to 254 is left, and 151 to 164 or 331 to 349 is
        /// right. Headings outside these bands give no advice and are ignored.
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            string advice = string.Empty;
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                advice = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                advice = "Lansacape Right";
            }

            if (!string.IsNullOrEmpty(advice))
            {
                CheckAndShowUIAlert(advice);
            }
        }

        /// <summary>
        /// The exclusive default leaves out both bounds: Between(130, 130, 140) is false. With
        /// inclusive set to true, 130 and 140 both count.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            if (inclusive)
            {
                return lower <= num && !(num > upper);
            }
            else
            {
                return lower < num && num < upper;
            }
        }

        /// <summary>
        /// Acts only when the advice differs from PresentView, and never while CurrentOrientation
        /// is "Landscape". Portrait advice is recorded but shows nothing. Other advice shows the
        /// banner if no orientation is known yet, or if its first word differs from
        /// CurrentOrientation. For example, with CurrentOrientation "Portrait", "Lansacape Left"
        /// becomes PresentView and triggers ShowDisplayAlert.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            bool isViewChanged = false;
            if (string.IsNullOrEmpty(PresentView))
            {
                isViewChanged = true;
            }
            else
            {
                if (!PresentView.Equals(currentUI))
                {
                    isViewChanged = true;
                }
            }

            if (isViewChanged)
            {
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
                        var uiArray = currentUI.Split(' ');
                        var firstWordOrientation = uiArray.FirstOrDefault();
                        if (!string.IsNullOrEmpty(firstWordOrientation) && !firstWordOrientation.Equals(CurrentOrientation))
                        {
                            ShowDisplayAlert();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits one second and then shows the rotate message for three seconds, but only if
        /// sensing is still active at that point.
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
        #endregion ---------------------------GIROSCOPE SENSING FOR IOS---------------------------
    }
}
