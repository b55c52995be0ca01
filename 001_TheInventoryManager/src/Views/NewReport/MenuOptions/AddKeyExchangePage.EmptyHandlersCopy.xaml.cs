/*
 * Builds, in code, one 100 by 100 photo tile for the key exchange page: an outer ExtGrid that
 * reports taps and long presses, holding a white frame, holding a grid where a bound photo sits
 * under a dimmed overlay with a check icon. The photo source and the overlay's visibility come
 * from bindings, so the tile shows data only once it gets a BindingContext with matching
 * properties. Every tile wires its presses to the same two page methods, which tell tiles apart by
 * sender.
 */
using System;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddKeyExchangePage : ContentPage, IDisposable
    {
        public AddKeyExchangePage()
        {
            InitializeComponent();
        }

        internal View CreatePhotoItemView()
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
            // Subscribed per tile, so the page handlers receive this ExtGrid as sender.
            itemGrid.LongPressActivated += BtnImage_LongPressActivated;
            itemGrid.SinglePress += BtnImage_SinglePress;
            // One fixed row of 100 units, matching the tile's height request, so the frame placed
            // in row 0 fills it.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

            var photoFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 0f,
                HasShadow = false,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            Grid.SetRow(photoFrame, 0);

            var photoGrid = new Grid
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
            // The path is resolved against the inherited BindingContext, since no Source is set
            // here.
            photoImage.SetBinding(Image.SourceProperty, "DisplayItemImage");
            photoGrid.Children.Add(photoImage);

            // Alpha 0.4 on black dims the photo beneath while leaving it visible.
            var checkedOverlay = new StackLayout
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.4),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // TwoWay lets a change to IsVisible flow back into IsCheckPhoto on the context.
            checkedOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsCheckPhoto", BindingMode.TwoWay);

            var checkedIcon = new Image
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
            checkedOverlay.Children.Add(checkedIcon);
            // Added after the image with no row or column set, so both share cell 0,0 and the
            // overlay draws on top.
            photoGrid.Children.Add(checkedOverlay);

            photoFrame.Content = photoGrid;
            itemGrid.Children.Add(photoFrame);

            return itemGrid;
        }

        /// <summary>
        /// Hooked to each tile's SinglePress at creation, so sender is that tile's ExtGrid.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
        }

        private void BtnImage_LongPressActivated(object sender, EventArgs e)
        {
        }
    }
}
