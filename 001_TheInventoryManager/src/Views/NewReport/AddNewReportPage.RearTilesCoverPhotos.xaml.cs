/*
 * Handles the rear-of-property and front-cover photo sections of the new-report page. For rear
 * photos, a tap toggles a photo's selection whenever any photo is already checked; otherwise it
 * opens a preview popup whose callback can move the photo to an item, upload it to Dropbox or
 * refresh after removal. A long press starts selection, and select-all checks or clears every rear
 * photo. For the front cover, photos come from the camera or the gallery and are laid out three
 * per row in a fixed-size grid. Checked front-cover photos are deleted on a BackgroundWorker that
 * reports progress code 1 to show a blocking overlay and code 2 to hide it and reload the grid.
 * The handlers share the page's photo collections, inventroyId and the isExported flag, which
 * blocks editing.
 */
using TheInventoryManager.DependencyServices;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Xamarin.Forms;
using TheInventoryManager.Utility;
using TheInventoryManager.Services;
using TheInventoryManager.Resource;
using Xamarin.Essentials;
using System.ComponentModel;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using static TheInventoryManager.Services.ReportService;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Domain;
using Dropbox.Api;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.NewReport;
using TheInventoryManager.Views.Camera;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage, IDisposable
    {
        #region Function
        private void BtnROPImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                // Selection mode counts as active when at least one rear photo is checked. In that
                // mode a tap toggles the tapped photo instead of opening the preview.
                var checkPhotoCount = invROPPhotos.ToList().Where(r => r._IsCheckPhoto == true).Count();
                if (checkPhotoCount > 0)
                {
                    var selectionView = (ExtGrid)sender;
                    // The check overlay is taken as the second child of the Grid inside the photo
                    // view's first Frame. If the photo view layout changes, a cast yields null and
                    // the outer catch logs the resulting exception.
                    var stklaout = ((((selectionView.Children.FirstOrDefault() as Frame).Content as Grid).Children[1]) as StackLayout);
                    var selectedPhoto = (invphoto)selectionView.BindingContext;
                    if (selectedPhoto._IsCheckPhoto == true)
                    {
                        selectedPhoto._IsCheckPhoto = false;
                        stklaout.IsVisible = false;
                    }
                    else
                    {
                        selectedPhoto._IsCheckPhoto = true;
                        stklaout.IsVisible = true;
                    }
                    // The count is taken again after the toggle. Unchecking the last selected
                    // photo gives zero, which hides the delete/move bar and ends selection mode.
                    checkPhotoCount = invROPPhotos.ToList().Where(r => r._IsCheckPhoto == true).Count();
                    if (checkPhotoCount > 0)
                    {
                        frmROPDeletePhoto.IsVisible = true;
                        // The count appears in both action labels. For example, two checked photos
                        // show "Delete (2)" and "Move Photos (2)".
                        lblROPPhotoCount.Text = String.Format("Delete ({0})", checkPhotoCount);
                        lblROPMovePhotos.Text = String.Format("Move Photos ({0})", checkPhotoCount);
                        stkROPSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmROPDeletePhoto.IsVisible = false;
                        stkROPSelectAll.IsVisible = false;
                    }
                    // The select-all box is checked only when no photo is left unchecked. For
                    // example, three photos with two checked leave it cleared.
                    if (invROPPhotos.ToList().Where(r => r._IsCheckPhoto == false).Count() > 0)
                    {
                        imgROPCheckAll.IsChecked = false;
                    }
                    else
                    {
                        imgROPCheckAll.IsChecked = true;
                    }
                }
                else
                {
                    var selectionView = (ExtGrid)sender;
                    var selectedPhoto = (invphoto)selectionView.BindingContext;
                    // Exported reports are read-only, so only the info message is shown and no
                    // preview opens.
                    if (!isExported)
                    {
                        if (selectedPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        // The section name is built from the enum by replacing underscores with
                        // spaces, so Rear_of_Property becomes "Rear of Property". Every photo
                        // query and save in this file uses the same conversion.
                        ReportPhotoPopupPage previewPhotoPopupPage = new ReportPhotoPopupPage(selectedPhoto.InventoryID, selectedPhoto.item_id, selectedPhoto.itemPhoto, selectedPhoto.id, selectedPhoto.indexNo, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                        previewPhotoPopupPage.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                // The popup reports its outcome through the sender. An int is the
                                // id of a photo to move to an item, the string "Dropbox" asks for
                                // an upload, and "Remove" asks only for a refresh.
                                if (s1 is int)
                                {
                                    int photoItemId = (int)s1;
                                    MoveItemPhotosPopup moveItemPhotosPopup = new MoveItemPhotosPopup(inventroyId, false);
                                    moveItemPhotosPopup.Refresh += async (s, args) =>
                                    {
                                        try
                                        {
                                            // The short delay after showing the loader gives it a
                                            // chance to render before the synchronous database
                                            // update and grid rebuilds run on the UI thread.
                                            UserDialogs.Instance.ShowLoading("Loading..");
                                            await Task.Delay(300);
                                            var item = s as invdata;
                                            // The photo is reassigned only when an item with a
                                            // positive id was chosen. Either way both sections are
                                            // reloaded, so the moved photo disappears from the
                                            // rear grid.
                                            if (item != null && item.item_id > 0)
                                            {
                                                sectionItemService.UpdateInvPhotoItemIDById(item.item_id, photoItemId, inventroyId);
                                            }
                                            GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                                            GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                                            UserDialogs.Instance.HideLoading();
                                        }
                                        catch (Exception ex)
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                            Common.DisplayErrorMessage(ex.Message);
                                        }
                                    };
                                    PopupNavigation.PushAsync(moveItemPhotosPopup);
                                }
                                else if (s1.ToString() == "Dropbox")
                                {
                                    // On a failed connection check the handler returns without
                                    // hiding the loader here. The finally block below hides it on
                                    // every exit path.
                                    UserDialogs.Instance.ShowLoading("Uploading...");
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    byte[] imageData = (e1 as EventPara).dropboxImage;
                                    // A stored Dropbox token allows a direct upload. Without one
                                    // the user is sent to the Dropbox upload page with the image
                                    // bytes and the photo's ids.
                                    var settings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (settings != null)
                                    {
                                        using (var dbx = new DropboxClient(settings.sValue))
                                        {
                                            Stream mem = new MemoryStream(imageData);
                                            // Each upload gets a fresh GUID file name under
                                            // /Inventory, so the Overwrite mode never replaces an
                                            // earlier upload in practice.
                                            var updated = await dbx.Files.UploadAsync(
                            "/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg",
                            Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                            body: mem
                        );
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                                        }
                                    }
                                    else
                                    {
                                        Navigation.PushAsync(new UploadDropBoxPage(imageData, selectedPhoto.id, selectedPhoto.InventoryID));
                                        GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                                    }
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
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
                        // The push is not awaited. The rest of the flow runs inside the isRefresh
                        // callback when the popup raises it.
                        PopupNavigation.PushAsync(previewPhotoPopupPage);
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
        /// A long press always checks the photo, whatever its previous state, and then updates the
        /// delete/move bar and the select-all box in the same way as the tap handler.
        /// </summary>
        private void BtnROPImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                var selectionView = (ExtGrid)sender;
                var stklaout = ((((selectionView.Children.FirstOrDefault() as Frame).Content as Grid).Children[1]) as StackLayout);
                var selectedPhoto = (invphoto)selectionView.BindingContext;
                selectedPhoto._IsCheckPhoto = true;
                stklaout.IsVisible = selectedPhoto._IsCheckPhoto;
                var checkPhotoCount = invROPPhotos.ToList().Where(r => r._IsCheckPhoto == true).Count();
                if (checkPhotoCount > 0)
                {
                    frmROPDeletePhoto.IsVisible = true;
                    lblROPPhotoCount.Text = String.Format("Delete ({0})", checkPhotoCount);
                    lblROPMovePhotos.Text = String.Format("Move Photos ({0})", checkPhotoCount);
                    stkROPSelectAll.IsVisible = true;
                }
                else
                {
                    frmROPDeletePhoto.IsVisible = false;
                    stkROPSelectAll.IsVisible = false;
                }
                if (invROPPhotos.ToList().Where(r => r._IsCheckPhoto == false).Count() > 0)
                {
                    imgROPCheckAll.IsChecked = false;
                }
                else
                {
                    imgROPCheckAll.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// The select-all box's current state is inverted, and the new value is applied to every
        /// rear photo.
        /// </summary>
        private void btnROPSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool isCheck = false;
                if (imgROPCheckAll.IsChecked)
                {
                    imgROPCheckAll.IsChecked = isCheck = false;
                }
                else
                {
                    imgROPCheckAll.IsChecked = isCheck = true;
                }
                foreach (var item in invROPPhotos)
                {
                    // Both _IsCheckPhoto and IsCheckPhoto are set here, because the loop does not
                    // touch each photo's overlay directly. The tap and long-press handlers set
                    // only _IsCheckPhoto and show or hide the overlay themselves.
                    item._IsCheckPhoto = isCheck;
                    item.IsCheckPhoto = isCheck;
                }
                // After selecting all, the count equals the number of rear photos. After clearing
                // all, it is zero and the action bar is hidden.
                var checkPhotoCount = invROPPhotos.ToList().Where(r => r._IsCheckPhoto == true).Count();
                if (checkPhotoCount > 0)
                {
                    frmROPDeletePhoto.IsVisible = true;
                    lblROPPhotoCount.Text = String.Format("Delete ({0})", checkPhotoCount);
                    lblROPMovePhotos.Text = String.Format("Move Photos ({0})", checkPhotoCount);
                    stkROPSelectAll.IsVisible = true;
                }
                else
                {
                    frmROPDeletePhoto.IsVisible = false;
                    stkROPSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Takes a front-cover photo after checking camera permission. Exported reports only get an
        /// info message.
        /// </summary>
        private async void BtnFCPCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button grows to 110% for 100 ms and returns to normal size as tap feedback.
                // Both animations are awaited before any permission prompt appears.
                await btnFCPCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnFCPCamera.ScaleTo(1, 100, Easing.Linear);
                if (!isExported)
                {
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        // Camera and storage permissions are requested together, and only the
                        // camera result is kept for the decision below.
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                        cameraStatus = results[Permission.Camera];
                    }
                    // The status is read again after the request. If the camera is still not
                    // granted, a toast is shown on Android and iOS, the app settings open and the
                    // handler stops.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
                    {
                        if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }
                        CrossPermissions.Current.OpenAppSettings();
                        return;
                    }
                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        // isRefresh is cleared before leaving for the camera.
                        isRefresh = false;
                        // When isUseCustomCamera is false, the ReportCamera page is pushed for the
                        // front-cover section. Otherwise the media plugin's camera takes a single
                        // photo inline.
                        if (!isUseCustomCamera)
                        {
                            ReportCamera reportCamera = new ReportCamera(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), type, true);
                            Navigation.PushAsync(reportCamera);
                            reportCamera.isRefresh += (s1, e1) =>
                            {
                            };
                        }
                        else
                        {
                            MediaFile file = new MediaFile("", null, null, null, null);
                            // Uses the rear camera at small size with no extra compression
                            // (quality 100). The result is null when the user cancels, and then
                            // nothing is saved.
                            var results = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                DefaultCamera = CameraDevice.Rear,
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 100
                            });
                            if (results != null)
                            {
                                byte[] mediaData;
                                // The plugin stream returns the image rotated according to its
                                // orientation metadata, so the saved bytes display upright.
                                using (var stream = results.GetStreamWithImageRotatedForExternalStorage())
                                using (var ms = new MemoryStream())
                                {
                                    stream.CopyTo(ms);
                                    mediaData = ms.ToArray();
                                    file.Dispose();
                                }
                                DateTime? date = DateTime.Now;
                                // The photo is saved with the current local time, and then the
                                // front-cover grid is reloaded so the new photo appears.
                                ProcessPhoto(mediaData, results.Path, true, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), date);
                                GetFCPImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
                                results.Dispose();
                            }
                        }
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Toggles the front-cover grid between shown and hidden, using the arrow icon to tell the
        /// current state.
        /// </summary>
        private void BtnFCPExpandCollups_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A file image source's ToString starts with "File: ", so that prefix is removed
                // before the path is compared with iconUp.
                string source = btnFCPExpandCollups.Source.ToString().Replace("File: ", "");
                if (source == iconUp)
                {
                    btnFCPExpandCollups.Source = iconDown;
                    grdFCPPhotos.IsVisible = false;
                }
                else
                {
                    btnFCPExpandCollups.Source = iconUp;
                    grdFCPPhotos.IsVisible = true;
                    // InsertRoom runs only when the section is expanded, not when it is collapsed.
                    InsertRoom(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "));
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private async void BtnFCPGallery_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnFCPGallery.ScaleTo(1.1, 100, Easing.Linear);
                await btnFCPGallery.ScaleTo(1, 100, Easing.Linear);
                OpenGallary(PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the front-cover grid from the stored photos. It is async void, so callers
        /// continue before the grid is filled.
        /// </summary>
        public async void GetFCPImageByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                await Task.Delay(200);

                List<invphoto> invPhotos = new List<invphoto>();
                // The last argument is 0 for front-cover photos and -1 otherwise. isFCPhoto is
                // also copied into each photo's IsRearImage flag below.
                invPhotos = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
                if (invPhotos.Count > 0)
                {
                    grdFCPPhotos.Children.Clear();
                    grdFCPPhotos.RowDefinitions.Clear();
                    grdFCPPhotos.ColumnDefinitions.Clear();
                    btnFCPExpandCollups.Source = iconUp;
                    grdFCPPhotos.IsVisible = true;
                    // The row count is the photo count divided by three, rounded up. For example,
                    // 7 photos give Ceiling(7/3) = 3 rows of 85 units, with always three 85-unit
                    // columns.
                    decimal number1 = invPhotos.Count;
                    decimal number2 = 3;
                    decimal rowCount = number1 >= 1
                        ? Math.Ceiling(number1 / number2)
                        : 0;
                    decimal colCount = number2;
                    int row = 0, col = 0;
                    for (int j = 0; j < rowCount; j++)
                    {
                        grdFCPPhotos.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(85, GridUnitType.Absolute),
                        });
                    }
                    for (int j = 0; j < colCount; j++)
                    {
                        grdFCPPhotos.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(85, GridUnitType.Absolute),
                        });
                    }
                    // Photos fill the grid left to right and wrap after the third column. With 7
                    // photos they go to (col,row) (0,0), (1,0), (2,0), (0,1), (1,1), (2,1) and
                    // (0,2).
                    foreach (var item in invPhotos)
                    {
                        item.IsRearImage = isFCPhoto;
                        grdFCPPhotos.Children.Add(await item.GetInvPhotoView(this),
                        col, //Column
                        row //Row
                         );
                        col++;
                        if (col >= 3)
                        {
                            row++;
                            col = 0;
                        }
                    }
                }
                else
                {
                    // With no photos the grid is emptied and the section is collapsed.
                    grdFCPPhotos.Children.Clear();
                    btnFCPExpandCollups.Source = iconDown;
                    grdFCPPhotos.IsVisible = false;
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                FileManager.SaveLog(Environment.NewLine + "---------------- " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ------------------"
                      + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString() + Environment.NewLine + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Opens the initial report photos for the front-cover section. isRefresh is cleared before
        /// navigating, and originalCheckInId is converted to an int for the page.
        /// </summary>
        private void BtnFCPInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                isRefresh = false;
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(originalCheckInId), 0,
                   InnitialPhotoPage.PropertyDetails.ToString(), inventroyId, null, null, null, null, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Runs on the worker thread, so it does not touch controls. The UI changes happen in the
        /// progress handler, and errors are shown through BeginInvokeOnMainThread.
        /// </summary>
        private void FCP_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (FCP_backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Photos are chosen for deletion by IsCheckPhoto. When none is checked, no
                // progress is reported, so the overlay never appears.
                var checklist = invFCPPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (checklist.Count() > 0)
                {
                    // Progress 1 is reported before deleting and progress 2 after. The progress
                    // handler uses these codes to show the overlay and then to hide it and reload
                    // the grid.
                    FCP_backgroundWorker.ReportProgress(1);
                    foreach (invphoto invPhoto in checklist)
                    {
                        reportService.DeleteInvPhotoById(inventroyId, invPhoto.id);
                    }
                    FCP_backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Progress 2 is reported even after a failure, so the overlay is removed and the
                // grid is reloaded instead of the page staying disabled.
                FCP_backgroundWorker.ReportProgress(2);
                Device.BeginInvokeOnMainThread(() => Common.DisplayErrorMessage(ex.Message));
            }
        }
        /// <summary>
        /// BackgroundWorker raises this event through the context in which the worker was started,
        /// which is why controls can be changed here.
        /// </summary>
        private async void FCP_backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    // Disabling the page content while the overlay shows stops other edits from
                    // running during the deletions.
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    // The half-second pause keeps the overlay on screen briefly before it is
                    // hidden and the grid is rebuilt.
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    FCP_backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    // The delete bar and select-all row are hidden because the deleted photos are
                    // no longer in the reloaded grid.
                    frmFCPDeletePhoto.IsVisible = false;
                    stkFCPSelectAll.IsVisible = false;
                    GetFCPImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void FCP_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                FOP_backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
