/*
 * Runs the photo grid of a report page: a tap on a tile either flips that photo's selection for
 * batch deletion or, when nothing is selected, opens a photo popup whose outcome moves, uploads or
 * reloads the photo. Selection lives as flags on each invphoto in invPhotos and drives the delete
 * frame, its count label, the select-all bar and the check-all icon. Deleting selected photos runs
 * on backgroundWorker, whose DoWork reports progress 1 before deleting and 2 afterwards.
 * ProgressChanged uses those values to show the loading overlay, then hide it and reload the grid
 * through GetImageByItemId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.NewReport;
using TheInventoryManager.Views.Popup.MovePhotos;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Extention;

namespace TheInventoryManager.Views.NewReport
{
    public partial class ReportPhotoPage : ContentPage, IDisposable
    {
        #region user define method

        /// <summary>
        /// Selection mode applies only while at least one photo is already checked; with none
        /// checked a tap opens the photo instead.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            invphoto invPhoto;
            try
            {
                // Counted before the toggle, because this count alone decides which of the two
                // modes the tap uses.
                int validCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (validCount > 0)
                {
                    var grdImage = (ExtGrid)sender;
                    // Relies on the tile layout: the first child is a Frame whose content Grid
                    // holds the check overlay at index 1; any other template throws here and ends
                    // in the catch below.
                    var stkCheck = ((grdImage.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                    var invPhoto1 = grdImage.BindingContext as invphoto;
                    if (invPhoto1._IsCheckPhoto)
                    {
                        invPhoto1._IsCheckPhoto = false;
                        stkCheck.IsVisible = false;
                    }
                    else
                    {
                        invPhoto1._IsCheckPhoto = true;
                        stkCheck.IsVisible = true;
                    }

                    // Recounted after the toggle; e.g. with 3 checked and this one unchecked it
                    // gives 2 and the label reads "Delete (2)", while reaching 0 hides the delete
                    // frame and the select-all bar, so the next tap opens a popup.
                    validCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                    if (validCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Delete ({0})", validCount);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }

                    // The check-all icon shows as checked only when no photo in the list is left
                    // unchecked.
                    var inValidCount = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count;
                    if (inValidCount > 0)
                    {
                        imgCheckAll.Source = "icon_UnCheckAns.png";
                    }
                    else
                    {
                        imgCheckAll.Source = "icon_CheckAns.png";
                    }
                }
                else
                {
                    var grdImage = (ExtGrid)sender;
                    invPhoto = grdImage.BindingContext as invphoto;

                    // On an exported report the popup never opens and only the rptNotEdited
                    // message is shown.
                    if (!isExported)
                    {
                        if (invPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }

                        var popup = new ReportPhotoPopupPage(invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, invPhoto.id, invPhoto.indexNo, photoType, isFCPhoto);

                        // The popup reports its outcome through the sender: the photo's id moves
                        // it to the item picked next, "Dropbox" uploads the passed image bytes,
                        // "Remove" only reloads the photo list.
                        popup.isRefresh += async (s1, e1) =>
                        {
                            try
                            {
                                // The move popup raises Refresh with the chosen invdata; the photo
                                // is reassigned only when that item has a positive item_id, but
                                // the grid is reloaded either way.
                                if (s1 is int photoId)
                                {
                                    var movePopup = new MoveItemPhotosPopup(inventroyId, false);
                                    movePopup.Refresh += (s2, e2) =>
                                    {
                                        var item = s2 as invdata;
                                        if (item != null && item.item_id > 0)
                                            new SectionItemService().UpdateInvPhotoItemIDById(item.item_id, photoId, inventroyId);
                                        GetImageByItemId(inventroyId, photoType);
                                    };
                                    await PopupNavigation.PushAsync(movePopup);
                                }
                                else if (s1.ToString() == "Dropbox")
                                {
                                    // The loading dialog is shown before the connectivity check,
                                    // and the early return still passes through the finally block,
                                    // which hides it.
                                    UserDialogs.Instance.ShowLoading("Uploading...");

                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    var arrImage = (e1 as EventPara).dropboxImage;
                                    // With a stored token the bytes go straight to Dropbox under
                                    // /Inventory; each upload gets a fresh GUID file name, so the
                                    // Overwrite mode matters only on a name collision.
                                    var token = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (token != null)
                                    {
                                        using (var dbx = new Dropbox.Api.DropboxClient(token.sValue))
                                        {
                                            System.IO.Stream imageStream = new System.IO.MemoryStream(arrImage);
                                            var changes = await dbx.Files.UploadAsync("/Inventory/Inv-" + System.Guid.NewGuid() + ".jpg",
                                               Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                                               body: imageStream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            GetImageByItemId(inventroyId, photoType);
                                        }
                                    }
                                    else
                                    {
                                        // Without a token the upload page is pushed with the bytes
                                        // and the photo's ids; the push is not awaited, so the
                                        // reload runs at once.
                                        Navigation.PushAsync(new UploadDropBoxPage(arrImage, invPhoto.id, invPhoto.InventoryID));
                                        GetImageByItemId(inventroyId, photoType);
                                    }
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetImageByItemId(inventroyId, photoType);
                                }
                            }
                            catch (Exception ex)
                            {

                                Common.DisplayErrorMessage(ex.Message);
                            }
                            finally
                            {

                                // Runs for every outcome, including the move and remove branches
                                // that never showed a loading dialog.
                                UserDialogs.Instance.HideLoading();
                            }
                        };
                        // The push is not awaited, so isBack is set as soon as the popup is
                        // requested.
                        PopupNavigation.PushAsync(popup);
                        isBack = true;
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception with its stack goes to the log file, while the user sees only
                // the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's ClassId is parsed as the first argument; a non-numeric value throws
                // a FormatException that the catch below logs and shows.
                Navigation.PushAsync(new InitialReportPhotoPage(Convert.ToInt32(btnInitialReportPhoto.ClassId), 0, InnitialPhotoPage.PropertyDetails.ToString(), inventroyId, photoType: photoType, isFCPhoto: isFCPhoto));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetCustomCameraByType()
        {
            try
            {
                var with = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
                if (with != null)
                {
                    // Only the value "1" turns the custom camera on; any other value turns it off,
                    // and a missing setting leaves the current flag unchanged.
                    isUseCustomCamera = with.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Any failure here is only shown as a message, so completion handling never
                // rethrows.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Progress 1 comes just before deletion starts: the overlay is shown and the page
                // content is disabled so no taps land mid-delete.
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    this.Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    // This handler is async void, so the half-second delay yields to the UI thread
                    // before the overlay is hidden and the grid reloaded.
                    await System.Threading.Tasks.Task.Delay(500);

                    loading.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    this.Content.IsEnabled = true;
                    grdContent.IsVisible = false;

                    // The selection UI is reset here before the reload, so no delete button or
                    // select-all bar is left over from the deleted set.
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;

                    GetImageByItemId(inventroyId, photoType);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Cancellation is checked only on entry; once deletion begins it runs through the
                // whole list.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Filters on IsCheckPhoto, while the tile tap flips _IsCheckPhoto; select-all sets
                // both flags.
                var List = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();

                // With nothing selected no progress is reported, so the overlay never appears and
                // the grid is not reloaded.
                if (List.Count() > 0)
                {
                    backgroundWorker.ReportProgress(1);
                    foreach (var item in List)
                    {
                        // Photos are deleted one at a time; an exception partway stops the rest,
                        // and the catch still reports 2 so the overlay clears and the grid shows
                        // what was removed.
                        reportService.DeleteInvPhotoById(inventroyId, item.id);
                    }

                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                // DoWork runs off the UI thread, so the message is marshalled onto the main
                // thread.
                Device.BeginInvokeOnMainThread(() => Common.DisplayErrorMessage(ex.Message));
                backgroundWorker.ReportProgress(2);
            }
        }

        void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                var imgCheck = "icon_CheckAns.png";
                var imgUnCheck = "icon_UnCheckAns.png";


                // The current state is read back from the icon: a file image source converts to
                // text as "File: name", and the prefix is stripped before comparing.
                var getImage = imgCheckAll.Source.ToString().Replace("File: ", "");
                bool isCheck = false;
                if (getImage == imgCheck)
                {
                    imgCheckAll.Source = imgUnCheck;
                    isCheck = false;
                }
                else
                {
                    imgCheckAll.Source = imgCheck;
                    isCheck = true;
                }

                // Both selection flags are set on every photo so the tap handler and the delete
                // worker agree.
                foreach (var item in invPhotos)
                {
                    item._IsCheckPhoto = isCheck;
                    item.IsCheckPhoto = isCheck;
                }

                // After selecting all, the count equals the number of photos; after clearing all
                // it is 0, which hides the delete frame and the select-all bar.
                var validCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (validCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", validCount);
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
        #endregion

        #region dispose

        public void Dispose()
        {
            // Forces a full blocking collection of every generation; the page releases no
            // resources of its own here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
