/*
 * Event handlers for the item template edit page: tapping the field-name row flips its checkbox, a
 * dictionary popup appends a chosen phrase to the comments, a switch updates a YES/NO label, and
 * photo actions move photos to another item or upload them to Dropbox. Most handlers set the
 * shared isUpdateValue flag when the user changes something. The popups report back through their
 * isRefresh and Refresh events. Those callbacks write through sectionItemService and then reload
 * the page with OnAppearing or GetImageByItemId.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    /// <summary>
    /// Edit item template page.
    /// </summary>
    public partial class EditItemTemplatePage
    {
        /// <summary>
        /// Ons the CheckBox by field name tapped.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="e2">E2.</param>
        void onCheckBoxByFieldNameTapped(object s1, EventArgs e2)
        {
            try
            {
                // The cast throws InvalidCastException when the sender is not a StackLayout, and
                // the catch below turns that into an error message.
                StackLayout stackLayout = (StackLayout) s1;

                // The flag is set before the flip. Changing IsChecked raises the checkbox's
                // CheckedChanged event.
                isUpdateValue = true;

                if (chkFieldName.IsChecked)
                    chkFieldName.IsChecked = false;
                else
                    chkFieldName.IsChecked = true;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Ons the chk field name checked changed.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="e1">E1.</param>
        void onChkFieldNameCheckedChanged(object s1, CheckedChangedEventArgs e1)
        {
            // The flag is set only when the checkbox disagrees with the stored answer, compared
            // case-insensitively. For example, FieldAnswer "True" with the box now unchecked sets
            // it. Answers other than "true" or "false" never set it, and a null or empty answer
            // always does.
            if (!string.IsNullOrEmpty(item.FieldAnswer))
            {
                // Because && binds tighter than ||, this reads as two separate mismatch cases
                // joined by or.
                if (item.FieldAnswer.ToLower() == "true" && !chkFieldName.IsChecked ||
                    item.FieldAnswer.ToLower() == "false" && chkFieldName.IsChecked)
                {
                    isUpdateValue = true;
                }
            }
            else
            {
                isUpdateValue = true;
            }
        }

        /// <summary>
        /// Ons the dictionary list tapped.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="e1">E1.</param>
        async void onDictionaryListTapped(object s1, EventArgs e1)
        {
            try
            {
                await imgDictionaryList.ScaleTo(1.1, 100, Easing.Linear);
                await imgDictionaryList.ScaleTo(1, 100, Easing.Linear);
                // The popup lists dictionaryOptions as an array. The push is not awaited, so the
                // handler is attached right after the popup opens, before the user can pick.
                var popup = new DictionaryMenuListPopupPage(dictionaryOptions.ToArray(), ResourceMessage.selectOption);
                PopupNavigation.PushAsync(popup);
                popup.isRefresh += (se, ev) =>
                {
                    // The sender carries the chosen phrase as a string. "Cancel" leaves the
                    // comments and the flag untouched.
                    var value = se as string;
                    if (value != "Cancel")
                    {
                        if (se != null)
                        {
                            isUpdateValue = true;
                            // Existing non-blank text gets the phrase on a new line, so "Clean"
                            // plus "Scratched" becomes "Clean", newline, "Scratched". Blank or
                            // whitespace-only text is replaced instead.
                            if (!string.IsNullOrEmpty(txtComments.Text) &&
                                !string.IsNullOrWhiteSpace(txtComments.Text))
                                txtComments.Text += Environment.NewLine +
                                                    value;
                            else
                                txtComments.Text = value;
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Ons the yes no toggled.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="e1">E1.</param>
        void onYesNoToggled(object s1, ToggledEventArgs e1)
        {
            try
            {
                isUpdateValue = true;
                // The label follows the switch's new value rather than reading the control.
                if (e1.Value)
                    lblYesNo.Text = "YES";
                else
                    lblYesNo.Text = "NO";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The sender selects the action. An int is a photo id to move to another item, and the
        /// strings "Dropbox" and "Remove" pick those actions. Any other sender does nothing.
        /// </summary>
        async void onPhotoActionSelected(invphoto invPhoto, object s1, EventArgs e1)
        {
            try
            {
                if (s1 is int)
                {
                    int photoItemId = (int) s1;
                    var popup = new MoveItemPhotosPopup(inventoryId, true);
                    popup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            // The 300 ms await yields to the UI thread after the loading dialog is
                            // requested and before the update runs.
                            await Task.Delay(300);
                            // The sender is the chosen InspectionItemHeader. Only a positive
                            // ItemID reassigns the photo within this inventory, but the page
                            // reloads either way.
                            var item = s as InspectionItemHeader;
                            if (item != null)
                                if (item.ItemID > 0)
                                    sectionItemService.UpdateInvPhotoItemIDById((int) item.ItemID, photoItemId, inventoryId);
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(popup);
                }
                else if (s1.ToString() == "Dropbox")
                {
                    // The dialog is shown before the connectivity check, so the early return
                    // relies on the finally block to hide it.
                    UserDialogs.Instance.ShowLoading("Uploading...");
                    if (!Common.isInternetConnected(this))
                    {
                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }

                    // e1 must be an EventPara. Otherwise this throws NullReferenceException, which
                    // the catch reports.
                    byte[] image = (e1 as EventPara).dropboxImage;
                    // With a stored token the image is uploaded directly. Without one, the user is
                    // sent to UploadDropBoxPage with the image and photo ids.
                    var setting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                    if (setting != null)
                    {
                        string ACCESS_TOKEN = setting.sValue;
                        using (var client = new DropboxClient(ACCESS_TOKEN))
                        {
                            var mem = new MemoryStream(image);
                            // A new Guid per upload gives each image its own path,
                            // "/Inventory/Inv-<guid>.jpg". Overwrite mode therefore only matters
                            // on a path collision.
                            await client.Files.UploadAsync("/Inventory/" + "Inv-" + Guid.NewGuid() + ".jpg",
                                WriteMode.Overwrite.Instance, body: mem);
                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded);
                            GetImageByItemId(inventoryId, InspItemId);
                        }
                    }
                    else
                    {
                        // The push is not awaited, so the photo list reloads immediately rather
                        // than after that page closes.
                        Navigation.PushAsync(new UploadDropBoxPage(image, invPhoto.id, invPhoto.InventoryID));
                        GetImageByItemId(inventoryId, InspItemId);
                    }
                }
                else if (s1.ToString() == "Remove")
                {
                    // This branch only reloads the item's photo list.
                    GetImageByItemId(inventoryId, InspItemId);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Runs on every path, including the early return for no internet, so the loading
                // dialog never stays up.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void OnMoveSelectPhotosTapped(object s1, EventArgs e1)
        {
            try
            {
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);
                // The checked photos are captured here, and the popup callback uses this list, not
                // the checkbox states at the time the target item is chosen.
                var selectedPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                // With no photos checked, no popup opens and nothing happens.
                if (selectedPhotos.Count() > 0)
                {
                    var popup = new MoveItemPhotosPopup(inventoryId, true);
                    popup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            var item = s as InspectionItemHeader;
                            if (item != null)
                                if (item.ItemID > 0)
                                    foreach (var selctedPhoto in selectedPhotos)
                                        sectionItemService.UpdateInvPhotoItemIDById((int) item.ItemID, selctedPhoto.id,
                                            inventoryId);
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(popup);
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
