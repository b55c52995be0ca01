/*
 * Supports the meter cupboard page: speech input for three text fields, a check for unsaved edits
 * before switching meter type, adding suppliers to the dictionary, taking and storing meter
 * photos, and bulk deletion of checked photos. Every data lookup and write is keyed by
 * inventoryId, the room "Meter Cupboard" and the type chosen in drpSelectedItems, so most handlers
 * expect a selection to exist. Photos enter through btnCamera_Clicked, either via MeterCameraPage
 * or Plugin.Media, or through the canvas paint handler; all of these end in SavePhotos and then
 * reload the photo list with GetPhotosByInvId. Deletion runs on backgroundWorker, which reports
 * progress 1 to show the loading overlay and 2 to hide it and refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterePage : ContentPage
    {
        #region "Method : CheckForUpdateValue"
        /// <summary>
        /// Returns true as soon as one of five text fields holds text that differs from its stored
        /// record, and false when nothing changed, no meter type is selected, or an exception is
        /// caught. The check reads three stored records for the selected type (Meter Details,
        /// Supplier, Meter Readings), and each field is compared with ItemName or Notes of one of
        /// them.
        /// </summary>
        public Boolean CheckForUpdateValue()
        {
            try
            {
                bool bFlag = false;

                // With no type selected there are no stored records to compare against, so the
                // method reports no change.
                if (drpSelectedItems.SelectedIndex != -1)
                {
                    // The Meter Details record supplies two comparisons: ItemName is checked
                    // against txtIMA and Notes against txtLocation.
                    var getData = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                    // A field counts only when it is non-empty. An empty field is never treated as
                    // a change, even if the stored value is not empty. When no record exists, any
                    // text counts as a change.
                    if (!string.IsNullOrEmpty(txtIMA.Text))
                    {
                        bFlag = true;
                        if (getData != null)
                        {
                            // Only the field text is trimmed. For example, txtIMA "A12 " against
                            // stored "A12" gives no change, but stored "A12 " against the same
                            // text counts as a change.
                            if (getData.ItemName.Equals(txtIMA.Text.Trim()))
                            {
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            return true;
                        }
                    }
                    if (!string.IsNullOrEmpty(txtLocation.Text))
                    {
                        bFlag = true;
                        if (getData != null)
                        {
                            if (getData.Notes.Equals(txtLocation.Text.Trim()))
                            {
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            return true;
                        }
                    }
                    // The Supplier record keeps the supplier in ItemName. It is fetched before the
                    // emptiness test, so the lookup runs even when txtSupplier is blank.
                    var getData1 = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Supplier", drpSelectedItems.SelectedItem.ToString());
                    if (!string.IsNullOrEmpty(txtSupplier.Text))
                    {
                        bFlag = true;
                        if (getData1 != null)
                        {
                            if (getData1.ItemName.Equals(txtSupplier.Text.Trim()))
                            {
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            return true;
                        }
                    }

                    // One Meter Readings record backs two fields: the reading is compared with
                    // ItemName and the serial number with Notes.
                    var getData2 = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Meter Readings", drpSelectedItems.SelectedItem.ToString());
                    if (!string.IsNullOrEmpty(txtReading.Text))
                    {
                        bFlag = true;
                        if (getData2 != null)
                        {
                            if (getData2.ItemName.Equals(txtReading.Text.Trim()))
                            {
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            return true;
                        }
                    }
                    if (!string.IsNullOrEmpty(txtSrNo.Text))
                    {
                        bFlag = true;
                        if (getData2 != null)
                        {
                            if (getData2.Notes.Equals(txtSrNo.Text.Trim()))
                            {
                                bFlag = false;
                            }
                        }
                        if (bFlag)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // The error is logged and shown, and false is returned, so a failed comparison is
                // treated by callers as having no unsaved edits.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Fills txtIMA from speech. On platforms other than iOS it awaits the ISpeechRecognition
        /// service directly. On iOS it opens SpeakPopupPage and takes the text from that page's
        /// isRefresh event.
        /// </summary>
        private async void btnSpeechAccess_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                // The button grows to 1.1 scale and returns to 1 over two 100 ms steps before
                // recognition starts.
                await btnSpeechAccess.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechAccess.ScaleTo(1, 100, Easing.Linear);
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // The second test implies the first, so in effect existing text is kept
                    // whenever it is not blank. Whitespace-only text is replaced rather than
                    // appended to.
                    if (!string.IsNullOrEmpty(txtIMA.Text) && !string.IsNullOrWhiteSpace(txtIMA.Text))
                    {
                        // Appends with a comma separator; for example, existing "Under stairs"
                        // plus spoken "left side" becomes "Under stairs, left side".
                        txtIMA.Text = txtIMA.Text + ", " + speechText;
                        return;
                    }
                    txtIMA.Text = speechText;
                }
                else
                {
                    SpeakPopupPage pu = new SpeakPopupPage();
                    // The push is not awaited, and the handler is attached afterwards. The result
                    // arrives later through the event rather than being returned here.
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(pu, true);
                    pu.isRefresh += (s, e1) =>
                    {
                        // The event sender carries the recognized text. A sender that is not a
                        // string becomes null, and it is then written or appended as empty.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtIMA.Text) && !string.IsNullOrWhiteSpace(txtIMA.Text))
                        {
                            txtIMA.Text = txtIMA.Text + ", " + speechText;
                            return;
                        }
                        txtIMA.Text = speechText;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the accessory speech handler, but it fills txtSupplier and follows the same
        /// append-with-comma rule.
        /// </summary>
        private async void btnSpeechSupp_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                await btnSpeechSupp.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechSupp.ScaleTo(1, 100, Easing.Linear);
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    if (!string.IsNullOrEmpty(txtSupplier.Text) && !string.IsNullOrWhiteSpace(txtSupplier.Text))
                    {
                        txtSupplier.Text = txtSupplier.Text + ", " + speechText;
                        return;
                    }
                    txtSupplier.Text = speechText;
                }
                else
                {
                    SpeakPopupPage pu = new SpeakPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(pu, true);
                    pu.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtSupplier.Text) && !string.IsNullOrWhiteSpace(txtSupplier.Text))
                        {
                            txtSupplier.Text = txtSupplier.Text + ", " + speechText;
                            return;
                        }
                        txtSupplier.Text = speechText;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the other speech handlers, but it targets txtLocation.
        /// </summary>
        private async void btnSpeechLocation_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                await btnSpeechLocation.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechLocation.ScaleTo(1, 100, Easing.Linear);
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    if (!string.IsNullOrEmpty(txtLocation.Text) && !string.IsNullOrWhiteSpace(txtLocation.Text))
                    {
                        txtLocation.Text = txtLocation.Text + ", " + speechText;
                        return;
                    }
                    txtLocation.Text = speechText;
                }
                else
                {
                    SpeakPopupPage pu = new SpeakPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(pu, true);
                    pu.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtLocation.Text) && !string.IsNullOrWhiteSpace(txtLocation.Text))
                        {
                            txtLocation.Text = txtLocation.Text + ", " + speechText;
                            return;
                        }
                        txtLocation.Text = speechText;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Adds the supplier text as a dictionary item under section "Supplier" for the selected
        /// meter type, then reloads suppierItems so the new entry can be offered.
        /// </summary>
        private void btnAddMtrSuppDic_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Whitespace-only input is cleared from the box as well as rejected, so the field
                // does not keep stray spaces.
                if (string.IsNullOrEmpty(txtSupplier.Text) || string.IsNullOrWhiteSpace(txtSupplier.Text))
                {
                    txtSupplier.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requireditemName); return;
                }
                // The duplicate test uses section, room, type and the untrimmed text. A value with
                // extra spaces is therefore looked up as its own item.
                if (disctionaryService.isExistItem("Supplier", "Meter Cupboard", drpSelectedItems.SelectedItem.ToString(), txtSupplier.Text))
                {
                    Common.DisplayInfoMessage(ResourceMessage.itemExist);
                    return;
                }
                sectionitems pu = new sectionitems()
                {
                    ItemName = txtSupplier.Text,
                    RoomName = "Meter Cupboard",
                    SectionName = "Supplier",
                    TypeName = drpSelectedItems.SelectedItem.ToString()
                };
                // The list is refreshed only after a successful save. A false result leaves the UI
                // unchanged, with no message shown.
                if (disctionaryService.SaveSectionItems(pu))
                {
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                    suppierItems = meterService.GetSupplierByType(drpSelectedItems.SelectedItem.ToString());
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Switches the meter type being edited. Unsaved edits are offered for saving first, then a
        /// search popup lists selectedItems.
        /// </summary>
        private async void btnSelectedItems_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If the user picks Cancel in the confirm dialog, the popup still opens. Choosing
                // another type then reloads the fields and drops those edits.
                if (CheckForUpdateValue())
                {
                    var isConfirmed = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                    if (isConfirmed)
                    {
                        SaveMetere();
                    }
                }
                // selectedItems is copied into an array for the popup, so the popup's list is
                // fixed at the moment it opens.
                SearchReportMenuPopupPage pu = new SearchReportMenuPopupPage(selectedItems.ToArray(), ResourceMessage.selectMeter);

                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(pu, true);
                pu.isRefresh += (se, ev) =>
                {
                    string type = (string)se;
                    // The popup signals dismissal with the string "Cancel" or a null sender.
                    // Neither of these changes the selection.
                    if (type != "Cancel" && type != null)
                    {
                        drpSelectedItems.SelectedItem = type;
                        lblSelectedItems.Text = type;
                        if (drpSelectedItems.SelectedIndex != -1)
                        {
                            // Details and photos are reloaded only when the picked string matched
                            // an entry in the picker, which makes SelectedIndex non-negative.
                            GetMeterDetails(inventoryId);
                            GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the meter data and then captures a photo for the selected type. The sender must be
        /// a StackLayout, since it is cast directly for the tap animation.
        /// </summary>
        private async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var rect = (StackLayout)sender;
                await rect.ScaleTo(1.1, 100, Easing.Linear);
                await rect.ScaleTo(1, 100, Easing.BounceOut);
                // A photo is only allowed once the meter accessory field has text. Whitespace-only
                // text is cleared and rejected.
                if (string.IsNullOrEmpty(txtIMA.Text) || string.IsNullOrWhiteSpace(txtIMA.Text))
                {
                    txtIMA.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredMeterAcc);
                    return;
                }
                // An exported report cannot be edited, so the capture is refused with an
                // information message.
                if (isExported == false)
                {
                    // Nothing further happens if SaveMeterData returns false, and no message is
                    // shown from this method in that case.
                    if (SaveMeterData())
                    {
                        // Every type in selectedItems is removed from meterType after the save.
                        foreach (var item in selectedItems)
                        {
                            meterType.Remove(item);
                        }
                        drpSelectedItems.IsEnabled = true;
                        grdSelectedItems.IsEnabled = true;
                        btnDelete1.IsVisible = true;
                        // Capture is refused unless the device reports a camera and supports both
                        // photo and video capture.
                        if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported || !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
                        {
                            await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                            return;
                        }
                        var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        var Wstatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                        // Camera and storage permissions are requested together, but only when the
                        // camera permission is missing. A missing storage permission alone
                        // triggers no request.
                        if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage });
                            status = results[Plugin.Permissions.Abstractions.Permission.Camera];
                            Wstatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                        }
                        // The camera status is read again after any request. If it is still not
                        // granted, the app settings are opened; on Android a toast is shown first.
                        var permission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        if (permission != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                            }
                            Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                            return;
                        }
                        else
                        {
                            // This repeats the camera check using the status held from the first
                            // check or from the request result.
                            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                // When isUseCustomCamera is false, capture goes to
                                // MeterCameraPage, and the photo list is reloaded each time that
                                // page raises isRefresh.
                                if (isUseCustomCamera == false)
                                {
                                    MeterCameraPage camScreen = new MeterCameraPage(inventoryId, "Meter Details", drpSelectedItems.SelectedItem.ToString());
                                    Navigation.PushAsync(camScreen);
                                    camScreen.isRefresh += (s1, e1) =>
                                    {
                                        try
                                        {
                                            GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                                            Common.DisplayErrorMessage(ex.Message);
                                        }
                                    };
                                }
                                else
                                {
                                    var photo = new Plugin.Media.Abstractions.MediaFile("", null, null, null, null);
                                    // Takes one small photo with the rear camera at quality 100.
                                    var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                                    {
                                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                        CompressionQuality = 100,
                                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                                    });
                                    // A null file means the user cancelled the camera, so nothing
                                    // is saved.
                                    if (file != null)
                                    {
                                        Common.MediaFileToByte(file);
                                        // The stream is copied with its rotation applied, so the
                                        // stored bytes match the orientation seen on screen.
                                        var stream = file.GetStreamWithImageRotatedForExternalStorage();
                                        byte[] fileBytes;
                                        using (var ms = new MemoryStream())
                                        {
                                            stream.CopyTo(ms);
                                            fileBytes = ms.ToArray();
                                            photo.Dispose();
                                        }
                                        var takenDateTime = DateTime.Now;
                                        // The photo is saved before the list is reloaded, so the
                                        // new image appears in the refreshed list.
                                        ProcessPhoto(fileBytes, file.Path, takenDateTime);
                                        GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                                        file.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        ///Save Photo
        public async Task ProcessPhoto(byte[] imageBytes, String imagePath, DateTime? takenDate = null)
        {
            // There is no await in this method, so SavePhotos finishes before the returned Task
            // completes.
            SavePhotos(imageBytes);
        }
        /// <summary>
        /// Stores photo bytes against the Meter Details item of the selected type. A placeholder
        /// invdata row is created first when no item exists yet.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                Nullable<int> itemId = 0;
                var getIteminfo = meterService.IsExistItemId(inventoryId, "Meter Details", drpSelectedItems.SelectedItem.ToString());
                // The item id is read before any insert, and it is incremented in place if a new
                // row has to be created.
                itemId = meterService.GetItemIdByInvData(inventoryId, "Meter Details", drpSelectedItems.SelectedItem.ToString());
                if (getIteminfo == null)
                {
                    // The placeholder row gets the next id because ++ changes itemId itself; if
                    // the lookup returns 4, both the new row and the photo get 5. A null lookup
                    // stays null, so the row stores 0 while the photo keeps null. DateTimeAdded
                    // uses a six-digit fraction, such as "2024-01-05 09:03:07.123456".
                    invdata invdata = new invdata()
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Meter Cupboard",
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = ++itemId ?? default(int),
                        Notes = "",
                        SectionName = "Meter Details",
                        TypeName = drpSelectedItems.SelectedItem.ToString()
                    };
                    meterService.SaveMeterDataPhoto(invdata);
                }
                // When the row already exists, the photo is linked to the unincremented id taken
                // from GetItemIdByInvData.
                invphoto invphotos = new invphoto()
                {
                    InventoryID = inventoryId,
                    item_id = itemId,
                    itemPhoto = itemPhoto
                };
                meterService.InsertMeterPhoto(invphotos);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Restores the scroll content padding to 10 on three sides and 20 at the bottom when a
        /// text field loses focus.
        /// </summary>
        private void txt_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                scrContent.Padding = new Thickness(10, 10, 10, 20);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Every paint pass with a background image set stamps the time, saves the surface as a
        /// photo, and may copy it to device storage. The canvas is then hidden and the photo list
        /// reloaded.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            try
            {
                var canvas = e.Surface.Canvas;
                canvas.Clear();

                if (imgcanvasBackground != null)
                {
                    // The image is drawn at the origin unscaled, so any part larger than the
                    // surface is cut off.
                    canvas.DrawImage(imgcanvasBackground, new SkiaSharp.SKPoint(0, 0));

                    SkiaSharp.SKPaint skPaint = new SkiaSharp.SKPaint
                    {
                        Style = SkiaSharp.SKPaintStyle.Stroke,
                        Color = SkiaSharp.SKColors.Yellow,
                        StrokeWidth = 1f,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SkiaSharp.SKTextAlign.Right
                    };
                    // The text is right-aligned, so its right edge sits 50 pixels inside the image
                    // width; for a 1000-pixel image it ends at x = 950, with the baseline at y =
                    // 20.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, 20, skPaint);
                    // Snapshot captures the whole surface, including the stamped time, and Encode
                    // uses SkiaSharp's default image format.
                    var data = e.Surface.Snapshot().Encode().ToArray();
                    SavePhotos(data);
                    // The canvas is cleared after the snapshot, so the saved bytes are unaffected.
                    canvas.Clear();
                    var getSettingValue = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    // A device copy is written only when the StorePhotos setting exists and its
                    // value is exactly "1". The file name is the current time down to
                    // milliseconds.
                    if (getSettingValue != null && getSettingValue.sValue == "1")
                    {
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", data);
                    }
                    // Hiding the canvas follows the save, because a repeated paint with the
                    // background still set would save another photo.
                    CaptureimageCanvas.IsVisible = false;
                    GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
        #region Background Event
        /// <summary>
        /// Runs on the worker thread and deletes every photo in invPhotos whose IsCheckPhoto is
        /// set.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A pending cancellation stops the work before the overlay is shown or anything is
                // deleted.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Progress 1 shows the loading overlay before any deletion begins.
                backgroundWorker.ReportProgress(1);
                // The checked photos are taken once, so changes to the checkboxes during deletion
                // do not alter the list.
                var selectedPhoto = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (selectedPhoto.ToList().Count() > 0)
                {
                    for (var count = 0; count < selectedPhoto.ToList().Count(); count++)
                    {
                        reportService.DeleteInvPhotoById(inventoryId, selectedPhoto[count].id);
                    }
                    // Progress 2 is reported only when at least one photo was checked, or from the
                    // catch below. With nothing checked, only progress 1 is sent.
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
        /// Turns the worker's progress codes into UI state. Code 1 shows the overlay and disables
        /// the page, and code 2 restores the page and reloads photos.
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
                    // The half-second delay keeps the overlay visible briefly even when the
                    // deletion finishes at once.
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    // The delete bar and select-all strip are hidden, because the refreshed list
                    // starts with nothing checked.
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    // Reloading photos needs a selected type; a null selection throws, and the
                    // catch only shows the message.
                    GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                }
            }
            catch (Exception ex)
            {

                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The completed handler only requests cancellation; the UI reset happens through
                // progress code 2.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Toggles the select-all box, applies the new state to every photo, and updates the delete
        /// and move labels with the count of checked photos.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool IsChecked = false;
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = IsChecked = false;
                }
                else
                {
                    imgCheckAll.IsChecked = IsChecked = true;
                }

                // Both the backing flag and the property are set, so the count below and the
                // worker's filter read the same state.
                foreach (var v in invPhotos)
                {
                    v._IsCheckPhoto = IsChecked;
                    v.IsCheckPhoto = IsChecked;
                }
                // The count uses _IsCheckPhoto; with an empty invPhotos it is 0, so checking all
                // still hides the delete bar.
                var selectCount = invPhotos.ToList().Where(r => r._IsCheckPhoto).ToList().Count();
                if (selectCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    stkSelectAll.IsVisible = true;
                    // Both labels show the same count; for three checked photos they read "Delete
                    // (3)" and "Move photos (3)".
                    lblPhotoCount.Text = string.Format("Delete ({0})", selectCount);
                    lblMovePhotos.Text = string.Format("Move photos ({0})", selectCount);
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
