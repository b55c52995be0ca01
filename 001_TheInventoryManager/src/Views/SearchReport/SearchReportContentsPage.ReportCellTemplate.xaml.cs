/*
 * Builds, in code, the list cell that shows one search report on SearchReportContentsPage.
 * LoadDataTemplate nests an outer grid, a rounded frame and an inner two-column grid, with a check
 * image on the left and a stack of four bound labels on the right. Tapping the image calls the
 * page's ReportCheckTap_Tapped, and tapping the labels calls its SearchReports_Clicked. All
 * bindings resolve against the cell's binding context, the report item of that row.
 * CreateDetailLabel and PlatformFontFamily are shared helpers that style each label and pick its
 * font for the running platform.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportContentsPage : ContentPage, IDisposable
    {
        private sealed partial class ReportCellTemplate
        {
            /// <summary>
            /// Page whose handlers receive the taps; it must be set before LoadDataTemplate runs,
            /// because the handler subscriptions dereference it.
            /// </summary>
            internal SearchReportContentsPage root;
            /// <summary>
            /// Called once for each cell the list creates, so every row gets its own controls,
            /// recognizers and name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var ReportCheckTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Each cell gets its own name scope, so registering the same "ReportCheckTap" name
                // in every row does not collide.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("ReportCheckTap", ReportCheckTap);
                // Gives the recognizer its registered name as StyleId, but only if none is set
                // yet.
                if (ReportCheckTap.StyleId == null)
                    ReportCheckTap.StyleId = "ReportCheckTap";
                ReportCheckTap.Tapped += root.ReportCheckTap_Tapped;

                var outerGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(10, 5, 10, 0),
                    ColumnSpacing = 7,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var reprots_frame = new Frame
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(0),
                    BackgroundColor = new Color(0.941176474094391, 0.941176474094391, 0.941176474094391, 1),
                    CornerRadius = 7f,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(reprots_frame, 0);

                var grid_content_reports = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(10),
                    ColumnSpacing = 7,
                    RowSpacing = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Four auto-height rows, indexed 0 to 3, matching the row numbers passed for the
                // four labels.
                for (int row = 0; row < 4; row++)
                    grid_content_reports.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The auto column sizes to the 18-unit check image, and the star column gives the
                // details all remaining width.
                grid_content_reports.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid_content_reports.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var checkImage = new Image
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    HeightRequest = 18,
                    WidthRequest = 18,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(checkImage, 0);
                Grid.SetRowSpan(checkImage, 4);
                Grid.SetColumn(checkImage, 0);
                // The image is shown or hidden per item by isCheckBoxVisible, so the check can be
                // absent while the labels stay.
                checkImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("isCheckBoxVisible"));
                checkImage.SetBinding(Image.SourceProperty, new Binding("CheckImage", BindingMode.TwoWay));
                checkImage.GestureRecognizers.Add(ReportCheckTap);
                grid_content_reports.Children.Add(checkImage);

                var detailsStack = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(detailsStack, 0);
                Grid.SetRowSpan(detailsStack, 5);
                Grid.SetColumn(detailsStack, 1);

                // A separate recognizer on the whole stack, so a tap anywhere on the text opens
                // the report rather than toggling the check.
                var SearchReports = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                SearchReports.Tapped += root.SearchReports_Clicked;
                detailsStack.GestureRecognizers.Add(SearchReports);

                var titleLabel = CreateDetailLabel(0, null, NamedSize.Small, "displayTitle", null, "HelveticaBold");
                // No bold attribute is requested; on Android the HelveticaBold family passed above
                // supplies the weight.
                titleLabel.FontAttributes = FontAttributes.None;
                detailsStack.Children.Add(titleLabel);
                detailsStack.Children.Add(CreateDetailLabel(1, new Thickness(0, 0, 10, 0), NamedSize.Caption, "displayReportId", "Report ID: {0}", "HelveticaRegular"));
                detailsStack.Children.Add(CreateDetailLabel(2, null, NamedSize.Caption, "DisplayReportTitle", "Type: {0}", "HelveticaRegular"));
                detailsStack.Children.Add(CreateDetailLabel(3, new Thickness(0, 0, 10, 0), NamedSize.Caption, "displayLocalDateTime1", null, "HelveticaRegular"));

                grid_content_reports.Children.Add(detailsStack);
                reprots_frame.Content = grid_content_reports;
                outerGrid.Children.Add(reprots_frame);
                cell.View = outerGrid;
                return cell;
            }

            /// <summary>
            /// A null margin leaves the label's default margin. A null stringFormat shows the bound
            /// value as is; with "Report ID: {0}" and a bound value of 42 the text reads "Report
            /// ID: 42".
            /// </summary>
            private static Label CreateDetailLabel(int row, Thickness? margin, NamedSize size, string path, string stringFormat, string androidFont)
            {
                var label = new Label
                {
                    FontSize = Device.GetNamedSize(size, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontFamily = PlatformFontFamily(androidFont)
                };
                if (margin.HasValue)
                    label.Margin = margin.Value;
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                return label;
            }

            /// <summary>
            /// iOS and UWP ignore the argument and use one fixed family. Android uses the given
            /// name. Any other platform gets null, which leaves the default font.
            /// </summary>
            private static string PlatformFontFamily(string androidFont)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "HelveticaNeue MediumCond";
                    case Device.Android:
                        return androidFont;
                    case Device.UWP:
                        // The UWP value is the font file path, then '#', then the family name
                        // inside that file.
                        return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                    default:
                        return null;
                }
            }
        }
    }
}
