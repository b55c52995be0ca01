/*
 * Builds the copy-room page's whole layout in code. It sets a title view on the navigation bar,
 * then adds a vertical stack holding a hidden in-page toolbar and a four-row grid: a header with
 * the room selector and Next button, a room-items area with option checkboxes and copy buttons, a
 * bottom footer, and a dim overlay spanning every row. Fields keep references to the controls so
 * the rest of the class can reach them. Static helpers share the styling, wire single taps and
 * pick fonts per platform.
 */
using System;
using TheInventoryManager.Extention;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.Room
{
    /// <summary>
    /// The page's elements, built in code (moved from the other app's CopyRoomPage, CopyRoomPage.ForeignVersion.xaml.cs).
    /// </summary>
    public partial class CopyRoomPage : ContentPage
    {
        private static readonly Color AccentColor = Color.FromHex("#004A97");
        private static readonly Color OptionColor = Color.FromHex("#0274BE");

        private Label lblTitle;
        private Grid grdNavigationBar;
        private Label lblTitlebarText;
        private StackLayout btnCopy1;
        private StackLayout stkHeader;
        private Label lblRoomLabelName;
        private Frame frmRoomLabel;
        private Label lblRoomLabel;
        private ExtRoundPicker drpRoomLabel;
        private Button btnNext;
        private Grid grdRoomItems;
        private Label lblCopyRoomsTitle;
        private StackLayout grdContents;
        private StackLayout stkFooter;
        private CheckBox chkCondition;
        private CheckBox chkExtend;
        private CheckBox imgCheck;
        private Button btnCopy;
        private Button btnGo;
        private Label lblNoData;
        private Grid grdFooter;
        private Button btnCopy11;
        private Grid grdContent;
        private WebView loading;

        /// <summary>
        /// Every field below is null until this method runs. The room frame gets a 1-unit accent
        /// border by nesting a white frame with Margin 1 inside an accent-coloured frame. The
        /// overlay uses the integer FromRgba overload, so an alpha of 166 out of 255 gives roughly
        /// 65% black.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            var titleBar = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblTitle = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Copy Room",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Device.RuntimePlatform == Device.UWP ? Color.Black : Color.White,
                FontFamily = PlatformFont("HelveticaBold")
            };
            Grid.SetColumn(lblTitle, 0);
            titleBar.Children.Add(lblTitle);

            var titleActions = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(titleActions, 1);

            var titleCopy = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(titleCopy, 2);
            AddTap(titleCopy, btnCopy_Clicked);
            titleCopy.Children.Add(new Image
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "iconCopy.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 20
            });
            titleCopy.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Copy",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = PlatformFont("HelveticaRegular")
            });
            titleActions.Children.Add(titleCopy);
            titleBar.Children.Add(titleActions);
            NavigationPage.SetTitleView(this, titleBar);

            var pageLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            grdNavigationBar = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var toolbarImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(toolbarImage, 0);
            Grid.SetColumn(toolbarImage, 0);
            Grid.SetColumnSpan(toolbarImage, 3);
            grdNavigationBar.Children.Add(toolbarImage);

            var backButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(backButton, 0);
            Grid.SetColumn(backButton, 0);
            AddTap(backButton, btnBack_Clicked);
            backButton.Children.Add(new Image
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            });
            grdNavigationBar.Children.Add(backButton);

            lblTitlebarText = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Copy Room",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = PlatformFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            grdNavigationBar.Children.Add(lblTitlebarText);

            btnCopy1 = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(btnCopy1, 0);
            Grid.SetColumn(btnCopy1, 2);
            AddTap(btnCopy1, btnCopy_Clicked);
            btnCopy1.Children.Add(new Image
            {
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "iconCopy.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 24
            });
            btnCopy1.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Copy",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = PlatformFont("HelveticaRegular")
            });
            grdNavigationBar.Children.Add(btnCopy1);
            pageLayout.Children.Add(grdNavigationBar);

            var mainGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            stkHeader = new StackLayout
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkHeader, 0);

            lblRoomLabelName = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            stkHeader.Children.Add(lblRoomLabelName);

            stkHeader.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "to",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            });

            frmRoomLabel = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = AccentColor,
                CornerRadius = 5,
                HasShadow = false,
                HeightRequest = 40
            };
            var roomLabelInner = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HasShadow = false
            };
            var roomLabelGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            roomLabelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            roomLabelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            roomLabelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            AddTap(roomLabelGrid, ClkRoom_On_Click);

            lblRoomLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            Grid.SetColumn(lblRoomLabel, 0);
            Grid.SetColumnSpan(lblRoomLabel, 3);
            roomLabelGrid.Children.Add(lblRoomLabel);

            drpRoomLabel = new ExtRoundPicker
            {
                Title = "Select Room",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            drpRoomLabel.SetValue(ExtRoundPicker.ImageProperty, "icondropdown");
            drpRoomLabel.SelectedIndexChanged += drpRoomLabel_SelectedIndexChanged;
            roomLabelGrid.Children.Add(drpRoomLabel);

            var dropdownImage = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "icondropdown.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 20,
                IsVisible = Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == "WinPhone"
            };
            Grid.SetColumn(dropdownImage, 2);
            roomLabelGrid.Children.Add(dropdownImage);

            roomLabelInner.Content = roomLabelGrid;
            frmRoomLabel.Content = roomLabelInner;
            stkHeader.Children.Add(frmRoomLabel);

            btnNext = new Button
            {
                Padding = new Thickness(0),
                BackgroundColor = AccentColor,
                CornerRadius = 20,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false,
                Text = "Next",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnNext.Clicked += BtnNext_Clicked;
            stkHeader.Children.Add(btnNext);
            mainGrid.Children.Add(stkHeader);

            grdRoomItems = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                RowSpacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdRoomItems, 2);
            grdRoomItems.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdRoomItems.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grdRoomItems.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var roomItemsHeaderImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 40,
                Source = "icon_ToolbarDark.png"
            };
            Grid.SetRow(roomItemsHeaderImage, 0);
            grdRoomItems.Children.Add(roomItemsHeaderImage);

            lblCopyRoomsTitle = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            lblCopyRoomsTitle.SetBinding(Label.TextProperty, new Binding("Text", source: lblRoomLabelName));
            Grid.SetRow(lblCopyRoomsTitle, 0);
            grdRoomItems.Children.Add(lblCopyRoomsTitle);

            var roomItemsScroll = new ScrollView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(roomItemsScroll, 1);

            var roomItemsContent = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            roomItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            roomItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            grdContents = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdContents, 0);
            roomItemsContent.Children.Add(grdContents);

            stkFooter = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 20, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkFooter, 1);

            chkCondition = CreateOptionCheckBox();
            stkFooter.Children.Add(CreateOption(chkCondition, "Include Condition", chkCondition_Check));
            chkExtend = CreateOptionCheckBox();
            stkFooter.Children.Add(CreateOption(chkExtend, "Include Extent", chkExtend_Check));
            imgCheck = CreateOptionCheckBox();
            stkFooter.Children.Add(CreateOption(imgCheck, "Include Comments", btn_Check));

            btnCopy = new Button
            {
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = AccentColor,
                CornerRadius = 20,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Copy",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnCopy.Clicked += btnCopy_Clicked;
            stkFooter.Children.Add(btnCopy);

            btnGo = new Button
            {
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = AccentColor,
                CornerRadius = 17,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                Text = "Go",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnGo.Clicked += btnGo_Clicked;
            stkFooter.Children.Add(btnGo);

            roomItemsContent.Children.Add(stkFooter);
            roomItemsScroll.Content = roomItemsContent;
            grdRoomItems.Children.Add(roomItemsScroll);

            lblNoData = new Label
            {
                Margin = new Thickness(10, 0, 10, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            Grid.SetRow(lblNoData, 1);
            grdRoomItems.Children.Add(lblNoData);
            mainGrid.Children.Add(grdRoomItems);

            grdFooter = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(grdFooter, 3);
            grdFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnCopy11 = new Button
            {
                BackgroundColor = AccentColor,
                CornerRadius = 20,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Copy",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnCopy11.Clicked += btnCopy_Clicked;
            Grid.SetColumn(btnCopy11, 1);
            grdFooter.Children.Add(btnCopy11);
            mainGrid.Children.Add(grdFooter);

            grdContent = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromRgba(0, 0, 0, 166),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdContent, 0);
            Grid.SetRowSpan(grdContent, 4);

            var loadingFrame = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(1),
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HasShadow = false,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60
            };
            Grid.SetRow(loadingFrame, 0);

            loading = new WebView
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };
            loadingFrame.Content = loading;
            grdContent.Children.Add(loadingFrame);
            mainGrid.Children.Add(grdContent);

            pageLayout.Children.Add(mainGrid);
            Content = pageLayout;
        }

        private static CheckBox CreateOptionCheckBox()
        {
            // IsChecked is true, so all three include options start selected.
            return new CheckBox
            {
                Margin = new Thickness(0),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Start,
                IsChecked = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                Color = OptionColor
            };
        }

        private static StackLayout CreateOption(CheckBox checkBox, string text, EventHandler tapped)
        {
            var option = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            // The tap is attached to the whole row, so tapping the label text as well as the box
            // raises the handler.
            AddTap(option, tapped);
            option.Children.Add(checkBox);
            option.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = text,
                TextColor = OptionColor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            });
            return option;
        }

        private static void AddTap(View view, EventHandler tapped)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// On Android the argument is returned as given, so PlatformFont("HelveticaBold") yields
        /// "HelveticaBold". iOS gets the same condensed family whatever the argument. Any other
        /// platform, UWP included, gets null, which leaves the control's default font.
        /// </summary>
        private static string PlatformFont(string androidFont)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidFont;
                case Device.iOS:
                    return "HelveticaNeue MediumCond";
                case "WinPhone":
                    return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                default:
                    return null;
            }
        }
    }
}
