/*
 * Code-behind for a page that collects meter cupboard photos for one inventory report: it captures
 * or picks images, stores them through the report service, shows them in a selectable list,
 * deletes selections and opens a per-photo popup for upload. A camera shot goes from OpenCamera to
 * DrawOnImage, which puts a display-sized image in imgcanvasBackground and invalidates the canvas.
 * The next paint pass stamps the current time, saves the snapshot and reloads the list. Gallery
 * picks on Windows go straight to ProcessPhoto instead. Selection lives in flags on the invphoto
 * items in invPhotos, and a BackgroundWorker deletes the selected rows off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.NewReport;
using Dropbox.Api;
using Dropbox.Api.Files;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TheInventoryManager.Extention;
using TheInventoryManager.DependencyServices;
using SkiaSharp;
using Xamarin.Essentials;
using System.ComponentModel;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterPhotoPage : ContentPage, IDisposable
    {
        #region  events and function     

        /// <summary>
        /// Collects photos from the device gallery. On Android and iOS it only asks the platform
        /// media service to open the gallery with null arguments and does no further work here. On
        /// Windows the service returns the picked images, which are then stored one at a time in
        /// list order before the list is reloaded once.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                // Starts empty, so if no branch fills it nothing is processed.
                List<ImageDetails> users = new List<ImageDetails>();
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery(null, null);
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..", null);
                    List<ImageDetails> pickedData = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // An empty pick, for example a cancelled dialog, skips storing and reloading.
                    // The finally block still hides the loading dialog.
                    if (pickedData.Count() > 0)
                    {
                        users = pickedData.ToList();
                        foreach (var item in users)
                        {
                            // Awaiting each call stores the photos one after another, so their
                            // item ids and index numbers come from successive max lookups rather
                            // than from parallel ones.
                            await ProcessPhoto(item.image, item.imgPath, item.takenDate);
                        }
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                    }
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Takes one photo with the rear camera and sends its bytes to DrawOnImage. The stored,
        /// time-stamped copy is produced later, when the canvas paints.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                // Placeholder value; TakePhotoAsync replaces it below.
                MediaFile file = new MediaFile("", null, null, null, null);
                // With no usable camera the user is told and the method returns before any loading
                // dialog is shown.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                    return;
                }
                // Small size at full JPEG quality and not saved to the album, so the only copy
                // kept is the one this page stores.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 100,
                });
                // A cancelled capture returns null and the method ends without showing the canvas.
                if (file != null)
                {
                    // Shows the loading dialog and waits five seconds before the canvas is shown.
                    UserDialogs.Instance.ShowLoading("Loading...", null);
                    await Task.Delay(5000);
                    // The canvas is made visible before DrawOnImage invalidates it, so the view
                    // that will render and save the stamped image is on screen.
                    CaptureimageCanvas.IsVisible = true;
                    var imgByte = Common.MediaFileToByte(file);
                    await DrawOnImage(imgByte);
                    isRefresh = false;
                    // The media file is released only after its bytes have been copied into
                    // imgByte.
                    file.Dispose();
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Decodes the photo bytes, stretches the bitmap to the main display's pixel size and
        /// stores the result in imgcanvasBackground for the paint handler. The aspect ratio is not
        /// kept. For example, a 640x480 photo on a 1080x1920 display becomes a 1080x1920 image.
        /// </summary>
        public async Task DrawOnImage(byte[] imgBytes)
        {
            SKBitmap orgimgBackground = SKBitmap.Decode(imgBytes);
            try
            {
                using (SKManagedStream skStream = new SKManagedStream(new MemoryStream(imgBytes)))
                {
                    using (SKBitmap img = SKBitmap.Decode(skStream))
                    {
                        // Keeps the decoded image's colour and alpha settings and replaces only
                        // the width and height.
                        SKImageInfo originalInfo = img.Info;
                        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                        originalInfo.Width = Convert.ToInt32(mainDisplayInfo.Width);
                        originalInfo.Height = Convert.ToInt32(mainDisplayInfo.Height);
                        orgimgBackground = img.Resize(originalInfo, SKBitmapResizeMethod.Box);
                        imgcanvasBackground = SKImage.FromBitmap(orgimgBackground);
                        // Requests a repaint. CaptureimageCanvas_PaintSurface then draws
                        // imgcanvasBackground and saves it.
                        CaptureimageCanvas.InvalidateSurface();
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are only logged here and the user is not shown a message.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                var msg = exp.Message;
            }
        }

        /// <summary>
        /// Runs on every repaint but does work only while imgcanvasBackground is set. In that case
        /// it draws the image at the top left and stamps the current time on it. It then snapshots
        /// the whole surface, saves it, clears the field, hides the canvas and reloads the list.
        /// Clearing the field is what keeps later repaints from saving the same photo again.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0));
                    SKPaint paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };

                    // With right alignment the text ends 50 px left of the image's right edge,
                    // with its baseline 20 px from the top. On a 1080 px wide image the text ends
                    // at x = 1030. The time is shown as day, short month name, four-digit year and
                    // 12-hour time without seconds.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), (imgcanvasBackground.Width - 50), 20, paint);

                    // The snapshot covers the whole canvas surface, so the saved image has the
                    // surface size, not the bitmap size.
                    byte[] dataWithDate = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(dataWithDate);
                    imgcanvasBackground = null;

                    CaptureimageCanvas.IsVisible = false;
                    canvas.Clear();

                    GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                    // When the StorePhotos setting is "1", the stamped bytes are also written
                    // through the media service into a "TimPhotos" folder. The file name is a
                    // timestamp down to milliseconds. A missing setting or any other value skips
                    // this step.
                    settings settingData = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    if (settingData != null)
                    {
                        if (settingData.sValue == "1")
                        {
                            await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", dataWithDate);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Toggles a photo's tick icon and its IsCheck value, then shows or hides the delete bar by
        /// how many photos have IsCheck set to the tick icon. For example, ticking a second photo
        /// of three shows "Delete (2)".
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                string Check = "icon_CheckAns.png";
                string Uncheck = "icon_UnCheckWhite.png";
                var stkLayout = (StackLayout)sender;
                invphoto objReportQuestion = stkLayout.BindingContext as invphoto;
                var imgsource = stkLayout.Children[0] as Image;
                // An image source built from a file name prints as "File: name". Stripping that
                // prefix lets the comparison work on the bare file name.
                if (imgsource.Source.ToString().Replace("File: ", "") == Check)
                {
                    imgsource.Source = Uncheck;
                    objReportQuestion.IsCheck = Uncheck;
                }
                else
                {
                    imgsource.Source = Check;
                    objReportQuestion.IsCheck = Check;
                }
                int intCount = invPhotos.Where(r => r.IsCheck == Check).ToList().Count();
                if (intCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = "Delete (" + intCount + ")";
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Pulses the delete button, then asks for confirmation before deleting. Deletion runs in
        /// the background worker, which reads the selection again from invPhotos when it starts.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                // This snapshot of the selected photos is used only for the count shown in the
                // popup and for the non-empty check in the callback.
                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                DeleteConfirmationPopupPage deletePopPage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?", null);
                PopupNavigation.PushAsync(deletePopPage);
                // The popup reports its answer through the sender. Only a value that converts to
                // true, together with at least one selected photo, starts the worker.
                deletePopPage.isRefresh += (sen, eve) =>
                {
                    if (Convert.ToBoolean(sen) == true)
                    {
                        if (selectPhotos.Count() > 0)
                        {
                            backgroundWorker.RunWorkerAsync();
                        }
                    }
                };
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Stores one image as a new invphoto row for the current inventory and section type, then
        /// notifies every registered callback in _actionRef. Rows whose Base64 conversion returns
        /// null are not stored.
        /// </summary>
        public async Task ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                string photoImage = Common.ByteArrayToBase64String(imageBytes);
                if (photoImage != null)
                {
                    var img = new invphoto();
                    img.inventoryTable_id = inventoryId;
                    img.itemPhoto = imageBytes;
                    img.item_type = typeName.ToString();
                    // The item id and the index number are both looked up from the current
                    // maximums in the report service before the insert. The index is looked up for
                    // the "photo" type across the inventory, not for this section's type.
                    img.item_id = reportService.GetMaxItemId(img.item_type, inventoryId);

                    img.indexNo = reportService.GetMaxIndexNo("photo", inventoryId);

                    img.tenantName = ResourceMessage.tims;
                    img.dateCreated = DateTime.Now;
                    // The taken date is set only for gallery picks that carry one. Other rows
                    // leave dateTakenPhoto unset and rely on dateCreated.
                    if (takenDate != null)
                        img.dateTakenPhoto = takenDate;
                    reportService.InsertBinData(img);

                    foreach (var itemphoto in _actionRef)
                    {
                        // Each callback receives whatever id the insert leaves on img, together
                        // with its item type.
                        itemphoto(img.id, img.item_type);
                    }
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
            finally
            {
                // Hides the loading dialog after every call, whether the photo was stored or not.
                UserDialogs.Instance.HideLoading();
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// A long press puts a photo into selection mode. It marks the photo, shows its selection
        /// overlay, refreshes the delete bar count and sets the select-all icon to ticked only when
        /// no photo is left unselected.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid stkLayout = (ExtGrid)sender;
                // Depends on the item template: the first child of the grid is a Frame whose
                // content is a Grid, and that Grid's second child is the overlay StackLayout. If
                // the template changes, this cast fails or returns null.
                StackLayout strEdit = (((sender as ExtGrid).Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                invphoto objReportQuestion = stkLayout.BindingContext as invphoto;
                objReportQuestion._IsCheckPhoto = true;
                strEdit.IsVisible = objReportQuestion._IsCheckPhoto;
                int intCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (intCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = "Delete (" + intCount + ")";
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                if (invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count() > 0)
                {
                    imgCheckAll.Source = "icon_UnCheckAns.png";
                }
                else
                {
                    imgCheckAll.Source = "icon_CheckAns.png";
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Behaves in one of two ways. While any photo is selected, a tap toggles that photo's
        /// selection and refreshes the delete bar and select-all icon as a long press does.
        /// Otherwise the tap opens the photo popup, unless the report has been exported.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                int intCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (intCount > 0)
                {
                    ExtGrid stkLayout = (ExtGrid)sender;
                    StackLayout strEdit = (((sender as ExtGrid).Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                    invphoto objReportQuestion = stkLayout.BindingContext as invphoto;
                    if (objReportQuestion._IsCheckPhoto)
                    {
                        objReportQuestion._IsCheckPhoto = false;
                        strEdit.IsVisible = false;
                    }
                    else
                    {
                        objReportQuestion._IsCheckPhoto = true;
                        strEdit.IsVisible = true;
                    }
                    intCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                    if (intCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = "Delete (" + intCount + ")";
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    if (invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count() > 0)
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
                    ExtGrid stkLayout = (ExtGrid)sender;
                    invphoto objPhoto = stkLayout.BindingContext as invphoto;
                    if (!isExported)
                    {
                        // A row without image bytes cannot be shown in the popup, so the user gets
                        // an info message and the method returns.
                        if (objPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        MeterPhotoPopuppPage report = new MeterPhotoPopuppPage(objPhoto.InventoryID, objPhoto.item_id, objPhoto.itemPhoto, typeName, objPhoto.id, objPhoto.indexNo, "Meter Cupboard", "Meter Details");
                        // The popup reports an action through the sender text. "Dropbox" uploads
                        // the bytes it returns, "Remove" only reloads the list, and any other text
                        // is ignored.
                        report.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                if (s1.ToString() == "Dropbox")
                                {
                                    UserDialogs.Instance.ShowLoading("Uploading...", null);
                                    // Returning here still runs the finally block below, so the
                                    // uploading dialog is closed.
                                    if (!Common.isInternetConnected(this)) { Common.DisplayInfoMessage(ResourceMessage.checkIntenet); return; }
                                    byte[] tmpBytes = (e1 as EventPara).dropboxImage;
                                    settings isSelectToken = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (isSelectToken != null)
                                    {
                                        using (var dbx = new DropboxClient(isSelectToken.sValue))
                                        {
                                            Stream fileStream = new MemoryStream(tmpBytes);
                                            // Each upload goes under /Inventory with a new GUID
                                            // name, so overwrite mode replaces nothing in practice
                                            // and every upload adds a new file.
                                            var updated = await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", Dropbox.Api.Files.WriteMode.Overwrite.Instance, false, body: fileStream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                                        }
                                    }
                                    else
                                    {
                                        // Without a stored Dropbox token the user is sent to the
                                        // Dropbox page with the image and its ids. The list is
                                        // reloaded as soon as that navigation has been pushed.
                                        await Navigation.PushAsync(new UploadDropBoxPage(tmpBytes, objPhoto.id, objPhoto.InventoryID));
                                        GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                                    }
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                                }
                            }
                            catch (Exception exp)
                            {
                                Common.DisplayErrorMessage(exp.Message);
                                UserDialogs.Instance.HideLoading();
                            }
                            finally { UserDialogs.Instance.HideLoading(); }
                        };
                        PopupNavigation.PushAsync(report);
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    }
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Opens the initial report photo page for the meters section. The button's ClassId must
        /// hold an integer, otherwise Convert throws and the error is logged and shown.
        /// </summary>
        private void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(btnInitialReportPhoto.ClassId), 0, InnitialPhotoPage.MetersDetails.ToString(), inventoryId, "Meter Cupboard", sectionName, typeName, null, null, false));
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        /// <summary>
        /// Sets isUseCustomCamera to true only when the UseCustomCamera setting is "1", and to
        /// false for any other value. If the setting is missing, the current value stays as it is.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                settings setting = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.UseCustomCamera.ToString());
                if (setting != null)
                {
                    isUseCustomCamera = setting.sValue == "1" ? true : false;
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }

        public void Dispose()
        {
            // Forces a full, blocking garbage collection across all generations rather than
            // releasing any resources of its own.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion

        #region Background Worker

        /// <summary>
        /// Requests cancellation on the worker once a run has finished. Completion itself needs no
        /// other handling here.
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
        /// Reacts to the two progress codes sent by BackgroundWorker_DoWork. Code 1 shows the
        /// loading overlay and disables the page. Code 2 waits half a second, restores the page,
        /// hides the delete and select-all bars and reloads the photos.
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
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;

                    GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs off the UI thread and deletes every photo whose IsCheckPhoto is set at the moment
        /// it runs. It reports 1 before starting and 2 after the last delete. Code 2 is also sent
        /// on failure so the overlay is cleared.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A run started after a cancellation request ends at once without reporting any
                // progress.
                if ((backgroundWorker.CancellationPending == true))
                {
                    e.Cancel = true;
                    return;
                }
                backgroundWorker.ReportProgress(1);
                List<invphoto> intResult = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (intResult.Count() > 0)
                {
                    foreach (invphoto data in intResult)
                    {
                        reportService.DeleteInvPhotoById(inventoryId, data.id);
                    }
                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                backgroundWorker.ReportProgress(2);
            }
        }

        /// <summary>
        /// Flips the select-all icon and applies the new state to both selection flags of every
        /// photo. Because of that, the selection overlays, the delete bar and the deletion query
        /// all agree afterwards. With five photos and all selected, the bar shows "Delete (5)".
        /// Unselecting all hides the bar.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                string Check = "icon_CheckAns.png";
                string Uncheck = "icon_UnCheckAns.png";
                bool isCheck = false;
                string SelectImg = imgCheckAll.Source.ToString().Replace("File: ", "");
                if (SelectImg == Check)
                {
                    imgCheckAll.Source = Uncheck;
                    isCheck = false;
                }
                else
                {
                    imgCheckAll.Source = Check;
                    isCheck = true;
                }
                foreach (invphoto item in invPhotos)
                {
                    item._IsCheckPhoto = isCheck;
                    item.IsCheckPhoto = isCheck;
                }
                int intCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (intCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    stkSelectAll.IsVisible = true;
                    lblPhotoCount.Text = "Delete (" + intCount + ")";
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception exp)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + exp.ToString());
                Common.DisplayErrorMessage(exp.Message);
            }
        }



        #endregion
    }
}
