/*
 * Lets the user add, select and delete photos stored under the "Key Exchange" category for one
 * inventory item. Windows gallery picks and camera shots get a date stamp and are passed to
 * SavePhotos, then the list is reloaded through GetPhotosByInvId. Camera photos go through a
 * SkiaSharp canvas: DrawOnImage sets imgcanvasBackground, and the paint handler stamps, saves,
 * hides the canvas and clears that field. Selection state lives on the invphoto items in
 * invPhotos, and every selection handler recounts it to show or hide the delete frame. Deletion
 * runs on backgroundWorker, whose progress codes 1 and 2 show and then clear a loading overlay
 * before the list is reloaded.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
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
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.KeyExchange;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class KeyExchangePhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Only the Windows branch uses the returned images here; on Android and iOS the media
        /// service's OpenGallery is awaited and nothing more happens in this method. The finally
        /// block hides the loading dialog on every path, including ones that never showed it.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> images = new List<ImageDetails>();

                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    images = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // An empty pick skips both stamping and the reload.
                    if (images.Count() > 0)
                    {

                        var items = images.ToList();

                        foreach (ImageDetails img in images)
                        {
                            // Each image is stamped and saved in turn, and ProcessPhoto blocks
                            // until that image's drawing task finishes.
                            ProcessPhoto(img.image, img.imgPath, img.takenDate);
                        }

                        isRefresh = false;

                        // The reload uses the fixed "Key Exchange" category plus the section, type
                        // and item values held by the page.
                        GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);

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
        /// Takes a single rear-camera photo at small size without saving it to the album. When the
        /// user cancels, TakePhotoAsync returns null and nothing further happens.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                MediaFile file = new MediaFile("", null, null, null, null);

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                    return;
                }

                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100,
                });

                if (file != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");

                    await Task.Delay(5000);
                    // The canvas is made visible before DrawOnImage, whose InvalidateSurface call
                    // leads to CaptureimageCanvas_PaintSurface, which saves the photo and hides
                    // the canvas again.
                    CaptureimageCanvas.IsVisible = true;

                    // The bytes are read out before the MediaFile is disposed below.
                    byte[] imgbytes = Common.MediaFileToByte(file);

                    await DrawOnImage(imgbytes);
                    isRefresh = false;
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
        /// Decodes the photo, resizes it to the main display's pixel width and height, stores it in
        /// imgcanvasBackground and asks the canvas to repaint. The aspect ratio is not kept: on a
        /// 1080x1920 display a 4000x3000 photo becomes 1080x1920. Errors are only logged, and the
        /// method contains no await, so it finishes before returning its task.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            var bitmap = SKBitmap.Decode(imgBytes);

            try
            {
                using (SKManagedStream skStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (var original = SKBitmap.Decode(skStream))
                    {
                        // SKImageInfo is a struct, so this is a copy that keeps the original
                        // colour and alpha types while the next lines replace only its size.
                        var imageInfo = original.Info;

                        var info = DeviceDisplay.MainDisplayInfo;


                        imageInfo.Width = (Convert.ToInt32(info.Width));
                        imageInfo.Height = (Convert.ToInt32(info.Height));

                        // Box resampling averages source pixels into each target pixel when
                        // scaling.
                        bitmap = original.Resize(imageInfo, SKBitmapResizeMethod.Box);

                        imgcanvasBackground = SKImage.FromBitmap(bitmap);
                        CaptureimageCanvas.InvalidateSurface();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string mes = ex.Message;
            }
        }

        /// <summary>
        /// Does work only while imgcanvasBackground is set. It draws the image at the origin,
        /// stamps the current time, snapshots the surface and saves it. It then clears the field,
        /// hides the canvas and reloads the list. When the StorePhotos setting is "1", it also
        /// writes a copy through the media service.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var surface = e.Surface;
                var canvas = surface.Canvas;
                canvas.Clear();

                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0), null);

                    SKPaint paintText = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right
                    };

                    // Right alignment puts the text's right end 50 px inside the image width, with
                    // the baseline 20 px down; for a 1080 px image the text ends at x = 1030. "hh"
                    // is the 12-hour clock hour.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, 20, paintText);


                    // The snapshot holds the whole canvas surface with the stamped text, not just
                    // the bitmap.
                    byte[] invByte = surface.Snapshot().Encode().ToArray();
                    SavePhotos(invByte);
                    // Clearing the background makes any later repaint skip this block, so each
                    // captured image is saved once.
                    imgcanvasBackground = null;

                    CaptureimageCanvas.IsVisible = false;
                    canvas.Clear();
                    GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);

                    var store_photo = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());

                    // The device copy is named from the time down to milliseconds and written to
                    // the "TimPhotos" folder.
                    if (store_photo != null && store_photo.sValue == "1")
                    await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", invByte);

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Toggles the tapped row between checked and unchecked by comparing its icon path, mirrors
        /// the new icon into the item's IsCheck, and counts items whose IsCheck equals the checked
        /// icon. The select-all strip is hidden in both outcomes.
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                string Check = "icon_CheckAns.png".Replace("File: ", "");
                string UnCheck = "icon_UnCheckWhite.png".Replace("File: ", "");

                StackLayout stk = (StackLayout)sender;
                var photoObj = stk.BindingContext as invphoto;
                var imgSel = (Image)stk.Children[0];

                // A file image source prints as "File: name", so the prefix is removed before the
                // path is compared.
                if (imgSel.Source.ToString().Replace("File: ", "") == Check)
                {

                    imgSel.Source = UnCheck;
                    photoObj.IsCheck = UnCheck;
                }
                else
                {
                    imgSel.Source = Check;
                    photoObj.IsCheck = Check;
                }

                // For example, with two of five photos checked the label reads "Delete (2)".
                int count = invPhotos.Where(r => r.IsCheck == Check).ToList().Count();

                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", count);
                    stkSelectAll.IsVisible = false;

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
        /// The selection is counted by IsCheckPhoto at tap time, only to build the confirmation
        /// text and gate the worker. BackgroundWorker_DoWork reads the selection again itself.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();

                var popUP = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count.ToString() + " photo?", null);

                // The popup is pushed without awaiting it. Its isRefresh event carries the user's
                // answer as the sender, which is converted to a bool.
                PopupNavigation.PushAsync(popUP);

                popUP.isRefresh += (se, ev) =>
                {
                    if (Convert.ToBoolean(se) && selectPhotos.Count() > 0)
                    {
                        backgroundWorker.RunWorkerAsync();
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
        /// Blocking on Result means a failure inside DrawTextOnImage arrives here wrapped in an
        /// AggregateException, which is logged and shown like any other error.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                var task = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                SavePhotos(task.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A long press always selects the pressed photo and never deselects it, which starts
        /// selection mode for BtnImage_SinglePress. Afterwards the delete count and the select-all
        /// state are refreshed.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {

                ExtGrid grd = (ExtGrid)sender;
                // The item template must be an ExtGrid whose first child is a Frame holding a
                // Grid, with the check overlay at child index 1. Any other layout throws a cast
                // error, which is caught and shown.
                Grid grdDetail = (Grid)((Frame)grd.Children.FirstOrDefault()).Content;
                StackLayout stkChkSelect = (StackLayout)grdDetail.Children[1];
                invphoto arr = (invphoto)grd.BindingContext;
                arr._IsCheckPhoto = true;
                stkChkSelect.IsVisible = arr._IsCheckPhoto;


                int count = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", count);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

                // The check-all icon shows as checked only when no photo is left unselected.
                var cnt = invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count();
                if (cnt > 0)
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
        /// Acts in two modes. While any photo is selected, a tap toggles that photo's selection and
        /// refreshes the counters. Otherwise it opens the photo popup for that item.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                int count = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                if (count > 0)
                {
                    ExtGrid grd = (ExtGrid)sender;
                    Grid grdDetail = (Grid)((Frame)grd.Children.FirstOrDefault()).Content;
                    StackLayout stkChkSelect = (StackLayout)grdDetail.Children[1];
                    invphoto arr = (invphoto)grd.BindingContext;

                    if (arr._IsCheckPhoto)
                    {
                        arr._IsCheckPhoto = false;
                        stkChkSelect.IsVisible = false;
                    }
                    else
                    {
                        arr._IsCheckPhoto = true;
                        stkChkSelect.IsVisible = true;
                    }


                    count = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                    if (count > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Delete ({0})", count);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }

                    var cnt = invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count();
                    if (cnt > 0)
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
                    ExtGrid grd = (ExtGrid)sender;

                    var arr = (invphoto)grd.BindingContext;

                    // An item with no image data shows an info message instead of the popup.
                    if (arr.itemPhoto == null)
                    {
                        Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                        return;
                    }

                    var popUP = new KeyExchangePhotoPopupPage(inventoryId, arr.item_id, "Photo", "Key Exchange", arr.indexNo, arr.id, "Key Exchange", typeName);

                    PopupNavigation.PushAsync(popUP);

                    // The popup reports its result through the sender string: "Dropbox" uploads
                    // the image bytes it passes in e1, and "Remove" only reloads the list.
                    popUP.isRefresh += async (s1, e1) =>
                    {
                        try
                        {
                            if (s1.ToString() == "Dropbox")
                            {
                                UserDialogs.Instance.ShowLoading("Uploading...");

                                // Returning here with no connection still runs the finally block,
                                // which hides the "Uploading..." dialog.
                                if (Common.isInternetConnected(this) == false)
                                {
                                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                    return;
                                }
                                else
                                {
                                    byte[] imgByte = (byte[])((TheInventoryManager.Utility.EventPara)e1).dropboxImage;

                                    var dropboxToken = settingsService.GetSettingByName(Utility.Settings.DropboxToken.ToString());

                                    // With a stored Dropbox token, the upload happens directly.
                                    // Without one, the user is sent to UploadDropBoxPage with the
                                    // image bytes and photo ids.
                                    if (dropboxToken != null)
                                    {

                                        using (var dbx = new DropboxClient(dropboxToken.sValue))
                                        {

                                            var mem = new MemoryStream(imgByte);

                                            // Each upload gets a new GUID file name under
                                            // /Inventory, so Overwrite mode does not replace
                                            // earlier uploads in practice.
                                            await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg",
                                                                                Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                                                                                false,
                                                                                null,
                                                                                false,
                                                                                null,
                                                                                false,
                                                                                null,
                                                                                mem);

                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);

                                            GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);

                                        }
                                    }
                                    else
                                    {
                                        // The reload runs once the push completes, not when the
                                        // user leaves UploadDropBoxPage.
                                        await Navigation.PushAsync(new UploadDropBoxPage(imgByte, arr.id, arr.InventoryID));
                                        GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);

                                    }

                                }
                            }
                            else if (s1.ToString() == "Remove")
                            {
                                GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);

                            }
                        }
                        catch (Exception ex)
                        {
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                            UserDialogs.Instance.HideLoading();
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();

                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // Errors from building or pushing the popup are shown but, unlike the other
                // handlers, not logged.
                Common.DisplayErrorMessage(ex.Message);
            }



        }

        private void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // btnInitialReportPhoto.ClassId must hold an integer; anything else makes
                // Convert.ToInt32 throw, and the error is caught and shown.
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(btnInitialReportPhoto.ClassId), itemId, InnitialPhotoPage.KeyExchange.ToString(), inventoryId, null, sectionName, typeName, itemName, null, false));

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// isUseCustomCamera changes only when the UseCustomCamera setting exists: "1" sets it true
        /// and any other value sets it false. A missing setting leaves the field as it was.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var settingCust = settingsService.GetSettingByName(Utility.Settings.UseCustomCamera.ToString());
                if (settingCust != null)
                {
                    isUseCustomCamera = settingCust.sValue == "1" ? true : false;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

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
        /// Progress code 1 shows the overlay and disables the page while deletion runs. Code 2
        /// waits 500 ms, restores the page, hides the delete frame and reloads the list. Any other
        /// code is ignored.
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
                    backgroundWorker.CancelAsync();

                    this.Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;

                    GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a worker thread, so UI work is left to the progress codes and the main-thread
        /// invoke. When nothing is selected, no progress is reported, so the overlay never appears
        /// and the list is not reloaded.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();

                if (selectPhotos.Count() > 0)

                {

                    backgroundWorker.ReportProgress(1);
                    foreach (invphoto photos in selectPhotos)
                    {
                        // Photos are deleted one by one. An exception stops the loop, leaves the
                        // photos after it undeleted, and progress code 2 is then reported from the catch.
                        sectionItemService.DeleteInspPhoto(inventoryId, photos.id);
                    }

                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                // The worker thread cannot touch the UI directly, so the error message is posted
                // to the main thread.
                Device.BeginInvokeOnMainThread(() => Common.DisplayErrorMessage(ex.Message));
                // Reporting code 2 on failure still restores the page and reloads, so photos
                // deleted before the error disappear from the list.
                backgroundWorker.ReportProgress(2);
            }
        }


        /// <summary>
        /// Flips the check-all icon and applies the new state to both selection flags of every
        /// photo. Unchecking all, or an empty list, hides the delete frame and the select-all
        /// strip.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {

                string Check = "icon_CheckAns.png";
                string UnCheck = "icon_UnCheckAns.png";

                // The "File: " prefix is removed so the icon path can be compared with the plain
                // file name.
                string imgsrc = imgCheckAll.Source.ToString().Replace("File: ", "");
                bool ischeck = false;

                if (imgsrc == Check)
                {
                    imgCheckAll.Source = UnCheck;
                    ischeck = false;

                }
                else
                {
                    imgCheckAll.Source = Check;
                    ischeck = true;
                }

                foreach (invphoto ph in invPhotos)
                {
                    ph._IsCheckPhoto = ischeck;
                    ph.IsCheckPhoto = ischeck;
                }



                int count = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", count);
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
        /// Forces a full garbage collection across all generations; the method releases no
        /// resources of its own.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
