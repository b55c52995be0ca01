/*
 * Builds a read-only review of an inspection as nested Xamarin.Forms views, one bordered card per
 * inspection category, and puts them into the slInspView layout. For each category it asks
 * sectionItemService for the items in that category. From the items' inspection fields it builds a
 * table whose heading row comes from the distinct field names. Each item that has a displayable
 * field then gets its own row of answers below those headings. Every service query is scoped by
 * the page's inventoryId. BindItems is then given the same grid and items, and its result is added
 * below the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using TheInventoryManager.Utility;
using TheInventoryManager.Services;

using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Rebuilds the whole review from the given headers, with one card per header in list
        /// order. Any exception stops the loop; cards already added stay on screen, and the error
        /// is logged and shown instead of thrown.
        /// </summary>
        public void BindDataInventory(List<InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
              
                // Clearing first lets the method be called again to refresh the view without
                // duplicating cards.
                slInspView.Children.Clear();
                foreach (InspectionItemHeader inspectionItemHeader in inspectionItemHeaders)
                {
                    // The outer frame's background shows only through the inner frame's 1-unit
                    // margin, so it acts as a thin grey border. On Windows it is transparent, so
                    // no border shows there.
                    Frame outerFrame = new Frame
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        CornerRadius = 0,
                        HasShadow = false,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent
                    };

                    // Margin 1 insets the card content so the outer frame's colour shows around
                    // it.
                    Frame innerFrame = new Frame
                    {
                        Margin = 1,
                        CornerRadius = 0,
                        Padding = 0,
                        HasShadow = false
                    };
                    // The bottom padding of 10 leaves space under the table before the next card.
                    StackLayout stack = new StackLayout
                    {
                        Padding = new Thickness(0,0,0,10),
                        Spacing = 10
                    };

                    // Both children go into the same cell, so the label is drawn over the image
                    // and the image serves as the title bar background.
                    Grid header = new Grid
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };


                    // Aspect.Fill stretches the image to the 40-unit header cell without keeping
                    // its proportions.
                    Image back = new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = "Icon_Header.png"
                    };

                    // The category name is the card title, and the same name is the key for the
                    // item query below.
                    Label header_text = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = inspectionItemHeader.InspectionCategoryName,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    header.Children.Add(back);
                    header.Children.Add(header_text);

                    stack.Children.Add(header);

                    // Row and Column are cursors into grdItems. Every cell placement below reads
                    // them, so the order in which they are advanced decides where each view lands.
                    int Row = 0;
                    int Column = 0;

                    // Zero row and column spacing makes the 1-unit BoxViews of neighbouring cells
                    // touch, so together they draw continuous table lines.
                    Grid grdItems = new Grid
                    {
                        Margin = 0,
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // The items in this category become the table rows, in the order the service
                    // returns them.
                    var items = sectionItemService.GetInspHeaderBycategoryName(inventoryId,inspectionItemHeader.InspectionCategoryName);
                    // An empty category gets no table and no BindItems section, so its card shows
                    // only the title bar.
                    if (items.Count() > 0)
                    {
                        // One Auto-height row is defined per item, so each row grows to fit its
                        // wrapped text.
                        for (int y = 0; y < items.Count(); y++)
                        {
                            grdItems.RowDefinitions.Add(new RowDefinition
                            {
                                Height = GridLength.Auto
                            });
                        }

                        // Column 0 (item names) takes the remaining width, and the next two
                        // columns are fixed at 100 units each.
                        grdItems.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = GridLength.Star
                       
                        });
                        grdItems.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = 100

                        });
                        grdItems.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = 100

                        });

                        // This label is the heading cell over the item-name column at row 0,
                        // column 0.
                        Label lblEmptyItemName = new Label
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
                        grdItems.Children.Add(lblEmptyItemName, Column, Row);


                        // StartAndExpand with WidthRequest 1 pins a 1-unit black line to the
                        // cell's left edge, and the next BoxView uses EndAndExpand for the right
                        // edge, giving the cell vertical borders.
                        BoxView boxViewStart = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            WidthRequest = 1,
                            Margin = 0,
                            Color = Color.Black
                        };
                        grdItems.Children.Add(boxViewStart, Column, Row);
                        BoxView boxView = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            WidthRequest = 1,
                            Margin = 0,
                            Color = Color.Black
                        };
                        grdItems.Children.Add(boxView, Column, Row);
                        // Moving to column 1 makes the field-name headings start right after the
                        // item-name column.
                        Column++;


                        // This list gathers the fields of every item in the category, and only
                        // their field names are used, to build the headings. The rows later read
                        // fields through a different call, GetInspItemsByItemId.
                        List<InspectionItem> lstAllItems = new List<InspectionItem>();

                        foreach (var item in items)
                        {
                            // Each item's fields are appended after the previous item's, which
                            // sets the first-seen order that GroupBy keeps.
                            var inspItems = sectionItemService.GetInspItemByItemId(inventoryId, item.ItemID);
                            if (inspItems.Count() > 0)
                            {
                                foreach (var inspectionItem in inspItems)
                                    lstAllItems.Add(inspectionItem);
                            }
                        }

                        // GroupBy keeps first-seen order, so the headings follow the order in
                        // which field names first appear. Answers in each row are placed under
                        // the heading of their field name, whatever order the item lists them in.
                        var results = lstAllItems.GroupBy(x => x.FieldName).ToList();

                        // Each non-excluded group adds one heading and advances Column. For
                        // example, groups Condition, Comments and Risk put Condition in column 1
                        // and Comments in column 2 spanning two columns, and Risk gets no heading.
                        if (results.Count() > 0)
                        {
                            foreach (var item in results)
                            {
                                // Recommendations and Risk fields are left out of the table here,
                                // and the same two names are filtered out again in the row loop so
                                // the headings and cells stay in step.
                                if (item.Key != "Recommendations" && item.Key != "Risk")
                                {
                                    Label gridValue = new Label
                                    {
                                        FontFamily = fontBold,
                                        FontAttributes = FontAttributes.Bold,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        Text = item.Key.Trim(),
                                        Margin = new Thickness(5, 0, 0, 0),
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontSize = 14,
                                        TextColor = Color.Black,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand
                                    };
                                    BoxView boxView_2 = new BoxView
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        WidthRequest = 1,
                                        Margin = 0,
                                        Color = Color.Black
                                    };

                                    // A Comments heading spans two columns to give free text more
                                    // width. Its right border is spanned the same way so the line
                                    // sits at the far edge of the merged cell.
                                    if (item.Key == "Comments")
                                    {
                                        grdItems.Children.Add(gridValue, Column, Row);
                                        Grid.SetColumnSpan(gridValue, 2);
                                        grdItems.Children.Add(boxView_2, Column, Row);
                                        Grid.SetColumnSpan(boxView_2, 2);
                                    }
                                    else
                                    {
                                        grdItems.Children.Add(gridValue, Column, Row);
                                        grdItems.Children.Add(boxView_2, Column, Row);
                                    }

                                    Column++;
                                }
                            }
                        }

                        // The top and bottom rules of the heading row span the three defined
                        // columns.
                        BoxView boxViewtTop = new BoxView
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                            Margin = 0,
                            Color = Color.Black
                        };
                        grdItems.Children.Add(boxViewtTop, 0, Row);
                        Grid.SetColumnSpan(boxViewtTop, 3);


                        BoxView boxViewBottom = new BoxView
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                            Margin = 0,
                            Color = Color.Black
                        };
                        grdItems.Children.Add(boxViewBottom, 0, Row);
                        Grid.SetColumnSpan(boxViewBottom, 3);

                        // Row moves to 1 for the first item. The Column increment has no effect on
                        // placement, because each item row resets Column to 0 before using it.
                        Row++;
                        Column++;

                        // Items are visited in the same order as when the headings were built, but
                        // a row is only created for items that have at least one displayable
                        // field.
                        foreach (var item in items)
                        {
                            // The row's fields come from this per-item query, so a field name with
                            // no heading from the earlier query still goes through HeaderColumn
                            // like any other.
                            var inspectionItems = sectionItemService.GetInspItemsByItemId(inventoryId, item.ItemID);

                            // An item whose only fields are Recommendations or Risk gets no row
                            // and does not advance Row. For example, with items A and B, where B
                            // has only a Risk field, A takes row 1 and Row ends at 2.
                            if (inspectionItems.Where(x => x.FieldName != "Recommendations" && x.FieldName != "Risk").Count() > 0)
                            {
                                // Column is reset so the item name and its left and right borders
                                // go into column 0.
                                Column = 0;
                                Label gridValue = new Label
                                {
                                    FontFamily = fontMedium,
                                    HorizontalTextAlignment = TextAlignment.Start,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = item.ItemName.Trim(),
                                    Margin = new Thickness(5, 0, 0, 0),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 12,
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand
                                };
                                BoxView boxViewStart1 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.StartAndExpand,
                                    WidthRequest = 1,
                                    Margin = 0,
                                    Color = Color.Black
                                };
                                BoxView boxView1 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    WidthRequest = 1,
                                    Margin = 0,
                                    Color = Color.Black
                                };

                                grdItems.Children.Add(boxViewStart1, Column, Row);
                                grdItems.Children.Add(gridValue, Column, Row);
                                grdItems.Children.Add(boxView1, Column, Row);

                                // This increment is replaced straight away by the explicit Column
                                // = 1 below, which is where answers start.
                                Column++;

                                if (inspectionItems.Count() > 0)
                                {
                                    // Answers start in column 1, the first heading column.
                                    Column = 1;

                                    foreach (var insItems in inspectionItems)
                                    {
                                        if (insItems.FieldName != "Recommendations" && insItems.FieldName != "Risk")
                                        {
                                            // The heading groups are filtered the same way as the
                                            // heading row, so the column found here matches a
                                            // heading position. The current Column is passed in so
                                            // HeaderColumn can fall back to or build on it.
                                            Column = HeaderColumn(results.Where(g => g.Key != "Recommendations" && g.Key != "Risk").ToList(), insItems.FieldName, Column);
                                            // Null or empty answers skip the icon branch and fall
                                            // through to an empty text label, so the cell still
                                            // gets its border.
                                            if (!string.IsNullOrEmpty(insItems.FieldAnswer))
                                            {
                                                // The comparison is case-sensitive on the trimmed
                                                // answer. For example, " Good " shows the check
                                                // icon, while "good" is shown as plain text.
                                                if (insItems.FieldAnswer.Trim() == "Excellent" || insItems.FieldAnswer.Trim() == "Good" || insItems.FieldAnswer.Trim() == "Fair" || insItems.FieldAnswer.Trim() == "Poor")
                                                {
                                                    // Reaching this point means the answer is non-empty,
                                                    // so the IsVisible test always gives true. The half
                                                    // opacity softens the check mark.
                                                    Image selectedFlag = new Image
                                                    {
                                                        HeightRequest = 24,
                                                        WidthRequest = 24,
                                                        Opacity = 0.5,
                                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                        Source = "icon_CheckAns.png",
                                                        IsVisible = insItems.FieldAnswer != "" ? true : false
                                                    };
                                                    // The icon cell gets only a right border, matching
                                                    // the other answer cells.
                                                    BoxView boxViewFlag = new BoxView
                                                    {
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                                        WidthRequest = 1,
                                                        Margin = 0,
                                                        Color = Color.Black
                                                    };

                                                    grdItems.Children.Add(selectedFlag, Column, Row);
                                                    grdItems.Children.Add(boxViewFlag, Column, Row);

                                                    Column++;

                                                    // continue skips the text label below, so each
                                                    // answer fills exactly one cell, either an icon or
                                                    // text.
                                                    continue;
                                                }
                                            }
                                            
                                            // A null answer is shown as an empty string so that
                                            // Trim is never called on null.
                                            Label gridValue2 = new Label
                                            {
                                                FontFamily = fontMedium,
                                                HorizontalTextAlignment = TextAlignment.Start,
                                                VerticalTextAlignment = TextAlignment.Center,
                                                Text = insItems.FieldAnswer != null ? insItems.FieldAnswer.Trim(): string.Empty,
                                                LineBreakMode = LineBreakMode.WordWrap,
                                                FontSize = 12,
                                                Margin = new Thickness(5, 0, 0, 0),
                                                TextColor = Color.Black,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.CenterAndExpand
                                            };
                                            BoxView boxView_2 = new BoxView
                                            {
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                WidthRequest = 1,
                                                Margin = 0,
                                                Color = Color.Black
                                            };

                                            // A Comments answer spans two columns, like its
                                            // heading, so the text lines up under the merged
                                            // heading cell.
                                            if (insItems.FieldName == "Comments")
                                            {
                                                grdItems.Children.Add(gridValue2, Column, Row);
                                                Grid.SetColumnSpan(gridValue2, 2);
                                                grdItems.Children.Add(boxView_2, Column, Row);
                                                Grid.SetColumnSpan(boxView_2, 2);
                                            }
                                            else
                                            {
                                                grdItems.Children.Add(gridValue2, Column, Row);
                                                grdItems.Children.Add(boxView_2, Column, Row);
                                            }

                                            Column++;
                                        }
                                    }
                                }


                                // The bottom rule is placed in this item's row and spans the three
                                // defined columns, closing off the row.
                                BoxView boxViewBottom1 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.EndAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    HeightRequest = 1,
                                    Margin = 0,
                                    Color = Color.Black
                                };

                                grdItems.Children.Add(boxViewBottom1, 0, Row);
                                Grid.SetColumnSpan(boxViewBottom1, 3);

                                // Row advances only after an item has been drawn, so skipped items
                                // leave no blank rows.
                                Row++;
                            }
                        }
                        stack.Children.Add(grdItems);
                    }

                    // This check repeats the one above the table, so the BindItems section appears
                    // only for categories that have items.
                    if (items.Count() > 0)
                    {
                        StackLayout stkWrapError = new StackLayout
                        {
                            Padding = 0,
                            Spacing = 5
                        };

                        // The grid already added to the card is passed to BindItems starting at
                        // row 0, column 0 with the same items. Whatever it returns goes into a
                        // separate wrapping stack with spacing 5.
                        grdItems = BindItems(grdItems, 0, 0, items);
                        stkWrapError.Children.Add(grdItems);
                        stack.Children.Add(stkWrapError);
                    }

                    // The views are nested inside out: the stack into the inner frame, the inner
                    // frame into the bordered outer frame, and then the card into the page.
                    innerFrame.Content = stack;
                    outerFrame.Content = innerFrame;
                    slInspView.Children.Add(outerFrame);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the log file on a
                // new line tagged [Error], while the user sees only the exception message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
