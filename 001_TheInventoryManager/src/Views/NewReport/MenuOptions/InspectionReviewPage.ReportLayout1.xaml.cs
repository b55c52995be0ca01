/*
 * Rebuilds slInspView as one card per entry of the list it is given, each card showing an
 * inspection category title over a table of that category's items and answers. For each entry it
 * asks sectionItemService for the category's item headers and their answers, groups all answers by
 * FieldName to lay out the column headings, and then writes one table row per item header with its
 * name and its answers. The table draws its own borders as 1-unit BoxViews placed in the same
 * cells as the content, and the rIndex and cIndex counters decide which cell each view lands in.
 * It reads inventoryId, fontMedium and fontBold from the rest of the page class. Any exception
 * stops the build, is logged and is shown to the user.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ImageStream = System.IO.Stream;
using Image = Xamarin.Forms.Image;
using Aspect = Xamarin.Forms.Aspect;
using ListView = Xamarin.Forms.ListView;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage
    {
        /// <summary>
        /// Expects one entry per card. From each entry only InspectionCategoryName is read: it
        /// titles the card and is also the key used to fetch the card's rows again from
        /// sectionItemService. Two entries with the same name therefore give two identical cards.
        /// </summary>
        public void BindReportLayout1(List<InspectionItemHeader> inspectionItemHeaders)
        {
            try
            {
                // Clearing first means a repeat call replaces the earlier cards instead of
                // appending to them.
                slInspView.Children.Clear();
                // Each pass builds a detached tree (outer frame, inner frame, stack, title grid,
                // table grid) and attaches it to slInspView only at the end. A failure partway
                // through leaves that card out, while cards added in earlier passes stay shown.
                foreach (InspectionItemHeader item in inspectionItemHeaders)
                {
                    // The outer frame's colour fills only the 1-unit margin left around
                    // frameContent. The 10-unit top margin separates consecutive cards. On Windows
                    // the background is transparent instead.
                    Frame frameContainer = new Frame()
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        CornerRadius = 0,
                        HasShadow = false,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent
                    };

                    Frame frameContent = new Frame()
                    {
                        Margin = 1,
                        CornerRadius = 0,
                        Padding = 0,
                        HasShadow = false,
                    };

                    // Holds the title strip and then, when the category has item headers, the
                    // table. The 10-unit bottom padding keeps the table off the card's lower edge.
                    StackLayout stackLayout = new StackLayout()
                    {
                        Spacing = 10,
                        Padding = new Thickness(0, 0, 0, 10)
                    };

                    // Fixed 40-unit title strip. The image and label are added without a row or
                    // column, so both land in cell (0,0), and the label, added second, is drawn
                    // over the stretched background image.
                    Grid gridHeader = new Grid()
                    {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    Image image = new Image()
                    {
                        Aspect = Aspect.Fill,
                        Source = ImageSource.FromFile("Icon_Header.png")
                    };

                    Label labelHeader = new Label()
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.InspectionCategoryName,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    gridHeader.Children.Add(image);
                    gridHeader.Children.Add(labelHeader);
                    stackLayout.Children.Add(gridHeader);

                    // rIndex is the table row being filled and cIndex is the column. Row 0 holds
                    // the column headings, and each item header then takes the next row down.
                    int rIndex = 0;
                    int cIndex = 0;
                    Grid gridContent = new Grid()
                    {
                        Margin = new Thickness(0),
                        Padding = 10,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // Fetches this category's item headers for the current inventory by name.
                    // These supply the row labels and the item IDs whose answers fill the table.
                    List<InspectionItemHeader> lstInsHeader = sectionItemService.GetInspHeaderBycategoryName(inventoryId, item.InspectionCategoryName);
                    // With no headers the card keeps only its title strip, because gridContent is
                    // added to stackLayout only inside this branch.
                    if (lstInsHeader.Count() > 0)
                    {
                        for (var i = 0; i < lstInsHeader.Count(); i++)
                        {
                            gridContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        }
                        // Column 0 takes whatever width is left and column 1 is fixed at 100
                        // units. These are the only two column definitions added, and the
                        // horizontal rules below span exactly these two.
                        gridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        gridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });

                        Label labelItemName = new Label()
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

                        // Heading cell (0,0). The two BoxViews that follow share this cell and are
                        // pinned to its start and end with width 1, so they draw its left and
                        // right borders over the label.
                        gridContent.Children.Add(labelItemName, cIndex, rIndex);

                        BoxView top = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black
                        };

                        gridContent.Children.Add(top, cIndex, rIndex);

                        BoxView top2 = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Margin = 0,
                            WidthRequest = 1,
                            Color = Color.Black
                        };

                        gridContent.Children.Add(top2, cIndex, rIndex);

                        // Field headings start at column 1, just right of the item-name column.
                        cIndex = cIndex + 1;

                        // Collects every answer of every item header in the category into one
                        // list. That way the set of distinct field names, and so the set of
                        // columns, covers all items rather than just one.
                        List<InspectionItem> lstInspItemList = new List<InspectionItem>();
                        foreach (InspectionItemHeader header in lstInsHeader)
                        {
                            List<InspectionItem> lstInspItem = sectionItemService.GetInspItemByItemId(inventoryId, header.ItemID);

                            if (lstInspItem.Count() > 0)
                            {
                                foreach (InspectionItem insItem in lstInspItem)
                                {
                                    lstInspItemList.Add(insItem);
                                }
                            }
                        }

                        // GroupBy keeps keys in order of first appearance, so column order follows
                        // the answer order of the earliest items. For example, answers with
                        // FieldName Condition, Comments, Condition give two groups: Condition in
                        // column 1 and Comments in column 2. This same list is passed to
                        // HeaderColumn below for each answer.
                        List<IGrouping<string, InspectionItem>> groupedInspItems = lstInspItemList.GroupBy(x => x.FieldName).ToList();
                        if (groupedInspItems.Count() > 0)
                        {
                            foreach (IGrouping<string, InspectionItem> item2 in groupedInspItems)
                            {
                                // A null FieldName becomes a null group key, and Trim on it
                                // throws, which ends the build through the catch below.
                                Label labelFieldName = new Label()
                                {
                                    FontFamily = fontBold,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = item2.Key.Trim(),
                                    Margin = new Thickness(5, 0, 0, 0),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    TextColor = Color.Black,
                                    FontSize = 14,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand
                                };

                                // Each heading gets only a right-edge border. Its left edge is
                                // already drawn by the Item Name cell or by the previous heading's
                                // right border.
                                BoxView top3 = new BoxView()
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    Margin = 0,
                                    WidthRequest = 1,
                                    Color = Color.Black
                                };

                                if (item2.Key == "Comments")
                                {
                                    gridContent.Children.Add(labelFieldName, cIndex, rIndex);
                                    gridContent.Children.Add(top3, cIndex, rIndex);
                                }
                                else
                                {
                                    gridContent.Children.Add(labelFieldName, cIndex, rIndex);
                                    gridContent.Children.Add(top3, cIndex, rIndex);
                                }
                                cIndex = cIndex + 1;
                            }
                        }

                        // Two horizontal rules, pinned to the top and bottom of row 0 and spanning
                        // columns 0 and 1, close the heading row above and below.
                        BoxView top4 = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };

                        gridContent.Children.Add(top4, 0, rIndex);
                        Grid.SetColumnSpan(top4, 2);

                        BoxView top5 = new BoxView()
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = 0,
                            HeightRequest = 1,
                            Color = Color.Black
                        };

                        gridContent.Children.Add(top5, 0, rIndex);
                        Grid.SetColumnSpan(top5, 2);

                        // The heading row is complete, so item rows begin at row 1.
                        rIndex = rIndex + 1;
                        cIndex = cIndex + 1;
                        {

                            foreach (InspectionItemHeader arrItem in lstInsHeader)
                            {
                                // This call is GetInspItemsByItemId, a different method from
                                // GetInspItemByItemId used for the columns. Each answer is placed
                                // in the column of the header that matches its FieldName, whatever
                                // order this list follows.
                                List<InspectionItem> lstInspItem = sectionItemService.GetInspItemsByItemId(inventoryId, arrItem.ItemID);

                                // Every item row starts again at column 0 for its name cell.
                                cIndex = 0;
                                {
                                    // Item names are left-aligned, unlike the centred headings.
                                    // Trim throws if ItemName is null, which ends the build
                                    // through the catch below.
                                    Label label = new Label()
                                    {
                                        FontFamily = fontMedium,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        Text = arrItem.ItemName.Trim(),
                                        Margin = new Thickness(5, 0, 0, 0),
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        TextColor = Color.Black,
                                        FontSize = 12,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                    };

                                    // top1 and top6 draw the left and right borders of the name
                                    // cell. top1 is added before the label and top6 after it, so
                                    // the label is drawn over top1 and under top6.
                                    BoxView top1 = new BoxView()
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        Margin = 0,
                                        WidthRequest = 1,
                                        Color = Color.Black
                                    };

                                    gridContent.Children.Add(top1, cIndex, rIndex);

                                    BoxView top6 = new BoxView()
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        Margin = 0,
                                        WidthRequest = 1,
                                        Color = Color.Black
                                    };

                                    gridContent.Children.Add(label, cIndex, rIndex);
                                    gridContent.Children.Add(top6, cIndex, rIndex);
                                    cIndex = cIndex + 1;

                                    // An item header with no answers still gets its name cell and
                                    // its bottom rule, leaving the answer columns of that row
                                    // empty.
                                    if (lstInspItem.Count() > 0)
                                    {
                                        // Answers begin at column 1. The current column goes into
                                        // HeaderColumn together with the grouped headings, and the
                                        // column it returns is where this answer's cell is placed.
                                        cIndex = 1;
                                        foreach (InspectionItem insItem in lstInspItem)
                                        {
                                            cIndex = HeaderColumn(groupedInspItems, insItem.FieldName, cIndex);
                                            // Only an answer whose trimmed text is exactly "true"
                                            // is shown as a half-transparent check icon. Any other
                                            // answer, including "false" or "True" since the
                                            // comparison is case-sensitive, is shown as text. Trim
                                            // throws on a null FieldAnswer, which stops the whole
                                            // build and reaches the catch below.
                                            if (insItem.FieldAnswer.Trim() == "true" || insItem.FieldAnswer.Trim() == "true" || insItem.FieldAnswer.Trim() == "true" || insItem.FieldAnswer.Trim() == "true")
                                            {

                                                Image imgCheck = new Image()
                                                {
                                                    HeightRequest = 24,
                                                    WidthRequest = 24,
                                                    Opacity = 0.5,
                                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                    Source = "icon_CheckAns.png"
                                                };

                                                if (insItem.FieldAnswer != "false" && !string.IsNullOrWhiteSpace(insItem.FieldAnswer))
                                                {
                                                    imgCheck.IsVisible = true;
                                                }
                                                else
                                                {
                                                    imgCheck.IsVisible = false;
                                                }

                                                // Right-edge border of the answer cell, lining up
                                                // with the heading border above it.
                                                BoxView boxView = new BoxView()
                                                {
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                                    Margin = 0,
                                                    WidthRequest = 1,
                                                    Color = Color.Black
                                                };

                                                gridContent.Children.Add(imgCheck, cIndex, rIndex);
                                                gridContent.Children.Add(boxView, cIndex, rIndex);

                                            }
                                            else
                                            {

                                                // Answer text is shown untrimmed and anchored to the
                                                // top-left, so a long answer wraps downward and the
                                                // auto-height row grows to fit it.
                                                Label labelAns = new Label()
                                                {
                                                    FontFamily = fontMedium,
                                                    HorizontalTextAlignment = TextAlignment.Start,
                                                    VerticalTextAlignment = TextAlignment.Start,
                                                    Text = insItem.FieldAnswer,
                                                    Margin = new Thickness(5, 0, 0, 0),
                                                    LineBreakMode = LineBreakMode.WordWrap,
                                                    TextColor = Color.Black,
                                                    FontSize = 12,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                };

                                                BoxView top3 = new BoxView()
                                                {
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                                    Margin = 0,
                                                    WidthRequest = 1,
                                                    Color = Color.Black
                                                };

                                                if (insItem.FieldName == "Comments")
                                                {
                                                    {
                                                        gridContent.Children.Add(labelAns, cIndex, rIndex);
                                                        gridContent.Children.Add(top3, cIndex, rIndex);
                                                    }
                                                }
                                                else
                                                {
                                                    gridContent.Children.Add(labelAns, cIndex, rIndex);
                                                    gridContent.Children.Add(top3, cIndex, rIndex);
                                                }
                                            }
                                            // The column after this answer is the value handed to
                                            // HeaderColumn for the next answer in the row.
                                            cIndex = cIndex + 1;
                                        }
                                    }

                                    // Bottom rule of the current item row, pinned to the row's
                                    // lower edge and spanning columns 0 and 1 like the heading
                                    // rules.
                                    BoxView top7 = new BoxView()
                                    {
                                        VerticalOptions = LayoutOptions.EndAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        Margin = 0,
                                        HeightRequest = 1,
                                        Color = Color.Black
                                    };

                                    gridContent.Children.Add(top7, 0, rIndex);
                                    Grid.SetColumnSpan(top7, 2);
                                    // Moves on so the next item header fills the row below.
                                    rIndex = rIndex + 1;
                                }

                            }
                        }
                        // The finished table goes under the title strip; this line is reached only
                        // when the category has item headers.
                        stackLayout.Children.Add(gridContent);
                    }

                    // The stack is nested in the inner frame and that frame in the outer one, then
                    // the card is appended. Cards therefore appear in the order of
                    // inspectionItemHeaders.
                    frameContent.Content = stackLayout;
                    frameContainer.Content = frameContent;
                    slInspView.Children.Add(frameContainer);
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a null name or answer reaching Trim or a failing
                // service call, is logged with its full text and stack trace. Only its message is
                // shown to the user, and cards added before the failure stay on screen.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
