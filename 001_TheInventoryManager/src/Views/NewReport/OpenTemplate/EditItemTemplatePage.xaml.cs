/*
 * Builds the editable form for one inspection template at run time. BindControls empties
 * slContaints and adds a single grid holding one row per rendered InspectionItem. By FieldType,
 * each row is a text editor with action icons, a framed answer label backed by a hidden N/A/Yes/No
 * picker, a checkbox, a radio-style option list, or a second editor layout with an optional list
 * icon. Each control is seeded from FieldAnswer and wired to page handlers that receive the item
 * or its ID. Later edits flow through those handlers. The page fields templateTypeNumber and
 * categoryId steer sorting and icon choice, and any editor change sets isUpdateValue.
 */
#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    #region Using
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TheInventoryManager.Domain.Local;
    using TheInventoryManager.Utility;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    #endregion
    public partial class EditItemTemplatePage : ContentPage
    {
        #region Screen Initialization


        /// <summary>
        /// Rebuilds the form from inspectionItems. Rows are placed in the order of the list, or in
        /// FieldType order for template type 7. An empty list leaves slContaints empty, because the
        /// grid is only attached when a first row is added. Items whose FieldType matches no branch
        /// produce no row and do not advance count.
        /// </summary>
        public void BindControls(List<InspectionItem> inspectionItems)
        {
            try
            {
                // OrderBy is a stable sort, so items with equal FieldType keep their relative
                // order. For example, FieldTypes 3, 1, 3, 2 become 1, 2, 3, 3, with the two 3s in
                // their original order. Reassigning the parameter does not reorder the caller's
                // list.
                if (templateTypeNumber == 7)
                {
                    inspectionItems = inspectionItems.OrderBy(x => x.FieldType).ToList();
                }
                // Clearing first lets BindControls run again without stacking a second form under
                // the first.
                slContaints.Children.Clear();
                // Grid row index for the next rendered item. It advances only when a branch
                // actually adds a row, so skipped items leave no gap in the used rows.
                int count = 0;
                #region Body Start

                // A single grid holds every row. RowSpacing 10 separates rows, and each row
                // container adds its own 10-unit bottom margin on top of that.
                Grid control = new Grid()
                {
                    Margin = 0,
                    Padding = 0,
                    RowSpacing = 10,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // One Auto row per item. count never exceeds the number of items, so every
                // rendered item finds its row index already defined. Rows beyond the last rendered
                // one stay without content.
                for (int k = 0; k < inspectionItems.Count(); k++)
                {
                    control.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Lambdas below capture item and, further down, option. C# gives each foreach
                // iteration its own variable, so every tap handler acts on the item of its own
                // row.
                foreach (var item in inspectionItems)
                {
                    // Text-area row. The outer vertical stack holds a header line (caption plus
                    // icons) above a line containing the editor.
                    if (item.FieldType == AppConstants.FieldType.qaTextArea)
                    {
                        // ClassId carries the item's ID with an "stk" prefix, while the editor
                        // below uses the bare ID. The container and the editor of the same item
                        // therefore never share a ClassId.
                        var stkMain = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.Start,
                            ClassId = "stk" + item.InspectionItemID.ToString(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 10),
                            Orientation = StackOrientation.Vertical,
                            Padding = 0,
                            Spacing = 5
                        };

                        StackLayout stkMain1 = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 10
                        };
                        // Caption fills the free width of the header line, pushing the 32x32 icons
                        // to its right end.
                        var lblcategory = new Label
                        {
                            Margin = 0,
                            FontFamily = fontMedium,
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Text = item.FieldName,
                            VerticalTextAlignment = TextAlignment.End,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // Speech and add icons are always shown for this field type. Their tap
                        // handlers receive the whole item.
                        Image imgspeech = new Image
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Source = "icon_Speech.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        Image imgAddItems = new Image
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "iconAddDict.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        StackLayout stkMain2 = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 5
                        };
                        // Convert.ToInt32 rounds to the nearest integer, with ties going to the
                        // even value. A screen width of 411.4 gives 411, and the editor below asks
                        // for 391 units.
                        int dynamicWidth = Convert.ToInt32(App.ScreenWidth);
                        // The editor is seeded from FieldAnswer before TextChanged is attached, so
                        // filling in the saved answer does not mark the page as changed.
                        var txtComments = new TheInventoryManager.Extention.ExtEditor
                        {
                            FontFamily = fontMedium,
                            FontSize = 14,
                            ClassId = item.InspectionItemID.ToString(),
                            Text = item.FieldAnswer,
                            HeightRequest = 100,
                            WidthRequest = (dynamicWidth - 20),
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions),
                            AutomationId = "ItemNameInput"
                        };
                        // Any user edit flags the page as having unsaved changes through
                        // isUpdateValue. The flag is only ever set here, never cleared.
                        txtComments.TextChanged += (sen, eve) =>
                        {
                            try
                            {
                                this.isUpdateValue = true;
                            }
                            catch (Exception ex)
                            {
                                Common.DisplayErrorMessage(ex.Message);
                            }
                        };
                        StackLayout imgstk = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.End,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Vertical,
                            Padding = 0,
                            Spacing = 5
                        };
                        // The comments, exterior, interior and general icons share the same image.
                        // They differ only in the handler attached below, so the visible icons
                        // depend entirely on the choice made under the template check.
                        Image imgComments = new Image()
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "icon_NotesList.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        Image imgExterior = new Image()
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "icon_NotesList.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        Image imgInterior = new Image()
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "icon_NotesList.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        Image imgGenaral = new Image()
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "icon_NotesList.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        // The comments icon passes only InspectionItemID to its handler. The other
                        // icons pass the whole item, so their handlers can read its fields
                        // directly.
                        var singleTap1 = new TapGestureRecognizer();
                        singleTap1.Tapped += (s, e) => { ImageComments_Tapped(item.InspectionItemID); };
                        imgComments.GestureRecognizers.Add(singleTap1);
                        var singleTap2 = new TapGestureRecognizer();
                        singleTap2.Tapped += (s, e) => { ImageInterior_Tapped(item); };
                        imgInterior.GestureRecognizers.Add(singleTap2);
                        var singleTap3 = new TapGestureRecognizer();
                        singleTap3.Tapped += (s, e) => { ImageExterior_Tapped(item); };
                        imgExterior.GestureRecognizers.Add(singleTap3);
                        var singleTap4 = new TapGestureRecognizer();
                        singleTap4.Tapped += (s, e) => { ImageGenaral_Tapped(item); };
                        imgGenaral.GestureRecognizers.Add(singleTap4);
                        var singleTap5 = new TapGestureRecognizer();
                        singleTap5.Tapped += (s, e) => { ImageSpech_Tapped(item); };
                        imgspeech.GestureRecognizers.Add(singleTap5);
                        var singleTap6 = new TapGestureRecognizer();
                        singleTap6.Tapped += (s, e) => { ImageAddItems_Tapped(item); };
                        imgAddItems.GestureRecognizers.Add(singleTap6);
                        stkMain2.Children.Add(txtComments);
                        stkMain1.Children.Add(lblcategory);
                        stkMain1.Children.Add(imgspeech);
                        stkMain1.Children.Add(imgAddItems);
                        // Template types 2 through 7 get icons that depend on categoryId. Any
                        // other template type shows only the comments icon.
                        if (templateTypeNumber == 2 || templateTypeNumber == 3 || templateTypeNumber == 4 || templateTypeNumber == 5 || templateTypeNumber == 6 || templateTypeNumber == 7)
                        {
                            // categoryId 1 adds the general and interior icons, 2 adds general and
                            // exterior, and any other value falls back to the comments icon alone.
                            // Icons appear in the order they are added, after the speech and add
                            // icons.
                            if (categoryId == 1)
                            {
                                stkMain1.Children.Add(imgGenaral);
                                stkMain1.Children.Add(imgInterior);
                            }
                            else if (categoryId == 2)
                            {
                                stkMain1.Children.Add(imgGenaral);
                                stkMain1.Children.Add(imgExterior);
                            }
                            else
                            {
                                stkMain1.Children.Add(imgComments);
                            }
                        }
                        else
                        {
                            stkMain1.Children.Add(imgComments);
                        }

                        // Header line first, editor line second, so the caption and icons sit
                        // above the text box.
                        stkMain.Children.Add(stkMain1);
                        stkMain.Children.Add(stkMain2);
                        // Column 0 of row count. The grid has a single implicit column, so each
                        // row spans the full width.
                        control.Children.Add(stkMain, 0, count);
                        // The grid is added to slContaints only once, when the first row is built.
                        // The grid is created once before the loop.
                        if (!slContaints.Children.Contains(control))
                            slContaints.Children.Add(control);
                        count++;
                    }
                    else if (item.FieldType == AppConstants.FieldType.qaSelectList)
                    {
                        // Select-list row. A horizontal stack places the caption on the left and
                        // the answer box on the right.
                        var stkMain = new StackLayout
                        {
                            ClassId = "stk" + item.InspectionItemID.ToString(),
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 10),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 5
                        };
                        var lblcategory = new Label
                        {
                            FontFamily = fontMedium,
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Text = item.FieldName,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center
                        };

                        StackLayout imgstk = new StackLayout
                        {
                            Margin = 0,
                            ClassId = "stk" + item.InspectionItemID.ToString(),
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 5
                        };
                        // The picker is built hidden and only receives its item list and selection
                        // below. The framed label and dropdown icon are what the row shows.
                        var extRoundPicker = new Extention.ExtRoundPicker
                        {
                            Margin = 0,
                            TextColor = Color.FromHex("#004a97"),
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            WidthRequest = 100,
                            FontSize = 12,
                            Image = "icondropdown",
                            FontFamily = fontMedium,
                            IsVisible = false
                        };
                        // Outer frame is 100 wide and 40 high in the blue border colour. The white
                        // inner frame sits 1 unit inside it, so a 1-unit blue edge shows around
                        // the white box.
                        Frame frame = new Frame
                        {
                            Margin = 0,
                            Padding = 0,
                            WidthRequest = 100,
                            BackgroundColor = Color.FromHex("#004a97"),
                            CornerRadius = 5.0f,
                            HasShadow = false,
                            HeightRequest = 40
                        };
                        Frame frame1 = new Frame
                        {
                            Margin = 1,
                            Padding = 0,
                            BackgroundColor = Color.White,
                            CornerRadius = 5.0f,
                            HasShadow = false
                        };
                        // Inside the inner frame the grid has about 98 units (100 minus 1 on each
                        // side). After the 5-unit left padding and the fixed 30-unit icon column,
                        // about 63 units are left for the answer label.
                        Grid grid = new Grid
                        {
                            Margin = 0,
                            Padding = new Thickness(5, 0, 0, 0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        // Star column for the answer text, fixed 30-unit column for the dropdown
                        // icon.
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
                        // Shows the saved answer as plain text. A null or empty FieldAnswer leaves
                        // the box blank.
                        Label lblFieldAnswer = new Label
                        {
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = item.FieldAnswer,
                            FontFamily = fontMedium
                        };
                        Image img = new Image
                        {
                            HeightRequest = 20,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Source = "icondropdown.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 20,
                            Margin = new Thickness(0, 0, 10, 0)
                        };
                        grid.Children.Add(lblFieldAnswer, 0, 0);
                        grid.Children.Add(img, 1, 0);
                        // The picker height is 30 on Android and iOS and 50 on any other platform.
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            extRoundPicker.HeightRequest = 30;
                        }
                        else
                        {
                            extRoundPicker.HeightRequest = 50;
                        }
                        // The picker offers exactly "N/A", "Yes" and "No".
                        extRoundPicker.ItemsSource = new List<string>() { "N/A", "Yes", "No" };
                        // SelectedItem is set before SelectedIndexChanged is attached, so
                        // restoring the saved answer does not call
                        // ExtRoundPicker_SelectedIndexChanged. An answer not in the list leaves
                        // the picker with no selection.
                        extRoundPicker.SelectedItem = item.FieldAnswer;
                        extRoundPicker.SelectedIndexChanged += ExtRoundPicker_SelectedIndexChanged;
                        TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                        tapGesture.NumberOfTapsRequired = 1;
                        // Taps anywhere on the answer grid go to grid_Tapped with the grid as
                        // sender. The hidden picker is not tapped directly.
                        tapGesture.Tapped += (s, e) => { grid_Tapped(s, e); };
                        grid.GestureRecognizers.Add(tapGesture);
                        Switch switch1 = new Switch
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            IsToggled = false,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };
                        // The comparison is case-sensitive, so only the exact text "YES" starts
                        // the switch on. "Yes" or "yes" leave it off.
                        if (!string.IsNullOrEmpty(item.FieldAnswer) && item.FieldAnswer == "YES")
                        {
                            switch1.IsToggled = true;
                        }
                        else
                        {
                            switch1.IsToggled = false;
                        }

                        // An empty answer displays "No". A null answer is not equal to "", so it
                        // passes through as null text.
                        Label lblYesNo = new Label
                        {
                            FontFamily = fontMedium,
                            FontSize = 14,
                            ClassId = item.InspectionItemID.ToString(),
                            HorizontalOptions = LayoutOptions.Start,
                            Text = item.FieldAnswer == "" ? "No" : item.FieldAnswer,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // Toggled is attached after IsToggled is set, so the initial state does
                        // not reach Switch1_Toggled. The handler also receives the item.
                        switch1.Toggled += (sender, e) => Switch1_Toggled(sender, e, item);
                        frame1.Content = grid;
                        frame.Content = frame1;
                        imgstk.Children.Add(frame);
                        imgstk.Children.Add(extRoundPicker);
                        stkMain.Children.Add(lblcategory);
                        stkMain.Children.Add(imgstk);
                        control.Children.Add(stkMain, 0, count);
                        if (!slContaints.Children.Contains(control))
                            slContaints.Children.Add(control);
                        count++;
                    }
                    else if (item.FieldType == AppConstants.FieldType.qaSelectedListCheck)
                    {
                        // Check row. A checkbox sits left of the caption, and the whole stack is
                        // tappable.
                        var stkMain = new StackLayout
                        {
                            ClassId = "stk" + item.InspectionItemID.ToString(),
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = new Thickness(0, 0, 0, 10),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 5
                        };

                        // The checkbox ClassId uses a "chk" prefix, keeping it distinct from the
                        // "stk" container and the bare-ID editors of other rows.
                        CheckBox chkFieldName = new CheckBox
                        {
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            HeightRequest = 25,
                            ClassId = "chk" + item.InspectionItemID.ToString(),
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            WidthRequest = 25,
                            IsChecked = false,
                            Color = Color.FromHex("#004a97")
                        };
                        // The handler is attached before the saved answer is applied. Setting
                        // IsChecked to true below therefore raises ChkFieldName_CheckedChanged
                        // during the build, while setting it to false does not, since it is
                        // already false.
                        chkFieldName.CheckedChanged += ChkFieldName_CheckedChanged;
                        // Answers "true" and "false" are matched ignoring case. Any other answer
                        // checks the box only if it equals FieldName ignoring case: with FieldName
                        // "Smoke Alarm", the answer "smoke alarm" checks it and "n/a" leaves it
                        // unchecked.
                        if (!string.IsNullOrEmpty(item.FieldAnswer))
                        {
                            if (item.FieldAnswer.ToLower() == "false")
                            {
                                chkFieldName.IsChecked = false;
                            }
                            else if (item.FieldAnswer.ToLower() == "true")
                            {
                                chkFieldName.IsChecked = true;
                            }
                            else if (item.FieldName.ToLower() == item.FieldAnswer.ToLower())
                            {
                                chkFieldName.IsChecked = true;
                            }
                        }

                        var lblcategory = new Label
                        {
                            FontFamily = fontMedium,
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Text = item.FieldName,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center
                        };

                        // Taps on the stack go to Checkboxtap_Tapped with the item. Taps on the
                        // checkbox itself still raise CheckedChanged through its own handler.
                        var singleTap = new TapGestureRecognizer();
                        singleTap.NumberOfTapsRequired = 1;
                        singleTap.Tapped += (s, e) => { Checkboxtap_Tapped(s, e, item); };
                        stkMain.GestureRecognizers.Add(singleTap);
                        stkMain.Children.Add(chkFieldName);
                        stkMain.Children.Add(lblcategory);
                        control.Children.Add(stkMain, 0, count);
                        if (!slContaints.Children.Contains(control))
                            slContaints.Children.Add(control);
                        count++;

                    }
                    else if (item.FieldType == 4)
                    {
                        // Items with FieldType 4 render as a vertical option list, but only when
                        // FieldOptions is non-empty. Otherwise no row is added and count stays
                        // put.
                        if (!string.IsNullOrEmpty(item.FieldOptions))
                        {

                            var stkMain = new StackLayout
                            {
                                ClassId = "stk" + item.InspectionItemID.ToString(),
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Margin = new Thickness(0, 0, 0, 10),
                                Orientation = StackOrientation.Vertical,
                                Padding = 0,
                                Spacing = 7
                            };
                            if (!string.IsNullOrEmpty(item.FieldName))
                            {
                                var lblcategory = new Label
                                {
                                    Margin = 0,
                                    FontFamily = fontMedium,
                                    FontSize = 14,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Start,
                                    Text = item.FieldName,
                                    VerticalTextAlignment = TextAlignment.End,
                                    TextColor = Color.Black,
                                    VerticalOptions = LayoutOptions.FillAndExpand
                                };
                                stkMain.Children.Add(lblcategory);
                            }
                            List<string> options;
                            // Options are written in braces. Splitting on both brace characters
                            // leaves empty pieces between and around them: "{Good}{Fair}" splits
                            // into "", "Good", "", "Fair", "".
                            options = item.FieldOptions.Split(new char[] { '{', '}' }).ToList();

                            if (options != null && options.Count > 0)
                            {
                                // Dropping empty pieces turns the example into "Good" and "Fair".
                                // Text such as "{}" leaves no options, and the row then shows only
                                // the caption, if there is one.
                                options = options.Where(x => !string.IsNullOrEmpty(x)).ToList();
                                foreach (var option in options)
                                {
                                    // Each option row reuses the item's "stk" ClassId, so all
                                    // option rows of one item share it with their container.
                                    var mainstk = new StackLayout
                                    {
                                        ClassId = stkMain.ClassId,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        Margin = 0,
                                        Spacing = 7,
                                        Orientation = StackOrientation.Horizontal
                                    };
                                    var imgRadio = new Image
                                    {
                                        Source = "icon_Radio_UnCheck.png",
                                        HeightRequest = 25,
                                        WidthRequest = 25,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        HorizontalOptions = LayoutOptions.StartAndExpand
                                    };
                                    // Marks an option as selected by comparing it to the saved
                                    // answer, ignoring case. A null FieldAnswer leaves every
                                    // option unselected.
                                    if (item.FieldAnswer != null && item.FieldAnswer.ToLower() == option.ToLower())
                                    {
                                        imgRadio.Source = "icon_Radio_Check.png";
                                    }
                                    else
                                    {
                                        imgRadio.Source = "icon_Radio_UnCheck.png";
                                    }
                                    var lbloption = new Label
                                    {
                                        FontFamily = fontMedium,
                                        FontSize = 14,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        Text = option,
                                        TextColor = Color.Black,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                    };
                                    mainstk.Children.Add(imgRadio);
                                    mainstk.Children.Add(lbloption);
                                    var singleTap2 = new TapGestureRecognizer();
                                    singleTap2.NumberOfTapsRequired = 1;
                                    // Each option row passes the item together with its own option
                                    // text to Radiotap_Tapped.
                                    singleTap2.Tapped += delegate { Radiotap_Tapped(item, option); };
                                    mainstk.GestureRecognizers.Add(singleTap2);
                                    stkMain.Children.Add(mainstk);
                                }
                                // Added after all option rows are built, so the item occupies a
                                // single grid row however many options it has.
                                control.Children.Add(stkMain, 0, count);
                                if (!slContaints.Children.Contains(control))
                                    slContaints.Children.Add(control);
                                count++;
                            }
                        }
                    }
                    else if (item.FieldType == AppConstants.FieldType.qaSignatureControl)
                    {
                        // Built like the text-area row, with a caption line above an editor line.
                        // The header holds no speech, add or note icons. It holds only a list
                        // icon, and only when FieldOptions provides entries.
                        var stkMain = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.Start,
                            ClassId = "stk" + item.InspectionItemID.ToString(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 10),
                            Orientation = StackOrientation.Vertical,
                            Padding = 0,
                            Spacing = 5
                        };

                        StackLayout stkMain1 = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 10
                        };
                        var lblcategory = new Label
                        {
                            Margin = 0,
                            FontFamily = fontMedium,
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Text = item.FieldName,
                            VerticalTextAlignment = TextAlignment.End,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        StackLayout stkMain2 = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Horizontal,
                            Padding = 0,
                            Spacing = 5
                        };
                        // Same width rule as the text-area editor: the rounded screen width minus
                        // 20.
                        int dynamicWidth = Convert.ToInt32(App.ScreenWidth);
                        var txtComments = new TheInventoryManager.Extention.ExtEditor
                        {
                            FontFamily = fontMedium,
                            FontSize = 14,
                            ClassId = item.InspectionItemID.ToString(),
                            Text = item.FieldAnswer,
                            HeightRequest = 100,
                            WidthRequest = (dynamicWidth - 20),
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions),
                            AutomationId = "ItemNameInput"
                        };
                        txtComments.TextChanged += (sen, eve) =>
                        {
                            try
                            {
                                this.isUpdateValue = true;
                            }
                            catch (Exception ex)
                            {
                                Common.DisplayErrorMessage(ex.Message);
                            }
                        };
                        StackLayout imgstk = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.End,
                            Margin = new Thickness(0, 0, 0, 0),
                            Orientation = StackOrientation.Vertical,
                            Padding = 0,
                            Spacing = 5
                        };
                        Image imgDictionaryList = new Image()
                        {
                            HeightRequest = 32,
                            HorizontalOptions = LayoutOptions.End,
                            Source = "icon_NotesList.png",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 32
                        };
                        // Collects the brace-delimited entries of FieldOptions. The list is only
                        // used to decide whether the list icon appears, and the tap handler
                        // receives the item, not this list.
                        List<string> dictionaryOptions = new List<string>();
                        var singleTap7 = new TapGestureRecognizer();
                        // The icon is wired up before it is known whether it will be shown. It
                        // reaches the layout only if entries are found below.
                        singleTap7.Tapped += (s, e) => { ImageOverallConditionPop_Tapped(item); };
                        imgDictionaryList.GestureRecognizers.Add(singleTap7);
                        stkMain2.Children.Add(txtComments);
                        stkMain1.Children.Add(lblcategory);
                        // Blank or whitespace-only FieldOptions shows no icon.
                        if (!string.IsNullOrWhiteSpace(item.FieldOptions))
                        {
                            if (item.FieldOptions.Contains('{'))
                            {
                                // Options without any '{' are not parsed, so "Good, Poor" shows no
                                // icon. RemoveEmptyEntries drops the empty pieces between braces:
                                // "{Good}{Poor}" gives two entries.
                                string[] dictionaryArray = item.FieldOptions.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < dictionaryArray.Length; i++)
                                {
                                    // RemoveEmptyEntries keeps whitespace-only pieces such as the
                                    // one in "{ }". This check drops them, so braces holding only
                                    // spaces show no icon.
                                    if (!string.IsNullOrWhiteSpace(dictionaryArray[i]) && !string.IsNullOrWhiteSpace(dictionaryArray[i]))
                                    {
                                        dictionaryOptions.Add(dictionaryArray[i]);
                                    }
                                }
                            }
                            // The icon is added after the caption, at the right end of the header
                            // line.
                            if (dictionaryOptions.Count > 0)
                            {
                                stkMain1.Children.Add(imgDictionaryList);
                            }
                        }
                        stkMain.Children.Add(stkMain1);
                        stkMain.Children.Add(stkMain2);
                        control.Children.Add(stkMain, 0, count);
                        if (!slContaints.Children.Contains(control))
                            slContaints.Children.Add(control);
                        count++;
                    }
                    #endregion


                }

            }
            catch (Exception ex)
            {
                // One try covers the whole build, so a failure on any item stops the loop. Rows
                // already added stay on screen. The full exception text is logged after a newline
                // and an "[Error]" marker, while the user sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

    }
}
