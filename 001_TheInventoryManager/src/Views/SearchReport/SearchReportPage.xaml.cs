/*
 * Search page that lets the user pick a Local or Online data source and a search field, then
 * either opens SearchReportContentsPage with that filter or fills this page's own list with
 * matches. The constructor fills both pickers. Before any Online search, the Show All button and
 * the search entry check connectivity and stored credentials, then push the results page.
 * GetSearchReportsByType sends local queries to SearchReportService, which fills mAddresses, and
 * online queries to the search API, which fills mAddressDatas. Both paths share the same list
 * view, content grid and no-records panels, and both size the list at 90 units per row.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.LoginDetails;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.SearchReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchReportPage : ContentPage, IDisposable
    {
        public SearchReportService SearchReportService;
        public ConvertReportService convertReportService;
        /// <summary>
        /// Picker items for drpDatabase; the handlers compare the selected item against the literal
        /// "Online", so these strings and those checks must stay in step.
        /// </summary>
        List<string> DatabaseTypes;
        /// <summary>
        /// Key is the search type passed on to the results page, and value is the text shown in
        /// drpOption. txtSearch_Completed maps the shown text back to its key, so values must stay
        /// unique.
        /// </summary>
        Dictionary<string, string> SearchTypes;
        /// <summary>
        /// Rows from the local database, shown by GetSearchAllReportsLocal and SearchResultByType.
        /// </summary>
        List<address> mAddresses = new List<address>();
        /// <summary>
        /// Rows returned by the server search, rebuilt on each GetSearchAllReportsServer call.
        /// </summary>
        public List<Domain.Server.AddressData> mAddressDatas = new List<Domain.Server.AddressData>();
        int accountNo;
        /// <summary>
        /// Set to the picker text ("Local" or "Online") whenever the database picker changes.
        /// </summary>
        string serverType;
        List<string> searchOption;
        public SearchReportPage(int accountNo)
        {
            try
            {
                InitializeComponent();
                // Turns off the iOS safe-area inset so the page layout reaches the screen edges.
                On<iOS>().SetUseSafeArea(false);
                Common.Orientation(Orientation.Unspecified);
                // On Windows targets the system navigation bar is hidden and the page's own
                // grdNavigationBar grid is shown instead.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                    Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                    this.grdNavigationBar.IsVisible = true;
                }

                this.accountNo = accountNo;
                SearchReportService = new SearchReportService();
                convertReportService = new ConvertReportService();
                DatabaseTypes = new List<string>();
                SearchTypes = new Dictionary<string, string>();
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    // On Windows the two pickers are stretched across two grid columns.
                    Grid.SetColumnSpan(drpDatabase, 2);
                    Grid.SetColumnSpan(drpOption, 2);
                }
                DatabaseTypes.Add("Local");
                DatabaseTypes.Add("Online");
                drpDatabase.ItemsSource = DatabaseTypes.ToList();
                // Selecting index 0 first guarantees SelectedItem is non-null before the label
                // copies it, so the page starts on "Local".
                drpDatabase.SelectedIndex = 0;
                lblDatabase.Text = drpDatabase.SelectedItem.ToString();


                SearchTypes.Add("Address", "Address");
                SearchTypes.Add("TownCity", "Town / City");
                SearchTypes.Add("County", "County");
                SearchTypes.Add("Postcode", "Postcode");
                SearchTypes.Add("ReportNumber", "Report Number");

                // Only the display texts go to the picker; the keys stay in SearchTypes for the
                // reverse lookup.
                drpOption.ItemsSource = SearchTypes.Select(x => x.Value).ToList();
                // Starts on the first entry, "Address", and mirrors it into lblOption.
                drpOption.SelectedIndex = 0;
                lblOption.Text = drpOption.SelectedItem.ToString();
            }
            catch (Exception ex)
            {
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Title and loading animation are reset every time the page comes back into view,
                // not only on first display.
                lblTitle.Text = "Search Reports";
                bindGIF();
            }
            catch (Exception ex)
            {
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of all generations each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Every path returns false, so the back press is never consumed and the platform's default
        /// back navigation goes ahead. An exception from the base call is logged and shown first.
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
                Utility.Common.DisplayErrorMessage(ex.Message);
                return false;
            }
            return false;
        }
        /// <summary>
        /// The first batch uses zero-duration moves to jump the title 500 units right and the
        /// frames and buttons 2000 units left or right. The second batch slides them back to their
        /// layout positions. WhenAny means the method resumes when the first animation ends (the
        /// 250 ms title), while the 600 ms slides keep running.
        /// </summary>
        private async void AnimateIn()
        {
            await Task.WhenAll(
                lblTitle.TranslateTo(500, 0, 0),
                frmDabaseOption.TranslateTo(-2000, 0, 0, Xamarin.Forms.Easing.SinInOut),
                frmSearch.TranslateTo(2000, 0, 0, Xamarin.Forms.Easing.SinInOut),
                frmOption.TranslateTo(-2000, 0, 0, Xamarin.Forms.Easing.SinInOut),
                btnShowAll.TranslateTo(-2000, 0, 0, Xamarin.Forms.Easing.SinInOut),
                btnSearch.TranslateTo(2000, 0, 0, Xamarin.Forms.Easing.SinInOut));

            await Task.WhenAny(
                lblTitle.TranslateTo(0, 0, 250),
                frmDabaseOption.TranslateTo(0, 0, 600, Xamarin.Forms.Easing.SinInOut),
                frmSearch.TranslateTo(0, 0, 600, Xamarin.Forms.Easing.SinInOut),
                frmOption.TranslateTo(0, 0, 600, Xamarin.Forms.Easing.SinInOut),
                btnShowAll.TranslateTo(0, 0, 600, Xamarin.Forms.Easing.SinInOut),
                btnSearch.TranslateTo(0, 0, 600, Xamarin.Forms.Easing.SinInOut));
        }
        /// <summary>
        /// Only plays when the flag is true. The delete button jumps 500 units right, then slides
        /// back over 250 ms; false does nothing.
        /// </summary>
        private async void DeleteBtnAnnimation(bool isAnnimationIn)
        {
            try
            {
                if (isAnnimationIn)
                {
                    await btnDelete.TranslateTo(500, 0, 0);

                    await btnDelete.TranslateTo(0, 0, 250);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs the server search and shows its results in this page's list. The loading indicator
        /// is shown first, and the finally block hides it on every exit, including the early
        /// returns for no connection or no account.
        /// </summary>
        public async void GetSearchAllReportsServer(string searchType, string searchText, int accountNo)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", null);
                if (!Utility.Common.isInternetConnected(this))
                {
                    Utility.Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }
                // The account check reads the shared Common.AccountNumber, not the accountNo
                // argument; any value of zero or less stops the request.
                if (Utility.Common.AccountNumber <= 0)
                {
                    Utility.Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return;
                }
                else
                {
                    // A null search text is sent as "All", which is the same token the Show All
                    // path passes on.
                    Domain.Server.Response resultGetAddressData = await Utility.Common.searchAPI.GetAddressData(searchType, searchText == null ? "All" : searchText);

                    if (resultGetAddressData.IsSucess)
                    {
                        // The `as` cast yields null if Value is not a List of AddressData; the
                        // loop then throws, and the catch below logs and reports it.
                        var addressData = resultGetAddressData.Value as List<Domain.Server.AddressData>;
                        mAddressDatas.Clear();
                        foreach (var add in addressData)
                        {
                            // Each row gets its check image computed and its checkbox hidden,
                            // because server rows are shown without selection.
                            add._CheckImage = add.CheckChangeImage();
                            add.isCheckBoxVisible = false;
                            mAddressDatas.Add(add);
                        }
                        if (mAddressDatas.Count() > 0)
                        {
                            flvSearchReports.ItemsSource = mAddressDatas.ToList();
                            // Height is rows times 90, so 12 results give a request of 1080; the
                            // list grows with the data instead of scrolling on its own.
                            flvSearchReports.HeightRequest = mAddressDatas.Count() * 90;
                            grdContaints.IsVisible = true;
                            // Select-all stays hidden for server rows, unlike the local paths,
                            // which show it.
                            slChkSelectAll.IsVisible = false;
                            slNoRecords.IsVisible = false;
                        }
                        else
                        {
                            flvSearchReports.ItemsSource = null;
                            grdContaints.IsVisible = false;
                            slNoRecords.IsVisible = true;
                            Utility.Common.DisplayInfoMessage(ResourceMessage.noReport);
                        }
                    }
                    else
                    {
                        Utility.Common.DisplayErrorMessage(resultGetAddressData.ErrorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Downloads one inventory by id and stores it through SaveDownloadReport. The success
        /// message appears only when the save reports true; a false result ends silently. The same
        /// connectivity and account checks as the server search run first.
        /// </summary>
        public async void GetInventoryDownload(int inventoryId, int accountNo)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", null);
                if (!Utility.Common.isInternetConnected(this))
                {
                    Utility.Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }
                if (Utility.Common.AccountNumber <= 0)
                {
                    Utility.Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return;
                }
                else
                {
                    Domain.Server.Response resultGetInventoryDownload = await Utility.Common.addressAPI.GetInventoryDownload(inventoryId);
                    if (resultGetInventoryDownload.IsSucess)
                    {
                        var inventoryDownloadBase = resultGetInventoryDownload.Value as Domain.Server.InventoryDownloadBase;
                        var isSaved = await SaveDownloadReport(inventoryDownloadBase);
                        if (isSaved)
                        {
                            Utility.Common.DisplaySuccessMessage(ResourceMessage.rptDownloaded, 2);
                        }
                    }
                    else
                    {
                        Utility.Common.DisplayErrorMessage(resultGetInventoryDownload.ErrorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
                // HideLoading runs here and again in finally, so an exception hides the indicator
                // twice.
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Points the loading WebView at load.html under a platform-specific base. Android uses its
        /// asset folder, Windows uses the app package, and iOS uses App.iOSResourcePath. Any other
        /// platform keeps the empty base, which leaves the bare relative name "load.html".
        /// </summary>
        public void bindGIF()
        {
            try
            {
                string baseUrl = "";

                if (Device.OS == TargetPlatform.Android)
                {

                    baseUrl = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {

                    baseUrl = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    baseUrl = App.iOSResourcePath;
                }
                loading.Source = new UrlWebViewSource { Url = Path.Combine(baseUrl, "load.html") };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Loads every local report into the list. When the query returns nothing, mAddresses and
        /// the list's ItemsSource keep their previous contents; only the grid is hidden and
        /// slNoRecords shown.
        /// </summary>
        public void GetSearchAllReportsLocal()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", null);
                // The result is used only for its count here; the rows are copied into mAddresses
                // before their check images are set.
                List<address> searchReports = SearchReportService.GetAllSearchReports();
                if (searchReports.Count > 0)
                {
                    mAddresses = searchReports.ToList();
                    foreach (var add in mAddresses)
                    {
                        add._CheckImage = add.CheckChangeImage();
                    }
                }
                if (searchReports.Count() > 0)
                {
                    flvSearchReports.ItemsSource = mAddresses.ToList();
                    // Same 90-units-per-row sizing as the server path; for example 5 rows request
                    // a height of 450.
                    flvSearchReports.HeightRequest = mAddresses.Count() * 90;
                    grdContaints.IsVisible = true;
                    slChkSelectAll.IsVisible = true;
                    slNoRecords.IsVisible = false;
                }
                else
                {
                    grdContaints.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Local filtered search: mAddresses is always replaced by the service result. On an empty
        /// result the list source is cleared and lblNoRecords, not slNoRecords, is toggled. A null
        /// searchText is passed straight to the service.
        /// </summary>
        public void SearchResultByType(string searchOption, string searchText = null)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", null);
                mAddresses = SearchReportService.GetSearchReportsByOption(searchOption, searchText);

                if (mAddresses.Count() > 0)
                {
                    foreach (var add in mAddresses)
                    {
                        add._CheckImage = add.CheckChangeImage();
                    }
                }
                if (mAddresses.Count() > 0)
                {
                    flvSearchReports.ItemsSource = mAddresses.ToList();
                    flvSearchReports.HeightRequest = mAddresses.Count() * 90;
                    grdContaints.IsVisible = true;
                    slChkSelectAll.IsVisible = true;
                    lblNoRecords.IsVisible = false;
                }
                else
                {
                    flvSearchReports.ItemsSource = null;
                    grdContaints.IsVisible = false;
                    lblNoRecords.IsVisible = true;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Routes a search by data source. "Local" is matched through the DatabaseType enum's name,
        /// and any other value goes to the server. Both branches reset their backing list before
        /// the call.
        /// </summary>
        public void GetSearchReportsByType(string databaseType, string searchOption, string searchText, int accountNo)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", null);
                if (databaseType == Utility.DatabaseType.Local.ToString())
                {

                    mAddresses = new List<address>();
                    SearchResultByType(searchOption, searchText);


                }
                else
                {
                    mAddressDatas = new List<Domain.Server.AddressData>();
                    // GetSearchAllReportsServer is async void and is not awaited. This method
                    // returns once the request is in flight, and the server method hides its own
                    // indicator in its finally.
                    GetSearchAllReportsServer(searchOption, searchText, Utility.Common.AccountNumber);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// Opens the results page for everything in the chosen source. For Online, a connection is
        /// required, and stored credentials are re-authenticated before navigating. Any failed
        /// check returns without navigating.
        /// </summary>
        private async void btnShowAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (drpDatabase.SelectedItem.ToString() == "Online")
                {
                    if (!Utility.Common.isInternetConnected(this))
                    {
                        Utility.Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(Utility.Common.UserName) &&
                        !string.IsNullOrWhiteSpace(Utility.Common.Password))
                    {
                        var resultAuthenticate = await LoginProcessing.Authenticate(Utility.Common.UserName, Utility.Common.Password);
                        if (!resultAuthenticate)
                            return;
                    }
                    else
                    {
                        var result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin, null, "OK", "Cancel");

                        if (result == true)
                        {
                            ((Xamarin.Forms.FlyoutPage)Utility.Common.MasterPage).Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Utility.Common.AccountNumber, true));
                        }
                        return;
                    }
                }

                // "All" is used for both search type and text; the push is not awaited.
                Navigation.PushAsync(new SearchReportContentsPage(Utility.Common.AccountNumber, drpDatabase.SelectedItem.ToString(), "All", "All"));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Runs when the user presses enter in the search box. Empty or null text is rejected, but
        /// whitespace-only text passes. The online authentication gate is the same as in
        /// btnShowAll_Clicked.
        /// </summary>
        private async void txtSearch_Completed(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    Utility.Common.DisplayInfoMessage(ResourceMessage.requiredSearch);
                    return;
                }
                if (drpDatabase.SelectedItem.ToString() == "Online")
                {
                    if (!Utility.Common.isInternetConnected(this))
                    {
                        Utility.Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(Utility.Common.UserName) &&
                        !string.IsNullOrWhiteSpace(Utility.Common.Password))
                    {
                        var resultAuthenticate = await LoginProcessing.Authenticate(Utility.Common.UserName, Utility.Common.Password);
                        if (!resultAuthenticate)
                            return;
                    }
                    else
                    {
                        var result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin, null, "OK", "Cancel");

                        if (result == true)
                        {
                            ((Xamarin.Forms.FlyoutPage)Utility.Common.MasterPage).Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Utility.Common.AccountNumber, true));
                        }
                        return;
                    }
                }

                // Reverse lookup from display text to key; for example "Town / City" becomes
                // "TownCity". FirstOrDefault yields null if no value matches.
                var searchTypeKP = SearchTypes.Where(x => x.Value == drpOption.SelectedItem.ToString()).Select(x => x.Key).FirstOrDefault();
                Navigation.PushAsync(new SearchReportContentsPage(Utility.Common.AccountNumber, drpDatabase.SelectedItem.ToString(), searchTypeKP, txtSearch.Text));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Report Number searches get the numeric keyboard and every other option the text
        /// keyboard. Focus then moves to the search box so typing can start at once.
        /// </summary>
        private void drpOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (drpOption.SelectedItem.ToString() == "Report Number")
                {
                    txtSearch.Keyboard = Keyboard.Numeric;
                }
                else
                {
                    txtSearch.Keyboard = Keyboard.Text;
                }
                txtSearch.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, and SelectedItem would then be null, so
        /// the guard skips all work.
        /// </summary>
        private void drpDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (drpDatabase.SelectedIndex != -1)
                {
                    txtSearch.Focus();
                    if (drpDatabase.SelectedItem.ToString() == "Online")
                    {
                        // Online browsing is labelled "Show Last 100" and local browsing "Show
                        // All".
                        btnShowAll.Text = "Show Last 100";
                        serverType = drpDatabase.SelectedItem.ToString();
                    }
                    else
                    {
                        btnShowAll.Text = "Show All";
                        serverType = drpDatabase.SelectedItem.ToString();
                    }
                    // Switching source clears the shown results, so rows from one database are
                    // never left on screen under the other.
                    flvSearchReports.ItemsSource = null;
                    grdContaints.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
