/*
 * Shows a popup listing the search options passed to the constructor, with the given report id as
 * its title. When the page appears, the list height is set from the number of options. Tapping an
 * option closes the popup and then raises isRefresh, passing the chosen string as the sender. The
 * cancel and close handlers only close the popup. Every handler catches exceptions, writes them to
 * the log file and shows the message to the user.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Environment = System.Environment;
using PopupService = TheInventoryManager.Utility.PopupService;

namespace TheInventoryManager.Views.Popup.ActionSheetMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchReportMenuPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Option strings kept from the constructor until OnAppearing binds them to the list.
        /// </summary>
        private string[] searchOption;
        /// <summary>
        /// Raised with the selected option string as the sender argument rather than inside the
        /// EventArgs.
        /// </summary>
        public event EventHandler isRefresh;

        public SearchReportMenuPopupPage(string[] searchOption, string displayReportId)
        {
            InitializeComponent();
            this.searchOption = searchOption;
            lblTitle.Text = displayReportId;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            flvMenu.ItemsSource = searchOption.ToList();
            // Each row is given 50 units, so four options give 200, or 220 on iOS after the extra
            // 20.
            int intCount = searchOption.Count() * 50;
            if (Device.RuntimePlatform == "iOS")
            {
                intCount = intCount + 20;
            }

            flvMenu.HeightRequest = intCount;
        }

        public async void AnnimationIn()
        {
            try
            {
                // Shrinks the content to zero at once so the next step grows it from nothing.
                await Content.ScaleTo(0, 0, Easing.Linear);
                // Grows the content back to full size over 500 ms with a bouncing finish.
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        
        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e) {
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

        private async void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try {
                ListView senderEvent = sender as ListView;
                if (senderEvent != null)
                {
                    // Clears the selection so the tapped row does not stay highlighted.
                    senderEvent.SelectedItem = null;
                }

                string strSelectedValue = e.Item as string;

                PopupService.ClosePopup();

                // Raised after the popup is closed; subscribers read the option from the sender.
                isRefresh(strSelectedValue, new EventArgs());
                
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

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

        private void FlvMenu_Tapped(object sender, EventArgs e)
        {
            try {
                ListView senderEvent = sender as ListView;
                if (senderEvent != null)
                {
                    senderEvent.SelectedItem = null;
                }

                ((Grid)sender).IsEnabled = false;
                // Each row's binding context is its option string, so this gives the tapped value.
                var strSelectedValue = ((Grid)sender).BindingContext as string;

                PopupService.ClosePopup();

                isRefresh(strSelectedValue, new EventArgs());
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking collection of every generation when the page is disposed.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
