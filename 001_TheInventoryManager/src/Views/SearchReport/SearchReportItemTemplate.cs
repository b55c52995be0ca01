/*
 * Builds in code the cell for each search-result row. The left, auto-width column holds a check
 * image bound to CheckImage and isCheckBoxVisible. The right column holds three bound labels. Both
 * taps go to the owning SearchReportPage in root, so root must be set before LoadDataTemplate
 * runs.
 */
using Xamarin.Forms;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportPage
    {
        /// <summary>
        /// One row of the search results: the check image selects the report, a tap on its text
        /// opens the report's menu. SearchReports_Clicked expects the text stack inside a Grid
        /// inside a Frame.
        /// </summary>
        class SearchReportItemTemplate
        {
            internal SearchReportPage root;

            internal object LoadDataTemplate()
            {
                var check = new Image { WidthRequest = 18, HeightRequest = 18 };
                check.SetBinding(Image.SourceProperty, "CheckImage");
                check.SetBinding(VisualElement.IsVisibleProperty, "isCheckBoxVisible");
                var checkTap = new TapGestureRecognizer();
                checkTap.Tapped += root.img_CheckBox_Clicked;
                check.GestureRecognizers.Add(checkTap);

                var details = new StackLayout { Spacing = 0 };
                foreach (var path in new[] { "displayTitle", "displayReportId", "displayLocalDateTime1" })
                {
                    var label = new Label { TextColor = Color.Black };
                    label.SetBinding(Label.TextProperty, path);
                    details.Children.Add(label);
                }
                var detailsTap = new TapGestureRecognizer();
                // The tap is attached to the StackLayout, so SearchReports_Clicked receives it as
                // sender and reads the row's item from its BindingContext.
                detailsTap.Tapped += root.SearchReports_Clicked;
                details.GestureRecognizers.Add(detailsTap);

                // Column 0 sizes to the 18-unit check image, and column 1 takes the remaining
                // width.
                var grid = new Grid { Padding = 10, ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition() } };
                grid.Children.Add(check, 0, 0);
                grid.Children.Add(details, 1, 0);
                return new ViewCell { View = new Frame { Padding = 0, HasShadow = false, Content = grid } };
            }
        }
    }
}
