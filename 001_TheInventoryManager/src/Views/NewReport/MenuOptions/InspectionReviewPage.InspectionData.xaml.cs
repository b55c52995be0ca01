/*
 * Builds the inspection section of the review page in code, turning each inspection category
 * header into a bordered card with a title banner and a table of its items. For each category, the
 * page's sectionItemService is queried with inventoryId: first for the category's items, then for
 * each item's field entries. The distinct field names across all entries become the table's header
 * columns, and each item then fills one row with disabled checkboxes and comment text. The fields
 * fontMedium, fontBold, sectionItemService, inventoryId and slInspView are shared with the rest of
 * the partial page class. Any exception stops the build, is written to the log file and is shown
 * to the user.
 */
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Produces one card per header, in list order, each holding a banner, a field table and a
        /// block from BindItems. A null list throws inside the try and is handled by the catch at
        /// the end.
        /// </summary>
        public void BindDataInspection(System.Collections.Generic.List<InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
                // Clearing first means a repeated call rebuilds the whole section instead of
                // stacking duplicate cards under the old ones.
                slInspView.Children.Clear();

                for (int i = 0; i < inspectionItemHeaders.Count; i++)
                {
                    // The outer frame's background only shows through the inner frame's 1-unit
                    // margin, so it works as a thin border around the card. On Windows it is
                    // transparent, so no border shows there.
                    var frameBorder = new Frame
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        CornerRadius = 0,
                        HasShadow = false,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent
                    };

                    var frame = new Frame
                    {
                        Margin = 1,
                        CornerRadius = 0,
                        Padding = 0,
                        HasShadow = false
                    };

                    // Holds the banner, the table and the BindItems block in that order; the
                    // bottom padding of 10 keeps the last block off the card's edge.
                    var stackLayoutItem = new StackLayout
                    {
                        Spacing = 10,
                        Padding = new Thickness(0,0,0,10)
                    };



                    // The banner has a fixed height of 40, so a category name that wraps past that
                    // height is clipped rather than growing the banner.
                    var headerGridLayout = new Grid
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    // The image and the label both land in cell 0,0 of the banner grid; the label
                    // is added second, so it is drawn on top and the image, stretched by
                    // Aspect.Fill, acts as the banner background.
                    var headerGridImg = new Image { Source = "Icon_Header.png", Aspect = Aspect.Fill };
                    var headerGridName = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = inspectionItemHeaders[i].InspectionCategoryName,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White
                    };

                    headerGridLayout.Children.Add(headerGridImg);
                    headerGridLayout.Children.Add(headerGridName);
                    stackLayoutItem.Children.Add(headerGridLayout);

                    // total is the current table row and column the current column; both are
                    // advanced by hand as cells are placed, starting at the top-left header cell.
                    int total = 0;
                    int column = 0;

                    Grid itemGridLayout = new Grid
                    {
                        Margin = 0,
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    #region for header name
                    // Each item of this category becomes a table row, and its ItemID is the key
                    // for the field queries below. When the result is empty the card shows only
                    // the banner.
                    var dataList = sectionItemService.GetInspHeaderBycategoryName(inventoryId, inspectionItemHeaders[i].InspectionCategoryName);

                    if (dataList.Count() > 0)
                    {
                        // One auto-height row is declared per item, so each row sizes to its
                        // tallest cell, such as a wrapped comment.
                        for (int j = 0; j < dataList.Count; j++)
                        {
                            itemGridLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        }


                        #region set headers
                        // Six columns: the first and last are star columns that share the leftover
                        // width equally, with fixed widths of 80, 50, 50 and 50 between them. The
                        // SetColumnSpan calls with 6 below rely on this count.
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                        itemGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        var itemGridName = new Label
                        {
                            FontFamily = fontBold,
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = "Item Name",
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 14,
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.Black
                        };
                        // Row 0, column 0 holds the item-name header.
                        itemGridLayout.Children.Add(itemGridName, column, total);

                        // Cell borders are 1-wide black BoxViews placed in the same cell as the
                        // content: Start alignment puts this one on the cell's left edge, and End
                        // alignment puts the next one on its right edge.
                        var boxView1 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black,

                        };
                        itemGridLayout.Children.Add(boxView1, column, total);

                        var boxView2 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black
                        };
                        itemGridLayout.Children.Add(boxView2, column, total);
                        #endregion

                        // Field headers start at column 1, right after the item-name column.
                        column++;
                        #region getting headers
                        // Entries of every item in the category are pooled, so the header row
                        // covers each field name that any item has, not only those of the first
                        // item.
                        var newInpList = new System.Collections.Generic.List<InspectionItem>();
                        foreach (var item in dataList)
                        {
                            // Entries are fetched per item with GetInspItemByItemId and appended
                            // in item order, which sets the first-appearance order the grouping
                            // below relies on.
                            var inspList = sectionItemService.GetInspItemByItemId(inventoryId, item.ItemID);
                            if (inspList.Count() > 0)
                            {
                                foreach (var insp in inspList)
                                {
                                    newInpList.Add(insp);
                                }
                            }

                        }

                        // Grouping by field name gives one header column per distinct field, in
                        // order of its first appearance across all items. Item rows later place
                        // each field under the header of its name, whatever order the item lists
                        // its fields in.
                        var list = newInpList.GroupBy(x => x.FieldName).ToList();
                        if (list.Count() > 0)
                        {
                            foreach (var item in list)
                            {

                                // Recommendations and Risk get no header column here, and the row
                                // loop below filters the same two names, so the two filters must
                                // stay in step or cells would shift against their headers.
                                if (item.Key != "Recommendations" && item.Key != "Risk")
                                {
                                    var itemGridName1 = new Label
                                    {
                                        FontFamily = fontBold,
                                        FontAttributes = FontAttributes.Bold,
                                        Margin = new Thickness(5, 0, 0, 0),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        Text = item.Key.Trim(),
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontSize = 14,
                                        TextColor = Color.Black
                                    };

                                    // Only a right-edge line is drawn for a field header; the
                                    // previous cell's right line already forms its left border.
                                    var boxView4 = new BoxView
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        Margin = 0,
                                        WidthRequest = 1,
                                        Color = Color.Black
                                    };

                                    if (item.Key == "Comments")
                                    {
                                        itemGridLayout.Children.Add(itemGridName1, column, total);
                                        itemGridLayout.Children.Add(boxView4, column, total);
                                    }
                                    else
                                    {
                                        itemGridLayout.Children.Add(itemGridName1, column, total);
                                        itemGridLayout.Children.Add(boxView4, column, total);
                                    }

                                    // Each shown field name takes the next column. For example,
                                    // groups Good, Risk and Comments give Good column 1 and
                                    // Comments column 2, and Risk takes none.
                                    column++;
                                }
                            }
                        }
                        // Horizontal rules at the top and bottom of the header row. Each spans all
                        // six columns, so the line runs under every header cell however many field
                        // headers were placed.
                        var boxView3 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        itemGridLayout.Children.Add(boxView3, 0, total);
                        Grid.SetColumnSpan(boxView3, 6);

                        var boxView5 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        itemGridLayout.Children.Add(boxView5, 0, total);
                        Grid.SetColumnSpan(boxView5, 6);

                        // Item rows start at row 1, below the header row.
                        total++;
                        column++;
                        #endregion

                        #region for row
                        foreach (var name in dataList)
                        {
                            // Each item's field entries are fetched again for its own row, this
                            // time through GetInspItemsByItemId.
                            var items = sectionItemService.GetInspItemsByItemId(inventoryId, name.ItemID);

                            // An item with no entries, or whose entries are all Recommendations or
                            // Risk, gets no row and does not advance total.
                            if (items.Where(x => x.FieldName != "Recommendations" && x.FieldName != "Risk").Count() > 0)
                            {
                                // Each row restarts at column 0 for the item name.
                                column = 0;

                                #region col1 = ItemName
                                var itemGridLabel = new Label
                                {
                                    FontFamily = fontMedium,
                                    Margin = new Thickness(5, 0, 0, 0),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Start,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = name.ItemName.Trim(),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 12,
                                    TextColor = Color.Black
                                };

                                // boxView6 draws the left outer edge of the table on this row.
                                var boxView6 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.StartAndExpand,
                                    Margin = 0,
                                    WidthRequest = 1,
                                    Color = Color.Black
                                };
                                itemGridLayout.Children.Add(boxView6, column, total);

                                var boxView7 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    Margin = 0,
                                    WidthRequest = 1,
                                    Color = Color.Black
                                };

                                // The name label and its right line share column 0 of the current
                                // row.
                                itemGridLayout.Children.Add(itemGridLabel, column, total);
                                itemGridLayout.Children.Add(boxView7, column, total);
                                #endregion

                                column++;

                                #region fields

                                if (items.Count() > 0)
                                {
                                    // Fields start at column 1, matching the header row.
                                    column = 1;
                                    foreach (var itemAns in items)
                                    {
                                        if (itemAns.FieldName != "Recommendations" && itemAns.FieldName != "Risk")
                                        {
                                            // HeaderColumn receives the header groups with the
                                            // same two names filtered out, the field name and the
                                            // running column, and its result is the column where
                                            // this field's cell goes.
                                            column = HeaderColumn(list.Where(g => g.Key != "Recommendations" && g.Key != "Risk").ToList(), itemAns.FieldName, column);
                                            // The four rating names are compared after Trim, so
                                            // names with surrounding spaces still render as
                                            // checkboxes.
                                            if (itemAns.FieldName.Trim() == "Excellent" || itemAns.FieldName.Trim() == "Good" || itemAns.FieldName.Trim() == "Fair" || itemAns.FieldName.Trim() == "Poor")
                                            {
                                                var checkBox = new CheckBox
                                                {
                                                    HeightRequest = 25,
                                                    WidthRequest = 25,
                                                    IsEnabled = false,
                                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                    Color = Color.FromHex("#004a97")
                                                };

                                                // Any non-blank answer other than the exact text
                                                // false ticks the box. For example, true or X ticks
                                                // it, while false, empty, whitespace or null leave
                                                // it clear. False with a capital F ticks it, because
                                                // the comparison is case-sensitive.
                                                if (itemAns.FieldAnswer != "false" && !string.IsNullOrWhiteSpace(itemAns.FieldAnswer))
                                                {
                                                    checkBox.IsChecked = true;
                                                }
                                                else
                                                {
                                                    checkBox.IsChecked = false;
                                                }

                                                // On Windows and Windows Phone the checkbox gets an
                                                // extra left margin of 10 within its centred cell.
                                                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                                                {
                                                    checkBox.Margin = new Thickness(10, 0, 0, 0);
                                                }

                                                // Right border of the rating cell, drawn in the same
                                                // cell as the checkbox.
                                                var nfreebox1 = new BoxView
                                                {
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                                    Margin = 0,
                                                    WidthRequest = 1,
                                                    Color = Color.Black
                                                };

                                                itemGridLayout.Children.Add(checkBox, column, total);
                                                itemGridLayout.Children.Add(nfreebox1, column, total);
                                            }
                                            else if (itemAns.FieldName == "Comments")
                                            {
                                                #region Field1
                                                // Comment text is top-aligned and wraps, so a long
                                                // comment grows the auto row height. Unlike the
                                                // rating names, Comments is matched here without
                                                // Trim.
                                                var itemGridLabel1 = new Label
                                                {
                                                    FontFamily = fontMedium,
                                                    Margin = new Thickness(5, 0, 0, 0),
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    HorizontalTextAlignment = TextAlignment.Start,
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalTextAlignment = TextAlignment.Start,
                                                    Text = itemAns.FieldAnswer,
                                                    LineBreakMode = LineBreakMode.WordWrap,
                                                    FontSize = 12,
                                                    TextColor = Color.Black
                                                };

                                                // Right border of the comment cell, matching the
                                                // header's right line in the same column.
                                                var boxView15 = new BoxView
                                                {
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                                    Margin = 0,
                                                    WidthRequest = 1,
                                                    Color = Color.Black
                                                };

                                                if (itemAns.FieldName == "Comments")
                                                {
                                                    itemGridLayout.Children.Add(itemGridLabel1, column, total);
                                                    itemGridLayout.Children.Add(boxView15, column, total);
                                                }
                                                else
                                                {
                                                    itemGridLayout.Children.Add(itemGridLabel1, column, total);
                                                    itemGridLayout.Children.Add(boxView15, column, total);
                                                }
                                                #endregion
                                            }
                                            // column advances after every shown field, including a
                                            // field that is neither a rating nor Comments and so
                                            // draws nothing in its cell.
                                            column++;
                                        }

                                    }
                                }

                                // Bottom rule of this item's row, spanning all six columns.
                                var boxView8 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.EndAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Margin = 0,
                                    HeightRequest = 1,
                                    Color = Color.Black
                                };
                                itemGridLayout.Children.Add(boxView8, 0, total);
                                Grid.SetColumnSpan(boxView8, 6);

                                #endregion
                                // Only rows that are actually drawn advance total, so the next
                                // drawn item takes the next grid row with no gap.
                                total++;
                            }
                        }
                        // The finished table goes under the banner in the card's stack.
                        stackLayoutItem.Children.Add(itemGridLayout);


                        #endregion
                    }
                    #endregion

                    #region EDPR
                    // A second block, built by BindItems from the same items, follows the table
                    // only when the category has items.
                    if (dataList.Count() > 0)
                    {
                        var stackLayoutEDPR = new StackLayout
                        {
                            Spacing = 5,
                            Padding = 0
                        };

                        // BindItems is handed the current grid, a start row of 0, a start column
                        // of 0 and the item list. The grid it returns replaces the local reference
                        // and is placed inside its own stack.
                        itemGridLayout = BindItems(itemGridLayout, 0, 0, dataList);
                        stackLayoutEDPR.Children.Add(itemGridLayout);
                        stackLayoutItem.Children.Add(stackLayoutEDPR);
                    }
                    #endregion

                    // The stack goes inside the inner frame, which goes inside the border frame,
                    // which is appended to slInspView, so cards appear in header order.
                    frame.Content = stackLayoutItem;
                    frameBorder.Content = frame;
                    slInspView.Children.Add(frameBorder);
                }
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, is logged on a new line
                // tagged [Error]. Cards added before the failure stay on screen and later ones are
                // not built.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                // Only the exception message, not the stack trace, is shown to the user.
                Common.DisplayErrorMessage(e.Message);
            }
        }
    }
}
