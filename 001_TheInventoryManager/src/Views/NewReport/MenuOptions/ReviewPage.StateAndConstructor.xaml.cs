/*
 * Holds the review page's controls and state and connects the page to a ReviewViewModel that loads
 * one room's entries. The constructor stores the report's identifiers, creates the view model with
 * a reference back to this page and makes it the binding context. Each time the page appears, the
 * view model reloads rooms and entries and calls back into ShowItems or the cleaning and
 * maintenance builder to draw them. OnAppearing then copies the view model's room label, flags and
 * message onto the controls.
 */
using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    /// <summary>
    /// The page's state and constructor; its elements are built in code by ReviewPage.PageElements.
    /// </summary>
    public partial class ReviewPage : ContentPage, IDisposable
    {
        Label lblTitle, lblTitlebarText, lblDelete, lblClose, lblRoomLabel, lblNoRecords;
        StackLayout btnAddItems, btnAddItems1, btnDeleteItem, btnClose, stViews;
        Grid grdNavigationBar, mainContent;
        Frame frmRoomLabel;
        ExtRoundPicker drpRoomLabel;
        ScrollView scrollContent;
        WebView loading;

        string fontMedium = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otfHelveticaRegular.otf#HelveticaNeue MediumCond";
        string fontRegular = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otfHelveticaRegular.otf#HelveticaNeue MediumCond";
        string fontBold = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaBold" : "/Assets/Fonts/HelveticaBold.otf#HelveticaNeue Condensed";

        int inventoryId;
        int accountNo;
        bool isExported;
        string type;
        string reportLayout;
        string roomName;
        Point itemScroolPosition;
        List<invdata> invDatas;
        ReportService reportService = new ReportService();
        RoomService roomService = new RoomService();
        ActionService actionService = new ActionService();
        SectionItemService sectionItemService = new SectionItemService();
        public ReviewViewModel reviewViewModel;

        public ReviewPage(int inventoryId, string roomLabel, bool isExported, string type, string reportLayout, int accountNo)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.isExported = isExported;
            this.type = type;
            this.reportLayout = reportLayout;
            this.accountNo = accountNo;
            // roomLabel seeds the first load; an empty value makes the view model pick the
            // report's first room.
            reviewViewModel = new ReviewViewModel(this) { roomLabel = roomLabel };
            BindingContext = reviewViewModel;
            bindGIF();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebuilt on every return, so items added or edited on AddItemPage show at once.
            reviewViewModel.GetRoomLabelByInvId(inventoryId, reviewViewModel.roomLabel, reviewViewModel.itemScroolPosition);
            // invRooms, roomLabel and the flags below hold their new values only after the reload,
            // so these lines must follow that call.
            drpRoomLabel.ItemsSource = reviewViewModel.invRooms;
            drpRoomLabel.SelectedItem = reviewViewModel.roomLabel;
            lblRoomLabel.Text = reviewViewModel.roomLabel;
            // The two pseudo-rooms that the view model builds from cleaning and maintenance
            // entries get no add-item buttons; every real room does.
            btnAddItems.IsVisible = btnAddItems1.IsVisible = reviewViewModel.roomLabel != "Cleaning Schedule" && reviewViewModel.roomLabel != "Maintenance";
            lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
            lblNoRecords.Text = reviewViewModel.lblNoRecords;
            btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
            roomName = reviewViewModel.roomName;
        }

        /// <summary>
        /// The picker stays hidden; rooms are chosen through btnRoomLabel_Clicked, as on CopyRoomPage.
        /// </summary>
        void drpRoomLabel_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds the item list of a room (ShowData) in place of the one shown.
        /// </summary>
        internal void ShowItems(List<invdata> items)
        {
            // Cleared first so a new room's items replace the old ones rather than being added
            // below them; invDatas keeps the list last drawn.
            stViews.Children.Clear();
            invDatas = items;
            ShowData(items);
        }
    }
}
