/*
 * Builds the visual tree for one row of the dictionary list in code: a ViewCell whose single-row
 * Grid holds a leading icon, a text label bound to DictionaryName, a trailing arrow icon and a
 * thin separator line. Each call creates a fresh set of controls, so no two rows share elements.
 * Values are set through SetValue, and several are produced by running the same invariant strings
 * a XAML template would use through the Xamarin.Forms type converters.
 */
#pragma warning disable CS0105

using Xamarin.Forms;

#pragma warning restore CS0105

namespace TheInventoryManager.Views.Dictionary
{
    public partial class DictionaryPage : ContentPage
    {
        private sealed partial class DictionaryCellTemplate
        {
            /// <summary>
            /// The finished ViewCell is returned typed as object, so a caller that needs cell
            /// members must cast it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Every element is created first and configured afterwards. The order of the later
                // Children.Add calls sets drawing order, with later children drawn above earlier
                // ones.
                RowDefinition rowDefinition = new RowDefinition();
                ColumnDefinition columnDefinition = new ColumnDefinition();
                ColumnDefinition columnDefinition2 = new ColumnDefinition();
                ColumnDefinition columnDefinition3 = new ColumnDefinition();
                Image image = new Image();
                OnPlatform<string> onPlatform = new OnPlatform<string>();
                Label label = new Label();
                Image image2 = new Image();
                BoxView boxView = new BoxView();
                Grid grid = new Grid();
                ViewCell viewCell = new ViewCell();
                grid.SetValue(Grid.RowProperty, 0);
                grid.SetValue(View.MarginProperty, new Thickness(0));
                grid.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 0, 0));
                grid.SetValue(Grid.ColumnSpacingProperty, 0.0);
                grid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                grid.SetValue(Grid.RowSpacingProperty, 0.0);
                grid.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                // The columns are auto, star, auto. The icon and arrow columns size to their 32
                // and 28 unit requests plus margins, and the label column takes whatever width
                // remains.
                rowDefinition.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                grid.RowDefinitions.Add(rowDefinition);
                columnDefinition.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                grid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition2.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                grid.ColumnDefinitions.Add(columnDefinition2);
                columnDefinition3.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                grid.ColumnDefinitions.Add(columnDefinition3);
                image.SetValue(Grid.RowProperty, 0);
                image.SetValue(Grid.ColumnProperty, 0);
                // The icon is 32 by 32 with a wider left margin of 10. That margin is the only
                // inset before the first column.
                image.SetValue(View.MarginProperty, new Thickness(10, 5, 5, 5));
                image.SetValue(VisualElement.HeightRequestProperty, 32.0);
                image.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                image.SetValue(Image.SourceProperty, new ImageSourceConverter().ConvertFromInvariantString("icon_DictionaryList.png"));
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                image.SetValue(VisualElement.WidthRequestProperty, 32.0);
                grid.Children.Add(image);
                label.SetValue(Grid.RowProperty, 0);
                label.SetValue(Grid.ColumnProperty, 1);
                label.SetValue(View.MarginProperty, new Thickness(10, 5, 5, 5));
                label.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("Small"));
                label.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Start"));
                // With the label confined to the star column, TailTruncation keeps long names on
                // one line and cuts them at the end instead of growing the row.
                label.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                // The path DictionaryName is resolved against the BindingContext the cell
                // receives. If that object has no such property, the label keeps its default empty
                // text.
                label.SetBinding(Label.TextProperty, new Binding("DictionaryName"));
                label.SetValue(Label.TextColorProperty, Color.Black);
                label.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                label.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                onPlatform.Android = "HelveticaRegular";
                onPlatform.WinPhone = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                onPlatform.iOS = "HelveticaNeue MediumCond";
                label.SetValue(Label.FontFamilyProperty, (string)onPlatform);
                grid.Children.Add(label);
                image2.SetValue(Grid.RowProperty, 0);
                image2.SetValue(Grid.ColumnProperty, 2);
                // A right margin of 15 keeps the arrow off the row edge, matching the separator's
                // right inset below.
                image2.SetValue(View.MarginProperty, new Thickness(0, 0, 15, 0));
                image2.SetValue(VisualElement.HeightRequestProperty, 28.0);
                image2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                image2.SetValue(Image.SourceProperty, new ImageSourceConverter().ConvertFromInvariantString("iconRightArrow.png"));
                image2.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                image2.SetValue(VisualElement.WidthRequestProperty, 28.0);
                grid.Children.Add(image2);
                // The separator starts in column 0 and spans all three columns. EndAndExpand pins
                // its 1-unit height to the bottom of the auto-height row, and the 15-unit side
                // margins inset it from both edges.
                boxView.SetValue(Grid.RowProperty, 0);
                boxView.SetValue(Grid.ColumnProperty, 0);
                boxView.SetValue(Grid.ColumnSpanProperty, 3);
                boxView.SetValue(View.MarginProperty, new Thickness(15, 10, 15, 0));
                boxView.SetValue(BoxView.CornerRadiusProperty, new CornerRadiusTypeConverter().ConvertFromInvariantString("0"));
                boxView.SetValue(VisualElement.HeightRequestProperty, 1.0);
                boxView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                boxView.SetValue(View.VerticalOptionsProperty, LayoutOptions.EndAndExpand);
                // The components are red, green, blue and alpha, each in the 0 to 1 range. An
                // alpha of 1 makes the line fully opaque.
                boxView.SetValue(BoxView.ColorProperty, new Color(0.007843137718737125, 0.45490196347236633, 0.7450980544090271, 1));
                grid.Children.Add(boxView);
                // The grid is the cell's only view, so every row layout change belongs inside this
                // grid.
                viewCell.View = grid;
                return viewCell;
            }
        }
    }
}
