/*
 * Shows the HHSRS checklist rows for one report and lets the user add, edit, answer, delete and
 * clear them through popups. Each load reads the report's "HHSRS" item headers and pulls each
 * header's saved answer into DisplayComment. When a report has no such headers yet, the load first
 * copies the template's headers and fields into the report, then loads again. Every popup reports
 * back through its isRefresh event, which triggers the same reload, and mInspectionItemHeaders
 * holds the last loaded list for Clear All. While isExported is set, Clear All, row taps and their
 * popups show a not-editable message instead.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Fitness;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HHSRSChecklistPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Used only when seeding, to find the report's highest existing header ItemID.
        /// </summary>
        ReportService reportService;
        /// <summary>
        /// Supplies the template headers and fields and stores the copies made from them.
        /// </summary>
        TemplateDbService templateDbService;
        /// <summary>
        /// Reads and changes the report's own headers and answers.
        /// </summary>
        SectionItemService sectionItemService = new SectionItemService();
        int inventoryId;
        /// <summary>
        /// Copy of the rows last shown; Clear All walks this list, so it reflects the most recent
        /// load, not the database.
        /// </summary>
        List<InspectionItemHeader> mInspectionItemHeaders;
        /// <summary>
        /// Set while the long-press action sheet is open so a second long press does nothing.
        /// </summary>
        bool isContaxtMenu;
        bool isExported;

        public HHSRSChecklistPage(int inventoryId, bool isExported)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);

            reportService = new ReportService();
            templateDbService = new TemplateDbService();

            // On Windows platforms the native navigation bar and toolbar are hidden and the page's
            // own grdNavigationBar is shown instead, with btnBack_Clicked as its way back.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
                this.ToolbarItems.Clear();
            }
            this.inventoryId = inventoryId;
            this.isExported = isExported;
            mInspectionItemHeaders = new List<InspectionItemHeader>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so changes made on other pages show up when returning
            // here.
            GetAllInspItemHeaderByInvId(inventoryId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public async void AnnimationIn()
        {
            try
            {
                // A duration of 0 moves both views off to the right at once, so the next step can
                // slide them back in.
                await Task.WhenAll(
                    lblTitle.TranslateTo(500, 0, 00, Easing.Linear),
                    btnAdd.TranslateTo(400, 0, 00, Easing.Linear));

                // WhenAny resumes as soon as the title's 250 ms slide ends, while the button's
                // 1000 ms bounce keeps running.
                await Task.WhenAny(
                    lblTitle.TranslateTo(0, 0, 250, Easing.Linear),
                    btnAdd.TranslateTo(0, 0, 1000, Easing.BounceOut));
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Also seeds the report from the template the first time, and calls itself at most once
        /// more after seeding finds rows.
        /// </summary>
        public void GetAllInspItemHeaderByInvId(int inventoryId)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                List<InspectionItemHeader> mInspItemsLst = sectionItemService.GetInspItemHeader(inventoryId, "HHSRS");
                if (mInspItemsLst.Count > 0)
                {
                    // GetAnswerByItemId may return nothing; the null-conditional then leaves
                    // DisplayComment null for that row.
                    mInspItemsLst.ForEach(header => header.DisplayComment = sectionItemService.GetAnswerByItemId(inventoryId, header.ItemID)?.FieldAnswer);
                    flvHHSRSData.IsVisible = true;
                    // ToList hands the list view a new list instance, so a reload always replaces
                    // its items.
                    flvHHSRSData.ItemsSource = mInspItemsLst.ToList();
                    slNoRecords.IsVisible = false;
                    mInspectionItemHeaders = mInspItemsLst.ToList();
                }
                else if (mInspItemsLst.Count == 0)
                {
                    // Seeding failures are logged inside SaveInspItemHeader, so the count check
                    // below is what decides between the reloaded list and the empty-state view.
                    SaveInspItemHeader("HHSRS", inventoryId);
                    if (sectionItemService.GetInspItemHeader(inventoryId, "HHSRS").Count > 0)
                    {
                        // The recursive call reaches the first branch because headers now exist,
                        // so it does not seed again.
                        GetAllInspItemHeaderByInvId(inventoryId);
                    }
                    else
                    {
                        flvHHSRSData.IsVisible = false;
                        slNoRecords.IsVisible = true;
                    }
                }
                else
                {
                    flvHHSRSData.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs after each call, nested calls included, so the loading indicator closes
                // once the outermost call finishes.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void btnClearAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout btnClearAll = (StackLayout)sender;
                await btnClearAll.ScaleTo(1.1, 100, Easing.Linear);
                await btnClearAll.ScaleTo(1, 100, Easing.Linear);

                if (!isExported)
                {
                    var deleteView = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.strDelete);
                    PopupNavigation.PushAsync(deleteView);

                    // The popup raises isRefresh with a boolean-like sender, and only true clears
                    // the answers.
                    deleteView.isRefresh += async (se, ev) =>
                    {
                        if (Convert.ToBoolean(se))
                        {
                            // By this point the outer finally has already run, so this indicator
                            // stays up until the reload's own finally hides it.
                            UserDialogs.Instance.ShowLoading("Loading...");

                            // Clears answers item by item, using the headers from the last load.
                            foreach (var item in mInspectionItemHeaders)
                            {
                                sectionItemService.ClearAllAns(inventoryId, item.ItemID);
                            }

                            await Task.Delay(2000);
                            GetAllInspItemHeaderByInvId(inventoryId);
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
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void flvHHSRSData_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView lst = sender as ListView;
            // Clearing the selection lets the same row be tapped again and fire this handler once
            // more.
            if (lst != null)
                lst.SelectedItem = null;

            InspectionItemHeader hHSRSInspectionData = e.Item as InspectionItemHeader;
            if (!isExported)
            {
                // ItemID is converted to int for the popup; the trailing 4 is passed through as
                // is.
                EditFitnessHabitationPopupPage addFitnessView = new EditFitnessHabitationPopupPage(inventoryId, Convert.ToInt32(hHSRSInspectionData.ItemID), hHSRSInspectionData.ItemName, 4);
                PopupNavigation.PushAsync(addFitnessView);

                addFitnessView.isRefresh += (s1, e1) =>
                {
                    // After an edit every popup is closed before the list reloads.
                    PopupNavigation.Instance.PopAllAsync();
                    GetAllInspItemHeaderByInvId(inventoryId);
                };
            }
            else
            {
                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
            }
        }

        private async void flvHHSRSData_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // The spinner stays on through the two-second wait and the reload, then is
                // switched off.
                flvHHSRSData.IsRefreshing = true;
                await Task.Delay(2000);
                GetAllInspItemHeaderByInvId(inventoryId);
                flvHHSRSData.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void ExtGrid_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                if (!isContaxtMenu)
                {
                    isContaxtMenu = true;

                    Grid grid = sender as Grid;
                    var inspItemHeader = grid.BindingContext as InspectionItemHeader;

                    // The two option strings shown here must match the case labels below exactly.
                    var action = await DisplayActionSheet(ResourceMessage.option, "Cancel", null, "Delete", "Edit Question");

                    switch (action)
                    {
                        case "Delete":
                            {
                                isContaxtMenu = false;
                                // The flag is reset before the confirmation is shown, so another
                                // long press works while it is open.
                                var answer = await DisplayAlert(ResourceMessage.DeleteTitle, ResourceMessage.deleteRecord, "YES", "No");
                                if (answer)
                                {
                                    // Fields and header are deleted in turn; success is reported
                                    // only when both calls return true, otherwise the error
                                    // message is shown.
                                    var isRemInspItem = sectionItemService.DeleteInspItem(inventoryId, inspItemHeader.ItemID);
                                    var isRemInspItemHeader = sectionItemService.DeleteInspItemHeader(inventoryId, inspItemHeader.ItemID);

                                    if (isRemInspItem & isRemInspItemHeader)
                                    {
                                        Common.DisplaySuccessMessage(ResourceMessage.deleteItem);
                                        GetAllInspItemHeaderByInvId(inventoryId);
                                    }
                                    else
                                    {
                                        Common.DisplayErrorMessage(ResourceMessage.noDeleteitem);
                                    }
                                }
                                break;
                            }
                        case "Edit Question":
                            {
                                isContaxtMenu = false;

                                // Passes the tapped header's ItemID, where btnAdd_Tapped passes 0.
                                AddFitnessHabitationPopupPage addFitnessView = new AddFitnessHabitationPopupPage(inventoryId, "HHSRS", Convert.ToInt32(inspItemHeader.ItemID));
                                PopupNavigation.PushAsync(addFitnessView);

                                addFitnessView.isRefresh += (s1, e1) =>
                                {
                                    GetAllInspItemHeaderByInvId(inventoryId);
                                };
                                break;
                            }
                    }
                    // Also resets the flag when the sheet is cancelled or dismissed without a
                    // choice.
                    isContaxtMenu = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void ExtGrid_SinglePress(object sender, EventArgs e)
        {
            try
            {
                Grid grid = (Grid)sender;
                var inspItemHeader = grid.BindingContext as InspectionItemHeader;
                // Opens the same answer editor as a row tap, with the same arguments.
                EditFitnessHabitationPopupPage addFitnessView = new EditFitnessHabitationPopupPage(inventoryId, Convert.ToInt32(inspItemHeader.ItemID), inspItemHeader.ItemName, 4);
                PopupNavigation.PushAsync(addFitnessView);

                addFitnessView.isRefresh += (s1, e1) =>
                {
                    PopupNavigation.Instance.PopAllAsync();
                    GetAllInspItemHeaderByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnAdd_Tapped(object sender, EventArgs e)
        {
            try
            {
                StackLayout stackLayout = (StackLayout)sender;
                await stackLayout.ScaleTo(1.1, 100, Easing.Linear);
                await stackLayout.ScaleTo(1, 100, Easing.Linear);

                // Passes 0 as the ItemID, unlike "Edit Question", which passes the row's ItemID.
                AddFitnessHabitationPopupPage addFitnessView = new AddFitnessHabitationPopupPage(inventoryId, "HHSRS", 0);
                PopupNavigation.PushAsync(addFitnessView);

                // The popup stays open after a save; this only reloads the list behind it.
                addFitnessView.isRefresh += (s1, e1) =>
                {
                    GetAllInspItemHeaderByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Copies the template headers of one category into a report with new ItemIDs continuing
        /// after the report's highest existing one. For example, with a highest ID of 40 and three
        /// template headers, the copies get 41, 42 and 43.
        /// </summary>
        public void SaveInspItemHeader(string categoryName, int inventoryId)
        {
            try
            {
                var inspDefInspectionHeader = templateDbService.GetInspHeaderByCateName(categoryName);

                int? lastItemID = reportService.GetLastItemHeaderItemId(inventoryId);
                // If the report service returns null, this cast throws; the catch below logs it,
                // and then no header is copied.
                int lastItemIdValue = (int)lastItemID;

                if (inspDefInspectionHeader.Count() > 0)
                {
                    for (int i = 0; i < inspDefInspectionHeader.Count(); i++)
                    {
                        // Incremented before use, so the first copy gets the previous highest ID
                        // plus one.
                        lastItemID ++;
                        InspectionItemHeader inspectionItemHeader = new InspectionItemHeader
                        {
                            ReportID = inventoryId,
                            InspectionCategoryID = inspDefInspectionHeader[i].InspectionCategoryID,
                            FieldCount = inspDefInspectionHeader[i].FieldCount,
                            InspectionCategoryName = inspDefInspectionHeader[i].InspectionCategoryName,
                            InspectionSectionPosition = inspDefInspectionHeader[i].InspectionSectionPosition,
                            ItemID = lastItemID,
                            ItemName = inspDefInspectionHeader[i].ItemName,
                            ItemPosition = inspDefInspectionHeader[i].ItemPosition,
                            SubText = inspDefInspectionHeader[i].SubText,
                            TemplateTypeNumber = inspDefInspectionHeader[i].TemplateTypeNumber
                        };
                        templateDbService.SaveInspItemHeader(inspectionItemHeader);
                    }
                    // This passes the starting ItemID saved before the loop, not the incremented
                    // one. SaveInspItem then gives an item of header j start + j + 1, the same ID
                    // as the copy of header j.
                    SaveInspItem(inventoryId, lastItemIdValue, inspDefInspectionHeader);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Both calls here write through templateDbService; a failure on one field is logged and
        /// stops the fields after it, while headers already saved stay in place.
        /// </summary>
        public void SaveInspItem(int inventoryId, int lastItemId, List<InspectionItemHeader> headers)
        {
            try
            {
                // Template items are fetched with the fixed argument 8. Each item is copied under
                // the copy of the template header it belongs to, whose ItemID is lastItemId + 1 +
                // that header's position. Items of other headers are not copied.
                var inspItems = templateDbService.GetAllInspItems(8);
                if (inspItems.Count() > 0)
                {
                    for (int j = 0; j < inspItems.Count(); j++)
                    {
                        // Matches on the template header's own ItemID; the index found is also the
                        // copy's position in the numbering above.
                        int header = headers.FindIndex(h => h.ItemID == inspItems[j].ItemID);
                        if (header < 0)
                            continue;
                        InspectionItem inspectionItem = new InspectionItem
                        {
                            ReportID = inventoryId,
                            FieldAnswer = inspItems[j].FieldAnswer,
                            FieldName = inspItems[j].FieldName,
                            FieldType = inspItems[j].FieldType,
                            ItemID = lastItemId + 1 + header,
                            GuidanceNotes = inspItems[j].GuidanceNotes,
                            FieldOptions = inspItems[j].FieldOptions
                        };
                        templateDbService.SaveInspItem(inspectionItem);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog($"{Environment.NewLine} [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces the same full collection as OnDisappearing.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
