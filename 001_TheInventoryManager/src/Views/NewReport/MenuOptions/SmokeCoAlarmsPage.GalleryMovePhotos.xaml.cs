/*
 * Adds photos to the smoke and carbon monoxide alarm section from the gallery, Dropbox or the
 * camera, and moves checked photos to another section's photo item. Tap handlers first save the
 * page's alarm fields through AddAlarms and then open a photo source. Picked or captured image
 * bytes go through ProcessPhoto with the current sectionName, and the list is then reloaded with
 * GetPhotosByInvId. All of these methods share page state: inventoryId, sectionName, typeName,
 * isRefresh, isExported and the invPhotos list. Moving photos changes each selected photo's item
 * id, either straight to the other alarm section or to an item chosen in a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Acr.UserDialogs;
using Plugin.Permissions;
using TheInventoryManager.DependencyServices;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using System.IO;
using TheInventoryManager.Resource;
using TheInventoryManager.Domain;
using SkiaSharp;
using Xamarin.Forms.Internals;
using TheInventoryManager.Domain.Local;
using Dropbox.Api.Files;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.MovePhotos;
using Rg.Plugins.Popup.Extensions;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage : ContentPage, IDisposable
    {
        #region Open Gallery

        /// <summary>
        /// The path depends on the platform. On Android and iOS only OpenGallery is awaited and its
        /// result is not handled here. On Windows and Windows Phone each returned image is
        /// processed and the list is reloaded. Any other platform does nothing.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> pickedFiles = new List<ImageDetails>();
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    pickedFiles = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // An empty pick skips both processing and the reload, so cancelling the picker
                    // leaves the page as it was.
                    if (pickedFiles.Count() > 0)
                    {
                        foreach (var item in pickedFiles.ToList())
                        {
                            ProcessPhoto(item.image, item.imgPath, sectionName, item.takenDate);
                        }
                        // isRefresh is cleared before this reload, while the camera path sets it
                        // to true.
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                    }
                }
            }
            catch(Exception ex)
            {
                // This is an async void method, so any exception it does not catch here would be
                // lost to the caller; it is logged and shown instead.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Offers a choice between Gallery and Dropbox. For Dropbox, whether a stored token setting
        /// exists decides between opening the picker directly and first pushing UploadDropBoxPage,
        /// whose refreshPage event then opens the picker. Unlike the tap handlers, this method does
        /// not call AddAlarms first.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                var choice = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                // The action sheet gives back the cancel label when the user cancels; a null or
                // empty result is also ignored.
                if (!String.IsNullOrEmpty(choice) && choice != "Cancel")
                {
                    if (choice == "Dropbox")
                    {
                        settings dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                        if (dropBoxSettings != null)
                        {
                            OpenDropboxUI(dropBoxSettings);
                        }
                        else
                        {
                            var uploadDropBoxView = new DropBox.UploadDropBoxPage(false);
                            uploadDropBoxView.refreshPage += (s1, e1) =>
                            {
                                // Passing null makes OpenDropboxUI read the token setting again
                                // when the event fires, instead of reusing the missing value found
                                // here.
                                OpenDropboxUI(null);
                            };

                            // The push is not awaited, so this method returns while the upload
                            // page is still showing.
                            Navigation.PushAsync(uploadDropBoxView);
                        }
                    }
                    else
                    {
                        // The Gallery choice repeats the platform branching of OpenGallary,
                        // including the Windows-only processing and reload.
                        List<ImageDetails> pickedFiles = new List<ImageDetails>();
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            await DependencyService.Get<IMediaService>().OpenGallery();
                        }
                        else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            pickedFiles = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                            if (pickedFiles.Count() > 0)
                            {
                                foreach (var item in pickedFiles.ToList())
                                {
                                    ProcessPhoto(item.image, item.imgPath, sectionName, item.takenDate);
                                }
                                isRefresh = false;
                                GetPhotosByInvId(inventoryId, sectionName, typeName);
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
        }

        /// <summary>
        /// The popup reports a chosen image by raising refresh with the image bytes as the sender;
        /// a sender that is not a byte array is ignored. ProcessPhoto is called with no file path
        /// and without a taken date.
        /// </summary>
        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
            }

            var dropboxView = new DropboxImagesPopup(dropBoxSettings);
            dropboxView.refresh += (s1, e1) =>
            {
                var image = s1 as byte[];
                if (image != null)
                {
                    // The loading dialog wraps the processing and the reload, which run
                    // synchronously inside the event handler.
                    UserDialogs.Instance.ShowLoading("Loading..");
                    ProcessPhoto(image, null, sectionName);
                    isRefresh = false;
                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                    UserDialogs.Instance.HideLoading();
                }
            };
            // The popup push is not awaited; the image is handled later in the refresh handler.
            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(dropboxView);
        }

        /// <summary>
        /// Runs OpenCamera inside a try block so that a failure is logged and shown rather than
        /// thrown from the click event.
        /// </summary>
        void BtnTakePhotos_CMAlarm_Clicked(object sender, EventArgs e)
        {
            try
            {
                OpenCamera();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Tap Events

        /// <summary>
        /// Plays a short grow-and-bounce animation on the tapped StackLayout, then checks
        /// isExported, camera capability and permissions, in that order. An exported report gets
        /// only the rptNotEdited message, and its alarm fields are not saved.
        /// </summary>
        private async void btnCamera_Tapped(object sender, EventArgs e)
        {
            try
            {
                StackLayout btnCamera = (StackLayout)sender;
                await btnCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnCamera.ScaleTo(1, 100, Easing.BounceOut);
                if (!isExported)
                {
                    AddAlarms();
                    // The camera path is refused unless camera, photo capture and video capture
                    // are all reported as supported.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                        return;
                    }
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    var photoStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        // Camera and storage are requested together only when the camera is not
                        // yet granted, and the returned statuses replace the ones read above.
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                        cameraStatus = results[Permission.Camera];
                        photoStatus = results[Permission.Storage];
                    }
                    // The camera status is checked again after any request. If it is still not
                    // granted, Android also shows a toast, and the app settings are opened on
                    // every platform.
                    var cameraPermisionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraPermisionStatus != PermissionStatus.Granted)
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    else
                    {
                        // This tests the status from the check or request above, not the re-check,
                        // so the permission-denied message shows only when those two disagree.
                        if (cameraStatus == PermissionStatus.Granted)
                        {
                            isRefresh = true;
                            // When isUseCustomCamera is false, the page's AlarmCameraPage is
                            // pushed; when it is true, the Plugin.Media camera is used directly.
                            if (!isUseCustomCamera)
                            {
                                Navigation.PushAsync(new Views.Camera.AlarmCameraPage(inventoryId, sectionName));
                            }
                            else
                            {
                                MediaFile file = new MediaFile("", null);
                                // This asks for a small photo at full JPEG quality from the rear
                                // camera; Plugin.Media returns null when the user cancels, and
                                // nothing more happens then.
                                MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                {
                                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                    CompressionQuality = 100,
                                    DefaultCamera = CameraDevice.Rear
                                });
                                if (photo != null)
                                {
                                    // The stream is rotated to match the capture orientation and
                                    // copied into a byte array before processing.
                                    var stream = photo.GetStreamWithImageRotatedForExternalStorage();
                                    byte[] imagedata = null;
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        stream.CopyTo(ms);
                                        imagedata = ms.ToArray();
                                        file.Dispose();
                                    }
                                    // The current time is used as the taken date for camera
                                    // captures.
                                    DateTime tmpDate = DateTime.Now;
                                    ProcessPhoto(imagedata, photo.Path, sectionName, tmpDate);
                                    // isRefresh keeps the true value set above during this reload.
                                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                                }
                            }
                        }
                        else
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                        }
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
        /// Follows the same gate as the camera tap: it animates, refuses exported reports, saves
        /// the alarm fields and then opens the gallery. OpenGallary is async void and so runs on
        /// without being awaited.
        /// </summary>
        private async void btnGallery_Tapped(object sender, EventArgs e)
        {
            try
            {
                StackLayout btnCameraGallary = (StackLayout)sender;
                await btnCameraGallary.ScaleTo(1.1, 100, Easing.Linear);
                await btnCameraGallary.ScaleTo(1, 100, Easing.BounceOut);
                if (!isExported)
                {
                    AddAlarms();
                    OpenGallary();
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
        #endregion

        /// <summary>
        /// Saves the four smoke alarm fields and then the four carbon monoxide fields, and finally
        /// reloads the inventory data. An exception stops the remaining saves but is caught here,
        /// so the calling tap handler still goes on to open the camera or gallery.
        /// </summary>
        public void AddAlarms()
        {
            try
            {
            SaveEveryFloor();
            saveWorkingOdr();
            SaveAlarmsPowered();
            SavesSmokeLocationNotes();
            SaveCarbonAlarmsEveryFloor();
            SaveCarbonAlarmsWorkingOdr();
            SaveCarbonAlarmsPowered();
            SavesCarbonLocationNotes();
            getInvDataByInvId(inventoryId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Move Photos
        /// <summary>
        /// Works only on photos whose IsCheckPhoto is true; with none checked, the tap does nothing
        /// after the animation.
        /// </summary>
        private async void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);

                // The selection is taken at tap time and captured by the popup handler below, so
                // photos checked later are not included.
                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();

                if (selectPhotos.Count > 0)
                {
                    var address = reportService.GetAddressByInventoryId(inventoryId);

                    if (address != null)
                    {
                        // For these two job types, photos go straight to the other alarm section
                        // and the method returns. Any other job type, or a missing address, falls
                        // through to the popup.
                        if (address.JobType == "Inspection" || address.JobType == "Legionella Risk Assessment")
                        {
                            string movedSection = string.Empty;
                            // This is a toggle: "Smoke Alarm" moves to "CM Alarm", and any other
                            // section name moves to "Smoke Alarm".
                            if (sectionName == "Smoke Alarm")
                            {
                                movedSection = "CM Alarm";
                            }
                            else
                            {
                                movedSection = "Smoke Alarm";
                            }
                            // Any answer other than "Yes" returns without changes.
                            var answer = await DisplayAlert("Alert", "Are you sure to move photos to the " + movedSection, "Yes", "NO");

                            if (answer == true)
                            {
                                UserDialogs.Instance.ShowLoading("Loading..");
                                await Task.Delay(300);
                                // The target is the target section's "Photos" row. If that row is
                                // missing or has no positive item_id, GetItemIdOnAlarmPhotos finds
                                // or creates it.
                                invdata data = alarmsService.GetAlarmsByName(inventoryId, "Photos", movedSection);
                                if (data != null && data.item_id > 0)
                                {
                                    foreach (invphoto item in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(data.item_id, item.id, inventoryId);
                                    }
                                }
                                else
                                {
                                    int itemId = GetItemIdOnAlarmPhotos(movedSection);

                                    // A zero item id means the lookup failed. No photo is moved,
                                    // but the page is still refreshed below.
                                    if (itemId > 0)
                                    {
                                        foreach (invphoto item in selectPhotos)
                                        {
                                            sectionItemService.UpdateInvPhotoItemIDById(itemId, item.id, inventoryId);
                                        }
                                    }
                                }
                                isRefresh = true;
                                // OnAppearing is called directly, with isRefresh set to true, to
                                // reload the page after the item ids change.
                                OnAppearing();
                                UserDialogs.Instance.HideLoading();
                            }
                            else
                            {
                                return;
                            }
                            return;
                        }
                    }

                    // The popup reports the chosen target item by raising Refresh with an invdata
                    // as the sender.
                    var movePhotoPopup = new MoveItemPhotosPopup(inventoryId, false);

                    movePhotoPopup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            invdata data = s as invdata;
                            // A sender that is not an invdata, or has an item_id of zero or less,
                            // moves nothing, yet the page is still refreshed.
                            if (data != null && data.item_id > 0)
                            {
                                
                                foreach (invphoto item in selectPhotos)
                                {
                                    sectionItemService.UpdateInvPhotoItemIDById(data.item_id, item.id, inventoryId);
                                }


                            }
                            isRefresh = true;
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            // The handler runs after this method has returned, so it needs its own
                            // catch to hide the loading dialog and report the error.
                            UserDialogs.Instance.HideLoading();

                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(movePhotoPopup);
                }

            }
            catch (Exception ex)
            {
                // Errors in this handler are caught so the async void method cannot crash the app.
                // The loading dialog is hidden and the error is shown.
                UserDialogs.Instance.HideLoading();
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }



        }
        /// <summary>
        /// Returns the item id of the "Photos" row for the given section, creating that row when it
        /// does not exist. The parameter hides the page's sectionName field. For example, if
        /// GetItemIdByInvData returns 7 and no row exists, a row with item_id 8 is saved and 8 is
        /// returned. If IsExistAlarmsData returns 5, no row is saved and 5 is returned.
        /// </summary>
        public int GetItemIdOnAlarmPhotos(string sectionName)
        {
            try
            {
                int? itemId = 0;
                itemId = alarmsService.GetItemIdByInvData(inventoryId);
                itemId = itemId + 1;
                var invData = alarmsService.IsExistAlarmsData(inventoryId, sectionName, "Photos");

                // A non-zero result from IsExistAlarmsData is treated as the existing row's item
                // id.
                if (invData == 0)
                {
                    // The new row belongs to the "Alarms" room with empty text fields and a zero
                    // quantity. DateTimeAdded is written as the current local time in a 24-hour
                    // format with six fractional-second digits.
                    invdata add = new invdata()
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Alarms",
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = itemId.GetValueOrDefault(),
                        Notes = "",
                        SectionName = sectionName,
                        TypeName = "Photos"
                    };
                    alarmsService.SaveInvDataPhoto(add);
                }
                else
                {
                    itemId = invData;
                }

                return itemId.Value;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // Zero is the failure value; MovePhotoTap_Tapped then moves no photos.
                return 0;
            }

        }



        #endregion
    }
}
