/*
 * Runs a camera capture page that saves each photo as an inventory record and warns the user when
 * the device is tilted while the layout stays portrait. The constructor sizes controls per
 * platform. OnAppearing locks orientation, starts the iOS orientation sensor and a one-second
 * timer that refreshes the camera texture once the layout has settled; OnDisappearing undoes
 * these. OnSizeAllocated rearranges controls for portrait or landscape, tells Camera through
 * UIRecall and records CurrentOrientation, which the sensor path reads to decide whether to show
 * the lock-orientation message. Photo results go through ProcessPhoto, which stamps the image and
 * passes it to SavePhotos to write an invdata row and then an invphoto row, and then the thumbnail
 * and counter are updated. Flash changes are two-step: a tap asks Camera for a mode based on the
 * current icon, and the icon only advances when Camera_OnFlashResult reports success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Domain.Local;
using System.Threading.Tasks;
using TheInventoryManager.Utility;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Services;
using TheInventoryManager.Extention;
using System.Numerics;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : ContentPage, IDisposable
    {
        /// <summary>
        /// SavePhotos uses alarmsService to get the next item id and insert both rows;
        /// CaptureimageCanvas_PaintSurface1 reads the StorePhotos setting through settingsService.
        /// </summary>
        public AlarmsService alarmsService = new AlarmsService();
        public SettingsService settingsService = new SettingsService();

        /// <summary>
        /// inventoryId and sectionName come from the constructor and are stamped onto every record
        /// SavePhotos writes.
        /// </summary>
        int inventoryId;
        string sectionName;
        /// <summary>
        /// DrawOnImage sets this and the paint handler clears it after one save; while it is null
        /// the paint handler only clears the canvas, so each prepared image is saved once.
        /// </summary>
        SkiaSharp.SKImage imgcanvasBackground = null;
        /// <summary>
        /// Starts at 1 and only increments when the thumbnail frame is already visible: the first
        /// photo shows 1, the second shows 2.
        /// </summary>
        public int totalClick;
        bool isFirstVisit;
        /// <summary>
        /// The refresh timer stops at the first tick after this becomes true; nothing in this class
        /// sets it back to false, so a timer started on a later OnAppearing also stops on its first
        /// tick.
        /// </summary>
        public bool isPageDisappeard;
        /// <summary>
        /// Last X of the shutter button seen by the timer; 0 means no position has been recorded
        /// yet.
        /// </summary>
        public double lastControleTrasnform;
        /// <summary>
        /// Limits the Windows no-camera UIRecall(true) call in OnSizeAllocated to the first
        /// portrait allocation.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// Mirrors the last argument to OrientationSensing; ShowDisplayAlert checks it after its
        /// delay so no message appears once sensing has stopped.
        /// </summary>
        bool isServiceInProgress;
        /// <summary>
        /// Holds "Portrait" or "Landscape" from OnSizeAllocated; it stays empty until a size is
        /// allocated on a branch that sets it.
        /// </summary>
        private string CurrentOrientation = string.Empty;
        SensorSpeed speed = Xamarin.Essentials.SensorSpeed.UI;
        /// <summary>
        /// Last orientation label accepted by CheckAndShowUIAlert, so the alert logic only reacts
        /// when the label changes.
        /// </summary>
        string PresentView = string.Empty;
        public CameraPage(int inventoryId, string sectionName)
        {
            InitializeComponent();
            // Marks the camera page as current and disables the master page gesture;
            // OnDisappearing re-enables the gesture, and the back button and back tap clear the
            // flag.
            Common.isCurrentCameraPage = true;
            Common.MasterPage.IsGestureEnabled = false;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            totalClick = 1;
            isFirstVisit = true;
            // Per-platform sizes for the photo counter badge. Windows hides the zoom slider. iOS
            // caps zoom at 10 and other platforms at 100; SldZoom_ValueChanged passes these values
            // on to Camera.ZoomTextureUI.
            if(Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                frameCount.HeightRequest = 30;
                frameCount.WidthRequest = 30;
                frameCount.CornerRadius = 20;
                stkZoomSlider.IsVisible = false;
            }
            else if(Device.OS == TargetPlatform.iOS)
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
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                // Locks orientation to the sensor on mobile; OnDisappearing and BtnBack_Tapped
                // release it with Unspecified.
                DependencyService.Get<IOrientationService>().SensorOriented();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                // Only iOS feeds quaternion readings into CheckRotationValueForiOS.
                OrientationSensing(true);
            }
            if(Device.OS == TargetPlatform.Windows)
            {
                // On Windows without camera hardware the portrait message is hidden; the landscape
                // message and the orientation switch are hidden on every Windows device.
                if(!Common.IsDevicehasCameraHardware)
                {
                    lblDisplayMessage.IsVisible = false;
                }
                lblDisplayLandscapeMessgae.IsVisible = false;
                grdSwitch.IsVisible = false;
            }
            // Each tick returns true to keep the timer running and false to end it once the page
            // has disappeared.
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
            });
        }

        /// <summary>
        /// Calls UpdateCameraTexture only when the shutter button's X has not changed since the
        /// previous tick, meaning layout has settled. Example: ticks see X 300 then 300, so the
        /// texture updates on the second tick; after a rotation moves it to 500, one tick stores
        /// 500 and the next updates. While X stays 0 the first branch keeps storing 0 and no update
        /// happens.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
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
                // This runs every second, so an exception that keeps happening is logged and shown
                // on each tick.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Setting this stops the refresh timer at its next tick.
            isPageDisappeard = true;
            Common.MasterPage.IsGestureEnabled = true;
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                // Stops the sensor and detaches the reading handler so no alerts fire after the
                // page is gone.
                OrientationSensing(false);
            }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Returning false leaves back navigation to the platform default; the page flag is
                // cleared first.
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
        /// Width less than height counts as portrait and width greater than height as landscape;
        /// equal sizes match neither branch, so CurrentOrientation and the layout stay as they
        /// were.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!Common.IsDevicehasCameraHardware)
            {
                // Windows without camera hardware sends UIRecall(true) once, on the first portrait
                // allocation, guarded by isUpdateUI.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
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
            // Portrait places the flash control top-left and the shutter bottom-centre; landscape
            // moves the shutter to the right edge and the thumbnail to the top-right, each with
            // UIRecall(false) or UIRecall(true).
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS || Common.IsDevicehasCameraHardware)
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
                    // The slider's vertical alignment changes only on phones.
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        stkZoomSlider.VerticalOptions = LayoutOptions.Center;
                    }
                }
                else if (width > height)
                {
                    CurrentOrientation = "Landscape";
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Stopping the iOS sensor in landscape also sets isServiceInProgress
                        // false, which cancels any pending lock-orientation message.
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
        /// Shows the flash overlay for 300 ms, then ProcessPhoto stamps and saves the original
        /// bytes before the thumbnail is set. Unlike CameraView_OnPhotoResult, this handler does
        /// not change btnTakePhoto.IsEnabled.
        /// </summary>
        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result == null || !result.Success)
                    return;

                if (result.Image != null)
                {
                    byte[] photo = result.Image;
                    frmFlash.IsVisible = true;
                    await Task.Delay(300);
                    ProcessPhoto(photo);
                    if (frmImg.IsVisible)
                    {
                        totalClick++;
                    }
                    frmImg.IsVisible = true;
                    if(Device.OS == TargetPlatform.iOS)
                    {
                            // On iOS only the thumbnail is rotated through IRotedImage; the bytes
                            // already saved by ProcessPhoto are the unrotated ones.
                            var imagebyte = DependencyService.Get<IRotedImage>().RotedImage(photo);
                            // The lambda builds a new MemoryStream over the captured array each
                            // time the image source is loaded.
                            imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    }
                    else
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(photo));
                }
                else
                {
                    // With no image bytes, the overlay is hidden and the counter label is left
                    // unchanged.
                    frmFlash.IsVisible = false;
                    Common.DisplayInfoTopMessage("Image could not be taken.");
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
        /// Decodes the photo again from a stream and resizes it with Box filtering to the main
        /// display's pixel width and height, so aspect ratio is not kept: a 4000x3000 photo on a
        /// 1080x2340 display becomes 1080x2340. If this fails, the error is only logged and
        /// imgcanvasBackground keeps its previous value.
        /// </summary>
        public void DrawOnImage(byte[] imgBytes)
        {
            var bitmap = SKBitmap.Decode(imgBytes);
            try
            {
                using (SKManagedStream skManagedStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (var forResizing = SKBitmap.Decode(skManagedStream))
                    {
                        SKImageInfo skImageInfo = forResizing.Info;
                        DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                        skImageInfo.Width = Convert.ToInt32(mainDisplayInfo.Width);
                        skImageInfo.Height = Convert.ToInt32(mainDisplayInfo.Height);
                        bitmap = forResizing.Resize(skImageInfo, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string Message = ex.Message;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// Draws the prepared image at the origin and stamps the time in yellow, right-aligned 50
        /// px from the right edge and 20 px above the bottom. It then snapshots the whole surface,
        /// encodes it with SkiaSharp's default encoding and saves it through SavePhotos. The saved
        /// size is therefore the canvas size, not the image size.
        /// </summary>
        async void CaptureimageCanvas_PaintSurface1(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0), null);
                    SKPaint paintDate = new SKPaint()
                    {
                        Style = SKPaintStyle.StrokeAndFill,
                        Color = new SKColor(255, 255, 0),
                        StrokeWidth = 0.6f,
                        TextSize = 15,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right
                    };
                    // hh is a 12-hour clock with no AM/PM marker, so a 14:05 capture prints 02:05.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, paintDate);
                    byte[] itemByte = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(itemByte);
                    // Clearing this ensures a later repaint does not save the same image again.
                    imgcanvasBackground = null;
                    if(Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                        canvas.Clear();
                    var settings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    // A copy goes to device media only when the StorePhotos setting exists and its
                    // sValue is exactly "1"; the file name is the current time down to
                    // milliseconds.
                    if(settings != null && settings.sValue == "1")
                    {
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", itemByte);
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
        /// Next item id is the service's value plus one: 7 gives 8 on both rows. If the service
        /// returns null, null + 1 stays null, so invdata gets item_id 0 through GetValueOrDefault
        /// while invphoto keeps null. The invdata row is written before the photo row.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                int? item_id = 0;
                item_id = alarmsService.GetItemIdByInvData(inventoryId);
                item_id = item_id + 1;
                Domain.Local.invdata jack = new Domain.Local.invdata()
                {
                    AdditionalComments = "",
                    Brand = "",
                    Qty = 0,
                    InventoryID = inventoryId,
                    RoomName = "Alarms",
                    Colour = "",
                    Condition = "",
                    DateTimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    item_id = item_id.GetValueOrDefault(),
                    Notes = "",
                    SectionName = sectionName,
                    TypeName = "Photo"
                };
                alarmsService.SaveInvDataPhoto(jack);
                TheInventoryManager.Domain.Local.invphoto jill = new Domain.Local.invphoto()
                {
                    InventoryID = inventoryId,
                    item_id = item_id,
                    itemPhoto = itemPhoto
                };
                alarmsService.InsertAlarmPhoto(jill);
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
        void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;
                // PopAsync is not awaited, so the orientation lock is released while navigation is
                // still in progress; OnDisappearing releases it again.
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
        /// Wired as OnPhotoResult in the XAML. Re-enabling the shutter here pairs with
        /// Camera_OnCaptureProcess disabling it, and an unsuccessful result also hides the flash
        /// overlay and re-enables it before returning.
        /// </summary>
        async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (!result.Success)
                {
                    frmFlash.IsVisible = false;
                    btnTakePhoto.IsEnabled = true;
                    return;
                }
                byte[] photo = result.Image;
                frmFlash.IsVisible = true;
                await Task.Delay(300);
                ProcessPhoto(photo);
                if (frmImg.IsVisible)
                {
                    totalClick++;
                }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    var imagebyte = DependencyService.Get<IRotedImage>().RotedImage(photo);
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                }
                else
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(photo));
                lblImageCount.Text = Convert.ToString(totalClick);
                frmFlash.IsVisible = false;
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
        void BtnTakePhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The overlay stays up until a photo result handler hides it; if TakePhoto throws,
                // the catch does not hide it.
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
        /// Infers the current flash mode from the icon file name. Android toggles between two modes
        /// and iOS cycles through three, sending 1 for NoFlashButton, 2 for iconFlashAuto and 0 for
        /// FlashButton. Other platforms do nothing. The icon itself changes only in
        /// Camera_OnFlashResult.
        /// </summary>
        void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Strips the "File: " prefix from the source's string form so the bare file name
                // can be compared.
                var selectedimg = imgFlash.Source.ToString().Replace("File: ", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    if (selectedimg == "NoFlashButton.png")
                        Camera.ChangeFlash(1);
                    else if (selectedimg == "FlashButton.png")
                        Camera.ChangeFlash(0);
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (selectedimg == "NoFlashButton.png")
                        Camera.ChangeFlash(1);
                    else if (selectedimg == "iconFlashAuto.png")
                        Camera.ChangeFlash(2);
                    else if (selectedimg == "FlashButton.png")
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
        /// Any icon other than iconPotrait.png is treated as landscape and switches back to
        /// portrait. Each switch calls UIRecall and rotates the switch, flash icon, back button and
        /// thumbnail to 90 or 0 degrees over 250 ms.
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                var selectedimg = imgSwitch.Source.ToString().Replace("File: ", "");
                if (selectedimg == "iconPotrait.png")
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
        public void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                // Stamps the photo with an empty label and the current time. Reading Result blocks
                // the caller until stamping finishes, so the record is saved before the caller
                // updates the thumbnail; a failure in the task is caught here as an
                // AggregateException.
                var task = PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);
                SavePhotos(task.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                var num = sldZoom.Value;
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // number: 2.5 becomes 2 and 3.5 becomes 4.
                Camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void Camera_OnCaptureProcess(PhotoResultEventArgs result)
        {
            try
            {
                // The shutter stays disabled while a capture is in progress;
                // CameraView_OnPhotoResult re-enables it.
                btnTakePhoto.IsEnabled = false;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Advances the icon only when the flash change succeeds. Android alternates NoFlashButton
        /// and FlashButton; iOS cycles NoFlashButton, iconFlashAuto, FlashButton and back. A failed
        /// change leaves the icon as it was.
        /// </summary>
        private void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    var selectedimg = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (selectedimg == "NoFlashButton.png")
                            imgFlash.Source = "FlashButton.png";
                        else if (selectedimg == "FlashButton.png")
                            imgFlash.Source = "NoFlashButton.png";
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        if (selectedimg == "NoFlashButton.png")
                            imgFlash.Source = "iconFlashAuto.png";
                        else if (selectedimg == "iconFlashAuto.png")
                            imgFlash.Source = "FlashButton.png";
                        else if (selectedimg == "FlashButton.png")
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
        public void Dispose()
        {
            // Dispose only forces a full garbage collection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }


        /// <summary>
        /// Stops monitoring if it is already running, then either restarts at UI speed and attaches
        /// the reading handler, or detaches the handler. Any exception, such as the sensor being
        /// unsupported, is ignored.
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
            GetDegreeOfOrientation(data.Orientation);
        }
        void GetDegreeOfOrientation(Quaternion quaternion)
        {
            // Heading is atan2(X, Y) in degrees, shifted into 0 to 360: X = Y = 0.5 gives 45, and
            // X = -0.5, Y = 0.5 gives -45 + 360 = 315. Convert.ToInt32 rounds the result before
            // the iOS range checks.
            var heading = (Math.Atan2((double)quaternion.X, (double)quaternion.Y) * (180 / Math.PI) + 360) % 360;
            CheckRotationValueForiOS(Convert.ToInt32(heading));
        }

        /// <summary>
        /// Uses exclusive ranges: 135 gives "Lansacape Left", 45 gives "Lansacape Right" and
        /// anything else gives "Portrait". The label is never empty here, so CheckAndShowUIAlert is
        /// always called.
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            string currentUI = string.Empty;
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
                CheckAndShowUIAlert(currentUI);
        }
        /// <summary>
        /// Uses exclusive ranges: 70 or 250 give "Lansacape Left", and 160 or 340 give "Lansacape
        /// Right". Any other heading, including the 65 and 75 boundaries, leaves the label empty,
        /// so CheckAndShowUIAlert is not called.
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            string currentUI = string.Empty;
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                currentUI = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                currentUI = "Lansacape Right";
            }
            if (!string.IsNullOrEmpty(currentUI))
                CheckAndShowUIAlert(currentUI);
        }
        /// <summary>
        /// Exclusive by default: Between(65, 65, 75) is false and becomes true only with inclusive
        /// set.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }

        /// <summary>
        /// Acts only when the label differs from PresentView or no label has been recorded yet. If
        /// the layout is Landscape, it returns without recording the label. Otherwise it records
        /// the label and alerts for non-"Portrait" labels when no layout orientation is known yet,
        /// or when the label's first word differs from CurrentOrientation. Example:
        /// CurrentOrientation "Portrait" and label "Lansacape Right" give "Lansacape", which does
        /// not match, so the alert is shown.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            var isEventOccur = false;

            if (string.IsNullOrEmpty(PresentView))
            {
                isEventOccur = true;
            }
            else
            {
                if (!PresentView.Equals(currentUI))
                {
                    isEventOccur = true;
                }
            }
            if (isEventOccur)
            {
                if (!string.IsNullOrEmpty(CurrentOrientation) && CurrentOrientation.Equals("Landscape"))
                {
                    return;
                }
                else
                {
                    PresentView = currentUI;
                    if (!PresentView.Equals("Portrait"))
                    {
                        if (string.IsNullOrEmpty(CurrentOrientation))
                        {
                            ShowDisplayAlert();
                        }
                        else
                        {
                            var withoutBlank = currentUI.Split(' ').FirstOrDefault();
                            if (!string.IsNullOrEmpty(withoutBlank) && !withoutBlank.Equals(CurrentOrientation))
                            {
                                ShowDisplayAlert();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// After one second the lock message appears for three seconds, but only if orientation
        /// sensing is still on.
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
