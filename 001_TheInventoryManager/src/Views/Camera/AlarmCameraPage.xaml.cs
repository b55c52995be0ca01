/*
 * Runs a camera screen that captures photos for one inventory's alarm section and stores each one
 * as a photo attached to that section's single "Photos" item. On each capture result, the page
 * stamps the image with the current time through PhotoProcessing and saves it with SavePhotos,
 * which finds or creates the item row before inserting the photo. It then updates a thumbnail and
 * a running count. While the page is shown, a one-second timer asks the camera to refresh its
 * texture once the capture button's position stops changing. On iOS, orientation-sensor readings
 * show a brief message when the device is turned sideways while the layout is still portrait.
 * OnSizeAllocated rearranges the controls whenever the page's width and height swap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Utility;
using TheInventoryManager.DependencyServices;
using SkiaSharp.Views.Forms;
using SkiaSharp;

namespace TheInventoryManager.Views.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlarmCameraPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Alarm data access used by SavePhotos to look up, create and attach photo rows.
        /// </summary>
        public AlarmsService alarmsService = new AlarmsService();
        public MeterService meterService = new MeterService();
        /// <summary>
        /// Display-sized frame handed from DrawOnImage to the canvas paint handler; the handler
        /// sets it back to null after one save, so later repaints draw nothing.
        /// </summary>
        private SKImage imgcanvasBackground;
        /// <summary>
        /// Together with sectionName, this is the key under which every photo from this page is
        /// filed.
        /// </summary>
        private int inventoryId;
        private string sectionName;
        private SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Number shown on the thumbnail badge. It starts at 1 and only grows once the thumbnail is
        /// already visible, so the first capture shows 1 and the second shows 2.
        /// </summary>
        public int totalClick;
        private bool isFirstVisit;
        public bool isPageDisappeard;
        /// <summary>
        /// Capture button X seen on the previous timer tick; 0 means nothing has been recorded yet.
        /// </summary>
        public double lastControleTrasnform;
        /// <summary>
        /// Lets OnSizeAllocated make the Windows no-camera portrait UIRecall(true) call only once.
        /// </summary>
        public bool isUpdateUI = true;
        /// <summary>
        /// True between OrientationSensing(true) and OrientationSensing(false); ShowDisplayAlert
        /// checks it so that a delayed message is dropped once sensing has stopped.
        /// </summary>
        private bool isServiceInProgress = false;
        /// <summary>
        /// "Portrait" or "Landscape" as last laid out by OnSizeAllocated; it stays empty until a
        /// size with width different from height is allocated.
        /// </summary>
        private string CurrentOrientation = string.Empty;
        private SensorSpeed speed = SensorSpeed.UI;
        /// <summary>
        /// Last orientation label accepted by CheckAndShowUIAlert, so repeated identical readings
        /// raise no new message.
        /// </summary>
        private string PresentView = string.Empty;
        public AlarmCameraPage(int inventoryId,string sectionName)
        {
            InitializeComponent();
            // Marks the camera page as current in shared state; the back handlers clear it again.
            Common.isCurrentCameraPage = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            // The counter starts at 1 because the first capture only makes the thumbnail visible
            // and does not increment it.
            this.totalClick = 1;
            this.isFirstVisit = true;

            // Badge size and zoom range differ by platform. Windows hides the zoom slider, iOS
            // allows zoom values up to 10, and other platforms allow up to 100.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                this.frameCount.HeightRequest = 30;
                this.frameCount.WidthRequest = 30;
                this.frameCount.CornerRadius = 20;
                this.stkZoomSlider.IsVisible = false;
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                this.frameCount.HeightRequest = 20;
                this.frameCount.WidthRequest = 20;
                this.frameCount.CornerRadius = 10;
                this.stkZoomSlider.Spacing = 20;
                this.sldZoom.Maximum = 10;
            }else
            {
                this.frameCount.HeightRequest = 23;
                this.frameCount.WidthRequest = 23;
                this.frameCount.CornerRadius = 17;
                this.stkZoomSlider.Spacing = 12;
                this.sldZoom.Maximum = 100;

            }
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The orientation service is only used on Android and iOS; OnDisappearing calls
            // Unspecified on the same platforms to release it.
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                DependencyService.Get<IOrientationService>().SensorOriented();
            }
            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(true);
            }
            // Windows hides the orientation-switch control and the landscape hint. Without camera
            // hardware, it also hides the "Taking photo in ..." label.
            if (Device.OS == TargetPlatform.Windows)
            {
                if (!Common.IsDevicehasCameraHardware)
                    this.lblDisplayMessage.IsVisible = false;

                this.lblDisplayLandscapeMessgae.IsVisible = false;
                this.grdSwitch.IsVisible = false;
            }
            // Polls once a second until OnDisappearing sets isPageDisappeard; returning false from
            // the callback ends the timer.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (this.isPageDisappeard)
                {
                    return false;
                }
                GetControleTransformation();
                return true;
            });
        }
        /// <summary>
        /// Treats a capture button X that is unchanged between two timer ticks as a settled layout,
        /// and from then on refreshes the camera texture on every tick. For example, X 0 → 320 →
        /// 320 records 320, then calls UpdateCameraTexture on the third tick. While X stays 0, the
        /// first branch runs every time and no refresh happens.
        /// </summary>
        public void GetControleTransformation()
        {
            try
            {
                if (this.lastControleTrasnform == 0)
                {
                    this.lastControleTrasnform = this.btnTakePhoto.X;
                }
                else if (this.lastControleTrasnform != this.btnTakePhoto.X)
                {
                    this.lastControleTrasnform = this.btnTakePhoto.X;
                }
                else
                {
                    // This test repeats the else condition and is always true when reached.
                    if (this.lastControleTrasnform == this.btnTakePhoto.X)
                    {
                        this.Camera.UpdateCameraTexture();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops the one-second timer started in OnAppearing at its next tick.
            this.isPageDisappeard = true;
            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                DependencyService.Get<IOrientationService>().Unspecified();
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                OrientationSensing(false);
            }

            // Forces a full collection; the same call follows most captures and drawing paths on
            // this page.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Returning false lets the platform carry out the default back navigation. The
                // only added work is clearing the camera-page flag.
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
            // On Windows without camera hardware, the first portrait size asks the camera for its
            // landscape UI, and isUpdateUI stops further calls.
            if (!Common.IsDevicehasCameraHardware)
            {
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    if (width < height)
                    {
                        if (this.isUpdateUI)
                        {
                            this.Camera.UIRecall(true);
                            this.isUpdateUI = false;
                        }
                    }

                }
            }
            // Each orientation sets CurrentOrientation, switches the camera UI, and moves the
            // label, flash, capture button, back button and thumbnail. When width equals height,
            // neither branch runs and the previous layout remains.
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS || Common.IsDevicehasCameraHardware)
            {
                if (width < height)
                {
                    this.CurrentOrientation = "Portrait";
                    this.Camera.UIRecall(false);
                    this.lblDisplayMessage.Text = "Taking photo in Portrait";
                    this.lblDisplayMessage.Margin = new Thickness(0, 0, 0, 100);

                    this.grdFlash.Margin = new Thickness(15, 35, 0, 0);
                    this.grdFlash.VerticalOptions = LayoutOptions.StartAndExpand;

                    this.btnTakePhoto.Margin = new Thickness(0, 0, 0, 25);
                    this.btnTakePhoto.VerticalOptions = LayoutOptions.EndAndExpand;
                    this.btnTakePhoto.HorizontalOptions = LayoutOptions.CenterAndExpand;

                    this.stkBack.HorizontalOptions = LayoutOptions.StartAndExpand;
                    this.stkBack.Margin = new Thickness(5, 0, 0, 20);

                    this.frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    this.frmImg.VerticalOptions = LayoutOptions.EndAndExpand;
                    this.frmImg.Margin = new Thickness(0, 0, 20, 20);

                    // Only phones move the zoom slider; tablets keep their XAML placement.
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        this.stkZoomSlider.VerticalOptions = LayoutOptions.Center;
                    }
                }
                else if (width > height)
                {
                    this.CurrentOrientation = "Landscape";
                    // Once the page is laid out in landscape on iOS, the orientation sensor is
                    // stopped, because the sideways-device message is no longer needed.
                    if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        OrientationSensing(false);
                    }
                    this.Camera.UIRecall(true);
                    this.lblDisplayMessage.Text = "Taking photo in Landscape";
                    this.lblDisplayMessage.Margin = new Thickness(0, 0, 0, 20);

                    this.grdFlash.Margin = new Thickness(15, 0, 0, 35);
                    this.grdFlash.VerticalOptions = LayoutOptions.EndAndExpand;

                    this.btnTakePhoto.Margin = new Thickness(0, 0, 25, 0);
                    this.btnTakePhoto.VerticalOptions = LayoutOptions.CenterAndExpand;
                    this.btnTakePhoto.HorizontalOptions = LayoutOptions.EndAndExpand;

                    this.stkBack.HorizontalOptions = LayoutOptions.EndAndExpand;
                    this.stkBack.Margin = new Thickness(0, 0, 20, 20);

                    this.frmImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    this.frmImg.VerticalOptions = LayoutOptions.StartAndExpand;
                    this.frmImg.Margin = new Thickness(0, 20, 20, 0);
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        this.stkZoomSlider.VerticalOptions = LayoutOptions.Start;
                    }
                }
            }

        }
        /// <summary>
        /// A null-tolerant result handler that uses the same steps as CameraView_OnPhotoResult, but
        /// does not touch the capture button. A null result, or a result that is not successful,
        /// does nothing. A successful result without image bytes hides the flash overlay, shows a
        /// message, and returns before the count label changes.
        /// </summary>
        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result != null)
                {
                    if (result.Success)
                    {
                        {
                            if (result.Image != null)
                            {
                                byte[] image = result.Image;
                                this.frmFlash.IsVisible = true;

                                // Holds the flash overlay on screen for 300 ms before the stamping
                                // and saving work starts.
                                await System.Threading.Tasks.Task.Delay(300);
                                this.ProcessPhoto(image);
                                // The count goes up only when a thumbnail is already showing,
                                // which keeps the first photo at 1.
                                if (this.frmImg.IsVisible)
                                {
                                    this.totalClick++;
                                }
                                this.frmImg.IsVisible = true;
                                // On iOS, the thumbnail uses bytes returned by the IRotedImage
                                // service. The bytes that were saved are the ones ProcessPhoto
                                // produced from the image as received.
                                if (Device.OS == TargetPlatform.iOS)
                                {
                                    byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(image);
                                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                                }
                                else
                                {
                                    imgStore.Source = ImageSource.FromStream(() => new MemoryStream(image));
                                }
                            }
                            else
                            {
                                this.frmFlash.IsVisible = false;
                                Common.DisplayInfoTopMessage("Image could not be taken.");
                                return;
                            }
                        }
                        this.lblImageCount.Text = Convert.ToString(this.totalClick);
                        this.frmFlash.IsVisible = false;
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
        /// Scales a captured image to the main display's pixel size using box resampling. It stores
        /// the result for the canvas paint handler and requests a repaint, which triggers the
        /// stamping and saving in that handler.
        /// </summary>
        public void DrawOnImage(byte[] imgBytes)
        {
            SKBitmap croppedBitmap = SKBitmap.Decode(imgBytes);
            try
            {
                CaptureimageCanvas.IsVisible = true;
                using (SKManagedStream mem = new SKManagedStream(new MemoryStream(imgBytes)))
                using (var bitmap = SKBitmap.Decode(mem))
                {
                    SKImageInfo info = bitmap.Info;
                    DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
                    // DisplayInfo reports physical pixels, so the resized bitmap matches the
                    // screen resolution rather than the camera's resolution.
                    info.Width = Convert.ToInt32(displayInfo.Width);
                    info.Height = Convert.ToInt32(displayInfo.Height);
                    croppedBitmap = bitmap.Resize(info, SKBitmapResizeMethod.Box); // image resolution                               
                    imgcanvasBackground = SKImage.FromBitmap(croppedBitmap);
                    CaptureimageCanvas.InvalidateSurface();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Failures are logged only; no message is shown to the user on this path.
                string exception = ex.Message;
            }
            finally
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Stamps the date in yellow at the bottom right of the drawn image, snapshots the surface,
        /// saves it once, and optionally copies it to the device gallery. The background is then
        /// dropped, so a repaint saves nothing again.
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

                    SKPaint textPaint3 = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20f,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right
                    };
                    // The text is right-aligned, so its right edge sits 50 px from the image's
                    // right border, with the baseline 20 px above the bottom. On a 1080×1920
                    // frame, that is x = 1030 and y = 1900.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, imgcanvasBackground.Height - 20, textPaint3);
                    // Encodes the whole drawn surface, date included, and stores those bytes. What
                    // gets saved is the rendered canvas, not the bytes passed to DrawOnImage.
                    var img = e.Surface.Snapshot().Encode().ToArray();
                    this.SavePhotos(img);
                    // Cleared before the await below, so a repaint during the gallery save finds
                    // no image and cannot store the photo again.
                    imgcanvasBackground = null;
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        canvas.Clear();
                    }
                    // The gallery copy is made only when the StorePhotos setting exists and its
                    // value is "1". A missing setting or any other value skips it.
                    var isEnable = this.settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                    if (isEnable != null)
                    {
                        if (isEnable.sValue == "1")
                        {
                            // The gallery file name is the local time down to milliseconds, so two
                            // saves within the same millisecond would get the same name.
                            await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", img);
                        }
                    }
                    this.CaptureimageCanvas.IsVisible = false;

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
        /// Files one photo under the section's "Photos" item. IsExistAlarmsData returns 0 when no
        /// such item exists; a new invdata row is then created with item_id one above the value
        /// from GetItemIdByInvData, for example 7 → 8. Otherwise, the returned value is used as the
        /// item id. If GetItemIdByInvData returns null, the lifted sum stays null and
        /// GetValueOrDefault writes 0.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                int? itemId = 0;
                itemId = alarmsService.GetItemIdByInvData(inventoryId);
                itemId = itemId + 1;

                int? isExist = alarmsService.IsExistAlarmsData(inventoryId, sectionName, "Photos");
                if (isExist == 0)
                {
                    invdata invdata = new invdata()
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Alarms",
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                        item_id = itemId.GetValueOrDefault(),
                        Notes = "",
                        SectionName = sectionName,
                        TypeName = "Photos"
                    };
                    alarmsService.SaveInvDataPhoto(invdata);
                }
                else
                {
                    itemId = isExist;
                }
                // The photo row is inserted in both branches, so every call adds exactly one photo
                // linked to the found or newly created item.
                invphoto invphoto = new invphoto()
                {
                    InventoryID = inventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                alarmsService.InsertAlarmPhoto(invphoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BtnBack_Tapped(object sender, EventArgs e)
        {
            try
            {

                Common.isCurrentCameraPage = false;
                this.CaptureimageCanvas.IsVisible = false;
                // PopAsync is not awaited, so the orientation unlock below runs while the pop
                // animation is still starting.
                Navigation.PopAsync();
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
        /// Handler wired to OnPhotoResult in XAML. A null result would throw at Success and be
        /// caught and reported. The capture button is re-enabled after each reported result, after
        /// Camera_OnCaptureProcess disabled it.
        /// </summary>
        private async void CameraView_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // A failed capture only hides the overlay and re-enables the button. In both
                // branches, the button comes back only after any stamping and saving has finished.
                if (result.Success)
                {
                    byte[] image = result.Image;
                    this.frmFlash.IsVisible = true;

                    await System.Threading.Tasks.Task.Delay(300);
                    this.ProcessPhoto(image);
                    if (this.frmImg.IsVisible)
                    {
                        this.totalClick++;
                    }
                    this.frmImg.IsVisible = true;
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        byte[] imagebyte = DependencyService.Get<IRotedImage>().RotedImage(image);
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    }
                    else
                    {
                        imgStore.Source = ImageSource.FromStream(() => new MemoryStream(image));
                    }
                    this.lblImageCount.Text = Convert.ToString(this.totalClick);
                    this.frmFlash.IsVisible = false;
                    this.btnTakePhoto.IsEnabled = true;
                }
                else
                {
                    this.frmFlash.IsVisible = false;
                    this.btnTakePhoto.IsEnabled = true;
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
        private void BtnTakePhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Shows the flash overlay right away as feedback. The photo result handlers hide
                // it again.
                this.frmFlash.IsVisible = true;
                this.Camera.TakePhoto();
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
        /// Chooses the flash mode from the icon currently shown, after removing the "File: " prefix
        /// from the image source's string form. Android toggles between modes 1 and 0; iOS also has
        /// mode 2 for the auto icon. The icon is swapped only later, in Camera_OnFlashResult, so an
        /// unrecognised icon name sends no request.
        /// </summary>
        private void ChangeFlash_Tapped(object sender, EventArgs e)
        {
            try
            {
                string imgSource = imgFlash.Source.ToString().Replace("File: ", "");

                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                {
                    if (imgSource == "NoFlashButton.png")
                    {
                        this.Camera.ChangeFlash(1);
                    }
                    else if (imgSource == "FlashButton.png")
                    {
                        this.Camera.ChangeFlash(0);
                    }
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    if (imgSource == "NoFlashButton.png")
                    {
                        this.Camera.ChangeFlash(1);
                    }
                    else if (imgSource == "iconFlashAuto.png")
                    {
                        this.Camera.ChangeFlash(2);
                    }
                    else if (imgSource == "FlashButton.png")
                    {
                        this.Camera.ChangeFlash(0);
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
        /// Toggles between the two camera UIs based on the switch icon. The switch, flash, back and
        /// thumbnail controls rotate to 90° or back to 0° over 250 ms. The RotateTo calls are not
        /// awaited, so all four controls animate together.
        /// </summary>
        public void ChangeOrientation()
        {
            try
            {
                string imgSource = imgSwitch.Source.ToString().Replace("File: ", "");
                if (imgSource == "iconPotrait.png")
                {

                    imgSwitch.Source = "iconLandscape.png";
                    this.Camera.UIRecall(true);
                    this.grdSwitch.RotateTo(90, 250, Easing.Linear);
                    this.imgFlash.RotateTo(90, 250, Easing.Linear);
                    this.btnBack.RotateTo(90, 250, Easing.Linear);
                    this.frmImg.RotateTo(90, 250, Easing.Linear);
                }
                else
                {
                    imgSwitch.Source = "iconPotrait.png";
                    this.Camera.UIRecall(false);

                    this.grdSwitch.RotateTo(0, 250, Easing.Linear);
                    this.imgFlash.RotateTo(0, 250, Easing.Linear);
                    this.btnBack.RotateTo(0, 250, Easing.Linear);
                    this.frmImg.RotateTo(0, 250, Easing.Linear);
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Stamps the image with the current time and an empty caption, then saves it. The result
        /// handlers call this before they update the thumbnail, so the photo is stored whether or
        /// not the display update succeeds.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes)
        {
            try
            {
                var result = PhotoProcessing.DrawTextOnImage(imageBytes, string.Empty, DateTime.Now);
                this.SavePhotos(result.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to the nearest even number, so a slider value of 2.5 gives
        /// zoom 2 and 3.5 gives 4.
        /// </summary>
        private void SldZoom_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                double value = this.sldZoom.Value;
                this.Camera.ZoomTextureUI(Convert.ToInt32(this.sldZoom.Value));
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
                // Keeps a second capture from starting; the CameraView_OnPhotoResult handler turns
                // the button back on.
                this.btnTakePhoto.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Advances the flash icon only after the camera reports success. Android alternates
        /// between NoFlash and Flash, and iOS cycles NoFlash → Auto → Flash → NoFlash, which
        /// matches the modes ChangeFlash sends.
        /// </summary>
        private void Camera_OnFlashResult(PhotoResultEventArgs result)
        {
            try
            {
                if (result.Success)
                {
                    string imgSource = imgFlash.Source.ToString().Replace("File: ", "");

                    if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {
                        if (imgSource == "NoFlashButton.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgSource == "FlashButton.png")
                        {
                            imgFlash.Source = "NoFlashButton.png";
                        }
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        if (imgSource == "NoFlashButton.png")
                        {
                            imgFlash.Source = "iconFlashAuto.png";
                        }
                        else if (imgSource == "iconFlashAuto.png")
                        {
                            imgFlash.Source = "FlashButton.png";
                        }
                        else if (imgSource == "FlashButton.png")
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
        /// Disposal only forces a collection and releases nothing of its own.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        private void Camera_OnFocusNewResult(PhotoResultEventArgs result)
        {
            try
            {
                // Moves the focus frame instantly to a quarter of the reported point, for example
                // (400, 800) → (100, 200). It then pulses the frame to 1.1× and back over 100 ms
                // each step, keeps it for one second, hides it, and resets its position.
                this.frmFocus.TranslateTo(result.X * 0.25, result.Y * 0.25, 0, Easing.Linear);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.frmFocus.IsVisible = true;
                    await frmFocus.ScaleTo(1.1, 100, Easing.Linear);
                    await frmFocus.ScaleTo(1, 100, Easing.Linear);
                    await Task.Delay(1000);

                    this.frmFocus.IsVisible = false;
                    this.frmFocus.TranslateTo(0, 0, 0, Easing.Linear);
                });
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Records whether sensing is active, stops any running sensor, and then either restarts it
        /// at UI speed and subscribes, or unsubscribes. Any exception, including one from an
        /// unsupported sensor, is ignored.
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
                    OrientationSensor.Start(speed);
                    OrientationSensor.ReadingChanged += OrientationSensor_ReadingChanged;
                }
                else
                {
                    OrientationSensor.ReadingChanged -= OrientationSensor_ReadingChanged;
                }
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }
        void OrientationSensor_ReadingChanged(object sender, OrientationSensorChangedEventArgs e)
        {
            var data = e.Reading;
            GetDegreeOfOrientation(data.Orientation);
        }
        private void GetDegreeOfOrientation(Quaternion quaternion)
        {
            // Converts the quaternion's X and Y into a heading in [0, 360). Adding 360 before the
            // modulo turns negative results into positive ones. For example, X = 0.5 and Y = 0.5
            // give 45°, and X = −0.5 and Y = 0.5 give −45 + 360 = 315°.
            var degreeValue = (Math.Atan2(quaternion.X, quaternion.Y) * 180 / Math.PI + 360) % 360;
            // Convert.ToInt32 rounds to the nearest integer before the range checks; only the iOS
            // table is consulted here.
            CheckRotationValueForiOS(Convert.ToInt32(degreeValue));

        }
        /// <summary>
        /// Maps an angle to a label using exclusive ranges: 135 → "Lansacape Left", 45 → "Lansacape
        /// Right", and any other value, including 130 or 50, → "Portrait". A label is always
        /// produced.
        /// </summary>
        public void CheckRotationValueForAndroid(int degree)
        {
            var value = string.Empty;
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
        /// <summary>
        /// Only the listed bands produce a label: 70 or 250 gives "Lansacape Left", and 160 or 340
        /// gives "Lansacape Right". Any other angle, including the band edges such as 65, produces
        /// no label and no alert.
        /// </summary>
        public async void CheckRotationValueForiOS(int degree)
        {
            var value = string.Empty;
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
        /// Bounds are excluded unless inclusive is true: Between(65, 65, 75) is false, while
        /// Between(65, 65, 75, true) is true.
        /// </summary>
        public bool Between(int num, int lower, int upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }
        /// <summary>
        /// Reacts only to a label that differs from PresentView. A landscape page layout returns
        /// before the label is recorded. Otherwise, the label is stored, and a sideways label shows
        /// the message when no layout has been recorded or when its first word differs from
        /// CurrentOrientation. For example, "Lansacape Left" splits to "Lansacape", which does not
        /// equal "Portrait", so the alert is shown.
        /// </summary>
        public void CheckAndShowUIAlert(string currentUI)
        {
            bool result = false;
            if (string.IsNullOrEmpty(PresentView))
            {
                result = true;
            }
            else if (!PresentView.Equals(currentUI))
            {
                result = true;
            }
            if (result)
            {
                if (!string.IsNullOrEmpty(CurrentOrientation))
                {
                    if (CurrentOrientation.Equals("Landscape"))
                    {
                        return;
                    }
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
                        var value = currentUI.Split(' ').FirstOrDefault();
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (!value.Equals(CurrentOrientation))
                            {
                                ShowDisplayAlert();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Waits one second, then shows the orientation message for three seconds. It is skipped if
        /// sensing was stopped during the wait. The caller does not await it, so overlapping calls
        /// can each show and hide the same frame.
        /// </summary>
        public async void ShowDisplayAlert()
        {
            await Task.Delay(1000);
            if (this.isServiceInProgress)
            {
                this.frmLockOreintationMsg.IsVisible = true;
                await Task.Delay(3000);
                this.frmLockOreintationMsg.IsVisible = false;
            }
        }
    }
}
