/*
 * Handles the photo tiles of the new report page's front-of-property and rear-of-property
 * sections: tapping, long-pressing, capturing, picking from the gallery, deleting and redrawing
 * them. A tap either toggles a tile's selection, when a selection is already active, or opens a
 * photo popup. That popup's result moves the photo to another item, uploads it to Dropbox or just
 * reloads the tiles. Rear photos are read from reportService into invROPPhotos and laid out three
 * per row in grdROPPhotos. Deleting checked rear photos asks for confirmation and then runs
 * ROP_backgroundWorker, whose progress values 1 and 2 lock and unlock the page and reload the rear
 * grid. The handlers share page state such as isExported, inventroyId, photoType, isFCPhoto and
 * the check flag on each invphoto.
 */
namespace TheInventoryManager.Views.NewReport
{
    using Acr.UserDialogs;
    using Dropbox.Api;
    using Dropbox.Api.Files;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
    using Rg.Plugins.Popup.Services;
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
    using TheInventoryManager.Views.Camera;
    using TheInventoryManager.Views.DropBox;
    using TheInventoryManager.Views.Popup.Confirmation;
    using TheInventoryManager.Views.Popup.MovePhotos;
    using TheInventoryManager.Views.Popup.NewReport;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AddNewReportPage : ContentPage
    {
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            invphoto invPhoto;
            try
            {
                // Selection mode is on when any photo in invPhotos is checked; in that mode a tap
                // toggles the tile's selection instead of opening the photo.
                int count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (count > 0)
                {
                    ExtGrid grdContent = (ExtGrid)sender;
                    // The tile's first child is a Frame whose inner Grid holds the selection
                    // overlay as its second child; if the tile template changes shape, a cast
                    // yields null, the next member access throws, and the outer catch logs it.
                    StackLayout stkSelectPhoto = (((grdContent.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout);

                    invphoto finv = grdContent.BindingContext as invphoto;

                    if (finv._IsCheckPhoto)
                    {
                        finv._IsCheckPhoto = false;
                        stkSelectPhoto.IsVisible = false;
                    }
                    else
                    {
                        finv._IsCheckPhoto = true;
                        stkSelectPhoto.IsVisible = true;
                    }

                    // The count is taken again after the toggle: with 2 photos checked and this
                    // one unchecked it becomes 1, so the labels read "Delete (1)" and "Move Photos
                    // (1)"; at 0 the delete bar and select-all row are hidden.
                    count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                    if (count > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = "Delete " + string.Format("({0})", count.ToString());
                        lblMovePhotos.Text = "Move Photos " + string.Format("({0})", count.ToString());
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }

                    // Select-all shows as checked only when no photo in invPhotos is left
                    // unchecked.
                    if (invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count > 0)
                        imgCheckAll.IsChecked = false;
                    else
                        imgCheckAll.IsChecked = true;
                }
                else
                {
                    ExtGrid grdContent = (ExtGrid)sender;
                    invPhoto = grdContent.BindingContext as invphoto;

                    // Exported reports are read-only, so the photo popup is opened only for
                    // reports not yet exported.
                    if (!isExported)
                    {
                        if (invPhoto.itemPhoto != null)
                        {
                            ReportPhotoPopupPage reportPhotoPopupPage = new ReportPhotoPopupPage(invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, invPhoto.id, invPhoto.indexNo, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                            // The popup raises isRefresh with a sender that picks the follow-up:
                            // an int is the id of the photo to move, "Dropbox" asks for an upload
                            // with the image bytes in an EventPara, and "Remove" only reloads the
                            // front tiles.
                            reportPhotoPopupPage.isRefresh += async (s1, e1) =>
                            {
                                try
                                {
                                    if (s1 is int)
                                    {
                                        int photoItemId = (int)s1;
                                        MoveItemPhotosPopup MoveItemPhotosPopup = new MoveItemPhotosPopup(inventroyId, false);
                                        MoveItemPhotosPopup.Refresh += async (s, args) =>
                                        {
                                            try
                                            {
                                                UserDialogs.Instance.ShowLoading("Loading..");
                                                await Task.Delay(300);

                                                // The move popup reports the chosen target as an
                                                // invdata; only a target with item_id above 0
                                                // reassigns the photo, but both photo sections are
                                                // reloaded either way so the moved tile leaves its
                                                // old grid.
                                                invdata items = s as invdata;
                                                if (items != null && items.item_id > 0)
                                                {
                                                    sectionItemService.UpdateInvPhotoItemIDById(items.item_id, photoItemId, inventroyId);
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
                                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(MoveItemPhotosPopup);

                                    }
                                    else if (s1.ToString() == "Dropbox")
                                    {
                                        // Loading is shown before the connectivity check; the
                                        // finally block below hides it on that early return as
                                        // well.
                                        UserDialogs.Instance.ShowLoading("Uploading...");
                                        if (!Common.isInternetConnected(this))
                                        {
                                            Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                            return;
                                        }
                                        byte[] fileUpload = (e1 as EventPara).dropboxImage;
                                        // With a stored Dropbox token the image is uploaded at
                                        // once under /Inventory with a new GUID in its name, so
                                        // each upload gets its own path; without a token the bytes
                                        // and the photo's ids are passed to UploadDropBoxPage
                                        // instead.
                                        settings dbToken = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                        if (dbToken != null)
                                        {
                                            using (var dbx = new DropboxClient(dbToken.sValue))
                                            {
                                                var mem = new MemoryStream(fileUpload);
                                                var updated = await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, body: mem);
                                                Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                                GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);

                                            }
                                        }
                                        else
                                        {
                                            Navigation.PushAsync(new UploadDropBoxPage(fileUpload, invPhoto.id, invPhoto.InventoryID));
                                            GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                                        }
                                    }
                                    else if (s1.ToString() == "Remove")
                                    {
                                        GetImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Common.DisplayErrorMessage(ex.Message);
                                    UserDialogs.Instance.HideLoading();
                                }
                                finally
                                {
                                    // The finally block hides loading on every path, including the
                                    // Remove and move branches that never showed it here.
                                    UserDialogs.Instance.HideLoading();
                                }
                            };

                            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(reportPhotoPopupPage);
                        }
                        else
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the tap handling, such as a sender that is not an ExtGrid, is
                // written to the log file and shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid grdContent = (ExtGrid)sender;
                StackLayout stkSelectPhoto = (((grdContent.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout);

                invphoto invPhoto = grdContent.BindingContext as invphoto;
                // A long press only ever checks the tile, never unchecks it, so this is how
                // selection mode is entered; once one photo is checked, single presses toggle
                // tiles.
                invPhoto._IsCheckPhoto = true;
                stkSelectPhoto.IsVisible = invPhoto._IsCheckPhoto;

                // The delete and move labels and the select-all state are then updated exactly as
                // after a single press.
                int count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (count > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = "Delete " + string.Format("({0})", count.ToString());
                    lblMovePhotos.Text = "Move Photos " + string.Format("({0})", count.ToString());
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

                if (invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count > 0)
                    imgCheckAll.IsChecked = false;
                else
                    imgCheckAll.IsChecked = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void BtnROPCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Scaling the button up and back gives press feedback before the camera work
                // starts.
                await btnROPCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnROPCamera.ScaleTo(1, 100, Easing.Linear);

                if (!isExported)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                        return;
                    }

                    // When the camera is not granted, camera and storage are requested together
                    // and cameraStatus takes the camera result from that request.
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        var results =
                            await
                                CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                        cameraStatus = results[Permission.Camera];
                    }

                    // The status is read again from the plugin; if it is still not granted, a
                    // toast on Android and iOS explains why, and the app settings are opened
                    // instead of continuing.
                    if ((await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera)) != PermissionStatus.Granted)
                    {
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }

                        CrossPermissions.Current.OpenAppSettings();
                        return;
                    }

                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        isRefresh = false;

                        // When isUseCustomCamera is false the ReportCamera page is pushed for the
                        // rear section and report type; otherwise the device camera is used
                        // through CrossMedia at small size.
                        if (!isUseCustomCamera)
                        {
                            ReportCamera FCEquipCamera = new ReportCamera(inventroyId,
                                PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), type, false);
                            Navigation.PushAsync(FCEquipCamera);
                            FCEquipCamera.isRefresh += (s1, e1) =>
                            {
                            };
                        }
                        else
                        {
                            MediaFile file = new MediaFile("", null);
                            MediaFile img = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                DefaultCamera = CameraDevice.Rear,
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 100
                            });

                            if (img != null)
                            {
                                // The rotated image stream is copied into a byte array so
                                // ProcessPhoto receives the whole image with its path and the
                                // capture time; the rear tiles are then reloaded to show it.
                                Stream stream = img.GetStreamWithImageRotatedForExternalStorage();
                                byte[] fileBytes;
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    stream.CopyTo(ms);
                                    fileBytes = ms.ToArray();
                                    file.Dispose();
                                }

                                DateTime? date = DateTime.Now;
                                ProcessPhoto(fileBytes, img.Path, false, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), date);

                                GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);

                                img.Dispose();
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

        private void BtnROPExpandCollups_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's image source text, with the "File: " prefix stripped, is compared
                // with iconUp to tell an expanded section from a collapsed one.
                if (btnROPExpandCollups.Source.ToString().Replace("File: ", "") == iconUp)
                {
                    btnROPExpandCollups.Source = iconDown;
                    grdROPPhotos.IsVisible = false;
                }
                else
                {
                    btnROPExpandCollups.Source = iconUp;
                    grdROPPhotos.IsVisible = true;
                    // Expanding also calls InsertRoom for the rear section before the photos are
                    // shown.
                    InsertRoom(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "));
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void BtnROPGallery_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnROPGallery.ScaleTo(1.1, 100, Easing.Linear);
                await btnROPGallery.ScaleTo(1, 100, Easing.Linear);

                // The gallery flow is shared with other sections; the photo type and the false
                // flag route picked images to the rear-of-property section.
                OpenGallary(PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stores photoType and isFCPhoto in page fields for later use, and InsertROPInvPhoto runs
        /// before the query. isFCPhoto selects item id 0 in the query, otherwise -1. The grid is
        /// then rebuilt from scratch, with its visibility following the expand icon.
        /// </summary>
        public async void GetROPImageByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            this.photoType = photoType;
            this.isFCPhoto = isFCPhoto;
            UserDialogs.Instance.ShowLoading();
            await Task.Delay(200);
            InsertROPInvPhoto(InventoryId);

            invROPPhotos = (List<invphoto>)reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);

            // When there are no photos, the old tiles are removed and the expand/collapse handler
            // is called to flip the section state. Loading is hidden here because the HideLoading
            // call at the end of the method is never reached on this path.
            if (invROPPhotos.Count == 0)
            {
                grdROPPhotos.Children.Clear();
                BtnROPExpandCollups_Clicked(btnROPExpandCollups, null);
                UserDialogs.Instance.HideLoading();
                return;
            }

            // Rows, columns and children are all cleared so that rows from an earlier, longer list
            // do not remain when tiles are added again.
            grdROPPhotos.ColumnDefinitions.Clear();
            grdROPPhotos.RowDefinitions.Clear();
            grdROPPhotos.Children.Clear();

            if (btnROPExpandCollups.Source.ToString().Replace("File: ", "") == iconUp)
            {
                grdROPPhotos.IsVisible = true;
            }
            else
            {
                grdROPPhotos.IsVisible = false;
            }

            DataTemplate ropselectedTemplate = CreateROPItemPhotoTemplate();
            // j starts at -1 because the first photo, at index 0, opens a row and raises it to 0.
            int i = 0, j = -1;
            for (i = 0; i < invROPPhotos.Count; i++)
            {
                // Every third photo opens a new row 250 high: index 4 goes to column 1 of row 1,
                // and index 6 to column 0 of row 2.
                if (i % 3 == 0)
                {
                    grdROPPhotos.RowDefinitions.Add(new RowDefinition { Height = 250 });
                    j += 1;
                }

                ExtGrid grd = (ExtGrid)ropselectedTemplate.CreateContent();

                grd.BindingContext = invROPPhotos[i];

                // The column works out to i % 3, so columns run 0, 1, 2 within each row.
                grdROPPhotos.Children.Add(grd, ((i % 3) == 0 ? 0 : i % 3), j);
            }


            ((Frame)btnROPExpandCollups.Parent.Parent).IsVisible = (invROPPhotos.Count > 0) ? true : false;
            ((Frame)grdROPPhotos.Parent).IsVisible = (invROPPhotos.Count > 0) ? true : false;
            UserDialogs.Instance.HideLoading();
        }

        private void BtnROPInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                isRefresh = false;
                // Opens the original check-in's initial report photos for the rear section;
                // Convert.ToInt32 turns originalCheckInId into the page's id argument.
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(originalCheckInId), 0, InnitialPhotoPage.PropertyDetails.ToString(), inventroyId, null, null, null, null, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnROPDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmROPDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmROPDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                // This list sets the count in the confirmation text and the guard below; the
                // worker reads the checked photos from invROPPhotos again when it runs.
                var selectPhotos = invROPPhotos.Where(p => p.IsCheckPhoto).ToList();

                DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count.ToString() + " photo?", null);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage);
                deleteConfirmationPopupPage.isRefresh += (se, ev) =>
                {
                    // The worker starts only when the popup's sender converts to true and at least
                    // one photo was checked when the popup opened.
                    if (Convert.ToBoolean(se) && selectPhotos.Count() > 0)
                    {
                        ROP_backgroundWorker.RunWorkerAsync();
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
        /// Runs the deletions away from the UI. Progress 1 is reported before they start and 2
        /// after they finish. Progress 2 is also reported when one fails, so the page is always
        /// unlocked again, and the error message is marshalled back to the main thread.
        /// </summary>
        private void ROP_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (ROP_backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    var selectPhotos = invROPPhotos.Where(p => p.IsCheckPhoto).ToList();
                    if (selectPhotos.Count() > 0)
                    {
                        ROP_backgroundWorker.ReportProgress(1);
                        foreach (var s in selectPhotos)
                        {
                            // Each checked photo is deleted one by one by its id within the
                            // current inventory.
                            reportService.DeleteInvPhotoById(inventroyId, s.id);
                        }
                        ROP_backgroundWorker.ReportProgress(2);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                ROP_backgroundWorker.ReportProgress(2);
                Device.BeginInvokeOnMainThread(() => Common.DisplayErrorMessage(ex.Message));
            }
        }

        private async void ROP_backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Progress 1 shows the loading overlay and disables the page while deletions run.
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    // For progress 2, a short pause of 500 ms keeps the overlay visible before the
                    // page is re-enabled, the delete bar and select-all row are hidden, and the
                    // rear grid is reloaded without the deleted photos.
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    ROP_backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmROPDeletePhoto.IsVisible = false;
                    stkROPSelectAll.IsVisible = false;
                    GetROPImageByItemId(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void ROP_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised once DoWork returns, whether the deletions finished or failed, because DoWork
            // catches its own exceptions.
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
    }
}
