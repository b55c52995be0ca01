/*
 * Builds the second report layout of the inspection review screen in code. For each inspection
 * category it appends a framed card to slInspView, with a header band that shows the category name
 * and, below it, a bordered table of that category's items. The table data comes from
 * sectionItemService, queried with inventoryId: first the category's item headers, then every
 * item's inspection fields, whose distinct field names become column headings, and finally each
 * item's answers, which fill one row per item. Borders are 1-unit BoxViews placed in the same grid
 * cells as the text and positioned by their alignment, not by extra rows or columns. Any exception
 * stops the build, and the error is logged and shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TheInventoryManager.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Replaces the content of slInspView with one card per entry of inspectionItemHeaders, in
        /// list order. Each entry is used only for its InspectionCategoryName, and the card's rows
        /// are fetched again from the service by that name. An empty list leaves slInspView empty.
        /// </summary>
        public void BindReportLayout2(List<InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
                // Clearing first lets the method be called again to rebind without stacking
                // duplicate cards.
                slInspView.Children.Clear();

                foreach(var obj in inspectionItemHeaders)
                {
                    // The inner frame's 1-unit margin leaves a gap inside this frame, and the
                    // outer background shows through it as an edge around the card. On Windows the
                    // background is transparent, so no edge shows.
                    Frame mainOuterFrame = new Frame();
                    mainOuterFrame.Margin = new Thickness(0, 10, 0, 0); //MAIN FRAME MARGIN
                    mainOuterFrame.Padding = 0;
                    mainOuterFrame.CornerRadius = 0; //FRAME CURVED CORNER,set to 0 for normal frame
                    mainOuterFrame.HasShadow = false; //FRAME SHADOW 
                    mainOuterFrame.BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent; //FRAME BACKGROUND

                    Frame mainInnerFrame = new Frame();
                    mainInnerFrame.Margin = 1; //MAIN INNERFRAME MARGIN
                    mainInnerFrame.CornerRadius = 0; //FRAME CURVED CORNER,set to 0 for normal frame
                    mainInnerFrame.Padding = 0;
                    mainInnerFrame.HasShadow = false; //FRAME SHADOW 

                    StackLayout mainStkLayout = new StackLayout
                    {
                        Spacing = 10,
                        Padding = new Thickness(0,0,0,10)
                    };

                    // The image and the label share this grid's single cell. The label is added
                    // later and is drawn over the image, so the white category name sits on the
                    // stretched header picture.
                    Grid headerGrid = new Grid
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    Image headerbKG = new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = "Icon_Header.png"
                    };

                    Label heaerNameLabel = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = 16,
                        Text = obj.InspectionCategoryName,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    headerGrid.Children.Add(headerbKG);
                    headerGrid.Children.Add(heaerNameLabel);
                    mainStkLayout.Children.Add(headerGrid);


                    // gridRow and gridCol track the cell that receives the next children. Row 0 is
                    // the heading row, and rows 1 onward hold one item each.
                    int gridRow = 0, gridCol = 0;
                    Grid mainGrid = new Grid
                    {
                        Margin = 0,
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    //Add row's on mainGrid
                    List<InspectionItemHeader> itemHeader = sectionItemService.GetInspHeaderBycategoryName(inventoryId, obj.InspectionCategoryName);
                    // A category with no item headers gets no table, so its card holds only the
                    // header band.
                    if (itemHeader.Count() > 0)
                    {
                        // Each item gets an auto-height row definition, so the row grows to fit
                        // its wrapped text.
                        for (int i = 0; i < itemHeader.Count(); i++)
                        {
                            mainGrid.RowDefinitions.Add(new RowDefinition() {Height = GridLength.Auto});
                        }
                        // Column 0 takes the remaining width for item names. Columns 1 and 2 are
                        // fixed at 100 units each for field values.
                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });
                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });

                        Label itemNameLabel = new Label
                        {
                            FontFamily = fontBold,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 14,
                            Margin = new Thickness(5, 0, 0, 0),
                            Text = "Item Name",
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        // The "Item Name" heading goes at (0,0). leftbox is start-aligned and
                        // draws the table's left edge. middleBox is end-aligned and draws the
                        // divider after the name column. All three share the cell.
                        mainGrid.Children.Add(itemNameLabel, gridCol, gridRow);

                        BoxView leftbox = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            WidthRequest = 1,
                            Margin = 0,
                            Color = Color.Black
                        };
                        mainGrid.Children.Add(leftbox, gridCol, gridRow);

                        //Middle Box
                        BoxView middleBox = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            WidthRequest = 1,
                            Margin = 0,
                            Color = Color.Black,
                        };
                        mainGrid.Children.Add(middleBox, gridCol, gridRow);

                        // Field headings start at column 1, right after the name column.
                        gridCol += 1;

                        // Collects every inspection field of every item in the category. A field
                        // that only some items have still gets a heading.
                        var distinctItems = new List<InspectionItem>();
                        foreach (var item in itemHeader)
                        {
                            var iList = sectionItemService.GetInspItemByItemId(inventoryId, item.ItemID);
                            if (iList.Count() > 0)
                            {
                                foreach (var objitem in iList)
                                {
                                    distinctItems.Add(objitem);
                                }
                            }
                        }

                        // GroupBy keeps the order in which each field name first appears. For
                        // example, if the first item yields Condition, Comments and the second
                        // yields Comments, Cleanliness, the headings are Condition, Comments,
                        // Cleanliness in columns 1, 2 and 3. uniqueItems is passed to HeaderColumn
                        // later to choose an answer's column.
                        var uniqueItems = distinctItems.GroupBy(x => x.FieldName).ToList();
                        if (uniqueItems.Count() > 0)
                        {
                            foreach (var i in uniqueItems)
                            {
                                // Only the displayed text is trimmed. Grouping uses the untrimmed
                                // name, so two names that differ only by surrounding spaces give
                                // two headings with the same text.
                                Label fieldHeaderLabel = new Label
                                {
                                    FontFamily = fontBold,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Margin = new Thickness(5, 0, 0, 0),
                                    Text = i.Key.Trim(),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 14,
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand
                                };

                                // End-aligned in the heading's cell, this box is the heading's
                                // right border.
                                BoxView headerRightBox = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    WidthRequest = 1,
                                    Margin = 0,
                                    Color = Color.Black,
                                };

                                if (i.Key == "Comments")
                                {
                                    mainGrid.Children.Add(fieldHeaderLabel, gridCol, gridRow);
                                    mainGrid.Children.Add(headerRightBox, gridCol, gridRow);
                                }
                                else
                                {
                                    mainGrid.Children.Add(fieldHeaderLabel, gridCol, gridRow);
                                    mainGrid.Children.Add(headerRightBox, gridCol, gridRow);
                                }
                                // After the loop, gridCol is one past the last heading column.
                                gridCol += 1;
                            }
                        }



                        //Top line
                        BoxView topLineBox = new BoxView
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        // The top and bottom rules of the heading row start at column 0 and span
                        // three columns. They cover the name column and the first two field
                        // columns.
                        mainGrid.Children.Add(topLineBox, 0, gridRow);
                        Grid.SetColumnSpan(topLineBox, 3);

                        //Bottom line
                        BoxView bottomLineBox = new BoxView
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };
                        mainGrid.Children.Add(bottomLineBox, 0, gridRow);
                        Grid.SetColumnSpan(bottomLineBox, 3);

                        // Moves to the first item row. gridCol is set again for every item below.
                        gridRow += 1;
                        gridCol += 1;

                        // Each item header produces one table row. Its answers come from
                        // GetInspItemsByItemId.
                        foreach (var item in itemHeader)
                        {
                            var fieldItemName = sectionItemService.GetInspItemsByItemId(inventoryId, item.ItemID);
                            // Each row begins at column 0 with the trimmed item name plus its left
                            // and middle borders, the same layout as the heading cell.
                            gridCol = 0;

                            Label aItemLabel = new Label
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

                            BoxView lBox = new BoxView
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                WidthRequest = 1,
                                Margin = 0,
                                Color = Color.Black,
                            };
                            mainGrid.Children.Add(lBox, gridCol, gridRow);

                            //Middle Box
                            BoxView mBox = new BoxView
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                WidthRequest = 1,
                                Margin = 0,
                                Color = Color.Black,
                            };

                            mainGrid.Children.Add(aItemLabel, gridCol, gridRow);
                            mainGrid.Children.Add(mBox, gridCol, gridRow);
                            gridCol += 1;

                            // An item with no answers keeps only its name cell and borders, and
                            // the rest of its row stays blank.
                            if (fieldItemName.Count() > 0)
                            {
                                // Each answer is placed in the header column whose field name it
                                // matches, whatever order the service returns them in.
                                gridCol = 1;
                                foreach (InspectionItem itemInfo in fieldItemName)
                                {
                                    // Answers are top-aligned and fill their cell, so a long
                                    // answer wraps downward from the top while the row grows.
                                    Label fieldItemLabel = new Label
                                    {
                                        FontFamily = fontMedium,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Start,
                                        Text = itemInfo.FieldAnswer,
                                        Margin = new Thickness(5, 0, 0, 0),
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontSize = 12,
                                        TextColor = Color.Black,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand
                                    };

                                    //Middle Box
                                    BoxView FielditemMidBox = new BoxView
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        WidthRequest = 1,
                                        Margin = 0,
                                        Color = Color.Black,
                                    };

                                    // HeaderColumn receives the column after the previous answer
                                    // and returns the column this answer and its right border are
                                    // placed in.
                                    gridCol = HeaderColumn(uniqueItems, itemInfo.FieldName, gridCol);

                                    if (itemInfo.FieldName == "Comments")
                                    {
                                        mainGrid.Children.Add(fieldItemLabel, gridCol, gridRow);
                                        mainGrid.Children.Add(FielditemMidBox, gridCol, gridRow);
                                    }
                                    else
                                    {
                                        mainGrid.Children.Add(fieldItemLabel, gridCol, gridRow);
                                        mainGrid.Children.Add(FielditemMidBox, gridCol, gridRow);
                                    }
                                    // An answer with no matching header takes the next column. A
                                    // field the item lacks leaves its cell empty and without a
                                    // right border.
                                    gridCol += 1;
                                }
                            }

                            //Bottom line
                            BoxView bottomRowLineBox = new BoxView
                            {
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = 0,
                                HeightRequest = 1,
                                Color = Color.Black
                            };
                            // Each item row gets its own bottom rule spanning three columns.
                            // Together with the heading row's rules, these draw the table's
                            // horizontal lines.
                            mainGrid.Children.Add(bottomRowLineBox, 0, gridRow);
                            Grid.SetColumnSpan(bottomRowLineBox, 3);

                            // The next item goes on the following row. After the loop, gridRow
                            // equals the number of items plus one.
                            gridRow += 1;
                        }
                        // The table is placed below the header band, inside the same stack layout
                        // with 10 units of spacing.
                        mainStkLayout.Children.Add(mainGrid);
                    }

                    // Content is nested stack layout, then inner frame, then outer frame, which
                    // gives each card its edge.
                    mainInnerFrame.Content = mainStkLayout;
                    mainOuterFrame.Content = mainInnerFrame;

                    // Cards are appended in the order of inspectionItemHeaders.
                    slInspView.Children.Add(mainOuterFrame);
                }
            }
            catch (Exception ex)
            {
                // The log receives the full exception text including the stack trace, while the
                // user sees only the message. Cards added before the failure stay on screen.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
