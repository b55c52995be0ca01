/*
 * Handles the photo grid of the smoke and CO alarm page. Tapping, long-pressing and select-all
 * toggle a per-photo selection that drives the delete and move bar, while a plain tap with nothing
 * selected opens a photo popup whose result moves the photo to another alarm section, uploads it
 * to Dropbox or reloads the list. Adding photos goes through OpenCamera, which shows a
 * platform-specific action sheet, checks camera permission, then either pushes a camera page or
 * captures with the media plugin and passes the bytes to ProcessPhoto before reloading with
 * GetPhotosByInvId. The handlers share the invPhotos collection, the isExported and isRefresh
 * flags and the inventoryId, sectionName and typeName fields. Every selection change recounts the
 * checked photos and resets the bar labels and the select-all box from that count, and errors are
 * written to the log file and shown to the user.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using Plugin.Media;
using Rg.Plugins.Popup.Services;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Views.Popup.NewReport;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Flips the select-all box and copies its new state onto every photo, setting both
        /// _IsCheckPhoto and IsCheckPhoto, then rebuilds the delete and move bar from a fresh
        /// count. With 4 photos, checking gives a count of 4 and the labels "Delete (4)" and "Move
        /// Photos (4)". Unchecking gives 0 and hides both the bar and the select-all row. On an
        /// empty list the count is 0 in both branches, so the bar stays hidden while the box still
        /// flips.
        /// </summary>
        void btnSelectAll_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = false;
                    foreach (var item in invPhotos)
                    {
                        item._IsCheckPhoto = false;
                        item.IsCheckPhoto = false;
                    }
                    // Every flag was just cleared, so this count is 0 and only the else branch
                    // below can run here.
                    int selectPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                    if (selectPhotoCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = $"Delete ({selectPhotoCount})";
                        lblMovePhotos.Text = $"Move Photos ({selectPhotoCount})";
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                }
                else
                {
                    imgCheckAll.IsChecked = true;
                    foreach (var item in invPhotos)
                    {
                        item._IsCheckPhoto = true;
                        item.IsCheckPhoto = true;
                    }
                    // Here the count equals the number of photos, so the bar shows unless the list
                    // is empty.
                    int selectPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                    if (selectPhotoCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = $"Delete ({selectPhotoCount})";
                        lblMovePhotos.Text = $"Move Photos ({selectPhotoCount})";
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log file, while the user only sees its
                // message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A tap has two meanings, chosen by the current selection. While at least one photo is
        /// checked, it toggles the tapped photo's selection; otherwise it opens the photo popup for
        /// that photo. The photo is read from the tile's binding context, so each tile's
        /// BindingContext has to be an invphoto.
        /// </summary>
        void BtnImage_SinglePress(System.Object sender, System.EventArgs e)
        {
            try
            {
                var selectPhotos = invPhotos.Where(r => r._IsCheckPhoto).ToList();
                int selectPhotoCount = selectPhotos.Count();
                if (selectPhotoCount > 0)
                {
                    // Walks the tile's visual tree: its first child must be a Frame whose Content
                    // is a Grid, and the second child of that Grid is the StackLayout shown as the
                    // check mark. A tile with any other layout throws here and lands in the outer
                    // catch.
                    ExtGrid grid = (ExtGrid)sender;
                    var ss = ((Grid)((Frame)((grid as ExtGrid).Children).FirstOrDefault()).Content).Children[1] as StackLayout;
                    var photoitem = (grid as BindableObject).BindingContext as invphoto;
                    // Only _IsCheckPhoto is changed here, and the check overlay's visibility is
                    // set directly instead of through IsCheckPhoto.
                    if (photoitem._IsCheckPhoto)
                    {
                        photoitem._IsCheckPhoto = false;
                        ss.IsVisible = false;
                    }
                    else
                    {
                        photoitem._IsCheckPhoto = true;
                        ss.IsVisible = true;
                    }
                    // Example: with 5 photos and 2 checked, tapping an unchecked one gives 3, so
                    // the labels read "Delete (3)" and "Move Photos (3)". Unchecking the last
                    // checked photo gives 0 and hides the bar, which returns later taps to opening
                    // the popup.
                    selectPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                    if (selectPhotoCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = $"Delete ({selectPhotoCount})";
                        lblMovePhotos.Text = $"Move Photos ({selectPhotoCount})";
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    // The select-all box is checked only when no photo is left unchecked, which
                    // keeps it in step with single taps.
                    if (invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count() > 0)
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
                    ExtGrid grid = (ExtGrid)sender;
                    var photoitem = (grid as BindableObject).BindingContext as invphoto;
                    // Exported reports can't be changed, so the popup only opens while isExported
                    // is false.
                    if (!isExported)
                    {
                        // A tile without image bytes shows a message instead of opening an empty
                        // popup.
                        if (photoitem.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }

                        var photoPopupPage = new SAlarmPhotoPopupPage(photoitem.InventoryID, photoitem.item_id,
                            photoitem.itemPhoto, isExported, photoitem.indexNo, photoitem.id,
                            sectionName, typeName);

                        // The popup reports its outcome through the sender. An int is the id of a
                        // photo to move, the string "Dropbox" asks for an upload, and "Remove"
                        // only asks for a reload. Any other value falls through without action.
                        photoPopupPage.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                //Smoke picutes move into CM Alarms
                                if (s1 is int)
                                {
                                    int photoId; photoId = (int)s1;
                                    var reportBase = reportService.GetAddressByInventoryId(inventoryId);
                                    // For Inspection jobs the photo moves straight between the two
                                    // alarm sections, and any section other than "Smoke Alarm"
                                    // sends it to "Smoke Alarm". Other job types let the user pick
                                    // a target in MoveItemPhotosPopup.
                                    if (reportBase != null && reportBase.JobType == "Inspection")
                                    {
                                        string movedSection = string.Empty;
                                        if (sectionName == "Smoke Alarm")
                                            movedSection = "CM Alarm";
                                        else
                                            movedSection = "Smoke Alarm";

                                        if (await DisplayAlert("Alert", "Are you sure to move photos to the " + movedSection, "Yes", "NO"))
                                        {
                                            UserDialogs.Instance.ShowLoading("Loading..");
                                            await Task.Delay(300);
                                            // The target is the "Photos" item of the other
                                            // section. If none is found, or its item_id isn't
                                            // positive, GetItemIdOnAlarmPhotos supplies one, and a
                                            // result of 0 or less leaves the photo where it is.
                                            var alarmsbase = alarmsService.GetAlarmsByName(inventoryId, "Photos", movedSection);
                                            if (alarmsbase != null && alarmsbase.item_id > 0)
                                            {
                                                sectionItemService.UpdateInvPhotoItemIDById(alarmsbase.item_id, photoId, inventoryId);
                                            }
                                            else
                                            {
                                                int alarmPhotosItemId = GetItemIdOnAlarmPhotos(movedSection);
                                                if (alarmPhotosItemId > 0)
                                                {
                                                    sectionItemService.UpdateInvPhotoItemIDById(alarmPhotosItemId, photoId, inventoryId);
                                                }
                                            }
                                            // isRefresh is raised before OnAppearing is called
                                            // directly, so the page reloads after the photo's
                                            // item_id has been changed.
                                            isRefresh = true;
                                            OnAppearing();
                                            UserDialogs.Instance.HideLoading();
                                        }
                                    }
                                    else
                                    {
                                        //Note: For refreash after move single photo
                                        MoveItemPhotosPopup popup = new MoveItemPhotosPopup(inventoryId, false);
                                        // Runs when the user picks a target in the move popup. The
                                        // sender must be an invdata with a positive item_id for
                                        // the photo to be reassigned, but the page reloads either
                                        // way.
                                        popup.Refresh += async (s, args) =>
                                         {
                                             try
                                             {
                                                 UserDialogs.Instance.ShowLoading("Loading..");
                                                 await Task.Delay(300);
                                                 if (s is invdata alarmInfo)
                                                 {
                                                     if (alarmInfo != null && alarmInfo.item_id > 0)
                                                     {
                                                         sectionItemService.UpdateInvPhotoItemIDById(alarmInfo.item_id, photoId, inventoryId);
                                                     }
                                                 }
                                                 isRefresh = true;
                                                 OnAppearing();
                                                 UserDialogs.Instance.HideLoading();
                                             }
                                             catch (Exception ex)
                                             {
                                                 // Loading is hidden here as well, since this handler
                                                 // has no finally block of its own.
                                                 UserDialogs.Instance.HideLoading();
                                                 FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                                 Common.DisplayErrorMessage(ex.Message);
                                             }
                                         };
                                        // The move popup is pushed without awaiting; the
                                        // reassignment happens only when its Refresh event fires.
                                        PopupNavigation.PushAsync(popup);
                                    }
                                }
                                else
                                {
                                    if (s1.ToString() == "Dropbox")
                                    {
                                        UserDialogs.Instance.ShowLoading("Uploading...");
                                        // The early return on a missing connection still hides the
                                        // loading indicator, because the finally block below runs
                                        // on return.
                                        if (!Common.isInternetConnected(this))
                                        {
                                            Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                            return;
                                        }
                                        var dropboximg = ((e1 as EventPara).dropboxImage);
                                        //Save To Dropbox
                                        var settingbase = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                        if (settingbase != null)
                                        {
                                            // The client and the stream are disposed when the
                                            // upload ends, whether it succeeds or throws.
                                            using (var dbx = new DropboxClient(settingbase.sValue))
                                            {
                                                using (var fileContent = new MemoryStream(dropboximg))
                                                {
                                                    // Each upload gets a new GUID in its name under
                                                    // /Inventory, so uploads don't replace one another
                                                    // even in Overwrite mode.
                                                    var uploadResult = await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg"
                                                        , WriteMode.Overwrite.Instance, false, null, false, null, false, null, fileContent);

                                                    Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                                    // Reloads with the same section and type the page
                                                    // was opened with.
                                                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The list reload runs right after the page is pushed,
                                            // without waiting for that page's upload.
                                            Navigation.PushAsync(new UploadDropBoxPage(dropboximg, photoitem.id, photoitem.InventoryID));
                                            GetPhotosByInvId(inventoryId, sectionName, typeName);
                                        }
                                    }
                                    else if (s1.ToString() == "Remove")
                                    {
                                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Common.DisplayErrorMessage(ex.Message);
                                UserDialogs.Instance.HideLoading();
                            }
                            finally
                            {
                                // Runs on every path, including the early return above and after
                                // the catch, so the indicator doesn't stay up.
                                UserDialogs.Instance.HideLoading();
                            }
                        };

                        PopupNavigation.PushAsync(photoPopupPage);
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
        /// A long press always selects the tapped photo and never deselects it, which is how
        /// selection mode starts. Later taps go through BtnImage_SinglePress for as long as the
        /// count stays above 0.
        /// </summary>
        void BtnImage_LongPressActivated(System.Object sender, System.EventArgs e)
        {
            try
            {
                ExtGrid grid = (ExtGrid)sender;
                var ss = ((Grid)((Frame)((grid as ExtGrid).Children).FirstOrDefault()).Content).Children[1] as StackLayout;
                var photoitem = (grid as BindableObject).BindingContext as invphoto;
                // Sets only _IsCheckPhoto. A long press on a photo that is already checked leaves
                // the count unchanged.
                photoitem._IsCheckPhoto = true;
                ss.IsVisible = photoitem._IsCheckPhoto;
                int selectPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                if (selectPhotoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = $"Delete ({selectPhotoCount})";
                    lblMovePhotos.Text = $"Move Photos ({selectPhotoCount})";
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

                //Select or deselect all
                if (invPhotos.Where(r => !r._IsCheckPhoto).ToList().Count() > 0)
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
        /// Animates the delete bar, then asks for confirmation, showing the number of photos whose
        /// IsCheckPhoto is set. The list of photos is taken when the button is tapped, before the
        /// popup answers.
        /// </summary>
        async void btnDeletePhoto_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                // Filters on IsCheckPhoto, while the count shown on the bar comes from
                // _IsCheckPhoto.
                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                var popup = new DeleteConfirmationPopupPage(ResourceMessage.confirmation,
                               ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?", null);
                PopupNavigation.PushAsync(popup, true);

                //Remove Clicked
                popup.isRefresh += (se, ev) =>
                {
                    // The popup passes its answer as the sender, and true means the user
                    // confirmed. The deletion then runs on backgroundWorker, but only when the
                    // list taken above isn't empty.
                    if (Convert.ToBoolean(se))
                    {
                        if (selectPhotos.Count() > 0)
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
        /// Forces a full, blocking collection of every generation; it releases no resources of its
        /// own.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// The button only forwards to OpenCamera, which has its own error handling.
        /// </summary>
        void btnTakePhotos_SmockAlarm_Clicked(System.Object sender, System.EventArgs e)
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

        /// <summary>
        /// Blocks adding photos to exported reports, then offers Camera or Gallery through a sheet
        /// that differs per platform: DisplayActionSheet on iOS, and an Acr.UserDialogs
        /// ActionSheetConfig on Android and Windows. isRefresh starts false and is set true only
        /// once camera permission is granted, so a cancelled or denied attempt leaves it false.
        /// Platforms other than these fall through with nothing shown.
        /// </summary>
        public async void OpenCamera()
        {
            try
            {
                if (!isExported)
                {
                    isRefresh = false;
                    #region iOS
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        string action = await DisplayActionSheet(ResourceMessage.addPhoto, "Cancel", null
                            , "Camera", "Gallery");
                        switch (action)
                        {
                            case "Camera":
                                if (Plugin.Media.CrossMedia.Current.IsCameraAvailable == false || Plugin.Media.CrossMedia.Current.IsTakePhotoSupported == false)
                                {
                                    await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                                    return;
                                }

                                // Permission is checked, requested together with storage if
                                // missing, then checked once more. If it is still not granted, the
                                // user is sent to the app settings and the method returns, so the
                                // later Granted test only sees a granted status.
                                var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                {
                                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                                    cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                                }
                                if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                {
                                    if (Device.OS == TargetPlatform.Android)
                                    {
                                        DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                                    }
                                    Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                                    return;
                                }
                                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                {
                                    isRefresh = true;
                                    // When isUseCustomCamera is false, the app's own
                                    // AlarmCameraPage takes the photo. Otherwise the media plugin
                                    // captures a small rear-camera photo at quality 100.
                                    if (!isUseCustomCamera)
                                    {
                                        Navigation.PushAsync(new AlarmCameraPage(inventoryId, sectionName));
                                    }
                                    else
                                    {
                                        // This MediaFile is built with an empty path and no stream
                                        // and is only disposed below; the captured image is read
                                        // from photo instead.
                                        var file = new Plugin.Media.Abstractions.MediaFile("", null, null, null, null);
                                        var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                                        {
                                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                            CompressionQuality = 100,
                                            DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                                        });
                                        if (photo != null)
                                        {
                                            //Create New Photo
                                            Stream stream = photo.GetStreamWithImageRotatedForExternalStorage();//Update Photo Roataion
                                            Byte[] bytes;
                                            using (MemoryStream memoryStream = new MemoryStream())
                                            {
                                                // The whole rotated image is copied into memory so
                                                // that ProcessPhoto receives a plain byte array.
                                                stream.CopyTo(memoryStream);
                                                bytes = memoryStream.ToArray();
                                                file.Dispose();//If this instance is holding onto a stream, it is released at this point, if onDispose was set, it will be invoked immediately.
                                            }
                                            DateTime previousTimestamp;
                                            // The capture time is taken after the copy and passed
                                            // to ProcessPhoto with the bytes and the file path.
                                            // The list is then reloaded to show the new photo.
                                            previousTimestamp = DateTime.Now;
                                            ProcessPhoto(bytes, photo.Path, sectionName, previousTimestamp);
                                            GetPhotosByInvId(inventoryId, sectionName, typeName);
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                                }
                                break;
                            case "Gallery":
                                OpenGallary(); break;
                        }
                        // Cancelling or dismissing the sheet matches no case, so nothing happens
                        // beyond this return.
                        return;
                    }
                    #endregion

                    #region Android
                    else if (Device.OS == TargetPlatform.Android)
                    {
                        // Android builds the sheet with Acr.UserDialogs. Each option's handler
                        // runs only when it is picked, so this method returns before any photo is
                        // taken.
                        var config = new ActionSheetConfig();
                        config.SetTitle("Add Photo");
                        config.SetCancel();
                        config.Add("Camera", async () =>
                        {
                            if (Plugin.Media.CrossMedia.Current.IsCameraAvailable == false || Plugin.Media.CrossMedia.Current.IsTakePhotoSupported == false)
                            {
                                DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                                return;
                            }

                            var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                            if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                                cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                            }
                            if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                                Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                                return;
                            }
                            
                            if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                if (!isUseCustomCamera)
                                {
                                    Navigation.PushAsync(new AlarmCameraPage(inventoryId, sectionName));
                                }
                                else
                                {
                                    var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                                    {
                                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                        CompressionQuality = 100,
                                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                                    });
                                    if (photo != null)
                                    {
                                        // Android and Windows turn the photo into bytes with
                                        // Common.MediaFileToByte instead of the rotated-stream
                                        // copy used on iOS.
                                        var bytes = Common.MediaFileToByte(photo);
                                        DateTime previousTimestamp;
                                        previousTimestamp = DateTime.Now;
                                        ProcessPhoto(bytes, photo.Path, sectionName, previousTimestamp);
                                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                                    }
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                            }

                        }, "2130837895");
                        config.Add("Gallery", async () =>
                        {
                            OpenGallary();
                        }, "2130837912");
                        UserDialogs.Instance.ActionSheet(config);
                        return;
                    }
                    #endregion

                    #region WinPhone/UWP
                    else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                    {
                        // Same sheet as on Android, but a denied permission doesn't open the app
                        // settings; it falls through to the strPermissionDenied message.
                        var config = new ActionSheetConfig();
                        config.SetTitle("Add Photo");
                        config.SetCancel();
                        config.Add("Camera", async () =>
                        {
                            if (Plugin.Media.CrossMedia.Current.IsCameraAvailable == false || Plugin.Media.CrossMedia.Current.IsTakePhotoSupported == false)
                            {
                                DisplayAlert(ResourceMessage.notification,ResourceMessage.noCamera, "OK");
                                return;
                            }

                            var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                            if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                                cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                            }
                            if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                isRefresh = true;
                                if (!isUseCustomCamera)
                                {
                                    Navigation.PushAsync(new AlarmCameraPage(inventoryId, sectionName));
                                }
                                else
                                {
                                    var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                                    {
                                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                        CompressionQuality = 100,
                                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                                    });
                                    if (photo != null)
                                    {
                                        var bytes = Common.MediaFileToByte(photo);
                                        DateTime previousTimestamp;
                                        previousTimestamp = DateTime.Now;
                                        ProcessPhoto(bytes, photo.Path, sectionName, previousTimestamp);
                                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                                    }
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                            }

                        }, "2130837877");
                        config.Add("Gallery", async () =>
                        {
                            OpenGallary();
                        }, "2130837912");
                        UserDialogs.Instance.ActionSheet(config);
                        return;
                    }
                    #endregion
                }
                else
                {
                    // Exported reports get the same not-editable message as the photo popup.
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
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
