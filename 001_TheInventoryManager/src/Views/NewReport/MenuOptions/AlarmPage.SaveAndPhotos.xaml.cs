/*
 * Handles an alarm section of an inventory report: saving its fields, deleting and renumbering
 * sections, adding photos from a camera or gallery, and the photo selection bar. The page shares
 * _inventoryId, _sectionName, alarmData and invPhotos across these methods. A new section has no
 * name until SaveData assigns one through GetAlarmSection, so the camera and gallery handlers save
 * first and attach photos under that name. Photos pass through ProcessPhoto to SavePhotos, and
 * GetPhotosByInvId then reloads the grid and fills invPhotos, which SelectAll_Tapped reads.
 */
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class AlarmPage : ContentPage
    {
        private async void Delete_Tapped(object sender, EventArgs e)
        {
            // Deleting needs a saved section: an unnamed section or one with no loaded rows makes
            // the tap do nothing.
            if (!string.IsNullOrEmpty(_sectionName) && alarmData != null && alarmData.Count > 0)
            {
                try
                {
                    // The sender is cast to StackLayout, so this handler only fits taps raised by
                    // a StackLayout.
                    var btnDelete = (StackLayout)sender;

                    await btnDelete.ScaleTo(1.10, 100, Easing.Linear);
                    await btnDelete.ScaleTo(1, 100, Easing.Linear);

                    // The popup title joins the delete title with the section name, for example
                    // "Delete Alarm 2".
                    DeleteConfirmationPopupPage pop = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle + " " + _sectionName, ResourceMessage.strDeleteAlarm);
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(pop);
                    // The handler is attached after the push and runs whenever the popup raises
                    // isRefresh, after this try block has finished.
                    pop.isRefresh += (sen, eve) =>
                    {
                        // The popup passes its answer as the sender, and only a value that
                        // converts to true deletes anything.
                        if (Convert.ToBoolean(sen))
                        {

                            // The section's photos are removed before its data rows, and this
                            // happens even if the data delete below returns false.
                            alarmsService.DeleteInvPhotoByItemId(_inventoryId, "Alarms", "Photos", _sectionName);

                            // Renumbering, the message and leaving the page happen only when the
                            // data rows were actually deleted.
                            if (alarmsService.DeleteInvDataByInvId(_inventoryId, "Alarms", _sectionName))
                            {
                                // Renumbering closes the gap left by the deleted section, so
                                // "Alarm 1", "Alarm 3" and "Alarm 4" become "Alarm 1", "Alarm 2"
                                // and "Alarm 3".
                                ReOrderAlarms();
                                Common.DisplaySuccessMessage(_sectionName + " " + ResourceMessage.strDeletedAlarm, 2);
                                Navigation.PopAsync();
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

        }

        /// <summary>
        /// Gives every stored section a consecutive "Alarm n" name, starting at 1, in the numeric
        /// order of the current names. All rows of one section get the same new name.
        /// </summary>
        public void ReOrderAlarms()
        {
            var alarms = alarmsService.GetAlarmsOnInventoryId(_inventoryId);
            if (alarms != null && alarms.Count > 0)
            {
                // Rows are sorted by the number in the section name, with the full name breaking
                // ties. Grouping keeps that order, so the groups come out in numeric rather than
                // text order, for example "Alarm 2" before "Alarm 10".
                var groupedAlarms = new ObservableCollection<Grouping<string, invdata>>(
                             from al in alarms
                             orderby GetCounter(al.SectionName), al.SectionName
                             group al by al.SectionName into sectiongroup
                             select new Grouping<string, invdata>(Convert.ToString(sectiongroup.Key), sectiongroup)
                             );

                // The counter grows once per group, not once per row, so every row of a section
                // gets the same new name.
                int i = 1;
                foreach (var n in groupedAlarms)
                {
                    foreach (var r in n)
                    {
                        var secName = string.Format("Alarm {0}", i);
                        // Each row is updated by its inventory id and d_id, so the rename touches
                        // one stored row at a time.
                        alarmsService.UpdateInvDataSectionName(secName, r.InventoryID, r.d_id);
                    }
                    i++;
                }
            }
        }
        public void GetCustomCameraSetting()
        {
            try
            {
                // The setting is looked up by the enum member's name.
                var setting = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.UseCustomCamera.ToString());
                if (setting != null)
                {
                    // Only the stored text "1" turns the flag on. Any other value turns it off,
                    // and a missing setting leaves the flag as it was.
                    isUseCustomCamera = setting.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Builds the name for a new section from the highest section number stored, plus one.
        /// With no alarms stored, this gives "Alarm 1".
        /// </summary>
        public string GetAlarmSection()
        {
            var secName = string.Empty;
            var alarm_cntr = 0;
            // All alarm rows of the inventory are read, so the new number depends on every stored
            // section and not only on the rows this page loaded.
            var alarms = alarmsService.GetAlarmsOnInventoryId(_inventoryId);
            if (alarms != null && alarms.Count > 0)
            {
                // Sorting by the section number before grouping makes the last group the one with
                // the highest number. LastOrDefault cannot be null here because the list has at
                // least one row.
                var lastGroup = (from x in alarms
                                 orderby GetCounter(x.SectionName)
                                 group x by x.SectionName into g
                                 select g).LastOrDefault();

                // Gaps are kept rather than filled: with sections "Alarm 1" and "Alarm 3" stored,
                // the counter reads 3 and the new name is "Alarm 4".
                alarm_cntr = GetCounter(lastGroup.Key);

            }
            // With no rows stored the counter stays 0, and adding one gives "Alarm 1".
            alarm_cntr = alarm_cntr + 1;
            secName = string.Format("Alarm {0}", alarm_cntr);

            return secName;
        }
        /// <summary>
        /// The first run of digits in the name is read, so "Alarm 12" gives 12. A name with no
        /// digit gives 0.
        /// </summary>
        public int GetCounter(string sectionName)
        {
            var counterString = string.Empty;
            var counterInt = 0;
            // Digits are gathered from left to right, so "A1b2" yields "1" because the loop stops
            // at the first non-digit after a run.
            for (int i = 0; i < sectionName.Length; i++)
            {
                if (Char.IsDigit(sectionName[i]))
                {
                    counterString += Convert.ToString(sectionName[i]);
                }
                else if (counterString.Length > 0)
                {
                    // Stopping here keeps later digits out of the number, so only the first run
                    // counts.
                    break;
                }
            }
            if (counterString.Length > 0)
            {
                // A digit run too long for an int makes TryParse fail, which sets the counter to
                // 0.
                int.TryParse(counterString, out counterInt);
            }
            return counterInt;
        }
        private void Save_Tapped(object sender, EventArgs e)
        {
            // The default argument of false makes SaveData leave the page after a successful save.
            SaveData();
        }

        public void SaveData(bool isSavedFromCamera = false)
        {
            try
            {
                // A location made only of spaces is cleared and rejected, so no row is written
                // without a real location.
                if (string.IsNullOrEmpty(txtLocation.Text) || string.IsNullOrWhiteSpace(txtLocation.Text))
                {
                    txtLocation.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredLocation);
                    return;
                }
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Please Wait..");
                // Assigning the field here means the camera and gallery handlers, which call this
                // method first, reuse the same section name for their photos.
                if (string.IsNullOrEmpty(_sectionName))
                {
                    _sectionName = GetAlarmSection();
                }
                // The type row is written on every save, whatever the other fields hold.
                SaveAlarmOnType("Type", _alarmType, _sectionName);

                if (!string.IsNullOrEmpty(txtLocation.Text))
                {
                    SaveAlarmOnType("Location", txtLocation.Text, _sectionName);
                }

                // Dates are stored as text in day/month/year order, so 5 March 2024 becomes
                // "05/03/2024".
                if (dtInstallDate.NullableDate != null && dtInstallDate.NullableDate.Value != DateTime.MinValue)
                {
                    var strInstallDate = dtInstallDate.NullableDate.Value.ToString("dd/MM/yyyy");
                    SaveAlarmOnType("Install Date", strInstallDate, _sectionName);
                }
                else
                {
                    if (alarmData != null && alarmData.Count > 0)
                    {
                        // alarmData holds the rows loaded for this section, and its existing
                        // "Install Date" row is deleted when the picker has been cleared. The same
                        // pattern follows for Expiry Date, Status and Notes.
                        var a = alarmData.Where(x => x.TypeName == "Install Date").FirstOrDefault();
                        if (a != null && a.InventoryID > 0)
                        {
                            alarmsService.DeleteInvDataByInvIdItemId(a.InventoryID, a.item_id, a.RoomName, a.SectionName);
                        }

                    }
                }

                if (dtExpiryDate.NullableDate != null && dtExpiryDate.NullableDate.Value != DateTime.MinValue)
                {
                    var strExpiryDate = dtExpiryDate.NullableDate.Value.ToString("dd/MM/yyyy");
                    SaveAlarmOnType("Expiry Date", strExpiryDate, _sectionName);
                }
                else
                {
                    if (alarmData != null && alarmData.Count > 0)
                    {
                        var a = alarmData.Where(x => x.TypeName == "Expiry Date").FirstOrDefault();
                        if (a != null && a.InventoryID > 0)
                        {
                            alarmsService.DeleteInvDataByInvIdItemId(a.InventoryID, a.item_id, a.RoomName, a.SectionName);
                        }

                    }
                }

                if (!string.IsNullOrEmpty(txtStatus.Text))
                {
                    SaveAlarmOnType("Status", txtStatus.Text, _sectionName);
                }
                else
                {
                    if (alarmData != null && alarmData.Count > 0)
                    {
                        var a = alarmData.Where(x => x.TypeName == "Status").FirstOrDefault();
                        if (a != null && a.InventoryID > 0)
                        {
                            alarmsService.DeleteInvDataByInvIdItemId(a.InventoryID, a.item_id, a.RoomName, a.SectionName);
                        }
                    }
                }

                // The powered option is written only when one is chosen. Unlike the fields above,
                // nothing is deleted when it is empty.
                if (!string.IsNullOrEmpty(poweredOption))
                {
                    SaveAlarmOnType("How is the alarm powered", poweredOption, _sectionName);
                }
                
                if (!string.IsNullOrEmpty(txtNotes.Text))
                {
                    SaveAlarmOnType("Notes", txtNotes.Text, _sectionName);
                }
                else
                {
                    if (alarmData != null && alarmData.Count > 0)
                    {
                        var a = alarmData.Where(x => x.TypeName == "Notes").FirstOrDefault();
                        if (a != null && a.InventoryID > 0)
                        {
                            alarmsService.DeleteInvDataByInvIdItemId(a.InventoryID, a.item_id, a.RoomName, a.SectionName);
                        }
                    }
                }

                // The loading dialog is hidden here on the success path; the catch block below
                // hides it on failure.
                UserDialogs.Instance.HideLoading();
                // Camera and gallery saves pass true so the user stays on the page while photos
                // are added.
                if (!isSavedFromCamera)
                {
                    Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }
        public void SaveAlarmOnType(string typeName, string itemName, string sectionName)
        {
            try
            {
                int? itemid = 0;
                // The new item id is one above the value the report service returns, so a return
                // of 7 gives 8, and a null return gives 0 below.
                itemid = reportService.GetItemIdByInventory(_inventoryId) != null ? reportService.GetItemIdByInventory(_inventoryId) + 1 : (int?)null;

                // This local alarmData hides the page's alarmData field inside this method.
                invdata alarmData = new invdata
                {
                    d_id = 0,
                    InventoryID = _inventoryId,
                    item_id = itemid ?? 0,
                    Qty = 0,
                    Brand = "",
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = "",
                    RoomName = "Alarms",
                    SectionName = sectionName,
                    TypeName = typeName,
                    ItemName = itemName,
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                };

                // An existing row is matched on inventory, type name and section name, which makes
                // each save an update instead of a duplicate.
                var alarm = alarmsService.GetAlarmsByName(_inventoryId, alarmData.TypeName, alarmData.SectionName);
                // A missing row, or one whose d_id is 0, counts as new and is inserted with the
                // item id computed above.
                if (alarm == null || alarm.d_id == 0)
                {
                    alarmsService.SaveInvData(alarmData);
                }
                else
                {
                    // An update changes only the item text of the existing row, so the item id and
                    // timestamp built above are used only on insert.
                    alarmsService.UpdateInvData(alarm.d_id, _inventoryId, alarmData.ItemName, alarmData.TypeName, alarmData.SectionName);
                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // The error is logged and rethrown so SaveData's catch hides the loading dialog
                // and shows the message.
                throw ex;

            }
        }

        private async void Camera_Tapped(object sender, EventArgs e)
        {
            try
            {
                var btnCamera = (StackLayout)sender;

                await btnCamera.ScaleTo(1.10, 100, Easing.Linear);
                await btnCamera.ScaleTo(1, 100, Easing.BounceOut);
                if (string.IsNullOrEmpty(txtLocation.Text) || string.IsNullOrWhiteSpace(txtLocation.Text))
                {
                    txtLocation.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredLocation);
                    return;
                }

                // The flag is set before the camera and permission checks, so it is true even when
                // no photo is taken.
                IsCameraInUsed = true;

                if ((!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported))
                {
                    await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                }
                else
                {
                    var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        // Camera and storage permissions are requested together, but only the
                        // camera result is kept for the check below.
                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera,Plugin.Permissions.Abstractions.Permission.Storage });
                        cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                    }
                    // The camera status is read again, and if it is still not granted the user is
                    // sent to the app settings and no photo is taken. The toast is shown only on
                    // Android.
                    if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if(Device.OS == TargetPlatform.Android)
                        {
                            DependencyService.Get<DependencyServices.IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }
                        Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                        return;
                    }

                    if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        // Saving first gives a new section its name, so the photos that follow are
                        // stored under it.
                        if (string.IsNullOrEmpty(_sectionName))
                        {
                            SaveData(true);
                        }


                        // When the flag is off, photos are taken on a separate page that receives
                        // the inventory id and section name. When it is on, the media plugin's
                        // camera opens here.
                        if (!isUseCustomCamera)
                        {
                            Navigation.PushAsync(new AlarmCameraPage(_inventoryId, _sectionName));
                        }
                        else
                        {

                            var file = new MediaFile("", null, null, null, null);

                            // The plugin is asked for a small photo at full quality from the rear
                            // camera.
                            var takenPhoto = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 100,
                                DefaultCamera = CameraDevice.Rear
                            });

                            if (takenPhoto != null)
                            {
                                byte[] JpgImage;

                                // The rotated stream is copied into a byte array, which is the
                                // form ProcessPhoto and SavePhotos work on.
                                var stream = takenPhoto.GetStreamWithImageRotatedForExternalStorage();
                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    stream.CopyTo(memoryStream);
                                    JpgImage = memoryStream.ToArray();
                                    file.Dispose();
                                }

                                DateTime currDate = DateTime.Now;
                                
                                // The capture time passed here is the time the photo came back,
                                // not a time read from the image.
                                ProcessPhoto(JpgImage, takenPhoto.Path, currDate);
                                GetPhotosByInvId(_inventoryId, _sectionName);
                                takenPhoto.Dispose();

                            }
                        }
                    }
                    else
                    {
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

        private async void Gallery_Tapped(object sender, EventArgs e)
        {
            try
            {
                var btnCameraGallary = (StackLayout)sender;

                await btnCameraGallary.ScaleTo(1.10, 100, Easing.Linear);
                await btnCameraGallary.ScaleTo(1, 100, Easing.BounceOut);

                if (string.IsNullOrEmpty(txtLocation.Text) || string.IsNullOrWhiteSpace(txtLocation.Text))
                {
                    txtLocation.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredLocation);
                    return;
                }
                // The form is saved before every gallery import, not only for new sections, so
                // field edits are stored and a section name exists.
                SaveData(true);
                // OpenGallary is async void, so this call returns before the gallery work
                // finishes.
                OpenGallary();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> imageDetailsRecords = new List<ImageDetails>();
                // Android and iOS only open the gallery here, and no image handling for them
                // happens in this method.
                if (Device.OS == TargetPlatform.Android)
                {
                    await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // On Windows the chosen images come back as a list, and each one is stamped
                    // and saved with its own path and taken date.
                    var imageList = await DependencyService.Get<DependencyServices.IMediaService>().OpenGalleryWindow();
                    if (imageList.Count() > 0)
                    {
                        var imageDetailsList = imageList.ToList();
                        foreach (var item in imageDetailsList)
                        {
                            ProcessPhoto(item.image, item.imgPath, item.takenDate);
                        }

                        GetPhotosByInvId(_inventoryId, _sectionName);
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
                // The finally block hides the loading dialog on every platform and on both success
                // and failure.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }

        }

        public void ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                // Text is drawn onto the image, and .Result blocks until that task completes
                // before the bytes are saved.
                var photoWithText = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                SavePhotos(photoWithText.Result);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Failures here are only logged and show no message, so a photo that fails is
                // silently skipped.
                var hh = ex.Message;
            }
        }

        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                int? itemid = 0;
                // As in SaveAlarmOnType, the id for a new photo row is one above the returned
                // value, or 0 when that value is null.
                itemid = alarmsService.GetItemIdByInvData(_inventoryId) != null ? alarmsService.GetItemIdByInvData(_inventoryId) + 1 : (int?)null;


                // A non-zero result is taken as the item id of the section's existing "Photos"
                // row, which every photo of the section shares.
                var isExistAlarmPhoto = alarmsService.IsExistAlarmsData(_inventoryId, _sectionName, "Photos");
                if (isExistAlarmPhoto == 0)
                {
                    invdata photoData = new invdata
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = _inventoryId,
                        RoomName = "Alarms" ,
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = itemid ?? 0,
                        Notes = "",
                        SectionName = _sectionName,
                        TypeName = "Photos",
                    };

                    alarmsService.SaveInvDataPhoto(photoData);
                }
                else
                {
                    // When the row already exists its item id is reused, so a second photo of the
                    // same section links to the same row.
                    itemid = isExistAlarmPhoto;
                }

                // The image bytes go to the photo table, linked to the "Photos" row through
                // item_id.
                invphoto photoDetails = new invphoto
                {
                    InventoryID = _inventoryId,
                    item_id = itemid,
                    itemPhoto = itemPhoto,
                };

                alarmsService.InsertAlarmPhoto(photoDetails);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetPhotosByInvId(int inventoryId, string sectionName)
        {
            try
            {
                // Reloading clears any selection, so the select-all box and delete bar start
                // hidden.
                imgCheckAll.IsChecked = false;
                frmDeletePhoto.IsVisible = false;
                stkSelectAll.IsVisible = false;
                var alarmPhotos = alarmsService.GetPhotoByInvId(inventoryId, sectionName, "Photos");
                if (alarmPhotos != null)
                {
                    int i = 1;
                    foreach (var ap in alarmPhotos)
                    {
                        // Photos are numbered from 1 in the order the service returns them.
                        ap.indexNo = i++;
                    }
                    this.invPhotos = alarmPhotos;
                    // invPhotos keeps the loaded collection for SelectAll_Tapped, while the grid
                    // is bound to a list copy of it.
                    flvSA_Photos.FlowItemsSource = alarmPhotos.ToList();
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Hiding the loading dialog here also closes the one opened by the Windows gallery
                // import.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
        private void SelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {

                // The box flips state, and every photo then takes the new value.
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = false;
                }
                else
                {
                    imgCheckAll.IsChecked = true;
                }

                foreach (var item in invPhotos)
                {
                    // Both members are set, and the count below reads _IsCheckPhoto.
                    item._IsCheckPhoto = imgCheckAll.IsChecked;
                    item.IsCheckPhoto = imgCheckAll.IsChecked;
                }

                // All photos share one value after the loop, so the count is either every photo or
                // zero.
                var photoCount = invPhotos.ToList().Where(r => r._IsCheckPhoto).ToList().Count();
                if (photoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", photoCount);
                    lblMovePhotos.Text = string.Format("Move Photos ({0})", photoCount);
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

        #region Common Function

        public List<String> GetAlamSectionToMove()
        {
            List<string> moveAlarmSectionName = new List<string>();
            var alarms = alarmsService.GetAlarmsOnInventoryId(_inventoryId);
            if (alarms != null && alarms.Count > 0)
            {
                // Section names are sorted as text, not by number, so "Alarm 10" comes before
                // "Alarm 2".
                var alarmGroup = (from x in alarms
                                  orderby x.SectionName
                                  group x by x.SectionName into g
                                  select (g.Key)).ToList();

                foreach (var alarm in alarmGroup)
                {
                    // The current section is left out, so the list holds only the other sections.
                    if (!alarm.Equals(this._sectionName))
                        moveAlarmSectionName.Add(alarm);
                }
            }
            return moveAlarmSectionName;

        }
        #endregion

    }
}
