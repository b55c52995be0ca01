/*
 * Runs the photo grid of the meter page. Tap, long press and select-all change a per-photo
 * selection flag in invPhotos, and each change recounts the selection to drive the delete and move
 * labels and the select-all checkbox. When nothing is selected, a tap opens the photo popup
 * instead; its callback can move the photo to another item, upload it to Dropbox or reload the
 * grid. Photos are added from the device gallery or a Dropbox picker through ProcessPhoto, after
 * which isRefresh is cleared and GetPhotosByInvId reloads the grid for the chosen dropdown item.
 * Most handlers catch any exception, log it and show its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.MovePhotos;
using TheInventoryManager.Views.Popup.NewReport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterePage : ContentPage, IDisposable
    {

        /// <summary>
        /// A long press only ever sets the photo's selection flag, so it is the way to start a
        /// selection; a long press on a photo that is already selected leaves it selected.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid border = (ExtGrid)sender;
                // The tick overlay is taken as the second child of the Grid inside the tile's
                // first Frame, so this cast chain depends on the tile template having that shape.
                StackLayout stkselected = ((border.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                Domain.Local.invphoto invPhoto = border.BindingContext as Domain.Local.invphoto;
                invPhoto._IsCheckPhoto = true;
                stkselected.IsVisible = invPhoto._IsCheckPhoto;
                // The count is taken after the flag is set, so it is at least one here. For
                // example, with two photos already selected, a long press on a third gives 3, and
                // the labels read "Delete (3)" and "Move photos (3)".
                var itemInvPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (itemInvPhotoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", itemInvPhotoCount);
                    lblMovePhotos.Text = string.Format("Move photos ({0})", itemInvPhotoCount);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

                // The select-all checkbox is ticked only when no photo is left unselected; a
                // single unselected photo unticks it.
                if (invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count() > 0)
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
        /// A single tap works in two modes. While any photo is selected, it toggles this photo's
        /// selection. When none is selected, it opens the photo popup for this photo.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                var itemInvPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (itemInvPhotoCount > 0)
                {
                    ExtGrid border = (ExtGrid)sender;
                    StackLayout stkselected = ((border.Children.FirstOrDefault() as Frame).Content as Grid).Children[1] as StackLayout;
                    Domain.Local.invphoto invPhoto = border.BindingContext as Domain.Local.invphoto;

                    if (invPhoto._IsCheckPhoto)
                    {
                        invPhoto._IsCheckPhoto = false;
                        stkselected.IsVisible = false;
                    }
                    else
                    {
                        invPhoto._IsCheckPhoto = true;
                        stkselected.IsVisible = true;
                    }
                    // The count is taken again after the toggle. Deselecting the last selected
                    // photo gives 0, which hides the delete frame and the select-all strip, so the
                    // next tap opens the popup again.
                    itemInvPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                    if (itemInvPhotoCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Delete ({0})", itemInvPhotoCount);
                        lblMovePhotos.Text = string.Format("Move photos ({0})", itemInvPhotoCount);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }

                    if (invPhotos.Where(r => r._IsCheckPhoto == false).ToList().Count() > 0)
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
                    ExtGrid border = (ExtGrid)sender;
                    Domain.Local.invphoto invPhoto = border.BindingContext as Domain.Local.invphoto;

                    // Exported reports are read-only: the tap shows a message instead of opening
                    // the popup.
                    if (!isExported)
                    {
                        // A tile with no image bytes has nothing to show, so the popup is not
                        // opened.
                        if (invPhoto.itemPhoto == null)
                        {
                            Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                            return;
                        }
                        // The popup gets the inventory, item and photo ids, the image bytes, the
                        // current dropdown item and the two fixed section names that
                        // GetPhotosByInvId also uses to reload.
                        MeterPhotoPopuppPage meterPhotoPage = new MeterPhotoPopuppPage(invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, drpSelectedItems.SelectedItem.ToString(), invPhoto.id, invPhoto.indexNo, "Meter Cupboard", "Meter Details");
                        // The sender of the popup's isRefresh event picks the follow-up. An int is
                        // a photo id to move to another item, "Dropbox" means upload the bytes
                        // carried in e1, and "Remove" only reloads the grid.
                        meterPhotoPage.isRefresh += async (s1, e1) =>
                        {
                            try
                            {

                                if (s1 is int)
                                {
                                    int invPhotoId = (int)s1;
                                    try
                                    {
                                        MoveItemPhotosPopup movePhotopage = new MoveItemPhotosPopup(this.inventoryId, false);
                                        movePhotopage.Refresh += async (s, args) =>
                                            {
                                                try
                                                {
                                                    UserDialogs.Instance.ShowLoading("Loading..");
                                                    await Task.Delay(300);
                                                    Domain.Local.invdata invdata = s as Domain.Local.invdata;
                                                    // If the chosen entry is null or has an item_id of
                                                    // zero or less, the update is skipped, but the page
                                                    // is still refreshed below.
                                                    if (invdata != null && invdata.item_id > 0)
                                                    {
                                                        //move item photo
                                                        this.sectionItemService.UpdateInvPhotoItemIDById(invdata.item_id, invPhotoId,this.inventoryId);
                                                    }
                                                    // isRefresh is set before OnAppearing is called
                                                    // directly, so the page reloads its data as if it
                                                    // had just been shown.
                                                    this.isRefresh = true;
                                                    this.OnAppearing();
                                                    UserDialogs.Instance.HideLoading();
                                                }
                                                catch (Exception ex)
                                                {
                                                    UserDialogs.Instance.HideLoading();
                                                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                                    Common.DisplayErrorMessage(ex.Message);
                                                }
                                            };
                                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(movePhotopage);
                                    }
                                    catch (Exception ex)
                                    {
                                        FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                        Common.DisplayErrorMessage(ex.Message);
                                    }
                                }
                                else if (s1.ToString() == "Dropbox")
                                {
                                    // The indicator is shown before the connectivity check. On the
                                    // early return below, the finally block of this handler still
                                    // hides it.
                                    UserDialogs.Instance.ShowLoading("Uploading...");
                                    if (!Common.isInternetConnected(this))
                                    {
                                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                        return;
                                    }
                                    // For this branch, e1 must be an EventPara carrying the image
                                    // bytes.
                                    byte[] imageByte = (e1 as Utility.EventPara).dropboxImage;
                                    //Get dropbox settings from db.
                                    Domain.Local.settings dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                    if (dropBoxSettings != null)
                                    {
                                        // The stored setting value is passed straight to the
                                        // Dropbox client as its access token, and the client is
                                        // disposed once the upload finishes.
                                        using (var dbx = new Dropbox.Api.DropboxClient(dropBoxSettings.sValue))
                                        {
                                            System.IO.Stream dropBoximageStream = new System.IO.MemoryStream(imageByte);
                                            // Each upload gets a new GUID in its name under
                                            // /Inventory, so every photo lands in its own file;
                                            // Overwrite only matters if that path already exists.
                                            await dbx.Files.UploadAsync(
                                            "/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg",
                                                Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                                                body: dropBoximageStream);
                                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded);
                                        }
                                    }
                                    else
                                    {
                                        // With no saved token, the image bytes, photo id and
                                        // inventory id are handed to the upload page instead.
                                        await Navigation.PushAsync(new UploadDropBoxPage(imageByte, invPhoto.id, invPhoto.InventoryID));
                                    }
                                    // The grid is reloaded after either the direct upload or the
                                    // push to the upload page.
                                    GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                                }
                                else if (s1.ToString() == "Remove")
                                {
                                    GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                // Unlike the other handlers, this catch shows the message without
                                // logging; the finally block hides the indicator again either way.
                                Common.DisplayErrorMessage(ex.Message);
                                UserDialogs.Instance.HideLoading();
                            }
                            finally
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                           
                        };
                        // The event handler is attached before the popup is pushed, so it receives
                        // every event the popup raises.
                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(meterPhotoPage);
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
        /// Builds an InitialReportPhotoPage only to ask whether initial photos exist for the given
        /// check-in id. Any exception, including one from the page constructor, yields false.
        /// </summary>
        public bool IsInitialPhotoAvailabel(int originCheckInId)
        {
            try
            {
                InitialReportPhotoPage page = new InitialReportPhotoPage(originCheckInId, 0, InnitialPhotoPage.MetersDetails.ToString(),
                    this.inventoryId, "Meter Cupboard", "Meter Details", this.drpSelectedItems.SelectedItem.ToString());

                return page.CheckHasInitialPhotos();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // ClassId carries the background image id as text. A null ClassId converts to 0,
                // while empty or non-numeric text throws FormatException, which the catch below
                // logs.
                int backGroudImageId = Convert.ToInt32(this.btnInitialReportPhoto.ClassId);
                this.Navigation.PushAsync(new InitialReportPhotoPage(backGroudImageId, 0, InnitialPhotoPage.MetersDetails.ToString(),
                    this.inventoryId, "Meter Cupboard", "Meter Details", this.drpSelectedItems.SelectedItem.ToString()));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A short scale pulse, 1.1 and back to 1 over 100 ms each, gives feedback before
                // the popup opens.
                await frmDeletePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);
                // The selection is captured here from IsCheckPhoto. This list supplies the count
                // in the message and the non-empty check in the handler.
                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                // For example, with two photos selected, the message is deletePhotoMessage
                // followed by "2 photo?".
                DeleteConfirmationPopupPage deleteConfirmationPopup =
                    new DeleteConfirmationPopupPage(
                        ResourceMessage.confirmation,
                        ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?");
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopup);

                // The handler is attached after the push call, which is not awaited. The popup's
                // sender is converted to bool, and true means the user confirmed.
                deleteConfirmationPopup.isRefresh += (sen, eve) =>
                {
                    // The background worker runs only when the user confirmed and the captured
                    // selection is not empty.
                    if (Convert.ToBoolean(sen) && selectPhotos.Count() > 0)
                    {
                        this.backgroundWorker.RunWorkerAsync();
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        private async void btnGallary_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout btnCameraGallary = (StackLayout)sender;
                await btnCameraGallary.ScaleTo(1.1, 100, Easing.Linear);

                await btnCameraGallary.ScaleTo(1, 100, Easing.BounceOut);

                // IsNullOrWhiteSpace also covers null and empty text. Whitespace-only input is
                // cleared before the required-field error is shown.
                if (string.IsNullOrEmpty(txtIMA.Text) || string.IsNullOrWhiteSpace(txtIMA.Text))
                {
                    txtIMA.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredMeterAcc);
                    return;
                }
                if (!isExported)
                {
                    // Photos are added only after SaveMeterData reports success; when it returns
                    // false, the handler stops without a message of its own.
                    if (SaveMeterData())
                    {
                        // Each entry of selectedItems is removed from meterType before the
                        // dropdown, grid and delete button are enabled.
                        foreach (var item in selectedItems)
                        {
                            meterType.Remove(item);
                        }
                        this.drpSelectedItems.IsEnabled = true;
                        this.grdSelectedItems.IsEnabled = true;
                        this.btnDelete1.IsVisible = true;
                        OpenGallary();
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
        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> imageDetails = new List<ImageDetails>();
                // On iOS and Android, this method only awaits the platform gallery; it neither
                // processes nor reloads photos on that path.
                if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    var list = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // On Windows, the picker returns the chosen images directly. An empty list
                    // leaves the grid untouched.
                    if (list.Count() > 0)
                    {
                        imageDetails = list.ToList();
                        // Each image is awaited in turn, so photos are processed one at a time in
                        // list order, each with its path and taken date.
                        foreach (var details in imageDetails)
                        {
                            await ProcessPhoto(details.image, details.imgPath, details.takenDate);
                        }
                        // isRefresh is cleared before the reload, so GetPhotosByInvId runs with
                        // the flag false.
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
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
                // The indicator is hidden on every path, including those that never showed it.
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void OpenGallaryWithDropbox()
        {
            try
            {
                string actionSheet = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");

                // A null or empty result from dismissing the sheet, or "Cancel", does nothing.
                if (!string.IsNullOrEmpty(actionSheet) && actionSheet != "Cancel")
                {
                    if (actionSheet == "Dropbox")
                    {
                        Domain.Local.settings dropboxToken = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                        // With a stored token, the Dropbox picker opens at once using that
                        // setting.
                        if (dropboxToken != null)
                        {
                            OpenDropboxUI(dropboxToken);
                        }
                        else
                        {
                            UploadDropBoxPage uploadDropBoxPage = new UploadDropBoxPage(false);
                            // Without a token, the upload page is shown first. When it raises
                            // refreshPage, OpenDropboxUI is called with null so that it reads the
                            // setting from the settings service again.
                            uploadDropBoxPage.refreshPage += (s1, e1) =>
                            {
                                OpenDropboxUI(null);
                            };
                            this.Navigation.PushAsync(uploadDropBoxPage);
                        }
                    }
                    else
                    {
                        //Handle Gallary. 
                        List<ImageDetails> imageDetails = new List<ImageDetails>();
                        // The Gallery choice follows the same per-platform handling as
                        // OpenGallary.
                        if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                        {
                            await DependencyService.Get<IMediaService>().OpenGallery();
                        }
                        else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            var list = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                            if (list.Count() > 0)
                            {
                                imageDetails = list.ToList();

                                foreach (var details in imageDetails)
                                {
                                    await ProcessPhoto(details.image, details.imgPath, details.takenDate);
                                }
                                isRefresh = false;
                                GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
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
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OpenDropboxUI(Domain.Local.settings dropBoxSettings = null)
        {
            try
            {
                // When no settings are passed in, the token setting is read from the settings
                // service.
                if (dropBoxSettings == null)
                {
                    dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                }

                DropboxImagesPopup dropboxImagesPopup = new DropboxImagesPopup(dropBoxSettings);

                // The picker raises refresh with the chosen image bytes as the sender; a sender
                // that is not a byte array is ignored.
                dropboxImagesPopup.refresh += async (s1, e1) =>
                {
                    var imageByte = s1 as byte[];
                    if (imageByte != null)
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            // A Dropbox image is processed with null for both the file path and
                            // the taken date.
                            await ProcessPhoto(imageByte, null, null);
                            isRefresh = false;
                            GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    }
                };
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(dropboxImagesPopup);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Dispose releases nothing itself; it forces an immediate garbage collection of all
        /// generations.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void ImgCheckAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                // The handler flips the checkbox and applies the new value to every photo in
                // invPhotos.
                bool isCheck = false;
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = isCheck = false;
                }
                else
                {
                    imgCheckAll.IsChecked = isCheck = true;
                }

                foreach (var photo in invPhotos)
                {
                    // Both selection members are written, so code that reads either _IsCheckPhoto
                    // or IsCheckPhoto sees the same state.
                    photo._IsCheckPhoto = isCheck;
                    photo.IsCheckPhoto = isCheck;
                }

                // For example, selecting all four photos gives "Delete (4)" and "Move photos (4)",
                // while clearing them all gives 0 and hides the delete frame and the select-all
                // strip.
                var itemInvPhotoCount = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();
                if (itemInvPhotoCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    stkSelectAll.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", itemInvPhotoCount);
                    lblMovePhotos.Text = string.Format("Move photos ({0})", itemInvPhotoCount);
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

        private void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The selection is read from IsCheckPhoto; with nothing selected, the tap does
                // nothing.
                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (selectPhotos.Count() > 0)
                {
                    MoveItemPhotosPopup page = new MoveItemPhotosPopup(this.inventoryId, false);
                    page.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            Domain.Local.invdata invdata = s as Domain.Local.invdata;
                            // Only a chosen entry with a positive item_id triggers the move.
                            // Otherwise the page is just refreshed.
                            if (invdata != null && invdata.item_id > 0)
                            {
                                //move item photo
                                foreach(var invPhoto in selectPhotos)
                                {
                                    // Each selected photo is reassigned by its id to the chosen
                                    // item within this inventory, one update per photo.
                                    this.sectionItemService.UpdateInvPhotoItemIDById(invdata.item_id, invPhoto.id, this.inventoryId);
                                }
                                
                            }
                            // Setting isRefresh and calling OnAppearing reloads the grid, so the
                            // moved photos drop out of this item's list.
                            this.isRefresh = true;
                            this.OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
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
