/*
 * Adds photo capture to the report photo page from three sources: the device gallery, a Dropbox
 * picker and the camera. Gallery images on Windows and Dropbox picks go through ProcessPhoto,
 * which stamps each image and saves it, and then the page clears isRefresh and reloads the photo
 * list with GetImageByItemId. Camera photos follow a different path. DrawOnImage resizes each one
 * to the screen and queues it with its file path in sKImages, and invalidating CaptureimageCanvas
 * makes the paint handler draw, stamp, save and dequeue it. The selection handlers track checked
 * photos in invPhotos and drive the delete banner, and a confirmed delete starts backgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SkiaSharp;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using TheInventoryManager.Utility;
using TheInventoryManager.Resource;
using Plugin.Media.Abstractions;
using Plugin.Media;
using TheInventoryManager.Views.Popup.DropBox;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Views.DropBox;

namespace TheInventoryManager.Views.NewReport
{
    public partial class ReportPhotoPage : ContentPage
    {
        /// <summary>
        /// On iOS and Android this only awaits the media service's OpenGallery and processes
        /// nothing itself. On Windows the service returns items that each carry bytes, a path and a
        /// taken date, and each one is stamped and saved in turn.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                var photos = new List<ImageDetails>();
                // Any platform other than the four named falls through both branches and does
                // nothing.
                if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    var imgPaths = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // When the picker returns no images, the method skips the reload, so the list
                    // is refreshed only after at least one photo was saved.
                    if (imgPaths.Count() > 0)
                    {
                        var imgarry = imgPaths.ToList();
                        foreach (var imgPath in imgarry)
                        {
                            ProcessPhoto(imgPath.image, imgPath.imgPath, imgPath.takenDate);
                        }
                        isRefresh = false;
                        GetImageByItemId(inventroyId, photoType);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are appended to the log file and shown to the user, and the finally
                // block still hides any loading dialog that was opened.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Lets the user choose between the gallery and Dropbox. The gallery branch repeats
        /// OpenGallary's platform split.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                // DisplayActionSheet returns the tapped button's text. Both a dismissed sheet
                // (null or empty) and "Cancel" end the method.
                if (!string.IsNullOrEmpty(action) && action != "Cancel")
                {
                    if (action == "Dropbox")
                    {
                        // A stored DropboxToken setting lets the picker open at once. Without one,
                        // UploadDropBoxPage is pushed first, and its refreshPage event opens the
                        // picker afterwards.
                        var setting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                        if (setting != null)
                        {
                            OpenDropboxUI(setting);
                        }
                        else
                        {
                            var uploadDropBoxPage = new UploadDropBoxPage(false);
                            uploadDropBoxPage.refreshPage += delegate
                            {
                                // No setting is passed here, so OpenDropboxUI reads the token
                                // again, picking up whatever the pushed page stored.
                                OpenDropboxUI();
                            };
                            // The push is not awaited, so this method finishes right away and the
                            // picker opens later from the event handler.
                            Navigation.PushAsync(uploadDropBoxPage);
                        }
                    }
                    else
                    {
                        var photos = new List<ImageDetails>();
                        if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                        {
                            await DependencyService.Get<IMediaService>().OpenGallery();
                        }
                        else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            var imgPaths = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                            if (imgPaths.Count() > 0)
                            {
                                var imgarry = imgPaths.ToList();
                                foreach (var imgPath in imgarry)
                                {
                                    ProcessPhoto(imgPath.image, imgPath.imgPath, imgPath.takenDate);
                                }
                                isRefresh = false;
                                GetImageByItemId(inventroyId, photoType);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the Dropbox image popup, reading the token setting itself when the caller passes
        /// none. The popup's refresh event hands over the chosen image as a byte array in its
        /// sender argument. Any other sender type, or null, is ignored.
        /// </summary>
        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
            }
            var dropboxImagesPopup = new DropboxImagesPopup(dropBoxSettings);
            dropboxImagesPopup.refresh += delegate (object s1, EventArgs e1)
            {
                var imgPath = s1 as byte[];
                if (imgPath != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // Dropbox bytes have no local file, so no path and no taken date are passed
                    // for stamping.
                    ProcessPhoto(imgPath, null);

                    isRefresh = false;
                    GetImageByItemId(inventroyId, photoType);
                    UserDialogs.Instance.HideLoading();
                }
            };
            // The handler is attached before the popup is pushed, so no refresh event can be
            // missed.
            PopupNavigation.PushAsync(dropboxImagesPopup, true);
        }

        /// <summary>
        /// Takes one rear-camera photo at small size and compression quality 100, without saving it
        /// to the album. The photo is not saved here. It is queued by DrawOnImage and saved by
        /// CaptureimageCanvas_PaintSurface once InvalidateSurface forces a repaint.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                // This placeholder is replaced by TakePhotoAsync's result, which is null when the
                // user cancels the camera.
                MediaFile mediaFile = new MediaFile("", null);
                if (!CrossMedia.Current.IsCameraAvailable
                    || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    // The method stops here when no camera exists or taking photos is unsupported.
                    await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                    return;
                }

                mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100
                });
                if (mediaFile != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    // The loading dialog stays up through a fixed 5000 ms wait before the photo is
                    // processed.
                    await Task.Delay(5000);

                    CaptureimageCanvas.IsVisible = true;

                    await DrawOnImage(Common.MediaFileToByte(mediaFile), mediaFile.Path);
                    // Without this repaint request the resized image would stay queued in sKImages
                    // and never be saved.
                    CaptureimageCanvas.InvalidateSurface();

                    isRefresh = false;
                    // The media file is disposed only after its bytes and path have been handed to
                    // DrawOnImage.
                    mediaFile.Dispose();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Shrinks the image to half size, stamps the taken date read from imgPath, encodes it as
        /// PNG and saves it. When the StorePhotos setting is enabled, it also writes a copy to the
        /// TimPhotos album.
        /// </summary>
        public async void draw(byte[] imgBytes, string imgPath)
        {
            try
            {
                float scale = 0.5f;
                SKBitmap _bitmap = SKBitmap.Decode(imgBytes);

                // Each dimension is halved and rounded with Math.Round's default to-even rule. For
                // example, a width of 1001 gives 500.5, which becomes 500, and a height of 3000
                // gives 1500.
                var scaledbitmap = new SKBitmap((int)Math.Round(_bitmap.Width * scale), (int)Math.Round(_bitmap.Height * scale), _bitmap.ColorType, _bitmap.AlphaType);
                using (var canvas = new SKCanvas(scaledbitmap))
                {
                    // The scale matrix makes the full-size bitmap drawn at (0,0) fill the smaller
                    // bitmap. Resetting the matrix afterwards puts the text coordinates in the
                    // scaled bitmap's own pixels.
                    canvas.SetMatrix(SKMatrix.MakeScale(scale, scale));
                    canvas.DrawBitmap(_bitmap, 0, 0);
                    canvas.ResetMatrix();

                    var brush = new SKPaint
                    {
                        Style = SKPaintStyle.StrokeAndFill,
                        Color = new SKColor(255, 255, 0),
                        StrokeWidth = 0.6f,
                        TextSize = 15,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };
                    DateTime? takenDate = null;
                    // Without a path no taken date can be read, so the image is saved without a
                    // stamp.
                    if (!string.IsNullOrEmpty(imgPath))
                    {
                        takenDate = Common.GetTakenDateFromImage(imgPath);
                    }
                    if (takenDate.HasValue)
                    {
                        // With right alignment the x value is where the text ends. On a 2000x1500
                        // result the text ends at x 1950 with its baseline at y 1480.
                        canvas.DrawText(Convert.ToString(takenDate.Value.ToString("dd MMM yyyy hh:mm")), scaledbitmap.Width - 50, scaledbitmap.Height - 20, brush);
                    }

                    using (SKImage bitmap = SKImage.FromBitmap(scaledbitmap))
                    {
                        using (SKData imgData = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                        {
                            SavePhotos(imgData.ToArray());

                            var setting = settingsService.GetSettingByName(Settings.StorePhotos.ToString());

                            // The extra copy is made only when the setting exists and its value is
                            // exactly "1". The file name is the current time formatted to
                            // milliseconds.
                            if (setting != null && setting.sValue == "1")
                            {
                                await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", imgData.ToArray());
                            }

                            canvas.Flush();
                        }
                    }
                    brush.Dispose();
                }
                scaledbitmap.Dispose();
                _bitmap.Dispose();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Resizes a camera image to fit the capture canvas and queues it for the paint handler. On
        /// Windows the target is the canvas's requested width plus 50 by its requested height.
        /// Elsewhere it is the display's pixel width by 95% of its pixel height, so a 1080x2340
        /// display gives 1080x2223. The aspect ratio is not kept.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes, string imgPath)
        {
            CaptureimageCanvas.IsVisible = true;

            try
            {
                // The bitmap decoded here is replaced by the resized one further down.
                SKBitmap _bitmap = SKBitmap.Decode(imgBytes);
                using (var inputStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap bitmap = SKBitmap.Decode(inputStream))
                    {
                        //**Resize Bitmap according to device display pixel height and width.

                        SKImageInfo info = bitmap.Info;
                        if (Device.OS == TargetPlatform.Windows)
                        {
                            int w = Convert.ToInt32(CaptureimageCanvas.WidthRequest);
                            int h = Convert.ToInt32(CaptureimageCanvas.HeightRequest);
                            info.Width = w + 50;
                            info.Height = h;
                        }
                        else
                        {
                            var displayInfo = DeviceDisplay.MainDisplayInfo;
                            /*Pixel width of the display, in pixels.*/
                            info.Width = Convert.ToInt32(displayInfo.Width);
                            /*Pixel height of the display, in pixels.*/
                            info.Height = (Convert.ToInt32(displayInfo.Height * 0.95));
                        }
                        // The resized image also becomes imgcanvasBackground and is queued with
                        // its path, which the paint handler uses to read the taken date.
                        _bitmap = bitmap.Resize(info, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(_bitmap);
                        sKImages.Add(imgcanvasBackground, imgPath);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                // Errors here are only logged and never shown to the user, so a failed decode
                // leaves nothing queued.
                string err = ex.Message;
            }
        }

        /// <summary>
        /// Runs whenever the capture canvas repaints. Each queued image is drawn at the origin,
        /// stamped with its taken date, and then the whole surface is snapshotted to PNG at quality
        /// 90 and saved. Album copies are collected and written only after the loop, once the queue
        /// is cleared. The canvas is then hidden and the list reloaded.
        /// </summary>
        async void CaptureimageCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                SKCanvas canvas = e.Surface.Canvas;
                // Clearing first keeps pixels from an earlier paint out of this round's snapshots.
                canvas.Clear();
                var albumImages = new List<byte[]>();
                foreach (var item in sKImages)
                {
                    SKImage background = item.Key;
                    if (background != null)
                    {
                        canvas.DrawImage(background, new SKPoint(0, 0));
                        var brush = new SKPaint
                        {
                            Style = SKPaintStyle.StrokeAndFill,
                            Color = new SKColor(255, 255, 0),
                            StrokeWidth = 0.6f,
                            TextSize = 15,
                            IsAntialias = true,
                            TextAlign = SKTextAlign.Right,
                        };
                        DateTime? takenDate = null;
                        if (!string.IsNullOrEmpty(item.Value))
                        {
                            takenDate = Common.GetTakenDateFromImage(item.Value);
                        }
                        if (takenDate.HasValue)
                        {
                            // The stamp is placed from the image's own size, not the surface's. A
                            // 1080x2223 image puts the text's right end at x 1030 with its
                            // baseline at y 2203.
                            canvas.DrawText(Convert.ToString(takenDate.Value.ToString("dd MMM yyyy hh:mm")), background.Width - 50, background.Height - 20, brush);
                        }

                        // The snapshot covers the entire surface, so the saved PNG has the
                        // surface's dimensions and includes everything drawn on it so far.
                        byte[] imgArray = e.Surface.Snapshot().Encode(SKEncodedImageFormat.Png, 90).ToArray();
                        SavePhotos(imgArray);

                        var setting = settingsService.GetSettingByName(Settings.StorePhotos.ToString());

                        if (setting != null && setting.sValue == "1")
                        {
                            albumImages.Add(imgArray);
                        }
                    }
                }
                // Emptying the queue stops a later repaint from saving the same images again.
                sKImages.Clear();
                canvas.Clear();
                foreach (var albumImage in albumImages)
                {
                    // Each album file is named from the time it is written, formatted to
                    // milliseconds.
                    await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", albumImage);
                }

                CaptureimageCanvas.IsVisible = false;
                GetImageByItemId(inventroyId, photoType);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Toggles one photo's check icon and stores the chosen icon name in the photo's IsCheck.
        /// The number of photos whose IsCheck equals the checked icon then decides whether the
        /// delete banner and select-all row show. For example, three checked photos give "Delete
        /// (3)".
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                var imgsrcName = "icon_CheckAns.png";
                var imgsrcNameUn = "icon_UnCheckWhite.png";
                var stk = (StackLayout)sender;
                var result = stk.BindingContext as invphoto;
                var chk = stk.Children[0] as Image;
                // The comparison strips a "File: " prefix from the source's string form so that
                // only the bare file name is compared.
                if (chk.Source.ToString().Replace("File: ", "") == imgsrcName)
                {
                    chk.Source = imgsrcNameUn;
                    result.IsCheck = imgsrcNameUn;
                }
                else
                {
                    chk.Source = imgsrcName;
                    result.IsCheck = imgsrcName;
                }
                var selectedPhotos = invPhotos.Where(r => r.IsCheck == imgsrcName).ToList().Count();
                if (selectedPhotos > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", selectedPhotos);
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Pulses the delete banner to 1.1 scale and back, 100 ms each way. It then asks for
        /// confirmation to delete the photos flagged by IsCheckPhoto, captured before the popup
        /// opens.
        /// </summary>
        async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                var page = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count.ToString() + " photo?");
                PopupNavigation.PushAsync(page, true);
                // The popup reports its answer as a boolean in the sender argument. Only a true
                // answer with at least one selected photo starts the background deletion.
                page.isRefresh += delegate (object se, EventArgs ev)
                {
                    if (Convert.ToBoolean(se))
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Stamps text on the image through PhotoProcessing and saves the result. Waiting on Result
        /// makes the call synchronous, so callers that loop over several images save them one after
        /// another, in order.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                var processPhoto = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);

                // Any exception from the stamping task surfaces here and is logged and shown
                // instead of reaching the caller.
                SavePhotos(processPhoto.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // PopAsync is not awaited, so this catch sees only exceptions thrown before the
                // navigation task is returned.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A long press selects the pressed photo and shows its selection overlay. It then updates
        /// the delete banner's count and the select-all icon. The icon shows checked only when no
        /// photo is left unselected, so 5 of 5 selected gives icon_CheckAns.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                var btnImage = (Extention.ExtGrid)sender;
                // The overlay is expected to be the second child of the Grid inside the first
                // child Frame. Any other layout makes this line fail, and the error is handled by
                // the catch below.
                var stkSelect = ((btnImage.Children.FirstOrDefault() as Frame)?.Content as Grid).Children[1] as StackLayout;
                var result = btnImage.BindingContext as invphoto;
                result._IsCheckPhoto = true;
                stkSelect.IsVisible = result._IsCheckPhoto;

                var selectedPhotos = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (selectedPhotos > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", selectedPhotos);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                var unSelectedPhotos = invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count();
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
