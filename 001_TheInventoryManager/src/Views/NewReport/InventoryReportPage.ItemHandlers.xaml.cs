/*
 * Handles the inventory report page's user actions. Pulling the header item list reruns the page's
 * appearing logic. The menu button opens the flyout. Tapping an item row opens the item editor
 * unless the report is exported, and a room's button shows a popup of room actions. A video
 * capture routine checks camera support and permissions before recording, then keeps the recorded
 * bytes, path and extension in page fields. Most handlers catch their exceptions, append them to
 * the log file and show the message to the user.
 */
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport.OpenTemplate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    public partial class InventoryReportPage : ContentPage, IDisposable
    {
        private void FlvHeaderItems_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // OnAppearing is called directly so the page reloads the same way as when it is
                // shown; the spinner is cleared after it returns.
                flvHeaderItems.IsRefreshing = true;
                OnAppearing();
                flvHeaderItems.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                // The log entry starts on a new line with an " [Error] " marker and the full
                // exception text, while the user sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region ScrollView Event
        private void ScrRooms_Scrolled(object sender, ScrolledEventArgs e)
        {
        }
        #endregion

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            // The cast requires Common.MasterPage to be a FlyoutPage; any other page type throws
            // and is logged below.
            try
            {
                ((FlyoutPage)Common.MasterPage).IsPresented = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Take Video
        private async void takeVideo()
        {
            try
            {
                // A camera must be present and both photo and video capture supported; otherwise
                // the user is notified and no permission is requested.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported || !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
                {
                    await DisplayAlert(Resource.ResourceMessage.notification, Resource.ResourceMessage.noCamera, "OK");
                    return;
                }

                var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                // Permissions are requested only when either one is missing; both are asked for
                // together and both statuses are replaced from the returned dictionary.
                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }

                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    Common.DisplayInfoMessage("Only take 3 minutes video will be recorded.");
                    // Recording is capped at three minutes in low quality, using the rear camera
                    // by default, which matches the notice shown just before.
                    Plugin.Media.Abstractions.MediaFile file = await Plugin.Media.CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions
                    {
                        DesiredLength = TimeSpan.FromMinutes(3),
                        Quality = Plugin.Media.Abstractions.VideoQuality.Low,
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                    });

                    // A null file means no video was returned, so the fields keep whatever values
                    // they held before.
                    if (file != null)
                    {
                        videoBytes = Common.StreamToImage(file.GetStream());
                        filePath = file.Path;
                        // The extension keeps its dot, for example "/videos/clip.mp4" gives
                        // ".mp4".
                        fileExtension = Path.GetExtension(file.Path);
                    }
                }
                else
                {
                    Common.DisplayInfoMessage("Permissions Denied, Unable to take video.");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        public bool GetFixFlo_Setting()
        {
            try
            {
                // The setting is looked up by the enum member's name.
                settings setting = settingsService.GetSettingByName(Settings.FixFloEnabled.ToString());
                // When the setting is missing, the field keeps its previous value and that value
                // is returned.
                if (setting != null)
                {
                    // Only the exact string "1" enables the feature; "0", "true" or anything else
                    // disables it.
                    isFixFloEnabled = (setting.sValue == "1") ? true : false;
                }
                return isFixFloEnabled;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // On error, false is returned but the field is left unchanged.
                return false;
            }
        }

        private void BtnTappedItem_Tapped(object sender, EventArgs e)
        {
            try
            {
                var li = sender as ListView;
                if (li != null) li.SelectedItem = null;

                InspectionItemHeader itemCatg = null;

                // The sender must be a StackLayout; any other type throws and is logged below.
                var label = (StackLayout)sender;
                itemCatg = label.BindingContext as InspectionItemHeader;

                if (itemCatg != null)
                {
                    // The category ID is found by matching the category label text; FirstOrDefault
                    // gives 0 when no name matches.
                    int getCategoryID = categoryNames.Where(x => x.InspectionCategoryName == lblCategoryName.Text).Select(x => x.InspectionCategoryID).FirstOrDefault();
                    // Exported reports cannot be edited, so they only show a notice. The
                    // navigation is not awaited.
                    if (!isExported)
                        Navigation.PushAsync(new EditItemTemplatePage(inventoryId, itemCatg.ItemID, itemCatg.ItemName, getCategoryID, isExported, itemCatg.TemplateTypeNumber, lblCategoryName.Text, itemCatg.SubText));
                    else
                        Common.DisplayInfoMessage(Resource.ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                var li = sender as ListView;
                if (li != null) li.SelectedItem = null;

                ImageButton imgBtn = (ImageButton)sender;
                // A missing room binding leaves invRooms null, and reading RoomLabel then throws
                // into the catch.
                var invRooms = imgBtn.BindingContext as invrooms;

                // The popup title is the roomOption resource text followed by the room label.
                var roomOptionsPopupPage = new Views.Popup.ActionSheetMenu.RoomOptionMenuPopupPage(new string[] { "Add Items", "Copy Room", "Delete Room", "Rename Room", "Review" }, Resource.ResourceMessage.roomOption + invRooms.RoomLabel);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(roomOptionsPopupPage, true);
                roomOptionsPopupPage.isRefresh += (eventSender, eventArgs) =>
                {
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        // The rows' own tap recognisers take the tap from the lists, so they pass it on as the
        // lists' ItemTapped would.
        private void MyViewCell_Tapped(object sender, EventArgs e)
        {
            // The group argument is null and the tapped item is the row view's BindingContext, the
            // same object the list would report.
            flvRooms_FlowItemTapped(flvRooms, new ItemTappedEventArgs(null, (sender as View).BindingContext));
        }

        private void ChildViewCell_Tapped(object sender, EventArgs e)
        {
            flvHeaderItems_FlowItemTapped(flvHeaderItems, new ItemTappedEventArgs(null, (sender as View).BindingContext));
        }

        public void Dispose()
        {
            // Dispose releases nothing itself; it only forces a blocking collection of every
            // generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
