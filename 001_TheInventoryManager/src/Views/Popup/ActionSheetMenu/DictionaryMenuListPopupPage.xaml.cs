/*
 * Shows a titled popup list of strings and reports which string the user picked. The constructor
 * stores the array and title, and OnAppearing builds the rows. In alarm mode it adds a hand-built,
 * tappable StackLayout for each string to stkAlramContent. Otherwise it binds the array to flvMenu
 * and sizes that list, or shows slNoRecords when the array is empty. Each selection handler first
 * calls PopupService.ClosePopup and then raises isRefresh with the picked string as the sender,
 * while errors are logged through FileManager and shown with Common.DisplayErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace TheInventoryManager.Views.Popup.ActionSheetMenu
{
    ///// <summary>
    ///// Dictionary menu list popup page xaml. 
    ///// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DictionaryMenuListPopupPage : PopupPage,IDisposable
    {
        /// <summary>
        /// Raised after a row is chosen; the chosen string is passed as the sender argument and
        /// EventArgs.Empty as the args, so subscribers read the value from the sender.
        /// </summary>
        public event EventHandler isRefresh;
        public string[] dictionaryList;

        /// <summary>
        /// Picks a font family for the current platform; platforms other than iOS and Android get a
        /// font file path with a family name after the '#'.
        /// </summary>
        private string fontMedium = (Device.RuntimePlatform == "iOS") ? "HelveticaNeue MediumCond" :
                                      (Device.RuntimePlatform == "Android") ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";

        /// <summary>
        /// Decides which layout OnAppearing builds: hand-built rows in stkAlramContent when true,
        /// the flvMenu list when false.
        /// </summary>
        public bool isAlarmMenu;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Views.Popup.ActionSheetMenu.DictionaryMenuListPopupPage"/> class.
        /// </summary>
        /// <param name="dictionaryList">Dictionary list.</param>
        /// <param name="title">Title.</param>
        public DictionaryMenuListPopupPage(string[] dictionaryList, string title, bool isAlarmContent = false)
        {
            // Must run before lblTitle is used, because the XAML-declared controls are created and
            // assigned here.
            InitializeComponent();
            this.dictionaryList = dictionaryList;
            this.lblTitle.Text = title;

            // Only stored here; OnAppearing reads it to choose the layout.
            isAlarmMenu = isAlarmContent;
        }

        /// <summary>
        /// On the appearing event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isAlarmMenu)
            {
                stkAlramContent.IsVisible = true;
                flvMenu.IsVisible = false;

                // Each string becomes one row made of a label above a separator line, with its own
                // tap recognizer.
                foreach (string item in dictionaryList)
                {
                    var slAlarmMainContent = new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = 0,
                        Padding = 0,
                        Spacing = 5
                    };
                    var lblAlarmOption = new Label
                    {
                        Padding = new Thickness(10, 5, 10, 10),
                        Margin = 0,
                        AutomationId = "OptionInput",
                        FontSize = 16,
                        HorizontalTextAlignment = TextAlignment.Start,
                        LineBreakMode = LineBreakMode.WordWrap,
                        Text = item,
                        TextColor = Color.Black,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = fontMedium
                    };                    

                    // One-unit-high light gray separator drawn under each option's label.
                    BoxView userLine = new BoxView
                    {
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Color = Color.LightGray
                    };
                    slAlarmMainContent.Children.Add(lblAlarmOption);
                    slAlarmMainContent.Children.Add(userLine);

                    var tapGestureReg = new TapGestureRecognizer();
                    // The lambda captures this iteration's item, so each row reports its own
                    // string; it closes the popup before raising isRefresh.
                    tapGestureReg.Tapped += (s1, e1) =>
                    {
                        try
                        {
                            // The item is already a string, so the cast yields the same reference.
                            string tappedItem = item as string;
                            PopupService.ClosePopup();                           
                            isRefresh(tappedItem, EventArgs.Empty);
                        }
                        catch (Exception ex)
                        {
                            // Any exception from closing the popup or from an isRefresh subscriber
                            // ends up here, is logged with its full text, and its message is shown
                            // to the user.
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };
                    slAlarmMainContent.GestureRecognizers.Add(tapGestureReg);
                    stkAlramContent.Children.Add(slAlarmMainContent);
                }



            }
            else
            {
                stkAlramContent.IsVisible = false;
                // Only a non-empty array is bound to the list; an empty one takes the no-records
                // branch below.
                if (dictionaryList.Count() > 0)
                {
                    flvMenu.ItemsSource = dictionaryList.ToList();
                    // The list height is 50 units per entry, plus 20 on iOS; for example, 4
                    // entries give 200, or 220 on iOS.
                    var count = dictionaryList.Count() * 50;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        count = count + 20;
                    }
                    flvMenu.HeightRequest = count;
                }
                else
                {
                    // With no entries, the list is hidden and the no-records label is shown
                    // instead.
                    flvMenu.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }

           
        }

        /// <summary>
        /// Animations the in.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // Scaling to 0 over 0 ms hides the content at once, so the next step grows it to
                // full size over 500 ms with a bounce; because the method is async void,
                // exceptions are caught here rather than by the caller.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }       

        /// <summary>
        /// Handles the background clicked event.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped, so only the
            // close label, the cancel button, back, or a selection dismisses it.
            return false;
        }

        /// <summary>
        /// Realization back behavior.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Leaves hardware back handling to the PopupPage base class.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Handles the Tapped event of the LblClosePopup control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Closes without raising isRefresh, so subscribers are not notified when the user
                // dismisses the popup this way.
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Handles the Tapped event of the FlvMenu control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;

                if (listView != null)
                {
                    // Clearing the selection stops the tapped row from staying highlighted.
                    listView.SelectedItem = null; //de-select the row
                }

                // In ItemTapped the item is the bound string taken from dictionaryList.
                string tappedItem = e.Item as string;
                PopupService.ClosePopup();
                // Runs after the close request, so subscribers react to the choice after the popup
                // has started closing.
                isRefresh(tappedItem, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Handles the Clicked event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Flvs the menu tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void FlvMenu_Tapped(object sender, EventArgs e)
        {
            try
            {
                var listView = sender as ListView;

                if (listView != null)
                {
                    listView.SelectedItem = null; //de-select the row
                }

                (sender as Grid).IsEnabled = false;
                // Here the sender is the Grid of a row template, and its BindingContext is that
                // row's string; the grid is disabled first to block further taps on that row.
                string tappedItem = (sender as Grid).BindingContext as string;
                PopupService.ClosePopup();
                isRefresh(tappedItem, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking collection of every generation; it releases none of this page's
            // fields itself.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
