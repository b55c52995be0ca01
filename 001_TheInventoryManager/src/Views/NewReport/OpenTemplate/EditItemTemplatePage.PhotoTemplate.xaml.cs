/*
 * Builds the cell template for a photo list. Each item shows as a 100 by 80 tile with the item's
 * DisplayItemImage as its picture, under a dark overlay with a check icon that is shown only while
 * the item's IsCheckPhoto is true. The outer ExtGrid sends long presses and single presses to this
 * page's handlers.
 */
using Xamarin.Forms;
using TheInventoryManager.Extention;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage
    {
        public DataTemplate LoaddataTemplateItem()
        {
            // The factory runs once for each cell it creates, so each tile gets its own views and
            // its own event subscriptions. Bindings resolve against the item set as the cell's
            // BindingContext.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius=0,
                    HasShadow=false,
                    HorizontalOptions=LayoutOptions.FillAndExpand,
                    VerticalOptions=LayoutOptions.FillAndExpand

                };
                // Places the frame in row 0 of its parent grid, the only row that btnImage
                // defines.
                Grid.SetRow(frame, 0);

                var gridInFrame = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing=0,
                    VerticalOptions=LayoutOptions.FillAndExpand
                };

                var image = new Image
                {
                    Margin = new Thickness(0),
                    Aspect=Aspect.AspectFill,
                    HeightRequest=80,
                    WidthRequest=100
                };
                image.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
                // The photo and the overlay share gridInFrame's single default cell, so the
                // overlay, added later, draws on top of the photo.
                gridInFrame.Children.Add(image);

                var stackLayout = new StackLayout
                {
                    StyleId = "stkCheckDelete",
                    Margin = new Thickness(0),
                    BackgroundColor=new Color(0,0,0,0.4),
                    HorizontalOptions=LayoutOptions.FillAndExpand,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                };
                // Because the binding is TwoWay, setting the overlay's IsVisible in code writes
                // the new value back to IsCheckPhoto.
                stackLayout.SetBinding(StackLayout.IsVisibleProperty, new Binding
                {
                    Mode = BindingMode.TwoWay,
                    Path = "IsCheckPhoto"
                });

                var image1 = new Image
                {
                    Margin = new Thickness(0),
                    Aspect=Aspect.AspectFill,
                    BackgroundColor=Color.Transparent,
                    HeightRequest=32,
                    HorizontalOptions=LayoutOptions.CenterAndExpand,
                    Source=ImageSource.FromFile("iconRounded.png"),
                    VerticalOptions=LayoutOptions.CenterAndExpand,
                    WidthRequest=32,
                };
                stackLayout.Children.Add(image1);

                gridInFrame.Children.Add(stackLayout);

                frame.Content = gridInFrame;

                var btnImage = new ExtGrid
                {
                    Margin = new Thickness(5, 5),
                    Padding = new Thickness(0),
                    ColumnSpacing=5,
                    HeightRequest=80,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    WidthRequest=100
                };
                btnImage.LongPressActivated += BtnImage_LongPressActivated;
                btnImage.SinglePress += BtnImage_SinglePress;
                // Converts "80" into an absolute row height of 80, the same as the tile's and the
                // photo's HeightRequest.
                btnImage.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("80") });
                btnImage.Children.Add(frame);

                return btnImage;
            });
        }
    }
}
