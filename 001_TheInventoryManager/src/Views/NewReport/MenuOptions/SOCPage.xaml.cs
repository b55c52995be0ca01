/*
 * Lists the items that SOCItemService returns for one inventory and lets the user add, edit and
 * delete them through popup pages, or open SocOrderPage. When the inventory is marked as exported,
 * each of these actions only shows an info message instead. The popups report back through their
 * isRefresh events, which this page subscribes to just after pushing them. After a popup reports
 * back, the list is rebuilt by calling GetAllSocData again rather than patched in place. A delete
 * goes through DeleteConfirmationPopupPage before DeleteSocData is called, and the isContaxtMenu
 * flag is the only mutable state the handlers share.
 */
#region

using Acr.UserDialogs;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

#endregion

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SOCPage : ContentPage, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Fixed at construction and passed unchanged to the service, to every popup and to
        /// SocOrderPage, so the page always works on one inventory.
        /// </summary>
        private readonly int inventoryId;
        /// <summary>
        /// When true, the add, order, long-press and single-press handlers show
        /// ResourceMessage.rptNotEdited instead of opening any editing page.
        /// </summary>
        private readonly bool isExported;
        private readonly SOCItemService sOCItemService = new SOCItemService();

        /// <summary>
        /// Set by a long press and cleared when the delete confirmation reports its answer, so
        /// further long-press events while that popup is open do nothing.
        /// </summary>
        private bool isContaxtMenu;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the arguments and adjusts layout; no data is loaded here, because
        /// OnAppearing does the first load.
        /// </summary>
        public SOCPage(int inventoryId, bool isExported)
        {
            InitializeComponent();
            // To Hide Bottom space in iPhone
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
            //Set App Orientatin To Default. 
            Utility.Common.Orientation(Orientation.Unspecified);
            // On Windows the native navigation bar is hidden and the page's own grdNavigationBar
            // is shown in its place, with toolbar items removed.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                //To Hide Back Button in Windows
                NavigationPage.SetHasBackButton(this, false);
                //Navigaton bar visible
                grdNavigationBar.IsVisible = true;
                // to clear toolbar item
                ToolbarItems.Clear();
            }

            // Assigned after InitializeComponent; nothing in the constructor reads them, so the
            // order is not significant here.
            this.inventoryId = inventoryId;
            this.isExported = isExported;
        }

        #endregion

        #region Life Cycle

        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblTitle.Text = "Schedule of Condition";
            // Reloading on every appearance means the list is current again after returning from
            // SocOrderPage or any other pushed page.
            GetAllSocData(inventoryId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of all generations each time the page is hidden.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion

        #region Private Event

        /// <summary>
        /// The first TranslateTo has zero duration, so the title jumps 500 units along X at once;
        /// the second slides it back to 0 over 250 ms. Each Task.WhenAll or WhenAny wraps a single
        /// task, so it just awaits that animation.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // Moves textview towards left
                await Task.WhenAll(lblTitle.TranslateTo(500, 0, 0, Easing.Linear));
                // Moves back the imageview after some delay
                await Task.WhenAny(lblTitle.TranslateTo(0, 0, 250, Easing.Linear));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// Shows either the list or the slNoRecords panel, never both, depending on whether the
        /// service returned any items.
        /// </summary>
        public void GetAllSocData(int inventoryId)
        {
            try
            {
                var socitemslist = sOCItemService.GetAllSocData(inventoryId);
                // Count() and ToList() each enumerate the result; with zero items the list view
                // keeps its previous ItemsSource but is hidden.
                if (socitemslist.Count() > 0){
                    slNoRecords.IsVisible = false;
                    flvSocData.IsVisible = true;
                    flvSocData.ItemsSource = socitemslist.ToList();
                }
                else{
                    slNoRecords.IsVisible = true;
                    flvSocData.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
            finally{
                // Runs on success and on failure, so any loading dialog opened before a reload is
                // closed either way.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Add SOC Item Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnAdd_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a StackLayout; any other sender throws InvalidCastException,
                // which the catch below logs and shows.
                var stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                if (!isExported){
                    // The second argument 0 is passed for a new item, whereas the edit handlers
                    // pass the tapped item's SOCid.
                    var addSOCItemPopupPage = new Views.Popup.SOCItems.AddSOCItemPopupPage(inventoryId, 0);
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(addSOCItemPopupPage); //Checked
                    // The handler is attached after PushAsync is started, which is not awaited;
                    // any isRefresh raise reloads the list regardless of its arguments.
                    addSOCItemPopupPage.isRefresh += (se, ev) =>{
                        // to get soc list from local DB
                        GetAllSocData(inventoryId);
                    };
                }
                else{
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited); //Checked
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// When List is tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flvSocData_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing the selection removes the highlight so the same row can be tapped
                // again.
                var listview = sender as ListView;
                if (listview != null)
                    listview.SelectedItem = null;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// Add Order Page Navigation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnOrder_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);

                if (!isExported)
                    Navigation.PushAsync(new SocOrderPage(inventoryId));
                else
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited); //Checked
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// For Pull Refresh
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlvSocData_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // GetAllSocData runs synchronously, so the refresh indicator is set and cleared
                // within this one call.
                flvSocData.IsRefreshing = true;
                // to get list from local DB
                GetAllSocData(inventoryId);
                flvSocData.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// Action On Delete and Update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtGrid_LongPressActivated(object sender, EventArgs e)
        {
            // Declared outside the lambda so the confirmation handler below deletes the item that
            // was long-pressed.
            socdata deleteSocData;
            try
            {
                if (!isContaxtMenu){
                    isContaxtMenu = true;
                    if (!isExported){
                        var grid = (Grid)sender;
                        // If the grid's BindingContext is not a socdata, this is null and reading
                        // SOCitem throws, which the catch handles.
                        deleteSocData = grid.BindingContext as socdata;
                        // The prompt is ResourceMessage.deleteMessage followed by the item's
                        // SOCitem text and a closing quote and question mark.
                        var deleteConfirmationPopupPage = new Views.Popup.Confirmation.DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle,
                            ResourceMessage.deleteMessage + deleteSocData.SOCitem + "\" ?");
                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage); //Checked
                        deleteConfirmationPopupPage.isRefresh += (se, ev) =>{
                            // The popup passes its answer as the event sender; Convert.ToBoolean
                            // turns a null sender into false, so that case is treated as cancel.
                            if (Convert.ToBoolean(se)){
                                isContaxtMenu = false;
                                // DeleteSocData returns whether the delete succeeded; only then is
                                // the list reloaded, otherwise the sOCNotDelete message is shown.
                                if (sOCItemService.DeleteSocData(inventoryId, deleteSocData.SOCid)){
                                    Common.DisplaySuccessMessage(ResourceMessage.sOCDelete, 2); //Checked
                                    GetAllSocData(inventoryId);
                                }
                                else
                                    Common.DisplayErrorMessage(ResourceMessage.sOCNotDelete); //Checked
                            }
                            else
                                isContaxtMenu = false;
                        };
                    }
                    else{
                        Common.DisplayInfoMessage(ResourceMessage.rptNotEdited); //Checked
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        /// <summary>
        /// Action On View List
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtGrid_SinglePress(object sender, EventArgs e)
        {
            // Captured by both nested lambdas so the edit popup and the later delete act on the
            // same tapped item.
            socdata socdata;
            try
            {
                if (!isExported){
                    var grid = (Grid)sender;
                    socdata = grid.BindingContext as socdata;
                    var addSOCItemPopupPage = new Views.Popup.SOCItems.AddSOCItemPopupPage(inventoryId, socdata.SOCid);
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(addSOCItemPopupPage); //Checked
                    // The edit popup raises isRefresh with the string "Delete" as sender to ask
                    // for deletion; any other sender just reloads the list.
                    addSOCItemPopupPage.isRefresh += (e1, s1) =>{
                        // Actin for Delete
                        if ((e1 as string) == "Delete"){
                            var deleteConfirmationPopupPage = new Views.Popup.Confirmation.DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.deleteMessage + socdata.SOCitem + "\" ?");
                            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage); //Checked
                            // Unlike the long-press path, this confirmation does not touch
                            // isContaxtMenu, so a long press elsewhere stays unaffected.
                            deleteConfirmationPopupPage.isRefresh += (se, ev) =>{
                                // A false or null answer leaves the list unchanged without a
                                // reload.
                                if (Convert.ToBoolean(se)){
                                    if (sOCItemService.DeleteSocData(inventoryId, socdata.SOCid)){
                                        Common.DisplaySuccessMessage(ResourceMessage.sOCDelete, 2);
                                        GetAllSocData(inventoryId);
                                    }
                                    else
                                        Common.DisplayErrorMessage(ResourceMessage.sOCNotDelete);
                                }
                            };
                        }
                        else{
                            GetAllSocData(inventoryId);
                        }
                    };
                }
                else{
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // PopAsync is not awaited, so only exceptions raised synchronously by the call
                // reach this catch.
                Navigation.PopAsync(); //Checked
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        public void Dispose()
        {
            // Forces the same full collection as OnDisappearing; no fields or handlers are
            // released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Same flow as ExtGrid_SinglePress, except the sender must be an ImageButton, whose
        /// BindingContext supplies the item.
        /// </summary>
        private void btn_SinglePress(object sender, EventArgs e)
        {
            socdata socdata;
            try
            {
                if (!isExported){
                    var grid = (ImageButton)sender;
                    socdata = grid.BindingContext as socdata;
                    // to open edit window
                    var addSOCItemPopupPage = new Views.Popup.SOCItems.AddSOCItemPopupPage(inventoryId, socdata.SOCid);
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(addSOCItemPopupPage);
                    // A "Delete" sender opens the confirmation; any other sender reloads the list
                    // from the service.
                    addSOCItemPopupPage.isRefresh += (e1, s1) =>{
                        // Actin for Delete
                        if ((e1 as string) == "Delete"){
                            var deleteConfirmationPopupPage = new Views.Popup.Confirmation.DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.deleteMessage + socdata.SOCitem + "\" ?");
                            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage);
                            deleteConfirmationPopupPage.isRefresh += (se, ev) =>{
                                if (Convert.ToBoolean(se)){
                                    // On success the message is shown and the list reloaded; a
                                    // false result shows sOCNotDelete and leaves the list as it
                                    // was.
                                    if (sOCItemService.DeleteSocData(inventoryId, socdata.SOCid)){
                                        Common.DisplaySuccessMessage(ResourceMessage.sOCDelete, 2);
                                        GetAllSocData(inventoryId);
                                    }
                                    else
                                        Common.DisplayErrorMessage(ResourceMessage.sOCNotDelete);
                                }
                            };
                        }
                        else{
                            GetAllSocData(inventoryId);
                        }
                    };
                }
                else{
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message); //Checked
            }
        }

        #endregion
    }
}
