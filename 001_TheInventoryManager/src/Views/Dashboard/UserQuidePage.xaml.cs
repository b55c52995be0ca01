/*
 * Shows a popup page offering user manuals. Tapping the close label dismisses it through
 * PopupService, and each of the two buttons asks the device to open a fixed download address for
 * its manual. Errors from closing or opening are appended to the log file and then shown to the
 * user. Leaving the page and disposing it both force a full garbage collection.
 */
using System;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserQuidePage : PopupPage, IDisposable
    {
        public UserQuidePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Returns void, so callers cannot await the end of the animation.
        /// </summary>
        public async void AnimationIn()
        {
            // Duration 0 snaps the content to zero size first, so the 500 ms bounce always grows
            // it from nothing to full size.
            await Content.ScaleTo(0, 0, Easing.Linear);
            await Content.ScaleTo(1, 500, Easing.BounceOut);
        }

        protected override bool OnBackgroundClicked()
        {
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// dismiss the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                // The leading newline starts each logged error on its own line.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnGSM_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("https://docs.google.com/uc?export=download&id=INVENTORY_MANUAL_FILE_ID"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnInspManual_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("https://docs.google.com/uc?export=download&id=INSPECTION_MANUAL_FILE_ID"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
