/*
 * Builds, in code, the template for one room row in a list: a one-row, two-column grid with a room
 * icon on the left and, on the right, the room label, an item count and an arrow button, plus a
 * thin blue divider across the row. Every displayed value and the row's visibility come from
 * bindings against the row's item: No_Of_Index, isVisible, RoomLabel and itemCount. Taps on the
 * arrow are routed to btnItem_Clicked on this page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Dropbox.Api;
using TheInventoryManager.Model;
using TheInventoryManager.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.NetworkInformation;
using DLToolkit.Forms.Controls;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryReportPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time a cell is created, so every row gets its own controls,
        /// bindings and click subscription.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Column 0 is Auto and sizes to the icon (32 wide plus a 10 left margin). Column 1
                // is Star and takes the rest of the width.
                Grid gd = new Grid
                {
                    ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Auto)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                },
                    RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1,GridUnitType.Auto)},
                },
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, 10, 0, 0),
                };
                // The index is formatted into the automation id, so No_Of_Index 3 gives "Room3"
                // and each row has a distinct identifier.
                gd.SetBinding(Element.AutomationIdProperty, new Binding("No_Of_Index", stringFormat: "Room{0}"));
                // Rows can be hidden through their item's isVisible value without being removed
                // from the source.
                gd.SetBinding(Grid.IsVisibleProperty, new Binding("isVisible"));

                // The divider is 1 unit high and uses the same blue as the item counter.
                // EndAndExpand pushes it to the bottom of the row.
                BoxView bx = new BoxView
                {
                    Color = Color.FromRgb(2, 116, 190),
                    Margin = new Thickness(10, 5, 10, 0),
                    HeightRequest = 1,
                    CornerRadius = new CornerRadius(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };

                Image img = new Image
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 28,
                    WidthRequest = 32,
                    Margin = new Thickness(10, 0, 0, 0),
                    Source = "icon_RoomsList.png"
                };

                StackLayout mainStack = new StackLayout
                {
                    Padding = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Margin = 0,
                    Spacing = 0,
                };

                StackLayout stackLab = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = 0
                };

                // Device.OnPlatform picks a font per platform. The WinPhone value names a font
                // file path followed by "#" and the face name.
                Label lblRoom = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.None,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    AutomationId = "RoomLabelInput",
                    FontFamily = Device.OnPlatform<string>(WinPhone: "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond", Android: "HelveticaRegular", iOS: "HelveticaNeue MediumCond"),
                };
                lblRoom.SetBinding(Label.TextProperty, new Binding("RoomLabel"));

                Label lblItemCounter = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                    FontAttributes = FontAttributes.None,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromRgb(2, 116, 190),
                    FontFamily = Device.OnPlatform<string>(WinPhone: "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond", Android: "HelveticaRegular", iOS: "HelveticaNeue MediumCond"),
                };
                // An itemCount of 5 is shown as "Total Items : 5".
                lblItemCounter.SetBinding(Label.TextProperty, new Binding("itemCount",stringFormat: "Total Items : {0}"));

                ImageButton imgbtn = new ImageButton
                {
                    Source = "iconRightArrow.png",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                // Every row subscribes the same handler, so the handler receives the tapped
                // ImageButton as sender.
                imgbtn.Clicked += btnItem_Clicked;

                stackLab.Children.Add(lblRoom);
                stackLab.Children.Add(lblItemCounter);
                mainStack.Children.Add(stackLab);
                mainStack.Children.Add(imgbtn);

                // The arguments are left, right, top and bottom, so columns 0 to 2 make the
                // divider span both columns of row 0. It is added first, so the icon and text
                // added later are drawn above it.
                gd.Children.Add(bx, 0, 2, 0, 1);
                gd.Children.Add(img, 0, 0);
                // The text-and-button stack goes in the Star column, so the arrow's EndAndExpand
                // pins it to the right edge.
                gd.Children.Add(mainStack, 1, 0);

                // The grid is wrapped in a ViewCell because list templates must produce a Cell,
                // not a bare view.
                return new ViewCell { View = gd };
            });
        }
    }
}
