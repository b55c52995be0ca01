/*
 * Sets up the app's root master-detail page. It loads the stored username and password into shared
 * Common state, registers itself as Common.MasterPage with a MenuPage as its menu, and chooses the
 * first detail page. On Android, stored credentials go straight to the dashboard through
 * NavigateTo; without them, a login page opens with menu gestures off. Other platforms get a
 * splash screen that is handed the stored credentials. Both disappearing and disposing force a
 * full garbage collection.
 */
using System;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Dashboard;
using TheInventoryManager.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.SQLiteConnectivity;

namespace TheInventoryManager.Views.MasterPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage, IDisposable
    {
        SettingsService settingsService;
        DBIntegrityHelper dBIntegrityHelper = new DBIntegrityHelper();

        public MainPage()
        {
            InitializeComponent();
            settingsService = new SettingsService();
            // When no stored entry is found, Common.UserName keeps whatever value it already held.
            var settings = settingsService.GetLoginDetailsByName(Utility.Settings.Username.ToString());
            if (settings != null)
            {
                Common.UserName = settings.sValue;
            }
            var pwdsettings = settingsService.GetLoginDetailsByName(Utility.Settings.Password.ToString());
            if (pwdsettings != null)
            {
                Common.Password = pwdsettings.sValue;
            }

            // Common.MasterPage must be assigned first, because every later step reaches this page
            // through it.
            Common.MasterPage = this;
            Common.MasterPage.Master = new MenuPage();

            if (Device.OS == TargetPlatform.Android)
            {
                // Both values must be non-blank to skip login; a stored username with an empty
                // password still shows the login page.
                if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                {
                    NavigateTo(new DashboardPage(0));
                }
                else
                {
                    LoginPage lPage = new LoginPage();
                    // Turning off gestures keeps the menu from being swiped open before the user
                    // signs in.
                    Common.MasterPage.IsGestureEnabled = false;
                    Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                    Common.MasterPage.Detail = new NavigationPage(lPage);
                    NavigationPage.SetHasNavigationBar(lPage, false);
                }
            }
            else
            {
                SplashScreen lPage = new SplashScreen(Common.UserName, Common.Password);
                Common.MasterPage.Detail = new NavigationPage(lPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };

                NavigationPage.SetHasNavigationBar(lPage, false);
                Common.MasterPage.IsGestureEnabled = false;
                Common.MasterPage.MasterBehavior = MasterBehavior.Default;
            }

            // These run on every platform, only after the first detail page has been set.
            dBIntegrityHelper.AddSettingData();
            dBIntegrityHelper.SetImageQuality();
        }

        /// <summary>
        /// Wraps the page in a new NavigationPage and turns menu gestures on; the navigation bar is
        /// hidden on Windows platforms and shown elsewhere.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                Common.MasterPage.Detail = new NavigationPage(mPage);
                Common.MasterPage.IsGestureEnabled = true;

                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                    Common.MasterPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so a bad navigation does not crash
                // construction.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        private void MasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
