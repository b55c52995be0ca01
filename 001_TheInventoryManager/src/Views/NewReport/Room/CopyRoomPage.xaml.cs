/*
 * Lets the user copy inventory entries of one room. The constructor fills a room picker from
 * RoomService, the Go button loads the source room's inventory rows, and BindItems builds a
 * checklist of those rows grouped by section. State is shared through fields: roomLabels holds the
 * picker's rooms, and invDatas holds the rows on screen, which BindItems may narrow before
 * drawing. Each row checkbox is two-way bound to its invdata object, so ticks are written into the
 * objects held in invDatas. Most methods catch their own errors, log them through FileManager and
 * show the message to the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Extention;
using Xamarin.Essentials;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace TheInventoryManager.Views.NewReport.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyRoomPage : ContentPage, IDisposable
    {
        #region Variables
        /// <summary>
        /// Recreated and rewired in OnAppearing each time the page appears; it is set up to report
        /// progress and accept cancellation.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Service instances are created with the page and live as long as it does; roomService
        /// supplies both the room list and the inventory rows.
        /// </summary>
        RoomService roomService = new RoomService();
        SectionItemService sectionItemService = new SectionItemService();
        /// <summary>
        /// Font family per platform: iOS and Android take a family name, while other platforms take
        /// an asset path followed by '#' and the family inside that file. fontMedium and
        /// fontRegular resolve to the same values on every platform.
        /// </summary>
        string fontMedium = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otfHelveticaRegular.otf#HelveticaNeue MediumCond";
        string fontRegular = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otfHelveticaRegular.otf#HelveticaNeue MediumCond";
        string fontBold = Device.RuntimePlatform == "iOS" ? "Helvetica" : Device.RuntimePlatform == "Android" ? "HelveticaBold" : "/Assets/Fonts/HelveticaBold.otf#HelveticaNeue Condensed";
        int inventoryId;
        string roomLabel;
        string roomName;
        public bool IsLoadingData = false;
        /// <summary>
        /// Rooms offered in the picker; BindItems looks up the picked room here by its RoomLabel to
        /// compare room names.
        /// </summary>
        List<invrooms> roomLabels = new List<invrooms>();
        /// <summary>
        /// Inventory rows of the source room. BindItems may replace this with a filtered list, and
        /// the item checkboxes bind to the objects it holds.
        /// </summary>
        List<invdata> invDatas = new List<invdata>();
        string exceptionResult = string.Empty;
        string exceptionMessage = string.Empty;

        #endregion

        #region Constructor
        /// <summary>
        /// Takes the inventory id plus the label and name of the room being copied. The label
        /// selects which rows are loaded, and BindItems uses the name to filter rows when the
        /// target room has a different name.
        /// </summary>
        public CopyRoomPage(int inventoryId, string roomLabel, string roomName)
        {
            InitializeComponent();
            #region iOS Safe Area Settings


            // Lets iOS content extend under the status bar and notch instead of being inset.
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);

            #endregion
            #region Set Navigation Bar
            // On Windows platforms the native navigation bar and back button are hidden, and the
            // page's own grdNavigationBar is shown in their place.
            if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
            #endregion

            this.inventoryId = inventoryId;
            this.roomLabel = roomLabel;
            this.roomName = roomName;
            #region OnPlatform

            invDatas = new List<invdata>();

            //Android
            if (Device.OS == TargetPlatform.Android)
                btnGo.CornerRadius = 20;

            //iOS
            else if (Device.OS == TargetPlatform.iOS)
                btnGo.CornerRadius = 17;

            //Windows
            else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                btnGo.CornerRadius = 17;
            #endregion
            #region LoadData
            // Fills the room picker before the page is shown; the picker starts with no selection,
            // so Go is refused until the user picks a room.
            GetAllRoomLabelByInvId(this.inventoryId, this.roomLabel);
            BindGIF();
            #endregion
        }
        #endregion

        #region Events
        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblTitle.Text = "Copy Room";
            // With roomLabel "Kitchen 1" the header reads: Copy "Kitchen 1".
            lblRoomLabelName.Text = "Copy \"" + roomLabel + "\"";
            #region Init Background Worker
            // A new worker is built on each appearance and the handlers are attached to that
            // instance, so each return to the page gets a fresh worker instead of stacking
            // handlers on the old one.
            backgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };

            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            #endregion
        }

        /// <summary>
        /// OnDisappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full, blocking collection of all generations whenever the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Animation In
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // Moves the title 500 units right instantly (duration 0), then slides it back to
                // its resting position over 250 ms, so it appears to slide in from the right. Each
                // WhenAll or WhenAny wraps a single task, so each await simply waits for that one
                // animation.
                await Task.WhenAll(lblTitle.TranslateTo(500, 0, 0, Easing.Linear));
                await Task.WhenAny(lblTitle.TranslateTo(0, 0, 250, Easing.Linear));
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, and only its message is shown to the user;
                // every catch on this page follows the same pattern.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// GetAllRoomLabelByInvId
        /// </summary>
        /// <param name="inventoryId"></param>
        public void GetAllRoomLabelByInvId(int inventoryId, string roomLabel)
        {
            try
            {
                roomLabels = new List<invrooms>();
                // The roomLabel argument is passed to the service along with the inventory id. A
                // null result would make Count() throw, and the catch below would handle it.
                roomLabels = roomService.GetAllRoomLabels(inventoryId, roomLabel);
                if (roomLabels.Count() > 0)
                {
                    // The picker shows only RoomLabel strings, so BindItems matches a picked item
                    // back to its invrooms entry by label text; if two rooms share a label, the
                    // first one wins.
                    drpRoomLabel.ItemsSource = roomLabels.Select(x => { return x.RoomLabel; }).ToList();
                    // -1 clears any selection, which btnGo_Clicked treats as nothing chosen.
                    drpRoomLabel.SelectedIndex = -1;
                    lblRoomLabel.Text = "Select Room";
                }
                else { lblRoomLabel.Text = "Select Room"; }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// GetAllInvDataByRoomLabel
        /// </summary>
        /// <param name="inventoryId"></param>
        public void GetAllInvDataByRoomLabel(int inventoryId,string roomLabel)
        {
            try
            {
                // Rows are fetched by the roomLabel argument, which btnGo_Clicked passes as the
                // room being copied, not the room chosen in the picker. The picker choice only
                // affects filtering and messages in BindItems.
                invDatas = roomService.GetAllInvDataByInvId(inventoryId, roomLabel);
                if (invDatas.Count() > 0)
                {
                    #region With CheckedImage
                    // Precomputes each row's check image from its current state before the list is
                    // drawn.
                    foreach (var item in invDatas)
                        item._CheckImage = item.CheckChangeImagItem();
                    #endregion

                    lblNoData.IsVisible = false;                   
                    btnCopy.IsVisible = true;
                    btnCopy1.IsVisible = true;
                    // BindItems reads this.invDatas, which was just assigned above, so the
                    // argument and the field are the same list here.
                    BindItems(invDatas);

                    
                }
                else
                {
                    grdContents.Children.Clear();
                    // SelectedItem is non-null here because btnGo_Clicked returns early when
                    // nothing is selected. For example, with "Bedroom 2" picked the text is "No
                    // Bedroom 2 records available."
                    lblNoData.Text = "No " + drpRoomLabel.SelectedItem.ToString() + " records available.";
                    lblNoData.IsVisible = true;
                    btnCopy.IsVisible = false;
                    btnCopy1.IsVisible = false;
                    stkFooter.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// btnGo Click Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnGo_Clicked(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 both at first and after GetAllRoomLabelByInvId resets the
                // picker.
                if (drpRoomLabel.SelectedIndex == -1)
                {
                    Common.DisplayInfoMessage(ResourceMessage.requiredRoomSelection);
                    return;
                }
                // Disabled before loading, so further taps are ignored for as long as it stays
                // disabled.
                btnGo.IsEnabled = false;
                GetAllInvDataByRoomLabel(inventoryId, roomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Check Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btn_Check(object sender, EventArgs e)
        {
            try
            {
                // Flips imgCheck between checked and unchecked on each tap.
                if (!imgCheck.IsChecked)
                {
                    imgCheck.IsChecked = true;
                }
                else
                {
                    imgCheck.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// BindItems
        /// </summary>
        /// <param name="invDatas"></param>
        public void BindItems(List<invdata> invDatas)
        {
            try
            {
                //Main Canvas
                grdContents.Children.Clear();

                // Maps the picked label back to its invrooms entry. FirstOrDefault gives null when
                // no room has that label, and then no filtering happens.
                invrooms selectedItem = roomLabels.Where(x => x.RoomLabel == drpRoomLabel.SelectedItem.ToString()).FirstOrDefault();
                if (selectedItem != null && selectedItem.RoomName != roomName)
                {
                    // When the target room's name differs from the source room's, rows whose
                    // TypeName contains the source room name are dropped. The field itself is
                    // replaced, so later binding sees only the narrower list. Example: roomName
                    // "Kitchen" removes a row typed "Kitchen Sink" but keeps "Oven"; the match is
                    // case-sensitive.
                    this.invDatas = this.invDatas.Where(x => !x.TypeName.Contains(roomName)).ToList();
                }
                // If filtering removed every row, only the no-data message is shown; the grid was
                // already cleared above.
                if (this.invDatas.Count == 0)
                {
                    lblNoData.Text = "No " + drpRoomLabel.SelectedItem.ToString() + " records available.";
                    lblNoData.IsVisible = true;
                    return;
                }
                // Sorting before grouping puts sections in order of their lowest item_id. For
                // example, rows (3, Kitchen), (1, Hall), (2, Kitchen) give sections Hall, then
                // Kitchen.
                var query1 = from x in this.invDatas
                             orderby x.item_id
                             group x by x.SectionName;

                foreach (var invData in query1)
                {
                    // The footer becomes visible only once there is at least one section to draw.
                    stkFooter.IsVisible = true;

                    #region Canvas

                    // Header row: a single-cell grid with a fixed height of 40 units, holding the
                    // section title and a divider line.
                    Grid grdMain = new Grid()
                    {
                        Margin = 0,
                        Padding = 0,
                        ColumnSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 0,
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition
                            {
                                Height = (40)
                            }
                        }
                    };

                    #endregion

                    #region SectionRow

                    StackLayout grdSection = new StackLayout()
                    {
                        Margin = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal,
                    };

                    // The section checkbox is display-only because it is disabled; it starts
                    // checked when any row in the section has IsSelect set.
                    CheckBox chkBox = new CheckBox()
                    {
                        HeightRequest = 25,
                        WidthRequest = 25,
                        IsEnabled = false,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        IsChecked = invData.Where(x => x.IsSelect).Select(x => x.IsSelect).FirstOrDefault(),
                        Color = Color.FromHex("#004a97"),
                    };

                    // The binding source is the first row in the section whose room_id equals
                    // inventoryId. The two-way binding ties the box to that row's IsSelect
                    // property, not to the _IsSelect property used by the item checkboxes.
                    chkBox.BindingContext = invData.Where(x => x.room_id == inventoryId).FirstOrDefault();
                    chkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelect", BindingMode.TwoWay, null, null));

                    Label lblBox = new Label()
                    {
                        Margin = 0,
                        FontFamily = fontBold,
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        Text = invData.Key,
                        TextColor = Color.FromHex("#004a97"),
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    TapGestureRecognizer tgbLabel = new TapGestureRecognizer()
                    {
                        NumberOfTapsRequired = 1,
                    };
                    grdSection.GestureRecognizers.Add(tgbLabel);

                    grdSection.Children.Add(chkBox);
                    grdSection.Children.Add(lblBox);

                    // Placed in the same cell as the title with EndAndExpand, so it draws as a
                    // separator under the header.
                    BoxView _lineBox = new BoxView()
                    {
                        HeightRequest = 1,
                        Margin = new Thickness(0, 10, 0, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Color = Color.LightGray,
                    };
                    grdMain.Children.Add(grdSection, 0, 0);
                    grdMain.Children.Add(_lineBox, 0, 0);
                    grdContents.Children.Add(grdMain);

                    #endregion

                    #region ItemRow
                    // Rows are picked from this.invDatas by section name instead of taken from the
                    // sorted group, so within a section they follow the list's order, not item_id.
                    foreach (var item in this.invDatas.Where(x => x.SectionName == invData.Key).ToList())
                    {
                        #region Canvas

                        // Two equal star columns: the checkbox and TypeName on the left, ItemName
                        // on the right. ClassId tags every row with its section name, for example
                        // "grdKitchen".
                        Grid grdMain1 = new Grid()
                        {
                            Margin = 0,
                            Padding = 0,
                            ClassId = "grd" + invData.Key,
                            ColumnSpacing = 5,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            RowSpacing = 0,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition { Height = GridLength.Auto }

                            },
                            ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition { Width = GridLength.Star},
                                new ColumnDefinition { Width = GridLength.Star}

                            }
                        };

                        #endregion

                        #region StackMain

                        StackLayout grdColumn1 = new StackLayout()
                        {
                            Margin = 0,
                            Padding = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Orientation = StackOrientation.Horizontal,
                            Spacing=5
                        };

                        // Starts from the row's _IsSelect. Through the two-way binding below, each
                        // tick is written back to that same property on the invdata object.
                        CheckBox chkBoxItem = new CheckBox()
                        {
                            HeightRequest = 25,
                            WidthRequest = 25,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            IsChecked = item._IsSelect,
                            Color = Color.Black,
                        };
                        // Refreshes the row's check image again as the row is drawn.
                        item._CheckImage = item.CheckChangeImagItem();

                        chkBoxItem.BindingContext = item;
                        chkBoxItem.SetBinding(CheckBox.IsCheckedProperty, new Binding("_IsSelect", BindingMode.TwoWay, null, null));

                        Label lblTypeName = new Label()
                        {
                            Margin = 0,
                            FontFamily = fontMedium,
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Text = item.TypeName,
                            TextColor = Color.Black,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        TapGestureRecognizer tgbLabelSec = new TapGestureRecognizer()
                        {
                            NumberOfTapsRequired = 1,
                        };
                        grdColumn1.GestureRecognizers.Add(tgbLabelSec);

                        grdColumn1.Children.Add(chkBoxItem);
                        grdColumn1.Children.Add(lblTypeName);

                        grdMain1.Children.Add(grdColumn1);

                        #endregion

                        #region StackMain

                        Label lblItemName = new Label()
                        {
                            Margin = 0,
                            FontFamily = fontMedium,
                            FontSize = 14,
                            TextColor = Color.Black,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = item.ItemName,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        #endregion

                        grdMain1.Children.Add(grdColumn1, 0, 0);
                        grdMain1.Children.Add(lblItemName, 1, 0);
                        // Item rows are appended to grdContents right after their section's header
                        // row.
                        grdContents.Children.Add(grdMain1);
                    }


                    #endregion

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
