/*
 * Manages the photo gallery for one inspection item on the edit-item page. Before the gallery
 * opens, the current answers are read out of the section controls and written back through
 * sectionItemService. New photos come from the device gallery, the Windows picker, a Dropbox popup
 * or the Skia capture canvas. Each photo is stamped with text, stored through SavePhotos, and then
 * the grid is reloaded with GetImageByItemId. The grid height is set to a row count times 110,
 * with photos per row chosen by orientation, OS and idiom. The methods share page state such as
 * invPhotos, inventoryId, InspItemId and isExported, and tick-box taps drive the visibility of the
 * delete/move bar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.NewTemplate;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage
    {
        #region event

        /// <summary>
        /// Set back to false after each imported batch has been saved and the grid reloaded.
        /// </summary>
        bool isRefresh = false;
        private async void btnGallary_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnCameraGallary = (StackLayout)sender;
                // An exported report is read-only, so the user only sees the rptNotEdited message
                // and nothing is saved or opened.
                if (!isExported)
                {
                    // The pulse animation is awaited, so the answer harvesting below starts only
                    // after the button has scaled up and back.
                    await btnCameraGallary.ScaleTo(1.1, 100, Easing.Linear);
                    await btnCameraGallary.ScaleTo(1, 100, Easing.BounceOut);
                    // Every child of slContaints is treated as a section Grid, and every
                    // inspection item is looked up in it by the ClassId "stk" followed by the item
                    // id.
                    foreach (var menu in slContaints.Children)
                    {
                        var grdSection = menu as Grid;
                        foreach (var inspectionItem in inspectionItems)
                        {
                            if (inspectionItem.FieldType == AppConstants.FieldType.qaTextArea) // textbox
                            {
                                var inResult = grdSection.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                // The loop only acts at index 1, so for a text area the answer
                                // editor is the first child of the item stack's second child.
                                for (int i = 0; i < inResult.Children.Count; i++)
                                {
                                    if (i == 1)
                                    {
                                        var txtEdtTitle = (inResult.Children[i] as StackLayout).Children.FirstOrDefault() as ExtEditor;
                                        if (txtEdtTitle != null) inspectionItem.FieldAnswer = txtEdtTitle.Text;
                                    }
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectList)  // Numeric
                            {
                                var inResult = grdSection.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;

                                for (int i = 0; i < inResult.Children.Count; i++)
                                {
                                    if (i == 1)
                                    {
                                        var pickerAnswer = (inResult.Children[i] as StackLayout).Children.LastOrDefault() as ExtRoundPicker;
                                        // The picker is the last child of the same second child;
                                        // Convert.ToString turns a null SelectedItem into an empty
                                        // string.
                                        if (pickerAnswer != null) inspectionItem.FieldAnswer = Convert.ToString(pickerAnswer.SelectedItem);
                                    }
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectedListCheck) // checkbox
                            {
                                var inResult = grdSection.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (var inChild in inResult.Children)
                                {
                                    // For a check item, the answer is stored as the literal string
                                    // "true" or "false", taken from the CheckBox whose ClassId is
                                    // "chk" followed by the item id.
                                    if (inChild.ClassId == "chk" + inspectionItem.InspectionItemID.ToString())
                                    {
                                        if ((inChild as CheckBox).IsChecked)
                                        {
                                            inspectionItem.FieldAnswer = "true";
                                        }
                                        else
                                        {
                                            inspectionItem.FieldAnswer = "false";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Every item in inspectionItems is written back, whether or not it changed, so
                    // the store matches the screen before the picker takes over.
                    foreach (var item in inspectionItems)
                    {
                        sectionItemService.UpdateInspItems(inventoryId, item.ItemID, item.FieldAnswer, item.FieldType, item.InspectionItemID);
                    }
                    // OpenGallary is async void and is not awaited, so this handler returns as
                    // soon as the picker has been started.
                    OpenGallary();
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }

            catch (Exception ex)
            {
                // Every catch in this file logs the full exception text on a new line prefixed
                // "[Error]", and most also show the message to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }



        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnSave = (StackLayout)sender;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.BounceOut);
                // The pulse animation finishes before SaveInspItem is called with true.
                SaveInspItem(true);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the photo list for one item and resizes the grid to fit. The grid source and the
        /// selection bar are cleared first, so no old tick state stays on screen while the list is
        /// rebound.
        /// </summary>
        public void GetImageByItemId(int InventoryId, int? itemId)
        {
            try
            {
                flvItemPhotos.FlowItemsSource = null;
                frmDeletePhoto.IsVisible = false;
                stkSelectAll.IsVisible = false;
                var invPhotosForBind = sectionItemService.GetAllItemPhotoByItemId(InventoryId, itemId);
                // With no photos the grid stays empty, but invPhotos keeps its earlier list.
                if (invPhotosForBind.Count > 0)
                {
                    var indexNo = 1;
                    foreach (var invImg in invPhotosForBind)
                    {
                        // indexNo is a 1-based position in the order the service returns the
                        // photos; it is later passed to AddItemPhotoPopupPage.
                        invImg.indexNo = indexNo++;
                    }
                    invPhotos = invPhotosForBind;
                    double rowCount = 0;
                    double divValue = 0;
                    // The divisor is photos per row. This branch uses App.ScreenWidth/Height,
                    // while OnSizeAllocated uses the size it receives.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                divValue = 9;
                            }
                            else
                            {
                                divValue = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                divValue = 8;
                            }
                            else
                            {
                                divValue = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            divValue = 6;
                        }
                        else
                        {
                            divValue = 3;
                        }
                    }
                    // Example: 7 photos on a phone in portrait gives a divisor of 3, Ceiling(7/3)
                    // = 3 rows, and a height of 330.
                    rowCount = Math.Ceiling(Convert.ToDouble(invPhotosForBind.Count) / divValue);
                    flvItemPhotos.HeightRequest = rowCount * 110;
                    // ToList hands the FlowListView a new list instance, not the service's
                    // collection.
                    flvItemPhotos.FlowItemsSource = invPhotosForBind.ToList();
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the loading dialog shown by the upload,
                // capture and import paths is always closed after a reload.
                UserDialogs.Instance.HideLoading();
            }

        }



        /// <summary>
        /// Recomputes the grid height whenever the page is resized, for example on rotation, using
        /// the same divisor table as GetImageByItemId.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {

            try
            {
                // The base layout runs first, before the grid height is changed.
                base.OnSizeAllocated(width, height);
                double rowCount = 0;

                double divValue = 0;

                if (width > height)
                {
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            divValue = 9;
                        }
                        else
                        {
                            divValue = 6;
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            divValue = 8;
                        }
                        else
                        {
                            divValue = 5;
                        }
                    }
                }

                else
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        divValue = 6;
                    }
                    else
                    {
                        divValue = 3;
                    }
                }




                // Example: 20 photos on an iOS tablet in landscape gives a divisor of 9,
                // Ceiling(20/9) = 3 rows, and a height of 330.
                rowCount = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / divValue);
                flvItemPhotos.HeightRequest = rowCount * 110;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }


        }

        /// <summary>
        /// Sets three columns on phones and four on every other idiom. The height formulas above
        /// use their own divisor, not FlowColumnCount.
        /// </summary>
        private void ImageRow3()
        {
            try
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    flvItemPhotos.FlowColumnCount = 3;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
                else if (Device.Idiom == TargetIdiom.Desktop)
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
                else
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }


        }

        /// <summary>
        /// Sets four columns everywhere except desktop, which gets eight.
        /// </summary>
        private void ImageRow4()
        {
            try
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
                else if (Device.Idiom == TargetIdiom.Desktop)
                {
                    flvItemPhotos.FlowColumnCount = 8;
                }
                else
                {
                    flvItemPhotos.FlowColumnCount = 4;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Toggles the tick on one photo tile and updates the selection bar.
        /// </summary>
        private void ChkImgSelect_Tapped(object sender, EventArgs e)
        {
            try
            {
                var Check = "icon_CheckAns.png";
                var UnCheck = "icon_UnCheckWhite.png";
                var stkChkBox = (StackLayout)sender;
                var bindingContext = stkChkBox.BindingContext as invphoto;
                var img = stkChkBox.Children[0] as Image;
                // An image source's ToString starts with "File: ", so that prefix is stripped
                // before the comparison with the file name.
                if (img.Source.ToString().Replace("File: ", "") == Check)
                {
                    img.Source = UnCheck;
                    // The tick is kept on the bound invphoto as well as on the Image, so the count
                    // below can be taken from invPhotos.
                    bindingContext.IsCheck = UnCheck;
                }
                else
                {
                    img.Source = Check;
                    bindingContext.IsCheck = Check;
                }
                // Example: two ticked tiles give the labels "Delete (2)" and "Move Photos (2)",
                // and the bar and select-all are shown; with zero ticked tiles both are hidden.
                var isCheckRecord = invPhotos.ToList().Where(r => r.IsCheck == Check).ToList().Count;
                if (isCheckRecord > 0)
                {
                    frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", isCheckRecord);
                    lblMovePhoto.Text = string.Format("Move Photos ({0})", isCheckRecord);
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

        private async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {

                await frmDeletePhoto.ScaleTo(1.10, 100, Easing.Linear);
                await frmDeletePhoto.ScaleTo(1, 100, Easing.Linear);

                // The selection is captured now, when the tap happens. Changes made while the
                // confirmation popup is open are not included.
                var selectPhotos = invPhotos.ToList().Where(p => p.IsCheckPhoto).ToList();
                DeleteConfirmationPopupPage d1 = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.deletePhotoMessage + selectPhotos.Count().ToString() + " photo?", null);
                // The popup is pushed without await, and the handler is attached right after; it
                // still runs when the user answers.
                PopupNavigation.PushAsync(d1);
                d1.isRefresh += (object se, EventArgs ev) =>
                {
                    // The popup reports the user's choice as a boolean sender, and the background
                    // worker only starts when deletion is confirmed and at least one photo was
                    // selected.
                    if (Convert.ToBoolean(se) && selectPhotos.Count() > 0)
                    {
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
        /// Opens the photo popup for a tapped tile and acts on its result.
        /// </summary>
        private void flvItemPhotos_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (!isExported)
                {
                    var invPhoto = e.Item as invphoto;
                    // A tile with no photo bytes only gets a "no photo" message.
                    if (invPhoto.itemPhoto == null)
                    {
                        Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                        return;
                    }
                    AddItemPhotoPopupPage p3 = new AddItemPhotoPopupPage(inventoryId, invPhoto.item_id, invPhoto.itemPhoto, itemName, invPhoto.id, invPhoto.indexNo);
                    // The popup's sender text selects the action: "Dropbox" uploads the photo's
                    // bytes, and "Remove" only reloads the grid.
                    p3.isRefresh += async (object s1, EventArgs e1) =>
                    {
                        try
                        {
                            // The internet check comes first and applies to every action,
                            // including a plain reload after "Remove".
                            if (!Common.isInternetConnected(this))
                            {
                                Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                return;
                            }
                            if (s1.ToString() == "Dropbox")
                            {
                                UserDialogs.Instance.ShowLoading("Uploading...");
                                var dropImg = (e1 as EventPara).dropboxImage;
                                var dropSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                // With no stored Dropbox token, the upload is handed to
                                // UploadDropBoxPage instead.
                                if (dropSettings != null)
                                {
                                    using (var dbx = new Dropbox.Api.DropboxClient(dropSettings.sValue))
                                    {
                                        var memStream = new System.IO.MemoryStream(dropImg);
                                        // Each upload gets a new GUID file name under /Inventory,
                                        // so Overwrite mode replaces nothing written by an earlier
                                        // upload.
                                        await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", Dropbox.Api.Files.WriteMode.Overwrite.Instance, body: memStream);
                                        Common.DisplaySuccessMessage(ResourceMessage.imgUploaded);
                                        GetImageByItemId(inventoryId, InspItemId);
                                    }
                                }
                                else
                                {
                                    Navigation.PushAsync(new UploadDropBoxPage(dropImg, invPhoto.id, invPhoto.InventoryID));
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
                            // Errors in this handler are shown but not written to the log file.
                            // The loading dialog is closed in both the catch and the finally
                            // blocks.
                            Common.DisplayErrorMessage(ex.Message);
                            UserDialogs.Instance.HideLoading();
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    };
                    PopupNavigation.PushAsync(p3);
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
        /// Draws the captured photo onto the Skia surface, stamps the current time on it, and saves
        /// the result as a new item photo.
        /// </summary>
        private async void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var surface = e.Surface;
                var canvas = surface.Canvas;
                canvas.Clear();

                // Nothing is drawn or saved until a captured background image is set.
                if (imgcanvasBackground != null)
                {
                    canvas.DrawImage(imgcanvasBackground, new SKPoint(0, 0), null);

                    var paint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = SKColors.Yellow,
                        StrokeWidth = 1,
                        TextSize = 20,
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Right,
                    };

                    // The time is drawn right-aligned, so its right edge sits 50 px in from the
                    // image's right edge, with the baseline 20 px from the top.
                    canvas.DrawText(Convert.ToString((DateTime.Now.ToString("dd MMM yyyy hh:mm"))),
                                     imgcanvasBackground.Width - 50,
                                     20, paint);
                    // The snapshot covers the whole surface with the stamp already drawn, and its
                    // encoded bytes are both stored and optionally exported.
                    var result = surface.Snapshot().Encode().ToArray();
                    SavePhotos(result, InspItemId);
                    canvas.Clear();
                    var storPhotos = settingsService.GetSettingByName(Settings.StorePhotos.ToString());
                    if (storPhotos != null)
                    {
                        // Only when the StorePhotos setting is exactly "1" is a copy written to
                        // the device's "TimPhotos" folder, named by a timestamp down to
                        // milliseconds.
                        if (storPhotos.sValue == "1")
                        {
                            await DependencyService.Get<DependencyServices.IMediaService>().SaveImageFile(Convert.ToString(DateTime.Now.ToString("yyyyMMddHHmmssfff")), "TimPhotos", result);
                        }
                    }
                    // The canvas is hidden and the grid reloaded, so the new photo appears in
                    // place of the capture view.
                    CaptureimageCanvas.IsVisible = false;
                    GetImageByItemId(inventoryId, InspItemId);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region Private function
        /// <summary>
        /// The InspItemId parameter hides the field of the same name, so callers choose the item;
        /// the inventory always comes from the page's inventoryId.
        /// </summary>
        public void SavePhotos(Byte[] itemPhoto, int? InspItemId)
        {
            try
            {
                var invPhoYourderRoom = new invphoto
                {
                    InventoryID = inventoryId,
                    item_id = InspItemId,
                    itemPhoto = itemPhoto
                };
                sectionItemService.InsertInspItemPhoto(invPhoYourderRoom);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// On Android and iOS, the picked photos come back in the "Photos" message; on Windows they
        /// come back here. Either way they are stamped and saved one by one.
        /// </summary>
        public async void OpenGallary()
        {
            try
            {
                List<TheInventoryManager.Utility.ImageDetails> photos = new List<TheInventoryManager.Utility.ImageDetails>();
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    // Taken once, by the page that asked (as EditItemTemplatePhotoPage does).
                    App.currPhotoPage = this;
                    // Removing any earlier subscription first means repeated gallery taps do not
                    // stack handlers, so each picked batch is saved only once.
                    MessagingCenter.Unsubscribe<App, List<TheInventoryManager.Utility.ImageDetails>>(this, "Photos");
                    MessagingCenter.Subscribe<App, List<TheInventoryManager.Utility.ImageDetails>>(this, "Photos", (s1, arg) =>
                    {
                        // The handler unsubscribes itself only after a non-empty batch, so an
                        // empty list leaves it waiting for the next message.
                        if (arg.Count() > 0)
                        {
                            foreach (var itemPhoto in arg)
                                ProcessPhoto(itemPhoto.image, itemPhoto.imgPath, InspItemId, itemPhoto.takenDate);
                            isRefresh = false;
                            GetImageByItemId(inventoryId, InspItemId);
                            MessagingCenter.Unsubscribe<App, List<TheInventoryManager.Utility.ImageDetails>>(this, "Photos");
                        }
                    });
                    // On mobile, only the native picker is started here; the photos arrive later
                    // through the "Photos" message above.
                    await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery(InspItemId, inventoryId);
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // On Windows the picker is awaited directly, so the photos are stamped and
                    // saved inline and the loading dialog covers the whole wait.
                    photos = await DependencyService.Get<DependencyServices.IMediaService>().OpenGalleryWindow();
                    if (photos.Count() > 0)
                    {
                        foreach (var itemPhoto in photos.ToList())
                        {
                            var imageBytes = itemPhoto.image;
                            var imgPath = itemPhoto.imgPath;

                            ProcessPhoto(imageBytes, imgPath, InspItemId, itemPhoto.takenDate);
                        }
                        isRefresh = false;
                        GetImageByItemId(inventoryId, InspItemId);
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
                // On mobile this finally block runs once OpenGallery's task finishes, which can be
                // before the "Photos" message has arrived.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Lets the user choose between the device gallery and Dropbox as the photo source.
        /// </summary>
        public async void OpenGallaryWithDropbox()
        {
            try
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Select Option", "Cancel", null, "Gallery", "Dropbox");
                if (!string.IsNullOrEmpty(action))
                {
                    if (action == "Dropbox")
                    {
                        TheInventoryManager.Domain.Local.settings dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                        // When a Dropbox token is already stored, the image browser opens at once.
                        // Otherwise the token page is shown first, and its refreshPage event opens
                        // the browser, which then reads the token from settings.
                        if (dropBoxSettings != null)
                        {
                            OpenDropboxUI(dropBoxSettings);
                        }
                        else
                        {
                            UploadDropBoxPage UploadDropBoxPage = new UploadDropBoxPage(false);
                            UploadDropBoxPage.refreshPage += (object s1, EventArgs e1) =>
                            {
                                OpenDropboxUI();
                            };
                            Navigation.PushAsync(UploadDropBoxPage);
                        }
                    }
                    else
                    {
                        List<TheInventoryManager.Utility.ImageDetails> photos = new List<TheInventoryManager.Utility.ImageDetails>();
                        // This gallery path does not subscribe to the "Photos" message itself,
                        // unlike OpenGallary, so on mobile it only starts the native picker.
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            await DependencyService.Get<DependencyServices.IMediaService>().OpenGallery(InspItemId, inventoryId);
                        }
                        else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            photos = await DependencyService.Get<DependencyServices.IMediaService>().OpenGalleryWindow();
                            if (photos.Count() > 0)
                            {
                                foreach (var itemPhoto in photos.ToList())
                                {
                                    var imageBytes = itemPhoto.image;
                                    var imgPath = itemPhoto.imgPath;

                                    ProcessPhoto(imageBytes, imgPath, InspItemId, itemPhoto.takenDate);
                                }
                                isRefresh = false;
                                GetImageByItemId(inventoryId, InspItemId);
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

        /// <summary>
        /// A null argument makes the method read the Dropbox token setting itself; that is how the
        /// call after token setup works.
        /// </summary>
        public void OpenDropboxUI(TheInventoryManager.Domain.Local.settings dropBoxSettings = null)
        {
            if (dropBoxSettings == null)
            {
                dropBoxSettings = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
            }
            DropboxImagesPopup p1 = new DropboxImagesPopup(dropBoxSettings);
            p1.refresh += (object s1, EventArgs e1) =>
            {
                // The popup passes the chosen image's bytes as the sender, and a non-byte[] sender
                // is ignored.
                byte[] imageBytes = s1 as byte[];
                if (imageBytes != null)
                {
                    UserDialogs.Instance.ShowLoading("Loading..");
                    // Dropbox images have no local path or taken date, so ProcessPhoto is called
                    // with null for both.
                    ProcessPhoto(imageBytes, null, InspItemId);
                    isRefresh = false;
                    GetImageByItemId(inventoryId, InspItemId);
                    UserDialogs.Instance.HideLoading();
                }
            };
            PopupNavigation.PushAsync(p1);
        }

        public void ProcessPhoto(byte[] imageBytes, string imagePath, int? InspItemId, DateTime? takenDate = null)
        {
            try
            {
                // DrawTextOnImage returns a task, and Result blocks until the stamped bytes are
                // ready before they are saved.
                var task = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                SavePhotos(task.Result, InspItemId);
            }
            catch (Exception ex)
            {
                // Failures are only logged here, not shown, so a batch loop in the callers goes on
                // with its next photo.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }


        #endregion

    }
}
