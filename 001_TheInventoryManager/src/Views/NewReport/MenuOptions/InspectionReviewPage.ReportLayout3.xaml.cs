/*
 * Rebuilds the children of slInspView as one card per entry in the list passed in. Each card has a
 * banner showing the category name and a ruled table of that category's inspection items. For each
 * category, sectionItemService is queried by the page's inventoryId for the item headers in that
 * category. The answers found for those items set the table's columns, and each item header
 * becomes a row with its answers placed under the matching column. The page's fonts, service,
 * inventoryId and slInspView are shared state read here. Any exception stops the build, is written
 * to the log and is shown as an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Only the InspectionCategoryName of each passed header is read; the items themselves are
        /// fetched again per category from the service, so the list mainly sets how many cards
        /// there are and in what order.
        /// </summary>
        public void BindReportLayout3(List<InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
                // Clearing first lets this method be called again without stacking duplicate
                // cards. It also means the view is empty if the list is empty.
                slInspView.Children.Clear();
                foreach (var item in inspectionItemHeaders)
                {
                    // The outer frame's background shows through the 1-unit margin of the inner
                    // frame and draws a thin border round each card. On Windows it is transparent,
                    // so no border colour is drawn there.
                    var itemHeaderFrame = new Frame()
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        HasShadow = false,
                        CornerRadius = 0,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent,
                    };
                    // Margin 1 is the gap that exposes the outer frame's colour as the card
                    // border.
                    var contentItemsFrame = new Frame()
                    {
                        Margin = 1,
                        CornerRadius = 0,
                        Padding = 0,
                        HasShadow = false
                    };
                    // The bottom padding of 10 leaves space under the table inside the card;
                    // Spacing separates the banner from the table.
                    var itemMainStackLayout = new StackLayout()
                    {
                        Spacing = 10,
                        Padding = new Thickness(0, 0, 0, 10),
                    };

                    // The image and the label are both added without a row or column, so both sit
                    // in cell 0,0. The label is drawn on top of the stretched image, forming a
                    // 40-high banner.
                    var headerGrid = new Grid()
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    var headerImage = new Image()
                    {
                        Aspect = Aspect.Fill,
                        Source = "Icon_Header.png",
                    };

                    var headerContent = new Label()
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.InspectionCategoryName,
                        FontSize = 16.0,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    headerGrid.Children.Add(headerImage);
                    headerGrid.Children.Add(headerContent);

                    itemMainStackLayout.Children.Add(headerGrid);

                    // rowCount and columnCount are the running grid coordinates for every cell
                    // added to itemsLayout below. Row 0 is the column-title row and each item
                    // header takes the next row.
                    int rowCount = 0;
                    int columnCount = 0;

                    // Padding 10 with zero spacing lets the 1-unit BoxView lines of neighbouring
                    // cells meet and read as continuous table rules.
                    var itemsLayout = new Grid()
                    {
                        Margin = 0,
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // When this returns nothing, the whole table block is skipped and the card
                    // shows only its banner.
                    var inspHeaderList = sectionItemService.GetInspHeaderBycategoryName(inventoryId, item.InspectionCategoryName);
                    if (inspHeaderList.Count() > 0)
                    {
                        // One Auto row is declared per item header; the title row added below uses
                        // row 0 as well.
                        for (int i = 0; i < inspHeaderList.Count(); i++)
                        {
                            itemsLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        }
                        // Column 0 takes the remaining width for item names and three fixed
                        // 100-wide columns follow. The horizontal rules below span exactly these 4
                        // columns.
                        itemsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                        itemsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });
                        itemsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });
                        itemsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });

                        var _itemName = new Label()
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
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                        };

                        // The title cell of column 0 gets lines at both its left and right edges.
                        // Other cells get only a right edge, so the left line here closes the
                        // table's outer border.
                        itemsLayout.Children.Add(_itemName, columnCount, rowCount);

                        var leftViewItemName = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            WidthRequest = 1,
                            Color = Color.Black,
                            Margin = 0
                        };
                        itemsLayout.Children.Add(leftViewItemName, columnCount, rowCount);

                        var rightViewItemOpt = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            WidthRequest = 1,
                            Color = Color.Black,
                            Margin = 0
                        };

                        itemsLayout.Children.Add(rightViewItemOpt, columnCount, rowCount);

                        // After this, columnCount is 1, so the first field-name title goes into
                        // the first 100-wide column.
                        columnCount = columnCount + 1;

                        // inspItemList gathers the answers of every item in the category; it is
                        // used only to find which field names exist.
                        List<InspectionItem> inspItemList = new List<InspectionItem>();

                        foreach (InspectionItemHeader inspItemHeader in inspHeaderList)
                        {
                            // The column set comes from GetInspItemByItemId, while the row cells
                            // below come from GetInspItemsByItemId.
                            var inspItemByItemList = sectionItemService.GetInspItemByItemId(inventoryId, inspItemHeader.ItemID);

                            if (inspItemByItemList.Count() > 0)
                            {
                                foreach (var inspItem in inspItemByItemList)
                                {
                                    inspItemList.Add(inspItem);
                                }
                            }
                        }

                        // GroupBy keeps keys in the order each FieldName first appears, so column
                        // order follows the first item that has each field. For example, if item A
                        // yields Condition, Comments and item B yields Comments, Photo, the
                        // columns are Condition, Comments, Photo at indexes 1, 2, 3.
                        var getDistinctInspItems = inspItemList.GroupBy(x => x.FieldName).ToList();

                        if (getDistinctInspItems.Count() > 0)
                        {
                            foreach (var itemName in getDistinctInspItems)
                            {
                                // Trim affects only the shown title; the untrimmed Key is what
                                // answers are matched against when placing cells.
                                var itemValue = new Label()
                                {
                                    FontFamily = fontBold,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = itemName.Key.Trim(),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 14,
                                    Margin = new Thickness(5, 0, 0, 0),
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                };

                                // Each title cell carries its own right-edge line, giving the
                                // vertical rule between columns.
                                var rightView = new BoxView()
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    WidthRequest = 1,
                                    Color = Color.Black,
                                    Margin = 0
                                };



                                if (itemName.Key == "Comments")
                                {
                                    itemsLayout.Children.Add(itemValue, columnCount, rowCount);
                                    itemsLayout.Children.Add(rightView, columnCount, rowCount);
                                }
                                else
                                {
                                    itemsLayout.Children.Add(itemValue, columnCount, rowCount);
                                    itemsLayout.Children.Add(rightView, columnCount, rowCount);
                                }
                                columnCount = columnCount + 1;
                            }
                        }

                        // Two 1-high lines at the top and bottom of row 0, each spanning all 4
                        // columns, rule off the title row.
                        var headerTopView = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                            Color = Color.Black,
                            Margin = 0
                        };
                        itemsLayout.Children.Add(headerTopView, 0, rowCount);
                        // The span is set after the view is added, which changes the column span
                        // of the view already placed in row 0.
                        Grid.SetColumnSpan(headerTopView, 4);

                        var headerBottomView = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                            Color = Color.Black,
                            Margin = 0
                        };
                        itemsLayout.Children.Add(headerBottomView, 0, rowCount);
                        Grid.SetColumnSpan(headerBottomView, 4);

                        // Moving to row 1 before the item loop; each item header then uses its own
                        // row in list order.
                        rowCount = rowCount + 1;
                        columnCount = columnCount + 1;

                        // Iterates inspHeaderList in the same order used to count its rows, so row
                        // n + 1 holds header n.
                        foreach (var headerItem in inspHeaderList)
                        {
                            var itemContents = sectionItemService.GetInspItemsByItemId(inventoryId, headerItem.ItemID);

                            // Each row restarts at column 0 for the item name, whatever column the
                            // previous row ended on.
                            columnCount = 0;

                            // Item names are left-aligned and at size 12, unlike the centred bold
                            // titles in row 0.
                            var itemName = new Label()
                            {
                                FontFamily = fontMedium,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = headerItem.ItemName.Trim(),
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 12,
                                Margin = new Thickness(5, 0, 0, 0),
                                TextColor = Color.Black,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                            };

                            // The left edge line is repeated on every row so the outer table
                            // border continues down column 0.
                            var leftViewInspName = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                WidthRequest = 1,
                                Color = Color.Black,
                                Margin = 0
                            };
                            itemsLayout.Children.Add(leftViewInspName, columnCount, rowCount);
                            var rightView = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                WidthRequest = 1,
                                Color = Color.Black,
                                Margin = 0
                            };

                            itemsLayout.Children.Add(itemName, columnCount, rowCount);
                            itemsLayout.Children.Add(rightView, columnCount, rowCount);

                            // columnCount becomes 1 here; the answer loop then sets it to 1
                            // explicitly before placing answers.
                            columnCount = columnCount + 1;

                            // An item with no answers keeps only its name cell and bottom rule,
                            // leaving its answer columns blank.
                            if (itemContents.Count() > 0)
                            {
                                columnCount = 1;
                                // Each answer goes into the column of the header whose key matches
                                // its FieldName, so answers line up under their headers whatever
                                // order GetInspItemsByItemId returns them in.
                                foreach (var itemValues in itemContents)
                                {
                                    // The column is taken from HeaderColumn, given the grouped
                                    // titles, the answer's FieldName and the running columnCount.
                                    columnCount = HeaderColumn(getDistinctInspItems, itemValues.FieldName, columnCount);
                                    // FieldAnswer is shown untrimmed and top-aligned so multi-line
                                    // answers start at the top of the cell.
                                    var itemValue = new Label()
                                    {
                                        FontFamily = fontMedium,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Start,
                                        Text = itemValues.FieldAnswer,
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontSize = 12,
                                        Margin = new Thickness(5, 0, 0, 0),
                                        TextColor = Color.Black,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                    };

                                    var rightViewItemName = new BoxView()
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        WidthRequest = 1,
                                        Color = Color.Black,
                                        Margin = 0
                                    };

                                    if (itemValues.FieldName == "Comments")
                                    {
                                        itemsLayout.Children.Add(itemValue, columnCount, rowCount);
                                        itemsLayout.Children.Add(rightViewItemName, columnCount, rowCount);
                                    }
                                    else
                                    {
                                        itemsLayout.Children.Add(itemValue, columnCount, rowCount);
                                        itemsLayout.Children.Add(rightViewItemName, columnCount, rowCount);
                                    }
                                    // The increment feeds the next HeaderColumn call as its
                                    // running column value.
                                    columnCount = columnCount + 1;
                                }
                            }

                            // One bottom line per item row spanning all 4 columns draws the
                            // horizontal rule under that row; the previous row's bottom line
                            // serves as this row's top.
                            var bottomView = new BoxView()
                            {
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 1,
                                Color = Color.Black,
                                Margin = 0
                            };
                            itemsLayout.Children.Add(bottomView, 0, rowCount);
                            Grid.SetColumnSpan(bottomView, 4);

                            rowCount = rowCount + 1;
                        }

                        // The table is added under the banner only when the category had item
                        // headers.
                        itemMainStackLayout.Children.Add(itemsLayout);
                    }

                    // Nesting is outer frame, then inner frame, then stack of banner and table.
                    // The inner frame's margin depends on sitting inside the outer frame.
                    contentItemsFrame.Content = itemMainStackLayout;
                    itemHeaderFrame.Content = contentItemsFrame;

                    // Each card is added as soon as it is finished, so if a later category throws,
                    // the cards already built stay visible.
                    this.slInspView.Children.Add(itemHeaderFrame);

                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the log, while the
                // user sees only ex.Message below.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
