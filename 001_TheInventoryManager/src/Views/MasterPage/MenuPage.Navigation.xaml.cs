/*
 * Replaces the page shown beside the menu of the flyout held in Common.MasterPage, wrapping it in
 * a blue-barred NavigationPage. One overload turns swipe gestures off and hides the bar; the other
 * turns gestures on and closes the menu. Both log and swallow exceptions.
 */
using System;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.MasterPage
{
    public partial class MenuPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Every branch sets SplitOnPortrait; only a logout on a non-Android platform also closes
        /// the menu.
        /// </summary>
        private void NavigateTo(Page mPage, bool isLogout)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;
                // The bar is hidden although the page sits in a NavigationPage, so no title bar
                // shows.
                NavigationPage.SetHasNavigationBar(mPage, false);
                if (isLogout)
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                    }
                    else
                    {
                        Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                        ((FlyoutPage)Common.MasterPage).IsPresented = false;
                    }

                }
                else
                {
                    Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;

                }

            }
            catch (Exception ex)
            {
                // Failures such as an InvalidCastException, when Common.MasterPage is not a
                // FlyoutPage, are logged with their stack trace and not rethrown, so callers
                // cannot tell that navigation failed.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var tempError = ex.Message;
            }
        }

        /// <summary>
        /// Swiping can open the menu, and the menu is closed so the new page is visible.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                ((FlyoutPage)Common.MasterPage).IsPresented = false;
                // Windows and Windows Phone hide the navigation bar, while other platforms show
                // it.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                    Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                    ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                    Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var tempError = ex.Message;
            }
        }
        public void Dispose()
        {
            // Forces a blocking collection of every generation and releases nothing else.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
