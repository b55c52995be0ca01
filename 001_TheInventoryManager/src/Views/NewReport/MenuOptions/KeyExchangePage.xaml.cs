/*
 * Shows the key records stored under the "Key Exchange" section for one inventory and sends the
 * user to AddKeyExchangePage to add or edit them. The constructor loads the selectable key type
 * names once, while OnAppearing reloads the list every time the page is shown, so changes saved on
 * the pushed page appear when the user comes back. The isExported flag is fixed at construction
 * and blocks every editing path: when it is true, tapping add or an item only shows an info
 * message. When no keys remain, loading the list also deletes the section's room entry for this
 * inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using TheInventoryManager.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Resource;


namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyExchangePage : ContentPage, IDisposable
    {
        #region CONSTRUCTOR
        //Initilaize service(s) and class(s)
        private SectionItemService sectionItemService = new SectionItemService();
        /// <summary>
        /// The inventory whose keys are listed; it is passed to every service call and to each
        /// AddKeyExchangePage opened from here.
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Options offered in the add popup, filled once by GetTypeNameBySectionItems.
        /// </summary>
        List<string> typeName;
        /// <summary>
        /// When true, the report can no longer be edited, so the add, row-tap and item-button
        /// handlers show ResourceMessage.rptNotEdited instead of navigating.
        /// </summary>
        bool isExported;
        int orignalCheckInId;
        public KeyExchangePage(int inventoryId, bool isExported)
        {

            InitializeComponent();
            // Turns off iOS safe-area padding, so the page layout is not inset from the screen
            // edges.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Utility.Orientation.Unspecified);
            // On Windows platforms the native navigation bar and back button are hidden, and the
            // page's own grdNavigationBar is shown in their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
            // Starts as an empty list, so if the service call below throws, typeName.ToArray() in
            // the add handler still works.
            typeName = new List<string>();
            this.inventoryId = inventoryId;
            this.isExported = isExported;
            // Runs only once per page instance and is not repeated in OnAppearing.
            GetTypeNameBySectionItems();
        }
        #endregion

        # region EVEVTS METHODS

        /// <summary>
        /// Occurs when screen is appearing on UI.
        /// </summary>
        protected  override  void OnAppearing()
        {
            base.OnAppearing();
            lblTitle.Text = "Key Exchange";
            // Reloading here picks up keys added or edited on AddKeyExchangePage after it is
            // popped.
            GetAllKeyExchangeData(inventoryId);
        }

        /// <summary>
        /// Occurs when screen is dissapearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection each time the page disappears, which includes
            // pushing AddKeyExchangePage or the popup.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Animation In
        /// </summary>
        /// <returns></returns>
        public async void AnnimationIn()
        {
            try
            {
                //Annimation for title labels.
                await Task.WhenAll(
                lblTitlebarText.TranslateTo(500, 0, 0, Easing.Linear),
                lblTitle.TranslateTo(500, 0, 0, Easing.Linear));

                await Task.WhenAny(
                 lblTitlebarText.TranslateTo(0, 0, 250, Easing.Linear),
                 lblTitle.TranslateTo(0, 0, 250, Easing.Linear));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Get Type Name By Section Items.
        /// </summary>
        public void GetTypeNameBySectionItems()
        {
            try
            {
                typeName = sectionItemService.GetSectionTypeName();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Gets all key exchange data.
        /// </summary>
        /// <param name="inventoryId">Inventory identifier.</param>
        public void GetAllKeyExchangeData(int inventoryId)
        {
            try
            {
                // This section name must match the literal passed to isExistRoom and
                // DeleteKeyFromInvRooms below.
                var _checkInKeyExchangeData = sectionItemService.GetAllKeyData(inventoryId, "Key Exchange");

                // A non-empty result shows the list and hides the slNoRecords panel; an empty
                // result does the reverse.
                if (_checkInKeyExchangeData.Count() > 0)
                {
                    flvKeysData.ItemsSource = _checkInKeyExchangeData.ToList();
                    slNoRecords.IsVisible = false;
                    flvKeysData.IsVisible = true;
                }
                else
                {
                    // With no keys left, any room entry named "Key Exchange" for this inventory is
                    // removed, so the section does not stay behind empty.
                    if (sectionItemService.isExistRoom("Key Exchange", inventoryId))
                    {
                        sectionItemService.DeleteKeyFromInvRooms(inventoryId, "Key Exchange");
                    }

                    flvKeysData.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Dismisses the loading dialog whether the load succeeded or threw.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// When add button is been tapped.
        /// To Add new Key.
        /// </summary>
        /// <returns></returns>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The tapped element must be a StackLayout; any other sender throws an
                // InvalidCastException, which the catch below handles. It pulses to 110% and back
                // over 100 ms each step before continuing.
                var stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);


                if (!isExported)
                {
                    var popup = new RoomOptionMenuPopupPage(typeName.ToArray(), ResourceMessage.keyType);
                    // The push is not awaited. The handler attached next still receives the
                    // choice, because a selection needs the user to interact with the popup first.
                    PopupNavigation.PushAsync(popup, true);

                    popup.isRefresh += async (se, ev) =>
                    {
                        // The event sender carries the chosen type name; "Cancel" or null means
                        // the popup closed without a choice.
                        var isCancel = se as string;

                        if (isCancel != "Cancel" && isCancel != null)
                        {
                            // Opens the add page with 0 as the item id, whereas the edit paths
                            // pass the tapped record's item_id.
                            await Navigation.PushAsync(new AddKeyExchangePage(isCancel, inventoryId,0));
                        }
                    };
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
        /// When List item is been tapped.
        /// NavigateTo:Add Key Exchange Page.
        /// </summary>
        private void flvKeysData_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing the selection stops the row from staying highlighted and lets the same
                // row be tapped again.
                var toDeselect = sender as ListView;
                if (toDeselect != null)
                {
                    toDeselect.SelectedItem = null;
                }

                var selectedItem = e.Item as invdata;

                if (!isExported)
                {
                    // If the tapped item is not an invdata, selectedItem is null, and the
                    // NullReferenceException here is handled by the catch below.
                    Navigation.PushAsync(new AddKeyExchangePage(selectedItem.TypeName, inventoryId, selectedItem.item_id));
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
        /// When list items are refreshing.
        /// </summary>
        private void FlvKeysData_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // GetAllKeyExchangeData runs synchronously, so setting IsRefreshing to false
                // straight after it ends the pull-to-refresh indicator once the list has been
                // reloaded.
                flvKeysData.IsRefreshing = true;
                GetAllKeyExchangeData(inventoryId);
                flvKeysData.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// When user tapped on back button.
        /// </summary>
        /// <returns></returns>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The pop is not awaited, so the catch only sees exceptions thrown before PopAsync
                // returns its task.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region  Implement IDisposable

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Only forces a collection; no fields or subscriptions are released.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion

        private void btnItem_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The button's BindingContext is the row's invdata, so this follows the same
                // navigation as tapping the row.
                var _getSelectedItem = ((ImageButton)sender).BindingContext as invdata;

                if (!isExported)
                {
                    Navigation.PushAsync(new AddKeyExchangePage(_getSelectedItem.TypeName, inventoryId, _getSelectedItem.item_id));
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
    }
}
