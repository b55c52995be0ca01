/*
 * Lets the user enter, store, clear and test login credentials for the app, keeping each value as
 * a named row through SettingsService. Each time the page appears, the stored username and
 * password are loaded into the entry fields. Saving writes only those two rows. Testing the
 * connection authenticates against the user API and, on an "OK" result, replaces the stored
 * session rows, sets the static Common session fields, rebuilds the menu and refreshes user
 * options. Common's static fields carry this session state to the rest of the app.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Acr.UserDialogs;
using Xamarin.Essentials;

using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Views.MasterPage;
namespace TheInventoryManager.Views.LoginDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginDetails : ContentPage, IDisposable
    {
        #region Variables

        SettingsService settingsService;
        UserOptionsService userOptionsService;
        readonly int accountNo = 0;
        /// <summary>
        /// When true, a save that passes validation pops this page off the navigation stack,
        /// whether or not the rows were stored.
        /// </summary>
        bool isGoingNextView = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The optional flag is stored so that BtnSave_Clicked can decide whether to return to the
        /// previous page after saving.
        /// </summary>
        public LoginDetails(int accountNo, bool isGoingNextView = false)
        {
            InitializeComponent();
            // Turns off iOS safe-area padding, so the layout itself must keep clear of notches and
            // status bars.
            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(TheInventoryManager.Utility.Orientation.Unspecified);
            // On Windows targets the native navigation bar and toolbar items are removed and the
            // page's own grdNavigationBar is shown instead.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
                ToolbarItems.Clear();
            }
            this.accountNo = accountNo;
            this.isGoingNextView = isGoingNextView;
            settingsService = new SettingsService();
            userOptionsService = new UserOptionsService();
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// The stored credentials are reloaded on every appearance, so unsaved edits in the entries
        /// are replaced when the page is shown again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblTitle.Text = "Login Details";
            // Only the suggestions flag is set, so this keyboard requests word suggestions without
            // the capitalization or spellcheck flags.
            txtUserName.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);
            GetUserDetailsByName();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of every generation each time the page leaves the
            // screen; Dispose does the same.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Returns false on both paths, so the platform's default back handling still runs; an
        /// exception from the base call is logged and shown to the user first.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }

            return false;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Swaps the master-detail page's detail for a new NavigationPage that wraps mPage, enables
        /// the swipe gesture and closes the flyout menu.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {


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
        /// First moves every control off screen with zero-duration translations (the title 500 to
        /// the right, the username controls and buttons 2000 to the left, the password controls
        /// 2000 to the right), then slides them all back to the origin.
        /// </summary>
        private async void AnimateIn()
        {
            await Task.WhenAll(
               lblTitle.TranslateTo(500, 0, 0, Easing.Linear),
               txtUserName.TranslateTo(-2000, 0, 0, Easing.SinInOut),
               lblUsername.TranslateTo(-2000, 0, 0, Easing.SinInOut),
               txtPassword.TranslateTo(2000, 0, 0, Easing.SinInOut),
               lblPassword.TranslateTo(2000, 0, 0, Easing.SinInOut),
               btnClear.TranslateTo(-2000, 0, 0, Easing.SinInOut),
               btnTestConnection.TranslateTo(-2000, 0, 0, Easing.SinInOut)
            );

            // WhenAny lets the method finish once the first slide-back completes, which is the 250
            // ms title animation; the 600 ms animations keep running after that.
            await Task.WhenAny(
               lblTitle.TranslateTo(0, 0, 250, Easing.Linear),
               txtUserName.TranslateTo(0, 0, 600, Easing.SinInOut),
               txtPassword.TranslateTo(0, 0, 600, Easing.SinInOut),
               btnClear.TranslateTo(0, 0, 600, Easing.SinInOut),
               btnTestConnection.TranslateTo(0, 0, 600, Easing.SinInOut),
               lblUsername.TranslateTo(0, 0, 600, Easing.SinInOut),
               lblPassword.TranslateTo(0, 0, 600, Easing.SinInOut)
            );
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Looks up the rows keyed by the Username and Password enum names; a missing row gives an
        /// empty entry instead of null text.
        /// </summary>
        public void GetUserDetailsByName()
        {
            try
            {
                Domain.Local.settings username = settingsService.GetLoginDetailsByName(Utility.Settings.Username.ToString());
                Domain.Local.settings password = settingsService.GetLoginDetailsByName(Utility.Settings.Password.ToString());

                txtUserName.Text = username != null ? username.sValue : String.Empty;
                txtPassword.Text = password != null ? password.sValue : String.Empty;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Pressing return in the username entry moves focus straight to the password entry.
        /// </summary>
        private void TxtUserName_Completed(object sender, EventArgs e)
        {
            txtPassword.Focus();
        }

        /// <summary>
        /// Shows a loading dialog, reports connectivity, then tries to authenticate with the
        /// entered credentials. The finally block always hides the dialog and slides the result
        /// panel in, even after an early return.
        /// </summary>
        private async void BtnTestConnection_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // This first status comes only from the connectivity plugin;
                // Common.isInternetConnected below can still overwrite it with "Failed".
                if (CrossConnectivity.Current.IsConnected)
                {
                    lblConnection.Text = "OK";
                    lblConnection.TextColor = Color.Green;
                }
                else
                {
                    lblConnection.Text = "Failed";
                    lblConnection.TextColor = Color.Red;
                }

                // Both fields must be non-empty. Otherwise the result panel is hidden and a
                // message says no credentials are stored.
                if (!string.IsNullOrEmpty(txtUserName.Text) && !string.IsNullOrEmpty(txtPassword.Text))
                {
                    if (!Common.isInternetConnected(this))
                    {
                        lblConnection.Text = "Failed";
                        lblConnection.TextColor = Color.Red;
                        lblLogin.Text = "Failed";
                        lblLogin.TextColor = Color.Red;
                        slTestConnection.IsVisible = true;
                        return;
                    }
                    string deviceId = Common.DeviceId;
                    Response response = await Common.userAPI.Authentication(txtUserName.Text, txtPassword.Text, false, deviceId);
                    // The outcome has two levels: IsSucess means the call itself succeeded, and
                    // the login counts as accepted only when the returned Result is exactly "OK".
                    if (response.IsSucess)
                    {
                        LoginUser mUser = response.Value as LoginUser;
                        if (mUser.Result == "OK")
                        {
                            lblLogin.Text = (mUser.Result);
                            lblLogin.TextColor = Color.Green;


                            // The old session rows are deleted before the inserts below, so a
                            // lookup by name returns only the new values.
                            settingsService.deleteLoginDetailsByName(Common.UserName);
                            settingsService.deleteLoginDetailsByName("Token");
                            settingsService.deleteLoginDetailsByName("FullName");
                            settingsService.deleteLoginDetailsByName("AccountNumber");
                            settingsService.deleteLoginDetailsByName(Utility.Settings.Username.ToString());
                            settingsService.deleteLoginDetailsByName(Utility.Settings.Password.ToString());
                            settingsService.deleteLoginDetailsByName(Utility.Settings.FixFloEnabled.ToString());

                            Domain.Local.settings username = new Domain.Local.settings();
                            username.sName = Utility.Settings.Username.ToString();
                            username.sValue = txtUserName.Text;
                            settingsService.InsertSettings(username);

                            Domain.Local.settings password = new Domain.Local.settings();
                            password.sName = Utility.Settings.Password.ToString();
                            password.sValue = txtPassword.Text;
                            settingsService.InsertSettings(password);

                            Domain.Local.settings token = new Domain.Local.settings();
                            token.sName = "Token";
                            token.sValue = mUser.Token;
                            settingsService.InsertSettings(token);

                            Domain.Local.settings AccountNumber = new Domain.Local.settings();
                            AccountNumber.sName = "AccountNumber";
                            AccountNumber.sValue = mUser.AccountNumber.ToString();
                            settingsService.InsertSettings(AccountNumber);

                            Domain.Local.settings FirstName = new Domain.Local.settings();
                            FirstName.sName = "FullName";
                            FirstName.sValue = mUser.FirstName + " " + mUser.SurName;
                            settingsService.InsertSettings(FirstName);

                            Domain.Local.settings fixFloEnabled = new Domain.Local.settings();
                            fixFloEnabled.sName = Utility.Settings.FixFloEnabled.ToString();
                            // The boolean is stored as the text "1" or "0" because every settings
                            // row holds a string value.
                            fixFloEnabled.sValue = mUser.IsFixFloAccountEnabled ? "1" : "0";
                            settingsService.InsertSettings(fixFloEnabled);

                            // These static fields hold the live session for other pages. The
                            // password comes from the entry because it is not taken from the
                            // server response.
                            Common.AccountNumber = mUser.AccountNumber;
                            Common.UserName = mUser.UserName;
                            Common.Password = txtPassword.Text;
                            Common.EmailAddress = mUser.EmailAddress;
                            Common.Token = mUser.Token;
                            Common.FullName = mUser.FirstName + " " + mUser.SurName;
                            Common.UserId = mUser.UsreId;

                            // The menu page is rebuilt so that it is created after the new session
                            // values have been set.
                            Common.MasterPage.Master = new MenuPage();

                            // Only a successful response whose value is a non-null
                            // List<UserOptions> replaces the in-memory and stored options; any
                            // other result keeps the previous options.
                            Response userOptions = await Common.reportAPI.GetUserOptionsByAccountNumber(mUser.AccountNumber);
                            if (userOptions != null && userOptions.IsSucess)
                            {
                                List<UserOptions> mOptions = userOptions.Value as List<UserOptions>;
                                if (mOptions != null)
                                {
                                    UserSettingService.mUserOptions = mOptions;
                                    userOptionsService.UpdateUserOptions(mUser.AccountNumber, mOptions);
                                }
                            }

                        }
                        else
                        {
                            lblLogin.Text = "Failed";
                            lblLogin.TextColor = Color.Red;
                        }
                    }
                    else
                    {
                        // The server's error text is shown in the panel. If it contains "Failed",
                        // the dialog shows the credentials-not-found resource message instead of
                        // the raw text.
                        lblLogin.Text = response.ErrorMessage;
                        lblLogin.TextColor = Color.Red;

                        if (response.ErrorMessage.Contains("Failed"))
                        {
                            Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                        }
                        else
                        {
                            Common.DisplayErrorMessage(response.ErrorMessage);
                        }
                    }

                    // The result panel is made visible for both accepted and rejected logins.
                    slTestConnection.IsVisible = true;
                }
                else
                {
                    slTestConnection.IsVisible = false;
                    Common.DisplayErrorMessage(ResourceMessage.credentialNotStored);
                    return;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                // A zero-duration jump 500 to the right followed by a 250 ms ease back gives a
                // slide-in effect each time the test runs.
                await slTestConnection.TranslateTo(500, 0, 0, Easing.Linear);
                await slTestConnection.TranslateTo(0, 0, 250, Easing.SinInOut);
            }
        }

        /// <summary>
        /// Clears the entries, the static username and password, and the stored username, password
        /// and FixFlo flag rows; the token, account number and full name rows are not removed here.
        /// </summary>
        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            try
            {
                txtUserName.Text = string.Empty;
                txtPassword.Text = string.Empty;
                Common.UserName = string.Empty;
                Common.Password = string.Empty;

                settingsService.deleteLoginDetailsByName(Utility.Settings.Username.ToString());
                settingsService.deleteLoginDetailsByName(Utility.Settings.Password.ToString());
                settingsService.deleteLoginDetailsByName(Utility.Settings.FixFloEnabled.ToString());
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The sender is cast to StackLayout, so this handler expects a tapped StackLayout. The tap
        /// gets a short pulse: scale to 1.1 over 100 ms, then back to 1 at once.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 0, Easing.Linear);

                if (string.IsNullOrWhiteSpace(txtUserName.Text))
                {
                    Common.DisplayInfoMessage(ResourceMessage.requiredUsername);
                    return;
                }

                // The entries are checked with IsNullOrWhiteSpace, so input made only of spaces is
                // rejected, whereas the test-connection path checks only for empty.
                if (string.IsNullOrWhiteSpace(txtPassword.Text))
                {
                    Common.DisplayInfoMessage(ResourceMessage.requiredPassword);
                    return;
                }

                // Old rows are deleted before insertion so each name keeps one row.
                settingsService.deleteLoginDetailsByName(Utility.Settings.Username.ToString());
                settingsService.deleteLoginDetailsByName(Utility.Settings.Password.ToString());

                Domain.Local.settings username = new Domain.Local.settings();
                username.sName = Utility.Settings.Username.ToString();
                username.sValue = txtUserName.Text;
                settingsService.InsertSettings(username);

                Domain.Local.settings password = new Domain.Local.settings();
                password.sName = Utility.Settings.Password.ToString();
                password.sValue = txtPassword.Text;
                // Only the password insert decides success. The username insert result is not
                // checked, so the static credentials are set when the password row is stored.
                if (settingsService.InsertSettings(password))
                {
                    Common.UserName = txtUserName.Text;
                    Common.Password = txtPassword.Text;

                    Common.DisplaySuccessMessage(ResourceMessage.logDetailSaved, 2);
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.logNotSaved);
                    Common.UserName = string.Empty;
                    Common.Password = string.Empty;
                }

                // PopAsync is started without awaiting, so the handler returns before the pop
                // animation finishes.
                if (isGoingNextView)
                {
                    Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Pops this page from the navigation stack; a failure is logged and shown to the user
        /// instead of being thrown.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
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
        /// Releases nothing of its own; it only forces the same full garbage collection as
        /// OnDisappearing.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion
    }
}
