/*
 * Hosts a page that adjusts its layout per platform at construction and keeps the account number
 * it was opened with. The hardware back button does not pop the page; it swaps the detail of the
 * app-wide flyout page for a new dashboard for that same account. The on-screen back button pops
 * the navigation stack instead. On disappearing, the title is reset by animation and a full
 * garbage collection is forced.
 */
using System;
using TheInventoryManager.Views.Dashboard;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using PCLStorage;
using TheInventoryManager.Utility;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Website
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebsitePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Kept only so the hardware back button can rebuild the dashboard for the same account.
        /// </summary>
        int accountNo;

        public WebsitePage(int accountNo)
        {
            try
            {
                InitializeComponent();

                // Turns off iOS safe-area insets for this page's layout.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                Common.Orientation(Orientation.Unspecified);

                // On Windows platforms the system navigation bar is hidden and the page's own bar
                // grid is shown instead.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                    NavigationPage.SetHasBackButton(this, false);
                    grdNavigationBar.IsVisible = true;
                }

                // Assigned last, so if an earlier step throws, the error is shown and accountNo
                // stays 0.
                this.accountNo = accountNo;

            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Jumps the title 500 units right with zero duration, then slides it back to its
            // origin over 250 ms.
            await lblTitle.TranslateTo(500, 0, 0, Easing.Linear);
            await lblTitle.TranslateTo(0, 0, 250, Easing.Linear);

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }        

        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();

                NavigateTo(new DashboardPage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
            // Returning true marks the press as handled, so the platform's default back navigation
            // does not also run.
            return true;
        }

        /// <summary>
        /// Needs Common.MasterPage to be a FlyoutPage; otherwise the cast throws, and the error is
        /// logged and displayed. The target page becomes the flyout's new detail, wrapped in a
        /// fresh NavigationPage, and the flyout menu is closed.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(mPage);
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                NavigationPage.SetHasNavigationBar(mPage, true);
                ((FlyoutPage)Common.MasterPage).IsPresented = false;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Frees nothing itself; it only forces a full collection, as OnDisappearing does.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
