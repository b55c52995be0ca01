/*
 * Builds the inspection review view for report layout 6. For every inspection category it renders
 * a bordered card with a title banner and a table of items and their answers. Each category's
 * items come from the section item service, and their inspection items are gathered and grouped by
 * field name to form the answer column headings. Each item then gets a row holding its name and
 * its answers. Cell borders are drawn with 1-unit BoxViews stacked in the same grid cells as the
 * labels, and any exception is logged to file and shown to the user as an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Depends on the page's inventoryId, sectionItemService, fontMedium and fontBold being set
        /// before it runs. An empty list leaves the view with no cards.
        /// </summary>
        public void BindReportLayout6(List<Domain.Local.InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
                // Clearing first means each call replaces the previous layout rather than
                // appending to it, so the method can be called again without duplicating cards.
                slInspView.Children.Clear();

                foreach (var inspectionItemHeader in inspectionItemHeaders)
                {
                    // The outer frame's background shows through the inner frame's 1-unit margin,
                    // giving each card a thin grey outline. On Windows that background is
                    // transparent, so no outline shows.
                    Frame frmMain = new Frame
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        HasShadow = false,
                        CornerRadius = 0,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent,
                    };
                    // Zero padding keeps the content flush against that 1-unit gap, so the outline
                    // stays one unit wide on every side.
                    Frame frmInner = new Frame
                    {
                        Margin = 1,
                        HasShadow = false,
                        CornerRadius = 0,
                        Padding = 0,
                    };
                    StackLayout stackLayout = new StackLayout()
                    {
                        Spacing = 10,
                        Padding = new Thickness(0, 0, 0, 10),
                    };
                    // The image and the label share the grid's single cell, so the image,
                    // stretched with Aspect.Fill, sits behind the centred white category name as a
                    // 40-unit banner.
                    var titleGrid = new Grid()
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    var imgTitle = new Image()
                    {
                        Aspect = Aspect.Fill,
                        Source = "Icon_Header.png"
                    };
                    var lblTitle = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = inspectionItemHeader.InspectionCategoryName,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    titleGrid.Children.Add(imgTitle);
                    titleGrid.Children.Add(lblTitle);
                    stackLayout.Children.Add(titleGrid);
                    // row and col track the next grid cell to fill. Row 0 is the heading row, and
                    // each item takes one row below it.
                    int row = 0;
                    int col = 0;
                    var grid = new Grid()
                    {
                        Margin = 0,
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Looks up this category's items for the current inventory. If none come back,
                    // the card shows only its title banner and the table grid is never added.
                    var headerItems = sectionItemService.GetInspHeaderBycategoryName(inventoryId, inspectionItemHeader.InspectionCategoryName);
                    if (headerItems.Count() > 0)
                    {
                        // Defines one Auto-height row per item. The heading row uses row 0, so
                        // items occupy rows 1 to n.
                        for (int i = 0; i < headerItems.Count(); i++)
                        {
                            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        }
                        // The item name column takes the remaining width, followed by four fixed
                        // 100-unit answer columns. The horizontal rules added later span exactly
                        // these five columns.
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });

                        var itemNameL = new Label
                        {
                            FontFamily = fontBold,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = "Item Name",
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 14,
                            Margin = new Thickness(5, 0, 0, 0),
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        // Each cell is several views in the same cell: the text plus 1-unit-wide
                        // BoxViews aligned to the start or end edge. Because they fill the height,
                        // these draw the cell's left and right borders.
                        grid.Children.Add(itemNameL, col, row);
                        var itemNameBxv = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black
                        };
                        grid.Children.Add(itemNameBxv, col, row);
                        var endbxv = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black
                        };
                        grid.Children.Add(endbxv, col, row);
                        // Answer headings start at column 1.
                        col++;

                        // Collects the inspection items of every item in the category into one
                        // list, so the field names across the whole category decide the headings,
                        // not those of a single item. For example, if item A has Condition and
                        // Comments and item B has Condition and Cleanliness, the groups are
                        // Condition, Comments and Cleanliness, in columns 1, 2 and 3.
                        var listofins = new List<Domain.Local.InspectionItem>();
                        foreach (var headers in headerItems)
                        {
                            // An item that returns no inspection items adds no headings, but it
                            // still gets its own row later.
                            var insDetails = sectionItemService.GetInspItemByItemId(inventoryId, headers.ItemID);
                            if (insDetails.Count() > 0)
                            {
                                foreach (var item in insDetails)
                                {
                                    listofins.Add(item);
                                }
                            }
                        }
                        // GroupBy keeps the order in which each field name first appears, and that
                        // order sets the column order of the headers. Answers below are placed
                        // in the column whose header matches their field name, whatever order
                        // each item returns its fields in.
                        var groupedins = listofins.GroupBy(x => x.FieldName).ToList();
                        // Each distinct field name becomes one heading label with a right border.
                        // The key is trimmed only for display; grouping uses the untrimmed name.
                        if (groupedins.Count() > 0)
                        {
                            foreach (var header in groupedins)
                            {
                                var lblHea = new Label
                                {
                                    FontFamily = fontBold,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = header.Key.Trim(),
                                    Margin = new Thickness(5, 0, 0, 0),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 14,
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand
                                };

                                var bxv = new BoxView()
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    Margin = 0,
                                    WidthRequest = 1,
                                    Color = Color.Black
                                };
                                // Both branches place the heading the same way, so a Comments
                                // heading gets the same cell and border as any other field.
                                if (header.Key == "Comments")
                                {
                                    grid.Children.Add(lblHea, col, row);
                                    grid.Children.Add(bxv, col, row);
                                }
                                else
                                {
                                    grid.Children.Add(lblHea, col, row);
                                    grid.Children.Add(bxv, col, row);
                                }
                                col++;
                            }
                        }

                        // The top and bottom rules of the heading row are added at column 0 and
                        // stretched across all five columns with SetColumnSpan. Their vertical
                        // options align them to the top and bottom edges of row 0.
                        var topBxv = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        grid.Children.Add(topBxv, 0, row);
                        Grid.SetColumnSpan(topBxv, 5);
                        var botBxv = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        grid.Children.Add(botBxv, 0, row);
                        Grid.SetColumnSpan(botBxv, 5);
                        // Moves to row 1, the first item row.
                        row++;
                        col++;



                        // Items get one row each, in the order the service returned them.
                        foreach (var headerItem in headerItems)
                        {
                            // Fetches this item's answers with a different service call from the
                            // one used to build the headings. These are the values written into
                            // the row.
                            var liInDets = sectionItemService.GetInspItemsByItemId(inventoryId, headerItem.ItemID);
                            // Resetting col to 0 makes the item name always land in the first
                            // column.
                            col = 0;
                            var lblItem = new Label
                            {
                                FontFamily = fontMedium,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = headerItem.ItemName.Trim(),
                                Margin = new Thickness(5, 0, 0, 0),
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 12,
                                TextColor = Color.Black,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand
                            };
                            var itembxv = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Margin = 0,
                                WidthRequest = 1,
                                Color = Color.Black
                            };
                            var enditembxv = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Margin = 0,
                                WidthRequest = 1,
                                Color = Color.Black
                            };
                            // The left border, the name and the right border share column 0 of
                            // this row.
                            grid.Children.Add(itembxv, col, row);
                            grid.Children.Add(lblItem, col, row);
                            grid.Children.Add(enditembxv, col, row);
                            // When the item has no answers, the row shows only its name, its
                            // borders and its bottom rule.
                            col++; if (liInDets.Count() > 0)
                            {
                                // Answers default to the first answer column, directly after
                                // the item name.
                                col = 1;
                                foreach (var det in liInDets)
                                {
                                    // The current col is passed to HeaderColumn together with the
                                    // grouped headings. The column it returns is where this answer
                                    // and its right border go, and the col++ below then moves one
                                    // past it for the next answer.
                                    col = HeaderColumn(groupedins, det.FieldName, col);
                                    // The answer text is top-aligned and word-wrapped, so a long
                                    // answer runs onto further lines within its column's width.
                                    var lblInsDet = new Label
                                    {
                                        FontFamily = fontMedium,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Start,
                                        Text = det.FieldAnswer,
                                        Margin = new Thickness(5, 0, 0, 0),
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontSize = 12,
                                        TextColor = Color.Black,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand
                                    };
                                    var bxv = new BoxView()
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        Margin = 0,
                                        WidthRequest = 1,
                                        Color = Color.Black
                                    };
                                    // As with the headings, a Comments answer is placed exactly
                                    // like any other answer.
                                    if (det.FieldName == "Comments")
                                    {
                                        grid.Children.Add(lblInsDet, col, row);
                                        grid.Children.Add(bxv, col, row);
                                    }
                                    else
                                    {
                                        grid.Children.Add(lblInsDet, col, row);
                                        grid.Children.Add(bxv, col, row);
                                    }
                                    col++;
                                }
                            }
                            // A rule along the bottom edge of each item row, spanning all five
                            // columns, closes the row. Together with the heading row's rules,
                            // these draw the table's horizontal lines.
                            var botbxv = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = 0,
                                HeightRequest = 1,
                                Color = Color.Black
                            };
                            grid.Children.Add(botbxv, 0, row);
                            Grid.SetColumnSpan(botbxv, 5);
                            // Advances to the next item's row.
                            row++;
                        }
                        // The table is added only inside the check that built it, so a category
                        // with no items contributes just its banner.
                        stackLayout.Children.Add(grid);
                    }

                    // Nests the content in the inner frame and the inner frame in the outer one,
                    // then adds the finished card to slInspView. Cards appear in the order of
                    // inspectionItemHeaders.
                    frmInner.Content = stackLayout;
                    frmMain.Content = frmInner;
                    slInspView.Children.Add(frmMain);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the log on a new
                // line with an [Error] prefix, while the user sees only the message. Any cards
                // added before the failure remain in slInspView.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
