/*
 * Lets the user pick where photos should be moved within one inventory, then reports the pick
 * through the Refresh event. OnAppearing chooses a mode: inspection templates list grouped item
 * headers, while other inventories list rooms. Tapping a room either opens its items grouped by
 * section and type, or, for order-0 entries, finds or creates a placeholder invdata record. When a
 * pick succeeds, the popup closes and Refresh is raised with the chosen invdata or
 * InspectionItemHeader as sender and null arguments. Every handler catches exceptions, logs them
 * through FileManager and shows the message through Common.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.MovePhotos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveItemPhotosPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Each popup instance creates its own services; reportService and roomService serve the
        /// room lists and lookups, and alarmsService serves the Alarms entry.
        /// </summary>
        public ReportService reportService;
        public RoomService roomService;
        public SectionItemService sectionItemService;
        public AlarmsService alarmsService;

        /// <summary>
        /// Set once in the constructor, this id scopes every query and is stamped on every record
        /// this popup creates.
        /// </summary>
        public int inventoryId;
        public bool isInspectionTemplate;

        /// <summary>
        /// The sender carries the chosen target: an invdata from the room paths, or an
        /// InspectionItemHeader from template mode. The subscriber has to check its type, because
        /// the EventArgs are always null.
        /// </summary>
        public event EventHandler Refresh;

        /// <summary>
        /// The optional flag decides which list OnAppearing fills; rooms are shown unless it is
        /// true.
        /// </summary>
        public MoveItemPhotosPopup(int inventoryID, bool isInspectionTemplate = false)
        {
            InitializeComponent ();

            reportService = new ReportService();
            roomService = new RoomService();
            sectionItemService = new SectionItemService();
            alarmsService = new AlarmsService();

            this.inventoryId = inventoryID;
            this.isInspectionTemplate = isInspectionTemplate;
        }

        /// <summary>
        /// Runs each time the popup appears, so the list is reloaded from the services rather than
        /// kept from an earlier showing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isInspectionTemplate)
            {
                stkRoomTitle.IsVisible = false;
                GetInspectionItems(inventoryId);
            }
            else
            {
                stkRoomTitle.IsVisible = true;
                GetInvRooms(inventoryId);
            }
        }

        /// <summary>
        /// Closing here raises no Refresh, so the subscriber sees no selection.
        /// </summary>
        private void ClosTap_Tapped(object sender, EventArgs e)
        {
            TheInventoryManager.Utility.PopupService.ClosePopup(); 
        }
        /// <summary>
        /// In Rg.Plugins.Popup, the returned value decides whether a tap outside the popup
        /// dismisses it. Returning false keeps the popup open, leaving the close control as the way
        /// out.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            base.OnBackgroundClicked();

            return false;
        }
        /// <summary>
        /// Clears and hides the room list first, so only the grouped header list can be visible in
        /// template mode.
        /// </summary>
        public void GetInspectionItems(int inventoryId)
        {
            try
            {
                flvRooms.ItemsSource = null;
                flvRooms.IsVisible = false;

                List<InspectionItemHeader> headers = reportService.GetAllInspectionItemHeader(inventoryId);
                if (headers.Count > 0)
                {
                    lstInspectionSectionItems.IsVisible = true;
                    // Sorting before grouping matters: GroupBy keeps the first-appearance order,
                    // so each group stays sorted inside. The groups themselves appear in the order
                    // of their lowest-positioned header. For example, positions 1 in category B, 2
                    // in A and 3 in B give groups B(1,3) then A(2).
                    lstInspectionSectionItems.ItemsSource = headers.OrderBy(x => x.InspectionSectionPosition).GroupBy(x => x.InspectionCategoryName);
                    lstInspectionSectionItems.IsGroupingEnabled = true;
                }
                else
                {
                    // With no headers, the list is emptied and hidden, and nothing else is shown.
                    lstInspectionSectionItems.ItemsSource = null;
                    lstInspectionSectionItems.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, and only its message is shown to the
                // user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Hides the inspection list, then builds the room list: it adds an Alarms entry when alarm
        /// data exists, sorts, drops empty rooms, numbers the rest and sizes the list to fit them.
        /// </summary>
        public void GetInvRooms(int inventoryId)
        {
            try
            {
                lstInspectionSectionItems.ItemsSource = null; 
                lstInspectionSectionItems.IsVisible = false;
                 
                List<invrooms> invroom = reportService.GetAllInvRoomsByInvId(inventoryId);
                if (invroom.Count() > 0)
                {
                    // The Alarms entry is added only when invdata rows exist under that room name.
                    // It gets RoomOrder 0, so it sorts with the other order-0 entries and is
                    // exempt from the empty-room filter below.
                    if (roomService.GetAllInvDataByInvIdRoomName(inventoryId, "Alarms").Count() > 0)
                    {
                        invroom.Add(new invrooms()
                        {
                            InventoryID = this.inventoryId,
                            RoomName = "Alarms",
                            RoomLabel = "Alarms",
                            RoomOrder = 0,
                        });
                    }

                    // OrderBy is a stable sort, so entries with the same RoomOrder keep their
                    // service order, with the appended Alarms entry after any other order-0 rows.
                    invroom = invroom.OrderBy(x => x.RoomOrder).ToList();
                    flvRooms.IsVisible = true;
                    foreach (var item in invroom)
                    {
                        // Counts are looked up by RoomLabel, not RoomName, for every entry,
                        // including the Alarms entry added above.
                        int itemCount = reportService.GetItemCountByInvData(item.InventoryID, item.RoomLabel);
                        // Only rooms with a positive RoomOrder are hidden when empty. Order-0
                        // entries stay listed even at zero items, because tapping them can create
                        // a record.
                        if (itemCount == 0 && item.RoomOrder > 0)
                        {
                            item.isVisible = false;
                            continue;
                        }
                        item.itemCount = Convert.ToString(itemCount);
                    }

                    // Iterates over a ToList snapshot, because removing from invroom while
                    // enumerating it directly would throw InvalidOperationException.
                    foreach (var item in invroom.Where(x => !x.isVisible).ToList())
                    {
                        invroom.Remove(item);
                    }
                    // Numbering runs after the filter so the indexes have no gaps: four rooms with
                    // one removed are numbered 1, 2, 3.
                    int indexNo = 1;
                    invroom.ForEach(x => x.No_Of_Index = indexNo++);
                    flvRooms.ItemsSource = invroom.ToList();
                    // The height is a 50 base plus 65 per row, so three rooms request 50 + 195 =
                    // 245.
                    flvRooms.HeightRequest = 50 + (invroom.Count() * 65);
                }
                else
                {
                    flvRooms.ItemsSource = null;
                    flvRooms.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Handles a room tap in one of three ways: a regular room drills into its items, a plain
        /// order-0 photo room resolves an item id at once, and Meter Cupboard, Key Exchange or
        /// Alarms show a deduplicated list.
        /// </summary>
        private void FlvRooms_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                TheInventoryManager.Domain.Local.invrooms item = this.flvRooms.SelectedItem as TheInventoryManager.Domain.Local.invrooms;

                lblRoomName.Text = item.RoomLabel;
                // A positive RoomOrder marks a regular room, whose items replace the room list
                // inside the same popup.
                if (item.RoomOrder > 0)
                {
                    List<TheInventoryManager.Domain.Local.invdata> invdata = roomService.GetAllRoomsByInventoryId(inventoryId, item.RoomLabel);
                    if (invdata.Count() > 0)
                    {
                        flvRooms.ItemsSource = null;
                        flvRooms.IsVisible = false;
                        stkInvRoomData.IsVisible = true;
                        BindCustomeDesignOnRoom(invdata);
                    }
                    else
                    {
                        // An empty room closes every open popup before the message is shown, so
                        // the user returns to the underlying page.
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            PopupNavigation.PopAllAsync(true);
                        }
                        Common.DisplayInfoMessage("No Items available in this room!");
                    }
                }
                else
                {
                    // Order-0 entries other than the three special labels are treated as property
                    // photo rooms, and the target item is found or created by
                    // GetItemIdonPropertyPhoto.
                    if (item.RoomLabel != "Meter Cupboard" && item.RoomLabel != "Key Exchange" && item.RoomLabel != "Alarms")
                    {
                        var itemId = GetItemIdonPropertyPhoto(item.RoomLabel);
                        // The popup closes before the id is checked, so the failure message below
                        // appears after it is gone.
                        TheInventoryManager.Utility.PopupService.ClosePopup();
                        if (itemId > 0)
                        {
                            // Only the inventory, room names and item_id are set; this object is
                            // just a target descriptor for the Refresh subscriber, and it is not
                            // saved.
                            TheInventoryManager.Domain.Local.invdata inv = new TheInventoryManager.Domain.Local.invdata()
                            {
                                InventoryID = inventoryId,
                                RoomName = item.RoomLabel,
                                RoomLabel = item.RoomLabel,
                                item_id = itemId,
                            };
                            Refresh(inv, null);
                        }
                        else
                        {
                            Common.DisplayInfoMessage("Could not moved photo! Please try again later.");
                        }
                    }
                    else
                    {
                        // The special rooms show one row per distinct key: TypeName for Meter
                        // Cupboard, ItemName for Key Exchange and SectionName for Alarms.
                        List<TheInventoryManager.Domain.Local.invdata> newInvData = new List<TheInventoryManager.Domain.Local.invdata>();
                        List<TheInventoryManager.Domain.Local.invdata> invdata = roomService.GetAllInvDataByInvId(inventoryId, item.RoomLabel);
                        if(invdata.Count > 0)
                        {
                            foreach (var item1 in invdata)
                            {
                                if (item.RoomLabel == "Meter Cupboard")
                                {
                                    // The dedupe uses Contains, which matches substrings. If "Gas
                                    // Meter" is added first, a later "Gas" is skipped, because
                                    // "Gas Meter" contains "Gas".
                                    if (!newInvData.Any(x => x.TypeName.Contains(item1.TypeName)))
                                    {
                                        newInvData.Add(item1);
                                    }
                                }
                                else if (item.RoomLabel == "Key Exchange")
                                {
                                    if (!newInvData.Any(x => x.ItemName.Contains(item1.ItemName)))
                                    {
                                        newInvData.Add(item1);
                                    }
                                }
                                else if (item.RoomLabel == "Alarms")
                                {
                                    if (!newInvData.Any(x => x.SectionName.Contains(item1.SectionName)))
                                    {
                                        newInvData.Add(item1);
                                    }
                                }
                            }

                            // When no rows are found, the room list stays as it was and no message
                            // is shown.
                            if (newInvData.Count > 0)
                            {
                                flvRooms.ItemsSource = null;
                                flvRooms.IsVisible = false;
                                stkInvRoomData.IsVisible = true;
                                BindCustomeDesign(newInvData, item.RoomLabel);
                            }
                        }                        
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
        /// Rebuilds stkInvRoomItems for a regular room: a blue title bar per section, then a framed
        /// block per type holding a header and one tappable row per item. A tap animates the row,
        /// closes the popup and raises Refresh with that row's invdata.
        /// </summary>
        public void BindCustomeDesignOnRoom(List<TheInventoryManager.Domain.Local.invdata> invdatas)
        {
            stkInvRoomItems.Children.Clear();
            foreach (var item in invdatas.GroupBy(x => x.SectionName))
            {
                StackLayout mainStack = new StackLayout 
                { 
                    Margin = new Thickness(0), 
                    Padding = new Thickness(0),
                    Spacing = 5,
                };

                Frame sectionTitleFrame = new Frame
                {
                    Margin = new Thickness(0), 
                    Padding = new Thickness(0), 
                    HeightRequest = 40, 
                    BackgroundColor = Color.FromHex("#004997"),
                    CornerRadius = 0
                };
                Label secLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16, 
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = item.Key,
                    TextColor = Color.White
                };
                sectionTitleFrame.Content = secLabel;
                mainStack.Children.Add(sectionTitleFrame);

                foreach (var a in item.GroupBy(x => x.TypeName))
                {                                       
                    Frame itemListFrame = new Frame { Margin = new Thickness(10), Padding = new Thickness(0) };

                    StackLayout stackCol1 = new StackLayout { IsClippedToBounds = true, Margin = new Thickness(0), Padding = new Thickness(0), Spacing = 5 };
                    Grid grid1 = new Grid()
                    {
                        IsClippedToBounds = true,
                        BackgroundColor = Color.FromHex("#004997"),
                        Padding = new Thickness(0)
                    };
                    grid1.RowDefinitions.Add(new RowDefinition() { Height = 40 });

                    Label btnM1 = new Label
                    {
                        Margin = new Thickness(5, 0, 0, 0),
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 16,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = a.Key,
                        TextColor = Color.White
                    };
                    grid1.Children.Add(btnM1, 0, 0);
                    stackCol1.Children.Add(grid1);

                    // Each row's handler captures its own invItem, because a C# foreach variable
                    // is fresh on each iteration.
                    foreach (var invItem in a.ToList())
                    {
                        Grid grid2 = new Grid
                        {
                            IsClippedToBounds = true,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.WhiteSmoke,
                            Padding = new Thickness(0)
                        };
                        grid2.RowDefinitions.Add(new RowDefinition() { Height = 40 });

                        Label btnM2 = new Label
                        {
                            Margin = new Thickness(5, 0, 0, 0),
                            FontSize = 14,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = invItem.ItemName
                        };

                        grid2.Children.Add(btnM2, 0, 0);
                        stackCol1.Children.Add(grid2);

                        TapGestureRecognizer tgr2 = new TapGestureRecognizer();
                        // The pulse grows the row to 1.1 over 100 ms and back over 100 ms. Both
                        // steps are awaited before the popup closes, so the feedback is visible.
                        tgr2.Tapped += async (s1, e1) => {
                            var selectedItem = (Grid)s1;
                            await selectedItem.ScaleTo(1.1, 100, Easing.Linear);
                            await selectedItem.ScaleTo(1, 100, Easing.Linear);

                            if (invItem != null)
                            {
                                TheInventoryManager.Utility.PopupService.ClosePopup();
                                Refresh(invItem, null);
                            }
                        };

                        grid2.GestureRecognizers.Add(tgr2);
                    }

                    itemListFrame.Content = stackCol1;
                    mainStack.Children.Add(itemListFrame);
                }

                stkInvRoomItems.Children.Add(mainStack);
            }
        }
        /// <summary>
        /// Builds a flat list of tappable rows for Meter Cupboard, Key Exchange or Alarms. Each row
        /// shows the same key the caller deduplicated on.
        /// </summary>
        public void BindCustomeDesign(List<TheInventoryManager.Domain.Local.invdata> invdatas, string roomLabel)
        {
            try
            {
                stkInvRoomItems.Children.Clear();
                foreach (var item in invdatas)
                {
                    Frame itemListFrame = new Frame() { CornerRadius = 5, Margin = new Thickness(0), Padding = new Thickness(0) };

                    Grid grid2 = new Grid
                    {
                        IsClippedToBounds = true,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.WhiteSmoke,
                        Padding = new Thickness(0)
                    };

                    grid2.RowDefinitions.Add(new RowDefinition() { Height = 45 });

                    Label btnM2 = new Label
                    {
                        Margin = new Thickness(7, 0, 0, 0),
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.TypeName,
                        TextColor = Color.Black
                    };


                    // The label starts as TypeName from its initializer and is then replaced with
                    // the field that matches roomLabel.
                    if (roomLabel == "Meter Cupboard")
                    {
                        btnM2.Text = item.TypeName;
                    }
                    else if (roomLabel == "Key Exchange")
                    {
                        btnM2.Text = item.ItemName;
                    }
                    else if (roomLabel == "Alarms")
                    {
                        btnM2.Text = item.SectionName;
                    }

                    grid2.Children.Add(btnM2, 0, 0);

                    TapGestureRecognizer tgr2 = new TapGestureRecognizer();
                    tgr2.Tapped += async (s1, e1) => {
                        var selectedItem = (Grid)s1;
                        await selectedItem.ScaleTo(1.1, 100, Easing.Linear);
                        await selectedItem.ScaleTo(1, 100, Easing.Linear);

                        if (item != null)
                        {
                            int itemId = 0;
                            // Only Alarms rows need an item id resolved at tap time. The id is
                            // written into the row's invdata, so both Refresh and later taps on
                            // the same row see it.
                            if (roomLabel == "Alarms")
                            {
                                itemId = GetItemIdOnAlarmPhotos(item.SectionName);

                                // GetItemIdOnAlarmPhotos returns 0 when it catches an exception,
                                // so 0 is treated as failure and Refresh is not raised.
                                if (itemId == 0)
                                {
                                    TheInventoryManager.Utility.PopupService.ClosePopup();
                                    Common.DisplayInfoMessage("Could not moved photo! Please try again later.");
                                    return;
                                }
                                
                                item.item_id = itemId;
                            }
                            
                            TheInventoryManager.Utility.PopupService.ClosePopup();
                            Refresh(item, null);
                        }
                    };

                    grid2.GestureRecognizers.Add(tgr2);
                    itemListFrame.Content = grid2;
                    stkInvRoomItems.Children.Add(itemListFrame);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Returns the item id of the Photos record for an alarm section, creating the record if it
        /// does not exist yet. For example, if GetItemIdByInvData returns 12, the candidate id is
        /// 13. If IsExistAlarmsData returns 0, a record with item_id 13 is saved and 13 is
        /// returned; if it returns 7, then 7 is returned and nothing is saved.
        /// </summary>
        public int GetItemIdOnAlarmPhotos(string sectionName)
        {
            try
            {
                int? itemId = 0;
                itemId = alarmsService.GetItemIdByInvData(inventoryId);
                itemId = itemId + 1;

                // The result is used as the existing record's item id, with 0 meaning there is no
                // Photos record for this section.
                int? isPhotoExist = alarmsService.IsExistAlarmsData(inventoryId, sectionName, "Photos");
                if(isPhotoExist == 0)
                {
                    // The timestamp is the current local time, formatted with six
                    // fractional-second digits.
                    var invdata = new TheInventoryManager.Domain.Local.invdata()
                    {
                        AdditionalComments = string.Empty,
                        Brand = string.Empty,
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Alarms",
                        Colour = string.Empty,
                        Condition = string.Empty,
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = itemId.GetValueOrDefault(),
                        Notes = string.Empty,
                        SectionName = sectionName,
                        TypeName = "Photos",
                    };

                    alarmsService.SaveInvDataPhoto(invdata);
                }
                else
                {
                    itemId = isPhotoExist;
                }                

                return itemId.Value;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Works like GetItemIdOnAlarmPhotos for property photo rooms, keyed by RoomName and
        /// RoomLabel equal to photoType. With isFCPhoto, the new record gets item_id 0 and is saved
        /// only if no record with item id 0 exists, yet the method still returns the candidate id.
        /// For example, 12 from the service becomes 13. The caller in this popup passes only
        /// photoType.
        /// </summary>
        public int GetItemIdonPropertyPhoto(string photoType, bool isFCPhoto = false)
        {
            try
            {
                int? itemId = 0;
                itemId = reportService.GetItemIdByInventory(inventoryId);
                itemId = itemId + 1;

                // This overload takes photoType and returns the existing item id for that room,
                // with 0 meaning none exists.
                int? isExist = reportService.GetItemIdByInventory(inventoryId, photoType);
                if (isExist == 0)
                {
                    var dbRecord = new TheInventoryManager.Domain.Local.invdata()
                    {
                        AdditionalComments = string.Empty,
                        InventoryID = inventoryId,
                        RoomName = photoType,
                        Colour = string.Empty,
                        Condition = string.Empty,
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        ItemName = "Photo",
                        item_id = isFCPhoto ? 0 : itemId.GetValueOrDefault(),
                        Notes = string.Empty,
                        Qty = 0,
                        RoomLabel = photoType,
                        SectionName = "General",
                        TypeName = "General",
                    };                    

                    if (isFCPhoto)
                    {
                        var fcData = reportService.GetInvData(inventoryId, 0);
                        if (fcData == null)
                        {
                            reportService.SaveInvData(dbRecord);
                        }
                    }
                    else
                    {
                        reportService.SaveInvData(dbRecord);
                    }                        
                }
                else
                {
                    itemId = isExist;
                }

                return itemId.Value;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Only headers with a positive ItemID close the popup and raise Refresh; any other tap
        /// leaves the popup open and does nothing.
        /// </summary>
        private void LstSectionItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                InspectionItemHeader header = this.lstInspectionSectionItems.SelectedItem as InspectionItemHeader;
                if (header != null)
                {
                    if (header.ItemID > 0)
                    {
                        TheInventoryManager.Utility.PopupService.ClosePopup();
                        Refresh(header, null);
                    }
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
