/*
 * Runs the login screen: it checks typed credentials against the server, or, when there is no
 * connection, stores them locally and opens the dashboard in offline mode. The constructor sets up
 * a BackgroundWorker, and OnAppearing starts it. The worker seeds the stored app version and asks
 * the store whether a newer version exists; progress value 1 leads to checkUpdateVersion and its
 * update popup. A successful online login goes through Authenticate, which calls
 * AddCredentialOnLocal to fill the static Utility.Common fields and the local settings table
 * before NavigateTo replaces the shared master-detail page. SizeAllocated switches the layout
 * between landscape and portrait.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Resource;

using TheInventoryManager.Views.Dashboard;

using TheInventoryManager.DependencyServices;
using TheInventoryManager.SQLiteConnectivity;

using Acr.UserDialogs;
using Plugin.LatestVersion;

using static TheInventoryManager.Utility.Common;
using TheInventoryManager.Utility;

using System.Threading.Tasks;

using TheInventoryManager.Domain.Server;

using TheInventoryManager.Services;
using System.Collections.Generic;
using TheInventoryManager.Domain.Database;

namespace TheInventoryManager.Views.MasterPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Runs the version check off the UI thread. Its ProgressChanged value 1 means an update is
        /// available, and 0 means stop without showing anything.
        /// </summary>
        BackgroundWorker backgroundWorker;
         
        /// <summary>
        /// Reads and writes named rows in the local settings table, such as the app version,
        /// username, password, token, full name and account number.
        /// </summary>
        SettingsService settingsService;
        /// <summary>
        /// Used only after a successful login, to store the user options fetched for the account.
        /// </summary>
        UserOptionsService userOptionsService;
        /// <summary>
        /// Set by the worker once the store reports a newer version. While it is true, OnAppearing
        /// does not start the check again, so the update popup is raised at most once per page
        /// instance.
        /// </summary>
        bool isAppUpdated = false;

        /// <summary>
        /// Reused by SizeAllocated. In landscape it wraps grdMain so the form can scroll. In
        /// portrait its content is cleared so grdMain can become the page content again.
        /// </summary>
        ScrollView sl = new ScrollView();

        /// <summary>
        /// Creates the services and the worker and wires the worker's events. The worker is started
        /// later, in OnAppearing, so every handler is already attached when it first runs.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            // Turns off the iOS safe-area insets, so the layout extends to the screen edges.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

            settingsService = new TheInventoryManager.Services.SettingsService();
            userOptionsService = new TheInventoryManager.Services.UserOptionsService();

            backgroundWorker = new BackgroundWorker();
            // Cancellation support is needed because the handlers and OnDisappearing call
            // CancelAsync. Progress reporting must be enabled, or ReportProgress throws
            // InvalidOperationException.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;

            // Posted to the main thread because it touches a control. It also hides any loading
            // dialog left open by the previous page.
            Device.BeginInvokeOnMainThread(async () =>
            {


                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // Android and iOS tablets get the larger login image. Every other idiom
                        // keeps the image set in XAML.
                        imgLogin.Source = "icon_LoginLarge.png";
                    }
                }

                UserDialogs.Instance.HideLoading();
            });

            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs after DoWork returns. CancelAsync here only sets the pending flag on a worker that
        /// has already finished. Errors are logged and not shown.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                backgroundWorker.CancelAsync();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var strMessage = ex.Message;
            }

        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Value 0 covers no connection, app already up to date, a cancelled check and any
                // failure in DoWork. In each of these cases nothing is shown.
                if (e.ProgressPercentage == 0)
                {
                    backgroundWorker.CancelAsync();
                }
                else if (e.ProgressPercentage == 1)
                {
                    // Value 1 is reported only when the store says a newer version exists.
                    // checkUpdateVersion itself posts the popup to the main thread.
                    backgroundWorker.CancelAsync();
                    checkUpdateVersion();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var strMessage = ex.Message;
            }
        }

        /// <summary>
        /// DoWork Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a background thread. Each normal path ends with exactly one ReportProgress
            // call. The exception is the early cancellation check, which returns without
            // reporting.
            try
            {

                // Without connectivity the check stops at once and reports 0.
                if (!Utility.Common.isInternetConnected(this)) { backgroundWorker.ReportProgress(0); return; }

                if (backgroundWorker.CancellationPending) { e.Cancel = true; return; }


                // The version row is written with App.AppVersionName only when it is missing or
                // has an empty value. An existing value is left unchanged.
                Domain.Local.settings AppVersion = settingsService.GetSettingByName(Utility.Settings.Version.ToString());

                if (AppVersion == null || string.IsNullOrEmpty(AppVersion.sValue))
                {
                    Domain.Local.settings AppV = new Domain.Local.settings()
                    {
                        sName = Utility.Settings.Version.ToString(),
                        sValue = App.AppVersionName,
                    };
                    settingsService.InsertSettings(AppV);
                }

                // Result blocks this background thread until the store lookup finishes. A failure
                // inside the lookup surfaces as an exception, which the catch below logs and
                // reports as 0.
                if (!CrossLatestVersion.Current.IsUsingLatestVersion().Result)
                {


                    // Checked again after the lookup, because OnDisappearing may have requested
                    // cancellation while the lookup was running.
                    if (backgroundWorker.CancellationPending)
                    {
                        backgroundWorker.ReportProgress(0);
                        e.Cancel = true; return;
                    }
                    else
                    {
                        // Set before reporting, so the next OnAppearing sees it and skips the
                        // check.
                        isAppUpdated = true;
                        backgroundWorker.ReportProgress(1);
                    }
                }
                else { backgroundWorker.ReportProgress(0); }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var strMessage = ex.Message;
                backgroundWorker.ReportProgress(0);
            }
        }

        /// <summary>
        /// Called from OnAppearing with App.ScreenWidth and App.ScreenHeight, and width greater
        /// than height counts as landscape. For example, 800 by 480 gives fixed rows of 350 and
        /// 400. 480 by 800 gives star rows of 0.6 and 1, so row1 gets 0.6/1.6, which is 37.5
        /// percent of the space.
        /// </summary>
        public void SizeAllocated(double width, double height)
        {
            try
            {
                if (width > height)
                {
                    row1.Height = 350;
                    row2.Height = 400;
                }
                else
                {
                    row1.Height = new GridLength(0.6, GridUnitType.Star);
                    row2.Height = GridLength.Star; // Fills up the rest of the area
                }

                // Only phones and desktops switch between the scroll view and the bare grid. On
                // tablets and other idioms the page content is left as it is.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (width > height)
                    {
                        // In landscape the fixed rows add up to 750 units, and the scroll view
                        // lets all of them be reached.
                        sl.Content = grdMain;
                        Content = sl;
                    }
                    else
                    {
                        // Clearing the scroll view first detaches grdMain from it before grdMain
                        // is set as the page content.
                        sl.Content = null;
                        Content = grdMain;
                    }

                }
                else if (Device.Idiom == TargetIdiom.Desktop)
                {
                    if (width > height)
                    {
                        sl.Content = grdMain;
                        Content = sl;
                    }
                    else
                    {
                        sl.Content = null;
                        Content = grdMain;
                    }
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Hides the loading dialog on every exit, including when the layout code throws.
                UserDialogs.Instance.HideLoading();
            }
        }

        protected override void OnAppearing()
        {
            // The steps run in order: layout first, then the stored values on the main thread,
            // then the version check.
            base.OnAppearing();

            SizeAllocated(App.ScreenWidth, App.ScreenHeight);

            // Turns on text suggestions for the username keyboard.
            txtUsername.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);

            Device.BeginInvokeOnMainThread(() =>
            {

                // The checkbox image mirrors Settings.IsChecked, which AddCredentialOnLocal writes
                // after each successful login.
                if (Settings.IsChecked == true)
                {
                    imgCheck.Source = "icon_Checked.png";
                }
                else
                {
                    imgCheck.Source = "icon_UnChecked.png";
                }

                // Restores the stored username and password into the entries and into
                // Utility.Common. btn_Skip_Clicked later compares the entry text against these
                // values to decide whether to rewrite the stored rows.
                Domain.Local.settings objUserName = this.settingsService.GetLoginDetailsByName(Utility.Settings.Username.ToString());
                if (objUserName != null)
                {
                    txtUsername.Text = objUserName.sValue;
                    TheInventoryManager.Utility.Common.UserName = objUserName.sValue;
                }

                Domain.Local.settings objPassword = this.settingsService.GetLoginDetailsByName(Utility.Settings.Password.ToString());
                if (objPassword != null)
                {
                    txtPassword.Text = objPassword.sValue;
                    TheInventoryManager.Utility.Common.Password = objPassword.sValue;
                }

                // Starts the check only if no update has been found yet and the worker is idle.
                // RunWorkerAsync throws InvalidOperationException if it is called while the worker
                // is busy.
                if (!isAppUpdated)
                {
                    if (!backgroundWorker.IsBusy)
                    {
                        backgroundWorker.RunWorkerAsync();

                    }
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only requests cancellation. DoWork checks the flag just at its two
            // CancellationPending points, so a store lookup already in progress still runs to the
            // end.
            backgroundWorker.CancelAsync();
            // Forces a full garbage collection each time the page disappears.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        protected override bool OnBackButtonPressed()
        {

            // Returns true so the back press counts as handled and the page stays. The
            // confirmation is asked asynchronously afterwards. The method returns false only if
            // scheduling that work throws.
            try
            {
                base.OnBackButtonPressed();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await DisplayAlert(ResourceMessage.confirm, ResourceMessage.confirmMessage, "Yes", "No"))
                    {
                        // Confirming closes the app only on Android, through the platform service.
                        // On other platforms confirming has no effect.
                        if (Device.OS == TargetPlatform.Android)
                        {
                            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                            DependencyService.Get<ICloseAppOnBackButton>().CloseApp();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Toggles the remember-password box by comparing the image source text.
        /// </summary>
        private void btn_Check(object sender, EventArgs e)
        {
            try
            {

                string check = "icon_Checked.png";
                string uncheck = "icon_UnChecked.png";

                // A file image source turns into text as "File: name", so the prefix is stripped
                // before comparing. Any source other than the unchecked icon, including the
                // checked one, flips to unchecked.
                if (imgCheck.Source.ToString().Replace("File: ", "") == uncheck)
                {
                    imgCheck.Source = check;
                }
                else
                {
                    imgCheck.Source = uncheck;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Pressing return in the password entry submits the login, the same as the login button.
        /// </summary>
        private void txtPassword_Completed(object sender, EventArgs e)
        {
            try
            {
                // UserLogin is async void, so failures after its first await are handled by
                // UserLogin's own catch and never reach this one.
                UserLogin();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private void txtUsername_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing return in the username entry moves focus to the password entry.
                txtPassword.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Login button Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Login(object sender, EventArgs e)
        {
            try
            {
                // Validation and the server call all happen inside UserLogin.
                UserLogin();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the dashboard with account number 0 without contacting the server.
        /// </summary>
        private void btn_Skip_Clicked(object sender, EventArgs e)
        {
            try
            {
                // When both fields are filled, only the values that changed are stored again. Each
                // one is deleted and then inserted, so every name keeps a single row. If either
                // field is empty, nothing is stored, but both values are still copied into
                // Utility.Common.
                if (!string.IsNullOrEmpty(txtUsername.Text) && !string.IsNullOrEmpty(txtPassword.Text))
                {
                    // Compared against the value loaded in OnAppearing or set by an earlier login.
                    if (txtUsername.Text != Utility.Common.UserName)
                    {
                        this.settingsService.deleteSettingByName(Utility.Settings.Username.ToString());
                        Domain.Local.settings objUserName = new Domain.Local.settings()
                        {
                            sName = Utility.Settings.Username.ToString(),
                            sValue = txtUsername.Text
                        };
                        this.settingsService.InsertSettings(objUserName);
                    }

                    if (txtPassword.Text != Utility.Common.Password)
                    {
                        this.settingsService.deleteSettingByName(Utility.Settings.Password.ToString());
                        Domain.Local.settings objPassword = new Domain.Local.settings()
                        {
                            sName = Utility.Settings.Password.ToString(),
                            sValue = txtPassword.Text
                        };
                        this.settingsService.InsertSettings(objPassword);
                    }

                    Utility.Common.UserName = txtUsername.Text;
                    Utility.Common.Password = txtPassword.Text;
                }
                else
                {
                    Utility.Common.UserName = txtUsername.Text;
                    Utility.Common.Password = txtPassword.Text;
                }

                // Account number 0 is passed on this path because no server login happened.
                this.NavigateTo(new DashboardPage(0));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }

        }

        /// <summary>
        /// Toggles password masking. From the hide icon it switches to the show icon and masks the
        /// text. From any other icon it switches to the hide icon and unmasks the text.
        /// </summary>
        private void imgShowPassword_Tapped(object sender, EventArgs e)
        {
            try
            {
                string show = "iconEnablePassword.png";
                string hide = "iconDisablePassword.png";
                // Uses the same "File: " stripping as the checkbox toggle.
                if (imgShowPassword.Source.ToString().Replace("File: ", "") == hide)
                {
                    imgShowPassword.Source = show;
                    txtPassword.IsPassword = true;
                }
                else
                {
                    imgShowPassword.Source = hide;
                    txtPassword.IsPassword = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// User Login Method
        /// </summary>
        public async void UserLogin()
        {
            try
            {
                // Username is checked before password, so only one message appears at a time.
                if (string.IsNullOrEmpty(txtUsername.Text))
                {
                    DisplayErrorMessage(ResourceMessage.requiredUsername);
                    return;
                }

                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    DisplayErrorMessage(ResourceMessage.requiredPassword);
                    return;
                }

                // Authenticate catches its own errors. This catch covers only failures outside
                // that call.
                await Authenticate(txtUsername.Text, txtPassword.Text);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Check Update Version Method
        /// </summary>
        public void checkUpdateVersion()
        {
            try
            {
                // Without connectivity no popup is raised.
                if (!Utility.Common.isInternetConnected(this))
                {
                    return;
                }

                // The outer posted lambda only posts again, so the popup is built and pushed on
                // the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {

                        // The push is not awaited, and the choice handler is attached right after
                        // it.
                        var page = new UpdateConfirmationPopupPage();

                        // Push Popup Page
                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);

                        page.isRefresh += async (se, ev) =>
                        {
                            // The popup passes the user's choice as the event sender. True opens
                            // the store through the plugin on Android, and a fixed store address
                            // on iOS. Other platforms do nothing.
                            if (Convert.ToBoolean(se))
                            {

                                if (Device.OS == TargetPlatform.Android)
                                {
                                    await CrossLatestVersion.Current.OpenAppInStore();
                                }
                                else if (Device.OS == TargetPlatform.iOS)
                                {
                                    Device.OpenUri(new Uri("https://apps.apple.com/us/app/tim/id434638260"));
                                }
                            }
                        };
                    });
                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var strMessage = ex.Message;

                // The finally block hides the loading dialog again, so it is hidden on every exit.
                UserDialogs.Instance.HideLoading();

                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Authenticate Method
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        async Task Authenticate(string userName, string password)
        {
            try
            {

                // Disabled to block repeated taps. The finally block enables it again on every
                // exit.
                btnLogin.IsEnabled = false;

                // Offline path. Stored credentials and the token, full name and account number
                // rows are cleared. The typed, unverified username and password are stored in
                // their place, and the dashboard opens with account 0.
                if (!Utility.Common.isInternetConnected(this))
                {
                    this.settingsService.deleteSettingByName(Utility.Settings.Username.ToString());
                    this.settingsService.deleteSettingByName(Utility.Settings.Password.ToString());
                    this.settingsService.deleteLoginDetailsByName("Token");
                    this.settingsService.deleteLoginDetailsByName("FullName");
                    this.settingsService.deleteLoginDetailsByName("AccountNumber");
                    Domain.Local.settings objUserName = new Domain.Local.settings()
                    {
                        sName = Utility.Settings.Username.ToString(),
                        sValue = userName
                    };
                    this.settingsService.InsertSettings(objUserName);

                    Domain.Local.settings objPassword = new Domain.Local.settings()
                    {
                        sName = Utility.Settings.Password.ToString(),
                        sValue = password
                    };
                    this.settingsService.InsertSettings(objPassword);

                    Utility.Common.UserName = userName;
                    Utility.Common.Password = password;

                    Utility.Common.DisplayInfoMessage(ResourceMessage.strOfflineWorking);

                    this.NavigateTo(new DashboardPage(0));
                    btnLogin.IsEnabled = true;
                    return;
                }

                // The loading dialog is shown only on the online path, and the finally block hides
                // it.
                UserDialogs.Instance.ShowLoading("Loading...");

                var deviceId = Utility.Common.DeviceId;
                Response response = await Utility.Common.userAPI.Authentication(userName, password, true, deviceId);

                // IsSucess means only that the call succeeded. The login outcome itself is carried
                // in mLoginUser.Result.
                if (response.IsSucess)
                {

                    btnLogin.IsEnabled = true;

                    LoginUser mLoginUser = response.Value as LoginUser;

                    // A missing user or an empty UserId shows the credentials-not-found message.
                    if (mLoginUser != null && mLoginUser.UserId != Guid.Empty)
                    {
                        // Result is compared against isLogin names. A result other than OK,
                        // IsLockedOut or UnApproved shows no message.
                        if (mLoginUser.Result == isLogin.OK.ToString())
                        {
                            // Must run before navigation, because it sets
                            // Utility.Common.AccountNumber, which DashboardPage receives below.
                            AddCredentialOnLocal(txtPassword.Text, mLoginUser);

                            // Failing to fetch the options does not block the login. The list is
                            // kept in memory and in the table only when the call succeeds and
                            // returns a list.
                            Response r = await Utility.Common.reportAPI.GetUserOptionsByAccountNumber(mLoginUser.AccountNumber);
                            if (r != null && r.IsSucess == true)
                            {
                                List<UserOptions> mLstOptions = r.Value as List<UserOptions>;

                                if (mLstOptions != null)
                                {
                                    UserSettingService.mUserOptions = mLstOptions;


                                    userOptionsService.UpdateUserOptions(mLoginUser.AccountNumber, mLstOptions);
                                }
                            }


                            // NavigateTo assigns a new MenuPage as Master again.
                            Utility.Common.MasterPage.Master = new MenuPage();

                            if (Device.OS == TargetPlatform.iOS)
                            {
                                // When the SynchBackupDB row exists, dbConn is reopened if its
                                // handle is null. App.existingDBPath then becomes the folder,
                                // found by removing "TimDB.db" from the path, for example
                                // ".../Library/TimDB.db" becomes ".../Library/". Every branch
                                // opens the dashboard with the same account number.
                                if (App.dbConniOS != null)
                                {
                                    Domain.Local.settings objEncSetting = this.settingsService.GetSettingByName(Utility.Settings.SynchBackupDB.ToString());

                                    if (objEncSetting != null)
                                    {
                                        if (App.dbConn.Handle == null)
                                        {
                                            App.dbConn = DependencyService.Get<ISQLite>().GetConnection("TimDB.db");
                                        }

                                        App.existingDBPath = App.dbConn.DatabasePath.Replace("TimDB.db", "");

                                        if (objEncSetting.sValue == "False")
                                        {
                                            NavigateTo(new DashboardPage(TheInventoryManager.Utility.Common.AccountNumber));
                                        }
                                        else
                                        {
                                            NavigateTo(new DashboardPage(TheInventoryManager.Utility.Common.AccountNumber));
                                        }
                                    }
                                    else
                                    {
                                        NavigateTo(new DashboardPage(TheInventoryManager.Utility.Common.AccountNumber));
                                    }
                                }
                                else
                                {
                                    NavigateTo(new DashboardPage(TheInventoryManager.Utility.Common.AccountNumber));
                                }
                            }
                            else
                            {
                                NavigateTo(new DashboardPage(TheInventoryManager.Utility.Common.AccountNumber));
                            }
                        }
                        else if (mLoginUser.Result == isLogin.IsLockedOut.ToString())
                        {
                            DisplayErrorMessage(ResourceMessage.accLockout);
                        }
                        else if (mLoginUser.Result == isLogin.UnApproved.ToString())
                        {
                            DisplayErrorMessage(ResourceMessage.accExpired);
                        }
                    }
                    else
                    {
                        DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    }
                }
                else
                {
                    btnLogin.IsEnabled = true;
                    // This server message is replaced with the localized credentials message. Any
                    // other error text is shown as received.
                    if (response.ErrorMessage.Contains("Invalid Username and Passsword") == true)
                    {
                        DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    }
                    else
                    {
                        DisplayErrorMessage(response.ErrorMessage);
                    }
                }

                return;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                btnLogin.IsEnabled = true;
            }
        }

        /// <summary>
        /// Add User Credential On Local Device Method
        /// </summary>
        /// <param name="password"></param>
        /// <param name="mLoginUser"></param>
        public void AddCredentialOnLocal(string password, LoginUser mLoginUser)
        {
            try
            {
                // These static fields are shared across the app. They are set before any table
                // writes, so they stay set even if a write below fails and the catch shows the
                // error.
                Utility.Common.AccountNumber = mLoginUser.AccountNumber;
                Utility.Common.UserName = mLoginUser.UserName;
                Utility.Common.Password = password;
                Utility.Common.EmailAddress = mLoginUser.EmailAddress;

                Utility.Common.Token = mLoginUser.Token;
                // First name and surname are joined by one space, for example "Ann" and "Lee"
                // become "Ann Lee".
                Utility.Common.FullName = mLoginUser.FirstName + " " + mLoginUser.SurName;

                // Old rows are deleted before new ones are inserted, so each name keeps a single
                // row.
                this.settingsService.deleteLoginDetailsByName(mLoginUser.UserName);
                this.settingsService.deleteLoginDetailsByName("Token");
                this.settingsService.deleteLoginDetailsByName("FullName");
                this.settingsService.deleteLoginDetailsByName("AccountNumber");
                this.settingsService.deleteLoginDetailsByName(Utility.Settings.FixFloEnabled.ToString());


                // Reads the remember-password choice from the checkbox image, with the "File: "
                // prefix stripped.
                var IsChecked = imgCheck.Source.ToString().Replace("File: ", "");

                Settings.LastUserName = mLoginUser.UserName;
                Settings.IsChecked = IsChecked == "icon_Checked.png";
                // LastPassword is kept only when the box is checked, and is empty otherwise.
                Settings.LastPassword = Settings.IsChecked ? password : string.Empty;

                this.settingsService.deleteSettingByName(Utility.Settings.Username.ToString());
                this.settingsService.deleteSettingByName(Utility.Settings.Password.ToString());

                Domain.Local.settings objUserName = new Domain.Local.settings()
                {
                    sName = Utility.Settings.Username.ToString(),
                    sValue = mLoginUser.UserName
                };
                this.settingsService.InsertSettings(objUserName);

                Domain.Local.settings objPassword = new Domain.Local.settings()
                {
                    sName = Utility.Settings.Password.ToString(),
                    sValue = password
                };
                // The username row is always written, but the password row only when the box is
                // checked. With the box unchecked, the next OnAppearing finds no password row and
                // leaves the entry unchanged.
                if (Settings.IsChecked)
                {
                    this.settingsService.InsertSettings(objPassword);
                }

                Domain.Local.settings objToken = new Domain.Local.settings()
                {
                    sName = "Token",
                    sValue = mLoginUser.Token
                };
                this.settingsService.InsertSettings(objToken);

                // Stores the account number as text under the name "AccountNumber".
                Domain.Local.settings objFullName = new Domain.Local.settings()
                {
                    sName = "AccountNumber",
                    sValue = mLoginUser.AccountNumber.ToString()
                };
                this.settingsService.InsertSettings(objFullName);

                Domain.Local.settings objName = new Domain.Local.settings()
                {
                    sName = "FullName",
                    sValue = mLoginUser.FirstName + " " + mLoginUser.SurName
                };
                this.settingsService.InsertSettings(objName);

                // Stores the flag as "1" or "0".
                Domain.Local.settings objFixFloAccountOn = new Domain.Local.settings()
                {
                    sName = Utility.Settings.FixFloEnabled.ToString(),
                    sValue = mLoginUser.IsFixFloAccountEnabled ? "1" : "0"
                };
                this.settingsService.InsertSettings(objFixFloAccountOn);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Replaces both parts of the shared master-detail page. The Detail wraps the target page
        /// in a colored NavigationPage, and swiping to the menu is enabled. Errors are logged only.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                Utility.Common.MasterPage.Master = new MenuPage();
                Utility.Common.MasterPage.Detail = new NavigationPage(mPage) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                Utility.Common.MasterPage.IsGestureEnabled = true;

                // The navigation bar is hidden on Windows platforms and shown on all others.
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Swaps only the Detail, with a plain NavigationPage, and opens the menu by setting
        /// IsPresented.
        /// </summary>
        private void NavigateToMenu(Page mPage)
        {
            try
            {
                Utility.Common.MasterPage.Detail = new NavigationPage(mPage);
                Utility.Common.MasterPage.IsPresented = true;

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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// On Android and iOS, adds 300 units of bottom padding to grdMain while the username entry
        /// has focus.
        /// </summary>
        private void TxtUsername_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    grdMain.Padding = new Thickness(0, 0, 0, 300);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Adds the same 300 units of bottom padding while the password entry has focus.
        /// </summary>
        private void TxtPassword_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    grdMain.Padding = new Thickness(0, 0, 0, 300);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Resets the bottom padding to 0 when the username entry loses focus.
        /// </summary>
        private void TxtUsername_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    grdMain.Padding = new Thickness(0, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Resets the bottom padding to 0 when the password entry loses focus.
        /// </summary>
        private void TxtPassword_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    grdMain.Padding = new Thickness(0, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Dispose Method
        /// </summary>
        public void Dispose()
        {
            // Dispose only forces a full garbage collection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
