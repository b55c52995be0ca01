/*
 * Handles the photo grid and the date fields of the alarm page. Tapping and long-pressing photo
 * tiles toggles a check flag on entries of invPhotos and keeps the delete/move bar, its counters
 * and the select-all checkbox in step with that flag. Checked photos can be deleted through a
 * confirmation popup that starts backgroundWorker, or moved by rewriting each photo's item id. For
 * alarm job types the target is an "Alarms"/"Photos" record for a chosen section, found or created
 * by GetItemIdOnAlarmPhotos; otherwise it is an item picked in MoveItemPhotosPopup. Every move
 * ends with OnAppearing to reload the page. Tapping a photo while none is checked opens a viewer
 * popup whose callback can move, upload to Dropbox or reload. The date handlers clear or reveal
 * the install and expiry pickers, swapping in a placeholder frame on UWP.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using SkiaSharp;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Views.Popup.NewReport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class AlarmPage : ContentPage
    {
        /// <summary>
        /// Moves every checked photo at once and does nothing when no photo is checked; the job
        /// type on the inventory's address decides whether the target is an alarm section or an
        /// item picked from a list.
        /// </summary>
        private async void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Pulses the button to 110% and back in two awaited 100 ms steps before any move
                // logic runs.
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);
                List<invphoto> selectPhotos = new List<invphoto>();
                // The selection is captured here, and the popup callbacks below use this list, so
                // photos checked or unchecked after the popup opens are not moved.
                selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (selectPhotos.Count > 0)
                {
                    // A null address skips the alarm-section branch and falls through to the
                    // generic item picker further down.
                    address add = reportService.GetAddressByInventoryId(_inventoryId);

                    if (add != null)
                    {
                        if (add.JobType == "Inspection" || add.JobType == "Legionella Risk Assessment")
                        {
                            string movedSection = string.Empty;
                            // A null or empty section collection falls through to the "section not
                            // found" message instead of showing a popup.
                            var sectionCollection = GetAlamSectionToMove();

                            if (sectionCollection != null)
                            {
                                if (sectionCollection.Count > 0)
                                {
                                    var setPositionPopup = new DictionaryMenuListPopupPage(sectionCollection.ToArray(), "Alarm Sections", false);
                                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(setPositionPopup, true);

                                    // The popup raises isRefresh with the chosen section name as
                                    // sender; "Cancel" or null ends the callback without changing
                                    // anything.
                                    setPositionPopup.isRefresh += async (se, ev) =>
                                    {

                                        var moveToRoom = se as string;
                                        if (moveToRoom != "Cancel" && moveToRoom != null)
                                        {
                                            movedSection = moveToRoom;
                                            UserDialogs.Instance.ShowLoading("Loading..");
                                            // The 300 ms pause gives the loading dialog time to
                                            // appear before the database updates that follow.
                                            await System.Threading.Tasks.Task.Delay(300);

                                            // An existing "Photos" record for the section is
                                            // reused when its item_id is positive; otherwise
                                            // GetItemIdOnAlarmPhotos finds or creates one, and its
                                            // failure value of 0 leaves every photo unchanged.
                                            var alram = alarmsService.GetAlarmsByName(_inventoryId, "Photos", movedSection);
                                            if (alram != null && alram.item_id > 0)
                                            {
                                                foreach (var item in selectPhotos)
                                                {
                                                    sectionItemService.UpdateInvPhotoItemIDById(alram.item_id, item.id, _inventoryId);
                                                }
                                            }
                                            else
                                            {
                                                int item_id = GetItemIdOnAlarmPhotos(movedSection);
                                                if (item_id > 0)
                                                {
                                                    foreach (var item in selectPhotos)
                                                    {
                                                        sectionItemService.UpdateInvPhotoItemIDById(item_id, item.id, _inventoryId);
                                                    }
                                                }
                                            }

                                            // OnAppearing is called directly to reload the page
                                            // with the photos' new item ids.
                                            this.OnAppearing();
                                            UserDialogs.Instance.HideLoading();
                                        }
                                    };
                                    // Returning here keeps these job types away from the item
                                    // picker below; the move itself happens later, in the popup
                                    // callback.
                                    return;
                                }
                            }
                            // Reached for these job types when no alarm section is available to
                            // move into.
                            Common.DisplayErrorMessage(string.Format(ResourceMessage.AlarmSectionNotFound, "Photos"));
                            return;
                        }

                    }

                    // Used for any other job type or a missing address: the popup's Refresh sender
                    // is the chosen invdata, and only a positive item_id triggers the
                    // reassignment, for example item_id 7 moves all three checked photos to item
                    // 7.
                    MoveItemPhotosPopup setPositionPopup1 = new MoveItemPhotosPopup(_inventoryId, false);
                    setPositionPopup1.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await System.Threading.Tasks.Task.Delay(300);
                            var itemObj = s as invdata;

                            if (itemObj != null)
                            {
                                if (itemObj.item_id > 0)
                                {
                                    foreach (var item in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(itemObj.item_id, item.id, _inventoryId);
                                    }
                                }
                            }

                            this.OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            // Errors are logged with a leading newline and an "[Error]" tag, then
                            // shown to the user.
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(setPositionPopup1, true);

                }
            }
            catch (Exception ex)
            {
                // An exception that reaches here ends the handler with no log entry and no
                // message.
                string err = ex.Message;
            }
        }

        /// <summary>
        /// Returns the item id of the "Photos" record for the given alarm section, saving a new
        /// record when none exists. A new id is one above GetItemIdByInvData's result, so a result
        /// of 41 gives 42. If GetItemIdByInvData returns null, null + 1 stays null, the record is
        /// saved with item id 0 through GetValueOrDefault, and flag.Value then throws, which the
        /// catch turns into 0. Callers treat 0 as "no target".
        /// </summary>
        public int GetItemIdOnAlarmPhotos(string sectionName)
        {
            try
            {
                int? flag = 0;
                flag = alarmsService.GetItemIdByInvData(_inventoryId);
                flag = flag + 1;
                // A non-zero result is taken as the existing record's item id and returned without
                // saving anything; a null result also reaches the else branch, where flag.Value
                // throws and the method returns 0.
                int? existId = alarmsService.IsExistAlarmsData(_inventoryId, sectionName, "Photos");
                if (existId == 0)
                {
                    invdata invData = new invdata();
                    invData.AdditionalComments = "";
                    invData.Brand = "";
                    invData.Qty = 0;
                    invData.InventoryID = _inventoryId;
                    // Room "Alarms", type "Photos" and the section name are the fields that
                    // identify this record as the section's photo holder.
                    invData.RoomName = "Alarms";
                    invData.Colour = "";
                    invData.Condition = "";
                    // Convert.ToDateTime with a DateTime argument returns the same value, so the
                    // stamp is the current local time formatted as year-month-day, 24-hour time
                    // and six fractional-second digits.
                    invData.DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB")));
                    invData.item_id = flag.GetValueOrDefault();
                    invData.Notes = "";
                    invData.SectionName = sectionName;
                    invData.TypeName = "Photos";
                    alarmsService.SaveInvDataPhoto(invData);
                }
                else
                {
                    flag = existId;
                }
                return flag.Value;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Asks for confirmation before deleting the checked photos; the deletion itself runs in
        /// backgroundWorker, and only when the user confirms and at least one photo is checked.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                List<invphoto> selectPhotos = new List<invphoto>();
                selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();

                // The count is appended to the resource text, so three checked photos produce a
                // message ending in "3 photo?".
                var dPage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?", null);
                // PushAsync is not awaited; the handler is attached right after, and the popup
                // reports the user's choice as a boolean sender.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(dPage, true);

                dPage.isRefresh += (se, ev) =>
                {
                    if (Convert.ToBoolean(se) && selectPhotos.Count() > 0)
                    {
                        // call async version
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
        /// A long press always checks the pressed tile and never unchecks it, which is how
        /// selection mode starts. The check overlay is reached as the second child of the Grid
        /// inside the tile's first Frame, so a change to the tile layout makes these casts yield
        /// null, and the resulting exception is logged and shown by the catch.
        /// </summary>
        private void ExtGrid_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                var ExtGrid = (sender as ExtGrid);
                var checkgrid = ((ExtGrid.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                invphoto img = ExtGrid.BindingContext as invphoto;
                img._IsCheckPhoto = true;
                checkgrid.IsVisible = img._IsCheckPhoto;
                // When the pressed photo belongs to invPhotos, this count is at least 1 after the
                // line above, and the bar shows the same number on both labels, for example
                // "Delete (2)" and "Move Photos (2)".
                int checkCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (checkCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", checkCount);
                    lblMovePhotos.Text = string.Format("Move Photos ({0})", checkCount);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

                //chk selectall
                int checkCountAll = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count();
                if (checkCountAll > 0)
                {
                    imgCheckAll.IsChecked = false;
                }
                else
                {
                    imgCheckAll.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Behaves in two modes: while any photo is checked, a tap toggles the tapped tile's check
        /// and updates the bar; when none is checked, the tap opens the photo viewer popup.
        /// </summary>
        private void ExtGrid_SinglePress(object sender, EventArgs e)
        {
            invphoto item;
            try
            {
                int checkCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (checkCount > 0)
                {
                    var ExtGrid = (sender as ExtGrid);
                    var checkgrid = ((ExtGrid.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                    invphoto img = ExtGrid.BindingContext as invphoto;
                    if (img._IsCheckPhoto == true)
                    {
                        img._IsCheckPhoto = false;
                        checkgrid.IsVisible = false;
                    }
                    else
                    {
                        img._IsCheckPhoto = true;
                        checkgrid.IsVisible = true;
                    }

                    // Recount after the toggle; unchecking the last photo hides the bar, so the
                    // next tap opens the viewer instead.
                    checkCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                    if (checkCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Delete ({0})", checkCount);
                        lblMovePhotos.Text = string.Format("Move Photos ({0})", checkCount);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }

                    //chk selectall
                    int checkCountAll = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count();
                    if (checkCountAll > 0)
                    {
                        imgCheckAll.IsChecked = false;
                    }
                    else
                    {
                        imgCheckAll.IsChecked = true;
                    }
                }
                else
                {
                    var ExtGrid = (sender as ExtGrid);
                    item = ExtGrid.BindingContext as invphoto;
                    // When the report is exported, the viewer is not opened and the user only sees
                    // the "not edited" message.
                    if (isExported == false)
                    {
                        // A tile without image data shows an info message instead of the viewer.
                        if (item.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        // The viewer reports back through isRefresh: an int sender is the id of
                        // the photo to move, "Dropbox" comes with EventPara arguments carrying the
                        // image bytes, and "Remove" just reloads the grid.
                        SAlarmPhotoPopupPage setPositionPopup = new SAlarmPhotoPopupPage(item.InventoryID, item.item_id, item.itemPhoto, isExported, item.indexNo, item.id, _sectionName, "Photos");
                        setPositionPopup.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                if (s1 is int)
                                {
                                    var photoId = ((int)s1);
                                    address add = reportService.GetAddressByInventoryId(_inventoryId);

                                    if (add != null)
                                    {
                                        // Here only the "Inspection" job type uses the
                                        // alarm-section list; any other type, or a missing
                                        // address, goes to the item picker below.
                                        if (add.JobType == "Inspection")
                                        {
                                            string movedSection = string.Empty;
                                            var sectionCollection = GetAlamSectionToMove();
                                            if (sectionCollection != null)
                                            {
                                                if (sectionCollection.Count > 0)
                                                {
                                                    var sectionPopup = new DictionaryMenuListPopupPage(sectionCollection.ToArray(), "Alarm Sections", false);
                                                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(sectionPopup, true);

                                                    sectionPopup.isRefresh += async (se, ev) =>
                                                    {

                                                        var moveToRoom = se as string;
                                                        if (moveToRoom != "Cancel" && moveToRoom != null)
                                                        {
                                                            movedSection = moveToRoom;
                                                            bool flag = false;
                                                            // A second confirmation is needed for a single
                                                            // photo; answering "NO" leaves the photo where it
                                                            // is.
                                                            flag = await DisplayAlert("Alert", "Are you sure to move photos to the " + movedSection, "Yes", "NO");
                                                            if (flag)
                                                            {
                                                                UserDialogs.Instance.ShowLoading("Loading..");
                                                                await System.Threading.Tasks.Task.Delay(300);

                                                                var alram = alarmsService.GetAlarmsByName(_inventoryId, "Photos", movedSection);
                                                                if (alram != null && alram.item_id > 0)
                                                                {
                                                                    sectionItemService.UpdateInvPhotoItemIDById(alram.item_id, photoId, _inventoryId);
                                                                }
                                                                else
                                                                {
                                                                    int item_id = GetItemIdOnAlarmPhotos(movedSection);
                                                                    if (item_id > 0)
                                                                    {
                                                                        sectionItemService.UpdateInvPhotoItemIDById(item_id, photoId, _inventoryId);
                                                                    }
                                                                }

                                                                this.OnAppearing();
                                                                UserDialogs.Instance.HideLoading();
                                                            }
                                                        }
                                                    };
                                                    return;
                                                }
                                            }
                                            Common.DisplayErrorMessage(string.Format(ResourceMessage.AlarmSectionNotFound, "Photos"));
                                            return;
                                        }

                                    }
                                    // Same item-picker path as the bulk move, but it reassigns
                                    // only the one photo whose id the viewer returned.
                                    MoveItemPhotosPopup setPositionPopup1 = new MoveItemPhotosPopup(_inventoryId, false);
                                    setPositionPopup1.Refresh += async (s, args) =>
                                    {
                                        try
                                        {
                                            UserDialogs.Instance.ShowLoading("Loading..");
                                            await System.Threading.Tasks.Task.Delay(300);
                                            var itemObj = s as invdata;

                                            if (itemObj != null)
                                            {
                                                if (itemObj.item_id > 0)
                                                {
                                                    sectionItemService.UpdateInvPhotoItemIDById(itemObj.item_id, photoId, _inventoryId);
                                                }
                                            }

                                            this.OnAppearing();
                                            UserDialogs.Instance.HideLoading();
                                        }
                                        catch (Exception ex)
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                            Common.DisplayErrorMessage(ex.Message);
                                        }
                                    };
                                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(setPositionPopup1, true);
                                }
                                else if (s1.ToString() == "Dropbox")
                                {
                                    // The loading dialog appears before the connection check; the
                                    // finally block hides it on every exit from this callback,
                                    // including the early return when offline.
                                    UserDialogs.Instance.ShowLoading("Uploading...");
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    var image = (e1 as EventPara).dropboxImage;
                                    // The stored DropboxToken setting supplies the access token;
                                    // without that setting the code falls back to the upload page
                                    // further down.
                                    var setting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (setting != null)
                                    {
                                        using (var dbx = new DropboxClient(setting.sValue))
                                        {

                                            Stream stream = new MemoryStream(image);
                                            // Each upload gets a new GUID file name under
                                            // /Inventory, so uploads do not replace each other,
                                            // and Overwrite matters only if a name is already
                                            // taken.
                                            await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, false, null, false, null, false, null, stream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            //Reload
                                            GetPhotosByInvId(_inventoryId, _sectionName);
                                            return;
                                        }
                                    }

                                    //If against error
                                    await Navigation.PushAsync(new Views.DropBox.UploadDropBoxPage(image, item.id, item.InventoryID));
                                    GetPhotosByInvId(_inventoryId, _sectionName);
                                    return;
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetPhotosByInvId(_inventoryId, _sectionName);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors from the viewer callback are shown but not written to the
                                // log.
                                Common.DisplayErrorMessage(ex.Message);
                                UserDialogs.Instance.HideLoading();
                            }
                            finally
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                        };
                        // The callback is attached before this push, which is not awaited.
                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(setPositionPopup, true);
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
        /// Sets Date to now before clearing NullableDate, so the picker holds a current Date value
        /// while its nullable value is empty. On UWP the picker is hidden and the tappable
        /// placeholder frame is shown again.
        /// </summary>
        private void ClearInstallDate_Tapped(object sender, EventArgs e)
        {
            dtInstallDate.Date = DateTime.Now;
            dtInstallDate.NullableDate = null;
            if (Device.RuntimePlatform == "UWP")
            {
                frmInstallDate.IsVisible = true;
                dtInstallDate.IsVisible = false;
            }
        }

        private void ClearExpiredDate_Tapped(object sender, EventArgs e)
        {
            dtExpiryDate.Date = DateTime.Now;
            dtExpiryDate.NullableDate = null;
            if (Device.RuntimePlatform == "UWP")
            {
                frmExpiredDate.IsVisible = true;
                dtExpiryDate.IsVisible = false;
            }
        }

        /// <summary>
        /// Reverses the UWP clear: hides the placeholder frame, shows the install date picker and
        /// gives it focus; any exception is caught and not shown.
        /// </summary>
        private void FrmInstallDate_Tapped(object sender, EventArgs e)
        {
            try
            {
                frmInstallDate.IsVisible = false;
                dtInstallDate.IsVisible = true;
                this.dtInstallDate.Focus();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
        }

        /// <summary>
        /// Same as the install date handler but for the expiry picker and its placeholder frame;
        /// exceptions are caught and not shown.
        /// </summary>
        private void FrmExpiredDate_Tapped(object sender, EventArgs e)
        {
            try
            {
                frmExpiredDate.IsVisible = false;
                dtExpiryDate.IsVisible = true;
                this.dtExpiryDate.Focus();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
        }
    }
}
