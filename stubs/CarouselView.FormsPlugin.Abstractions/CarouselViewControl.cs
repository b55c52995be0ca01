// Stand-in for the CarouselView.FormsPlugin package: a pager over ItemsSource whose Position change raises Scrolled and PositionSelected.
using System;
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum ScrollDirection { Left, Right, Up, Down }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
        public ScrollDirection Direction { get; set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public double NewValue { get; set; }
        public ScrollDirection Direction { get; set; }
    }

    public class CarouselViewControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null);
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }

        public event EventHandler<ScrolledEventArgs> Scrolled;
        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        void OnPositionChanged(int oldValue, int newValue)
        {
            var direction = newValue > oldValue ? ScrollDirection.Left : ScrollDirection.Right;
            // NewValue is a fixed 100 and the event fires once per Position change here, whereas
            // the plugin raises Scrolled repeatedly during a swipe with the scrolled percentage.
            Scrolled?.Invoke(this, new ScrolledEventArgs { NewValue = 100, Direction = direction });
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = newValue, Direction = direction });
        }
    }
}
