/*
 * Handles two photo actions on the key exchange page: moving checked photos to another inventory
 * item, and reacting to a choice from a single photo's menu. Both move paths open a
 * MoveItemPhotosPopup for the current inventoryId. They wait for its Refresh event, whose sender
 * carries the chosen invdata, then rewrite the photo's item id through sectionItemService and call
 * OnAppearing to reload. The per-photo handler can also upload image bytes to Dropbox with a token
 * stored in settings, or open UploadDropBoxPage when no token row exists. In both upload cases it
 * then reloads the Key Exchange photos with GetPhotosByInvId.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class AddKeyExchangePage : ContentPage, IDisposable
    {
        async void MovePhotosTapped(object sender, System.EventArgs e)
        {
            try
            {
                // Scales the frame to 110% and back in two 100 ms steps as tap feedback before any
                // work starts.
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);
                // The checked photos are captured now and the Refresh handler closes over this
                // list, so checking or unchecking photos after the popup opens changes nothing.
                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                
                // With no photo checked, no popup is shown and nothing happens.
                if (selectPhotos.Count > 0)
                {
                    var popup = new MoveItemPhotosPopup(inventoryId, false);
                    // A sender that is not an invdata, or has an item_id of 0 or below, skips the
                    // update but still reloads the page.
                    popup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            // The short delay lets the loading dialog render before the update
                            // calls run.
                            await Task.Delay(300);
                            if (s is invdata item && item.item_id > 0)
                            {
                                foreach (invphoto Photo in selectPhotos)
                                {
                                    // Each photo is reassigned by its own id, scoped to the
                                    // current inventoryId.
                                    sectionItemService.UpdateInvPhotoItemIDById(item.item_id, Photo.id, inventoryId);
                                }
                            }
                            // Reloading from storage makes the moved photos drop out of this
                            // page's list.
                            OnAppearing(); // refresh the Items
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(popup);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the animation or popup setup end up here and are not shown to
                // the user.
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Dispatches on s1. An int is a photo id to move, "Dropbox" uploads, and "Remove" only
        /// reloads. Any other value does nothing. invPhoto is read only on the upload path that has
        /// no stored token.
        /// </summary>
        async void DropboxSave(object s1, EventArgs e1, invphoto invPhoto)
        {
            try
            {
                if (s1 is int itemPhotoId)
                {
                    var movePopup = new MoveItemPhotosPopup(inventoryId, false);
                    movePopup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            if (s is invdata item && item.item_id > 0)
                            {
                                sectionItemService.UpdateInvPhotoItemIDById(item.item_id, itemPhotoId, inventoryId);
                            }
                            OnAppearing(); // refresh the Items
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    PopupNavigation.PushAsync(movePopup);
                }
                else if (s1.ToString() == "Dropbox")
                {
                    UserDialogs.Instance.ShowLoading("Uploading...");
                    // When offline the method returns early, and the finally block still hides the
                    // Uploading dialog.
                    if (!Common.isInternetConnected(this))
                    {
                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    // If e1 is not an EventPara, the cast gives null and this line throws, and the
                    // catch below logs and reports it.
                    byte[] dropboxImage = (e1 as EventPara).dropboxImage;
                    Settings dropboxtoken = Utility.Settings.DropboxToken;
                    // The token row is looked up by the enum value's name.
                    Domain.Local.settings settingToken = settingsService.GetSettingByName(dropboxtoken.ToString());
                    if (settingToken != null)
                    {
                        using (var dbx = new DropboxClient(settingToken.sValue))
                        {
                            var mem = new MemoryStream(dropboxImage);
                            // Each upload gets a new GUID file name under /Inventory, so Overwrite
                            // only matters if a name repeats.
                            var updated = await dbx.Files.UploadAsync(
                                "/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg",
                                Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                                body: mem);
                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                            GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                        }
                    }
                    else
                    {
                        // Without a stored token the bytes go to UploadDropBoxPage. The reload
                        // runs once the push completes, not when the user finishes on that page.
                        await Navigation.PushAsync(new UploadDropBoxPage(dropboxImage, invPhoto.id, invPhoto.InventoryID));
                        GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                    }
                }
                else if (s1.ToString() == "Remove")
                {
                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // This runs on every exit, including the early offline return, so the hide in the
                // catch block runs twice on errors.
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
