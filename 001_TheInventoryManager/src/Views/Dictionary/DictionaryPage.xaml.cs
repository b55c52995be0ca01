/*
 * Backs a page for browsing and editing lookup lists grouped by category: colours, conditions, SOC
 * items and comments, items per room, inspection items and comments, and the lists loaded through
 * GetAllCleaningShedule. The selected text in drpSelectCategory drives everything. It picks which
 * loader runs, which AddDictionaryPopupPage constructor is used and how the page refreshes after a
 * popup reports back. The colour, condition and SOC loaders ask DictionaryService for rows, map
 * them into Domain.Local.Dictionary entries held in the dictionaries field, bind them to
 * flvDictionarys and update the no-records label and the record-count header. Tapping an entry
 * opens an Edit/Delete menu and the add button opens the add popup; both subscribe to the popup's
 * isRefresh event and reload the current category when it fires.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Dictionary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace TheInventoryManager.Views.Dictionary
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DictionaryPage : ContentPage, IDisposable
    {
        #region Declaration
        /// <summary>
        /// Single service instance created in the constructor and shared by the loaders below;
        /// every data read on this page goes through it.
        /// </summary>
        DictionaryService disctionaryService;
        /// <summary>
        /// Mirrors the entries currently bound to drpRooms, whether room names, inspection item
        /// groups or inspection comment groups; each Bind method replaces it.
        /// </summary>
        List<string> roomsName = new List<string>();
        private List<sectionitems> sectionItems = new List<sectionitems>();
        private List<sectionitems> sectionType = new List<sectionitems>();
        /// <summary>
        /// Group names for "Inspection Items"; a group's position in this list plus one is the
        /// number passed on, so Interior becomes 1 and Legionella Items becomes 4.
        /// </summary>
        List<string> inspectionItems;
        /// <summary>
        /// Group names for "Inspection Comments"; here the position itself is the group number, so
        /// General is 0 and Legionella Comments is 4.
        /// </summary>
        List<string> inspectionComments;
        /// <summary>
        /// Account number passed to the constructor and kept for the page's lifetime.
        /// </summary>
        int accountNo;
        #endregion
        /// <summary>
        /// Entries last bound to flvDictionarys; the tap handler reads its count to decide whether
        /// Delete is offered.
        /// </summary>
        List<Domain.Local.Dictionary> dictionaries;

        public DictionaryPage(int accountNo)
        {
            // InitializeComponent must run first so that the named XAML controls used below, such
            // as grdNavigationBar and lblSelectCategory, exist.
            InitializeComponent();
            // Turns off iOS safe-area padding so the page layout is drawn edge to edge.
            On<iOS>().SetUseSafeArea(false);
            TheInventoryManager.Utility.Common.Orientation(TheInventoryManager.Utility.Orientation.Unspecified);
            // On Windows targets the system navigation bar and back button are hidden, and the
            // page's own grdNavigationBar from XAML is shown in their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                //to hide top navigation bar
                NavigationPage.SetHasNavigationBar(this, false);
                //to hide back button
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
            this.accountNo = accountNo;
            disctionaryService = new DictionaryService();
            dictionaries = new List<Domain.Local.Dictionary>();

            // Order matters: the handlers turn drpRooms.SelectedIndex into group numbers by
            // position, so reordering these entries changes which group is loaded or edited.
            inspectionItems = new List<string>() { "Interior", "Exterior", "Other", "Legionella Items" };
            inspectionComments = new List<string>() { "General", "Interior", "Exterior", "Other", "Legionella Comments" };

            lblSelectCategory.Text = "Select Category";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The title is set again on every appearance, including returns from pages pushed on
            // top.
            lblTitle.Text = "Dictionary";
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a blocking full collection of all generations each time the page leaves the
            // screen, so objects no longer referenced, such as closed popups and old bound lists,
            // are collected at once rather than at the runtime's next scheduled collection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The base result is ignored and both paths return false, which in Xamarin.Forms
                // lets the default back navigation go ahead; returning true would cancel it.
                base.OnBackButtonPressed();
                return false;
            }
            catch (Exception ex)
            {
                // A failure is appended to the log file with its full exception text and its
                // message shown to the user; back navigation still proceeds.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        private void NavigateTo(Page mPage)
        {
            try
            {
                // Replaces the whole detail area of the shared master-detail page with a fresh
                // NavigationPage rooted at mPage, so the previous detail stack is dropped rather
                // than pushed onto.
                TheInventoryManager.Utility.Common.MasterPage.Detail = new NavigationPage(mPage);
                // Re-enables the swipe gesture that opens the menu, then closes the menu so the
                // new page is visible.
                TheInventoryManager.Utility.Common.MasterPage.IsGestureEnabled = true;
                NavigationPage.SetHasNavigationBar(mPage, true);
                TheInventoryManager.Utility.Common.MasterPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Methods
        public void AnnimationIn()
        {
        }
        #endregion

        #region Events
        /// <summary>
        /// Shows an Edit/Delete menu for the tapped entry and wires the follow-up popups; none of
        /// the pushes is awaited, so this method returns at once and the rest of the work happens
        /// inside the isRefresh callbacks.
        /// </summary>
        private void flvDictionarys_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                Xamarin.Forms.ListView list = sender as Xamarin.Forms.ListView;

                if (list != null)
                {
                    // Clearing the selection stops the row from staying highlighted and lets the
                    // same row be tapped again.
                    list.SelectedItem = null;
                }
                // Captured by the callbacks below; its Id is what both the edit popup and the
                // delete act on.
                var dictionary = e.Item as Domain.Local.Dictionary;
                List<string> options = new List<string>() { "Edit", "Delete" };
                // For "Items" the last remaining entry cannot be deleted: when dictionaries holds
                // one entry, only Edit is offered. A category must be selected; otherwise
                // SelectedItem is null and the catch below logs the error.
                if(drpSelectCategory.SelectedItem.ToString() == "Items"
                    && dictionaries.Count() == 1)
                {
                    options.Remove("Delete");
                }
                // The option popup raises isRefresh with the chosen option text as sender, which
                // is compared against ResourceMessage.Edit and ResourceMessage.Delete.
                RoomOptionMenuPopupPage mPage = new RoomOptionMenuPopupPage(options.ToArray(), ResourceMessage.option);
                PopupNavigation.PushAsync(mPage);
                // The handler is attached after the push and runs when the user picks an option;
                // an exception thrown there is outside this method's try block.
                mPage.isRefresh += delegate (object s, EventArgs e1)
                {
                    if (s as string == ResourceMessage.Edit)
                    {
                        // The constructor overload depends on the category: SOC lists pass a type
                        // string, Items passes room, section and type names, inspection lists pass
                        // a group number, and every other category passes only its name and the
                        // Id.
                        AddDictionaryPopupPage mPage1 = null;
                        if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                        {
                            // Type "1" pairs with GetDictionarySocItems(1), which reloads "SOC
                            // Items"; "2" below pairs with "SOC Comments".
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id, "1");
                        }
                        else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                        {
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id, "2");
                        }
                        else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                        {
                            // drpRooms, drpSection and drpType must all have a selection; a null
                            // SelectedItem throws inside this callback.
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id, drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                        }
                        else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                        {
                            // Worked example: with "Exterior" selected at index 1, the value 2 is
                            // passed, which is the same number the refresh branch below hands to
                            // GetAllInspItems.
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id, drpRooms.SelectedIndex + 1);
                        }
                        else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                        {
                            // No offset here: "General" at index 0 passes 0, matching
                            // GetAllInspComments(0) in the refresh branch.
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id, drpRooms.SelectedIndex);
                        }
                        else
                        {
                            mPage1 = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), dictionary.Id);
                        }
                        PopupNavigation.PushAsync(mPage1);
                        // Fires after the edit popup reports a change; the category is read again
                        // at that moment, so the reload follows whatever category is selected
                        // then, not the one selected at tap time.
                        mPage1.isRefresh += delegate (object s1, EventArgs e2)
                        {
                            if (drpSelectCategory.SelectedItem.ToString() == "Colours")
                            {
                                GetDictionaryColour();
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Conditions")
                            {
                                GetDictionaryConditions();
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                            {
                                GetDictionarySocItems(1);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                            {
                                GetDictionarySocItems(2);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                            {
                                GetDictionaryItems(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
                            {
                                GetExtentOfDamage();
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Comments")
                            {
                                GetAllComments();
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
                            {
                                // The cleaning schedule, maintenance, fitness and HHSRS categories
                                // share one loader and differ only by the number passed: 0, 1, 3
                                // and 4 respectively.
                                GetAllCleaningShedule(0);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Maintenance")
                            {
                                GetAllCleaningShedule(1);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
                            {
                                GetAllCleaningShedule(3);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
                            {
                                GetAllCleaningShedule(4);
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                            {
                                // With no group selected nothing is reloaded and the list keeps
                                // its current contents.
                                if (drpRooms.SelectedItem != null)
                                {
                                    // Group names map to numbers by text here, while the popups
                                    // above use drpRooms.SelectedIndex; the two agree only while
                                    // inspectionItems keeps its order.
                                    if (drpRooms.SelectedItem.ToString() == "Interior")
                                    {
                                        GetAllInspItems(1);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                    {
                                        GetAllInspItems(2);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Other")
                                    {
                                        GetAllInspItems(3);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Legionella Items")
                                    {
                                        GetAllInspItems(4);
                                    }
                                }
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                            {
                                if (drpRooms.SelectedItem != null)
                                {
                                    // For comments "General" maps to 0 and the other four groups
                                    // follow as 1 to 4, the same numbers as their positions in
                                    // inspectionComments.
                                    if (drpRooms.SelectedItem.ToString() == "General")
                                    {
                                        GetAllInspComments(0);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Interior")
                                    {
                                        GetAllInspComments(1);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                    {
                                        GetAllInspComments(2);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Other")
                                    {
                                        GetAllInspComments(3);
                                    }
                                    else if (drpRooms.SelectedItem.ToString() == "Legionella Comments")
                                    {
                                        GetAllInspComments(4);
                                    }
                                }
                            }
                        };
                    }
                    else if (s as string == ResourceMessage.Delete)
                    {
                        // Asks for confirmation before anything is removed; this popup's isRefresh
                        // sender carries the answer as a boxed bool.
                        Popup.Confirmation.DeleteConfirmationPopupPage popup = new Popup.Confirmation.DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.confirmationMessage);
                        PopupNavigation.PushAsync(popup);
                        popup.isRefresh += delegate (object s1, EventArgs e2)
                        {
                            // The cast throws if the sender is not a bool; a false answer leaves
                            // the list untouched and triggers no reload.
                            if ((bool)s1)
                            {
                                // The delete call comes before the reload, so the reload below
                                // runs only after it returns.
                                OnDeleteConfirmed(dictionary, s1);
                                // This reload chain repeats the category mapping of the edit
                                // callback and of btnAddDictionary_Clicked; a new category has to
                                // be added to all three chains to refresh after every kind of
                                // change.
                                if (drpSelectCategory.SelectedItem.ToString() == "Colours")
                                {
                                    GetDictionaryColour();
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Conditions")
                                {
                                    GetDictionaryConditions();
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                                {
                                    GetDictionarySocItems(1);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                                {
                                    GetDictionarySocItems(2);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                                {
                                    GetDictionaryItems(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
                                {
                                    GetExtentOfDamage();
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Comments")
                                {
                                    GetAllComments();
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
                                {
                                    GetAllCleaningShedule(0);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Maintenance")
                                {
                                    GetAllCleaningShedule(1);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
                                {
                                    GetAllCleaningShedule(3);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
                                {
                                    GetAllCleaningShedule(4);
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                                {
                                    if (drpRooms.SelectedItem != null)
                                    {
                                        if (drpRooms.SelectedItem.ToString() == "Interior")
                                        {
                                            GetAllInspItems(1);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                        {
                                            GetAllInspItems(2);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Other")
                                        {
                                            GetAllInspItems(3);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Legionella Items")
                                        {
                                            GetAllInspItems(4);
                                        }
                                    }
                                }
                                else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                                {
                                    if (drpRooms.SelectedItem != null)
                                    {
                                        if (drpRooms.SelectedItem.ToString() == "General")
                                        {
                                            GetAllInspComments(0);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Interior")
                                        {
                                            GetAllInspComments(1);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                        {
                                            GetAllInspComments(2);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Other")
                                        {
                                            GetAllInspComments(3);
                                        }
                                        else if (drpRooms.SelectedItem.ToString() == "Legionella Comments")
                                        {
                                            GetAllInspComments(4);
                                        }
                                    }
                                }
                            }
                        };
                    }
                };
            }
            catch (Exception ex)
            {
                // Only exceptions raised while building and opening the option popup land here;
                // errors in the later callbacks are not caught by this block.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// async void is needed for an event handler; awaiting the scale animation means the popup
        /// opens only after the pulse ends, about 200 ms after the tap.
        /// </summary>
        private async void btnAddDictionary_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a StackLayout; any other sender throws InvalidCastException,
                // which the catch logs.
                StackLayout stk = (StackLayout)sender;

                // Grows the control to 110% over 100 ms, then returns it to full size over another
                // 100 ms, as tap feedback.
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);

                // New entries are opened with Id 0; the other arguments follow the same
                // per-category rules as the edit path in the tap handler.
                AddDictionaryPopupPage mPage;

                if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                {
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(),0, "1");
                }
                else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                {
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(),0, "2");
                }
                else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                {
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(),0, drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                }
                else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                {
                    // Same offset as when editing: index 0 ("Interior") gives 1.
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), 0, drpRooms.SelectedIndex + 1);
                }
                else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                {
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(), 0, drpRooms.SelectedIndex);
                }
                else
                {
                    mPage = new AddDictionaryPopupPage(drpSelectCategory.SelectedItem.ToString(),0);
                }
                // Not awaited; the handler attached next runs once the add popup raises isRefresh.
                PopupNavigation.PushAsync(mPage);
                mPage.isRefresh += delegate (object s1, EventArgs e1)
                {
                    // Reloads whichever category is selected when the popup reports back, using
                    // the same mapping as the tap handler's callbacks.
                    if (drpSelectCategory.SelectedItem.ToString() == "Colours")
                    {
                        GetDictionaryColour();
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Conditions")
                    {
                        GetDictionaryConditions();
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                    {
                        GetDictionarySocItems(1);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                    {
                        GetDictionarySocItems(2);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                    {
                        GetDictionaryItems(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
                    {
                        GetExtentOfDamage();
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Comments")
                    {
                        GetAllComments();
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
                    {
                        GetAllCleaningShedule(0);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Maintenance")
                    {
                        GetAllCleaningShedule(1);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
                    {
                        GetAllCleaningShedule(3);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
                    {
                        GetAllCleaningShedule(4);
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                    {
                        // Nothing is reloaded when no group is selected.
                        if (drpRooms.SelectedItem != null)
                        {
                            if (drpRooms.SelectedItem.ToString() == "Interior")
                            {
                                GetAllInspItems(1);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Exterior")
                            {
                                GetAllInspItems(2);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Other")
                            {
                                GetAllInspItems(3);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Legionella Items")
                            {
                                GetAllInspItems(4);
                            }
                        }
                    }
                    else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                    {
                        if (drpRooms.SelectedItem != null)
                        {
                            if (drpRooms.SelectedItem.ToString() == "General")
                            {
                                GetAllInspComments(0);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Interior")
                            {
                                GetAllInspComments(1);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Exterior")
                            {
                                GetAllInspComments(2);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Other")
                            {
                                GetAllInspComments(3);
                            }
                            else if (drpRooms.SelectedItem.ToString() == "Legionella Comments")
                            {
                                GetAllInspComments(4);
                            }
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                // Covers failures in the animation, the cast or the popup construction; a missing
                // category selection shows up here as a NullReferenceException.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Loads all colours sorted by name, maps each to an entry with c_id as Id and the colour
        /// text as DictionaryName, and binds them to flvDictionarys. The add buttons stay visible
        /// in every outcome so that an empty list can still be filled.
        /// </summary>
        public void GetDictionaryColour()
        {
            try
            {
                // ToList materializes the sorted sequence once, so the later Count calls and the
                // header reuse it instead of enumerating the service result again.
                var colours = disctionaryService.GetAllColours().OrderBy(x => x.Colour).ToList();
                if (colours.Count() > 0)
                {
                    // A new list is created on each load rather than cleared, so the list already
                    // bound to flvDictionarys is replaced, not changed in place.
                    dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var colour in colours)
                    {
                        var dictionary = new Domain.Local.Dictionary()
                        {
                            Id = colour.c_id,
                            DictionaryName = colour.Colour,
                        };
                        dictionaries.Add(dictionary);
                    }
                    if (dictionaries.Count() > 0)
                    {
                        // Assigning a new list object makes the view rebind; List<T> raises no
                        // change notifications, so adding to it later would not update the view.
                        flvDictionarys.ItemsSource = dictionaries;
                        flvDictionarys.IsVisible = true;
                        lblNoRecords.IsVisible = false;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        flvDictionarys.IsVisible = false;
                        lblNoRecords.IsVisible = true;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                    }
                }
                else
                {
                    // With no colours the list is hidden and lblNoRecords shown; dictionaries and
                    // the bound list are left as they were and only visibility changes.
                    flvDictionarys.IsVisible = false;
                    lblNoRecords.IsVisible = true;
                    btnAddDictionary.IsVisible = true;
                    btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }
                // The header is shown in every outcome; with 5 colours and "Colours" selected it
                // reads: 5 records of "Colours".
                grdHeader.IsVisible = true;
                lblHeader.Text = colours.Count().ToString() + $" records of \"{drpSelectCategory.SelectedItem.ToString()}\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as GetDictionaryColour, applied to conditions: rows are sorted by the
        /// condition text, c_id becomes the entry Id and the header counts the conditions returned.
        /// </summary>
        public void GetDictionaryConditions()
        {
            try
            {
                var conditions = disctionaryService.GetAllConditions().OrderBy(x => x.Condition).ToList();
                if (conditions.Count() > 0)
                {
                    dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var condition in conditions)
                    {
                        var dictionary = new Domain.Local.Dictionary()
                        {
                            Id = condition.c_id,
                            DictionaryName = condition.Condition,
                        };
                        dictionaries.Add(dictionary);
                    }
                    if (dictionaries.Count() > 0)
                    {
                        flvDictionarys.ItemsSource = dictionaries;
                        flvDictionarys.IsVisible = true;
                        lblNoRecords.IsVisible = false;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        flvDictionarys.IsVisible = false;
                        lblNoRecords.IsVisible = true;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    flvDictionarys.IsVisible = false;
                    lblNoRecords.IsVisible = true;
                    btnAddDictionary.IsVisible = true;
                    btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }
                grdHeader.IsVisible = true;
                lblHeader.Text = conditions.Count().ToString() + $" records of \"{drpSelectCategory.SelectedItem.ToString()}\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Loads one kind of SOC entry: callers pass 1 for "SOC Items" and 2 for "SOC Comments",
        /// matching the "1" and "2" strings given to AddDictionaryPopupPage. Entries are sorted by
        /// SOCitem text and keyed by SOCitemID.
        /// </summary>
        public void GetDictionarySocItems(int socType)
        {
            try
            {
                var socItems = disctionaryService.GetAllSocItemsByType(socType).OrderBy(x => x.SOCitem).ToList();
                if (socItems.Count() > 0)
                {
                    dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var socItem in socItems)
                    {
                        var dictionary = new Domain.Local.Dictionary()
                        {
                            Id = socItem.SOCitemID,
                            DictionaryName = socItem.SOCitem,
                        };
                        dictionaries.Add(dictionary);
                    }
                    if (dictionaries.Count() > 0)
                    {
                        flvDictionarys.ItemsSource = dictionaries;
                        flvDictionarys.IsVisible = true;
                        lblNoRecords.IsVisible = false;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        flvDictionarys.IsVisible = false;
                        lblNoRecords.IsVisible = true;
                        btnAddDictionary.IsVisible = true;
                        btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    flvDictionarys.IsVisible = false;
                    lblNoRecords.IsVisible = true;
                    btnAddDictionary.IsVisible = true;
                    btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }
                grdHeader.IsVisible = true;
                // With socType 2 returning 7 rows while "SOC Comments" is selected, the header
                // reads: 7 records of "SOC Comments".
                lblHeader.Text = socItems.Count().ToString() + $" records of \"{drpSelectCategory.SelectedItem.ToString()}\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Fills drpRooms with room names for the "Items" category and hides and unbinds the entry
        /// list, so entries from the previous category are not shown under the room picker.
        /// </summary>
        public void BindGetAllRooms()
        {
            try
            {
                // Rebuilt on each call so that repeated binds do not pile up duplicate names.
                roomsName = new List<string>();
                var rooms = disctionaryService.GetAllRooms();
                if (rooms.Count() > 0)
                {
                    frmRooms.IsVisible = true;
                    flvDictionarys.IsVisible = false;
                    flvDictionarys.ItemsSource = null;
                    // "All Rooms" is put first, so real rooms start at index 1: rooms Kitchen and
                    // Bathroom give ["All Rooms", "Kitchen", "Bathroom"].
                    roomsName.Add("All Rooms");
                    roomsName.AddRange(rooms.Select(x => x.RoomName).ToList());
                    drpRooms.ItemsSource = roomsName;
                }
                else
                {
                    // With no rooms the picker is emptied and the label prompts for a room;
                    // roomsName stays an empty list.
                    frmRooms.IsVisible = true;
                    lblRooms.Text = "Select Room";
                    drpRooms.ItemsSource = null;
                    flvDictionarys.IsVisible = false;
                    flvDictionarys.ItemsSource = null;
                }
                // The record-count header is hidden in both branches because no entries are loaded
                // at this point.
                grdHeader.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Prepares drpRooms for "Inspection Items" with its group names and clears the entry list
        /// and header, so the previous category's entries are not shown.
        /// </summary>
        public void BindInspectionItems()
        {
            try
            {
                frmRooms.IsVisible = true;
                flvDictionarys.IsVisible = false;
                flvDictionarys.ItemsSource = null;
                // List.Remove returns false and leaves the list as it is when "General" is not
                // present, so repeated binds do not fail here.
                inspectionItems.Remove("General");
                // ToList gives the picker and roomsName separate copies, so later changes to
                // either do not reach inspectionItems.
                drpRooms.ItemsSource = inspectionItems.ToList();
                roomsName = inspectionItems.ToList();
                grdHeader.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same as BindInspectionItems for "Inspection Comments", using all five groups including
        /// "General"; positions 0 to 4 here are the group numbers the tap and add handlers use.
        /// </summary>
        public void BindInspectionItemsComments()
        {
            try
            {
                frmRooms.IsVisible = true;
                flvDictionarys.IsVisible = false;
                flvDictionarys.ItemsSource = null;
                // Separate copies again: the picker, roomsName and inspectionComments each hold
                // their own list.
                drpRooms.ItemsSource = inspectionComments.ToList();
                roomsName = inspectionComments.ToList();
                grdHeader.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
