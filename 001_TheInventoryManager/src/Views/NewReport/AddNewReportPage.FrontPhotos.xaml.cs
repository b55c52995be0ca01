/*
 * Handles the front-of-property photo section of the new report page: taking or picking photos,
 * stamping a taken date on them, storing them in the report tables, and showing them in a
 * five-column grid where they can be selected and deleted. Camera photos go through ProcessPhoto
 * or drawOnImage1, and both end in SavePhotos, which creates a room row and an item row when
 * needed and then inserts the photo row. GetImageByItemId rebuilds the grid from the stored
 * photos. The grid, the select-all handler and the delete flow share the invPhotos list, and its
 * check flags decide which photos are removed. Deletion runs on FOP_backgroundWorker: DoWork
 * deletes the checked rows and reports progress 1 before and 2 after, and ProgressChanged shows a
 * loading overlay on 1, then hides it and reloads the grid on 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Domain.Local;
using System.Threading.Tasks;
using TheInventoryManager.Utility;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.ComponentModel;
using TheInventoryManager.Views.Popup.Confirmation;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Services;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using Acr.UserDialogs;
using System.IO;
using System.Net.Http;
using TheInventoryManager.Views.Camera;
using System.Globalization;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage
    {
        /// <summary>
        /// Compresses the image, decodes it with SkiaSharp, draws the taken date in yellow, encodes
        /// the result as JPEG and hands those bytes to SavePhotos. When the StorePhotos setting is
        /// "1", the same bytes are also written through IMediaService. Errors are logged and shown
        /// instead of thrown, so a caller that awaits this always sees the task complete normally.
        /// </summary>
        public async Task drawOnImage1(byte[] imageBytes, string imagePath, bool isFOCPhoto, string photoType, DateTime? takenDate = null)
        {
            try
            {
                byte[] compressBytes = Common.CompressImage(imageBytes);
                // Decoding works on the compressed bytes, so the stamp is drawn at the compressed
                // image's pixel size and the original bytes are not used after this line.
                Stream sourceSt = new MemoryStream(compressBytes);
               
                using (SKManagedStream stream = new SKManagedStream(sourceSt))
                {
                    using (SKBitmap bitmap = SKBitmap.Decode(stream))
                    {
                       
                        // The canvas draws straight into the decoded bitmap, so the text becomes
                        // part of the pixels that are encoded further down.
                        SKCanvas canvas = new SKCanvas(bitmap);
                        // With right alignment, the x coordinate marks where the text ends. With x
                        // = width - 10 and y = height - 5, the stamp ends 10 pixels from the right
                        // edge and its baseline sits 5 pixels above the bottom edge.
                        SKPaint textPaint = new SKPaint
                        {
                            Style = SKPaintStyle.StrokeAndFill,
                            Color = new SKColor(255, 255, 0),
                            StrokeWidth = 0.6f,
                            TextSize = 15,
                            IsAntialias = true,
                            TextAlign = SKTextAlign.Right
                        };

                        DateTime? dateTaken = null;
                        if (!string.IsNullOrEmpty(imagePath))
                        {
                            // The file is read only when a path is given. With no path, dateTaken
                            // stays null unless the platform branch below sets it.
                            dateTaken = Common.GetTakenDateFromImage(imagePath);
                        }
                        // The platform check runs after the file lookup, so on Windows the passed
                        // takenDate replaces any date read from the file. On iOS the passed takenDate,
                        // or the current time when none is passed, is stamped, and on other platforms
                        // the file date stays.
                        if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            dateTaken = takenDate;
                        }
                        else if (Device.OS == TargetPlatform.iOS)
                        {
                            dateTaken = takenDate ?? DateTime.Now;
                        }

                        // With no date from any source the photo is stored without a stamp. The
                        // format writes a two-digit day, an abbreviated month, a four-digit year,
                        // a 12-hour hour and minutes.
                        if (dateTaken.HasValue)
                        {
                            canvas.DrawText(dateTaken.Value.ToString("dd MMM yyyy hh:mm"), bitmap.Width - 10, bitmap.Height - 5, textPaint);
                        }

                        Image img = new Image();
                        // Quality 100 keeps the stamped image at full JPEG quality. SavePhotos
                        // receives these stamped bytes, not the input bytes.
                        byte[] itemPhoto = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
                        SavePhotos(itemPhoto, isFOCPhoto, photoType);

                        // The device copy is made only when the setting row exists and its value
                        // is exactly "1". A missing row or any other value skips it.
                        settings setInv = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                        if (setInv != null && setInv.sValue == "1")
                        {
                            // The file name is the current time down to milliseconds in the form
                            // yyyyMMddHHmmssfff, which is 17 digits, so two saves in the same
                            // millisecond get the same name.
                            await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", itemPhoto);
                        }
                    }
                }
                
                return;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Synchronous version of the stamping step: PhotoProcessing.DrawTextOnImage does the
        /// drawing, and reading Result blocks the calling thread until that task finishes. The
        /// stamped bytes then go to SavePhotos. A failure inside the task surfaces at Result as an
        /// AggregateException, which is logged and shown like any other error.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, bool isFOCPhoto, string photoType, DateTime? takenDate =null)
        {
            try
            {
                Task<byte[]>  itemPhoto = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                SavePhotos(itemPhoto.Result, isFOCPhoto, photoType);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stores one photo under the current inventory. For "Report Type" reports it first makes
        /// sure a room row named after the photo type exists. It then finds or creates the invdata
        /// item the photo belongs to, and inserts an invphoto row that points at that item id.
        /// </summary>
        public void SavePhotos(Byte[] itemPhoto, bool isFCPhoto, string photoType)
        {
            try
            {
                // The room row is added only for this report type, and only when no room exists
                // yet for the photo type, so repeated saves do not add it twice.
                if (type == "Report Type" && reportService.GetInvRoomsCount(inventroyId, photoType) == 0)
                {
                    invrooms invrooms = new invrooms
                    {
                        InventoryID = inventroyId,
                        RoomLabel = photoType,
                        RoomName = photoType,
                        RoomOrder = 0
                    };

                    reportService.SaveInvRooms(invrooms);
                }

                // The candidate id for a new item is one more than the inventory-wide value
                // returned below. For example, a returned 4 gives 5. A null result stays null, and
                // GetValueOrDefault later turns it into 0.
                int? item_id = 0;
                item_id = reportService.GetItemIdByInventory(inventroyId);
                item_id = (item_id != null ? (item_id + 1) : item_id);

                // This second lookup is narrowed to the photo type, so it finds the item that
                // already holds photos of this type.
                var invdataItemId = reportService.GetItemIdByInventory(inventroyId, photoType);
                // A zero id for this photo type means no item row exists yet. Otherwise the photo
                // is linked to the existing item and the +1 id is discarded. Front cover photos
                // always go to the item 0 row, made here if it is missing.
                if (invdataItemId == 0 || isFCPhoto)
                {
                    // The placeholder item uses the photo type as both room name and label, so it
                    // lines up with the room row created above.
                    invdata randomInvdata = new invdata
                    {
                        AdditionalComments = "",
                        InventoryID = inventroyId,
                        RoomName = photoType,
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime((DateTime.Now), new CultureInfo("en-GB"))),
                        ItemName = "Photo",
                        item_id = isFCPhoto == true ? 0 : item_id.GetValueOrDefault(),
                        Notes = "",
                        Qty = 0,
                        RoomLabel = photoType,
                        SectionName = "General",
                        TypeName = "General"
                    };

                    // For front cover photos the item row is written only when no row with item id
                    // 0 exists yet, so several cover photos share one row. For other photos a new
                    // row is saved every time this branch runs.
                    if (isFCPhoto)
                    {
                        if (reportService.GetInvData(inventroyId, 0) == null)
                        {
                            reportService.SaveInvData(randomInvdata);
                        }
                    }
                    else
                    {
                        reportService.SaveInvData(randomInvdata);
                    }
                }
                else
                {
                    item_id = invdataItemId;
                }

                // The photo row uses item id 0 for cover photos. Otherwise it uses either the new
                // id or the existing item's id, as chosen above.
                invphoto invPhoto = new invphoto
                {
                    InventoryID = inventroyId,
                    item_id = isFCPhoto == true ? 0 : item_id,
                    itemPhoto = itemPhoto,
                };

                reportService.InsertItemPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Gives press feedback, stops if the report is exported, checks that a camera exists, then
        /// makes sure camera permission is granted. With permission it either opens the
        /// ReportCamera page or, when isUseCustomCamera is true, takes a photo with the media
        /// plugin, stores it through ProcessPhoto and reloads the grid.
        /// </summary>
        private async void BtnFOPCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The two ScaleTo calls grow the button by 10% over 100 ms and shrink it back.
                // Because both are awaited, the checks below start only after about 200 ms.
                await btnFOPCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnFOPCamera.ScaleTo(1, 100, Easing.Linear);

                // An exported report cannot be edited, so nothing is captured.
                if (isExported == true)
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                    return;
                }
                else
                {
                    // Camera and storage are requested together only when the camera is not
                    // already granted. The camera entry of the result replaces the stored status.
                    PermissionStatus cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        cameraStatus = (await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage }))[Permission.Camera];
                    }

                    // The status is read again instead of relying on the request result. If the
                    // camera is still not granted, a toast is shown on Android and iOS, the app
                    // settings are opened, and the handler ends.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
                    {
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }

                        CrossPermissions.Current.OpenAppSettings();
                        return;
                    }
                    else if (cameraStatus == PermissionStatus.Granted)
                    {
                        isRefresh = false;
                        if (!isUseCustomCamera)
                        {
                            // Removing underscores from Front_of_Property gives "Front of
                            // Property". The same string is the key for rooms, items and the grid
                            // lookup in this file.
                            ReportCamera cam = new ReportCamera(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), type, false);
                            Navigation.PushAsync(cam);
                            cam.isRefresh += (s1, e1) =>
                            {
                            };
                        }
                        else
                        {
                            MediaFile file = new MediaFile("", null, null, null, null);
                            // Photos come from the rear camera at the plugin's small size, with
                            // compression quality 100.
                            var mediaOptions = new StoreCameraMediaOptions
                            {
                                DefaultCamera = CameraDevice.Rear,
                                PhotoSize = PhotoSize.Small
                            ,
                                CompressionQuality = 100
                            };

                            MediaFile storeFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
                            if (storeFile != null)
                            {
                                // The stream comes from the plugin with its rotation applied, so
                                // the bytes copied below are the rotated image rather than the raw
                                // file.
                                var oglStream = storeFile.GetStreamWithImageRotatedForExternalStorage();
                                
                                byte[] photoBytes;
                                using (var memoryStream = new MemoryStream())
                                {
                                    oglStream.CopyTo(memoryStream);
                                    photoBytes = memoryStream.ToArray();
                                    file.Dispose();
                                }

                                // The current time is passed as the taken date for the stamping
                                // step in ProcessPhoto.
                                DateTime takenDate = DateTime.Now;
                                ProcessPhoto(photoBytes, storeFile.Path, false, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), takenDate);
                                // The grid is reloaded with isFCPhoto false, matching the flag the
                                // photo was just saved with, so the new photo appears straight
                                // away.
                                GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);

                                storeFile.Dispose();
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the second check reports granted but the status kept
                        // from the request does not.
                        Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void BtnFOPGallery_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnFOPGallery.ScaleTo(1.1, 100, Easing.Linear);
                await btnFOPGallery.ScaleTo(1, 100, Easing.Linear);

                // The gallery path uses the same photo type and cover flag as the camera path, so
                // picked photos land in the same grid.
                OpenGallary(PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Toggles the photo grid by comparing the button's current image with iconUp. The up icon
        /// collapses the grid. Any other image expands it and calls InsertRoom for the
        /// front-of-property room.
        /// </summary>
        private void btnFOPExpandCollups_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A file image source prints as "File: " followed by the file name, so removing
                // that prefix leaves a name that can be compared with iconUp.
                string img = btnFOPExpandCollups.Source.ToString().Replace("File: ", "");
                if (img == iconUp)
                {
                    btnFOPExpandCollups.Source = iconDown;
                    grdFOPPhotos.IsVisible = false;
                }
                else
                {
                    btnFOPExpandCollups.Source = iconUp;
                    grdFOPPhotos.IsVisible = true;
                    InsertRoom(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "));
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Loads the photos for the inventory and type into invPhotos and rebuilds the grid from
        /// scratch. It passes item id 0 for cover photos and -1 otherwise. Photo i goes to column i
        /// % 5 and row i / 5, so the seventh photo (i = 6) lands at column 1, row 1. Its checkbox
        /// shares that cell and sits at the top-left over the image.
        /// </summary>
        public async void GetImageByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            // invPhotos is replaced on every call, so the check states shown come from the freshly
            // loaded rows.
            invPhotos = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
            grdFOPPhotos.Children.Clear();
            grdFOPPhotos.RowDefinitions.Clear();
            if (invPhotos.Count > 0)
            {
                int rowCont = invPhotos.Count / 5;
                rowCont = rowCont + 5;
                // Builds rowCont - 1 rows of 170 units, which is more than the photos need: 7
                // photos give 7 / 5 = 1, plus 5 is 6, so 5 rows are added. The old rows, images
                // and checkboxes were cleared above, so a refresh shows only the stored photos.
                for (int i = 0; i < rowCont - 1; i++) //i means Grid row
                {
                    RowDefinition rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(170);
                    grdFOPPhotos.RowDefinitions.Add(rowDef);
                }
                for (int i = 0; i < invPhotos.Count; i++)
                {
                    // Each lambda needs its own copy of the index. The for-loop variable is shared
                    // and would equal Count by the time a handler runs.
                    int index = i;

                    Image imgPhoto = new Image
                    {
                        HeightRequest = 150,
                        WidthRequest = 150,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                    };

                    CheckBox chkImageDelete = new CheckBox
                    {
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        HeightRequest = 30,
                        WidthRequest = 30
                    };

                    byte[] bytes1 = invPhotos[i].itemPhoto;
                    var decompressedBytes = DecompressImage(bytes1);
                    // The factory creates a new stream each time the image source is read, so the
                    // source can be loaded more than once from the captured bytes.
                    var image = ImageSource.FromStream(() => new MemoryStream(decompressedBytes));
                    imgPhoto.Source = image;

                    var aggTapGridFrame = new TapGestureRecognizer();
                    // Tapping a thumbnail opens a full-size page built from the same image source.
                    aggTapGridFrame.Tapped += (s1, e1) =>
                    {

                        FullSizeImage image1 = new FullSizeImage(imgPhoto.Source);
                        Navigation.PushAsync(image1);
                    };
                    imgPhoto.GestureRecognizers.Add(aggTapGridFrame);

                    chkImageDelete.IsChecked = invPhotos[i]._IsCheckPhoto;
                    // Both flags are read from the loaded row, and this second assignment decides
                    // the box's starting state. The handler is attached afterwards, so setting it
                    // here does not run the selection logic.
                    chkImageDelete.IsChecked = invPhotos[i].IsCheckPhoto;

                    // Keeps both flags of this photo in step with its box, then recounts the
                    // selected photos across the whole list. A count above zero shows the delete
                    // frame with the count in both labels, along with the select-all control. Zero
                    // hides them.
                    chkImageDelete.CheckedChanged += (s, e) =>
                    {
                        if (s.GetType() == typeof(CheckBox))
                        {
                            CheckBox chkObj = (CheckBox)s;
                            if (chkObj.IsChecked)
                            {
                                invPhotos[index]._IsCheckPhoto = true;
                                invPhotos[index].IsCheckPhoto = true;
                            }
                            else
                            {
                                invPhotos[index]._IsCheckPhoto = false;
                                invPhotos[index].IsCheckPhoto = false;
                            }
                        }
                        
                        var count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                        if (count > 0)
                        {
                            frmDeletePhoto.IsVisible = true;
                            lblPhotoCount.Text = string.Format("Delete ({0})", count);
                            lblMovePhotos.Text = string.Format("Move Photos ({0})", count);

                            stkSelectAll.IsVisible = true;
                        }
                        else
                        {
                            frmDeletePhoto.IsVisible = false;
                            stkSelectAll.IsVisible = false;
                        }
                    };

                    // The image and its checkbox are added to the same cell, using the column and
                    // row worked out from i.
                    grdFOPPhotos.Children.Add(imgPhoto, i % 5, i / 5);
                    grdFOPPhotos.Children.Add(chkImageDelete, i % 5, i / 5);
                }
            }
        }

        private void BtnFOPInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                isRefresh = false;
                // Opens the initial-report photo page for this inventory with the
                // front-of-property type and the cover flag off. A check-in id that cannot be
                // converted to an int ends in the catch below.
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(originalCheckInId), 0, InnitialPhotoPage.PropertyDetails.ToString(), inventroyId, null, null, null, null,photoType: PhotoEnum.Front_of_Property.ToString().Replace("_", " "), isFCPhoto: false));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Flips imgCheckAll, then sets both check flags of every loaded photo to the new state.
        /// The visibility of the delete frame follows the same count rule as the checkbox handler,
        /// so unchecking all hides it.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                var isCheck = false;
                if (imgCheckAll.IsChecked == true)
                {
                    imgCheckAll.IsChecked = isCheck = false;
                }
                else
                {
                    imgCheckAll.IsChecked = isCheck = true;
                }

                foreach (var item in invPhotos)
                {
                    item._IsCheckPhoto = isCheck;
                    item.IsCheckPhoto = isCheck;
                }

                var count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;

                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", count);
                    lblMovePhotos.Text = string.Format("Move Photos ({0})", count);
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
        /// Collects the photos whose IsCheckPhoto is true and shows a confirmation popup with their
        /// count added to the message. The popup passes its answer as the sender. Only a true
        /// answer with at least one selected photo starts the worker, and the worker reads
        /// invPhotos again when it runs.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                List<invphoto> selectPhotos = new List<invphoto>();

                selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();

                DeleteConfirmationPopupPage deletePopup = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count.ToString() + " photo?", null);
                PopupNavigation.PushAsync(deletePopup);
                deletePopup.isRefresh += (se, ev) =>
                {
                    if (Convert.ToBoolean(se))
                    {
                        if (selectPhotos.Count() > 0)
                        {
                            FOP_backgroundWorker.RunWorkerAsync();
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

        private void FOP_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Completion only requests cancellation. No result or error from the worker is
                // read here.
                FOP_backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread and uses the progress value as a stage signal. On 1 it shows the
        /// overlay and disables the page. On 2 it waits 500 ms, hides the overlay, re-enables the
        /// page, hides the selection controls and reloads the grid. Any other value is ignored.
        /// </summary>
        private async void FOP_backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                    return;
                }

                if (e.ProgressPercentage == 2)
                {
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    FOP_backgroundWorker.CancelAsync();

                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    // Reloading rebuilds invPhotos from storage, so deleted photos and their check
                    // states are gone from both the list and the grid.
                    GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                    return;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs off the UI thread. Unless cancellation is pending, it deletes every checked photo
        /// by id and reports 1 before the deletions and 2 after them. With nothing checked it
        /// reports nothing, so the overlay never appears.
        /// </summary>
        private void FOP_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (FOP_backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    var chkList = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                    if (chkList.Count() > 0)
                    {
                        FOP_backgroundWorker.ReportProgress(1);
                        foreach (var item in chkList)
                        {
                            // Each row is deleted on its own. If one fails, the catch below runs,
                            // and the rows that come after it in the list are not deleted.
                            reportService.DeleteInvPhotoById(inventroyId, item.id);
                        }

                        FOP_backgroundWorker.ReportProgress(2);
                    }

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // This runs on the worker thread, so the overlay is ended through progress 2 and
                // the error message is shown on the UI thread.
                FOP_backgroundWorker.ReportProgress(2);
                Device.BeginInvokeOnMainThread(() => Common.DisplayErrorMessage(ex.Message));
            }
        }
    }
}
