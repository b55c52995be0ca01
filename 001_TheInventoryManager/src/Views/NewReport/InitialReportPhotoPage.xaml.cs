/*
 * Shows a grid of previously taken photos for one report context and lets the user open a photo in
 * a popup or select several photos and copy them into the current inventory. The constructor
 * stores the context, and OnAppearing loads the list. The list is loaded into invPhotos, each
 * photo is numbered, and the list is bound to flvInnitialPhotos. The tap, long-press, select-all
 * and copy handlers all read and change the selection flags on the objects in invPhotos, so they
 * rely on a load having run first. After a copy, the page reloads by calling OnAppearing again.
 * The popup can raise isRefresh, which may upload the photo to Dropbox and then reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Extention;
using Rg.Plugins.Popup.Extensions;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using PCLStorage;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialReportPhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// OriginCheckinId and inventoryId are both passed to every report-service query and to the
        /// popup; inventoryId is also the value written into each photo's InventoryID when it is
        /// copied.
        /// </summary>
        readonly int OriginCheckinId;
        readonly int inventoryId;
        readonly int? itemId;
        /// <summary>
        /// Compared against the names of the InnitialPhotoPage enum values (for example
        /// "PropertyDetails"). It chooses both the query used to load photos and the popup
        /// constructor overload. A value that matches none of them loads through
        /// GetInitialReporyPhotoByInvId, and a tap then opens no popup.
        /// </summary>
        private string innitalPhotoPage;
        private string RoomName, sectionName, typeName,itemName,photoType;
        /// <summary>
        /// Passed to the services as 0 when true and -1 when false.
        /// </summary>
        private bool isFCPhoto;
        /// <summary>
        /// Shared by every loader and handler; selection state lives in the _IsCheckPhoto flag of
        /// these objects. It stays null until a loader has run.
        /// </summary>
        List<Domain.Local.invphoto> invPhotos = null;
        public SettingsService settingsService = new SettingsService();
        public SectionItemService sectionItemService = new SectionItemService();
        public MeterService meterService = new MeterService();
        public ReportService reportService = new ReportService();

        /// <summary>
        /// Optional context arguments default to null, and isFCPhoto defaults to false. The iOS
        /// safe area is turned off. On Windows platforms the system navigation bar and toolbar
        /// items are removed and the page's own grdNavigationBar is shown instead.
        /// </summary>
        public InitialReportPhotoPage(int originCheckInId, int? itemId, string innitalPhotoPage, int inventoryId, string RoomName = null, string sectionName = null, string typeName = null, string itemName=null, string photoType=null,bool isFCPhoto=false)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Orientation.Unspecified);
            this.OriginCheckinId = originCheckInId;
            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.RoomName = RoomName;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.innitalPhotoPage = innitalPhotoPage;
            this.itemName = itemName;
            this.photoType = photoType;
            this.isFCPhoto = isFCPhoto;
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
                this.ToolbarItems.Clear();
            }
        }

        /// <summary>
        /// Runs on every appearance, so the list is reloaded each time the page returns to view,
        /// and also when the copy handler calls it directly. The select-all and copy controls are
        /// hidden after the load, which leaves the page out of selection mode.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            GetInitialReportPhotos();
            stkSelectAll.IsVisible = false;
            frmCopyPhoto.IsVisible = false;
        }
        /// <summary>
        /// Numbers photos from 1 in list order, so three photos get indexNo 1, 2 and 3. That number
        /// is handed to the popup when a photo is opened. Errors are logged and shown to the user,
        /// and the finally block hides any loading indicator a caller may have shown.
        /// </summary>
        public void GetInitialReportPhotos()
        {
            try
            {
                // The PropertyDetails context queries by photo type and the isFCPhoto flag; every
                // other context queries by item, room, section and type names.
                if(innitalPhotoPage== InnitialPhotoPage.PropertyDetails.ToString())
                {
                    invPhotos = reportService.GetPropertyInitialPhotos(OriginCheckinId, inventoryId, photoType,isFCPhoto? 0:-1);
                }
                else
                    invPhotos = reportService.GetInitialReporyPhotoByInvId(OriginCheckinId, inventoryId, itemId, RoomName, sectionName, typeName);
                if (invPhotos != null)
                {
                    int indexCount = 1;
                    // The loop sets a property through the foreach variable, which only compiles
                    // when invphoto is a reference type. The list bound below therefore holds the
                    // same objects as invPhotos, and flags set on one are seen through the other.
                    foreach (Domain.Local.invphoto invinvPhoto in invPhotos)
                    {
                        invinvPhoto.indexNo = indexCount++;
                    }
                    // ToList gives the flow view its own list instance while it shares the photo
                    // objects.
                    flvInnitialPhotos.FlowItemsSource = invPhotos.ToList();
                }
                else
                {
                    flvInnitialPhotos.FlowItemsSource = null;
                }
                if (invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Runs the same query as GetInitialReportPhotos without binding anything or changing
        /// visibility. It returns true only for a non-null, non-empty result and false on an
        /// exception, after showing the error. It replaces invPhotos as a side effect.
        /// </summary>
        public bool CheckHasInitialPhotos()
        {
            try
            {
                if (innitalPhotoPage == InnitialPhotoPage.PropertyDetails.ToString())
                {
                    invPhotos = reportService.GetPropertyInitialPhotos(OriginCheckinId, inventoryId, photoType, isFCPhoto ? 0 : -1);
                }
                else
                {
                    invPhotos = reportService.GetInitialReporyPhotoByInvId(OriginCheckinId, inventoryId, itemId, RoomName, sectionName, typeName);
                }
                if (invPhotos != null && invPhotos.Count > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Forces a full garbage collection across all generations each time the page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Column count by device idiom: a phone gets 3 columns, and tablet, desktop and any other
        /// idiom get 4.
        /// </summary>
        private void ImageRow3()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                flvInnitialPhotos.FlowColumnCount = 3;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
            else if (Device.Idiom == TargetIdiom.Desktop)
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
            else
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
        }
        /// <summary>
        /// Column count by device idiom: desktop gets 8 columns, and phone, tablet and any other
        /// idiom get 4.
        /// </summary>
        private void ImageRow4()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
            else if (Device.Idiom == TargetIdiom.Desktop)
            {
                flvInnitialPhotos.FlowColumnCount = 8;
            }
            else
            {
                flvInnitialPhotos.FlowColumnCount = 4;
            }
        }
        /// <summary>
        /// Loads photos from the section-item service by inventory id and item id, then numbers,
        /// binds and toggles the empty-state view the same way GetInitialReportPhotos does. The
        /// Dropbox fallback in BtnImage_SinglePress calls it with OriginCheckinId as the inventory
        /// id.
        /// </summary>
        public void GetInnitialImageByItemId(int InventoryId, int? itemId)
        {
            try
            {
                invPhotos = sectionItemService.GetPhotoByInvId(InventoryId, itemId);
                if (invPhotos != null)
                {
                    int indexCount = 1;
                    foreach (Domain.Local.invphoto invinvPhoto in invPhotos)
                    {
                        invinvPhoto.indexNo = indexCount++;
                    }
                    flvInnitialPhotos.FlowItemsSource = invPhotos.ToList();
                }
                else
                {
                    flvInnitialPhotos.FlowItemsSource = null;
                }
                if (invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Loads meter photos by inventory id and room, section and type names. When the service
        /// returns null, no else branch runs, so FlowItemsSource keeps its previous value. There is
        /// no finally, so this method does not hide the loading indicator.
        /// </summary>
        public void GetInnitialMetersPhotos(int inventoryId, string RoomName, string sectionName, string typeName)
        {
            try
            {
                invPhotos = meterService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName);
                if (invPhotos != null)
                {
                    int indexCount = 1;
                    foreach (Domain.Local.invphoto invinvPhoto in invPhotos)
                    {
                        invinvPhoto.indexNo = indexCount++;
                    }
                    flvInnitialPhotos.FlowItemsSource = invPhotos.ToList();
                }
                if (invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Loads key-exchange photos from the section-item service, using the item name and id as
        /// well as the room, section and type names. Numbering and binding match the meter loader,
        /// including leaving the bound list in place on a null result.
        /// </summary>
        public void GetInnitialKeyExchangePhotos(int inventoryId, string RoomName, string sectionName, string typeName, string itemName, int? itemId)
        {
            try
            {
                invPhotos = sectionItemService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName, itemName, itemId);
                if (invPhotos != null)
                {
                    int indexCount = 1;
                    foreach (Domain.Local.invphoto invinvPhoto in invPhotos)
                    {
                        invinvPhoto.indexNo = indexCount++;
                    }
                    flvInnitialPhotos.FlowItemsSource = invPhotos.ToList();
                }
                if (invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Loads every photo for the inventory with the given photo type, passing isFCPhoto as 0 or
        /// -1 like the PropertyDetails query does.
        /// </summary>
        public void GetInnitialPropertyPhotos(int InventoryId,string photoType)
        {
            try
            {
                invPhotos = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
                if (invPhotos != null)
                {
                    int indexCount = 1;
                    foreach (Domain.Local.invphoto invinvPhoto in invPhotos)
                    {
                        invinvPhoto.indexNo = indexCount++;
                    }
                    flvInnitialPhotos.FlowItemsSource = invPhotos.ToList();
                }
                else
                {
                    flvInnitialPhotos.FlowItemsSource = null;
                }
                if (invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// A tap on a photo with no itemPhoto shows an info message and stops. Once at least one
        /// photo is selected, a tap toggles that photo's selection instead of opening it; with
        /// nothing selected, the tap opens the popup for the page's context.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                ExtGrid grid = (ExtGrid)sender;
                Domain.Local.invphoto invp = grid.BindingContext as Domain.Local.invphoto;
                if (invp.itemPhoto == null)
                {
                    Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                    return;
                }
                int count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (count > 0)
                {
                    // Reaches the check-mark overlay by position: the second child of the Grid
                    // inside the Frame that is the ExtGrid's first child. A change to the item
                    // template's layout would break this cast chain.
                    var stkCheck = (((grid.Children.FirstOrDefault() as Frame).Content as Grid)).Children[1] as StackLayout;
                    Domain.Local.invphoto p = grid.BindingContext as Domain.Local.invphoto;
                    if(p._IsCheckPhoto==true)
                    {
                        p._IsCheckPhoto = false;
                        stkCheck.IsVisible = false;
                    }
                    else
                    {
                        p._IsCheckPhoto = true;
                        stkCheck.IsVisible = true;
                    }
                    // The count is taken again after the toggle. For example, with two of five
                    // photos selected, deselecting one leaves 1 and the label reads "Copy Photo
                    // (1)"; deselecting the last hides both selection controls.
                    count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                    if (count > 0)
                    {
                        frmCopyPhoto.IsVisible = true;
                        lblPhotoCount.Text = string.Format("Copy Photo ({0})", count.ToString());
                        stkSelectAll.IsVisible = true;
                    }
                    else
                    {
                        frmCopyPhoto.IsVisible = false;
                        stkSelectAll.IsVisible = false;
                    }
                    // The select-all box is ticked only when no photo is left unselected.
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
                    // Each context uses a different popup constructor overload with its own
                    // argument order. KeyExchange passes the fixed texts "Photo" and "Key
                    // Exchange" rather than stored names.
                    Popup.NewReport.InitialReportPhotoPopupPage InitialReportPhotoPopupPage = null;
                    if (innitalPhotoPage == InnitialPhotoPage.PropertyDetails.ToString())
                    {
                        InitialReportPhotoPopupPage = new Popup.NewReport.InitialReportPhotoPopupPage(OriginCheckinId, inventoryId, invp.item_id, invp.itemPhoto, invp.id, invp.indexNo,isFCPhoto,photoType, innitalPhotoPage);
                    }
                    else if(innitalPhotoPage == InnitialPhotoPage.AddRoomItem.ToString())
                    {
                        InitialReportPhotoPopupPage = new Popup.NewReport.InitialReportPhotoPopupPage(OriginCheckinId, inventoryId, invp.item_id,typeName, RoomName, invp.itemPhoto, itemName, invp.indexNo, innitalPhotoPage);
                    }
                    else if (innitalPhotoPage == InnitialPhotoPage.MetersDetails.ToString())
                    {
                        InitialReportPhotoPopupPage = new Popup.NewReport.InitialReportPhotoPopupPage(OriginCheckinId, inventoryId, invp.item_id, invp.itemPhoto, typeName, invp.id, invp.indexNo, innitalPhotoPage, RoomName, sectionName);
                    }
                    else if (innitalPhotoPage == InnitialPhotoPage.KeyExchange.ToString())
                    {
                        InitialReportPhotoPopupPage = new Popup.NewReport.InitialReportPhotoPopupPage(OriginCheckinId, inventoryId, invp.item_id, invp.itemPhoto, "Photo", "Key Exchange", invp.indexNo, invp.id, innitalPhotoPage, itemName);
                    }
                    // Contexts other than the four listed create no popup, so the tap does nothing
                    // further.
                    if (InitialReportPhotoPopupPage == null) return;
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(InitialReportPhotoPopupPage);
                    // A new handler is subscribed each time a popup is opened. It shows an
                    // "Uploading..." indicator and only acts further when the sender's string form
                    // is "Dropbox"; the finally block hides the indicator in every case.
                    InitialReportPhotoPopupPage.isRefresh += async (s1, e1) =>
                    {
                        try
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Uploading...", null);
                            if(s1.ToString()=="Dropbox")
                            {
                                // The early return still passes through finally, so the indicator
                                // is hidden.
                                if (!Common.isInternetConnected(this))
                                {
                                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                                    return;
                                }
                                // The image bytes are taken from the event arguments, which are
                                // cast to EventPara.
                                byte[] byImg = ((EventPara)e1).dropboxImage;
                                // When a Dropbox token is stored in settings, the image is
                                // uploaded here; when it is not, UploadDropBoxPage is opened
                                // instead.
                                var dbAccessToken = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                                if (dbAccessToken != null)
                                {
                                    using (var dbx = new Dropbox.Api.DropboxClient(dbAccessToken.sValue))
                                    {
                                        var mem = new System.IO.MemoryStream(byImg);
                                        // A new GUID in each file name gives every upload a
                                        // distinct path under /Inventory/, so Overwrite mode only
                                        // matters if that exact name already exists.
                                        await dbx.Files.UploadAsync(
                                            "/Inventory/" + "Inv-" + Guid.NewGuid().ToString() + ".jpg",
                                            Dropbox.Api.Files.WriteMode.Overwrite.Instance,
                                            body: mem);
                                        Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);

                                        // Reloads through the same query as the page, so the
                                        // list for the current context is kept.
                                        GetInitialReportPhotos();
                                    }
                                }
                                else
                                {
                                    // After pushing the upload page, the list is reloaded through
                                    // the item-id query with OriginCheckinId and itemId, not
                                    // through the page's own context query.
                                    Navigation.PushAsync(new DropBox.UploadDropBoxPage(byImg, invp.id,invp.InventoryID));
                                    GetInnitialImageByItemId(OriginCheckinId, itemId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                        finally
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Dispose only forces a full garbage collection and releases none of the page's fields or
        /// services.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Toggles the select-all box and applies the new state to every loaded photo. The state is
        /// set on both _IsCheckPhoto, which the counts read, and IsCheckPhoto. Clearing every
        /// selection gives a count of 0, which hides the copy frame and the select-all control and
        /// so leaves selection mode.
        /// </summary>
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                Boolean isCheck = false;
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = isCheck = false;
                }
                else
                {
                    imgCheckAll.IsChecked = isCheck = true;

                }
                foreach (var item in invPhotos)
                {
                    item._IsCheckPhoto = isCheck;
                    item.IsCheckPhoto = isCheck;
                }
                int count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (count > 0)
                {
                    frmCopyPhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Copy Photo ({0})", count.ToString());
                    stkSelectAll.IsVisible = true;
                }
                else
                {
                    frmCopyPhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A long press only ever selects, never deselects. Because at least one photo is then
        /// selected, the copy frame appears and later single taps toggle selection instead of
        /// opening the popup.
        /// </summary>
        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                ExtGrid grid = (ExtGrid)sender;
                var stkCheck = (((grid.Children.FirstOrDefault() as Frame).Content as Grid)).Children[1] as StackLayout;
                Domain.Local.invphoto p = grid.BindingContext as Domain.Local.invphoto;
                p._IsCheckPhoto = true;
                // The overlay is shown directly because the template is reached by position here,
                // as it is in BtnImage_SinglePress.
                stkCheck.IsVisible = p._IsCheckPhoto;
                int count = invPhotos.Where(r => r._IsCheckPhoto == true).ToList().Count();
                if (count > 0)
                {
                    frmCopyPhoto.IsVisible = true;
                    stkSelectAll.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Copy Photo ({0})", count.ToString());
                }
                else
                {
                    frmCopyPhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                // The select-all box is ticked only when every photo is now selected.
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
        /// Copies each selected photo after setting its InventoryID to inventoryId; the in-memory
        /// objects are changed before each CopyInitialPhoto call. For example, three selected
        /// photos give "Photos copied successfully." and one gives the singular message. With
        /// nothing selected, nothing happens. OnAppearing then reloads the list and hides the
        /// selection controls.
        /// </summary>
        private void btnCopyPhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                var selectedPhotos = invPhotos.Where(r => r._IsCheckPhoto == true).ToList();
                if (selectedPhotos != null && selectedPhotos.Count > 0)
                {
                    foreach (var item in selectedPhotos)
                    {
                        item.InventoryID = inventoryId;
                        reportService.CopyInitialPhoto(item);
                    }

                    if (selectedPhotos.Count > 1)
                    {
                        Common.DisplaySuccessTopMessage("Photos copied successfully.");
                    }
                    else
                        Common.DisplaySuccessTopMessage("Photo copied successfully.");
                    OnAppearing();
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
