/*
 * Shows a splash page, then chooses which page fills the detail area of the shared flyout page
 * held in Common.MasterPage. On iOS, OnAppearing first adds two settings rows with the value
 * "False" if they are missing. It then waits four seconds and runs LoadApplication, which lists
 * the backup files in the database folder. If TIMDATA.sqlite is among them and the sync setting is
 * "False", it opens the sync popup through SychData; otherwise it goes to the dashboard or to
 * login, depending on whether Common.UserName and Common.Password are both set. On Windows, a
 * popup loads the template data on first run, and other platforms wait and show login, with every
 * error written through FileManager.SaveLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Dashboard;
using TheInventoryManager.Views.Popup.Sync;

namespace TheInventoryManager.Views.MasterPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPage, IDisposable
    {
        /// <summary>
        /// Set by the constructor; OnAppearing replaces username with Settings.LastUserName before
        /// anything else runs.
        /// </summary>
        string username;
        string password;
        ScrollView sl = new ScrollView();
        /// <summary>
        /// Runs UpdateDictionary on App.dbConn before login on Windows, and before the dashboard
        /// once the iOS data is marked as synced.
        /// </summary>
        DBIntegrityHelper dBIntegrity = new DBIntegrityHelper();
        /// <summary>
        /// Starts empty and is filled by LoadApplication, so SychData hands the popup real file
        /// names only after LoadApplication has listed them.
        /// </summary>
        List<string> DbBackupList;
        SettingsService settingsService;

        /// <summary>
        /// The version label adds a "v" prefix, so an App.AppVersionName of "2.3" shows as "v2.3";
        /// a null or blank name falls back to "v1.0".
        /// </summary>
        public SplashScreen(string username,string password)
        {
            InitializeComponent();
            this.username = username;
            this.password = password;
            this.settingsService = new SettingsService();
            Common.Orientation(TheInventoryManager.Utility.Orientation.Unspecified);
            this.DbBackupList = new List<string>();
            if (!string.IsNullOrWhiteSpace(App.AppVersionName))
            {
                this.lblAppVersion.Text = "v" + App.AppVersionName;
            }
            else
            {
                this.lblAppVersion.Text = "v1.0";
            }
        }
        /// <summary>
        /// Because this is async void, any exception is caught and logged here and never reaches
        /// the caller; the page then stays on the splash.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                username = Settings.LastUserName;
                if (Device.OS == TargetPlatform.iOS)
                {
                    // The IsSyncData row is seeded with "False" because LoadApplication opens the
                    // sync popup only when this row exists and holds exactly "False". With no row
                    // at all, it skips the sync and goes straight to the dashboard or login.
                    var sIsSync = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.IsSyncData.ToString());
                    if (sIsSync == null)
                    {
                        settings isyn = new settings()
                        {
                            sName = TheInventoryManager.Utility.Settings.IsSyncData.ToString(),
                            sValue = "False"
                        };
                        settingsService.InsertSettings(isyn);
                    }
                    // SynchBackupDB is seeded the same way; an existing row keeps whatever value
                    // it already holds.
                    var synStep = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.SynchBackupDB.ToString()); if (synStep == null)
                    {
                        settings synBackupDB = new settings()
                        {
                            sName = TheInventoryManager.Utility.Settings.SynchBackupDB.ToString(),
                            sValue = "False"
                        };
                        settingsService.InsertSettings(synBackupDB);
                    }
                }

                if (Device.OS == TargetPlatform.iOS)
                {
                    // The four-second wait keeps the splash on screen before LoadApplication
                    // replaces the detail page.
                    await Task.Delay(4000);
                    LoadApplication();
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    // When both database flags are false, this is treated as a first run, and the
                    // template data is loaded through a popup before login.
                    if (App.isTimDbExist == false && App.isTemplateDbExist == false)
                    {
                        LoadDataForUWP(App.dbConn, App.dbConnTemplate);
                    }
                    else
                    {
                        // When a database already exists, its dictionary is refreshed first, then
                        // the splash waits four seconds and shows login.
                        dBIntegrity.UpdateDictionary(App.dbConn);
                        await Task.Delay(4000);
                        NavigateTo(new LoginPage());
                    }

                }
                else
                {
                    await Task.Delay(4000);
                    NavigateTo(new LoginPage());
                }
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var m = ex.Message;

            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a blocking collection of every generation each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public async void AnnimationIn()
        {
            try
            {
                // Both translations run on the same element and start together: one jumps to y
                // 2000 with zero duration, the other moves to y 0 over 1000 ms.
                await Task.WhenAll(
                    this.grdContent.TranslateTo(0, 2000, 0,Easing.Linear),
                    this.grdContent.TranslateTo(0, 0, 1000,Easing.Linear)
                    );
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// This method is use for load template database for the very first time from database file (UWP).
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="dbConnTemplate"></param>
        public void LoadDataForUWP(SQLite.SQLiteConnection dbConn, SQLite.SQLiteConnection dbConnTemplate)
        {
            try
            {
                // PushAsync is not awaited, so the isRefresh handler is attached right after the
                // push starts. The login page follows 500 ms after the popup raises isRefresh,
                // whatever values the event carries.
                var page = new UWPLoadDataPopupPage(dbConn, dbConnTemplate);
                PopupNavigation.PushAsync(page, true);
                page.isRefresh += async (se, ev) =>
                {
                    await Task.Delay(500);
                    NavigateTo(new LoginPage());
                };
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// This method is callde from OnAppearing method
        /// </summary>
        public async void LoadApplication()
        {
            try
            {
                // Strips the file name to leave the folder, so "/data/app/files/TimDB.db" becomes
                // "/data/app/files/". Replace removes every occurrence of "TimDB.db" in the path,
                // not just the last one.
                string PATH = App.dbConn.DatabasePath.Replace("TimDB.db", "");
                if (Device.OS == TargetPlatform.Android)
                {
                    // On Android the backups are looked for in a sibling "databases" folder,
                    // giving "/data/app/files/../databases" for the example above.
                    App.existingDBPath = Path.Combine(PATH, "..", "databases");
                }
                else
                {
                    App.existingDBPath = PATH;
                }
                // The platform IBackup service returns the backup file names. They are kept in
                // DbBackupList so SychData can pass them on.
                var DbBackupLists = await DependencyService.Get<IBackup>().GetListOfBackFiles(App.existingDBPath);
                DbBackupList = DbBackupLists;
                if (DbBackupLists.Count > 0)
                {
                    // List.Contains compares by exact, case-sensitive equality, so the name must
                    // match "TIMDATA.sqlite" exactly.
                    if (DbBackupLists.Contains("TIMDATA.sqlite"))
                    {
                        var isSyncDataSetting = this.settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.IsSyncData.ToString());
                        if (isSyncDataSetting != null)
                        {
                            // Only the exact string "False" starts the sync; "True" or any other
                            // value counts as already synced.
                            if (isSyncDataSetting.sValue == "False")
                            {
                                SychData();
                            }
                            else
                            {
                                dBIntegrity.UpdateDictionary(App.dbConn);
                                // Both stored credentials must be non-blank to skip login; the
                                // same dashboard setup is repeated in each branch below. It builds
                                // a DashboardPage(0) with a coloured navigation bar, puts MenuPage
                                // in the flyout, enables the swipe gesture and uses Popover
                                // behaviour.
                                if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                                {
                                    var dashboard = new DashboardPage(0);
                                    ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(dashboard) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                                    Common.MasterPage.Master = new MenuPage();
                                    ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                                    NavigationPage.SetHasNavigationBar(dashboard, true);
                                    Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                                }
                                else
                                {
                                    NavigateTo(new LoginPage());
                                }
                            }
                        }
                        else
                        {
                            // The IsSyncData row is missing, so no sync is offered even though
                            // TIMDATA.sqlite is present.
                            if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                            {
                                var dashboard = new DashboardPage(0);
                                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(dashboard) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                                Common.MasterPage.Master = new MenuPage();
                                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                                NavigationPage.SetHasNavigationBar(dashboard, true);
                                Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                            }
                            else
                            {
                                NavigateTo(new LoginPage());
                            }
                        }
                    }
                    else
                    {
                        // Backup files exist but none is named TIMDATA.sqlite, so no sync is
                        // needed.
                        if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                        {
                            var dashboard = new DashboardPage(0);
                            ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(dashboard) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                            Common.MasterPage.Master = new MenuPage();
                            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                            NavigationPage.SetHasNavigationBar(dashboard, true);
                            Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                        }
                        else
                        {
                            NavigateTo(new LoginPage());
                        }
                    }
                }
                else
                {
                    // No backup files were found at all, so no sync is needed.
                    if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                    {
                        var dashboard = new DashboardPage(0);
                        ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(dashboard) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                        Common.MasterPage.Master = new MenuPage();
                        ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                        NavigationPage.SetHasNavigationBar(dashboard, true);
                        Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                    }
                    else
                    {
                        NavigateTo(new LoginPage());
                    }
                }

            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var m = ex.Message;
            }
        }

        /// <summary>
        /// This method is use for sync old database(IOS,Android) when user installing new version of application
        /// </summary>
        public async void SychData()
        {
            try
            {
                // The popup gets the list gathered by LoadApplication. PushAsync is not awaited,
                // so the handler is attached while the popup opens.
                var page = new SyncDataPopupPage(DbBackupList);
                PopupNavigation.PushAsync(page, true);
                page.isRefresh += (se, ev) =>
                {
                    // Only a sender equal to true counts as a finished import; any other value,
                    // such as a cancel, leaves the settings unchanged and opens the login page.
                    if (Convert.ToBoolean(se) == true)
                    {
                        // Marking IsSyncData "True" makes later runs of LoadApplication skip the
                        // sync popup. UpdateSettings is used because OnAppearing has already
                        // seeded the row on iOS.
                        settings synLocal = new settings()
                        {
                            sName = TheInventoryManager.Utility.Settings.IsSyncData.ToString(),
                            sValue = "True"
                        };
                        this.settingsService.UpdateSettings(synLocal);

                        // These locals hide the fields of the same name. The stored login details
                        // are copied into Common only when a row is found, so missing rows leave
                        // the current Common values as they are.
                        var username = this.settingsService.GetLoginDetailsByName(TheInventoryManager.Utility.Settings.Username.ToString());
                        if (username != null)
                        {
                            TheInventoryManager.Utility.Common.UserName = username.sValue;
                        }
                        var password = this.settingsService.GetLoginDetailsByName(TheInventoryManager.Utility.Settings.Password.ToString());
                        if (password != null)
                        {
                            TheInventoryManager.Utility.Common.Password = password.sValue;
                        }

                        // Unlike the dashboard setup in LoadApplication, this branch hides the
                        // navigation bar on Windows and does not set MasterBehavior.
                        if (!string.IsNullOrWhiteSpace(Common.UserName) && !string.IsNullOrWhiteSpace(Common.Password))
                        {
                            var dashboard = new DashboardPage(0);
                            ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(dashboard) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                            Common.MasterPage.Master = new MenuPage();
                            ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                            if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                            {
                                NavigationPage.SetHasNavigationBar(dashboard, false);
                            }
                            else
                            {
                                NavigationPage.SetHasNavigationBar(dashboard, true);
                            }

                        }
                        else
                        {
                            NavigateTo(new LoginPage());
                        }
                    }
                    else
                    {
                        NavigateTo(new LoginPage());
                    }
                };
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void AnnimationInSplash()
        {
            try
            {
                // The two steps run in sequence: the content jumps 2000 units right at once, then
                // slides back to x 0 over 1500 ms, so it enters from the right.
                await this.grdContent.TranslateTo(2000, 0, 0,Easing.Linear);
                await this.grdContent.TranslateTo(0, 0, 1500,Easing.Linear);

            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Login-style navigation: it disables the swipe gesture, closes the flyout with
        /// IsPresented false and hides the navigation bar. Errors are logged only, with no message
        /// shown to the user.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(mPage) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = false;
                ((FlyoutPage)Common.MasterPage).IsPresented = false;
                Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                NavigationPage.SetHasNavigationBar(mPage, false);
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// Unlike NavigateTo, it uses a plain NavigationPage without bar colours, installs MenuPage
        /// and keeps the navigation bar visible except on Windows.
        /// </summary>
        private void NavigateToMaster(Page mPage)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new NavigationPage(mPage);
                Common.MasterPage.Master = new MenuPage();
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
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
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        public void Dispose()
        {
            // Releases nothing held by the page; it only forces the same full collection as
            // OnDisappearing.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
