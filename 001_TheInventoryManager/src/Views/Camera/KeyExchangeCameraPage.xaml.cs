/*
 * Runs a camera page that captures photos for the "Key Exchange" section of an inventory and
 * stores each one as a photo row linked to an item, creating that item on the first save when it
 * does not exist yet. The constructor records the inventory and item context and sizes controls
 * per platform. OnAppearing locks orientation through a platform service, starts iOS orientation
 * sensing and starts a one-second timer that watches the capture button's position. Photo result
 * handlers stamp the time onto the captured bytes, either through a Skia canvas or through
 * PhotoProcessing, pass the result to SavePhotos, and update a thumbnail and a counter. Sensor
 * readings flow through GetDegreeOfOrientation, CheckRotationValueForiOS and CheckAndShowUIAlert,
 * which compare against CurrentOrientation as set by OnSizeAllocated.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyExchangeCameraPage : ContentPage, IDisposable
    {
        private int inventoryId;
        private string sectionName;
        private string typeName;
        private string itemName;
        /// <summary>
        /// Resized capture that DrawOnImage sets and the paint handler consumes; the paint handler
        /// sets it back to null after saving, so a later repaint does not save the same frame
        /// again.
        /// </summary>
        private SKImage imgcanvasBackground;
        /// <summary>
        /// Number shown in lblImageCount. It starts at 1 and grows only when the thumbnail is
        /// already visible, so the first photo shows 1 and the second shows 2.
        /// </summary>
        public int totalClick;
        private bool isFirstVisit;
        private int? itemId;
        public bool isPageDisappeard;
        /// <summary>
        /// Last observed X position of btnTakePhoto; 0 means no sample has been taken yet.
        /// </summary>
        public double lastControleTrasnform = 0;
        public event EventHandler isRefresh;
        public SectionItemService sectionItemService = new SectionItemService();
        public SettingsService settingsService = new SettingsService();
        /// <summary>
        /// One-shot guard so that, on Windows without camera hardware, UIRecall(true) runs only on
        /// the first portrait size allocation.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// Mirrors the last argument given to OrientationSensing; ShowDisplayAlert checks it after
        /// its delay, so the message is skipped once sensing has been turned off.
        /// </summary>
        bool isServiceInProgress;
        /// <summary>
        /// "Portrait" or "Landscape" from the last size allocation, empty before the first one;
        /// CheckAndShowUIAlert reads it to decide whether to warn.
        /// </summary>
        string CurrentOrientation = string.Empty;
        SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// Last orientation label accepted by CheckAndShowUIAlert, kept so that the same label
        /// arriving again does not repeat the alert.
        /// </summary>
        string PresentView = string.Empty;

        public KeyExchangeCameraPage(int inventoryId, string sectionName, string typeName, string itemName, int? itemId)
        {
            // The flag and the flyout gesture lock set below are undone in OnBackButtonPressed,
            // BtnBack_Tapped and OnDisappearing.
            InitializeComponent();

            //Set flag -- For the Android back button
            Common.isCurrentCameraPage = true;

            //Lock menu swipe 
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;//Disable flyout front fropdown of main flyout

            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.itemName = itemName;
            this.itemId = itemId;
            // Starts at 1 rather than 0 because the counter is only incremented for photos after
            // the first.
            totalClick = 1;
            isFirstVisit = true;

            //Zooming bar deal with specific device size.

            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                // Windows gets a larger count badge and no zoom slider. The other platforms differ
                // in their slider maximum, which SldZoom_ValueChanged passes straight to the
                // camera as an integer zoom level.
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
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                // Hands orientation control to the platform sensor; OnDisappearing restores it
                // with Unspecified.
                DependencyService.Get<IOrientationService>().SensorOriented();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                // Only iOS feeds sensor readings into the rotation alert logic.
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
            // StartTimer repeats while the callback returns true. Within this class
            // isPageDisappeard is set to true in OnDisappearing and never back to false, so once
            // the page has disappeared, a timer started by a later OnAppearing ends on its first
            // tick.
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
        /// Called once a second by the timer. The first tick records the button's X position. A
        /// later tick that sees a different X only records it, because the layout is still moving.
        /// A tick that sees the same X as before refreshes the camera texture. For example, X
        /// readings of 0, 300 and 300 record 300 on the second tick and refresh on the third. While
        /// the X reading stays at 0, the code keeps re-recording it and never refreshes.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
                if (lastControleTrasnform == 0)
                {
                    lastControleTrasnform = btnTakePhoto.X;
                }
                else
                {
                    if (lastControleTrasnform != btnTakePhoto.X)
                    {
                        lastControleTrasnform = btnTakePhoto.X;
                    }
                    else if (lastControleTrasnform == btnTakePhoto.X)
                    {
                        // Runs on every tick while the button stays where it is, not just once
                        // after the layout settles.
                        camera.UpdateCameraTexture();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops the polling timer started in OnAppearing.
            isPageDisappeard = true;

            //UIAppearance unlock menu fetures
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;//Enable Again FlyoutFrontDropdown
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }
            // Raised with empty arguments every time the page disappears, including after a back
            // navigation.
            isRefresh(this, EventArgs.Empty);
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The result of the base call is ignored. Returning false lets the platform carry
                // out the back navigation.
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
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // On Windows without camera hardware, only the first portrait allocation switches the
            // camera UI, and only to the landscape mode (true).
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    if (width < height && isUpdateUI)
                    {
                        camera.UIRecall(true);
                        isUpdateUI = false;
                    }
                }
            }
            // For Android, iOS, or any device reported to have camera hardware, the controls are
            // rearranged by aspect. When width equals height, neither branch runs and the previous
            // layout stays.
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS || Common.IsDevicehasCameraHardware)
            {
                if (width < height)
                {
                    // Recorded so that CheckAndShowUIAlert can tell a rotation that matches the
                    // current layout from one that does not.
                    CurrentOrientation = "Portrait";
                    camera.UIRecall(false);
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
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Turns iOS sensing off once the layout is landscape; the portrait branch
                        // does not turn it back on, so rotation alerts stop until OnAppearing runs
                        // again.
                        OrientationSensing(false);
                    }
                    camera.UIRecall(true);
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
        /// A failed or null result returns quietly. A successful result without image bytes hides
        /// the flash overlay and tells the user. Otherwise the bytes are resized into
        /// imgcanvasBackground for the paint handler to stamp and save, and the thumbnail and
        /// counter are updated.
        /// </summary>
        private async void CameraPage_OnPhotoResult(Extention.PhotoResultEventArgs result)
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
                byte[] bArray = result.Image;
                frmFlash.IsVisible = true;
                // Keeps the flash overlay visible for 300 ms as capture feedback before the
                // processing starts.
                await Task.Delay(300);
                await DrawOnImage(bArray);
                // The counter only grows when the thumbnail is already showing, so the first
                // capture leaves it at its initial 1.
                if (frmImg.IsVisible)
                {
                    totalClick += 1;
                }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    // Only the iOS thumbnail uses a rotated copy; the bytes handed to DrawOnImage
                    // are the unrotated originals.
                    byte[] bytes = DependencyService.Get<IRotedImage>().RotedImage(bArray);
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(bArray));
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
        /// Runs synchronously despite its Task signature, so the caller's await finishes once the
        /// resize is done. It decodes the bytes and resizes the bitmap to the main display's width
        /// and height, ignoring the photo's aspect ratio. For example, a 4000×3000 capture on a
        /// 1080×2340 display becomes 1080×2340. A decode or resize failure is only logged, and
        /// imgcanvasBackground keeps its previous value.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            var bitmap = SKBitmap.Decode(imgBytes);
            try
            {

                using (SKManagedStream stream = new SKManagedStream(new MemoryStream(imgBytes)))
                {

                    // image source
                    using (SKBitmap captureBitmap = SKBitmap.Decode(stream))
                    {
                        // Copying Info keeps the capture's color and alpha types; only the
                        // dimensions are replaced.
                        SKImageInfo imageInfoRes = captureBitmap.Info;
                        imageInfoRes.Width = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width);
                        imageInfoRes.Height = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height);
                        bitmap = captureBitmap.Resize(imageInfoRes, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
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
        /// Draws the pending capture at the origin and writes the current time in yellow,
        /// right-aligned 50 px from the right edge and 20 px above the bottom of the image. It
        /// snapshots the whole surface, so the saved size is the canvas size, not the bitmap size.
        /// The snapshot is encoded with Encode's default format and saved through SavePhotos. When
        /// nothing is pending, it only clears the canvas.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface1(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                SKCanvas canvas = e.Surface.Canvas;

                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    SKPaint paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20f,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right
                    };
                    canvas.DrawText(Convert.ToString(DateTime.Now), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, paint);
                    byte[] itemPhoto = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(itemPhoto);
                    // Cleared right after saving so that the next paint pass does not store a
                    // duplicate photo.
                    imgcanvasBackground = null;
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        canvas.Clear();
                    }
                    // A copy also goes to the device gallery folder "TimPhotos", but only when the
                    // StorePhotos setting is exactly "1"; a missing setting or any other value
                    // skips this step.
                    settings settings = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                    if (settings != null)
                    {
                        if (settings.sValue == "1")
                        {
                            // A timestamp down to milliseconds, 17 digits, keeps file names from
                            // two captures a second apart distinct.
                            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            await DependencyService.Get<IMediaService>().SaveImageFile(fileName, "TimPhotos", itemPhoto);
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
        /// <summary>
        /// Links a photo to the current item, first creating a "Key Exchange" item when
        /// IsExistItemId returns null. The new item_id is one more than the value
        /// GetItemIdByInvData returns: a result of 7 gives 8, and a null result stays null after
        /// adding 1, which GetValueOrDefault turns into 0. On failure the error is logged and
        /// shown, and no photo row is written.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                int? newitemId = 0;
                if (sectionItemService.IsExistItemId(inventoryId, itemId) == null)
                {
                    newitemId = sectionItemService.GetItemIdByInvData(inventoryId);
                    invdata idata = new invdata
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Key Exchange",
                        RoomLabel = "Key Exchange",
                        Colour = "",
                        Condition = "",
                        ItemName = itemName,
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = (newitemId + 1).GetValueOrDefault(),
                        Notes = "",
                        SectionName = "Key Exchange",
                        TypeName = typeName
                    };
                    sectionItemService.SaveKeyData(idata);
                    // Keeping the new id means later captures on this page find the item and
                    // attach to it instead of creating another one.
                    itemId = idata.item_id;
                }
                // The photo row uses itemId, which refers to the item created above when one was
                // needed.
                invphoto photoData = new invphoto
                {
                    InventoryID = inventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                sectionItemService.InsertKeyPhoto(photoData);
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
        private async void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                Common.isCurrentCameraPage = false;
                // PopAsync is not awaited, so the orientation release below runs straight away;
                // OnDisappearing also releases it when the page goes.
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
        /// Alternative result path: stamps the time through PhotoProcessing and saves directly,
        /// without the Skia canvas. The finally block always restores the button and hides the
        /// overlay, including after an early return for an unsuccessful result.
        /// </summary>
        private async void CameraView_OnPhotoResult(Extention.PhotoResultEventArgs result)
        {
            try
            {
                if (!result.Success)
                {
                    return;
                }
                byte[] bArray = result.Image;
                frmFlash.IsVisible = true;
                await Task.Delay(300);
                // ProcessPhoto has no awaits inside it, so it runs to completion, including the
                // save, before the thumbnail update below.
                ProcessPhoto(bArray);

                if (frmImg.IsVisible) { totalClick += 1; }
                frmImg.IsVisible = true;
                if (Device.OS == TargetPlatform.iOS)
                {
                    byte[] bytes = DependencyService.Get<IRotedImage>().RotedImage(bArray);
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
                else
                {
                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(bArray));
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
                // Hides the flash overlay and re-enables the capture button that
                // Camera_OnCaptureProcess disabled, so only one capture runs at a time.
                frmFlash.IsVisible = false;
                btnTakePhoto.IsEnabled = true;
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        private void BtnTakePhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The overlay shown here is hidden by the photo result handlers once the camera
                // reports back through its events.
                frmFlash.IsVisible = true;
                //Gets raw image
                camera.TakePhoto();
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
        private void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                // ToString on a file image source gives "File: name", so removing the prefix
                // leaves the icon name, which serves as the current flash state.
                var value = imgFlash.Source.ToString().Replace("File: ", "");
                // Android toggles between two modes and iOS cycles through three. This handler
                // only requests the mode; Camera_OnFlashResult changes the icon when the camera
                // confirms, which keeps the icon and the mode in step. Other platforms do nothing.
                if (Device.OS == TargetPlatform.Android)
                {
                    if (value == "NoFlashButton.png")
                    {
                        camera.ChangeFlash(1);
                    }
                    else if (value == "FlashButton.png")
                    {
                        camera.ChangeFlash(0);
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (value == "NoFlashButton.png")
                    {
                        camera.ChangeFlash(1);
                    }
                    else if (value == "iconFlashAuto.png")
                    {
                        camera.ChangeFlash(2);
                    }
                    else if (value == "FlashButton.png")
                    {
                        camera.ChangeFlash(0);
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
        /// The switch icon holds the state. Portrait moves to landscape by calling UIRecall(true)
        /// and turning the overlay controls 90° over 250 ms; landscape turns them back to 0° and
        /// calls UIRecall(false).
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                var value = imgSwitch.Source.ToString().Replace("File: ", "");
                if (value == "iconPotrait.png")
                {
                    imgSwitch.Source = "iconLandscape.png";
                    camera.UIRecall(true);
                    grdSwitch.RotateTo(90, 250, Easing.Linear);
                    imgFlash.RotateTo(90, 250, Easing.Linear);
                    btnBack.RotateTo(90, 250, Easing.Linear);
                    frmImg.RotateTo(90, 250, Easing.Linear);
                }
                else
                {
                    imgSwitch.Source = "iconPotrait.png";
                    camera.UIRecall(false);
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
        public async void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                // Result blocks the calling thread until the stamped bytes are ready. An exception
                // from the stamping step reaches the catch below, and nothing is saved.
                Task<byte[]> task = PhotoProcessing.DrawTextOnImage(imageBytes, "", DateTime.Now);
                SavePhotos(task.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        private void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // value, so 4.5 becomes 4 and 5.5 becomes 6; the range runs from 0 up to the
                // per-platform Maximum.
                camera.ZoomTextureUI(Convert.ToInt32(sldZoom.Value));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void Camera_OnCaptureProcess(Extention.PhotoResultEventArgs result)
        {
            try
            {
                // Prevents a second capture while one is in progress; CameraView_OnPhotoResult
                // turns the button back on in its finally block.
                btnTakePhoto.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void Camera_OnFlashResult(Extention.PhotoResultEventArgs result)
        {
            try
            {
                // An unsuccessful result leaves the icon unchanged, so the next tap asks for the
                // same mode again.
                if (result.Success)
                {
                    var value = imgFlash.Source.ToString().Replace("File: ", "");
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (value == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (value == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
                        }
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        // The iOS icon cycles NoFlash, then Auto, then Flash, then back to
                        // NoFlash, matching the order of modes requested in ChangeFlash_Tapped.
                        if (value == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        else if (value == "iconFlashAuto.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (value == "FlashButton.png")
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
        public void Dispose()
        {
            // Only forces a collection; it releases no resource of its own.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        private void Camera_OnFocusNewResult(Extention.PhotoResultEventArgs result)
        {
            try
            {
                // Jumps instantly (0 ms) to a quarter of the reported point; for example, X 800
                // and Y 1200 give a translation of 200, 300.
                frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 0, Easing.Linear);//Show UI on Selected focusing point

                // Pulses the marker to 1.1 and back over 200 ms, shows it for one more second,
                // then hides it and moves it back to the origin so the next focus starts from
                // zero.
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
        /// <summary>
        /// we have used Essential plugin, but you can use other one also
        /// </summary>
        public void OrientationSensing(bool isStartService)
        {

            // Any failure, such as a sensor the device lacks, is swallowed, so sensing just stays
            // off.
            try
            {
                isServiceInProgress = isStartService;
                // Stopping first allows Start to be called again on a running sensor. The handler
                // is still added on every start, though, so two starts without a stop in between
                // subscribe it twice.
                if (OrientationSensor.IsMonitoring)
                    OrientationSensor.Stop();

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
        private void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;
            GetDegreeOfOrientation(data.Orientation);
        }
        /// <summary>
        /// get the rotation of the device from the value of quaternion
        /// we'll get value between 0 to 360
        /// </summary>
        /// <param name="quaternion">quaternion</param>
        private void GetDegreeOfOrientation(System.Numerics.Quaternion quaternion)
        {
            // Only the X and Y parts of the quaternion are used. Atan2 gives degrees from -180 to
            // 180, and adding 360 then taking the remainder moves this into 0 to 360. For example,
            // x 0.5 and y 0.5 give 45, x 0.5 and y -0.5 give 135, and x -0.5 and y 0.5 give 315.
            var xx = quaternion.X;
            var yy = quaternion.Y;
            double angle = (Math.Atan2(xx, yy) * 180 / Math.PI + 360) % 360;
            CheckRotationValueForiOS(Convert.ToInt32(angle));
        }
        /// <summary>
        /// Uses open bounds, so 130 &lt; degree &lt; 140 is left and 40 &lt; degree &lt; 50 is
        /// right. Every other value, including 40, 50, 130 and 140, counts as Portrait, so a label
        /// is always passed on.
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            string value = string.Empty;
            if (Between(degree, 130, 140))
            {
                value = "Lansacape Left";
            }
            else if (Between(degree, 40, 50))
            {
                value = "Lansacape Right";
            }
            else
            {
                value = "Portrait";
            }
            if (!string.IsNullOrEmpty(value))
            {
                CheckAndShowUIAlert(value);
            }
        }
        public async void CheckRotationValueForiOS(int degree)
        {
            string value = string.Empty;
            // Open windows: 70 gives left and 160 gives right. Degrees outside every window, such
            // as 100, produce no call, so PresentView keeps its previous label. This method never
            // produces "Portrait".
            if (Between(degree, 65, 75) || Between(degree, 240, 255))
            {
                value = "Lansacape Left";
            }
            else if (Between(degree, 150, 165) || Between(degree, 330, 350))
            {
                value = "Lansacape Right";
            }
            if (!string.IsNullOrEmpty(value))
            {
                CheckAndShowUIAlert(value);
            }

        }
        /// <summary>
        /// Exclusive by default, so Between(65, 65, 75) is false; pass inclusive to accept the
        /// bounds.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }
        /// <summary>
        /// Repeats of the last accepted label are ignored. While the layout is landscape, the
        /// method returns without recording the label. A portrait label is recorded but shows
        /// nothing. Any other label warns the user. With the layout in portrait, readings of 70, 72
        /// and 160 give an alert for "Lansacape Left", nothing for the repeat, and a second alert
        /// for "Lansacape Right".
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            bool allowShow = false;
            if (string.IsNullOrEmpty(PresentView))
            {
                allowShow = true;
            }
            else if (!PresentView.Equals(currentUI))
            {

                allowShow = true;
            }
            if (allowShow)
            {
                if (!string.IsNullOrEmpty(CurrentOrientation))
                {
                    if (CurrentOrientation.Equals("Landscape"))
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
                        // The first word of the label ("Lansacape") is compared with the layout
                        // name; it never equals "Portrait", so in a portrait layout every new
                        // landscape label shows the alert.
                        var firstPart = currentUI.Split(' ').FirstOrDefault();
                        if (!string.IsNullOrEmpty(firstPart) && !firstPart.Equals(CurrentOrientation))
                        {
                            ShowDisplayAlert();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Waits one second so that an alert does not follow a brief tilt after sensing has been
        /// stopped, then shows the lock message for three seconds. Overlapping calls each hide the
        /// message after their own delay.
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
