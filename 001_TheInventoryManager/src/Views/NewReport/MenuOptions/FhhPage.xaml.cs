/*
 * Shows the Fitness for Human Habitation checklist of one inventory report as a list of inspection
 * item headers, each with the answer saved for it. Each time the page appears it reads the
 * report's headers. When there are none, it copies the category's template headers and their items
 * into the report once and reads again; if that still finds nothing, it shows an empty-list panel.
 * Taps, long presses and Clear All open popup pages to add, edit, delete or clear, and each popup
 * raises isRefresh to trigger a reload of the list. The list tap and Clear All refuse to act when
 * the report is flagged as exported.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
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
    public partial class FhhPage : ContentPage, IDisposable
    {
        #region "Private Variables"
        /// <summary>
        /// Used here only to find the highest header item ID already in the report, which is the
        /// base for numbering seeded copies.
        /// </summary>
        private ReportService reportService;
        /// <summary>
        /// Reads the template headers and items and saves the report's copies of them during
        /// seeding.
        /// </summary>
        private TemplateDbService templateDbService;
        /// <summary>
        /// Reads, deletes and clears the report's own headers and answers.
        /// </summary>
        private SectionItemService sectionItemService = new SectionItemService();
        private int inventoryId;
        /// <summary>
        /// Copy of the headers from the last load that found rows; Clear All walks this list, so it
        /// stays empty until such a load.
        /// </summary>
        List<InspectionItemHeader> mInspectionItemHeaders;
        /// <summary>
        /// Set while the long-press action sheet is open, so that a further long press does not
        /// open a second one.
        /// </summary>
        bool isContaxtMenu;
        /// <summary>
        /// When true, the list tap and Clear All show an info message instead of changing the
        /// report.
        /// </summary>
        bool isExported;
        /// <summary>
        /// Set just before seeding, so the reload that follows takes the no-records branch instead
        /// of seeding again if the copy saved nothing.
        /// </summary>
        bool isSeedAttempted;
        #endregion
        #region "Constructor"
        public FhhPage(int inventoryId, bool isExported)
        {
            this.InitializeComponent();
            // Lets page content extend under the iOS safe-area insets.
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            reportService = new ReportService();
            templateDbService = new TemplateDbService();
            // On Windows platforms the native navigation bar and back button are hidden, the
            // page's own grdNavigationBar is shown in their place, and the toolbar items are
            // removed.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
                ToolbarItems.Clear();
            }
            // Started without awaiting, so the title slide runs while the constructor goes on to
            // store its arguments.
            AnnimationIn();
            this.inventoryId = inventoryId;
            this.isExported = isExported;
            mInspectionItemHeaders = new List<InspectionItemHeader>();
        }
        #endregion
        #region "Page Life Cycle Methods"
        /// <summary>
        /// When the page appears then the following method gets executed.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from another page reloads the list.
            await GetAllInspItemHeaderByInvId(inventoryId);
        }
        /// <summary>
        /// This method is use to get all the header list for the fitness and habitation
        /// </summary>
        /// <param name="inventoryId"></param>
        public async Task GetAllInspItemHeaderByInvId(int inventoryId)
        {
            try
            {
                // The matching HideLoading sits in finally, so the indicator is cleared even when
                // loading fails.
                UserDialogs.Instance.ShowLoading("Loading...");
                // The category text must match the one used for seeding and in the add popups, or
                // the seeded rows would not be found here.
                List<InspectionItemHeader> resources = sectionItemService.GetInspItemHeader(inventoryId, "Fitness for Human Habitation");
                if (resources.Count > 0)
                {
                    // Each header's comment is the FieldAnswer saved for its ItemID; the
                    // null-conditional leaves it null when no answer row exists.
                    resources.ForEach(header => header.DisplayComment = sectionItemService.GetAnswerByItemId(inventoryId, header.ItemID)?.FieldAnswer);
                    flvFhhData.IsVisible = true;
                    // ToList gives the list view and mInspectionItemHeaders separate list objects.
                    flvFhhData.ItemsSource = resources.ToList();
                    slNoRecords.IsVisible = false;
                    mInspectionItemHeaders = resources.ToList();
                }
                else if (resources.Count == 0 && !isSeedAttempted)
                {
                    // Trace for an empty report: the flag is set, the template is copied, and the
                    // nested call finds rows and shows them. If the copy saved nothing, the nested
                    // call sees a count of 0 with the flag set and shows the no-records panel
                    // instead of recursing.
                    isSeedAttempted = true;
                    await SaveInspItemHeader("Fitness for Human Habitation", inventoryId);
                    await GetAllInspItemHeaderByInvId(inventoryId);
                    // Cleared after the reload, so only that nested reload skips seeding.
                    isSeedAttempted = false;
                }
                else
                {
                    // Reached only in the nested reload, after seeding added no rows.
                    flvFhhData.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// When the user leaves the page then the following method gets executed.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of every generation each time the page is left.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
        #region "Animation Method"
        /// <summary>
        /// When the page loaded all the animation getting start from this method.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // A zero-duration move puts the title 500 units to the right at once; the next
                // call slides it back into place over 250 ms.
                await Task.WhenAll(lblTitle.TranslateTo(500, 0, 0, Easing.Linear));
                await Task.WhenAny(lblTitle.TranslateTo(0, 0, 250, Easing.Linear));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
        #region "User Trigger Methods"
        private async void btnAdd_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is cast to StackLayout, so any other sender type throws and lands in
                // the catch block.
                var senderBox2 = (StackLayout)sender;
                // Grows the button by 10% and back, 100 ms each way, as tap feedback before the
                // popup opens.
                await senderBox2.ScaleTo(1.1, 100, Easing.Linear);
                await senderBox2.ScaleTo(1, 100, Easing.Linear);
                // ID 0 opens the popup for a new header; Edit Question passes an existing ItemID
                // instead.
                var page = new AddFitnessHabitationPopupPage(inventoryId, "Fitness for Human Habitation", 0);
                PopupNavigation.PushAsync(page);
                // Attached after the push; when the popup raises isRefresh, the list is reloaded
                // without awaiting.
                page.isRefresh += (s1, e1) =>
                {
                    GetAllInspItemHeaderByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to perform click event on a list item. The item is opened for editing using this method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlvFhhData_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView view = sender as ListView;
                if (view != null)
                {
                    // Clearing the selection removes the row highlight, so the same row can be
                    // tapped again.
                    view.SelectedItem = null;
                }
                // e.Item is the bound InspectionItemHeader of the tapped row.
                var headerResult = e.Item as InspectionItemHeader;
                if (!isExported)
                {
                    var page = new EditFitnessHabitationPopupPage(inventoryId, Convert.ToInt32(headerResult.ItemID), headerResult.ItemName, 3);
                    PopupNavigation.PushAsync(page);
                    page.isRefresh += (s1, e1) =>
                    {
                        // On refresh, every open popup is closed before the list is reloaded.
                        PopupNavigation.Instance.PopAllAsync(true);
                        GetAllInspItemHeaderByInvId(inventoryId);
                    };
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to perform Pullrefresh.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void FlvFhhData_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Keeps the pull-to-refresh indicator showing for two seconds before the reload
                // starts.
                flvFhhData.IsRefreshing = true;
                await Task.Delay(2000);
                // Not awaited; unless seeding is needed, the reload contains no await and finishes
                // before the indicator is turned off.
                GetAllInspItemHeaderByInvId(inventoryId);
                flvFhhData.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to perform click event on a list item and open it for editing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtGrid_SinglePress(object sender, EventArgs e)
        {
            try
            {
                var grd = sender as Grid;
                // The grid's BindingContext is the row's InspectionItemHeader, which tells the
                // popup which item to edit.
                var inspItemHeader = grd.BindingContext as InspectionItemHeader;
                var page = new EditFitnessHabitationPopupPage(inventoryId, Convert.ToInt32(inspItemHeader.ItemID), inspItemHeader.ItemName, 3);
                PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    GetAllInspItemHeaderByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to show context menu options for delete and edit question.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ExtGrid_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                // A long press can fire again while the action sheet is still awaited; the flag
                // makes such presses do nothing.
                if (!isContaxtMenu)
                {
                    isContaxtMenu = true;
                    var grd = sender as Grid;
                    var inspItemHeader = grd.BindingContext as InspectionItemHeader;
                    // The result is the text of the chosen button; Cancel or dismissing the sheet
                    // matches no case and goes on to the reset below.
                    string result = await DisplayActionSheet(ResourceMessage.option, "Cancel", null, "Delete", "Edit Question");
                    switch (result)
                    {
                        case "Delete":
                            // Cleared before the confirmation alert, so a new long press works
                            // while the alert is shown.
                            isContaxtMenu = false;
                            if (await DisplayAlert(ResourceMessage.DeleteTitle, ResourceMessage.deleteRecord, "YES", "No"))
                            {
                                // Both the header's item rows and the header itself are deleted.
                                // Success needs both calls to return true; otherwise the error
                                // message shows and the list is not reloaded.
                                var resource = sectionItemService.DeleteInspItem(inventoryId, inspItemHeader.ItemID);
                                var isInnerItemDelete = sectionItemService.DeleteInspItemHeader(inventoryId, inspItemHeader.ItemID);
                                if (resource && isInnerItemDelete)
                                {
                                    Common.DisplaySuccessMessage(ResourceMessage.deleteItem, 2);
                                    GetAllInspItemHeaderByInvId(inventoryId);
                                }
                                else
                                {
                                    Common.DisplayErrorMessage(ResourceMessage.noDeleteitem);
                                }
                            }
                            break;
                        case "Edit Question":
                            isContaxtMenu = false;
                            // Passing the existing ItemID instead of 0 opens the add popup on that
                            // header, to edit its question.
                            var page = new AddFitnessHabitationPopupPage(inventoryId, "Fitness for Human Habitation", Convert.ToInt32(inspItemHeader.ItemID));
                            PopupNavigation.PushAsync(page);
                            page.isRefresh += (s1, e1) =>
                            {
                                GetAllInspItemHeaderByInvId(inventoryId);
                            };
                            break;
                    }
                    // Resets the flag for Cancel and for a dismissed sheet.
                    isContaxtMenu = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to perform click event on the clear all first it show the confirmation box for clear all then it work.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnClearAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                var senderBox = (StackLayout)sender;
                await senderBox.ScaleTo(1.1, 100, Easing.Linear);
                await senderBox.ScaleTo(1, 100, Easing.Linear);
                if (!isExported)
                {
                    // The confirmation popup reports the user's choice through isRefresh, with the
                    // sender carrying it as a boolean.
                    var page = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.strDelete, null);
                    PopupNavigation.PushAsync(page);
                    page.isRefresh += async (se, ev) =>
                    {
                        // Only a true choice clears anything; a false one leaves the answers as
                        // they are.
                        if (Convert.ToBoolean(se))
                        {
                            UserDialogs.Instance.ShowLoading("Loading...");
                            // Answers are cleared header by header, from the list kept by the last
                            // load.
                            foreach (var item in mInspectionItemHeaders)
                            {
                                sectionItemService.ClearAllAns(inventoryId, item.ItemID);
                            }
                            // The two-second wait keeps the loading indicator up before the
                            // reload, and the reload's own finally block hides it.
                            await Task.Delay(2000);
                            GetAllInspItemHeaderByInvId(inventoryId);
                        }
                    };
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs as soon as the popup is pushed, before the user answers, so it is not what
                // hides the indicator shown inside the handler.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// This method is use to perform click event on back button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Returns to the previous page on the navigation stack; the task is not awaited.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
        #region "Custom Methods"
        /// <summary>
        /// This method is use to copy the template headers of the category into the report.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="inventoryId"></param>
        public async Task SaveInspItemHeader(string categoryName, int inventoryId)
        {
            try
            {
                // Template headers for the category, in template order; each one's index in this
                // list decides the IDs of its copies below.
                List<InspectionItemHeader> categoryResource = templateDbService.GetInspHeaderByCateName(categoryName);
                // Highest header ItemID already used in this report, the base for the new IDs.
                int itemId = reportService.GetLastItemHeaderItemId(inventoryId).Value;
                // This keeps the starting value (10 in that example) so SaveInspItem can number
                // its rows from the same base. An item of header j then gets updateItemId + j + 1,
                // the same ID as the copy of header j.
                int updateItemId = itemId;
                if (categoryResource.Count() > 0)
                {
                    // Example: a base of 10 and three template headers give copies with ItemIDs
                    // 11, 12 and 13.
                    for (int j = 0; j < categoryResource.Count(); j++)
                    {
                        // Incremented before use, so the first copy never reuses the base ID.
                        itemId = itemId + 1;
                        InspectionItemHeader inspItemHeader = new InspectionItemHeader
                        {
                            ReportID = inventoryId,
                            InspectionCategoryID = categoryResource[j].InspectionCategoryID,
                            FieldCount = categoryResource[j].FieldCount,
                            InspectionCategoryName = categoryResource[j].InspectionCategoryName,
                            InspectionSectionPosition = categoryResource[j].InspectionSectionPosition,
                            ItemID = itemId,
                            ItemName = categoryResource[j].ItemName,
                            ItemPosition = categoryResource[j].ItemPosition,
                            SubText = categoryResource[j].SubText,
                            TemplateTypeNumber = categoryResource[j].TemplateTypeNumber
                        };
                        // Each copy keeps the template's fields but gets this report's ID and the
                        // new ItemID.
                        templateDbService.SaveInspItemHeader(inspItemHeader);
                    }
                    // Items are saved after all headers, from the same base and the same template
                    // list, so their IDs line up with the header copies.
                    await SaveInspItem(inventoryId, updateItemId, categoryResource);
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and shown but not rethrown, so the caller still goes on
                // to reload.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// This method is use to save the items received for the particular category into databse.
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="itemId"></param>
        /// <param name="headers"></param>
        public async Task SaveInspItem(int inventoryId, int itemId, List<InspectionItemHeader> headers)
        {
            try
            {
                // Each template item is copied under the copy of the template header it belongs
                // to, whose ID is itemId + 1 + that header's position. Items of other headers are
                // not copied.
                List<InspectionItem> categoryResource = templateDbService.GetAllInspItems(0);
                if (categoryResource.Count() > 0)
                {
                    for (int j = 0; j < categoryResource.Count(); j++)
                    {
                        // FindIndex matches the template item's ItemID against the template
                        // headers' ItemIDs and takes the first match. Example: with base 10, an
                        // item of the header at index 1 gets 10 + 1 + 1 = 12, the ID given to that
                        // header's copy when j was 1.
                        int header = headers.FindIndex(h => h.ItemID == categoryResource[j].ItemID);
                        if (header < 0)
                            continue;
                        InspectionItem inspItem = new InspectionItem
                        {
                            ReportID = inventoryId,
                            FieldAnswer = categoryResource[j].FieldAnswer,
                            FieldName = categoryResource[j].FieldName,
                            FieldType = categoryResource[j].FieldType,
                            ItemID = itemId + 1 + header,
                            GuidanceNotes = categoryResource[j].GuidanceNotes,
                            FieldOptions = categoryResource[j].FieldOptions
                        };
                        // Items are saved one at a time; an exception partway stops the loop, and
                        // the copies saved before it stay.
                        templateDbService.SaveInspItem(inspItem);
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
        /// This method is use to dispose all the thing from the page so memory can be clear.
        /// </summary>
        public void Dispose()
        {
            // Forces a full collection; no fields are released or reset here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
