/*
 * Code-behind for the smoke and carbon-monoxide alarm page: it loads the page's XAML, binds the
 * named controls to fields, and handles the actions that come back from photo options and
 * photo-move popups. Photo moves reassign a photo's item id through sectionItemService for the
 * current inventoryId, then set isRefresh and call OnAppearing so the page reloads its content.
 * For inspection jobs a single photo swaps between the "Smoke Alarm" and "CM Alarm" sections after
 * a confirmation. For other job types the target item comes from MoveItemPhotosPopup. The
 * "Dropbox" option uploads image bytes with a stored token, or opens UploadDropBoxPage when no
 * token setting exists.
 */
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Dropbox.Api;
using Dropbox.Api.Files;
using Plugin.Media;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlResourceId("TheInventoryManager.src.Views.NewReport.MenuOptions.SmokeCoAlarmsPage.xaml", "src/Views/NewReport/MenuOptions/SmokeCoAlarmsPage.xaml", typeof(TheInventoryManager.Views.NewReport.MenuOptions.SmokeCoAlarmsPage))]

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage : ContentPage
    {
        /// <summary>
        /// Controls resolved by name from the loaded XAML; each stays null until
        /// __InitComponentRuntime has run.
        /// </summary>
        private Label lblTitle, lblTitlebarText, lblSmockAlarm, lblCMAlarm, lblMovePhotos, lblPhotoCount;
        /// <summary>
        /// Toolbar actions appear twice (with and without the 1 suffix), and each copy is looked up
        /// under its own XAML name.
        /// </summary>
        private StackLayout btnCamera, btnCameraGallary, btnDelete, btnSave, btnCamera1, btnCameraGallary1, btnDelete1, btnSave1, stkSelectAll;
        private Grid grdNavigationBar, grdTapped, grdSmokeAlarm, grdCoAlarm, grdContent;
        private Frame stkSmockAlarm, stkCMAlarm, frmMovePhoto, frmDeletePhoto;
        private ScrollView scrollContent;
        /// <summary>
        /// Radio choices are Image elements rather than RadioButtons; each YES/No/NA group is a
        /// separate set of images.
        /// </summary>
        private Image img1Radio1, img1Radio2, radio2YES, radio2No, radio3YES, radio3No, radio3NA, btnSpeechSAlarm, radio4YES, radio4No, radio4NA, radio5YES, radio5No, radio5NA, radio6BO, radio6Mains, radio6NA, btnSpeechCAlarm;
        private ExtEditor txtLocationNotes, txtCMA_LocationNotes;
        private Button btnTakePhotos_SmockAlarm, btnPhotos, btnTakePhotos_CMAlarm, btnCMA_Photos;
        private CheckBox imgCheckAll;
        private TapGestureRecognizer MovePhotoTap, btnDeletePhoto;
        /// <summary>
        /// Grid-style list that shows the photos for the current section.
        /// </summary>
        private FlowListView flvSA_Photos;
        /// <summary>
        /// WebView named "loading"; it is resolved from the XAML like the other controls.
        /// </summary>
        private WebView loading;
        /// <summary>
        /// Constructors call this so the XAML is loaded before any control field is used.
        /// </summary>
        private void InitializeComponent() => __InitComponentRuntime();
        private void __InitComponentRuntime() {
            // LoadFromXaml must run first because FindByName searches the name scope that this
            // call creates; calling the lookups earlier would make every field null.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SmokeCoAlarmsPage));
            // Each FindByName call casts to the requested type, so a control whose XAML type
            // differs from the field type fails here rather than later.
            lblTitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTitle");
            btnCamera = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCamera");
            btnCameraGallary = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCameraGallary");
            btnDelete = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnDelete");
            btnSave = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnSave");
            grdNavigationBar = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdNavigationBar");
            lblTitlebarText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTitlebarText");
            btnCamera1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCamera1");
            btnCameraGallary1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCameraGallary1");
            btnDelete1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnDelete1");
            btnSave1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnSave1");
            grdTapped = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdTapped");
            stkSmockAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "stkSmockAlarm");
            lblSmockAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblSmockAlarm");
            stkCMAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "stkCMAlarm");
            lblCMAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblCMAlarm");
            scrollContent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "scrollContent");
            grdSmokeAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdSmokeAlarm");
            img1Radio1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "img1Radio1");
            img1Radio2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "img1Radio2");
            radio2YES = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio2YES");
            radio2No = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio2No");
            radio3YES = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio3YES");
            radio3No = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio3No");
            radio3NA = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio3NA");
            btnSpeechSAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnSpeechSAlarm");
            txtLocationNotes = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TheInventoryManager.Extention.ExtEditor>(this, "txtLocationNotes");
            btnTakePhotos_SmockAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnTakePhotos_SmockAlarm");
            btnPhotos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnPhotos");
            grdCoAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdCoAlarm");
            radio4YES = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio4YES");
            radio4No = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio4No");
            radio4NA = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio4NA");
            radio5YES = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio5YES");
            radio5No = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio5No");
            radio5NA = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio5NA");
            radio6BO = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio6BO");
            radio6Mains = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio6Mains");
            radio6NA = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "radio6NA");
            btnSpeechCAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnSpeechCAlarm");
            txtCMA_LocationNotes = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TheInventoryManager.Extention.ExtEditor>(this, "txtCMA_LocationNotes");
            btnTakePhotos_CMAlarm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnTakePhotos_CMAlarm");
            btnCMA_Photos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnCMA_Photos");
            stkSelectAll = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stkSelectAll");
            imgCheckAll = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(this, "imgCheckAll");
            frmMovePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "frmMovePhoto");
            lblMovePhotos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMovePhotos");
            MovePhotoTap = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TapGestureRecognizer>(this, "MovePhotoTap");
            frmDeletePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "frmDeletePhoto");
            lblPhotoCount = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblPhotoCount");
            btnDeletePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TapGestureRecognizer>(this, "btnDeletePhoto");
            flvSA_Photos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DLToolkit.Forms.Controls.FlowListView>(this, "flvSA_Photos");
            grdContent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdContent");
            loading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.WebView>(this, "loading");
        }

        /// <summary>
        /// Dispatches on what the photo option sender carries: an int photo id means move that
        /// photo, "Dropbox" means upload the image bytes, and "Remove" means refresh the photo
        /// list. The outer finally hides the loading dialog on every path, including the early
        /// return when there is no internet.
        /// </summary>
        private async void OnPhotoOptionSelected(invphoto invPhoto, object s1, EventArgs e1)
        {
            try
            {
                // A boxed int sender is the id of the photo to move; string commands are checked
                // in the else branches.
                if (s1 is int)
                {
                    int photoId = (int)s1;
                    // The job type of the inventory's address decides between the fixed
                    // two-section swap and the general move popup; a null address takes the popup
                    // path.
                    address jobAddress = reportService.GetAddressByInventoryId(inventoryId);
                    if (jobAddress != null && jobAddress.JobType == "Inspection")
                    {
                        // Example: sectionName "Smoke Alarm" gives moveTo "CM Alarm"; any other
                        // value, including "CM Alarm", gives "Smoke Alarm".
                        string moveTo = string.Empty;
                        if (sectionName == "Smoke Alarm")
                            moveTo = "CM Alarm";
                        else
                            moveTo = "Smoke Alarm";

                        // Choosing "NO" leaves the photo unchanged, and no loading dialog has been
                        // shown yet.
                        if (await DisplayAlert("Alert", "Are you sure to move photos to the " + moveTo, "Yes", "NO"))
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            // The short delay gives the loading dialog a chance to render before
                            // the synchronous service calls that follow.
                            await Task.Delay(300);
                            // Looks up the "Photos" entry of the target alarm section for this
                            // inventory, whose item_id is the id photos are moved to.
                            invdata alarmPhotos = alarmsService.GetAlarmsByName(inventoryId, "Photos", moveTo);
                            // An existing entry with a positive item_id is reused; otherwise a new
                            // id is requested for the target section.
                            if (alarmPhotos != null && alarmPhotos.item_id > 0)
                            {
                                sectionItemService.UpdateInvPhotoItemIDById(alarmPhotos.item_id, photoId, inventoryId);
                            }
                            else
                            {
                                // If GetItemIdOnAlarmPhotos returns 0 or less, no update is made
                                // and the photo stays in its current section.
                                int newItemId = GetItemIdOnAlarmPhotos(moveTo);
                                if (newItemId > 0)
                                    sectionItemService.UpdateInvPhotoItemIDById(newItemId, photoId, inventoryId);
                            }
                            // isRefresh is set before OnAppearing is called directly so that the
                            // page's appearing logic can see the flag and reload.
                            isRefresh = true;
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else
                    {
                        // Non-inspection jobs choose the destination item in a popup; the false
                        // argument is passed as given to the popup's constructor.
                        MoveItemPhotosPopup movePopup = new MoveItemPhotosPopup(inventoryId, false);
                        // The handler runs later, when the popup raises Refresh, and captures
                        // photoId from this call; it has its own try/catch because the outer try
                        // has already finished by then.
                        movePopup.Refresh += async (s, args) =>
                        {
                            try
                            {
                                UserDialogs.Instance.ShowLoading("Loading..");
                                await Task.Delay(300);
                                // The popup sends the chosen item as the sender; a null or
                                // non-invdata sender, or item_id of 0 or less, skips the update
                                // but still refreshes the page.
                                invdata item = s as invdata;
                                if (item != null && item.item_id > 0)
                                {
                                    sectionItemService.UpdateInvPhotoItemIDById(item.item_id, photoId, inventoryId);
                                }
                                isRefresh = true;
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
                        // The push is started without awaiting it; the move happens only when the
                        // Refresh handler fires.
                        PopupNavigation.PushAsync(movePopup, true);
                    }
                }
                else if (s1.ToString() == "Dropbox")
                {
                    // The loading dialog is shown before the connectivity check; the return below
                    // still reaches the finally block that hides it.
                    UserDialogs.Instance.ShowLoading("Uploading...");
                    if (!Common.isInternetConnected(this))
                    {
                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    // The image bytes arrive in the event arguments, which must be an EventPara;
                    // any other type makes this line throw into the outer catch.
                    byte[] image = (e1 as EventPara).dropboxImage;
                    // A stored Dropbox token setting selects a direct upload; without it, the user
                    // is sent to UploadDropBoxPage instead.
                    settings tokenSetting = settingsService.GetSettingByName(Settings.DropboxToken.ToString());
                    if (tokenSetting != null)
                    {
                        // The client is disposed when the upload finishes or throws.
                        using (DropboxClient client = new DropboxClient(tokenSetting.sValue))
                        {
                            Stream stream = new MemoryStream(image);
                            // A new GUID in each file name gives every upload its own path under
                            // /Inventory, so Overwrite mode never replaces an earlier image.
                            await client.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, false, null, false, null, false, null, stream);
                            Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                            GetPhotosByInvId(inventoryId, sectionName, typeName);
                        }
                    }
                    else
                    {
                        // The upload page receives the bytes plus the photo and inventory ids; the
                        // photo list is reloaded right away, without waiting for that page.
                        Navigation.PushAsync(new UploadDropBoxPage(image, invPhoto.id, invPhoto.InventoryID));
                        GetPhotosByInvId(inventoryId, sectionName, typeName);
                    }
                }
                else if (s1.ToString() == "Remove")
                {
                    // Removal has already been done by the sender, so only the photo list is
                    // reloaded.
                    GetPhotosByInvId(inventoryId, sectionName, typeName);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Bulk version of the popup move: every selected photo gets the chosen item's id, then the
        /// page reloads. An empty list still triggers the reload.
        /// </summary>
        private async void OnSelectedPhotosMoved(List<invphoto> selectPhotos, object s)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading..");
                await Task.Delay(300);
                // The sender is the item chosen in the move popup; if it is null, not an invdata,
                // or has item_id of 0 or less, no photo is updated.
                invdata item = s as invdata;
                if (item != null && item.item_id > 0)
                {
                    // Photos are updated one by one, so an exception part-way leaves the earlier
                    // photos moved and the later ones unchanged.
                    foreach (invphoto photo in selectPhotos)
                    {
                        sectionItemService.UpdateInvPhotoItemIDById(item.item_id, photo.id, inventoryId);
                    }
                }
                // As in the single-photo move, the flag is set before OnAppearing so the reload
                // picks up the new item ids.
                isRefresh = true;
                OnAppearing();
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The dialog is hidden first so the error message is not shown behind it; the full
                // exception is logged while only its message is displayed.
                UserDialogs.Instance.HideLoading();
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
