// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: a ListView whose rows hold FlowColumnCount cells of FlowItemsSource, each from FlowColumnTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null, propertyChanged: Relayout);
        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1, propertyChanged: Relayout);
        public static readonly BindableProperty FlowColumnMinWidthProperty =
            BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 0d, propertyChanged: Relayout);
        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: Relayout);

        public FlowListView() : base(ListViewCachingStrategy.RetainElement)
        {
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }
        public int FlowColumnCount { get => (int)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }
        public double FlowColumnMinWidth { get => (double)GetValue(FlowColumnMinWidthProperty); set => SetValue(FlowColumnMinWidthProperty, value); }
        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }

        // Columns fit the width when a minimum column width is set and the view has been laid out; else FlowColumnCount.
        int Columns => FlowColumnMinWidth > 0 && Width > 0 ? Math.Max(1, (int)(Width / FlowColumnMinWidth)) : Math.Max(1, FlowColumnCount);

        public void FlowPerformTap(object sender, object item) => FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(sender, item, FlowItemsSource?.IndexOf(item) ?? -1));

        static void Relayout(BindableObject bindable, object oldValue, object newValue) => ((FlowListView)bindable).Relayout();

        /// <summary>
        /// Rows are rebuilt only when a Flow property is set or the size changes. Adding to or
        /// removing from FlowItemsSource does not regroup them here, unlike DLToolkit's
        /// FlowListView, which follows the collection's change notifications.
        /// </summary>
        void Relayout()
        {
            var items = FlowItemsSource?.Cast<object>().ToList();
            var columns = Columns;
            ItemsSource = items?.Select((item, i) => i).Where(i => i % columns == 0)
                .Select(i => (IList<object>)items.Skip(i).Take(columns).ToList()).ToList();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (FlowColumnMinWidth > 0 && FlowItemsSource != null)
                Relayout();
        }

        class RowCell : ViewCell
        {
            readonly FlowListView list;
            public RowCell(FlowListView list) { this.list = list; }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var row = BindingContext as IList<object>;
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                for (int c = 0; c < list.Columns; c++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (int c = 0; row != null && c < row.Count; c++)
                {
                    var item = row[c];
                    var cell = (View)list.FlowColumnTemplate.CreateContent();
                    cell.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => list.FlowPerformTap(cell, item);
                    cell.GestureRecognizers.Add(tap);
                    grid.Children.Add(cell, c, 0);
                }
                View = grid;
            }
        }
    }
}
