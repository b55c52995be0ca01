/*
 * Builds the review page's whole interface in code: a title view handed to the navigation page, a
 * custom navigation bar that starts hidden, a room selector frame, a scrolling stack of item
 * views, a no-records label and a hidden loading view. OnPlatformValue supplies the
 * platform-specific fonts, colours and sizes. CreateToolbarButton builds each toolbar button,
 * wires its tap to the given handler and returns its label through an out parameter. Several
 * elements bind to binding-context properties such as IsDeleteVisible and IsLblNoRecords, so they
 * only update once a binding context is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Extention;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewPage : ContentPage, IDisposable
    {
        private const string IosFont = "HelveticaNeue MediumCond";
        private const string UwpFont = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";

        /// <summary>
        /// Picks the argument matching Device.RuntimePlatform; on any other platform it returns
        /// default(T), which for a string font name is null.
        /// </summary>
        private static T OnPlatformValue<T>(T android, T ios, T uwp)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                case Device.UWP:
                    return uwp;
                default:
                    return default(T);
            }
        }

        private static string FontFor(string androidFont)
        {
            return OnPlatformValue(androidFont, IosFont, UwpFont);
        }

        /// <summary>
        /// The caller gets the label through out so it can keep it in a field such as lblDelete or
        /// lblClose.
        /// </summary>
        private static StackLayout CreateToolbarButton(string icon, string text, EventHandler tapped, out Label label)
        {
            var button = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2
            };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            button.GestureRecognizers.Add(tap);
            button.Children.Add(new Image
            {
                HeightRequest = 24,
                WidthRequest = 24,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = icon
            });
            label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = text,
                FontFamily = FontFor("HelveticaRegular"),
                TextColor = OnPlatformValue(Color.White, Color.White, Color.White)
            };
            button.Children.Add(label);
            return button;
        }

        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            // Title bar shown inside the navigation page
            var titleGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var titleBack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var titleBackTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            titleBackTap.Tapped += btnBack_Clicked;
            titleBack.GestureRecognizers.Add(titleBackTap);
            titleBack.Children.Add(new Image
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png"
            });
            Grid.SetColumn(titleBack, 0);
            titleGrid.Children.Add(titleBack);

            lblTitle = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Review",
                FontFamily = FontFor("HelveticaBold"),
                TextColor = OnPlatformValue(Color.White, Color.White, Color.Black)
            };
            Grid.SetColumn(lblTitle, 1);
            titleGrid.Children.Add(lblTitle);

            btnAddItems = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2
            };
            var addItemsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            addItemsTap.Tapped += btnAddItems_Clicked;
            btnAddItems.GestureRecognizers.Add(addItemsTap);
            double addIconSize = OnPlatformValue(20d, 20d, 24d);
            btnAddItems.Children.Add(new Image
            {
                HeightRequest = addIconSize,
                WidthRequest = addIconSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconAddWhite.png"
            });
            btnAddItems.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = "Add Item",
                FontFamily = FontFor("HelveticaRegular"),
                TextColor = OnPlatformValue(Color.White, Color.White, Color.White)
            });
            Grid.SetColumn(btnAddItems, 2);
            titleGrid.Children.Add(btnAddItems);

            NavigationPage.SetTitleView(this, titleGrid);

            var pageContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Custom navigation bar, hidden by default
            grdNavigationBar = new Grid
            {
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            grdNavigationBar.Effects.Add(new NavigationGridEffect());

            var toolbarBackground = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(toolbarBackground, 0);
            Grid.SetColumn(toolbarBackground, 0);
            Grid.SetColumnSpan(toolbarBackground, 3);
            grdNavigationBar.Children.Add(toolbarBackground);

            var navBack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var navBackTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            navBackTap.Tapped += btnBack_Clicked;
            navBack.GestureRecognizers.Add(navBackTap);
            navBack.Children.Add(new Image
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png"
            });
            Grid.SetRow(navBack, 0);
            Grid.SetColumn(navBack, 0);
            grdNavigationBar.Children.Add(navBack);

            lblTitlebarText = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Review",
                FontFamily = FontFor("HelveticaBold"),
                TextColor = OnPlatformValue(Color.White, Color.White, Color.White)
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            Grid.SetColumnSpan(lblTitlebarText, 2);
            grdNavigationBar.Children.Add(lblTitlebarText);

            var navButtons = new Grid
            {
                Padding = new Thickness(0, 0, 10, 0),
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            Label deleteLabel;
            btnDeleteItem = CreateToolbarButton("iconTrashItem.png", "Multiple Delete", btnDeleteItems_Clicked, out deleteLabel);
            lblDelete = deleteLabel;
            btnDeleteItem.SetBinding(VisualElement.IsVisibleProperty, "IsDeleteVisible");
            Grid.SetColumn(btnDeleteItem, 0);
            navButtons.Children.Add(btnDeleteItem);

            Label addLabel;
            btnAddItems1 = CreateToolbarButton("iconAddWhite.png", "Add Item", btnAddItems_Clicked, out addLabel);
            Grid.SetColumn(btnAddItems1, 1);
            navButtons.Children.Add(btnAddItems1);

            Label closeLabel;
            btnClose = CreateToolbarButton("icon_Close_Popup.png", "Close", btnClose_Clicked, out closeLabel);
            lblClose = closeLabel;
            btnClose.IsVisible = false;
            Grid.SetColumn(btnClose, 2);
            navButtons.Children.Add(btnClose);

            Grid.SetColumn(navButtons, 2);
            grdNavigationBar.Children.Add(navButtons);
            pageContent.Children.Add(grdNavigationBar);

            mainContent = new Grid
            {
                Padding = new Thickness(10, 10, 10, 0),
                ColumnSpacing = 0,
                RowSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Room label selector
            frmRoomLabel = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.FromRgb(0, 74, 151),
                CornerRadius = 5f,
                HasShadow = false,
                HeightRequest = 40
            };
            Grid.SetRow(frmRoomLabel, 0);

            var roomLabelInner = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                HasShadow = false
            };

            var roomLabelGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(30) }
                }
            };
            roomLabelGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: frmRoomLabel));
            var roomLabelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            roomLabelTap.Tapped += btnRoomLabel_Clicked;
            roomLabelGrid.GestureRecognizers.Add(roomLabelTap);

            lblRoomLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontFamily = FontFor("HelveticaRegular")
            };
            lblRoomLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: frmRoomLabel));
            Grid.SetColumn(lblRoomLabel, 0);
            Grid.SetColumnSpan(lblRoomLabel, 3);
            roomLabelGrid.Children.Add(lblRoomLabel);

            drpRoomLabel = new ExtRoundPicker
            {
                Title = "Options",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                TextColor = Color.Black,
                FontFamily = FontFor("HelveticaRegular")
            };
            drpRoomLabel.SetBinding(BindableObject.BindingContextProperty, "invRooms");
            drpRoomLabel.SetValue(ExtRoundPicker.ImageProperty, "icondropdown");
            drpRoomLabel.SelectedIndexChanged += drpRoomLabel_SelectedIndexChanged;
            roomLabelGrid.Children.Add(drpRoomLabel);

            var dropDownIcon = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "icondropdown.png",
                IsVisible = true
            };
            Grid.SetColumn(dropDownIcon, 2);
            roomLabelGrid.Children.Add(dropDownIcon);

            roomLabelInner.Content = roomLabelGrid;
            frmRoomLabel.Content = roomLabelInner;
            mainContent.Children.Add(frmRoomLabel);

            // Item views
            scrollContent = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            scrollContent.SetBinding(BindableObject.BindingContextProperty, "scrollContent");
            scrollContent.Scrolled += ScrollContent_Scrolled;
            Grid.SetRow(scrollContent, 1);

            stViews = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };
            stViews.SetBinding(BindableObject.BindingContextProperty, "stViews");
            Grid.SetRow(stViews, 1);
            scrollContent.Content = stViews;
            mainContent.Children.Add(scrollContent);

            lblNoRecords = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.LightGray,
                FontFamily = FontFor("HelveticaRegular")
            };
            lblNoRecords.SetBinding(VisualElement.IsVisibleProperty, "IsLblNoRecords");
            lblNoRecords.SetBinding(Label.TextProperty, "lblNoRecords");
            Grid.SetRow(lblNoRecords, 1);
            mainContent.Children.Add(lblNoRecords);

            loading = new WebView
            {
                BackgroundColor = Color.FromRgb(2, 116, 190),
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false,
                IsVisible = false
            };
            Grid.SetRow(loading, 1);
            mainContent.Children.Add(loading);

            pageContent.Children.Add(mainContent);
            Content = pageContent;
        }
    }
}
