/*
 * Builds the review list for a room in code. Items are grouped by section, then by type within
 * each section. Each group becomes a set of nested frames with a coloured header, holding one
 * two-column grid row per item. Section and type frames carry their key in ClassId, and each item
 * row carries its item_id. After the tree is added to stViews, the method can find a row again
 * from the keys held in Common.sectionName, Common.typeName and Common.tempItemId and scroll to
 * it. Tapping a row either toggles it for multiple delete or stores those keys and opens
 * AddItemPage, so a later ShowData call can land back on that item.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using System.Net.Http;
using Size = Xamarin.Forms.Size;
using SkiaSharp.Views.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class ReviewPage : ContentPage
    {
        void ShowData(List<invdata> InvDatas)
        {
            // The body runs when the invDatas field is non-null or when the InvDatas argument has
            // entries. Everything below reads only the argument.
            if (invDatas != null || InvDatas.Count() > 0)
            {
                // GroupBy keeps the order in which each key first appears. Sorting by
                // DateTimeAdded first therefore puts sections in the order of their earliest added
                // item. For example, if a Kitchen item was added before any Hall item, Kitchen
                // comes first.
                foreach (var Section in InvDatas.OrderBy(x => x.DateTimeAdded).GroupBy(x => x.SectionName).ToList())
                {
                    // This outer section frame is the one added to stViews. Its ClassId holds the
                    // section name, which is what the scroll lookup after the loop matches against
                    // Common.sectionName.
                    Frame frmSection = new Frame
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        CornerRadius = 10,
                        HasShadow = false,
                        ClassId = Section.Key,
                        BackgroundColor = Color.FromHex("#ececec")
                    };
                    // The inner frame sits inside frmSection with a 1-unit margin. The lookup
                    // after the loop walks frmSection.Content as a Frame and then its Content as a
                    // StackLayout, so this nesting order must be kept.
                    Frame frmSection1 = new Frame
                    {
                        Margin = 1,
                        CornerRadius = 10,
                        Padding = 0,
                        BackgroundColor = Color.FromHex("#ececec"),
                        HasShadow = false,
                    };
                    // Holds the section header grid first and then one frame per type. The type
                    // frames are found here by ClassId when scrolling back.
                    StackLayout stkType = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 10),
                        Spacing = 10
                    };

                    // The section header is a coloured grid holding only the centred section name
                    // label.
                    Grid sectionGrd = new Grid
                    {
                        HeightRequest = 50,
                        BackgroundColor = Color.FromHex("#0274be"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    Image headerImagesec = new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = "icon_Toolbar.png"
                    };

                    // Long section names are cut off at the end so the 50-unit header height is
                    // kept.
                    Label lblHeaderTxtsec = new Label
                    {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = Section.Key,
                        FontSize = 18,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    sectionGrd.Children.Add(lblHeaderTxtsec);
                    stkType.Children.Add(sectionGrd);
                    // Narrows to the current section before grouping by type, with the same
                    // first-added ordering trick as the section loop. Types inside a section
                    // therefore appear in order of their earliest item.
                    foreach (var itemType in InvDatas.Where(x => x.SectionName == Section.Key).OrderBy(x => x.DateTimeAdded).ToList().GroupBy(x => x.TypeName).ToList())
                    {
                        // The type frame's ClassId holds the type name. The scroll lookup matches
                        // it against Common.typeName among the children of stkType.
                        Frame frmType = new Frame
                        {
                            Margin = new Thickness(15, 5, 15, 5),
                            Padding = 0,
                            CornerRadius = 10,
                            HasShadow = false,
                            BackgroundColor = Color.FromHex("#ffffff"),
                            ClassId = itemType.Key
                        };
                        Frame frmType1 = new Frame
                        {
                            Margin = 1,
                            CornerRadius = 10,
                            HasShadow = false,
                            Padding = new Thickness(0, 0, 0, 10)
                        };
                        // Receives the type header grid and then one Grid per item. Its children
                        // are searched by ClassId for the item_id stored in Common.tempItemId.
                        StackLayout stkType1 = new StackLayout
                        {
                            Margin = new Thickness(0, 0, 0, 0),
                            ClassId = itemType.Key
                        };
                        Grid typeGrd = new Grid
                        {
                            Margin = new Thickness(0, 0, 0, 10),
                            BackgroundColor = Color.FromHex("#004a97"),
                            HeightRequest = 50,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        Image headerImageType = new Image
                        {
                            Aspect = Aspect.Fill,
                            Source = "Icon_Header.png"
                        };

                        Label lblHeaderTxt = new Label
                        {
                            FontFamily = fontMedium,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = itemType.Key,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            FontSize = 16,
                            TextColor = Color.White,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        typeGrd.Children.Add(lblHeaderTxt);
                        stkType1.Children.Add(typeGrd);
                        // cntItem is the 1-based position of the row being built, and cnt is the
                        // total number of rows in this section and type. Together they decide
                        // which rows get a separator line.
                        var cntItem = 1;
                        var cnt = InvDatas.Where(x => x.SectionName == Section.Key && x.TypeName == itemType.Key).Count();
                        // Unlike the groups, the rows inside a type are taken in the list's own
                        // order, with no sort by DateTimeAdded.
                        foreach (var item in InvDatas.Where(x => x.SectionName == Section.Key && x.TypeName == itemType.Key).ToList())
                        {
                            // One row per item. Its ClassId is the item_id as text, so the row can
                            // be found again by Common.tempItemId. The same grid also receives the
                            // tap handler and the selection highlight.
                            Grid stkitem = new Grid
                            {
                                Margin = new Thickness(0, 0, 0, 0),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10, 0, 10, 0),
                                RowSpacing = 5,
                                ColumnSpacing = 0,
                                ClassId = item.item_id.ToString()
                            };
                            // Row 0 holds the two label columns. The Auto-sized row 1 holds the
                            // separator line, or nothing for the last row.
                            stkitem.RowDefinitions = new RowDefinitionCollection
                                        {
                                            new RowDefinition{Height = GridLength.Star},
                                            new RowDefinition{Height = GridLength.Auto},
                                        };
                            stkitem.ColumnDefinitions = new ColumnDefinitionCollection
                                        {
                                            new ColumnDefinition{Width = GridLength.Star},
                                            new ColumnDefinition{Width = GridLength.Star},
                                        };
                            StackLayout stkitemLabel = new StackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.FillAndExpand };
                            // Newlines are stripped from the item name so it wraps as one
                            // paragraph. A null name passes through unchanged and the label is
                            // then left out below.
                            Label lblname = new Label
                            {
                                FontFamily = fontRegular,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = item.ItemName != null ? item.ItemName.Replace("\n", "") : item.ItemName,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 14,
                                TextColor = Color.Black,
                            };
                            // Renders as a bold "Qty: " prefix followed by the quantity, for
                            // example "Qty: 3".
                            Label lblquantity = new Label
                            {
                                FontFamily = fontRegular,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.Black,
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span{FontSize = 14, Text = "Qty: ",FontAttributes=FontAttributes.Bold,FontFamily = fontBold},
                                        new Span{FontSize = 14, Text = Convert.ToString(item.Qty),FontFamily = fontRegular}
                                    }
                                }
                            };
                            Label lblColor = new Label
                            {
                                FontFamily = fontRegular,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.Black,
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span{FontSize = 14, Text = item.Colour, FontFamily = fontRegular}
                                    }
                                }
                            };
                            Label lblnotes = new Label
                            {
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontFamily = fontRegular,
                                TextColor = Color.Black,
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span{FontSize = 14, Text = item.Notes!=null?item.Notes:item.Notes, FontFamily = fontRegular}
                                    }
                                }
                            };
                            // Each label in the left column is added only when it has something to
                            // show, so an item with just a name shows one line.
                            if (!string.IsNullOrEmpty(item.ItemName))
                            {
                                stkitemLabel.Children.Add(lblname);
                            }
                            // A quantity of -1 hides the quantity label entirely. Any other value,
                            // including 0, is shown.
                            if (item.Qty != -1)
                            {
                                stkitemLabel.Children.Add(lblquantity);
                            }
                            if (!string.IsNullOrEmpty(item.Colour))
                            {
                                stkitemLabel.Children.Add(lblColor);
                            }
                            if (!string.IsNullOrEmpty(item.Notes))
                            {
                                stkitemLabel.Children.Add(lblnotes);
                            }
                            // The right column shows condition and additional comments, followed
                            // by the photo count.
                            StackLayout stkitemLabel1 = new StackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.FillAndExpand };
                            Label lblname1 = new Label
                            {
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.CharacterWrap,
                                FontFamily = fontRegular,
                                TextColor = Color.Black,
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span{FontSize = 14, Text = item.Condition, FontFamily = fontRegular}
                                    }
                                }
                            };
                            Label lblquantity1 = new Label
                            {
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.CharacterWrap,
                                FontFamily = fontRegular,
                                TextColor = Color.Black,
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span{FontSize = 14, Text = item.AdditionalComments, FontFamily = fontRegular}
                                    }
                                }
                            };
                            // As on the left, the condition and comments labels are added only
                            // when their text is non-empty.
                            if (!string.IsNullOrEmpty(item.Condition))
                            {
                                stkitemLabel1.Children.Add(lblname1);
                            }
                            if (!string.IsNullOrEmpty(item.AdditionalComments))
                            {
                                stkitemLabel1.Children.Add(lblquantity1);
                            }
                            StackLayout stkitemButtons1 = new StackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.EndAndExpand };
                            Image EditButton = new Image
                            {
                                HeightRequest = 38,
                                WidthRequest = 38,
                                Source = "iconEdit1.png",
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                            };
                            // The recognizer is attached to the whole row grid, so a tap anywhere
                            // on the row triggers it. The handler captures this loop's item,
                            // itemType and stkitem.
                            var tapGestureRecognizerEdit = new TapGestureRecognizer();
                            tapGestureRecognizerEdit.NumberOfTapsRequired = 1;
                            tapGestureRecognizerEdit.Tapped += async (s1, e2) =>
                            {
                                // In selection mode (Multiple Delete) a tap ticks or unticks the item.
                                if (item._IsDeleteItem)
                                {
                                    // Flips the item's selection flag and shades the row grey
                                    // while it is selected. Returning here keeps the tap from
                                    // opening the edit page.
                                    item.IsDeleteCheckItem = !item.IsDeleteCheckItem;
                                    stkitem.BackgroundColor = item.IsDeleteCheckItem ? Color.FromHex("#ececec") : Color.Transparent;
                                    return;
                                }
                                // These keys let the rebuilt list scroll back to this item.
                                Common.sectionName = item.SectionName;
                                Common.typeName = itemType.Key;
                                Common.tempItemId = stkitem.ClassId;
                                // Opens AddItemPage for this item, passing the room currently
                                // selected in drpRoomLabel together with the item's own section
                                // and type names.
                                await Navigation.PushAsync(new AddItemPage(inventoryId, drpRoomLabel.SelectedItem.ToString(), roomName, item.item_id, isExported, type, reportLayout, accountNo, true, item.SectionName, item.TypeName, reviewViewModel));
                            };
                            stkitem.GestureRecognizers.Add(tapGestureRecognizerEdit);

                            StackLayout stkitemButtons2 = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(0, 0, 0, 5),
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Spacing = 5
                            };
                            Image PhotoImageNoimage = new Image
                            {
                                HeightRequest = 17,
                                WidthRequest = 17,
                                Source = "icon_Photo1.png",
                                VerticalOptions = LayoutOptions.End,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                            };
                            // The photo count comes from one roomService lookup per item row. It
                            // is shown as text such as "2 X " followed by the photo icon.
                            var imgcnt = roomService.GetItemPhotoCount(inventoryId, item.item_id);
                            Label lblcnt = new Label
                            {
                                VerticalTextAlignment = TextAlignment.End,
                                Text = imgcnt.ToString() + " X ",
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                FontFamily = fontRegular,
                                TextColor = Color.Black
                            };
                            stkitemButtons2.Children.Add(lblcnt);
                            stkitemButtons2.Children.Add(PhotoImageNoimage);

                            BoxView boxline = new BoxView
                            {
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 1,
                                CornerRadius = 5,
                                Margin = new Thickness(0, 5, 0, 5),
                                Color = Color.FromHex("#0274be")
                            };
                            stkitemButtons1.Children.Add(stkitemButtons2);
                            stkitemLabel1.Children.Add(stkitemButtons1);
                            // The left labels go in column 0 and the right labels in column 1,
                            // both in row 0.
                            stkitem.Children.Add(stkitemLabel, 0, 0);
                            stkitem.Children.Add(stkitemLabel1, 1, 0);
                            // Every row except the last in its type gets a line spanning both
                            // columns. For example, with cnt = 3, rows 1 and 2 get a line and row
                            // 3 does not.
                            if (cnt != cntItem)
                            {
                                stkitem.Children.Add(boxline, 0, 1);
                                Grid.SetColumnSpan(boxline, 2);
                            }

                            stkType1.Children.Add(stkitem);
                            cntItem++;
                        }
                        // Wrap order is stkType1 inside frmType1, inside frmType, inside stkType.
                        // The lookup below walks these same steps back down.
                        frmType1.Content = stkType1;
                        frmType.Content = frmType1;
                        stkType.Children.Add(frmType);
                    }
                    frmSection1.Content = stkType;
                    frmSection.Content = frmSection1;
                    stViews.Children.Add(frmSection);
                }
                // After the whole list is built, this looks for the section frame whose ClassId
                // equals Common.sectionName. If nothing matches, including when the name is empty,
                // the else branch scrolls to the list itself.
                var sectionView = stViews.Children.Where(x => x.ClassId == Common.sectionName).FirstOrDefault() as Frame;
                if (sectionView != null)
                {
                    // The first child of stkType is the header grid. The cast to Frame therefore
                    // only succeeds for a type frame whose ClassId matches Common.typeName.
                    var stkType = ((sectionView.Content as Frame).Content as StackLayout).Children.Where(x => x.ClassId == Common.typeName).FirstOrDefault() as Frame;
                    if (stkType != null)
                    {
                        var stkitem = (stkType.Content as Frame).Content as StackLayout;
                        var curGrd = stkitem.Children.Where(x => x.ClassId == Common.tempItemId).FirstOrDefault() as Grid;
                        // On iOS the scroll is queued on the main thread and awaited there. On
                        // other platforms ScrollToAsync is started directly without awaiting. Both
                        // centre the row without animation.
                        if (curGrd != null && Device.RuntimePlatform == Device.iOS)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await scrollContent.ScrollToAsync(curGrd, ScrollToPosition.Center, false);
                            });
                        }
                        else if (curGrd != null)
                        {
                            scrollContent.ScrollToAsync(curGrd, ScrollToPosition.Center, false);
                        }
                        // Once a type match is found, the section and type keys are emptied, so
                        // the next call falls back to the else branch unless a tap sets them
                        // again. Common.tempItemId is left as it is.
                        Common.sectionName = System.String.Empty;
                        Common.typeName = System.String.Empty;
                    }
                }
                else
                {
                    // With no matching section, the scroll view is brought to the list container
                    // without animation.
                    scrollContent.ScrollToAsync(stViews, ScrollToPosition.MakeVisible, false);
                }
            }
        }
    }
}
