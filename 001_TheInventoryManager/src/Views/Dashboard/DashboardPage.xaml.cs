/*
 * Dashboard page that shows tiles for opening other pages or web pages, and checks the app version
 * in the background. Each time the page appears, a BackgroundWorker compares the installed build
 * with the store and with the version saved in settings, then reports a code of 0, 1 or 2. The
 * ProgressChanged handler turns that code into nothing, an update prompt or a new-features popup.
 * Only the account-number constructor creates the worker, so a page built from a username and
 * password never runs the check. Authenticate copies the server's user details into the shared
 * Common values and settings. OnSizeAllocated resizes the tile rows and chooses whether the main
 * grid scrolls.
 */
using Acr.UserDialogs;
using Plugin.LatestVersion;
using Plugin.Permissions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Stays null when the page is built from a username and password, which is why OnAppearing
        /// tests it before starting.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        /// <summary>
        /// Set once the worker finds a newer store version, so later appearances of the page don't
        /// run the check or show the update prompt again.
        /// </summary>
        private bool isAppUpdated;
        private SettingsService settingsService;
        private int accountNo;
        private string username;
        private string password;
        /// <summary>
        /// Kept for the page's lifetime so OnSizeAllocated can move grdMain in and out of the same
        /// scroll view when the orientation changes.
        /// </summary>
        private ScrollView sl = new ScrollView();

        public DashboardPage(int accountNo)
        {
            try
            {
                InitializeComponent();
                // Turns off the iOS safe area so the layout can reach the screen edges.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                // Unlocks rotation, since OnSizeAllocated handles both portrait and landscape
                // layouts.
                Common.Orientation(Utility.Orientation.Unspecified);
                // On Windows the native navigation bar is hidden and the grid-based bar
                // grdNavigationBar is shown in its place.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                    NavigationPage.SetHasBackButton(this, false);
                    grdNavigationBar.IsVisible = true;
                }

                // The account number kept here comes from the shared Common.AccountNumber, and
                // most tile handlers pass it to the pages they open.
                this.accountNo = TheInventoryManager.Utility.Common.AccountNumber;
                

                settingsService = new SettingsService();
                backgroundWorker = new BackgroundWorker();

                // Create a background worker thread that ReportsProgress &
                // SupportsCancellation
                // Hook up the Do-Work event, RunWorkerCompleted event, and
                // ProgressChanged event
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.WorkerReportsProgress = true;
                // DoWork runs on a pool thread; ProgressChanged and RunWorkerCompleted are raised
                // through the synchronization context that was current when RunWorkerAsync was
                // called on the main thread.
                backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(
                        BackgroundWorker_ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                        BackgroundWorker_RunWorkerCompleted);
            }
            catch (Exception ex)
            {
                // Any failure while building the page is logged and shown as a message instead of
                // being thrown to the caller.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public DashboardPage(string username, string password)
        {
            try
            {
                InitializeComponent();
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                Common.Orientation(Utility.Orientation.Unspecified);
                // Unlike the account-number constructor, this one also swaps in the grid
                // navigation bar on Android and leaves the back-button setting alone.
                if (Device.OS == TargetPlatform.Windows
                    || Device.OS == TargetPlatform.WinPhone
                    || Device.OS == TargetPlatform.Android)
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                    grdNavigationBar.IsVisible = true;
                }

                this.username = username;
                this.password = password;
                settingsService = new SettingsService();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblTitle.Text = "GalmeVo";
            // Each tile handler disables its own tile to stop repeated taps, so every tile is
            // enabled again here when the user comes back to the dashboard.
            grdSearch.IsEnabled = true;
            grdAddNew.IsEnabled = true;
            grdBackUp.IsEnabled = true;
            grdSetting.IsEnabled = true;
            grdHelp.IsEnabled = true;
            grdWebsite.IsEnabled = true;
            var DeviceId = Common.DeviceId;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    DependencyService.Get<ICameraPermission>().GetCamaraAccessPermission();
                }

                // The check starts only when no update has been found yet, the worker exists, and
                // no earlier run is still busy, because RunWorkerAsync throws if the worker is
                // already running.
                if (!isAppUpdated && backgroundWorker != null && !backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync();
                }
            });
            // Not awaited; the permission request runs alongside the rest of the page start-up.
            CheckPermission();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only a request: DoWork looks at CancellationPending at two points and otherwise
            // finishes its run.
            backgroundWorker?.CancelAsync();
            // Forces a blocking collection of all generations each time the page is hidden.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public async void CheckPermission()
        {
            try
            {
                // Asks for media-library access only when it isn't already granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.MediaLibrary);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var ob = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.MediaLibrary);
                    var devicePermission = ob[Plugin.Permissions.Abstractions.Permission.MediaLibrary];
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The run has already finished here, so this cancellation request only sets the
                // flag.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var x = ex.Message;
            }
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Codes come from DoWork: 0 means nothing to show, 1 means a newer store version
                // exists, 2 means this build is newer than the version last saved in settings.
                if (e.ProgressPercentage == 0)
                {
                    backgroundWorker.CancelAsync();
                }
                else if (e.ProgressPercentage == 1)
                {
                    backgroundWorker.CancelAsync();
                    checkUpdateVersion();
                }
                else if (e.ProgressPercentage == 2)
                {
                    backgroundWorker.CancelAsync();
                    ShowNewFeatures();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var x = ex.Message;
            }
        }

        /// <summary>
        /// Every path ends by reporting a code or by setting Cancel, so the ProgressChanged handler
        /// decides what the user sees.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Offline runs report 0 and stop, which also leaves isAppUpdated false, so the
                // check runs again the next time the page appears.
                if (!Common.isInternetConnected(this))
                {
                    backgroundWorker.ReportProgress(0);
                    return;
                }

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Blocking on Result is done on the worker thread, so the UI stays responsive
                // while the store is queried.
                if (!CrossLatestVersion.Current.IsUsingLatestVersion().Result)
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        backgroundWorker.ReportProgress(0);
                        e.Cancel = true;
                        return;
                    }

                    // Set before the progress report so that a quick return to the page doesn't
                    // start a second check.
                    isAppUpdated = true;
                    backgroundWorker.ReportProgress(1);
                }
                else
                {
                    // The saved setting is looked up under the name of the Version entry and holds
                    // the version string last seen on this device.
                    var currentSettings = settingsService.GetSettingByName(Utility.Settings.Version.ToString());
                    // On a first run there is no saved value, so the current version is stored and
                    // nothing is shown; new features appear only after a later upgrade.
                    if (currentSettings is null || string.IsNullOrEmpty(currentSettings.sValue))
                    {
                        var newSettings = new settings { sName = Utility.Settings.Version.ToString(),
                            sValue = App.AppVersionName };
                        settingsService.InsertSettings(newSettings);
                        backgroundWorker.ReportProgress(0);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(currentSettings.sValue))
                        {
                            backgroundWorker.ReportProgress(0);
                        }
                        else
                        {
                            // Version compares component by component, so a saved "1.9" against a
                            // current "1.10" counts as an upgrade, because 10 > 9. A string that
                            // doesn't parse throws and lands in the catch, which reports 0.
                            var previousVersion = new Version(currentSettings.sValue);
                            var currenVersion = new Version(App.AppVersionName);

                            // For example, saved 1.2 and current 1.3 gives an upgrade: the setting
                            // is rewritten to 1.3 and code 2 is reported. The next run finds them
                            // equal and reports 0, so the popup is shown once per upgrade.
                            if (currenVersion > previousVersion)
                            {
                                currentSettings.sValue = App.AppVersionName;
                                settingsService.UpdateSettings(currentSettings);
                                backgroundWorker.ReportProgress(2);
                            }
                            else
                                backgroundWorker.ReportProgress(0);
                        }
                                
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var x = ex.Message;
                // Any failure in the check is reported as code 0, so no popup is shown.
                backgroundWorker.ReportProgress(0);
            }
        }

        public void ShowNewFeatures()
        {
            var featurePopupPage = new Popup.Confirmation.NewFeaturePopupPage();

            // Pushed without awaiting; the popup is shown from the ProgressChanged handler, which
            // runs in the context where the worker was started.
            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(featurePopupPage, true);
        }

        public void checkUpdateVersion()
        {
            try
            {
                // Repeats the connectivity test because the connection can drop between the
                // background check and this prompt.
                if (!Common.isInternetConnected(this))
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    var confirmationPage = new Popup.Confirmation.UpdateConfirmationPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(confirmationPage, true);
                    // The popup raises isRefresh with the user's choice passed as the sender, and
                    // the handler converts it to a bool. Android opens the store listing through
                    // the version plugin, iOS opens the store link, and other platforms do
                    // nothing.
                    confirmationPage.isRefresh += async (se, ev) =>
                    {
                        var isConfirmed = Convert.ToBoolean(se);
                        if (isConfirmed)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await CrossLatestVersion.Current.OpenAppInStore();
                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                Device.OpenUri(new Uri("https://apps.apple.com/app/idAPP_STORE_ID"));
                            }
                        }
                    };
                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var x = ex.Message;
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Runs on every path, including the early offline return.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        public async void AnimationIn()
        {
            // Moves the title and every tile back to their untranslated positions together. Tile
            // durations rise from 1000 to 1500 ms, so the tiles settle one after another, while
            // the title settles after 250 ms.
            await Task.WhenAll(
                lblTitle.TranslateTo(0, 0, 250, Easing.Linear),
                grdAddNew.TranslateTo(0, 0, 1000, Easing.SinOut),
                grdSearch.TranslateTo(0, 0, 1100, Easing.SinOut),
                grdBackUp.TranslateTo(0, 0, 1200, Easing.SinOut),
                grdSetting.TranslateTo(0, 0, 1300, Easing.SinOut),
                grdHelp.TranslateTo(0, 0, 1400, Easing.SinOut),
                grdWebsite.TranslateTo(0, 0, 1500, Easing.SinOut)
                );
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                // The dialog can't be awaited inside this synchronous override, so it is queued on
                // the main thread and the method returns straight away.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await DisplayAlert(ResourceMessage.confirm, ResourceMessage.confirmMessage, "Yes", "No");
                    // A confirmed exit closes the app only on Android, through a platform service;
                    // on other platforms confirming does nothing.
                    if (result == true && Device.OS == TargetPlatform.Android)
                    {
                        DependencyService.Get<ICloseAppOnBackButton>().CloseApp();
                    }
                });
                // Returning true tells Xamarin.Forms the back press was handled, so the page is
                // not popped while the dialog is open.
                return true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // Returning false after an error lets the default back behaviour run.
                return false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            double constant = 0;
            if (width > height)
            {
                constant = width - App.ScreenWidth;
            }
            else
            {
                constant = 40;
            }

            // Landscape: non-Windows devices get a fixed 600-unit content height split into three
            // equal star rows.
            if (width > height)
            {
                if (Device.OS != TargetPlatform.Windows)
                {
                    grdContents.HeightRequest = 600;
                    row1.Height = GridLength.Star;
                    row2.Height = GridLength.Star;
                    row3.Height = GridLength.Star;
                }
                else
                {
                    // On Windows the three rows share the height left after 180 units are
                    // reserved, so a height of 780 gives rows of 200 each.
                    var customHeight = (height - 180) / 3;
                    row1.Height = row2.Height = row3.Height = customHeight;
                }

                // Phones in landscape may not fit the tiles, so the grid is wrapped in the scroll
                // view; tablets show it directly.
                if (Device.Idiom != TargetIdiom.Tablet)
                {
                    sl.Content = grdMain;
                    Content = sl;
                }
                else
                {
                    // grdMain is detached from the scroll view before it becomes the page content,
                    // because a view can have only one parent.
                    sl.Content = null;
                    Content = grdMain;
                }
            }
            else
            {
                if (Device.OS == TargetPlatform.Windows)
                {
                    // In portrait, Windows loses 40 units from the height before the rows are
                    // sized, so 780 becomes 740 and each row gets (740 - 140) / 3 = 200.
                    height = height - 40;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // Only tablets other than Windows get an explicit content height, 40 units
                    // less than the page height.
                    grdContents.HeightRequest = height - 40;
                }

                var customHeight = (height - 140) / 3;
                row1.Height = row2.Height = row3.Height = customHeight;

                // Portrait never scrolls, so any landscape wrapping is undone here.
                sl.Content = null;
                Content = grdMain;
            }
        }

        private void grdAddNew_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tile stays disabled until OnAppearing enables it again when the user
                // returns, which blocks a second push from a double tap.
                grdAddNew.IsEnabled = false;
                Navigation.PushAsync(new TheInventoryManager.Views.NewReport.TemplateTabbedPage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grdSearch_Tapped(object sender, EventArgs e)
        {
            try
            {
                grdSearch.IsEnabled = false;
                // Unlike the other tiles, this one reads the shared account number directly
                // instead of the value kept on the page.
                Navigation.PushAsync(new SearchReport.SearchReportPage(Common.AccountNumber));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grdBackUp_Tapped(object sender, EventArgs e)
        {
            try
            {
                grdBackUp.IsEnabled = false;
                Navigation.PushAsync(new BackUpRestore.BackUpRestorePage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grdSetting_Tapped(object sender, EventArgs e)
        {
            try
            {
                grdSetting.IsEnabled = false;
                Navigation.PushAsync(new Preferences.PreferencesPage(accountNo));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grdWebsite_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The website tile opens an external page without disabling itself, so repeated
                // taps each open the link.
                Device.OpenUri(new Uri("https://myaccount.stocktrack.example"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grdHepl_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Disabled like the navigation tiles, and enabled again by OnAppearing once the
                // page reappears after the browser.
                grdHelp.IsEnabled = false;
                Device.OpenUri(new Uri("https://www.stocktrack.example/instructions/"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method to navigate between pages from dashboard and create new
        /// report pages.
        /// </summary>
        /// <param name="mPage">Page to be navigated.</param>
        private void NavigateTo(Page mPage)
        {
            try
            {
                // Replacing Detail discards the current navigation stack, so the new page becomes
                // the root of a fresh one.
                Common.MasterPage.Detail = new NavigationPage(mPage);
                Common.MasterPage.IsGestureEnabled = true;
                NavigationPage.SetHasNavigationBar(mPage, true);
                Common.MasterPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method to authenticate the user against the server and store
        /// the login details locally.
        /// </summary>
        /// <param name="userName">Username of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <returns>None.</returns>
        public async Task Authenticate(string userName, string password)
        {
            try
            {
                // The loading indicator is hidden in finally, which also covers the early offline
                // return and every result branch.
                UserDialogs.Instance.ShowLoading("Loading...");

                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }
                var DeviceId = Common.DeviceId;
                // The device id goes along with the credentials.
                var responce = await Common.userAPI.Authentication(userName, password, true, DeviceId);
                if (responce.IsSucess)
                {
                    var user = responce.Value as Domain.Server.LoginUser;
                    // Result is compared with the names of the isLogin values; a result that
                    // matches none of the three names falls through with no message.
                    if (user.Result == isLogin.OK.ToString())
                    {
                        Common.AccountNumber = user.AccountNumber;
                        Common.UserName = user.UserName;
                        // The password kept in Common is the one the user typed, not a value
                        // returned by the server.
                        Common.Password = password;
                        Common.EmailAddress = user.EmailAddress;
                        Common.Token = user.Token;
                        Common.FullName = user.FirstName + " " + user.SurName;
                        //On successfull online login, we will implicitly update
                        // the current details with the new details
                        // during login. (Implicit update)
                        settingsService.deleteLoginDetailsByName(user.UserName);
                        var newSettings = new settings { sName = user.UserName, sValue = password };
                        settingsService.InsertSettings(newSettings);
                        // Updating the page's account number makes later tile taps open pages for
                        // the account that just signed in.
                        accountNo = Common.AccountNumber;
                        // The menu is rebuilt so it reflects the newly signed-in user.
                        Common.MasterPage.Master = new MasterPage.MenuPage();
                        return;
                    }
                    else if (user.Result == isLogin.IsLockedOut.ToString())
                    {
                        Common.DisplayErrorMessage(ResourceMessage.accLockout);
                        return;
                    }
                    else if (user.Result == isLogin.UnApproved.ToString())
                    {
                        Common.DisplayErrorMessage(ResourceMessage.accExpired);
                        return;
                    }
                }
                else
                {
                    Common.DisplayErrorMessage(responce.ErrorMessage);
                }
                return;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Opens the menu flyout of the shared master-detail page, which the grid
                // navigation bar needs on platforms where the native bar is hidden.
                Common.MasterPage.IsPresented = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking collection of all generations.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
