/*
 * A popup page that lists string options, lets the user pick one, closes every open popup and then
 * raises isRefresh with the chosen string as the sender. The caller passes the options and a title
 * to the constructor, and OnAppearing fills and sizes the list from them. Other ways out are the
 * close label, the cancel button and the back button, while taps on the background are ignored.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.ActionSheetMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomOptionMenuPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Set by the constructor and read in OnAppearing, which fails with an exception if it is
        /// null.
        /// </summary>
        string[] roomOptions = null;

        /// <summary>
        /// Subscribers get the chosen option as the sender argument, since the event args are
        /// always EventArgs.Empty.
        /// </summary>
        public event EventHandler isRefresh;
        public RoomOptionMenuPopupPage(string[] roomOptions, string title)
        {
            InitializeComponent();
            this.roomOptions = roomOptions;
            lblTitle.Text = title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.flvMenu.ItemsSource = roomOptions.ToList();
            // Each row is given 50 units of height, so 4 options give 200, or 220 on iOS with the
            // extra 20.
            int iHight = roomOptions.Count() * 50;
            if(Device.RuntimePlatform == Device.iOS)
            {
                iHight = iHight + 20;
            }
            flvMenu.HeightRequest = iHight;
        }

        public async void AnnimationIn()
        {
            try
            {
                // Scales to zero at once, then bounces back to full size over 500 ms.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the area around it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            // Pops every popup on the stack, not just this one, without awaiting the result.
            PopupNavigation.Instance.PopAllAsync();
            return base.OnBackButtonPressed();
        }

        void lblClosePopup_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView lstTemp = sender as ListView;
                if (lstTemp != null)
                {
                    // Clearing the selection stops the row from staying highlighted.
                    lstTemp.SelectedItem = null;
                }

                var item = e.Item as string;
            
                // The popups are closed first, so subscribers run after the menu is gone.
                await PopupNavigation.Instance.PopAllAsync();
                isRefresh.Invoke(item, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BtnCancel_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void FlvMenu_Tapped(object sender, EventArgs e)
        {
            try
            {
                ListView lstTemp = sender as ListView;
                if (lstTemp != null)
                {
                    lstTemp.SelectedItem = null;
                }

                var item = (sender as Grid);
                // Disabling the tapped row blocks a second tap while the popups close.
                item.IsEnabled = false;
                var temp = item.BindingContext as string;

                await PopupNavigation.Instance.PopAllAsync();
                isRefresh.Invoke(temp, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a full collection across all generations.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
