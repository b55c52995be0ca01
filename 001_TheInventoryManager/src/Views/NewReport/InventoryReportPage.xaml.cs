/*
 * Shows one inventory report: a header with title, address, photo count and status, and below it
 * either a numbered room list or the inspection items of one category, chosen by the report's job
 * type. OnAppearing loads the header first through GetInventoryData, because that call sets
 * reportType, which then picks GetTemplateData (inspection-style reports) or GetInvRooms (all
 * others). The fetched address, room list, categories and item headers are kept in fields shared
 * by these loaders. Every handler logs exceptions with FileManager.SaveLog and shows the message
 * through Common.DisplayErrorMessage instead of rethrowing. Leaving the page goes through
 * NavigateTo, which replaces the master-detail Detail rather than popping the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dropbox.Api;
using Plugin.Media;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Plugin.LatestVersion;

using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Resource;
using TheInventoryManager.Views.Dashboard;
using TheInventoryManager.Domain.Local;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryReportPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Only stores the report identity and options in fields; nothing is loaded until
        /// OnAppearing.
        /// </summary>
        public InventoryReportPage(int inventoryId, string type,int accountNo, string reportLayout,bool isExported)
        {
            InitializeComponent();
            // The inspection item rows (tap opens the item, its "..." menu renames or deletes it) are built by CreateItemTemplate (.7).
            flvHeaderItems.ItemTemplate = CreateItemTemplate();

			// Turns off the iOS safe-area insets for this page, so the layout is not padded away
			// from the screen edges.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Utility.Orientation.Unspecified);

            // On Windows platforms the system navigation bar and back button are hidden, and
            // grdNavigationBar from the XAML takes their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }

            this.inventoryId = inventoryId;
            this.accountNo = accountNo;
            this.type = type;
            this.reportLayout = reportLayout;
            this.isExported = isExported;

            // The lists start empty, so they are never null before the first load replaces them.
            invRooms = new List<invrooms>();
            inspectionItemHeaders = new List<InspectionItemHeader>();
            categoryNames = new List<InspectionItemHeader>();
        }

        private int inventoryId;
        private int accountNo;
        /// <summary>
        /// Filled from the address record's JobType in GetInventoryData; it is separate from the
        /// type value passed to the constructor.
        /// </summary>
        private string reportType;
        private string type;
        private string reportLayout;
        private bool isExported;
        private bool isFixFloEnabled;

        private List<string> menuItems;
        private List<InspectionItemHeader> categoryNames;
        private List<invrooms> invRooms;
        private List<InspectionItemHeader> inspectionItemHeaders;
        /// <summary>
        /// Index into categoryNames that picks the category GetTemplateData shows; 0 selects the
        /// first, and it must stay below the category count.
        /// </summary>
        private int itemPossition;
        private byte[] videoBytes;
        private string fileExtension;
        private string filePath;

        private address mAddress;

        /// <summary>
        /// Each page instance creates its own set of service objects.
        /// </summary>
        ReportService reportService = new ReportService();
        SectionItemService sectionItemService = new SectionItemService();
        ActionService actionService = new ActionService();
        RoomService roomService = new RoomService();
        SettingsService settingsService = new SettingsService();
        AlarmsService alarmsService = new AlarmsService();

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Re-enables the bottom menu grids every time the page appears.
                lblTitle.Text = "The Inventory Manager";
                grdAddRoom.IsEnabled = true;
                grdReview.IsEnabled = true;
                grdExport.IsEnabled = true;
                grdAddItems.IsEnabled = true;

                // The loaders set control properties, so they run on the main thread.
                // GetInventoryData must come first because the branch below reads the reportType
                // it sets. For example, JobType "Inspection" shows categories and Add Items, while
                // any other type shows rooms and Add Room.
                Device.BeginInvokeOnMainThread(() => {
                    GetInventoryData(inventoryId);

                    if (reportType == "Legionella Risk Assessment" || reportType == "Inspection")
                    {
                        GetTemplateData(inventoryId);
                        grdAddRoom.IsVisible = false;
                        grdAddItems.IsVisible = true;
                    }
                    else
                    {
                        GetInvRooms(inventoryId);
                        grdAddRoom.IsVisible = true;
                        grdAddItems.IsVisible = false;
                    }
                });
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
            finally
            {
                // Hides any loading indicator still showing; the queued loaders also hide it when
                // they finish.
                UserDialogs.Instance.HideLoading();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a blocking collection of every generation each time the page leaves view.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Back goes to a fresh dashboard placed as the new Detail instead of popping this page.
        /// Returning true marks the press as handled; on an exception, false lets the platform
        /// handle it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                NavigateTo(new DashboardPage(accountNo));
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
                return false;
            }
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Landscape gets wider side padding. For example, 800×480 gives 20 left and right and
            // 10 top and bottom, while portrait gets 10 on every side.
            if (width > height)
                slInvHeader.Padding = new Thickness(20, 10, 20, 10);
            else
                slInvHeader.Padding = 10;
        }

        public async void AnnimationIn()
        {
            try
            {
                // A duration of 0 moves the title 500 to the right and the menu 500 down at once,
                // ready to slide back in.
                var taskTitle = lblTitle.TranslateTo(500, 0, 0, Easing.Linear);
                var taskMenu = grdBottomMenus.TranslateTo(0, 500, 0, Easing.Linear);

                await Task.WhenAll(taskTitle, taskMenu);

                // WhenAny finishes when the 250 ms title slide ends, while the 500 ms menu slide
                // keeps running.
                await Task.WhenAny(lblTitle.TranslateTo(0, 0, 250, Easing.Linear), grdBottomMenus.TranslateTo(0, 0, 500, Easing.Linear));
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);

                return;
            }
        }

        public void GetInventoryData(int inventoryId)
        {
            try
            {
                // A null record sends the user back to the dashboard further down, in the else
                // branch.
                mAddress = reportService.GetInventoryData(inventoryId);

                int photoCount = reportService.GetInvPhotoCount(inventoryId);

                if (mAddress != null)
                {
                    reportType = mAddress.JobType;

                    // The header prefers ReportTitle and falls back to JobType. For example, an
                    // empty ReportTitle, JobType "Inspection" and displayReportId 42 give
                    // "Inspection - 42".
                    string mHeader = string.Empty;

                    if (!string.IsNullOrEmpty(mAddress.ReportTitle))
                    {
                        mHeader = mAddress.ReportTitle.Trim();
                    }
                    else
                    {
                        mHeader = mAddress.JobType.Trim();
                    }

                    lblCheckInId.Text = mHeader + " - " + mAddress.displayReportId;
                    lblAddress.Text = mAddress.Addr1.Trim();

                    if (mAddress.Addr2 != null)
                    {
                        lblAddress.Text += " " + mAddress.Addr2.Trim();
                    }

                    // Caps the joined address at 80 characters; anything longer is cut with no
                    // ellipsis.
                    lblAddress.Text = (lblAddress.Text.Length > 80) ? lblAddress.Text.Substring(0, 80) : lblAddress.Text;

                    lblCountPhoto.Text = Convert.ToString(photoCount);

                    // Completed takes precedence, so a report that is both completed and exported
                    // shows "Completed".
                    if (mAddress.Completed)
                    {
                        lblStatus.Text = "Completed";
                    }
                    else if (mAddress.Exported)
                    {
                        lblStatus.Text = "Exported";
                    }
                    else
                    {
                        lblStatus.Text = "Not Exported";
                    }
                }
                else
                {
                    NavigateTo(new DashboardPage(accountNo));
                }
            }
            catch (Exception mExc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + mExc.ToString());
                Common.DisplayErrorMessage(mExc.Message);

                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void GetInvRooms(int inventoryId)
        {
            try
            {
                // Replaces the field with the fetched list, which the visible-room filtering below
                // edits in place.
                invRooms = reportService.GetInvRoomsByInvId(inventoryId);

                if (invRooms.Count() > 0)
                {
                    foreach (var Item in invRooms)
                    {
                        // Each room's item count is looked up by its inventory ID and room label
                        // and stored as text for display.
                        Item.itemCount = Convert.ToString(reportService.GetItemCountByInvData(Item.InventoryID, Item.RoomLabel));
                    }

                    // Iterates a ToList copy, because removing from invRooms while enumerating it
                    // directly would throw InvalidOperationException.
                    foreach (var node in invRooms.Where(x => !x.isVisible).ToList())
                    {
                        invRooms.Remove(node);
                    }

                    // Numbers the remaining rooms from 1. For example, visible A, hidden B and
                    // visible C become A=1 and C=2.
                    int indexNo = 1;
                    invRooms.ForEach(x => x.No_Of_Index = indexNo++);

                    flvRooms.ItemsSource = invRooms.ToList();

                    grdTemplate.IsVisible = false;

                    if (invRooms.Where(x => x.isVisible).Count() == 0)
                    {
                        slNoRecords.IsVisible = true;
                    }
                    else
                    {
                        slNoRecords.IsVisible = false;
                    }
                }
                else
                {
                    // With no rooms at all, the list is cleared and the no-room message is shown.
                    flvRooms.ItemsSource = null;
                    grdTemplate.IsVisible = false;
                    slNoRecords.IsVisible = true;
                    lblNoRooms.Text = ResourceMessage.noRoomFound;
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        public void GetTemplateData(int inventoryId)
        {
            try
            {
                // Loads every inspection category of the report; the item rows come from the
                // category at itemPossition.
                List<InspectionItemHeader> existingCategoryName = reportService.GetAllInspItemHeader(inventoryId);

                if (existingCategoryName.Count() > 0)
                {
                    categoryNames = existingCategoryName.ToList();

                    // The label text is also the category name used to query that category's
                    // items.
                    lblCategoryName.Text = categoryNames[itemPossition].InspectionCategoryName.ToString();
                    GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                    grdTemplate.IsVisible = true;

                    lblNoRooms.IsVisible = false;
                }
                else
                {
                    // With no categories, the item list is cleared and the no-category message is
                    // shown in a smaller font.
                    flvHeaderItems.ItemsSource = null;
                    grdTemplate.IsVisible = true;
                    lblNoRooms.IsVisible = true;

                    lblCategoryName.FontSize = 12;
                    lblCategoryName.Text = ResourceMessage.noCategory;
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);

                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void GetHeaderByCategoryName(int inventoryId, string categoryName)
        {
            try
            {
                // If the query returns nothing, the list keeps its previous ItemsSource.
                inspectionItemHeaders = reportService.GetItemHeaderByCategoryName(inventoryId, categoryName);

                if (inspectionItemHeaders.Count() > 0)
                {
                    foreach (InspectionItemHeader checkedHeader in inspectionItemHeaders)
                    {
                        checkedHeader._CheckImage = checkedHeader.CheckChangeImage();
                        // The null-conditional gives a null comment when no answer is stored for
                        // the item.
                        checkedHeader.DisplayComment = sectionItemService.GetAnswerByItemId(inventoryId, checkedHeader.ItemID)?.FieldAnswer;
                    }

                    flvHeaderItems.ItemsSource = inspectionItemHeaders.ToList();
                    // The list height is set explicitly at 50 plus 55 per row; for example, 4
                    // items give 270.
                    flvHeaderItems.HeightRequest = 50 + inspectionItemHeaders.Count() * 55;
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        private async void btnAddNew_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Pulses the button to 1.1× and back, 100 ms each way, before opening the template
                // page.
                await btnAddNew.ScaleTo(1.1,100,Easing.Linear);
                await btnAddNew.ScaleTo(1, 100, Easing.Linear);

                Navigation.PushAsync(new TemplateTabbedPage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Wraps the page in a new blue NavigationPage and makes it the Detail, so the previous
        /// navigation stack is dropped.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {

                Common.MasterPage.Detail = new NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),                      
                    BarTextColor = Color.White
                };
                Common.MasterPage.IsGestureEnabled = true;

                // Windows platforms hide the system bar on the target page, matching the custom
                // bar this page uses there.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        private void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pushes the search page onto the current navigation stack for the same account.
                Navigation.PushAsync(new TheInventoryManager.Views.SearchReport.SearchReportPage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
