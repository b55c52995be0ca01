/*
 * Adds two members to the page: a helper that draws text onto a photo and logs rather than throws
 * on failure, and the factory for the DataTemplate that renders each photo tile. Each tile is a
 * tappable 100x100 grid with a frame inside it. The frame holds a grid that stacks the bound photo
 * under a dimming overlay with a tick icon. The overlay is shown or hidden by the item's
 * IsCheckPhoto value.
 */
using System;
using System.Threading.Tasks;
using TheInventoryManager.Extention;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages
{
    public partial class AddIssueDraftPage : ContentPage
    {
        /// <summary>
        /// The body has no await, so the drawing runs on the caller's thread and the returned task
        /// is already complete when the caller gets it.
        /// </summary>
        static async Task DrawTextOnImageAsync(byte[] imageBytes, string imagePath, DateTime? takenDate)
        {
            try
            {
                PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text and then swallowed, so callers get a
                // completed task whether the drawing worked or not.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each rendered item, so every tile gets its own controls
            // and its own SinglePress subscription, and its bindings resolve against that item.
            return new DataTemplate(() =>
            {
                var btnImage = new ExtGrid
                {
                    StyleId = "btnImage",
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    WidthRequest = 100
                };
                btnImage.SinglePress += BtnImage_SinglePress;
                // The tile has a single fixed 100-unit row, and the frame is placed in it as row
                // 0.
                btnImage.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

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

                // The 110 height is taller than the 100-unit frame, and AspectFill crops the
                // picture so it fills the space without distortion.
                var photo = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 110,
                    WidthRequest = 100
                };
                photo.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
                photoGrid.Children.Add(photo);

                var checkOverlay = new StackLayout
                {
                    Margin = new Thickness(0),
                    BackgroundColor = new Color(0, 0, 0, 0.4000000059604645),
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // Because the binding is two-way, a change to the overlay's visibility is also
                // written back to IsCheckPhoto.
                checkOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

                var tickMark = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 32,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = "iconRoundedGreen.png",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 32
                };
                checkOverlay.Children.Add(tickMark);
                // The overlay is added after the photo in the same cell, so it is drawn on top of
                // it.
                photoGrid.Children.Add(checkOverlay);

                photoFrame.Content = photoGrid;
                btnImage.Children.Add(photoFrame);

                return btnImage;
            });
        }
    }
}
