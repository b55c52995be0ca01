/*
 * Saves photos after drawing text onto their image bytes, and builds the cell template for the
 * page's photo list. Each cell is a 100-by-100 tile that shows the item's DisplayItemImage, with a
 * dimmed check overlay while IsCheckPhoto is true. The tile sends long and single presses to the
 * page's handlers.
 */
using System;
using System.Threading.Tasks;
using TheInventoryManager.Extention;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterPhotoPage : ContentPage
    {
        private async Task SaveImageWithText(byte[] imageBytes, string imagePath, DateTime? takenDate)
        {
            try
            {
                // Blocking on Result makes this method wait for the text drawing to finish before
                // saving. A failure arrives wrapped in an AggregateException and is caught below.
                byte[] waterMarkImage = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate).Result;
                SavePhotos(waterMarkImage);
            }
            catch (Exception ex)
            {
                // The full exception text, including any inner exception, goes to the log on a new
                // line. Nothing is rethrown, so the caller cannot tell that the photo was not
                // saved.
                FileManager.SaveLog(Environment.NewLine
                    + " [Error] "
                    + ex.ToString());
                _ = ex.Message;
            }
        }

        private DataTemplate CreatePhotoItemTemplate()
        {
            // The factory runs once for each realized cell, so every cell gets its own controls
            // and its own press subscriptions.
            return new DataTemplate(() =>
            {
                var itemGrid = new ExtGrid
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    WidthRequest = 100
                };
                // The handlers are attached to the outer grid, so a press anywhere on the tile,
                // including the overlay, reaches them.
                itemGrid.LongPressActivated += BtnImage_LongPressActivated;
                itemGrid.SinglePress += BtnImage_SinglePress;
                // The single fixed 100-unit row matches the 100-unit size requests on every layer.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

                var photoFrame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0,
                    HasShadow = false,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                Grid.SetRow(photoFrame, 0);

                var contentGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };

                var photoImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 100,
                    WidthRequest = 100
                };
                photoImage.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
                // The photo and the overlay go into the same grid cell with no row or column set.
                // They stack there, and the overlay is drawn on top because it is added later.
                contentGrid.Children.Add(photoImage);

                var checkOverlay = new StackLayout
                {
                    Margin = new Thickness(0),
                    BackgroundColor = new Color(0, 0, 0, 0.4),
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // The overlay is shown only while the item's IsCheckPhoto is true. Its 0.4 alpha
                // black darkens the photo underneath.
                checkOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

                var checkImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 32,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = ImageSource.FromFile("iconRounded.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 32
                };
                checkOverlay.Children.Add(checkImage);
                contentGrid.Children.Add(checkOverlay);

                photoFrame.Content = contentGrid;
                itemGrid.Children.Add(photoFrame);
                return itemGrid;
            });
        }
    }
}
