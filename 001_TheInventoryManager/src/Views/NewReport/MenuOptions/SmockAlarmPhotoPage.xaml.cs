/*
 * Collects photos for one inventory section from the gallery, Dropbox or the camera, stamps them,
 * saves them and reloads the page's photo list. Gallery and Dropbox images go through
 * ProcessPhoto, which runs PhotoProcessing.DrawTextOnImage and then SavePhotos. Camera shots take
 * another path: DrawOnImage resizes the shot into imgcanvasBackground and invalidates the canvas,
 * and the canvas paint handler draws a timestamp, snapshots the surface and saves it. After each
 * change, GetPhotosByInvId is called with the shared inventoryId, sectionName and typeName to
 * rebuild invPhotos. Taps and long presses on the tiles select photos and update the delete frame
 * and the select-all icon, and deletion runs on backgroundWorker, whose progress handler shows and
 * hides a loading overlay.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.NewReport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using TheInventoryManager.Resource;
using Rg.Plugins.Popup.Services;
using HtmlAgilityPack;
using Dropbox.Api;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmockAlarmPhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// On Android and iOS this only awaits the media service's OpenGallery with two null
        /// arguments and uses no result. On Windows and WinPhone it processes the returned files
        /// itself and then reloads the list.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                   
                    await DependencyService.Get<IMediaService>().OpenGallery(null, null);

                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    // The loading dialog is shown only in the Windows branch, but the finally
                    // block hides it on every path, including the mobile one.
                    UserDialogs.Instance.ShowLoading("Loading..");
                    var files = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // When the picker returns no files, nothing is processed and the list is not
                    // reloaded.
                    if (files.Count() > 0)
                    {
                        foreach (var file in files.ToList())
                        {
                            // ProcessPhoto catches and logs its own exceptions, so a file that
                            // fails is skipped and the loop goes on with the next one.
                            ProcessPhoto(file.image, file.imgPath, file.takenDate);
                            
                        }
                        // isRefresh is cleared before each reload, the same as on every other add
                        // path in this page.
                        isRefresh = false;

                        // The list is reloaded once after all picked files are saved, not once per
                        // file.
                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                    }
                }
            }
            catch (Exception ex)
            {
               
                // The full exception text, with stack trace, goes to the log file, and only the
                // message is shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Lets the user choose between the device gallery and Dropbox through an action sheet,
        /// then follows the same gallery steps as OpenGallary or opens the Dropbox picker.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                // DisplayActionSheet returns the text of the tapped button. An empty result and
                // "Cancel" both end the method with nothing done.
                if (!String.IsNullOrEmpty(action))
                {
                    if (action != "Cancel")
                    {
                        if (action == "Dropbox")
                        {
                            // The Dropbox token is stored as a setting whose name is the enum
                            // member's name as a string.
                            settings dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());

                            if (dropBoxSettings != null)
                            {
                                // The setting that was found is passed on, so OpenDropboxUI does
                                // not read it a second time.
                                OpenDropboxUI(dropBoxSettings);
                            }
                            else
                            {
                                // Without a stored token, the Dropbox setup page is pushed. When
                                // it raises refreshPage, OpenDropboxUI is called with no argument,
                                // so the setting is read again at that moment.
                                UploadDropBoxPage dropboxPage = new UploadDropBoxPage(false);
                                dropboxPage.refreshPage += (s1, e1) =>
                                {
                                    OpenDropboxUI();
                                };
                                // The push is not awaited, so the method reaches its finally block
                                // while the setup page is still open.
                                Navigation.PushAsync(dropboxPage);
                            }
                        }
                        else
                        {
                            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                            {

                                await DependencyService.Get<IMediaService>().OpenGallery(null, null);

                            }
                            else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                            {
                                UserDialogs.Instance.ShowLoading("Loading..");
                                var files = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                                if (files.Count() > 0)
                                {
                                    foreach (var file in files.ToList())
                                    {
                                        ProcessPhoto(file.image, file.imgPath, file.takenDate);
                                    }
                                    isRefresh = false;

                                    GetPhotosByInvId(inventoryId, sectionName, typeName);

                                }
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
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the Dropbox image picker popup. When no setting is passed, the token setting is
        /// read here first.
        /// </summary>
        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
            }

            // The popup's refresh event carries the chosen image's bytes as its sender.
            DropboxImagesPopup dropBop = new DropboxImagesPopup(dropBoxSettings);
            dropBop.refresh += (s1, e1) =>
            {
                // A sender that is not a byte array is ignored, so closing the popup without a
                // choice adds nothing.
                if (s1 as byte[] != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // Dropbox images have no local path or taken date, so the stamp is drawn
                    // without them.
                    ProcessPhoto(s1 as byte[], null);
                    isRefresh = false;
                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                    // The loading dialog can be hidden right after the reload because ProcessPhoto
                    // waits for its processing task before returning.
                    UserDialogs.Instance.HideLoading();
                }
            };

            PopupNavigation.PushAsync(dropBop);
        }

        /// <summary>
        /// Takes a rear-camera photo and hands its bytes to DrawOnImage. The canvas paint handler
        /// then does the stamping and saving.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                MediaFile file = new MediaFile("", null);

                // The camera must be both available and able to take photos; otherwise the user is
                // told there is no camera.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                    return;
                }
                // Options: small photo size at quality 100, with no save to the album and no
                // metadata kept.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false,
                    SaveMetaData = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100
                });

                // Plugin.Media returns null when the user cancels the capture, and then nothing
                // happens.
                if (file != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    // A fixed five-second wait runs under the loading dialog before the canvas is
                    // shown.
                    await Task.Delay(5000);

                    // The canvas must be visible for its PaintSurface handler to run after
                    // DrawOnImage invalidates it. That handler saves the photo and hides the
                    // canvas again.
                    CaptureimageCanvas.IsVisible = true;
                    byte[] bytes = Common.MediaFileToByte(file);
                    await DrawOnImage(bytes);
                    isRefresh = false;
                    // The media file is disposed only after its bytes have been copied out.
                    file.Dispose();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Decodes the image bytes and resizes them to the main display's pixel size. The result
        /// goes into imgcanvasBackground, and the canvas is asked to repaint. For example, on a
        /// 1080×2340 display any photo becomes 1080×2340, whatever its aspect ratio. Errors here
        /// are only logged and not shown to the user.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            SKBitmap imgBitMap = SKBitmap.Decode(imgBytes);
            try
            {
                using (var stream = new SKManagedStream(new MemoryStream(imgBytes)))
                using (var original = SKBitmap.Decode(stream))
                {
                    // Starting from the original's info keeps its color and alpha type; only the
                    // width and height are replaced.
                    SKImageInfo info = original.Info;
                    DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
                    // DisplayInfo sizes are doubles in pixels, and Convert.ToInt32 rounds them to
                    // the nearest whole number.
                    info.Width = Convert.ToInt32(displayInfo.Width);
                    info.Height = Convert.ToInt32(displayInfo.Height);

                    imgBitMap = original.Resize(info, SKBitmapResizeMethod.Box);
                    imgcanvasBackground = SKImage.FromBitmap(imgBitMap);

                    // InvalidateSurface only schedules a repaint. The saving happens later in
                    // CaptureimageCanvas_PaintSurface.
                    CaptureimageCanvas.InvalidateSurface();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exMeassge = ex.Message;
            }
        }
        /// <summary>
        /// Does real work only while imgcanvasBackground is set. It draws that image, stamps the
        /// current time, encodes a snapshot of the whole surface, saves it and clears the field, so
        /// later repaints only clear the canvas and never save the same shot twice.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                SKCanvas canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    // Yellow stroked text of size 20, right-aligned, so the x coordinate given to
                    // DrawText is where the text ends.
                    SKPaint txtPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };

                    // The stamp uses the time of painting, not the time of capture. Its right edge
                    // sits 50 pixels in from the image width at baseline 20; for a 1080-wide image
                    // it ends at x 1030.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, 20, txtPaint);
                    // Snapshot captures the entire surface, not just the image area, and Encode
                    // with no arguments uses SkiaSharp's default PNG format.
                    var snapdata = e.Surface.Snapshot().Encode();


                    byte[] ScreenCaptureImgbytes = snapdata.ToArray();
                    SavePhotos(ScreenCaptureImgbytes);
                    // The field is cleared right after saving, so any repaint that follows skips
                    // the save block.
                    imgcanvasBackground = null;

                    CaptureimageCanvas.IsVisible = false;
                    ///immediately releasing canvas
                    canvas.Clear();
                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                    // When the StorePhotos setting is "1", a copy is also written to the device
                    // under the "TimPhotos" folder. The file name is the current time to the
                    // millisecond; 14:05:09.123 gives a name ending in 140509123.
                    var savePhotooSettings = settingsService.GetSettingByName(Settings.StorePhotos.ToString());

                    if (savePhotooSettings != null && savePhotooSettings.sValue == "1")
                    {
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", ScreenCaptureImgbytes);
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
        /// Check Select
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tapped image's Source string has the form "File: name", so the prefix is
                // removed before comparing it with the checked icon name.
                string Check = "icon_CheckAns.png";
                string UnCheck = "icon_UnCheckWhite.png";

                // The sender must be a StackLayout whose first child is the check Image and whose
                // BindingContext is an invphoto.
                var gestureRecognizers = (StackLayout)sender;
                var data = gestureRecognizers.BindingContext as invphoto;

                Image imgCheck = gestureRecognizers.Children[0] as Image;
                if (imgCheck.Source.ToString().Replace("File: ", "") == Check)
                {
                    imgCheck.Source = UnCheck;
                    data.IsCheck = UnCheck;
                }
                else
                {
                    imgCheck.Source = Check;
                    data.IsCheck = Check;
                }
                // Selection here is tracked by the icon name stored in IsCheck. Any match shows
                // the delete frame with its count and the select-all row.
                var selectedPhtoCount = invPhotos.Where(r => r.IsCheck == Check).ToList().Count();
                if (selectedPhtoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({selectedPhtoCount})";
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Asks for confirmation before deleting the selected photos, then starts backgroundWorker
        /// to do the deletion.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            List<invphoto> selectPhotos;
            try
            {
                // Short press animation: scales the frame up to 1.1 and back to 1, 100 ms each
                // step.
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                // The selection is captured before the popup opens, so the count shown and the
                // check after confirmation both use this list.
                selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();

                // The message is the resource text followed by the count and " photo?", for
                // example "… 3 photo?".
                DeleteConfirmationPopupPage popupPage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?");
                PopupNavigation.PushAsync(popupPage);
                popupPage.isRefresh += (se, ev) =>
                {
                    // The popup sends its answer as the sender. The worker starts only when the
                    // user confirms and at least one photo was captured above.
                    if (Convert.ToBoolean(se) == true)
                    {
                        if (selectPhotos.Count() > 0)
                        {
                            backgroundWorker.RunWorkerAsync();
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stamps the image through PhotoProcessing.DrawTextOnImage, blocks on the task's Result,
        /// then saves the stamped bytes. Any exception is only logged, so callers keep going.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                Task<byte[]> processedPhoto = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath,takenDate);
                SavePhotos(processedPhoto.Result);
            }
            catch (Exception ex)
            {
               
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exMeassge = ex.Message;
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The pop is not awaited. isRefreshEvent is raised right away with this page as
                // the sender, so a subscriber can refresh itself.
                Navigation.PopAsync();
                isRefreshEvent(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
               
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A long press always selects the photo; it never deselects one. The select overlay is
        /// found by walking the tile: first child Frame, its Grid content, then the Grid's child at
        /// index 1.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                var captureImageView = (ExtGrid)sender;
                var imgSelect = ((captureImageView.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                invphoto invphoto = captureImageView.BindingContext as invphoto;
                invphoto._IsCheckPhoto = true;
                imgSelect.IsVisible = invphoto._IsCheckPhoto;
                // The number of selected photos decides whether the delete frame, with its "Delete
                // (n)" label, and the select-all row are shown.
                var selectedPhtoCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (selectedPhtoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({selectedPhtoCount})";
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                // The select-all icon shows as checked only when no photo in invPhotos is left
                // unselected.
                var unSelectedPhotos = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count();
                if (unSelectedPhotos > 0)
                {
                    imgCheckAll.Source = "icon_UnCheckAns.png";
                }
                else
                {
                    imgCheckAll.Source = "icon_CheckAns.png";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Works in two modes, chosen by whether any photo is selected before the tap. With a
        /// selection, the tap toggles this photo in or out of it. With none, the tap opens the
        /// photo popup.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            invphoto invPhoto;
            try
            {
                var selectedPhtoCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (selectedPhtoCount > 0)
                {
                    var captureImageView = (ExtGrid)sender;
                    var imgSelect = ((captureImageView.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                    invphoto invphoto = captureImageView.BindingContext as invphoto;
                    if (invphoto._IsCheckPhoto == true)
                    {
                        invphoto._IsCheckPhoto = false;
                        imgSelect.IsVisible = false;
                    }
                    else
                    {
                        invphoto._IsCheckPhoto = true;
                        imgSelect.IsVisible = true;
                    }
                    // The count is taken again after the toggle, so deselecting the last photo
                    // hides the delete frame and the select-all row.
                    selectedPhtoCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                    if (selectedPhtoCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = $"Delete ({selectedPhtoCount})";
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    var unSelectedPhotos = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count();
                    if (unSelectedPhotos > 0)
                    {
                        imgCheckAll.Source = "icon_UnCheckAns.png";
                    }
                    else
                    {
                        imgCheckAll.Source = "icon_CheckAns.png";
                    }
                }
                else
                {
                    var captureImageView = (ExtGrid)sender;
                    invPhoto = captureImageView.BindingContext as invphoto;
                    // When isExported is set, only the rptNotEdited message is shown and no popup
                    // opens.
                    if (!isExported)
                    {
                        if (invPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }

                        // The popup receives the photo's ids, bytes, index and the page's section
                        // and type names. It reports back through isRefresh with "Dropbox" or
                        // "Remove" as the sender.
                        SAlarmPhotoPopupPage saPhotoView = new SAlarmPhotoPopupPage(invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, isExported, invPhoto.indexNo, invPhoto.id,
                            sectionName, typeName);
                        saPhotoView.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                if (s1.ToString() == "Dropbox")
                                {
                                    UserDialogs.Instance.ShowLoading("Uploading...");

                                    // Returning here still runs the finally block, which hides the
                                    // "Uploading..." dialog.
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    byte[] imageBytes = (e1 as EventPara).dropboxImage;
                                    settings dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                        
                                    if (dropBoxSettings != null)
                                    {
                                        // The stored setting's sValue is used as the Dropbox
                                        // access token.
                                        using (var dbx = new DropboxClient(dropBoxSettings.sValue))
                                        {
                                            var hashStream = new MemoryStream(imageBytes);

                                            // Each upload goes to /Inventory/Inv-<new GUID>.jpg.
                                            // The GUID makes each name new, so Overwrite mode does
                                            // not replace earlier uploads.
                                            await dbx.Files.UploadAsync($"/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", Dropbox.Api.Files.WriteMode.Overwrite.Instance, body: hashStream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded);
                                            GetPhotosByInvId(inventoryId, sectionName, typeName);
                                        }
                                    }
                                    else
                                    {
                                        // Without a token, the Dropbox setup page gets the bytes
                                        // and ids. The push is not awaited, so the list reloads
                                        // while that page is still open.
                                        Navigation.PushAsync(new UploadDropBoxPage(imageBytes, invPhoto.id, invPhoto.InventoryID));
                                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                                    }
                                    
                                }
                                // "Remove" means the popup has already handled the photo, so only
                                // a reload is needed here.
                                if (s1.ToString() == "Remove")
                                {
                                    GetPhotosByInvId(inventoryId, sectionName, typeName);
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
                        PopupNavigation.PushAsync(saPhotoView);
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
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
        /// Sets isUseCustomCamera to true only when the UseCustomCamera setting's value is "1".
        /// When the setting is missing, the field keeps its current value.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var customCamersSetting = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
                if (customCamersSetting != null)
                {
                    isUseCustomCamera = customCamersSetting.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        #region Worker
        /// <summary>
        /// When the worker completes, CancelAsync is called on it.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reacts to two progress codes from the worker; any other value is ignored. Code 1 shows
        /// grdContent and the loading view and disables the page content. Code 2 waits 500 ms, then
        /// restores the page, hides the delete controls and reloads the photos.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    // CancelAsync only sets a cancellation request on the worker; it does not stop
                    // code that is already running.
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    GetPhotosByInvId(inventoryId, sectionName, typeName);

                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion Worker
    }
}
