/*
 * Builds the view for one report photo tile: a fixed 100×100 outer grid holding a white,
 * shadowless frame. Inside the frame, the photo and a dimmed overlay with a check icon share one
 * cell. The image is bound to DisplayItemImage, and the overlay's visibility is bound to
 * IsCheckPhoto, both resolved against the tile's BindingContext. Long presses and single presses
 * on the outer grid go to the page's BtnFCPImage_LongPressActivated and BtnFCPImage_SinglePress
 * handlers.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using TheInventoryManager.Extention;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewReportPage : ContentPage, IDisposable
    {
        // Item template for a single report photo tile.
        private View CreatePhotoItemView()
        {
            var photoGrid = new ExtGrid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                RowSpacing = 0,
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Each call builds a new grid and subscribes both handlers to it, so every tile raises
            // its own press events to this page.
            photoGrid.LongPressActivated += BtnFCPImage_LongPressActivated;
            photoGrid.SinglePress += BtnFCPImage_SinglePress;
            // One fixed 100-unit row, matching the 100×100 size requests of the frame, inner grid
            // and image.
            photoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

            var photoFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 0f,
                HasShadow = false,
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(photoFrame, 0);

            // The image and overlay are added with no row or column set, so both fill cell 0,0.
            // The overlay is added later, so it draws over the photo.
            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var photoImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100
            };
            photoImage.SetBinding(Image.SourceProperty, "DisplayItemImage");
            contentGrid.Children.Add(photoImage);

            var checkOverlay = new StackLayout
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.4),
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // With TwoWay mode, a change to the overlay's IsVisible is written back to
            // IsCheckPhoto, and a change to IsCheckPhoto shows or hides the overlay.
            checkOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

            var checkIcon = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 32,
                WidthRequest = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconRounded.png"
            };
            checkOverlay.Children.Add(checkIcon);
            contentGrid.Children.Add(checkOverlay);

            // The nesting is outer grid, then frame, then inner grid. The outer grid is returned
            // as the tile root so it receives the press events.
            photoFrame.Content = contentGrid;
            photoGrid.Children.Add(photoFrame);
            return photoGrid;
        }
    }
}
