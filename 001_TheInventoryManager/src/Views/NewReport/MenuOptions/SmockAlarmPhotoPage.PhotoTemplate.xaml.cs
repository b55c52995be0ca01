/*
 * Builds the 100-by-100 view for one photo cell. An outer press-aware grid holds a white frame,
 * and the frame holds an inner grid. In that inner grid a bound photo sits under a dimming overlay
 * with a tick icon. The page's long-press and single-press handlers are wired to each cell, and
 * the two bindings resolve against whatever binding context the cell is given.
 */
using System;
using TheInventoryManager.Extention;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmockAlarmPhotoPage : ContentPage, IDisposable
    {
        #region Method

        /// <summary>
        /// Each call returns a new, independent view tree. No binding source is set, so
        /// "DisplayItemImage" and "IsCheckPhoto" are read from the cell's inherited binding
        /// context.
        /// </summary>
        private View LoadPhotoCellTemplate()
        {
            ExtGrid cell = new ExtGrid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                WidthRequest = 100
            };
            // Every cell built here subscribes both handlers, so a press on any cell reaches the
            // same page methods.
            cell.LongPressActivated += BtnImage_LongPressActivated;
            cell.SinglePress += BtnImage_SinglePress;
            cell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

            Frame frame = new Frame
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
            // Places the frame in row 0, the outer grid's only row, which is fixed at 100 units
            // high.
            Grid.SetRow(frame, 0);

            Grid content = new Grid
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

            Image photo = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100
            };
            photo.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
            // The photo is added to the inner grid first, with no row or column set, so it lands
            // in cell 0,0 at the bottom of the stack.
            content.Children.Add(photo);

            StackLayout selectedOverlay = new StackLayout
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.4),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // The overlay and its tick appear only while IsCheckPhoto is true.
            selectedOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

            Image tick = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconRounded.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 32
            };
            selectedOverlay.Children.Add(tick);
            // The overlay is also added to cell 0,0, and because it comes after the photo it draws
            // over it.
            content.Children.Add(selectedOverlay);

            frame.Content = content;
            cell.Children.Add(frame);
            return cell;
        }

        #endregion
    }
}
