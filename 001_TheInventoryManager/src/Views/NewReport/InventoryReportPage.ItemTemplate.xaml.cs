/*
 * Builds, in code, the row template for the inventory report list. Each row is a three-column
 * grid: a read-only checkbox bound to isComment, a tappable stack in the middle holding the item
 * name and an optional subtext, and a stack of three small frames at the right that sends taps to
 * btnOpenContext_Tapped. A thin line sits in a short second row beneath them. The static
 * PlatformValue helper supplies per-platform sizes for those frames.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport
{
    public partial class InventoryReportPage : ContentPage
    {
        /// <summary>
        /// Puts one raw string per platform into an OnPlatform&lt;T&gt;. When the result is
        /// assigned to a float or double property, OnPlatform's implicit conversion picks the entry
        /// that matches the running platform. For example, PlatformValue&lt;double&gt;("3", "2.5",
        /// "3.5") yields 2.5 on Android.
        /// </summary>
        static OnPlatform<T> PlatformValue<T>(string winPhone, string android, string iOS)
        {
            return new OnPlatform<T>
            {
                Platforms =
                {
                    new On { Platform = new List<string> { "WinPhone" }, Value = winPhone },
                    new On { Platform = new List<string> { "Android" }, Value = android },
                    new On { Platform = new List<string> { "iOS" }, Value = iOS }
                }
            };
        }

        /// <summary>
        /// The factory lambda runs for each cell the list creates, so every row gets its own
        /// controls and gesture recognizers rather than sharing instances.
        /// </summary>
        DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Color blue = Color.FromRgb(0, 74, 151);

                // Row 0 sizes to its content and row 1 is a fixed 10 units that holds the
                // separator line. The columns are 50, remaining width, and 50.
                Grid container = new Grid
                {
                    Margin = new Thickness(0, 5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(10) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(50) }
                    }
                };

                #region Checkbox
                // Disabled, so the user cannot toggle it; its checked state comes only from the
                // binding. With no position given, it lands in column 0, row 0.
                CheckBox checkbox = new CheckBox
                {
                    Margin = new Thickness(5, 5, 0, 0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IsEnabled = false,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 25,
                    Color = blue
                };
                // Binds to the isComment property of the row's data item.
                checkbox.SetBinding(CheckBox.IsCheckedProperty, "isComment", BindingMode.TwoWay);

                container.Children.Add(checkbox);
                #endregion

                #region NameCol
                // A single tap anywhere on the name and subtext stack raises BtnTappedItem_Tapped.
                TapGestureRecognizer itemTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                itemTap.Tapped += BtnTappedItem_Tapped;

                Label nameLabel = new Label
                {
                    AutomationId = "ItemNameInput",
                    FontAttributes = FontAttributes.None,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = new OnPlatform<string>
                    {
                        WinPhone = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond",
                        Android = "HelveticaRegular",
                        iOS = "HelveticaNeue MediumCond"
                    }
                };
                // The main line shows the item's ItemName.
                nameLabel.SetBinding(Label.TextProperty, "ItemName");

                Label subTextLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = new OnPlatform<string>
                    {
                        WinPhone = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond",
                        Android = "HelveticaRegular",
                        iOS = "HelveticaNeue MediumCond"
                    }
                };
                // The subtext takes part in layout only while isSubText is true; its text comes
                // from DisplaySubText.
                subTextLabel.SetBinding(VisualElement.IsVisibleProperty, "isSubText");
                subTextLabel.SetBinding(Label.TextProperty, "DisplaySubText");

                StackLayout StmenuOpc = new StackLayout
                {
                    Margin = new Thickness(0, 1, 0, 3),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 3,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    GestureRecognizers = { itemTap },
                    Children = { nameLabel, subTextLabel }
                };

                // Arguments are left, right, top and bottom: column 1 only, spanning rows 0 and 1.
                container.Children.Add(StmenuOpc, 1, 2, 0, 2);
                #endregion

                #region ContextButton
                // Makes one small filled frame named by StyleId (frm1 to frm3). Its size is 3, 2.5
                // or 3.5 on WinPhone, Android or iOS respectively, and its corner radius is 17
                // except 3 on iOS.
                Frame CreateMarker(string name)
                {
                    return new Frame
                    {
                        StyleId = name,
                        Padding = new Thickness(1),
                        BackgroundColor = blue,
                        HasShadow = false,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        CornerRadius = PlatformValue<float>("17", "17", "3"),
                        HeightRequest = PlatformValue<double>("3", "2.5", "3.5"),
                        WidthRequest = PlatformValue<double>("3", "2.5", "3.5")
                    };
                }

                TapGestureRecognizer contextTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                contextTap.Tapped += btnOpenContext_Tapped;

                // The three frames stack vertically 3 units apart. The recognizer sits on the
                // whole stack, so a tap on any frame or the gaps between them raises
                // btnOpenContext_Tapped.
                StackLayout StcBtnOpenContext = new StackLayout
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 3,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    GestureRecognizers = { contextTap },
                    Children =
                    {
                        CreateMarker("frm1"),
                        CreateMarker("frm2"),
                        CreateMarker("frm3")
                    }
                };

                // Occupies column 2 across both rows, vertically centred.
                container.Children.Add(StcBtnOpenContext, 2, 3, 0, 2);
                #endregion

                // A 1-unit-high line inset 15 units on each side, pushed to the bottom of its
                // cell.
                BoxView boxView = new BoxView
                {
                    Margin = new Thickness(15, 0, 15, 0),
                    CornerRadius = new CornerRadius(0),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Color = Color.FromRgb(2, 116, 190)
                };

                // Spans all three columns but only row 1, the fixed 10-unit row.
                container.Children.Add(boxView, 0, 3, 1, 2);

                // The list expects a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = container };
            });
        }
    }
}
