/*
 * Manages the photo tiles on the key exchange page: selecting tiles, deleting or moving the
 * checked photos, opening one photo in a popup, stamping a captured image, and importing images
 * from the device gallery or Dropbox. Selection is held in the `_IsCheckPhoto` flag of each entry
 * in `invPhotos`. After every change, the whole list is recounted to drive the delete frame, the
 * count labels, `stkSelectAll` and `imgCheckAll`. Most actions finish by reloading the tiles
 * through `GetPhotosByInvId` or `OnAppearing`. Most handlers catch exceptions, write them to the
 * log with `FileManager.SaveLog` and show the message.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using Dropbox.Api.FileProperties;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.KeyExchange;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class AddKeyExchangePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Plays a short pulse on the delete frame, takes the checked photos and asks for
        /// confirmation with their count in the text. For example, three checked photos make the
        /// message end in "3 photo?". A confirmed answer with at least one photo starts the page's
        /// `backgroundWorker`.
        /// </summary>
        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                await frmDeletePhoto.ScaleTo(1.1, 100);
                await frmDeletePhoto.ScaleTo(1, 100);
                // The selection is captured here, before the popup opens, so the count in the
                // message and the check on confirmation both use this snapshot.
                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList<invphoto>();
                DeleteConfirmationPopupPage dpage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?");
                PopupNavigation.PushAsync(dpage);
                // The popup reports its answer through `isRefresh`. The handler is attached right
                // after the push call, which is not awaited.
                dpage.isRefresh += (se, ev) =>
                {
                    // The popup passes its answer as the sender. Only a value that converts to
                    // true counts as a confirmation; any other answer does nothing.
                    if (Convert.ToBoolean(se))
                    {
                        if (selectPhotos.Count() > 0)
                        {
                            this.backgroundWorker.RunWorkerAsync();
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A long press always marks the pressed tile as checked and never unchecks it. This is how
        /// selection mode is entered, and single taps then toggle tiles.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                var gview = (TheInventoryManager.Extention.ExtGrid)sender;
                // This depends on the tile template. The grid's first child must be a `Frame`
                // whose content is a `Grid`, and that grid's second child (index 1) is the check
                // overlay. A different layout throws here, and the catch below handles it.
                StackLayout stkShadowCheck = (StackLayout)((Grid)((gview.Children.FirstOrDefault() as Frame).Content)).Children[1];
                var selectedPhoto = (TheInventoryManager.Domain.Local.invphoto)gview.BindingContext;
                selectedPhoto._IsCheckPhoto = true;
                stkShadowCheck.IsVisible = selectedPhoto._IsCheckPhoto;
                // The count is rebuilt from the whole list rather than adjusted by one. For
                // example, two tiles already checked plus this long press give "Delete (3)" and
                // "Move Photos (3)".
                var selectPhotos = invPhotos.Where(r => r._IsCheckPhoto).ToList<invphoto>();
                var checkCount = selectPhotos.Count();
                if (checkCount > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = String.Format("Delete ({0})", checkCount);
                    lblMovePhotos.Text = String.Format("Move Photos ({0})", checkCount);
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                // The select-all box is ticked only when no photo is left unchecked. A single
                // unchecked tile clears it.
                if (invPhotos.Where(r => !r._IsCheckPhoto).Count() > 0)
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
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }



        /// <summary>
        /// A tap works in one of two modes. While any photo is checked, it toggles that tile's
        /// selection. Otherwise it opens the photo popup for that tile.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                var checkCount = invPhotos.Where(r => r._IsCheckPhoto).ToList<invphoto>().Count();
                if (checkCount > 0)
                {
                    var gview = (TheInventoryManager.Extention.ExtGrid)sender;
                    StackLayout stkShadowCheck = (StackLayout)((Grid)((gview.Children.FirstOrDefault() as Frame).Content)).Children[1];
                    var selectedPhoto = (TheInventoryManager.Domain.Local.invphoto)gview.BindingContext;
                    if (selectedPhoto._IsCheckPhoto)
                    {
                        selectedPhoto._IsCheckPhoto = false;
                        stkShadowCheck.IsVisible = false;
                    }
                    else
                    {
                        selectedPhoto._IsCheckPhoto = true;
                        stkShadowCheck.IsVisible = true;
                    }
                    // The count is recomputed after the toggle. Unchecking the last checked tile
                    // gives 0, which hides the delete frame and select-all and leaves selection
                    // mode.
                    checkCount = invPhotos.Where(r => r._IsCheckPhoto).ToList<invphoto>().Count();
                    if (checkCount > 0)
                    {
                        frmDeletePhoto.IsVisible = true;
                        lblPhotoCount.Text = String.Format("Delete ({0})", checkCount);
                        lblMovePhotos.Text = String.Format("Move Photos ({0})", checkCount);
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmDeletePhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    if (invPhotos.Where(r => !r._IsCheckPhoto).Count() > 0)
                    {
                        imgCheckAll.IsChecked = false;
                    }
                    else
                    {
                        imgCheckAll.IsChecked = true;
                    }

                    // This return keeps a tap made in selection mode from also opening the photo
                    // popup.
                    return;
                }

                var btnImage = (TheInventoryManager.Extention.ExtGrid)sender;
                var invPhoto = (TheInventoryManager.Domain.Local.invphoto)btnImage.BindingContext;
                // A tile with no `itemPhoto` only shows an info message and opens no popup.
                if (invPhoto.itemPhoto == null)
                {
                    Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                    return;
                }
                KeyExchangePhotoPopupPage popup = new KeyExchangePhotoPopupPage(inventoryId, invPhoto.item_id, "Photo", "Key Exchange", invPhoto.indexNo, invPhoto.id, "Key Exchange", typeName);
                // The popup signals its outcome through the sender. An int is the id of a photo to
                // move to another item. "Dropbox" comes with an `EventPara` that carries the image
                // bytes. "Remove" only reloads the tiles.
                popup.isRefresh += async (s1, e1) =>
                {
                    try
                    {
                        if (s1 is int)
                        {
                            int itemPhotoId = (int)s1;
                            var movepopup = new MoveItemPhotosPopup(inventoryId, false);
                            // The move popup's sender is the chosen target `invdata`. The photo is
                            // reassigned only when the target has an `item_id` above 0. Any
                            // non-null target triggers `OnAppearing` to reload the page.
                            movepopup.Refresh += async (s, args) =>
                            {
                                try
                                {
                                    UserDialogs.Instance.ShowLoading("Loading..");
                                    await Task.Delay(300);
                                    Domain.Local.invdata sectionitem = s as TheInventoryManager.Domain.Local.invdata;
                                    if (sectionitem != null)
                                    {
                                        if (sectionitem.item_id > 0)
                                        {
                                            // Only this single photo, identified by the id the
                                            // popup returned, is moved to the chosen item.
                                            sectionItemService.UpdateInvPhotoItemIDById(sectionitem.item_id, itemPhotoId, inventoryId);
                                        }
                                        this.OnAppearing();
                                        UserDialogs.Instance.HideLoading();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                                    TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
                                }
                            };
                            await PopupNavigation.PushAsync(movepopup);
                        }
                        else if (s1.ToString() == "Dropbox")
                        {
                            // The loading dialog is shown before the connectivity check. The early
                            // return below still passes through the finally block, which hides it
                            // again.
                            UserDialogs.Instance.ShowLoading("Uploading...");

                            if (!Utility.Common.isInternetConnected(this))
                            {
                                Utility.Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                return;
                            }

                            var content = e1 as EventPara;
                            byte[] photoData = content.dropboxImage;

                            // When a Dropbox token is stored in settings, the bytes are uploaded
                            // directly. Without a token, the upload page is opened with the bytes,
                            // the photo id and the inventory id.
                            settings dropBoxSettings = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.DropboxToken.ToString());
                            if (dropBoxSettings != null)
                            {
                                using (var dbx = new DropboxClient(dropBoxSettings.sValue))
                                {
                                    byte[] byteArray = photoData;
                                    Stream stream = new System.IO.MemoryStream(byteArray);

                                    // Each upload goes to /Inventory/Inv-<new GUID>.jpg. Because
                                    // the GUID is fresh every time, the names differ between
                                    // uploads even though the mode is Overwrite and autorename is
                                    // off.
                                    await dbx.Files.UploadAsync(
                                        path: "/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg",
                                        mode: WriteMode.Overwrite.Instance,
                                        autorename: false,
                                        clientModified: null,
                                        mute: false,
                                        propertyGroups: null,
                                        strictConflict: false,
                                        contentHash: null,
                                        stream);

                                    Utility.Common.DisplaySuccessMessage(ResourceMessage.imgUploaded);
                                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);

                                }
                            }
                            else
                            {
                                // `PushAsync` completes once the upload page has been pushed, not
                                // when it closes. So the reload below runs while that page is
                                // still open.
                                await Navigation.PushAsync(new TheInventoryManager.Views.DropBox.UploadDropBoxPage(photoData, invPhoto.id, invPhoto.InventoryID));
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
                        TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                        TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
                        UserDialogs.Instance.HideLoading();
                    }
                    finally { 
                        UserDialogs.Instance.HideLoading();
                    }
                };
                // The outcome handler is subscribed before the popup is pushed, so no result can
                // arrive unhandled.
                PopupNavigation.PushAsync(popup);
            }
            catch (Exception ex)
            {
                // This outer catch shows the message but does not write it to the log.
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Draws `imgcanvasBackground` at the origin and writes the current time in yellow outlined
        /// text, right-aligned at 50 px from the image's right edge with the baseline at y = 20.
        /// For example, a 1080 px wide image puts the text's right end at x = 1030. The surface is
        /// then captured as encoded bytes, which may be saved to the device gallery. Finally the
        /// canvas is hidden and the tiles are reloaded. Nothing happens until a background image
        /// has been set.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            try
            {
                var surface = e.Surface;
                var canvas = surface.Canvas;

                // Clearing first keeps the previous frame from showing under the new drawing.
                canvas.Clear();

                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SkiaSharp.SKPoint(0, 0));

                    SkiaSharp.SKColor strokeColor = SkiaSharp.SKColors.Yellow;
                    var paint = new SkiaSharp.SKPaint
                    {
                        Style = SkiaSharp.SKPaintStyle.Stroke,
                        Color = strokeColor,
                        StrokeWidth = 1f,
                        TextSize = 20f,
                        IsAntialias = true,
                        TextAlign = SkiaSharp.SKTextAlign.Right

                    };

                    // "hh" is the 12-hour clock, and the format has no AM/PM marker.
                    canvas.DrawText(Convert.ToString(DateTime.Now.ToString("dd MMM yyyy hh:mm")), imgcanvasBackground.Width - 50, 20, paint);


                    // The snapshot covers the whole surface with the stamped text included. If the
                    // surface is larger than the image, that extra area is part of the encoded
                    // bytes too.
                    var croppedBitmap = surface.Snapshot().Encode();
                    var imageByteArray = croppedBitmap.ToArray();

                    canvas.Clear();
                    // The image is saved to the device gallery only when the StorePhotos setting
                    // exists and its value is exactly "1". A missing setting or any other value
                    // skips the save.
                    settings sPhotoSaveOption = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.StorePhotos.ToString());
                    if (sPhotoSaveOption != null)
                    {
                        if (sPhotoSaveOption.sValue == "1")
                        {
                            // saved the image to Mobile Gallery
                            var id = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            // The file name is the current time down to milliseconds, stored under
                            // the "TimPhotos" album through the platform media service.
                            await DependencyService.Get<IMediaService>().SaveImageFile(id, "TimPhotos", imageByteArray);

                        }
                    }

                    CaptureimageCanvas.IsVisible = false;
                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                }

            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Before any image is picked, this requires a description. It then saves the key entry
        /// with `typeName`, the description, the selected quantity index and the comments. The
        /// gallery opens only if `SaveKey` reports success.
        /// </summary>
        private async void btnGallary_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout btnCameraGallary = (StackLayout)sender;

                await btnCameraGallary.ScaleTo(1.1, 100);
                await btnCameraGallary.ScaleTo(1, 100, Easing.BounceOut);

                // A blank description is reset to empty before the error is shown, so stray spaces
                // do not stay in the field.
                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    txtDescription.Text = string.Empty;
                    TheInventoryManager.Utility.Common.DisplayErrorMessage(ResourceMessage.requiredDescription);
                    return;
                }

                var isSave = SaveKey(typeName, txtDescription.Text, drpQty.SelectedIndex, txtComments.Text);
                if (isSave)
                {
                    IsUpdateUI = false;
                    OpenGallary();
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// On Android and iOS, this only asks the platform service to open its gallery; the chosen
        /// images are not handled in this method. On Windows, the returned images are each passed
        /// to `ProcessPhoto` with the current description and their taken date, and the tiles are
        /// reloaded once at the end.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                List<ImageDetails> medialist = new List<ImageDetails>();

                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    await DependencyService.Get<IMediaService>().OpenGallery();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    List<ImageDetails> mediaData = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                    // If no images were picked, nothing is processed and no reload happens. The
                    // loading dialog is still hidden by the finally block.
                    if (mediaData.Count() > 0)
                    {
                        List<ImageDetails> sortedList = mediaData.ToList<ImageDetails>();
                        foreach (var mediaitem in mediaData)
                        {
                            ProcessPhoto(mediaitem.image, mediaitem.imgPath, txtDescription.Text, mediaitem.takenDate);
                        }
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                    }
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // `HideLoading` runs on every platform branch, including Android and iOS, where no
                // loading dialog was shown.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Offers a choice between Gallery and Dropbox. A null result or "Cancel" does nothing. The
        /// Gallery branch matches `OpenGallary`, but it does not check the description and does not
        /// call `SaveKey` first.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                string selectedAction = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, new string[2] { "Gallery", "Dropbox" });
                if (!string.IsNullOrEmpty(selectedAction) && selectedAction != "Cancel")
                {
                    if (selectedAction == "Dropbox")
                    {
                        settings dropBoxSettings = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.DropboxToken.ToString());
                        // With a stored token, the Dropbox browser opens at once. Without one, the
                        // connect page is pushed, and the browser opens only after that page
                        // raises `refreshPage`. At that point `OpenDropboxUI` reads the token from
                        // settings again.
                        if (dropBoxSettings != null)
                        {
                            OpenDropboxUI(dropBoxSettings);
                        }
                        else
                        {
                            UploadDropBoxPage dropboxPage = new UploadDropBoxPage(false);
                            dropboxPage.refreshPage += (s1, e1) =>
                            {
                                OpenDropboxUI();
                            };
                            Navigation.PushAsync(dropboxPage);
                        }
                    }
                    else
                    {
                        List<ImageDetails> medialist = new List<ImageDetails>();
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            await DependencyService.Get<IMediaService>().OpenGallery();
                        }
                        else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            List<ImageDetails> mediaData = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                            if (mediaData.Count() > 0)
                            {
                                List<ImageDetails> sortedList = mediaData.ToList<ImageDetails>();
                                foreach (var mediaitem in mediaData)
                                {
                                    ProcessPhoto(mediaitem.image, mediaitem.imgPath, txtDescription.Text, mediaitem.takenDate);
                                }
                                isRefresh = false;
                                GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// When no setting is passed, the token is looked up in settings here. The popup returns
        /// the chosen image as a byte array in its sender. Anything else, including null, is
        /// ignored. A chosen image is processed with the current description, with no file path and
        /// no taken date, and the tiles are then reloaded.
        /// </summary>
        public void OpenDropboxUI(settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.DropboxToken.ToString());
            }
            DropboxImagesPopup popup = new DropboxImagesPopup(dropBoxSettings);
            popup.refresh += (s1, e1) =>
            {
                byte[] imagesData = s1 as byte[];
                if (imagesData != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    ProcessPhoto(imagesData, null, txtDescription.Text, null);
                    isRefresh = false;
                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                    UserDialogs.Instance.HideLoading();
                }
            };
            PopupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// `Dispose` releases nothing itself. It only forces a blocking full collection across
        /// every generation.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Takes the checked photos and, when there is at least one, opens the move popup. A target
        /// with an `item_id` above 0 receives every selected photo. For example, four checked
        /// photos lead to four `UpdateInvPhotoItemIDById` calls with the same target `item_id`.
        /// Then `OnAppearing` reloads the page.
        /// </summary>
        private async void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            List<invphoto> selectPhotos;
            try
            {
                await frmMovePhoto.ScaleTo(1.1, 100);
                await frmMovePhoto.ScaleTo(1, 100);

                selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList<invphoto>();

                // With no photos checked, no popup opens and the tap has no visible effect beyond
                // the pulse animation.
                if (selectPhotos.Count > 0)
                {
                    var movepopup = new TheInventoryManager.Views.Popup.MovePhotos.MoveItemPhotosPopup(inventoryId, false);
                    // `selectPhotos` is captured when the popup opens. Checks changed while the
                    // popup is open do not affect which photos are moved.
                    movepopup.Refresh += async (s, args) =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            await Task.Delay(300);
                            Domain.Local.invdata sectionitem = s as TheInventoryManager.Domain.Local.invdata;
                            if (sectionitem != null)
                            {
                                if (sectionitem.item_id > 0)
                                {
                                    foreach (invphoto item in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(sectionitem.item_id, item.id, inventoryId);
                                    }
                                }
                                this.OnAppearing();
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    await PopupNavigation.PushAsync(movepopup);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
