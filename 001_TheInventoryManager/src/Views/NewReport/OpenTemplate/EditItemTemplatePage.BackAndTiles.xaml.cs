/*
 * Manages back navigation, photo tile selection and photo deletion for an item-editing page. Going
 * back first copies each answer control's value into inspectionItems, then either asks whether to
 * save (when isUpdateValue is set) or leaves the page at once. Photo tiles keep their selection in
 * each invphoto's _IsCheckPhoto flag. Long press, single press and select-all each recount the
 * selected and unselected photos to show or hide the delete/move bar and to set the select-all
 * checkbox. A BackgroundWorker deletes the checked photos, reporting progress 1 to show a loading
 * overlay and 2 to remove it and reload the photos.
 */
using Acr.UserDialogs;
using Dropbox.Api.Files;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Views.Popup.NewTemplate;
using TheInventoryManager.Views.Popup.QuidanceNote;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Back button handler; any exception from reading the answers or navigating is logged to
        /// file and shown to the user instead of escaping the event.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)

        {
            try
            {

                CheckUpdateAnswerToBack();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// For each grid child of slContaints and each inspection item, finds the item's
        /// StackLayout by the ClassId "stk" plus InspectionItemID. It then reads the control that
        /// matches the item's FieldType into FieldAnswer.
        /// </summary>
        public void CheckUpdateAnswerToBack()
        {
            bool status;
            try
            {
                foreach (Xamarin.Forms.View stack in slContaints.Children)
                {
                    Grid grdAnswer = stack as Grid;
                    foreach (var item in inspectionItems)
                    {
                        if (item.FieldType == AppConstants.FieldType.qaTextArea)
                        {
                            //entry
                            StackLayout stkInspectionType = grdAnswer.Children.Where(x => x.ClassId == "stk" + item.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            // Only the second child (index 1) of the item's stack is read. For
                            // example, with children [label, StackLayout holding the editor], the
                            // editor comes from position 1, and a null Text is stored as an empty
                            // string.
                            int index = 0;
                            foreach (Xamarin.Forms.View view in stkInspectionType.Children)
                            {
                                if (index == 1)
                                {
                                    StackLayout FrameCanvas = view as StackLayout;
                                    var entryAnswer = FrameCanvas.Children.FirstOrDefault() as ExtEditor;
                                    if (entryAnswer != null)
                                    {
                                        item.FieldAnswer = entryAnswer.Text == null ? string.Empty : entryAnswer.Text;
                                    }
                                }
                                index++;
                            }
                        }
                        else if (item.FieldType == AppConstants.FieldType.qaSelectList)
                        {
                            //picker
                            StackLayout stkInspectionType = grdAnswer.Children.Where(x => x.ClassId == "stk" + item.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            // Same position rule as the text area, but the picker is the last
                            // child of the inner StackLayout. Convert.ToString of a null
                            // SelectedItem yields an empty string.
                            int index = 0;
                            foreach (Xamarin.Forms.View view in stkInspectionType.Children)
                            {
                                if (index == 1)
                                {
                                    StackLayout FrameCanvas = view as StackLayout;
                                    var pickerAnswer = FrameCanvas.Children.LastOrDefault() as ExtRoundPicker;
                                    if (pickerAnswer != null)
                                    {
                                        item.FieldAnswer = Convert.ToString(pickerAnswer.SelectedItem);
                                    }
                                }
                                index++;
                            }
                        }
                        else if (item.FieldType == AppConstants.FieldType.qaSelectedListCheck)
                        {
                            //checkbox
                            StackLayout stkInspectionType = grdAnswer.Children.Where(x => x.ClassId == "stk" + item.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            foreach (Xamarin.Forms.View view in stkInspectionType.Children)
                            {
                                // The checkbox is a direct child of the item's stack, matched by
                                // the ClassId "chk" plus InspectionItemID. Its state is stored as
                                // the literal strings "true" or "false".
                                if (view.ClassId == "chk" + item.InspectionItemID.ToString())
                                {
                                    StackLayout stkFx = stkInspectionType.Children.LastOrDefault() as StackLayout;
                                    CheckBox checkbox = (CheckBox)view;
                                    if (checkbox.IsChecked)
                                    {
                                        item.FieldAnswer = "true";
                                    }
                                    else
                                    {
                                        item.FieldAnswer = "false";
                                    }
                                }
                            }
                        }
                    }
                }

                var count = inspectionItems.Where(x => !string.IsNullOrEmpty(x.FieldAnswer)).Count();
                // isUpdateValue decides whether leaving the page asks to save or pops straight
                // away.
                if (isUpdateValue)
                {
                    status = true;
                    // The dialog and the pop run inside a main-thread callback, so this method
                    // returns before the user answers. The earlier true value of status is
                    // replaced by the dialog result.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        status = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                        if (status)
                        {
                            // On Save, every item is written back through UpdateInspItems,
                            // including items whose answer did not change. On Cancel nothing is
                            // written, but the page is still popped below.
                            foreach (var items in inspectionItems)
                            {
                                sectionItemService.UpdateInspItems(inventoryId, items.ItemID, items.FieldAnswer, items.FieldType, items.InspectionItemID);
                            }

                        }

                        // isUIUpdated is cleared on both paths before the page is popped.
                        isUIUpdated = false;
                        await Navigation.PopAsync();

                    });
                }
                else
                {
                    isUIUpdated = false;
                    // Without pending changes the page pops without a prompt; this PopAsync is not
                    // awaited.
                    Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Long press only ever marks a tile as selected; it never clears it. The check overlay is
        /// taken by position as the second child of the Grid inside the tile's Frame.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid grdImg = (ExtGrid)sender;
                StackLayout stkDelete = ((grdImg.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                invphoto invPhoto = grdImg.BindingContext as invphoto;
                invPhoto._IsCheckPhoto = true;
                stkDelete.IsVisible = invPhoto._IsCheckPhoto;
                // With 3 photos and 1 checked, the bar shows "Delete (1)" and "Move Photos (1)".
                // Select-all stays unchecked because 2 photos are still unselected.
                int deleteItemCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (deleteItemCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", deleteItemCount);
                    lblMovePhoto.Text = string.Format("Move Photos ({0})", deleteItemCount);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                // The select-all box is checked only when no photo is left unselected.
                int deleteItemCountUnSelected = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count;
                if (deleteItemCountUnSelected > 0)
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
                FileManager.SaveLog(Environment. NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Single press works in two modes. While any photo is selected, it toggles this tile's
        /// selection. When none is selected, it opens the photo popup for the tile.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                int deleteItemCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                if (deleteItemCount > 0)
                {
                    ExtGrid grdImg = (ExtGrid)sender;
                    // Here the overlay is found by name through the GetChildren("stkCheckDelete")
                    // extension, while long press finds it by child position.
                    StackLayout stk = (grdImg.Children.FirstOrDefault() as Frame).Content.GetChildren("stkCheckDelete");
                    invphoto invPhoto = grdImg.BindingContext as invphoto;
                    if (invPhoto._IsCheckPhoto)
                    {
                        invPhoto._IsCheckPhoto = false;
                        stk.IsVisible = false;
                    }
                    else
                    {
                        invPhoto._IsCheckPhoto = true;
                        stk.IsVisible = true;
                    }

                    // Counts are taken again after the toggle, so deselecting the last checked
                    // photo hides the bar and the select-all row.
                    deleteItemCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;
                    if (deleteItemCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Delete ({0})", deleteItemCount);
                        lblMovePhoto.Text = string.Format("Move Photos ({0})", deleteItemCount);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    int deleteItemCountUnSelected = invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count;
                    if (deleteItemCountUnSelected > 0)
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
                    ExtGrid grdImg = (ExtGrid)sender;
                    invphoto invPhoto = grdImg.BindingContext as invphoto;

                    // Exported reports cannot be edited; the rptNotEdited message is shown instead
                    // of the popup.
                    if (!isExported)
                    {
                        // A tile whose invphoto has no itemPhoto shows a "no photo" message and
                        // opens nothing.
                        if (invPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        AddItemPhotoPopupPage addPhotoPopupPage = new AddItemPhotoPopupPage(inventoryId, invPhoto.item_id, invPhoto.itemPhoto, itemName,invPhoto.id,invPhoto.indexNo);
                        // The popup reports its outcome through the sender: an int photo id means
                        // move the photo, "Dropbox" means upload it, and "Remove" means reload the
                        // photos.
                        addPhotoPopupPage.isRefresh += async (s1, e1) =>
                        {

                            try
                            {
                                if (s1 is int)
                                {
                                    // The int sender is the id of the photo to move.
                                    // MoveItemPhotosPopup returns the chosen InspectionItemHeader,
                                    // and only a positive ItemID reassigns the photo through
                                    // UpdateInvPhotoItemIDById. OnAppearing then rebuilds the
                                    // page.
                                    int photoItemId = (int)s1;
                                    MoveItemPhotosPopup photosPopup = new MoveItemPhotosPopup(inventoryId,true);
                                    photosPopup.Refresh += async (s, args) =>
                                    {
                                        try
                                        {
                                            UserDialogs.Instance.ShowLoading("Loading..");
                                            await System.Threading.Tasks.Task.Delay(300);
                                            InspectionItemHeader inspection = s as InspectionItemHeader;
                                            if (inspection != null)
                                            {
                                                if (inspection.ItemID > 0)
                                                {
                                                    sectionItemService.UpdateInvPhotoItemIDById(inspection.ItemID.Value, photoItemId, inventoryId);
                                                }
                                            }

                                            OnAppearing();
                                            UserDialogs.Instance.HideLoading();
                                        }
                                        catch (Exception ex)
                                        {
                                            // Loading is hidden on the error path as well, so a
                                            // failed move does not leave the spinner showing.
                                            UserDialogs.Instance.HideLoading();
                                            FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                                            Common.DisplayErrorMessage(ex.Message);
                                        }
                                    };
                                    PopupNavigation.PushAsync(photosPopup);
                                }
                                else if (s1.ToString() == "Dropbox")
                                {
                                    // The loading dialog is shown before the connectivity check.
                                    // The finally block below hides it even after the early return
                                    // when offline.
                                    UserDialogs.Instance.ShowLoading("Uploading...");
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    byte[] image = (e1 as TheInventoryManager.Utility.EventPara).dropboxImage;
                                    // If a DropboxToken setting exists, the image bytes from
                                    // EventPara are uploaded directly with that token. Without
                                    // one, UploadDropBoxPage is pushed with the image and the
                                    // photo's id and InventoryID.
                                    settings DropboxToken = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (DropboxToken != null)
                                    {
                                        using (var dbx = new Dropbox.Api.DropboxClient(DropboxToken.sValue))
                                        {
                                            Stream stream = new MemoryStream(image);
                                            // Each upload gets a new GUID name, for example
                                            // /Inventory/Inv-<guid>.jpg, so the Overwrite mode
                                            // does not replace earlier uploads.
                                            await dbx.Files.UploadAsync("/Inventory/" + "Inv-" + Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, false, null, false, null, false, null, stream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                                            GetImageByItemId(inventoryId, InspItemId);
                                        }
                                    }
                                    else
                                    {
                                        await Navigation.PushAsync(new UploadDropBoxPage(image, invPhoto.id, invPhoto.InventoryID));
                                        // GetImageByItemId runs once the push finishes, not when
                                        // the user leaves the Dropbox page.
                                        GetImageByItemId(inventoryId, InspItemId);
                                    }
                                }
                                else if (s1.ToString() == "Remove")
                                {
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
                                // Runs on every path of the handler, including the offline early
                                // return.
                                UserDialogs.Instance.HideLoading();
                            }
                        };
                        PopupNavigation.PushAsync(addPhotoPopupPage);
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Scales the info button to 1.1 and back with a bounce, then opens QuidanceNotePopupPage
        /// with guidanceNote.
        /// </summary>
        private async void btnInfo_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnInfo.ScaleTo(1.1, 100, Easing.Linear);
                await btnInfo.ScaleTo(1, 100, Easing.BounceOut);
                PopupNavigation.PushAsync(new QuidanceNotePopupPage(guidanceNote));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Sets isUseCustomCamera to true only when the UseCustomCamera setting's sValue is "1". A
        /// missing setting leaves the flag as it was.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var useCustomCamera = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
                if (useCustomCamera != null)
                {
                    isUseCustomCamera = useCustomCamera.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Completion only requests cancellation on the worker. Hiding the overlay and reloading
        /// the photos happen in the progress handler for code 2.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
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
        /// Progress codes act as UI commands. Code 1 shows the overlay and disables the content.
        /// Code 2, after a 500 ms delay, hides the overlay, re-enables the content, hides the
        /// delete bar and select-all row, and reloads the photos.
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
                    await System.Threading.Tasks.Task.Delay(500);
                    loading.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    GetImageByItemId(inventoryId, InspItemId);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The worker body deletes the selected photos. It returns early if cancellation is already
        /// pending, which skips both progress reports.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                backgroundWorker.ReportProgress(1);

                // The selection is filtered on IsCheckPhoto. Select-all sets this flag together
                // with _IsCheckPhoto.
                var items = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();
                // Progress 2 is reported even with nothing selected, so the overlay from
                // progress 1 is always taken down.
                if (items.Count() > 0)
                {
                    foreach (invphoto photo in items)
                    {
                        // Each checked photo is removed from the draft media first and then from
                        // the inspection item photos, both keyed by inventoryId and photo.id.
                        reportService.DeleteDraftMedia(inventoryId, photo.id);
                        sectionItemService.DeleteInspItemPhoto(inventoryId, photo.id);
                    }
                }
                backgroundWorker.ReportProgress(2);
            }
            catch (Exception ex)
            {
                // Progress 2 is also reported when a delete throws, so the overlay and disabled
                // content are restored before the error message.
                backgroundWorker.ReportProgress(2);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Dispose releases no resources itself; it only forces a full garbage collection across
        /// all generations.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Flips imgCheckAll and applies the new state to both selection flags of every photo. Tile
        /// overlays are not changed directly here.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                var checkState = false;
                if (imgCheckAll.IsChecked)
                {
                    checkState = imgCheckAll.IsChecked = false;
                }
                else
                {
                    checkState = imgCheckAll.IsChecked = true;
                }
                foreach (var item in invPhotos)
                {

                    item._IsCheckPhoto = checkState;
                    item.IsCheckPhoto = checkState;
                }
                // Selecting all 4 photos shows "Delete (4)" and "Move Photos (4)". Clearing all of
                // them hides the bar and the select-all row.
                int selectedPhotosCount = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count;

                if (selectedPhotosCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", selectedPhotosCount);
                    lblMovePhoto.Text = string.Format("Move Photos ({0})", selectedPhotosCount);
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
                FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens AddIssueDraftPage for the current item unless the report is exported.
        /// </summary>
        private void BtnCreateIssueDraft_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!isExported)
                {
                    // A fresh dictionaryItem list is created, and SaveInspItem(false) runs before
                    // the page is pushed. The list is handed to AddIssueDraftPage as the same
                    // instance.
                    dictionaryItem = new List<string>();
                    SaveInspItem(false);
                    string itemName = this.itemName;
                    // Only photos that have an itemPhoto are passed to the issue draft page.
                    Navigation.PushAsync(new AddIssueDraftPage(isExported, inventoryId, itemName, invPhotos.Where(x=> x.itemPhoto != null).ToList(),dictionaryItem, InspItemId));
                    // Clearing isUpdateValue means a later back press pops the page without asking
                    // to save.
                    isUpdateValue = false;
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] "  +ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

    }
}
