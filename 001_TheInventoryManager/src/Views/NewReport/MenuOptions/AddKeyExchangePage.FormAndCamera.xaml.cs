/*
 * Handles the key exchange entry form: its description, comments and quantity fields, dictation
 * into them, adding a description to the item dictionary, taking photos, deleting photos in bulk,
 * and leaving the page with an unsaved-changes prompt. The handlers share page fields such as
 * inventoryId, itemId, typeName, invData and invPhotos. Taking a photo first saves the form
 * through SaveKey. It then either opens KeyExchangeCameraPage, or stamps a date on a device-camera
 * shot through ProcessPhoto and SavePhotos. Deleting checked photos runs on a BackgroundWorker
 * whose progress values 1 and 2 show and hide a loading overlay before the photo list is reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;

using System.Threading.Tasks;

using System.Globalization;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.DependencyServices;
using Acr.UserDialogs;

using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Views.Popup.Speak;
using System.IO;
using System.Net.Http;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.LatestVersion;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using TheInventoryManager.Views.Camera;
using Environment = System.Environment;
using TheInventoryManager.Views.Popup.ActionSheetMenu;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class AddKeyExchangePage : ContentPage
    {
        /// <summary>
        /// Animates the tapped delete button and asks for confirmation in a popup. The handler is
        /// attached after the popup is pushed, so the deletion happens later inside the callback,
        /// and exceptions thrown there are not caught by this method's try block.
        /// </summary>
        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnDelete = (StackLayout)sender;
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1, 100, Easing.Linear);
                var popup = new Views.Popup.Confirmation.DeleteConfirmationPopupPage(ResourceMessage.deleteKeyExchange, ResourceMessage.deleteKeyMessage);
                PopupNavigation.PushAsync(popup);
                popup.isRefresh += (se, ev) =>
                {
                    // The popup passes its answer as the sender, and Convert.ToBoolean turns it
                    // into the yes/no decision.
                    if (Convert.ToBoolean(se))
                    {
                        // Photos are removed and the page is popped only when deleting the item's
                        // data row reports success.
                        if (sectionItemService.DeleteItemInvData(inventoryId, itemId))
                        {
                            sectionItemService.DeleteInvPhoto(inventoryId, invData.item_id);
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

        /// <summary>
        /// Returning true tells Xamarin.Forms that the hardware back press was handled. The page is
        /// then popped only by CheckUpdatedOnBackNavigation, after any save prompt. The returned
        /// task is not awaited, so this method returns before the dialog is answered.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                CheckUpdatedOnBackNavigation();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            return true;
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Awaiting here lets an exception from the save prompt or navigation reach this
                // handler's catch block.
                await CheckUpdatedOnBackNavigation();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Leaves the page, but first asks whether to save if CheckForUpdateValue reports a change.
        /// Choosing Save calls SaveKeyValue and does not pop here. Choosing Cancel discards the
        /// edits and pops.
        /// </summary>
        public async Task CheckUpdatedOnBackNavigation()
        {
            if (CheckForUpdateValue())
            {
                var response = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                if (response)
                {
                    SaveKeyValue();
                }
                else
                {
                    Navigation.PopAsync();
                }
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Decides whether the form differs from what was loaded. In edit mode (invData present
        /// with a positive item_id), a text field counts as changed only when its trimmed text
        /// differs from the stored value. In add mode, any non-empty field counts. For example,
        /// stored name "Set A" and typed "Set A " trim to equal, so no change is reported. Errors
        /// are logged and treated as no change.
        /// </summary>
        public bool CheckForUpdateValue()
        {
            try
            {

                var Isedit = false;
                if (invData != null && invData.item_id > 0)
                    Isedit = true;

                bool isupdated = false;
                //chk desc
                if (!string.IsNullOrEmpty(txtDescription.Text))
                {
                    //edit
                    isupdated = true;
                    // The comparison is case-sensitive and trims only the typed text, not the
                    // stored name.
                    if (Isedit && invData.ItemName.Equals(txtDescription.Text.Trim()))
                    {
                        isupdated = false;
                    }

                    if (isupdated)
                    {
                        // A changed description ends the check at once; comments and quantity are
                        // not looked at.
                        return true;

                    }
                }

                //chk comments
                if (!string.IsNullOrEmpty(txtComments.Text))
                {
                    //edit
                    isupdated = true;

                    if (Isedit && invData.Notes.Equals(txtComments.Text.Trim()))
                    {
                        isupdated = false;
                    }

                    if (isupdated)
                    {
                        return true;

                    }
                }

                //chk qty
                if (drpQty.SelectedIndex != -1)
                {
                    //edit
                    isupdated = true;

                    // Compares the picker's selected index directly with the stored Qty value.
                    // With no selection (-1), quantity takes no part in the result.
                    if (Isedit && drpQty.SelectedIndex == invData.Qty)
                    {
                        isupdated = false;
                    }

                }

                // Reached only when neither text field reported a change, so here the quantity
                // check alone decides.
                return isupdated;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Appends dictated text to the description, separated by ", " when text is already
        /// present. Outside iOS, the speech recognition dependency service is awaited directly. On
        /// iOS, a SpeakPopupPage is shown instead, and the text arrives later through its isRefresh
        /// event, with the recognized string as the sender.
        /// </summary>
        async void btnKeySpeech_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;

                await btnKeySpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnKeySpeech.ScaleTo(1, 100, Easing.Linear);

                if (Device.OS != TargetPlatform.iOS)
                {
                    var speechRecognizer = Xamarin.Forms.DependencyService.Get<ISpeechRecognition>();
                    string response = await speechRecognizer.VoiceRecognize();
                    speechText = response;

                    // Example: the description "Spare key" plus the dictated "front door" becomes
                    // "Spare key, front door". A blank or whitespace-only description is replaced
                    // rather than appended to.
                    if (!string.IsNullOrEmpty(txtDescription.Text) && !string.IsNullOrWhiteSpace(txtDescription.Text))
                        txtDescription.Text += ", " + speechText;
                    else
                        txtDescription.Text = speechText;
                }
                else
                {
                    var popup = new SpeakPopupPage();
                    PopupNavigation.PushAsync(popup);
                    popup.isRefresh += (s, e1) =>
                    {
                        // The popup's sender is cast with as, so a non-string sender yields null,
                        // which is then written or appended as empty text.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtDescription.Text) && !string.IsNullOrWhiteSpace(txtDescription.Text))
                            txtDescription.Text += ", " + speechText;
                        else
                            txtDescription.Text = speechText;
                        return;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Adds the typed description to the item dictionary under room and section "Key Exchange"
        /// and the page's typeName. It then refreshes the name list through GetItemNameByTypeName.
        /// It stops with a message when the text is blank, longer than 100 characters, or already
        /// stored for that type.
        /// </summary>
        async void btnAddKeyDic_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnAddKey.ScaleTo(1.1, 100, Easing.Linear);
                await btnAddKey.ScaleTo(1, 100, Easing.Linear);

                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    // Clears whitespace-only input so the field shows empty next to the
                    // required-name message.
                    txtDescription.Text = string.Empty;

                    Common.DisplayInfoMessage(ResourceMessage.requireditemName);
                    return;
                }

                // The length is measured on the untrimmed text, so surrounding spaces count toward
                // the 100-character limit.
                if (txtDescription.Text.Length > 100)
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.str100Length);
                    return;
                }

                if (disctionaryService.isExistItem("Key Exchange", "Key Exchange", typeName, txtDescription.Text))
                {
                    Common.DisplayInfoMessage(ResourceMessage.itemExist);
                    return;
                }

                var sectionItem = new sectionitems { ItemName = txtDescription.Text, RoomName = "Key Exchange", SectionName = "Key Exchange", TypeName = typeName };
                if (disctionaryService.SaveSectionItems(sectionItem))
                {
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                    GetItemNameByTypeName(typeName);
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same dictation flow as btnKeySpeech_Clicked, but it writes into the comments field.
        /// </summary>
        async void btnCommentSpeech_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;

                await btnCommentSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnCommentSpeech.ScaleTo(1, 100, Easing.Linear);

                if (Device.OS != TargetPlatform.iOS)
                {
                    var speechRecognizer = Xamarin.Forms.DependencyService.Get<ISpeechRecognition>();
                    string response = await speechRecognizer.VoiceRecognize();
                    speechText = response;

                    if (!string.IsNullOrEmpty(txtComments.Text) && !string.IsNullOrWhiteSpace(txtComments.Text))
                        txtComments.Text += ", " + speechText;
                    else
                        txtComments.Text = speechText;
                }
                else
                {
                    var popup = new SpeakPopupPage();
                    PopupNavigation.PushAsync(popup);
                    popup.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtComments.Text) && !string.IsNullOrWhiteSpace(txtComments.Text))
                            txtComments.Text += ", " + speechText;
                        else
                            txtComments.Text = speechText;
                        return;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Shows the qty choices in a menu popup, and the chosen string comes back as the event
        /// sender. "Cancel" or null leave the picker and label untouched. Any other value sets
        /// both, which changes drpQty.SelectedIndex as read later by CheckForUpdateValue and
        /// SaveKey.
        /// </summary>
        void btnQty_Clicked(object sender, EventArgs e)
        {
            try
            {
                var popup = new SearchReportMenuPopupPage(qty.ToArray(), ResourceMessage.selectQty);
                PopupNavigation.PushAsync(popup);
                popup.isRefresh += (se, ev) =>
                {
                    var strMenu = (String)se;
                    if (strMenu != "Cancel" && strMenu != null)
                    {
                        drpQty.SelectedItem = strMenu;
                        lblQty.Text = strMenu;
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
        /// Requires a description, then saves the form through SaveKey so the item exists before
        /// photos are attached to it. isCameraClick is set before that call, and photo capture
        /// continues only when SaveKey returns true.
        /// </summary>
        async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnCamera = (StackLayout)sender;
                await btnCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnCamera.ScaleTo(1, 100, Easing.BounceOut);
                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    txtDescription.Text = string.Empty;

                    Common.DisplayErrorMessage(ResourceMessage.requiredDescription);
                    return;
                }

                isCameraClick = true;
                if (SaveKey(typeName, txtDescription.Text, drpQty.SelectedIndex, txtComments.Text) == true)
                {

                    IsUpdateUI = false;
                    // All three capability checks must pass, including video support, or the user
                    // is told there is no camera.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                        return;
                    }

                    // Both statuses are read, but only camera permission gates capture. When it is
                    // missing, camera and storage are requested together, and the returned
                    // statuses replace the ones just read.
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                        cameraStatus = results[Permission.Camera];
                        storageStatus = results[Permission.Storage];
                    }

                    // The camera status is read again after any request. If access is still not
                    // granted, Android also shows a toast, every platform opens the app settings,
                    // and the handler stops.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
                    {
                        if (Device.OS == TargetPlatform.Android)
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);

                        CrossPermissions.Current.OpenAppSettings();
                        return;
                    }

                    // cameraStatus holds the first reading or the request result. If it is not
                    // Granted, the else branch shows the permission-denied message.
                    if (cameraStatus == PermissionStatus.Granted)
                    {

                        // When the UseCustomCamera setting is off, KeyExchangeCameraPage takes the
                        // photos. Whenever that page raises isRefresh, this page reloads its photo
                        // list for the same inventory, type and item.
                        if (!isUseCustomCamera)
                        {
                            KeyExchangeCameraPage keyCameraPage = new KeyExchangeCameraPage(inventoryId, "Key Exchange", typeName, "Key Exchange", itemId);
                            Navigation.PushAsync(keyCameraPage);
                            keyCameraPage.isRefresh += (s1, e1) => {
                                try
                                {
                                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                                }
                                catch (Exception ex)
                                {
                                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                    Common.DisplayErrorMessage(ex.Message);
                                }
                            };

                            return;
                        }

                        MediaFile file = new MediaFile("", null, null, null, null);
                        // Device camera path: a small, full-quality photo from the rear camera. A
                        // cancelled capture returns null, and nothing is saved.
                        var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 100,
                            DefaultCamera = CameraDevice.Rear
                        });

                        if (photo != null)
                        {
                            Common.MediaFileToByte(photo);
                            // The rotated stream is copied into a byte array, which ProcessPhoto
                            // stamps and stores before the list is reloaded and the photo is
                            // disposed.
                            var tmpByteArray = photo.GetStreamWithImageRotatedForExternalStorage();

                            byte[] bytes;
                            using (var memoryStream = new MemoryStream())
                            {
                                tmpByteArray.CopyTo(memoryStream);
                                bytes = memoryStream.ToArray();
                                file.Dispose();
                            }
                            // The capture time is passed on so that platforms which ignore the
                            // image's own date still get a stamp.
                            var takenDate = DateTime.Now;
                            ProcessPhoto(bytes, photo.Path, typeName, takenDate);
                            GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                            photo.Dispose();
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

        /// <summary>
        /// Reads the UseCustomCamera setting into isUseCustomCamera, which btnCamera_Clicked uses
        /// to pick the capture path. Only the value "1" turns the flag on; any other stored value
        /// turns it off. A missing setting leaves the flag as it was.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var settingsData = settingsService.GetSettingByName(Utility.Settings.UseCustomCamera.ToString());
                if (settingsData != null)
                {
                    isUseCustomCamera = settingsData.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Compresses the image and decodes it with SkiaSharp. It draws the taken date in yellow
        /// 15-point text, right-aligned 10 pixels from the right edge and 5 pixels above the
        /// bottom. It then re-encodes the image as JPEG at quality 100 and stores it through
        /// SavePhotos. When the StorePhotos setting is "1", the same bytes are also saved to the
        /// device's TimPhotos folder.
        /// </summary>
        public async Task drawOnImage1(byte[] imageBytes, string imagePath, string itemName, DateTime? takenDate = null)
        {

            Stream stream = new MemoryStream(Common.CompressImage(imageBytes));
            using (SKManagedStream skstream = new SKManagedStream(stream))
            {
                using (SKBitmap bitmap = SKBitmap.Decode(skstream))
                {
                    SKCanvas canvas = new SKCanvas(bitmap);
                    SKPaint paint = new SKPaint();

                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.Color = new SKColor(255, 255, 0);
                    paint.StrokeWidth = 0.6f;
                    paint.TextSize = 15;
                    paint.IsAntialias = true;
                    paint.TextAlign = SKTextAlign.Right;



                    // The photo's own taken date is preferred, but Windows uses the passed-in
                    // time, and iOS the passed-in time or, when none is passed, the current time.
                    DateTime? takenDateCheckIn = null;
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        takenDateCheckIn = Common.GetTakenDateFromImage(imagePath);
                    }

                    if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                    {
                        takenDateCheckIn = takenDate;
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        takenDateCheckIn = takenDate ?? DateTime.Now;
                    }

                    // No date is drawn when none was found, but the photo is still encoded and
                    // saved.
                    if (takenDateCheckIn != null)
                    {
                        // hh is the 12-hour clock with no AM/PM marker, so morning and afternoon
                        // times print alike. The month abbreviation follows the current culture.
                        canvas.DrawText(takenDateCheckIn.Value.ToString("dd MMM yyyy hh:mm"), bitmap.Width - 10, bitmap.Height - 5, paint);
                    }

                    var encodedData = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100);
                    var photoBytes = encodedData.ToArray();
                    SavePhotos(photoBytes, itemName);

                    var settingsData = settingsService.GetSettingByName(Utility.Settings.StorePhotos.ToString());
                    if (settingsData != null && settingsData.sValue == "1")
                    {
                        // The file name is the current time to the millisecond: yyyyMMddHHmmssfff
                        // yields 17 digits.
                        await DependencyService.Get<IMediaService>().SaveImageFile(DateTime.Now.ToString("yyyyMMddHHmmssfff"), "TimPhotos", photoBytes);
                    }
                }
            };
        }

        /// <summary>
        /// Stamps the date through PhotoProcessing.DrawTextOnImage and saves the result. Reading
        /// task.Result blocks the caller until the drawing task ends. A failure surfaces here as an
        /// exception, which is logged and shown.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, string itemName, DateTime? takenDate = null)
        {
            try
            {
                var task = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                SavePhotos(task.Result, itemName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stores the photo bytes as an invphoto row tied to the page's inventoryId and itemId.
        /// When IsExistItemId returns null, a local item id is computed as GetItemIdByInvData's
        /// value plus one.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto, string itemName)
        {
            try
            {
                int? itemId = 0;
                // The local itemId declared above shadows the page field within this method.
                if (sectionItemService.IsExistItemId(inventoryId, this.itemId) == null)
                {
                    itemId = sectionItemService.GetItemIdByInvData(inventoryId);
                    itemId = itemId + 1;

                    var invData = new invdata()
                    {

                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Key Exchange",
                        RoomLabel = "Key Exchange",
                        Colour = "",
                        Condition = "",
                        ItemName = itemName,
                        DateTimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                        item_id = itemId.GetValueOrDefault(),
                        Notes = "",
                        SectionName = "Key Exchange",
                        TypeName = typeName
                    };
                }

                // The photo row uses this.itemId, the page field, not the local itemId computed
                // above.
                var invPhoto = new Domain.Local.invphoto
                {
                    InventoryID = inventoryId,
                    item_id = this.itemId,
                    itemPhoto = itemPhoto
                };

                sectionItemService.InsertKeyPhoto(invPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Runs on the worker thread. Unless cancellation is pending, it deletes every photo in
        /// invPhotos whose IsCheckPhoto is set. ReportProgress(1) before and ReportProgress(2)
        /// after drive the overlay in BackgroundWorker_ProgressChanged. With nothing checked, no
        /// progress is reported, so the overlay never appears.
        /// </summary>
        void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                var photos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (photos.Count() > 0)
                {
                    backgroundWorker.ReportProgress(1);
                    foreach (var photo in photos)
                    {
                        sectionItemService.DeleteInspPhoto(inventoryId, photo.id);
                    }
                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                // Reporting 2 on failure still hides the overlay and reloads the list, so the page
                // is not left disabled.
                backgroundWorker.ReportProgress(2);
            }
        }

        /// <summary>
        /// Value 1 shows the loading overlay and disables the page. Value 2 waits half a second,
        /// hides the overlay, requests cancellation, re-enables the page, hides the delete bar and
        /// reloads the photos so the deleted ones disappear.
        /// </summary>
        async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                if (e.ProgressPercentage == 2)
                {
                    await Task.Delay(500);
                    loading.IsVisible = false;
                  
                    backgroundWorker.CancelAsync();

                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Requests cancellation once the work finishes. CancelAsync only sets CancellationPending,
        /// which DoWork checks when it starts.
        /// </summary>
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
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
        /// Reports whether the originating check-in has initial photos for this key item, by
        /// building an InitialReportPhotoPage and asking it. Any exception is treated as no photos.
        /// </summary>
        public bool IsInitialPhotoAvailabel(int originCheckInId)
        {
            try
            {
                InitialReportPhotoPage initialPhotoPage = new InitialReportPhotoPage(originCheckInId, itemId, InnitialPhotoPage.KeyExchange.ToString(),
                                                                           inventoryId, null, "Key Exchange", typeName, "Key Exchange");
                return initialPhotoPage.CheckHasInitialPhotos();
            }
            catch (Exception)
            {
                return false;
            }

          
        }

        /// <summary>
        /// The origin check-in id is read from the button's ClassId. Convert.ToInt32 gives 0 for
        /// null and throws into the catch block for non-numeric text.
        /// </summary>
        void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {

            try
            {
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(btnInitialReportPhoto.ClassId), itemId, InnitialPhotoPage.KeyExchange.ToString(),
                                                                              inventoryId, null,"Key Exchange",typeName,"Key Exchange"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Toggles the select-all check and applies the new state to every photo, setting both
        /// _IsCheckPhoto and IsCheckPhoto. Since every photo gets the same state, the count is
        /// either all of them or zero. For example, three photos show "Delete (3)" and "Move Photos
        /// (3)". With none checked, or an empty list, the delete bar and the select-all row are
        /// hidden.
        /// </summary>
        void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool isChecked = false;
                if (imgCheckAll.IsChecked)
                {
                    isChecked = imgCheckAll.IsChecked = false;
                }
                else
                {
                    isChecked = imgCheckAll.IsChecked = true;
                }

                foreach (var photo in invPhotos)
                {
                    photo._IsCheckPhoto = isChecked;
                    photo.IsCheckPhoto = isChecked;
                }
                var photoCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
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
    }


}
