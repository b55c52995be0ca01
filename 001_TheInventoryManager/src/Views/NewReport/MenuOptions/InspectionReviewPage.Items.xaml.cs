/*
 * Builds a bordered table of inspection items for a review page: for each item header it adds a
 * title row and an answer row to a new Xamarin.Forms grid. Cell borders are thin black BoxViews
 * stacked in the same cell as each label and aligned to an edge. Items come from the page's
 * sectionItemService for the page's inventoryId, which must be set before BindItems runs. The page
 * also pops itself from the navigation stack on Back and forces a garbage collection on Dispose.
 */
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Services;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Method to bind Items
        /// </summary>
        /// <returns>Returns binded Grid Items.</returns>
        public Grid BindItems(Grid grd, int column, int row, List<InspectionItemHeader> itemHeaders)
        {
            // Row and column give the starting cell. The grid that is returned is built here, not
            // the one passed in, and on any exception null is returned after logging, so callers
            // must check for null.
            try
            {
               

                // Padding 10 with zero spacing lets the one-unit border boxes of neighbouring
                // cells meet without gaps.
                Grid field = new Grid
                {
                    Margin = 0,
                    Padding = 10,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The grd argument is replaced, so nothing already in the caller's grid carries
                // into the result.
                grd = field;
             

                // One Auto-height row definition is added per header, although each drawn header
                // fills two rows.
                for (int i = 0; i < itemHeaders.Count(); i++)
                {
                    grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                // The table has three columns: a flexible name column and two fixed 100-unit
                // answer columns. The horizontal borders below span exactly these three.
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

                List<InspectionItem> itemDetails = new List<InspectionItem>();
                // The title row of every header starts again from the caller's column.
                int startColumn = column;
                foreach (InspectionItemHeader header in itemHeaders)
                {
                 
                    // Cleared per header so only this header's Risk and Recommendations titles
                    // reach the title row.
                    itemDetails.Clear();
                    column = startColumn;
                    // This lookup (singular method name) supplies the column titles. The answers
                    // come from a second lookup further down.
                    List<InspectionItem> getItems = sectionItemService.GetInspItemByItemId(inventoryId, header.ItemID);

                    // An empty result still draws the header, with only the "Item Name" title
                    // cell. A non-empty result with neither field skips the header entirely.
                    if (getItems.Count() > 0)
                    {
                        if (getItems.Where(x => x.FieldName == "Recommendations" || x.FieldName == "Risk").ToList().Count() > 0)
                        {
                            var riskItem = getItems.Where(x => x.FieldName == "Recommendations" || x.FieldName == "Risk").ToList();
                            foreach (InspectionItem item in riskItem)
                            {
                                itemDetails.Add(item);
                            }
                        }
                        else
                        {
                            // A skipped header adds no rows and leaves row unchanged.
                            continue;
                        }
                    }

                    Label itemName = new Label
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

                    // The fixed "Item Name" caption goes in the first title cell. The item's own
                    // name appears in the next row.
                    grd.Children.Add(itemName, column, row);

                    // The left and right borders share the label's cell. StartAndExpand and
                    // EndAndExpand with width 1 pin them to the cell's edges.
                    BoxView boxLeft = new BoxView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        WidthRequest = 1,
                        Color = Color.Black,
                        Margin = 0,
                    };

                    // Only this first title cell gets a left border. The cells after it draw just
                    // a right border, which serves as the next cell's left edge.
                    grd.Children.Add(boxLeft, column, row);

                    BoxView boxRight = new BoxView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        WidthRequest = 1,
                        Color = Color.Black,
                        Margin = 0,
                    };

                    grd.Children.Add(boxRight, column, row);
                    column = column + 1;


                    // itemDetails is cleared at the start of each header, so only this header's
                    // titles are drawn here.
                    foreach (InspectionItem details in itemDetails)
                    {
                        if (details.FieldName == "Recommendations" || details.FieldName == "Risk")
                        {
                            Label detailsName = new Label
                            {
                                FontFamily = fontBold,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = details.FieldName.Trim(),
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 14,
                                Margin = new Thickness(5, 0, 0, 0),
                                TextColor = Color.Black,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                            };
                            BoxView boxright = new BoxView
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                WidthRequest = 1,
                                Color = Color.Black,
                                Margin = 0,
                            };
                            // Each field name becomes a title in the next column. For example,
                            // Risk then Recommendations from column 0 land in columns 1 and 2.
                            grd.Children.Add(detailsName, column, row);
                            grd.Children.Add(boxright, column, row);
                            column = column + 1;
                        }
                    }


                    // The top and bottom lines are placed at column 0 and span all three columns,
                    // whatever the starting column was.
                    BoxView boxTop = new BoxView
                    {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        Color = Color.Black,
                        Margin = 0,
                    };
                    grd.Children.Add(boxTop, 0, row);
                    Grid.SetColumnSpan(boxTop, 3);

                    BoxView boxBottom = new BoxView
                    {
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        Color = Color.Black,
                        Margin = 0
                    };

                    grd.Children.Add(boxBottom, 0, row);
                    Grid.SetColumnSpan(boxBottom, 3);

                    // Moves to the answer row for the same header.
                    row = row + 1;
                    column = column + 1;
                    
                    
                    // The answer row always starts at column 0, which overrides the increment just
                    // above it.
                    column = 0;
                  


                    Label itemNameTitle = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = header.ItemName.Trim(),
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = 12,
                        Margin = new Thickness(5, 0, 0, 0),
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                    };
                    BoxView boxleft = new BoxView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        WidthRequest = 1,
                        Color = Color.Black,
                        Margin = 0,
                    };
                    BoxView boxend = new BoxView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        WidthRequest = 1,
                        Color = Color.Black,
                        Margin = 0,
                    };
                    // The item name sits in column 0 with borders on both sides, below the "Item
                    // Name" caption.
                    grd.Children.Add(boxleft, column, row);
                    grd.Children.Add(itemNameTitle, column, row);
                    grd.Children.Add(boxend, column, row);
                    column = column + 1;
                    // This second lookup (plural method name) returns the answers written under
                    // the titles. An empty list leaves only the name cell in this row.
                    List<InspectionItem> inspections = sectionItemService.GetInspItemsByItemId(inventoryId, header.ItemID);
                    if (inspections.Count() > 0)
                    {
                        // Answers start in column 1, beside the item name.
                        column = 1;
                        foreach (InspectionItem item in inspections)
                        {


                            // The answer text is FieldAnswer as stored. Unlike the titles, it is
                            // not trimmed.
                            Label itemFieldName = new Label
                            {
                                FontFamily = fontMedium,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = item.FieldAnswer,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 12,
                                Margin = new Thickness(5, 0, 0, 0),
                                TextColor = Color.Black,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                            };
                            BoxView boxStart = new BoxView
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                WidthRequest = 1,
                                Color = Color.Black,
                                Margin = 0,
                            };

                            // A Comments answer spans both answer columns, so a lone Comments item
                            // fills columns 1 and 2 and its border lands on the right edge of
                            // column 2.
                            if (item.FieldName == "Comments")
                            {
                                grd.Children.Add(itemFieldName, column, row);
                                Grid.SetColumnSpan(itemFieldName, 2);

                                grd.Children.Add(boxStart, column, row);
                                Grid.SetColumnSpan(boxStart, 2);
                            }
                            else
                            {
                                grd.Children.Add(itemFieldName, column, row);
                                grd.Children.Add(boxStart, column, row);
                            }
                            // Each answer moves one column right. Answers past the third grid
                            // column still get a column index of 3 or more.
                            column = column + 1;
                        }
                        
                    }
                    BoxView boxBootom = new BoxView
                    {
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        Color = Color.Black,
                        Margin = 0
                    };

                    // Closes the answer row with a bottom line across all three columns. With the
                    // title row's bottom line, each header is fully enclosed.
                    grd.Children.Add(boxBootom, 0, row);
                    Grid.SetColumnSpan(boxBootom, 3);
                    // Each drawn header takes two rows. Starting at row 0, two headers fill rows
                    // 0–3, and a skipped header between them takes none.
                    row = row + 1;
                }
                
                // Returns the newly built grid, not the one passed in.
                return grd;

            }
            catch (Exception ex)
            {
                // The full exception text is logged first, and then only the message is shown to
                // the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The answer column of a field: one past the index of the header with the field's name,
        /// or the given column when no header has that name.
        /// </summary>
        static int HeaderColumn(List<IGrouping<string, InspectionItem>> headers, string fieldName, int column)
        {
            // Finds the header group whose key equals the field name. With keys Risk and
            // Recommendations, "Recommendations" gives index 1 and so column 2, and "Comments"
            // gives -1 and so the passed column.
            int index = headers.FindIndex(g => g.Key == fieldName);
            return index >= 0 ? index + 1 : column;
        }

        /// <summary>
        /// Method for clicking button back.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popping task is discarded, so only exceptions thrown before PopAsync returns
                // its task reach this catch.
                _ = Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method to dispose the elements in the page.
        /// </summary>
        public void Dispose()
        {
            // Dispose releases no page objects itself. It forces a blocking collection of every
            // generation, which runs each time the page is disposed.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
