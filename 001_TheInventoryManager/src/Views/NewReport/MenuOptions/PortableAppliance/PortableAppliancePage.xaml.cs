/*
 * Shows the portable appliance items of one inventory grouped by room, and opens an item editor
 * when a row is tapped. The constructor stores the report context, and each time the page appears
 * BindInvDatas shows a loading dialog while GetInvDatas loads items and rooms from ReportService.
 * GetInvDatas gives each item its room's display order, groups the items by room label and passes
 * the groups to BindCustomDesign, which rebuilds the stkInvRoomItems layout from scratch. If there
 * are no items the page pops itself instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.PortableAppliance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PortableAppliancePage : ContentPage
    {
        public RoomService roomService;
        public ReportService reportService;
        public List<invdata> invDatas;
        public int inventoryID;
        public bool isExportedReport;
        public string type;
        public string reportLayout;
        public int accountNumber;
        /// <summary>
        /// Stores the report context that is later passed on to ReviewPage and AddItemPage. On
        /// Windows and WinPhone the native navigation bar is hidden and grdNavigationBar is shown,
        /// and its back tap goes to BackTap_Tapped.
        /// </summary>
        public PortableAppliancePage(int inventoryId, bool isExported, string type, string reportlayout, int accountno)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Orientation.Unspecified);
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
            invDatas = new List<invdata>();
            roomService = new RoomService();
            reportService = new ReportService();
            inventoryID = inventoryId;
            isExportedReport = isExported;
            this.type = type;
            this.reportLayout = reportlayout;
            this.accountNumber = accountno;
        }

        /// <summary>
        /// Back handler for the custom navigation bar; the pop is not awaited.
        /// </summary>
        private void BackTap_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from AddItemPage reloads the data and
            // rebuilds the list with any changes.
            BindInvDatas();
        }

        /// <summary>
        /// Declared async void so OnAppearing can start it without awaiting; the loading dialog
        /// stays up until GetInvDatas has returned.
        /// </summary>
        public async void BindInvDatas()
        {
            UserDialogs.Instance.ShowLoading("Loading..");
            // The short pause lets the loading dialog render before the service calls in
            // GetInvDatas, which are not awaited, occupy the thread.
            await Task.Delay(200);
            await GetInvDatas();
            UserDialogs.Instance.HideLoading();
        }

        public async Task GetInvDatas()
        {
            try
            {
                List<string> RoomLabels = new List<string>();
                invDatas = reportService.GetInvDataForPortableAppliance(inventoryID);
                var allInvRooms = reportService.GetAllInvRoomsByInvId(inventoryID);
                if (invDatas != null && invDatas.Count > 0)
                {
                    // Sorting by item_id here matters because the later OrderBy on RoomOrder is a
                    // stable sort, so items within one room keep ascending item_id order.
                    invDatas = invDatas.OrderBy(x => x.item_id).ToList();
                    foreach (var item in invDatas)
                    {
                        if (!RoomLabels.Contains(item.RoomLabel))
                        {
                            RoomLabels.Add(item.RoomLabel);
                        }
                    }
                    // The join on InventoryID pairs each item with every room of the inventory,
                    // and the Where keeps only the pair whose room label matches, so each item
                    // picks up its own room's RoomOrder. For example, an item labelled R2 against
                    // rooms R1 (order 1) and R2 (order 2) yields two pairs, and only the R2 pair
                    // survives with RoomOrder 2. Items whose label matches no room are dropped,
                    // and a room with a null RoomOrder is treated as 0 and sorts first.
                    var _invDatas = (from inv in invDatas
                                     join invrms in allInvRooms
                                     on inv.InventoryID equals invrms.InventoryID
                                     select new { inv, invrms })
                                   .Where(a => a.inv.InventoryID == inventoryID && a.inv.RoomLabel == a.invrms.RoomLabel)
                                   .Select(a => new invdata
                                   {
                                       item_id = a.inv.item_id,
                                       ItemName = a.inv.ItemName,
                                       Condition = a.inv.Condition,
                                       AdditionalComments = a.inv.AdditionalComments,
                                       Brand = a.inv.Brand,
                                       Colour = a.inv.Colour,
                                       Notes = a.inv.Notes,
                                       Qty = a.inv.Qty,
                                       RoomLabel = a.inv.RoomLabel,
                                       RoomName = a.inv.RoomName,
                                       SectionName = a.inv.SectionName,
                                       TypeName = a.inv.TypeName,
                                       RoomOrder = a.invrms.RoomOrder ?? 0,
                                       IsPortableAppliance = a.inv.IsPortableAppliance
                                   })
                                        .Distinct()
                                        .OrderBy(x => x.RoomOrder)
                                        .ToList();
                    // GroupBy keeps groups in order of first appearance, so rooms come out by
                    // RoomOrder and each group's items keep their sorted order; the group key is
                    // the room label shown as the header.
                    var _grouped_invDatas = _invDatas.OrderBy(x => x.RoomOrder).GroupBy(x => x.RoomLabel).ToList();


                    BindCustomDesign(_grouped_invDatas);
                }
                else
                {
                    // With nothing to show, the page closes itself rather than rendering an empty
                    // list; the pop is not awaited.
                    Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                // Failures are appended to the log file and shown to the user, and are not
                // rethrown.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// For each room group, builds a block holding a blue header bar with the room label,
        /// followed by a frame listing one tappable row per item. Clearing stkInvRoomItems first
        /// keeps repeated appearances from stacking duplicate blocks.
        /// </summary>
        public void BindCustomDesign(List<IGrouping<string, invdata>> invDatas)
        {
            stkInvRoomItems.Children.Clear();
            foreach (var sectionItem in invDatas)
            {
                StackLayout stk_Room = new StackLayout()
                {
                    Margin = 0,
                    Padding = 0,
                    Spacing = 5
                };
                Frame frameTitle = new Frame()
                {
                    Margin = 0,
                    Padding = 0,
                    HeightRequest = 40,
                    BackgroundColor = Color.FromHex("#004997"),
                    CornerRadius = 0,
                };

                Label lblText = new Label()
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                    VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    Text = sectionItem.Key,
                    TextColor = Color.White
                };
                frameTitle.Content = lblText;
                stk_Room.Children.Add(frameTitle);
                var getItems = sectionItem.ToList();
                if (getItems.Count > 0)
                {
                    Frame frame = new Frame()
                    {
                        Margin = 10,
                        Padding = 0,
                        BorderColor = Color.Transparent,
                        BackgroundColor = Color.Transparent
                    };
                    StackLayout stk_Items = new StackLayout()
                    {
                        IsClippedToBounds = true,
                        Margin = 0,
                        Padding = 0,
                        Spacing = 5,
                        BackgroundColor = Color.Transparent
                    };
                    foreach (var invItem in getItems)
                    {
                        // One 40-unit row per item; the tap gesture is attached to this grid, so
                        // the handler's sender is the grid itself.
                        Grid grd_row_header = new Grid()
                        {
                            IsClippedToBounds = true,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.WhiteSmoke,
                            Padding = 0
                        };
                        grd_row_header.RowDefinitions.Add(new RowDefinition { Height = 40 });

                        Label lbltitle = new Label
                        {
                            Margin = new Thickness(5, 0, 0, 0),
                            FontSize = 14,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                            VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                            Text = invItem.Description,
                            TextColor = Color.Black
                        };

                        grd_row_header.Children.Add(lbltitle, 0, 0);
                        TapGestureRecognizer tpg = new TapGestureRecognizer();
                        // The handler captures this iteration's invItem and sectionItem, because
                        // C# gives each foreach iteration a fresh variable, so each row opens its
                        // own item.
                        tpg.Tapped += async (s1, e1) =>
                        {
                            var selectedItem = (Grid)s1;
                            // Scales the row up and back over two 100 ms steps as tap feedback,
                            // and navigation waits until the animation ends.
                            await selectedItem.ScaleTo(1.1, 100, Easing.Linear);
                            await selectedItem.ScaleTo(1.0, 100, Easing.Linear);
                            if (invItem != null)
                            {
                                // The ReviewPage for the room is built only to obtain its
                                // reviewViewModel and is never pushed; if that model is null, the
                                // tap does nothing further.
                                var _inspObj = new ReviewPage(inventoryID, sectionItem.Key, isExportedReport, type, reportLayout, accountNumber);
                                if (_inspObj.reviewViewModel != null)
                                {
                                    // Opens the item editor with the room label from the group
                                    // key, plus the item's room name, id, section and type, and
                                    // the review view model obtained just above.
                                    await Navigation.PushAsync(new AddItemPage(inventoryID, sectionItem.Key, invItem.RoomName, invItem.item_id, isExportedReport, type, reportLayout, accountNumber, true, invItem.SectionName, invItem.TypeName, _inspObj.reviewViewModel));

                                }
                            }

                           
                        };
                        grd_row_header.GestureRecognizers.Add(tpg);
                        stk_Items.Children.Add(grd_row_header);
                    }

                    frame.Content = stk_Items;
                    stk_Room.Children.Add(frame);
                    // The room block is added to the page only after all of its item rows are in
                    // place.
                    stkInvRoomItems.Children.Add(stk_Room);
                }
            }
        }
    }
}
