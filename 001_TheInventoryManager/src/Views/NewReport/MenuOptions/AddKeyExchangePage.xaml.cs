/*
 * Provides the page for adding or editing one key-exchange entry of an inventory: a key type, a
 * description, a quantity picked from a list, comments, and a grid of photos attached to the
 * entry. The constructor takes the type name, inventory id and optional item id, and OnAppearing
 * loads the stored entry and its photos when the item id is positive. OnAppearing also subscribes
 * to the "Photos" message so that gallery images are processed and the grid reloaded. All saving
 * goes through SaveKey, which inserts a row on the first save and updates it afterwards, with
 * isEditMode, itemId, LastSavedItemId and invData carrying that state between saves. The save
 * button then pops the page, while the photos button saves first and then opens
 * KeyExchangePhotoPage for the saved item.
 */
using DLToolkit.Forms.Controls;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;
using FileManager = TheInventoryManager.Utility.FileManager;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddKeyExchangePage : ContentPage, IDisposable
    {
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Item id of the row this page last inserted or loaded; SaveKey passes it to the update
        /// call once isEditMode is set.
        /// </summary>
        public int? LastSavedItemId = 0;
        readonly SectionItemService sectionItemService;
        readonly DictionaryService disctionaryService;
        public SettingsService settingsService;

        /// <summary>
        /// Holds the row read from storage, either by GetKeyExchangeByInvId or read back after an
        /// insert, so that its d_id can be copied into later updates.
        /// </summary>
        invdata invData;
        List<string> itemName;
        String typeName;
        int inventoryId;
        int? itemId;
        /// <summary>
        /// Check-in id copied from the loaded row; FillControls shows the initial-report photo
        /// button only when it is above zero, and it is handed on to KeyExchangePhotoPage.
        /// </summary>
        int orignalCheckInId = 0;

        bool isUseCustomCamera;
        public List<string> qty;

        /// <summary>
        /// False until a row is loaded or first inserted; it decides whether SaveKey inserts or
        /// updates.
        /// </summary>
        public bool isEditMode;
        /// <summary>
        /// When true, SaveKey saves without showing its success message.
        /// </summary>
        public bool isCameraClick;

        /// <summary>
        /// Starts true so each OnAppearing reloads photos; it is cleared after gallery photos are
        /// processed, which stops later appearances from reloading the grid.
        /// </summary>
        bool isRefresh = true;

        /// <summary>
        /// Photo list backing the grid; OnSizeAllocated reads its count to size the grid, so it
        /// must stay non-null.
        /// </summary>
        List<invphoto> invPhotos;

        SkiaSharp.SKImage imgcanvasBackground;

        public bool IsUpdateUI;
        /// <summary>
        /// Only sets up controls and services here; the stored entry and its photos are loaded
        /// later in OnAppearing.
        /// </summary>
        public AddKeyExchangePage(string typeName, int inventoryId, int? itemId)
        {
            InitializeComponent();
            IsUpdateUI = false;
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            grdNavigationBar.IsVisible = true;

            invData = new invdata();

            this.typeName = typeName;
            
            this.inventoryId = inventoryId;
            this.itemId = itemId;

            itemName = new List<string>();
            invPhotos = new List<invphoto>();

            sectionItemService = new SectionItemService();
            disctionaryService = new DictionaryService();
            settingsService = new SettingsService();

            lblKeyName.Text = this.typeName;

            // The picker gets a copy of the shared quantity list, and index -1 leaves it
            // unselected, so the label shows the "Qty" placeholder until a value is chosen or
            // loaded.
            qty = Common.qty;
            drpQty.ItemsSource = qty.ToList();
            drpQty.SelectedIndex = -1;
            lblQty.Text = "Qty";

            // Loads the suggestion names that btnKeys_Tapped later offers in its popup.
            GetItemNameByTypeName(this.typeName);

            // The worker is created and its handlers attached here, but nothing in this page
            // starts it.
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);

            if (Device.OS == TargetPlatform.iOS)
            {
                this.BackgroundColor = App.barBackgroundColor;
                grdMain.BackgroundColor = Color.White;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {

                // Marks this page as the current photo page; the "Photos" handler below ignores
                // messages when another page holds this slot.
                App.currPhotoPage = this;

                On<iOS>().SetUseSafeArea(false);

                lblTitle.Text = "Key Exchange";

                if (isRefresh)
                {
                    GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                }

                List<Utility.ImageDetails> imgBytes = new List<Utility.ImageDetails>();

                // Unsubscribing first keeps repeated appearances from stacking several handlers
                // that would each process the same photos.
                MessagingCenter.Unsubscribe<App, List<Utility.ImageDetails>>(this, "Photos");
                MessagingCenter.Subscribe<App, List<Utility.ImageDetails>>(this, "Photos", (s1, arg) =>
                 {
                     if (App.currPhotoPage != this)
                         return;

                     // Gallery images are saved one by one through ProcessPhoto before the grid
                     // reloads; any other message only reloads the grid.
                     if (App.isGallaryPhoto)
                     {
                         imgBytes = arg.ToList();

                         if (imgBytes.Count() > 0)
                         {
                             App.isGallaryPhoto = false;

                             foreach (var p in imgBytes)
                             {
                                 ProcessPhoto(p.image, p.imgPath, "Key Exchange", p.takenDate);
                             }

                             // Clearing isRefresh stops the next OnAppearing from reloading,
                             // because the grid was already refreshed just below.
                             isRefresh = false;

                             GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                         }
                     }
                     else
                     {
                         GetPhotosByInvId(inventoryId, "Key Exchange", "Key Exchange", typeName, "Key Exchange", itemId);
                     }

                 });

                // A null item id compares as false here, so a new entry skips loading stored data.
                if (itemId > 0)
                {
                    GetKeyExchangeByInvId(inventoryId, itemId);
                }
                txtDescription.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtComments.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                // Removing before adding keeps each focus handler attached just once however often
                // the page appears.
                txtDescription.Focused -= TxtDescription_Focused;
                txtComments.Focused -= TxtComments_Focused;
                txtDescription.Focused += TxtDescription_Focused;
                txtComments.Focused += TxtComments_Focused;
                LoadingProcessing.bindGIF(loading);
                GetCustomCameraByType();
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Sizes the photo grid to the rows it needs: the columns per row depend on orientation,
        /// platform and idiom, and each row is 110 units tall. For example, 7 photos on a phone in
        /// portrait with 3 columns give Math.Ceiling(7 / 3.0) = 3 rows, so the height is 330.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            double rowsCount = 0;

            double no = 0;
            if (width > height)
            {
                if (Device.OS == TargetPlatform.iOS)
                {

                    if (Device.Idiom == TargetIdiom.Tablet)
                        no = 9;
                    else
                        no = 6;
                }
                else
                {

                    if (Device.Idiom == TargetIdiom.Tablet)
                        no = 8;
                    else
                        no = 5;
                }
            }
            else
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                    no = 6;
                else
                    no = 3;
            }

            // The count is converted to double so that the division keeps its fraction and
            // Math.Ceiling can round up a partly filled row.
            rowsCount = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / no);

            flvKeys_Photos.HeightRequest = rowsCount * 110;

        }


        /// <summary>
        /// Loads the photos stored for this item, numbers them from 1, and sizes and fills the
        /// grid. The footer shows only when photos exist, while the delete and select-all controls
        /// are hidden either way. A null result leaves an empty list so later size passes can still
        /// read a count.
        /// </summary>
        public void GetPhotosByInvId(int inventoryId, String RoomName, String sectionName, string typeName, string itemName, int? itemId)
        {
            List<invphoto> mattressPhoto;

            try
            {
                mattressPhoto = sectionItemService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName, itemName, itemId);

                if (mattressPhoto != null)
                {
                    int index = 1;

#pragma warning disable RECS0011
                    // Numbers the photos 1, 2, 3… in the order the service returned them.
                    foreach (var item in mattressPhoto) { item.indexNo = index++; }
#pragma warning restore RECS0011

                    invPhotos = mattressPhoto;

                    double rowsCount = 0;

                    double no = 0;

                    // Uses the app's stored screen size rather than the allocated page size, with
                    // the same column table as OnSizeAllocated.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {

                            if (Device.Idiom == TargetIdiom.Tablet)
                                no = 9;
                            else
                                no = 6;
                        }
                        else
                        {

                            if (Device.Idiom == TargetIdiom.Tablet)
                                no = 8;
                            else
                                no = 5;
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                            no = 6;
                        else
                            no = 3;
                    }

                    rowsCount = Math.Ceiling(Convert.ToDouble(mattressPhoto.Count) / no);

                    flvKeys_Photos.HeightRequest = rowsCount * 110;

                    flvKeys_Photos.FlowItemsSource = (mattressPhoto).ToList();

                }


                if (mattressPhoto != null && mattressPhoto.Count > 0)
                {
                    grdFooter.IsVisible = true;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                else
                {
                    invPhotos = mattressPhoto ?? new List<invphoto>();
                    flvKeys_Photos.FlowItemsSource = invPhotos;
                    // With an empty list this sets the height to 0 and collapses the grid.
                    flvKeys_Photos.HeightRequest = invPhotos.Count;
                    grdFooter.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs even after an error, so any loading indicator shown by the caller is always
                // dismissed.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        private void TxtComments_Focused(object sender, FocusEventArgs e)
        {
            // Resets the keyboard on each focus so the sentence-capitalisation and suggestion
            // flags stay applied.
            txtComments.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

        private void TxtDescription_Focused(object sender, FocusEventArgs e)
        {
            txtDescription.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection each time the page is hidden.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public void GetItemNameByTypeName(string typeName)
        {
            try
            {
                itemName = sectionItemService.GetSectionItemName(typeName);
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetKeyExchangeByInvId(int inventoryId, int? itemId)
        {
            try
            {
                // A null result leaves the controls as the constructor set them, and the page
                // stays in insert mode.
                invData = sectionItemService.GetKeyDataByItemId(inventoryId, itemId);

                if (invData != null)
                {
                    FillControls(invData);
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Shows a stored row on the page and switches to edit mode, so the next SaveKey updates
        /// this row rather than inserting a new one.
        /// </summary>
        public void FillControls(invdata invData)
        {
            try
            {
                lblKeyName.Text = invData.TypeName;
                txtDescription.Text = invData.ItemName;
                
                // The stored quantity is used directly as the picker index, which matches SaveKey
                // storing drpQty.SelectedIndex as the quantity.
                drpQty.SelectedIndex = Convert.ToInt32(invData.Qty);

                orignalCheckInId = invData.OrigCheckinID;
                if (invData.Qty != -1)
                {
                    lblQty.Text = Convert.ToString(invData.Qty);

                }
                else
                {
                    lblQty.Text = "Qty";
                }
                txtComments.Text = invData.Notes;

                isEditMode = true;

                LastSavedItemId = Convert.ToInt32(invData.item_id);

                btnDelete1.IsVisible = true;
                btnCameraGallary1.IsVisible = true;

                if (orignalCheckInId > 0 && IsInitialPhotoAvailabel(orignalCheckInId))
                {
                    // The check-in id travels in ClassId as a string for the button's handler to
                    // read.
                    btnInitialReportPhoto.ClassId = Convert.ToString(orignalCheckInId);
                    btnInitialReportPhoto.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void drpQty_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var selectedIndex = drpQty.SelectedIndex;


            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the entry before opening the photo page, so the photos attach to an item that
        /// exists. After a first insert SaveKey has set itemId, so the new id is the one handed to
        /// KeyExchangePhotoPage.
        /// </summary>
        async void btnPhotos_Clicked(object sender, EventArgs e)
        {
            try
            {

                var stk = (StackLayout)sender;

                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);

                // A blank or whitespace-only description is cleared and rejected, so nothing is
                // saved.
                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    txtDescription.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredDescription);
                    return;
                }

                if (SaveKey(typeName, txtDescription.Text, drpQty.SelectedIndex, txtComments.Text))
                {
                    IsUpdateUI = false;

                    KeyExchangePhotoPage keyExchangePhotoPage = new KeyExchangePhotoPage(inventoryId, "Key Exchange", typeName, "Key Exchange", itemId, orignalCheckInId);
                    // The push is not awaited, so this handler returns before navigation ends.
                    Navigation.PushAsync(keyExchangePhotoPage);
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void txtDescription_Completed(object sender, EventArgs e)
        {
            try
            {
                txtComments.Focus();
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void btnKeys_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnKeys.ScaleTo(1.1, 100, Easing.Linear);
                await btnKeys.ScaleTo(1, 100, Easing.Linear);

                // Opens a popup listing the names loaded in the constructor; the picked name comes
                // back as the sender of its isRefresh event.
                DictionaryMenuListPopupPage dictionaryMenuListPopupPage = new DictionaryMenuListPopupPage(itemName.ToArray(), typeName, false);
                PopupNavigation.PushAsync(dictionaryMenuListPopupPage, true);

                dictionaryMenuListPopupPage.isRefresh += delegate (object se, EventArgs ev)
                {
                    var actionType = se as string;

                    // A "Cancel" result or a null sender leaves the description unchanged.
                    if (actionType != "Cancel" && actionType != null)
                        txtDescription.Text = actionType;
                };
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        async void btnSaveItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stk = (StackLayout)sender;

                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);

                SaveKeyValue();
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }


        }

        /// <summary>
        /// Validates the description, saves, and pops the page only when SaveKey reports success,
        /// so on failure the user stays with their input.
        /// </summary>
        public void SaveKeyValue()
        {

            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    txtDescription.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredDescription);
                    return;
                }


                // Null comments are passed as an empty string.
                if (SaveKey(typeName, txtDescription.Text, drpQty.SelectedIndex, txtComments.Text != null ? txtComments.Text : string.Empty))
                {
                    IsUpdateUI = false;
                    Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the key-exchange entry and returns true only when the insert or update succeeds.
        /// It returns false when the service reports failure or throws, and the exception is then
        /// logged and shown. The "Key Exchange" room is created first if the inventory has none.
        /// </summary>
        public bool SaveKey(string TypeName, string ItemName, int Qty, string Comment)
        {
            bool isSaved = false;
            try
            {
                if (!sectionItemService.isExistRoom("Key Exchange", inventoryId))
                {
                    invrooms invRoom = new invrooms()
                    {
                        InventoryID = inventoryId,
                        RoomName = "Key Exchange",
                        RoomLabel = "Key Exchange",
                        RoomOrder = 0
                    };

                    sectionItemService.SaveInvRooms(invRoom);
                }


                int? LastItemId = 0;
                // The new item id is the latest stored id plus one, so a latest id of 4 gives 5. A
                // null result stays null after adding one, and GetValueOrDefault below then turns
                // it into 0.
                LastItemId = sectionItemService.GetItemIdByInvData(inventoryId);

                LastItemId = LastItemId + 1;

                invdata newInvData = new invdata()
                {
                    InventoryID = inventoryId,
                    RoomName = "Key Exchange",
                    RoomLabel = "Key Exchange",
                    SectionName = "Key Exchange",
                    TypeName = TypeName,
                    ItemName = ItemName,
                    Qty = Qty == -1 ? 0 : Qty,
                    Colour = "",
                    Condition = "",
                    AdditionalComments = "",
                    Notes = Comment,
                    item_id = LastItemId.GetValueOrDefault(),
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                };

                if (!isEditMode)
                {


                    // After a successful insert the page moves into edit mode, so a second press
                    // of save or photos updates this row instead of adding another one.
                    if (sectionItemService.SaveKeyExchangeData(newInvData))
                    {
                        LastSavedItemId = LastItemId;
                        this.itemId = LastItemId;
                        isEditMode = true;
                        // Read back for the row id (d_id) that the next save's update matches on.
                        invData = sectionItemService.GetKeyDataByItemId(inventoryId, LastItemId);
                        if (!isCameraClick)
                        {
                            Common.DisplaySuccessMessage(ResourceMessage.keyExcSaved, 2);
                        }
                        return true;
                    }
                }
                else
                {


                    // Carrying d_id over lets the update target the row loaded by
                    // GetKeyExchangeByInvId or read back after the insert.
                    if (invData != null)
                    {
                        newInvData.d_id = invData.d_id;
                    }

                    // The item id to match is passed as LastSavedItemId, separate from the newly
                    // computed item_id in newInvData.
                    if (sectionItemService.UpdateKeyExchangeInvData(newInvData, LastSavedItemId))
                    {
                        this.itemId = LastSavedItemId;
                        if (!isCameraClick)
                        {
                            Common.DisplaySuccessMessage(ResourceMessage.keyExcUpdated, 2);
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
            return isSaved;
        }
    }
}
