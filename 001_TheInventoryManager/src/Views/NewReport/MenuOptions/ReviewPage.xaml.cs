/*
 * Builds a review screen for one inventory report, where a room-label popup picks which entries
 * are shown and a method draws those entries as cards built in code. The cards are grouped by room
 * label, and each item row shows its name and the comments of the action fetched for it. Tapping a
 * row opens AddItemPage and stores the row's section, type and id in shared Common fields; the
 * next rebuild reads those fields to scroll back to a row. The add button opens the same page for
 * a new item unless the report is exported, and passes along the scroll position that the scroll
 * handler keeps. Back navigation replaces the whole master-detail page instead of popping, and
 * failures are logged through FileManager and, in most handlers, shown to the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TheInventoryManager.Utility.Common;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class ReviewPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Rebuilds stViews from InvDatas, showing the comments of the action that actionService
        /// returns for each item with the given actionType, then scrolls to the last tapped row or
        /// to the top. The old children are cleared at once, but the new cards are built in a
        /// callback posted to the main thread.
        /// </summary>
        public async Task CustomDesignForCleaningAndMaintenance(List<invdata> InvDatas, int actionType)
        {
            // This try covers only the clear and the posting of the build, so the finally below
            // can force a collection and hide the loading dialog before the posted callback has
            // run.
            try
            {
                stViews.Children.Clear();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A null or empty list leaves stViews empty and does no scrolling at all.
                    if (InvDatas != null && InvDatas.Count() > 0)
                    {
                        // Rows are sorted, then grouped by RoomLabel, so each distinct label gives
                        // one outer card in alphabetical order. For example, labels Kitchen, Bath,
                        // Kitchen give a Bath card and then a Kitchen card holding two rows.
                        foreach (var invDatas in InvDatas.OrderBy(x => x.RoomLabel).GroupBy(x => x.RoomLabel).ToList())
                        {
                            // A group made by GroupBy always has at least one element, so the
                            // first item here is never null and supplies the header text.
                            var invData = invDatas.FirstOrDefault();

                            // The outer card's ClassId is the room label, and the lookup after the
                            // loop matches it against Common.sectionName.
                            var frmView = new Frame
                            {
                                Margin = new Thickness(0, 10, 0, 0),
                                Padding = 0,
                                CornerRadius = 10,
                                HasShadow = false,
                                ClassId = invDatas.Key,
                                BackgroundColor = Color.FromHex("#ececec"),
                            };

                            var frmInner = new Frame
                            {
                                Margin = 1,
                                CornerRadius = 10,
                                Padding = 0,
                                BackgroundColor = Color.FromHex("#ececec"),
                                HasShadow = false,
                            };

                            var stkMain = new StackLayout
                            {
                                Spacing = 10,
                                Padding = new Thickness(0, 0, 0, 5),
                            };

                            // The blue header grid holds only the room-label text.
                            var grdNav = new Grid
                            {
                                HeightRequest = 50,
                                BackgroundColor = Color.FromHex("#0274be"),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                            };

                            var imgBackGround = new Image
                            {
                                Aspect = Aspect.Fill,
                                Source = "icon_Toolbar.png",
                            };

                            var lblSectionName = new Label
                            {
                                FontFamily = fontMedium,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = invData.RoomLabel,
                                FontSize = 18,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                            };

                            grdNav.Children.Add(lblSectionName);
                            stkMain.Children.Add(grdNav);

                            // Inside one group every row already has this RoomLabel, so this
                            // filter and regrouping give exactly one pass, keyed by that same
                            // label.
                            foreach (var invTypes in invDatas.Where(x => x.RoomLabel == invData.RoomLabel).GroupBy(x => x.RoomLabel).ToList())
                            {
                                // The type frame's ClassId is the group key, which the tap handler
                                // copies into Common.typeName.
                                var frmType = new Frame()
                                {
                                    Margin = new Thickness(15, 2, 15, 2),
                                    Padding = 0,
                                    CornerRadius = 10,
                                    HasShadow = false,
                                    BackgroundColor = Color.FromHex("#ffffff"),
                                    ClassId = invTypes.Key,
                                };

                                var frmMain = new Frame
                                {
                                    Margin = 1,
                                    CornerRadius = 10,
                                    HasShadow = false,
                                    Padding = new Thickness(0, 0, 0, 0),
                                };

                                var stkTypes = new StackLayout
                                {
                                    Margin = new Thickness(0, 0, 0, 0),
                                    ClassId = invTypes.Key,
                                };

                                var grdType = new Grid
                                {
                                    Margin = new Thickness(0, 5, 0, 5),
                                    BackgroundColor = Color.FromHex("#004a97"),
                                    HeightRequest = 50,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                };

                                var imgGridBackGround = new Image
                                {
                                    Aspect = Aspect.Fill,
                                    Source = "Icon_Header.png",
                                };

                                var lblType = new Label
                                {
                                    FontFamily = fontMedium,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = invTypes.Key,
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 16,
                                    TextColor = Color.White,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                };

                                // intCount counts rows from 1 as they are added and intRowCount is
                                // the size of the group, so the two are equal only on the last
                                // row.
                                var intCount = 1;
                                var intRowCount = invDatas.Where(x => x.RoomLabel == invData.RoomLabel).Count();

                                foreach (var item in invDatas.Where(x => x.RoomLabel == invData.RoomLabel).ToList())
                                {
                                    // Each row is a two-column grid whose ClassId is the item id
                                    // as a string, so the tap handler and the scroll lookup can
                                    // find it again.
                                    var stkitem =
                                        new Grid
                                        {
                                            Margin = new Thickness(0),
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            Padding = new Thickness(10, 0, 10, 0),
                                            RowSpacing = 0,
                                            ColumnSpacing = 5,
                                            ClassId = item.item_id.ToString(),
                                        };

                                    // The first row holds the name and the comments, and the
                                    // auto-height second row holds the divider line.
                                    stkitem.RowDefinitions = new RowDefinitionCollection
                                    {
                                            new RowDefinition { Height = GridLength.Star },
                                            new RowDefinition { Height = GridLength.Auto }, // line
                                    };

                                    stkitem.ColumnDefinitions = new ColumnDefinitionCollection
                                    {
                                            new ColumnDefinition { Width = GridLength.Star },
                                            new ColumnDefinition { Width = GridLength.Star },
                                    };

                                    var stkItemText = new StackLayout
                                    {
                                        Spacing = 7,
                                        Margin = new Thickness(0),
                                        Padding = new Thickness(0),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                    };

                                    // Newlines are stripped from ItemName so the single
                                    // tail-truncated line stays on one line. When ItemName is null
                                    // the text is built without Replace, although the label is
                                    // then left out anyway.
                                    var lblItemName = new Label
                                    {
                                        FontFamily = fontRegular,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        Text = item.ItemName != null ? item.TypeName + " - " + item.ItemName.Replace("\n", "") : item.TypeName + " - " + item.ItemName,
                                        LineBreakMode = LineBreakMode.TailTruncation,
                                        FontSize = 14,
                                        TextColor = Color.Black,
                                    };

                                    // Items with no name get no name label, which leaves the left
                                    // column empty.
                                    if (!string.IsNullOrEmpty(item.ItemName))
                                    {
                                        stkItemText.Children.Add(lblItemName);
                                    }

                                    var stkActions = new StackLayout
                                    {
                                        Spacing = 7,
                                        Margin = new Thickness(0),
                                        Padding = new Thickness(0),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                    };

                                    // This fetches the action for this report, item and
                                    // actionType, and its Comments fill the right column. The
                                    // result is read directly below.
                                    var actions = actionService.GetActionByItemId(inventoryId, item.item_id, actionType);

                                    var lblFurniture = new Label
                                    {
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        FontSize = 14,
                                        LineBreakMode = LineBreakMode.TailTruncation,
                                        FontFamily = fontRegular,
                                        TextColor = Color.Black,
                                        FormattedText = new FormattedString()
                                        {
                                            Spans =
                                            {
                                                new Span{FontSize = 14 ,Text = actions.Comments,FontFamily = fontRegular},
                                            }
                                        }
                                    };

                                    // Empty comments add no label, so only the empty trailing
                                    // stack ends up in the right column.
                                    if (!string.IsNullOrEmpty(actions.Comments))
                                    {
                                        stkActions.Children.Add(lblFurniture);
                                    }

                                    var stkTextAndLabel = new StackLayout
                                    {
                                        Spacing = 5,
                                        Margin = new Thickness(0),
                                        Padding = new Thickness(0),
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                    };

                                    var tapTapped = new TapGestureRecognizer
                                    {
                                        NumberOfTapsRequired = 1
                                    };
                                    // The handler captures this row's item and grid, so each row
                                    // toggles or opens only its own item.
                                    tapTapped.Tapped += async (s1, e2) =>
                                    {
                                        // In selection mode (Multiple Delete) a tap ticks or unticks the item.
                                        if (item._IsDeleteItem)
                                        {
                                            // In selection mode a tap only flips the item's check
                                            // flag and shades the row grey while checked, and it
                                            // never navigates.
                                            item.IsDeleteCheckItem = !item.IsDeleteCheckItem;
                                            stkitem.BackgroundColor = item.IsDeleteCheckItem ? Color.FromHex("#ececec") : Color.Transparent;
                                            return;
                                        }
                                        // The row is disabled before the pulse animation so it
                                        // cannot start a second navigation while the first one is
                                        // running.
                                        stkitem.IsEnabled = false;
                                        await stkitem.ScaleTo(1.1, 100, Easing.Linear);
                                        await stkitem.ScaleTo(1, 100, Easing.Linear);

                                        // These shared fields outlive this page instance, and the
                                        // next rebuild uses them to scroll back to this row.
                                        Common.sectionName = item.SectionName;
                                        Common.typeName = frmType.ClassId;
                                        Common.tempItemId = stkitem.ClassId;

                                        // This opens the item editor for an existing item, passing
                                        // true where the add button passes false, together with
                                        // the item id and its section and type names.
                                        Navigation.PushAsync(new AddItemPage(inventoryId, drpRoomLabel.SelectedItem.ToString(),
                                                                roomName, item.item_id, isExported, type, reportLayout, accountNo, true
                                                                    , item.SectionName, item.TypeName));
                                    };

                                    stkitem.GestureRecognizers.Add(tapTapped);

                                    BoxView line = new BoxView
                                    {
                                        VerticalOptions = LayoutOptions.EndAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HeightRequest = 1,
                                        CornerRadius = 5,
                                        Margin = new Thickness(0, 5, 0, 5),
                                        Color = Color.FromHex("#0274be"),
                                    };

                                    stkActions.Children.Add(stkTextAndLabel);

                                    stkitem.Children.Add(stkItemText, 0, 0);
                                    stkitem.Children.Add(stkActions, 1, 0);

                                    // The divider spans both columns and goes under every row
                                    // except the last. For example, with three rows, lines are
                                    // drawn under rows 1 and 2 only.
                                    if (intRowCount != intCount)
                                    {
                                        stkitem.Children.Add(line, 0, 1);
                                        Grid.SetColumnSpan(line, 2);
                                    }

                                    stkTypes.Children.Add(stkitem);
                                    intCount = intCount + 1;
                                }

                                // Nesting is type frame, then inner frame, then the row stack; the
                                // scroll lookup below walks nested Content properties to reach the
                                // rows.
                                frmMain.Content = stkTypes;
                                frmType.Content = frmMain;
                                stkMain.Children.Add(frmType);
                            }

                            // Nesting is outer frame, then inner frame, then the stack holding the
                            // header and the type frames.
                            frmInner.Content = stkMain;
                            frmView.Content = frmInner;
                            stViews.Children.Add(frmView);
                        }

                        // This looks for the card whose room-label ClassId equals the section
                        // stored by the last tap. If none matches, the view scrolls back to the
                        // top instead.
                        var obj = stViews.Children.Where(x => x.ClassId == Common.sectionName).FirstOrDefault() as Frame;
                        if (obj != null)
                        {
                            var stkMain = ((obj.Content as Frame).Content as Frame).Content as StackLayout;
                            // This picks the type frame whose ClassId equals the stored type name,
                            // then its content frame.
                            var curType = (stkMain.Children.Where(x => x.ClassId == Common.typeName).FirstOrDefault() as Frame).Content as Frame;

                            var typeStackGroup = curType.Content as StackLayout;

                            // This finds the row grid whose ClassId equals the stored item id as a
                            // string.
                            var curGrd = (typeStackGroup.Children.Where(x => x.ClassId == Common.tempItemId).FirstOrDefault() as Grid);

                            // On iOS the scroll is posted again to the main thread and awaited
                            // there, while other platforms start it directly without waiting.
                            if (curGrd != null && Device.OS == TargetPlatform.iOS)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await scrollContent.ScrollToAsync(curGrd, ScrollToPosition.End, false);
                                });
                            }
                            else if (curGrd != null)
                            {
                                scrollContent.ScrollToAsync(curGrd, ScrollToPosition.End, false);
                            }

                            // Section and type are cleared so a later rebuild goes to the top
                            // unless a new tap stores them again. The stored item id is left as it
                            // is.
                            Common.sectionName = String.Empty;
                            Common.typeName = String.Empty;
                        }
                        else
                        {
                            scrollContent.ScrollToAsync(stViews, ScrollToPosition.Start, false);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // The full exception text is logged, and only its message is shown to the user.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + e.ToString());
                DisplayErrorMessage(e.Message);
            }
            finally
            {
                // A full blocking collection runs on every call, whether or not an error was
                // thrown.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens AddItemPage to add a new item, with item id 0, the flag set to false, no section
        /// or type, and the view model passed in.
        /// </summary>
        async void btnAddItems_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The scroll position kept by ScrollContent_Scrolled is stored on the view model
                // before leaving, so it goes to the add page with that view model.
                reviewViewModel.itemScroolPosition = itemScroolPosition;
                var btnAddItems = (StackLayout)sender;
                await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnAddItems.ScaleTo(1, 100, Easing.Linear);
                // Exported reports are read-only, so only a message is shown and no page is
                // opened.
                if (!isExported)
                {
                    // drpRoomLabel.SelectedItem is turned into a string here, so a room must be
                    // selected before this runs.
                    Navigation.PushAsync(new AddItemPage(inventoryId, drpRoomLabel.SelectedItem.ToString(), roomName, 0, isExported, type, reportLayout, accountNo, false, null, null, reviewViewModel));
                }
                else
                {
                    Common.DisplayInfoMessage("Report could not be edited");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// Goes back by rebuilding the master-detail page around a new report page for the same
        /// inventory, type, account and layout, instead of popping the stack.
        /// </summary>
        void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                NavigateTo(new InventoryReportPage(inventoryId, type, accountNo, reportLayout, isExported));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the app-wide master menu and the detail page at once, so the previous
        /// navigation stack is discarded. Errors here are only logged, never shown.
        /// </summary>
        void NavigateTo(Page mPage)
        {
            try
            {
                Common.MasterPage.Master = new TheInventoryManager.Views.MasterPage.MenuPage();
                Common.MasterPage.Detail = new NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };
                Common.MasterPage.IsGestureEnabled = true;

                // The navigation bar is hidden for Windows and WinPhone and shown on all other
                // platforms.
                if (Device.OS == TargetPlatform.Windows
                    || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Shows the room labels in a popup and reloads the view when a different label is picked.
        /// </summary>
        void btnRoomLabel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popup lists the labels from the view model's invRooms in their stored order.
                var popPage = new SearchReportMenuPopupPage(reviewViewModel.invRooms.Select(x => x.RoomLabel).ToArray(), ResourceMessage.selectRoom);
                PopupNavigation.PushAsync(popPage);

                // The handler is attached after the popup is pushed. The popup passes the chosen
                // label as the sender, and this try does not cover code that runs when the event
                // fires.
                popPage.isRefresh += (object se, EventArgs ev) =>
                {
                    var result = (string)se;
                    // A "Cancel" result or a null result changes nothing.
                    if (!(result == "Cancel" || result == null))
                    {
                        // Picking the label already shown is ignored, so no reload happens.
                        if (lblRoomLabel.Text != result)
                        {
                            drpRoomLabel.ItemsSource = reviewViewModel.invRooms;
                            // The selection is the RoomLabel of the first room with that label,
                            // and reviewViewModel.drpRoomLabel keeps the same text.
                            drpRoomLabel.SelectedItem = reviewViewModel.invRooms.Where(x => x.RoomLabel == result).FirstOrDefault().RoomLabel;
                            reviewViewModel.drpRoomLabel = result;

                            lblRoomLabel.Text = result;

                            if (!string.IsNullOrEmpty(drpRoomLabel.SelectedItem.ToString()))
                            {
                                // The add buttons are hidden only for the labels "Cleaning
                                // Schedule" and "Maintenance", and shown for every other label.
                                if (drpRoomLabel.SelectedItem.ToString() == "Cleaning Schedule" || drpRoomLabel.SelectedItem.ToString() == "Maintenance")
                                {
                                    btnAddItems.IsVisible = false;
                                    btnAddItems1.IsVisible = false;
                                }
                                else
                                {
                                    btnAddItems.IsVisible = true;
                                    btnAddItems1.IsVisible = true;
                                }

                                // The reload runs on the main thread. It clears the cards, asks
                                // the view model to load the selected room with a zero scroll
                                // offset, and then copies its results into the page.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    stViews.Children.Clear();
                                    this.reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), new Point(0, 0));
                                    this.lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
                                    this.lblNoRecords.Text = reviewViewModel.lblNoRecords;

                                    this.btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
                                    // roomName is taken from the view model after loading, and
                                    // AddItemPage receives this value later.
                                    this.roomName = reviewViewModel.roomName;
                                });
                            }
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Points the loading web view at load.html under a base path chosen per platform.
        /// </summary>
        public void bindGIF()
        {
            try
            {
                // On a platform that matches none of the branches the base stays empty, so the URL
                // becomes just load.html.
                var HTMLSource = "";

                if (Device.OS == TargetPlatform.Android)
                {
                    HTMLSource = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    HTMLSource = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    // On iOS the base is the resource path that App exposes.
                    HTMLSource = App.iOSResourcePath;
                }

                loading.Source = new UrlWebViewSource
                {
                    Url = Path.Combine(HTMLSource, "load.html")
                };
            }
            catch (Exception e)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + e.ToString());
                DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Disposing frees nothing that belongs to the page and only forces a full garbage
        /// collection.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Records the latest scroll offset on every scroll event, and btnAddItems_Clicked hands it
        /// to the view model.
        /// </summary>
        private void ScrollContent_Scrolled(object sender, ScrolledEventArgs e)
        {
            //Directly retrieve the current value of the scroll
            itemScroolPosition = new Point()
            {
                X = e.ScrollX,
                Y = e.ScrollY
            };
        }
    }
}
