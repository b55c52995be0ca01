/*
 * Builds the side menu of a master-detail shell. On construction it sets the version label, the
 * page title and icon for each platform, collapses the report sub-items, and chooses between the
 * Logout and Exit rows from stored credentials. Tapping a navigation row highlights it through
 * ChangeBackGroundColor, shows the matching page in the detail area of Common.MasterPage and
 * closes the drawer. The open-reports row expands or collapses an animated block of sub-items
 * while the lower menu grid slides. Logout, once confirmed, deletes saved login entries, resets
 * the shared session values in Common and Settings, and returns to the login page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.MasterPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Rows that can be highlighted; ChangeBackGroundColor walks this list, so the report
        /// sub-items, which are absent from it, are never highlighted. It is assigned last in the
        /// constructor, so it is filled only when every earlier step succeeds.
        /// </summary>
        private readonly List<Menu> menulist;
        /// <summary>
        /// Only the logout handler uses this, to delete stored login entries by name.
        /// </summary>
        SettingsService settingsService = new SettingsService();

        #region Constructor
        public MenuPage()
        {
            try
            {
                // Must run first because it creates the named elements (lblVersion, grdMenu2, the
                // sl rows) that every later step touches.
                InitializeComponent();

                // Turns off iOS safe-area insets for this page, so its layout is not padded in
                // from the screen edges.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                Common.Orientation(Orientation.Unspecified);
                // Example: an AppVersionName of "3.2.1" shows "Version 3.2.1"; null, empty or
                // whitespace falls back to the fixed "Version 3.0" text.
                if (!string.IsNullOrWhiteSpace(App.AppVersionName))
                {
                    lblVersion.Text = "Version " + App.AppVersionName;
                }
                else
                {
                    lblVersion.Text = "Version 3.0";
                }
                // Windows targets get only a title. iOS gets "Menu" plus an icon given as a .png
                // file. Any other platform gets an icon name without an extension and the title
                // "TIM".
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    this.Title = "Menu";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    this.Title = "Menu";
                    this.Icon = "iconMenu.png";
                }
                else
                {
                    this.Icon = "iconMenu";
                    this.Title = "TIM";
                }

                // Zero-duration animations set the collapsed state before the page first shows:
                // the grid at its origin, and each sub-item transparent and scaled to zero. This
                // matches what the collapse branch of slOpenReport_Tapped leaves behind.
                grdMenu2.TranslateTo(0, 0, 0, Easing.Linear);
                slProperties.FadeTo(0, 0, Easing.Linear);
                slProperties.ScaleTo(0, 0, Easing.Linear);
                slSmokeAlarams.FadeTo(0, 0, Easing.Linear);
                slSmokeAlarams.ScaleTo(0, 0, Easing.Linear);
                slMeters.FadeTo(0, 0, Easing.Linear);
                slMeters.ScaleTo(0, 0, Easing.Linear);
                slKeyExchange.FadeTo(0, 0, Easing.Linear);
                slKeyExchange.ScaleTo(0, 0, Easing.Linear);
                slRoomOrder.FadeTo(0, 0, Easing.Linear);
                slRoomOrder.ScaleTo(0, 0, Easing.Linear);
                slKey.FadeTo(0, 0, Easing.Linear);
                slKey.ScaleTo(0, 0, Easing.Linear);
                // Only null counts as a missing credential here. Empty strings still select
                // Logout, and Exit is shown only when either value is null.
                if (Common.UserName != null && Common.Password != null)
                {
                    slLogout.IsVisible = true;
                    slExit.IsVisible = false;
                }
                else
                {
                    slExit.IsVisible = true;
                    slLogout.IsVisible = false;
                }
                menulist = new List<Menu> {
                                            new Menu{btnName = slHome} ,
                                            new Menu{btnName = slCreateReport},
                                            new Menu{btnName = slSearchReport},
                                            new Menu{btnName = slDictionary },
                                            new Menu{btnName = slBackUp},
                                            new Menu{btnName = slPrefrences},
                                            new Menu{btnName = slLoginDetails},
                                            new Menu{btnName = slLogout},
                                            new Menu{btnName = slExit},
                                          };
            }
            catch (Exception ex)
            {
                // Any exception is swallowed here. Its message is read into a local but is neither
                // logged nor shown, so the page is still constructed.
                var strEx = ex.Message;
            }
        }

        #endregion

        #region LifeCycle

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full collection of every generation each time the menu leaves the screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Closes the drawer and returns true, so the platform treats the press as handled and does
        /// not navigate back. If Common.MasterPage is not a MasterDetailPage, the cast yields null,
        /// the assignment throws, and false is returned so default back handling applies.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                var masterDetailPage = Common.MasterPage as MasterDetailPage;
                masterDetailPage.IsPresented = false; ;
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }
        #endregion

        #region Overide Methods
        /// <summary>
        /// Matches by reference: the grid passed in gets the orange #ee740a and every other listed
        /// row turns transparent. Example: passing slHome colours slHome and clears the other
        /// eight. Passing a grid that is not in the list clears all nine.
        /// </summary>
        public void ChangeBackGroundColor(Grid btnName)
        {
            foreach (var item in menulist)
            {
                if (item.btnName == btnName)
                {
                    item.btnName.BackgroundColor = Color.FromHex("#ee740a");
                }
                else
                {
                    item.btnName.BackgroundColor = Color.Transparent;
                }
            }
        }
        #endregion

        #region Events
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// slSubOpenReports.IsVisible serves as the open or closed flag. On expand, the flag flips
        /// before the animations, so a tap during expansion already takes the collapse branch. On
        /// collapse, it flips only after the animations, so a tap mid-collapse runs the collapse
        /// branch again.
        /// </summary>
        private async void slOpenReport_Tapped(object sender, EventArgs e)
        {
            try
            {

                if (slSubOpenReports.IsVisible == true)
                {
                    // While the block is collapsing, row1 returns to Auto so the row shrinks to
                    // fit its content.
                    imgDownUpOpenRpt.Source = "icon_Down.svg";
                    row1.Height = GridLength.Auto;
                    // All thirteen animations run in parallel over 800 ms, and the await waits for
                    // the slowest one.
                    await Task.WhenAll(

                        slProperties.ScaleTo(0, 800, Easing.Linear),
                        slProperties.FadeTo(0, 800, Easing.Linear),
                        slSmokeAlarams.ScaleTo(0, 800, Easing.Linear),
                        slSmokeAlarams.FadeTo(0, 800, Easing.Linear),
                        slMeters.ScaleTo(0, 800, Easing.Linear),
                        slMeters.FadeTo(0, 800, Easing.Linear),
                        slKeyExchange.ScaleTo(0, 800, Easing.Linear),
                        slKeyExchange.FadeTo(0, 800, Easing.Linear),
                        slRoomOrder.ScaleTo(0, 800, Easing.Linear),
                        slRoomOrder.FadeTo(0, 800, Easing.Linear),
                        slKey.ScaleTo(0, 800, Easing.Linear),
                        slKey.FadeTo(0, 800, Easing.Linear),
                        grdMenu2.TranslateTo(0, 0, 800, Easing.Linear)


                       );
                    // The block is hidden only after the fade and shrink finish, so the collapse
                    // stays visible on screen.
                    slSubOpenReports.IsVisible = false;
                }
                else
                {
                    imgDownUpOpenRpt.Source = "icon_Up.svg";
                    // The block is made visible and row1 is given a fixed height of 630 before
                    // animating, so the sub-items have room while they fade and grow in.
                    slSubOpenReports.IsVisible = true;
                    row1.Height = 630;
                    // The lower menu grid slides down 290 units during the same 800 ms, clearing
                    // space for the expanded block.
                    await Task.WhenAll(
                        grdMenu2.TranslateTo(0, 290, 800, Easing.Linear),
                        slProperties.FadeTo(1, 800, Easing.Linear),
                        slProperties.ScaleTo(1, 800, Easing.Linear),
                        slSmokeAlarams.FadeTo(1, 800, Easing.Linear),
                        slSmokeAlarams.ScaleTo(1, 800, Easing.Linear),
                        slMeters.FadeTo(1, 800, Easing.Linear),
                        slMeters.ScaleTo(1, 800, Easing.Linear),
                        slKeyExchange.FadeTo(1, 800, Easing.Linear),
                        slKeyExchange.ScaleTo(1, 800, Easing.Linear),
                        slRoomOrder.FadeTo(1, 800, Easing.Linear),
                        slRoomOrder.ScaleTo(1, 800, Easing.Linear),
                        slKey.FadeTo(1, 800, Easing.Linear),
                        slKey.ScaleTo(1, 800, Easing.Linear)
                       );
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Sub-item taps only pulse the row: it grows to 1.1 over 100 ms, then returns to 1. These
        /// handlers do not navigate.
        /// </summary>
        private async void slProperties_Tapped(object sender, EventArgs e)
        {
            try
            {
                await slProperties.ScaleTo(1.1, 100, Easing.Linear);
                await slProperties.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same pulse as slProperties_Tapped, applied to its own row.
        /// </summary>
        private async void slSmokeAlarams_Tapped(object sender, EventArgs e)
        {
            try
            {
                await slSmokeAlarams.ScaleTo(1.1, 100, Easing.Linear);
                await slSmokeAlarams.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same pulse as slProperties_Tapped, applied to its own row.
        /// </summary>
        private async void slMeters_Tapped(object sender, EventArgs e)
        {
            try
            {
                await slMeters.ScaleTo(1.1, 100, Easing.Linear);
                await slMeters.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void slCloseReport_Tapped(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The row is disabled while the handler runs and re-enabled at its end. PushAsync is not
        /// awaited, so re-enabling happens as soon as the push starts.
        /// </summary>
        private void slBackUp_Tapped(object sender, EventArgs e)
        {
            try
            {
                slBackUp.IsEnabled = false;
                ChangeBackGroundColor(slBackUp);
                // Pushed onto the detail page's navigation stack, above the current detail page,
                // with the current Common.AccountNumber.
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.BackUpRestore.BackUpRestorePage(Common.AccountNumber));
                var masterDetailPage = Common.MasterPage as Xamarin.Forms.MasterDetailPage;
                masterDetailPage.IsPresented = false; ;
                // Popover makes the drawer overlay the detail page rather than sit beside it. The
                // Back-up, Preferences and Create Report handlers set this.
                Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                slBackUp.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void slPrefrences_Tapped(object sender, EventArgs e)
        {
            try
            {
                slPrefrences.IsEnabled = false;
                ChangeBackGroundColor(slPrefrences);
                // Same flow as slBackUp_Tapped, opening the preferences page for the current
                // account.
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.Preferences.PreferencesPage(Common.AccountNumber));
                var masterDetailPage = Common.MasterPage as Xamarin.Forms.MasterDetailPage;
                masterDetailPage.IsPresented = false; ;
                Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                slPrefrences.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Pulses the row, then asks for confirmation. Yes clears the session and opens the login
        /// page. No re-highlights Home and shows the dashboard, so declining always leaves the user
        /// on the dashboard. Failures here are only logged, with no message shown.
        /// </summary>
        private async void slLogout_Tapped(object sender, EventArgs e)
        {

            try
            {
                slLogout.IsEnabled = false;
                await slLogout.ScaleTo(1.1, 100, Easing.Linear);
                await slLogout.ScaleTo(1, 100, Easing.Linear);

                var answers = await DisplayAlert(Resource.ResourceMessage.logout, Resource.ResourceMessage.logoutMessage, "Yes", "No");
                if (answers)
                {
                    // The first three entries are removed by fixed names. The fourth uses the text
                    // of Settings.FixFloEnabled converted with ToString as its key.
                    settingsService.deleteLoginDetailsByName("Token");
                    settingsService.deleteLoginDetailsByName("AccountNumber");
                    settingsService.deleteLoginDetailsByName("FullName");
                    settingsService.deleteLoginDetailsByName(TheInventoryManager.Utility.Settings.FixFloEnabled.ToString());

                    // Resets the shared session values that other pages read, such as the account
                    // number passed to each page this menu opens.
                    Common.AccountNumber = 0;
                    Common.Token = String.Empty;
                    Common.UserName = String.Empty;
                    Common.FullName = String.Empty;
                    Common.EmailAddress = String.Empty;
                    // Also clears the remembered user name, the password and the checked flag held
                    // in Settings.
                    Settings.LastUserName = String.Empty;
                    Settings.LastPassword = String.Empty;
                    Settings.IsChecked = false;
                    NavigateTo(new LoginPage(), true);
                }
                else
                {
                    ChangeBackGroundColor(slHome);
                    NavigateTo(new Dashboard.DashboardPage(Common.AccountNumber));
                }
                slLogout.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Same pulse as slProperties_Tapped, applied to its own row.
        /// </summary>
        private async void slKeyExchange_Tapped(object sender, EventArgs e)
        {

            try
            {
                await slKeyExchange.ScaleTo(1.1, 100, Easing.Linear);
                await slKeyExchange.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same pulse as slProperties_Tapped, applied to its own row.
        /// </summary>
        private async void slRoomOrder_Tapped(object sender, EventArgs e)
        {
            try
            {
                await slRoomOrder.ScaleTo(1.1, 100, Easing.Linear);
                await slRoomOrder.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same push-and-close flow as the Back-up row, but MasterBehavior is left at whatever an
        /// earlier handler set.
        /// </summary>
        private void slDictionary_Tapped(object sender, EventArgs e)
        {
            try
            {
                slDictionary.IsEnabled = false;

                ChangeBackGroundColor(slDictionary);
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.Dictionary.DictionaryPage(Common.AccountNumber));
                var masterDetailPage = Common.MasterPage as MasterDetailPage;
                masterDetailPage.IsPresented = false;

                slDictionary.IsEnabled = true;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Home goes through NavigateTo with the dashboard instead of pushing onto the detail
        /// stack.
        /// </summary>
        private void slHome_Tapped(object sender, EventArgs e)
        {
            try
            {
                slHome.IsEnabled = false;
                ChangeBackGroundColor(slHome);
                NavigateTo(new Dashboard.DashboardPage(Common.AccountNumber));
                slHome.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Opens the login details page for the current account, passing false as its second
        /// argument, and leaves MasterBehavior unchanged.
        /// </summary>
        private void slLoginDetails_Tapped(object sender, EventArgs e)
        {
            try
            {
                slLoginDetails.IsEnabled = false;
                ChangeBackGroundColor(slLoginDetails);
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.LoginDetails.LoginDetails(Common.AccountNumber, false));
                var masterDetailPage = Common.MasterPage as MasterDetailPage;
                masterDetailPage.IsPresented = false;
                slLoginDetails.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Exit neither changes the highlight nor clears any stored values. It only calls
        /// NavigateTo with a new login page and the same true flag that Logout uses.
        /// </summary>
        private void slExit_Tapped(object sender, EventArgs e)
        {
            try
            {
                slExit.IsEnabled = false;
                NavigateTo(new LoginPage(), true);
                slExit.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same push-and-close flow, opening the report search page for the current account, with
        /// MasterBehavior left unchanged.
        /// </summary>
        private void slSearchReport_Tapped(object sender, EventArgs e)
        {
            try
            {
                slSearchReport.IsEnabled = false;

                ChangeBackGroundColor(slSearchReport);
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.SearchReport.SearchReportPage(Common.AccountNumber));
                var masterDetailPage = Common.MasterPage as MasterDetailPage;
                masterDetailPage.IsPresented = false;
                slSearchReport.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Opens the template tabbed page for a new report and switches the drawer to Popover, as
        /// the Back-up and Preferences rows do.
        /// </summary>
        private void slCreateReport_Tapped(object sender, EventArgs e)
        {
            try
            {
                slCreateReport.IsEnabled = false;
                ChangeBackGroundColor(slCreateReport);
                Common.MasterPage.Detail.Navigation.PushAsync(new TheInventoryManager.Views.NewReport.TemplateTabbedPage(Common.AccountNumber));
                var masterDetailPage = Common.MasterPage as MasterDetailPage;
                masterDetailPage.IsPresented = false;
                Common.MasterPage.MasterBehavior = MasterBehavior.Popover;
                slCreateReport.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
