/*
 * Builds the repeating cell template for the page's photo list, where each item is a 100-unit
 * square showing its bound image. A semi-transparent overlay with a centred icon is shown over the
 * photo while the item's IsCheckPhoto is true. Long and single presses on each cell are passed to
 * the page's BtnImage handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Rectangle = Xamarin.Forms.Rectangle;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;
using TheInventoryManager.Extention;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Image = Xamarin.Forms.Image;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class KeyExchangePhotoPage : ContentPage
    {
        private DataTemplate CreatePhotoItemTemplate()
        {
            // The factory runs once per realised cell, so each cell gets its own controls and its
            // own event subscriptions.
            return new DataTemplate(() =>
            {
                var grdItem = new ExtGrid
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    WidthRequest = 100
                };
                // Both gestures are attached to the root grid of the cell, not to the image, and
                // go to handlers defined on this page.
                grdItem.LongPressActivated += BtnImage_LongPressActivated;
                grdItem.SinglePress += BtnImage_SinglePress;
                // The one fixed 100-unit row matches the frame's height request, so the frame
                // fills the whole cell.
                grdItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

                var frmItem = new Frame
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
                Grid.SetRow(frmItem, 0);

                // Children added here get no row or column, so all of them share cell (0,0) and
                // each later child draws over the ones before it.
                var grdImage = new Grid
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

                var imgPhoto = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 100,
                    WidthRequest = 100
                };
                // The path is resolved against each item's binding context, so every item must
                // expose DisplayItemImage.
                imgPhoto.SetBinding(Image.SourceProperty, "DisplayItemImage");
                grdImage.Children.Add(imgPhoto);

                // Black at alpha 0.4 dims the photo beneath it rather than hiding it.
                var stkChecked = new StackLayout
                {
                    Margin = new Thickness(0),
                    BackgroundColor = new Color(0, 0, 0, 0.4),
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // The overlay and its icon appear only while the item's IsCheckPhoto is true.
                stkChecked.SetBinding(VisualElement.IsVisibleProperty, "IsCheckPhoto", BindingMode.TwoWay);

                var imgChecked = new Image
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
                stkChecked.Children.Add(imgChecked);
                // Added after imgPhoto, so the checked overlay draws on top of the photo.
                grdImage.Children.Add(stkChecked);

                frmItem.Content = grdImage;
                grdItem.Children.Add(frmItem);
                return grdItem;
            });
        }
    }
}
