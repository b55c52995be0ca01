/*
 * Drives the photo grids of the report page. A tap or long press on a tile in the invFCPPhotos
 * grid either toggles a multi-select state or opens a photo popup, and a select-all toggle and a
 * delete button act on the checked set. Selection lives in each invphoto's _IsCheckPhoto flag, and
 * each selection handler recounts the collection to show or hide the delete frame, its "Delete
 * (n)" label and the select-all bar. Import methods take images from the device gallery or
 * Dropbox, pass each through ProcessPhoto and reload the affected grid. Checked photos in the
 * invPhotos and invROPPhotos grids can be reassigned to another item, after which both grids are
 * reloaded.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Views.Popup.NewReport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EventArgs = System.EventArgs;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage
    {
        /// <summary>
        /// A single tap has two modes, chosen by whether any photo in the grid is already checked.
        /// With at least one checked, the tap toggles this tile's selection. With none, it opens
        /// the photo popup. For example, with two tiles checked, tapping one of them unchecks it,
        /// the recount gives 1 and the label becomes "Delete (1)".
        /// </summary>
        private void BtnFCPImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                Int32 photoCount = invFCPPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (photoCount > 0)
                {
                    ExtGrid egd = (ExtGrid)sender;
                    // The selection marker is found by position. The tile's first child must be a
                    // Frame whose Content is a Grid, and the marker is that Grid's second child.
                    // If the tile template changes shape, a cast yields null and the next access
                    // throws, which the outer catch logs and shows.
                    StackLayout stkBtnSelect = ((egd.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;

                    invphoto sourcePhoto = egd.BindingContext as invphoto;
                    // The flag and the marker's visibility are flipped together, so the overlay
                    // always matches the selection state.
                    if (sourcePhoto._IsCheckPhoto == true)
                    {
                        sourcePhoto._IsCheckPhoto = false;
                        stkBtnSelect.IsVisible = false;
                    }
                    else
                    {
                        sourcePhoto._IsCheckPhoto = true;
                        stkBtnSelect.IsVisible = true;
                    }
                    // The count is taken again after the toggle, because the toggle may have
                    // emptied the selection. At zero, the delete frame and select-all bar are
                    // hidden, and the next tap falls back to opening the popup.
                    photoCount = invFCPPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                    if (photoCount > 0)
                    {
                        frmFCPDeletePhoto.IsVisible = true;
                        lblFCPPhotoCount.Text = String.Format("Delete ({0})", photoCount);
                        stkFCPSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmFCPDeletePhoto.IsVisible = false;
                        stkFCPSelectAll.IsVisible = false;
                    }

                    // The select-all box is checked only when no photo is left unchecked. For
                    // example, with 3 photos all checked it is set to true, and with 2 of 3
                    // checked it is set to false.
                    if (invFCPPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count > 0)
                    {
                        imgFCPCheckAll.IsChecked = false;
                    }
                    else
                    {
                        imgFCPCheckAll.IsChecked = true;
                    }

                }
                else
                {
                    ExtGrid egd = (ExtGrid)sender;
                    invphoto sourcePhoto = egd.BindingContext as invphoto;
                    // Viewing and editing a photo is allowed only while the report is not
                    // exported. A tile with no image bytes shows the no-photo message and stops
                    // before any popup is built.
                    if (!isExported)
                    {
                        if (sourcePhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        // The photo type label comes from the enum name with underscores replaced
                        // by spaces, so Front_of_Property becomes "Front of Property". This is the
                        // same string the reload calls below pass.
                        ReportPhotoPopupPage photoPopup = new ReportPhotoPopupPage(sourcePhoto.InventoryID,
                      sourcePhoto.item_id,
                      sourcePhoto.itemPhoto,
                      sourcePhoto.id,
                      sourcePhoto.indexNo,
                      PhotoEnum.Front_of_Property.ToString().Replace("_", " "),
                      isFCPhoto: true);
                        // The popup reports back through isRefresh, and its sender's text selects
                        // the action. "Dropbox" carries the image bytes in EventPara.dropboxImage
                        // for upload. "Remove" only reloads the grid, and any other value does
                        // nothing.
                        photoPopup.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                if (s1.ToString() == "Dropbox")
                                {
                                    // The loading indicator is shown before the connectivity
                                    // check. The finally block hides it on every exit, including
                                    // the early return when offline.
                                    UserDialogs.Instance.ShowLoading("Uploading...");
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    byte[] fileBytes = (e1 as EventPara).dropboxImage;
                                    TheInventoryManager.Domain.Local.settings dropboxSetting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (dropboxSetting != null)
                                    {
                                        // When a stored token exists, the image is uploaded under
                                        // /Inventory with a new GUID in the name, so each upload
                                        // gets its own path. Overwrite mode only matters if a name
                                        // were ever reused.
                                        using (var dbx = new DropboxClient(dropboxSetting.sValue))
                                        {
                                            Stream stream = new MemoryStream(fileBytes);
                                            await dbx.Files.UploadAsync("/Inventory/Inv-" + System.Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, body: stream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            GetFCPImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
                                        }
                                    }
                                    else
                                    {
                                        // Without a stored token, the bytes and photo ids are
                                        // handed to the Dropbox page. The push is not awaited, so
                                        // the grid reload on the next line runs at once.
                                        Navigation.PushAsync(new Views.DropBox.UploadDropBoxPage(fileBytes, sourcePhoto.id, sourcePhoto.InventoryID));
                                        GetFCPImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
                                    }
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetFCPImageByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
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
                        PopupNavigation.PushAsync(photoPopup);
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in either mode is written to the log file with an " [Error] "
                // prefix and the full exception text, and only the message is shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// A long press always checks the pressed tile, even if it was already checked. It is the
        /// way into selection mode when nothing is selected, and after it the tap handler switches
        /// to toggling.
        /// </summary>
        private void BtnFCPImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid egd = (ExtGrid)sender;
                // This uses the same positional lookup of the selection marker as the single tap,
                // so it depends on the same tile layout.
                StackLayout stkBtnSelect = ((egd.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;

                invphoto sourcePhoto = egd.BindingContext as invphoto;
                sourcePhoto._IsCheckPhoto = true;
                stkBtnSelect.IsVisible = sourcePhoto._IsCheckPhoto;



                // This recount mirrors the tap handler. Because the pressed tile was just checked,
                // the count is at least 1 when that tile belongs to invFCPPhotos, so the delete
                // frame shows.
                var photoCount = invFCPPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (photoCount > 0)
                {
                    frmFCPDeletePhoto.IsVisible = true;
                    lblFCPPhotoCount.Text = String.Format("Delete ({0})", photoCount);
                    stkFCPSelectAll.IsVisible = true;
                }
                else
                {
                    frmFCPDeletePhoto.IsVisible = false;
                    stkFCPSelectAll.IsVisible = false;
                }

                // The select-all box becomes checked once the long press has completed the
                // selection. For example, it is checked when the pressed tile was the last
                // unchecked one.
                if (invFCPPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count > 0)
                {
                    imgFCPCheckAll.IsChecked = false;
                }
                else
                {
                    imgFCPCheckAll.IsChecked = true;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }





        }


        /// <summary>
        /// The select-all checkbox is flipped, and its new state is applied to every photo in the
        /// grid. For example, checking it with 4 photos gives "Delete (4)", and unchecking it hides
        /// the delete controls.
        /// </summary>
        private void btnFCPSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool isSelect = false;

                if (imgFCPCheckAll.IsChecked)
                {
                    imgFCPCheckAll.IsChecked = isSelect = false;
                }
                else
                {
                    imgFCPCheckAll.IsChecked = isSelect = true;
                }

                foreach (var item in invFCPPhotos)
                {
                    item._IsCheckPhoto = isSelect;
                    // Both flags are set here. The counts in this section read _IsCheckPhoto,
                    // while the delete handler selects photos by IsCheckPhoto.
                    item.IsCheckPhoto = isSelect;
                }

                // After an unselect-all the count is 0, so the delete frame and select-all bar are
                // hidden and taps open the popup again. The checkbox itself is not recomputed,
                // because it was just set above.
                int photoCount = invFCPPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (photoCount > 0)
                {
                    frmFCPDeletePhoto.IsVisible = true;
                    lblFCPPhotoCount.Text = String.Format("Delete ({0})", photoCount);
                    stkFCPSelectAll.IsVisible = true;
                }
                else
                {
                    frmFCPDeletePhoto.IsVisible = false;
                    stkFCPSelectAll.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The frame pulses to 1.1 scale and back, taking 100 ms each way, before the checked
        /// photos are collected. The confirmation text appends the count, so 3 photos give the
        /// delete message followed by "3 photo?".
        /// </summary>
        private async void btnFCPDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmFCPDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmFCPDeletePhoto.ScaleTo(1.0, 100, Easing.Linear);
                List<invphoto> selectPhotos = invFCPPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                DeleteConfirmationPopupPage deletePopup = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count.ToString() + " photo?");
                PopupNavigation.PushAsync(deletePopup);
                // The popup's sender converts to true only on confirmation. Deletion then runs on
                // FCP_backgroundWorker, and only when at least one photo was checked.
                deletePopup.isRefresh += (se, ev) =>
                {
                    if (Convert.ToBoolean(se))
                    {
                        if (selectPhotos.Count() > 0)
                        {
                            FCP_backgroundWorker.RunWorkerAsync();
                        }
                    }
                };
            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// This imports images from the device picker for one grid, chosen by isFCPhoto and
        /// photoType.
        /// </summary>
        public async void OpenGallary(string photoType, bool isFCPhoto)
        {
            try
            {
                List<TheInventoryManager.Utility.ImageDetails> images = new List<Utility.ImageDetails>();
                // On Android and iOS, the photo type and grid flag are stored in page fields
                // before the picker opens. No image is processed in this method on these
                // platforms.
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    this.photoType = photoType;
                    this.isFCPhoto = isFCPhoto;
                    await DependencyService.Get<IMediaService>().OpenGallery();
                    isRefresh = false;

                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading..");
                    // On Windows the picker returns the chosen files directly. Each file is
                    // processed with its path and taken date, and then one grid is reloaded.
                    var files = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // An empty pick processes and reloads nothing, and the finally block still
                    // hides the loading indicator.
                    if (files.Count() > 0)
                    {
                        var list = files.ToList();
                        foreach (var item in files)
                        {
                            ProcessPhoto(item.image, item.imgPath, isFCPhoto, photoType, takenDate: item.takenDate);
                        }
                        isRefresh = false;

                        // This chooses which grid to reload. The FCP grid is reloaded when
                        // isFCPhoto is set. Otherwise the front grid is reloaded when photoType is
                        // "Front of Property", and the rear grid for any other type. For example,
                        // isFCPhoto false with "Rear of Property" reloads through
                        // GetROPImageByItemId.
                        if (!isFCPhoto)
                        {
                            if (photoType == PhotoEnum.Front_of_Property.ToString().Replace("_", " "))
                            {
                                GetImageByItemId(inventroyId, photoType, isFCPhoto);
                            }
                            else
                            {
                                GetROPImageByItemId(inventroyId, photoType, isFCPhoto);
                            }
                        }
                        else
                        {
                            GetFCPImageByItemId(inventroyId, photoType, isFCPhoto);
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
        /// This asks the user to choose a source first. A dismissed sheet (null or empty) or
        /// "Cancel" ends without any action.
        /// </summary>
        public async void OpenGallaryWithDropBox(string photoType, bool isFCPhoto)
        {
            try
            {
                var answer = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                if (!string.IsNullOrEmpty(answer) && answer != "Cancel")
                {
                    if (answer == "Dropbox")
                    {
                        TheInventoryManager.Domain.Local.settings dropboxSetting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                        // With a stored token, the Dropbox browser opens with that setting.
                        // Without one, the Dropbox page is opened first, and its refreshPage event
                        // opens the browser with null so OpenDropboxUI reads the setting again.
                        if (dropboxSetting != null)
                        {
                            OpenDropboxUI(photoType, isFCPhoto, dropboxSetting);
                        }
                        else
                        {
                            Views.DropBox.UploadDropBoxPage uploadDropBoxPage = new Views.DropBox.UploadDropBoxPage(false);
                            uploadDropBoxPage.refreshPage += (s1, e1) =>
                            {
                                OpenDropboxUI(photoType, isFCPhoto, null);
                            };
                            Navigation.PushAsync(uploadDropBoxPage);

                        }
                    }
                    else
                    {
                        // The gallery path works like OpenGallary, except for the non-FCP reload
                        // on Windows, which refreshes both the front and rear grids whatever
                        // photoType is.
                        List<TheInventoryManager.Utility.ImageDetails> _images = new List<Utility.ImageDetails>();
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            this.photoType = photoType;
                            this.isFCPhoto = isFCPhoto;
                            await DependencyService.Get<IMediaService>().OpenGallery();
                            isRefresh = false;

                        }
                        else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading..");
                            var files = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                            if (files.Count() > 0)
                            {
                                var list = files.ToList();
                                foreach (var item in files)
                                {
                                    ProcessPhoto(item.image, item.imgPath, isFCPhoto, photoType, takenDate: item.takenDate);
                                }
                                isRefresh = false;

                                if (!isFCPhoto)
                                {
                                    GetImageByItemId(inventroyId, photoType, isFCPhoto);
                                    GetROPImageByItemId(inventroyId, photoType, isFCPhoto);
                                }
                                else
                                {
                                    GetFCPImageByItemId(inventroyId, photoType, isFCPhoto);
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
        /// This opens the Dropbox image browser and imports the file the user picks.
        /// </summary>
        public void OpenDropboxUI(string photoType, bool isFCPhoto, TheInventoryManager.Domain.Local.settings dropboxSettings = null)
        {
            // When no setting is passed in, the token setting is loaded here. This is the case
            // when the method is called right after the Dropbox page stores a new token.
            if (dropboxSettings == null)
            {
                dropboxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
            }
            DropboxImagesPopup dropboxImagesPopup = new DropboxImagesPopup(dropboxSettings);
            dropboxImagesPopup.refresh += (s1, e1) =>
            {
                // The popup returns the chosen file as a byte array in its sender. Anything else,
                // or null, is ignored. The image is processed with no path and no taken date.
                var filedata = s1 as byte[];
                if (filedata != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    ProcessPhoto(filedata, null, isFCPhoto, photoType);
                    isRefresh = false;

                    // The non-FCP reload refreshes both the front and rear grids, as in the
                    // gallery path of OpenGallaryWithDropBox.
                    if (!isFCPhoto)
                    {
                        GetImageByItemId(inventroyId, photoType, isFCPhoto);
                        GetROPImageByItemId(inventroyId, photoType, isFCPhoto);
                    }
                    else
                    {
                        GetFCPImageByItemId(inventroyId, photoType, isFCPhoto);
                    }
                    UserDialogs.Instance.HideLoading();
                }

            };

            PopupNavigation.PushAsync(dropboxImagesPopup);
        }

        /// <summary>
        /// This adds a room record named after the photo type only when the inventory has no room
        /// of that type yet, so repeated calls leave a single record. Label and name are both the
        /// photo type, and the order is 0. The parameter hides the page's inventroyId field.
        /// </summary>
        public void InsertRoom(int inventroyId, string photoType)
        {
            try
            {
                if (reportService.GetInvRoomsCount(inventroyId, photoType) == 0)
                {
                    invrooms rooms = new invrooms();
                    rooms.InventoryID = inventroyId;
                    rooms.RoomLabel = photoType;
                    rooms.RoomName = photoType;
                    rooms.RoomOrder = 0;
                    reportService.SaveInvRooms(rooms);
                }

            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// This forces a blocking collection of all generations. It releases no resources held by
        /// the page.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// This moves the checked photos of the invPhotos grid to another item. If nothing is
        /// checked, only the pulse animation runs.
        /// </summary>
        private async void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1.0, 100, Easing.Linear);

                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                if (selectPhotos.Count > 0)
                {
                    MoveItemPhotosPopup movechkPage = new MoveItemPhotosPopup(this.inventroyId, false);
                    // The popup passes the chosen invdata as its sender. Photos are reassigned one
                    // by one by id within the current inventory, and only when an item with a
                    // positive item_id was chosen.
                    movechkPage.Refresh += async (object s, EventArgs args) =>
                    {
                        try
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading..");
                            // The handler waits 300 ms after showing the loading indicator and
                            // before touching the database.
                            await Task.Delay(300);
                            Domain.Local.invdata selectedInventData = s as Domain.Local.invdata;
                            if (selectedInventData != null)
                            {
                                if (selectedInventData.item_id > 0)
                                {
                                    foreach (var photo in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(selectedInventData.item_id, photo.id, this.inventroyId);
                                    }
                                }
                            }
                            // Both grids are reloaded with fixed photo types, even when no item
                            // was chosen and nothing moved.
                            GetImageByItemId(this.inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                            GetROPImageByItemId(this.inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            // The indicator is hidden before logging, because this handler has no
                            // finally block and the indicator would otherwise stay on screen after
                            // a failure.
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(movechkPage);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// This is the same move flow for the checked photos of the invROPPhotos grid, triggered
        /// from frmROPMovePhoto. The popup is built with the same arguments.
        /// </summary>
        private async void MoveROPPhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmROPMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmROPMovePhoto.ScaleTo(1.0, 100, Easing.Linear);

                List<invphoto> selectPhotos = invROPPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                if (selectPhotos.Count > 0)
                {
                    MoveItemPhotosPopup movechkPage = new MoveItemPhotosPopup(this.inventroyId, false);
                    movechkPage.Refresh += async (object s, EventArgs args) =>
                    {
                        try
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            Domain.Local.invdata selectedInventData = s as Domain.Local.invdata;
                            if (selectedInventData != null)
                            {
                                if (selectedInventData.item_id > 0)
                                {
                                    foreach (var photo in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(selectedInventData.item_id, photo.id, this.inventroyId);
                                    }
                                }
                            }
                            // Both grids are reloaded here as well, so the front and rear grids
                            // stay current after the move.
                            GetImageByItemId(this.inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                            GetROPImageByItemId(this.inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(movechkPage);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
