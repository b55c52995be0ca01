/*
 * Lists saved inventory reports for one account, either from the local store through
 * SearchReportService or from the server search API, and lets the user select local reports and
 * delete them. OnAppearing chooses between a filtered search and a show-all load. Each loader
 * fills mAddresses (local) or mAddressDatas (server), stamps each row's Latest time, sorts newest
 * first and switches the list, select-all bar and empty-state panels. The check-box handlers set
 * the _IsSelect flag on local rows, and btnDelete_Clicked and the background worker read that
 * selection back. Deletion passes through one or two confirmation popups and then
 * BackgroundWorker_DoWork, which reports numbered progress stages and stores any exception in
 * exceptionResult and exceptionMessage; the worker it uses is created in OnAppearing.
 */
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.SearchReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchReportContentsPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Local rows, replaced by each local load and read by the selection handlers and the
        /// delete worker.
        /// </summary>
        List<address> mAddresses = new List<address>();
        /// <summary>
        /// Server rows; this page's selection and delete code works on mAddresses, not on this
        /// list.
        /// </summary>
        public List<Domain.Server.AddressData> mAddressDatas = new List<Domain.Server.AddressData>();
        /// <summary>
        /// Inventory IDs returned by the second delete popup; the worker removes them from the
        /// selected IDs before deleting.
        /// </summary>
        public List<int> noCheckIds = new List<int>();
        /// <summary>
        /// Created anew in each OnAppearing and started by btnDelete_Clicked, so it stays null
        /// until the page has appeared.
        /// </summary>
        public BackgroundWorker backgroundWorker;
        public Services.SearchReportService SearchReportService;
        public ConvertReportService convertReportService;
        int accountNo;
        string databaseType;
        string searchOption;
        string searchText;
        List<string> searchOptions;
        /// <summary>
        /// Filled by BackgroundWorker_DoWork when deletion throws, because the exception is caught
        /// on the worker thread instead of being shown there.
        /// </summary>
        public string exceptionResult = string.Empty;
        public string exceptionMessage = string.Empty;
        /// <summary>
        /// True when the second popup was shown, telling the worker to drop noCheckIds before
        /// deleting.
        /// </summary>
        public bool nonExportedReportOnDelete = false;

        /// <summary>
        /// Used for show-all; searchOption and searchText stay null with this constructor.
        /// </summary>
        public SearchReportContentsPage(int accountNo, string databaseType)
        {
            InitializeComponent();
            // Each cell comes from ReportCellTemplate, which is given this page as root so cells
            // can reach back to it.
            flvSearchReports.ItemTemplate = new DataTemplate(new ReportCellTemplate { root = this }.LoadDataTemplate);
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Orientation.Unspecified);
            this.accountNo = accountNo;
            this.databaseType = databaseType;
            SearchReportService = new SearchReportService();
            convertReportService = new ConvertReportService();
            // On Windows targets the native navigation bar and back button are hidden and the
            // page's own grdNavigationBar grid is shown in their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Same setup as the two-argument constructor, plus the search filter that OnAppearing
        /// passes on.
        /// </summary>
        public SearchReportContentsPage(int accountNo, string databaseType, string searchOption, string searchText)
        {
            InitializeComponent();
            flvSearchReports.ItemTemplate = new DataTemplate(new ReportCellTemplate { root = this }.LoadDataTemplate);
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Orientation.Unspecified);
            this.accountNo = accountNo;
            this.databaseType = databaseType;
            this.searchOption = searchOption;
            this.searchText = searchText;
            SearchReportService = new SearchReportService();
            convertReportService = new ConvertReportService();
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Loads on every appearance, so returning to the page reloads the list.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            bindGIF();

            // The filtered path runs when both values differ from "All". With the two-argument
            // constructor both are null, and null != "All" is true, so the filtered path runs with
            // a null option and text; the show-all path runs only when at least one value is
            // exactly "All".
            if (searchOption != "All" && searchText != "All")
            {
                GetSearchReportsByType(databaseType, searchOption, searchText, accountNo);
            }
            else
            {
                GetShowAllReports(databaseType, accountNo);
            }
            // A fresh worker on each appearance, with cancellation and progress reporting enabled;
            // the stage numbers from DoWork reach BackgroundWorker_ProgressChanged.
            backgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Routes a show-all load by comparing databaseType with the literal "Local"; any other
        /// value goes to the server with "All" as both search type and text.
        /// </summary>
        public void GetShowAllReports(string databaseType, int accountNo)
        {
            try
            {
                // This method has no finally, so the dialog is hidden by the finally block of
                // whichever loader it calls.
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                if (databaseType == "Local")
                {
                    mAddresses = new List<address>();
                    GetSearchAllReportsLocal();
                }
                else
                {
                    mAddressDatas = new List<Domain.Server.AddressData>();
                    GetSearchAllReportsServer("All", "All", accountNo);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same routing as GetShowAllReports, but it compares against DatabaseType.Local.ToString()
        /// and passes the filter through.
        /// </summary>
        public void GetSearchReportsByType(string databaseType, string searchOption, string searchText, int accountNo)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                if (databaseType == DatabaseType.Local.ToString())
                {
                    mAddresses = new List<address>();
                    SearchResultByType(searchOption, searchText);
                }
                else
                {
                    mAddressDatas = new List<Domain.Server.AddressData>();
                    GetSearchAllReportsServer(searchOption, searchText, accountNo);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // GetSearchAllReportsServer is async void and returns control here at its first
                // await, so on the server path this finally runs before the server response
                // arrives.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Loads local reports matching the option and text, stamps each with a Latest time and
        /// shows them newest first.
        /// </summary>
        public void SearchResultByType(string searchOption, string searchText = null)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                mAddresses = SearchReportService.GetSearchReportsByOption(searchOption, searchText);
                if (mAddresses.Count() > 0)
                {
                    foreach (var item in mAddresses)
                    {
                        item._CheckImage = item.CheckChangeImage();
                        // Latest takes the first non-null of the completed, exported and local
                        // created times, parsed from strings with DateTime.Parse under the current
                        // culture. For example, a row with no completed time but an exported time
                        // sorts by its export time. A string that does not parse throws into the
                        // catch below before ItemsSource is updated.
                        if (item.CompletedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.CompletedDateTime);
                        }
                        else if (item.ExportedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.ExportedDateTime);
                        }
                        else if (item.LocalCreatedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.LocalCreatedDateTime);
                        }
                    }
                }
                // The select-all bar is shown only for local results, and the empty branch clears
                // ItemsSource so no earlier rows stay on screen.
                if (mAddresses.Count() > 0)
                {
                    // Rows with none of the three times keep whatever Latest they already held.
                    mAddresses = mAddresses.OrderByDescending(x => x.Latest).ToList();
                    flvSearchReports.ItemsSource = mAddresses.ToList();
                    grdContaints.IsVisible = true;
                    slChkSelectAll.IsVisible = true;
                    slNoRecords.IsVisible = false;
                }
                else
                {
                    flvSearchReports.ItemsSource = null;
                    grdContaints.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited; callers carry on as soon as it reaches its first
        /// await.
        /// </summary>
        public async void GetSearchAllReportsServer(string searchType, string searchText, int accountNo)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                // Both early returns still pass through the finally block, so the loading dialog
                // is hidden.
                var connected = Common.isInternetConnected(this);
                if (!connected)
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }
                // A non-positive account number is treated as missing credentials.
                if (accountNo <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return;
                }
                // A null searchText is sent as "All"; searchType is passed unchanged.
                Domain.Server.Response oResponse = await Common.searchAPI.GetAddressData(searchType, searchText == null ? "All" : searchText);
                if (oResponse.IsSucess)
                {
                    // Value is cast with as, so a payload of another type gives null here and the
                    // loop below then throws into the catch.
                    List<Domain.Server.AddressData> mAddressDatas_ = oResponse.Value as List<Domain.Server.AddressData>;
                    // Cleared in place before refilling, then replaced by a sorted copy below.
                    mAddressDatas.Clear();
                    foreach (var item in mAddressDatas_)
                    {
                        item._CheckImage = item.CheckChangeImage();
                        // Server rows get their check box hidden.
                        item.isCheckBoxVisible = false;
                        // Same priority as the local loaders, but these are nullable DateTime
                        // values and .Date keeps only the calendar day, so two reports completed
                        // on the same day tie whatever their times.
                        if (item.CompletedDateTime != null)
                        {
                            item.Latest = item.CompletedDateTime.Value.Date;
                        }
                        else if (item.ExportedDateTime != null)
                        {
                            item.Latest = item.ExportedDateTime.Value.Date;
                        }
                        else if (item.LocalCreatedDateTime != null)
                        {
                            item.Latest = item.LocalCreatedDateTime.Value.Date;
                        }
                        mAddressDatas.Add(item);
                    }
                    if (mAddressDatas.Count() > 0)
                    {
                        mAddressDatas = mAddressDatas.OrderByDescending(x => x.Latest).ToList();
                        flvSearchReports.ItemsSource = mAddressDatas.ToList();
                        grdContaints.IsVisible = true;
                        // Unlike the local loaders, the select-all bar stays hidden for server
                        // results, and an empty result also shows the noReport message.
                        slChkSelectAll.IsVisible = false;
                        slNoRecords.IsVisible = false;
                    }
                    else
                    {
                        flvSearchReports.ItemsSource = null;
                        grdContaints.IsVisible = false;
                        slNoRecords.IsVisible = true;
                        Common.DisplayInfoMessage(ResourceMessage.noReport);
                    }
                }
                else
                {
                    Common.DisplayErrorMessage(oResponse.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Loads every local report without a filter and shows them newest first, using the same
        /// Latest rules as SearchResultByType.
        /// </summary>
        public void GetSearchAllReportsLocal()
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                // The result is copied into mAddresses only when it is non-empty; otherwise
                // mAddresses keeps the empty list that GetShowAllReports has just created.
                List<address> mAddressDatas_ = SearchReportService.GetAllSearchReports();
                if (mAddressDatas_.Count() > 0)
                {
                    mAddresses = mAddressDatas_.ToList();

                    foreach (var item in mAddresses)
                    {
                        item._CheckImage = item.CheckChangeImage();
                        if (item.CompletedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.CompletedDateTime);
                        }
                        else if (item.ExportedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.ExportedDateTime);
                        }
                        else if (item.LocalCreatedDateTime != null)
                        {
                            item.Latest = DateTime.Parse(item.LocalCreatedDateTime);
                        }
                    }
                }
                if (mAddressDatas_.Count() > 0)
                {
                    mAddresses = mAddresses.OrderByDescending(x => x.Latest).ToList();
                    flvSearchReports.ItemsSource = mAddresses.ToList();
                    grdContaints.IsVisible = true;
                    slChkSelectAll.IsVisible = true;
                    slNoRecords.IsVisible = false;
                }
                else
                {
                    // Unlike SearchResultByType, ItemsSource is left as it was here; only the
                    // visibility of the panels changes.
                    grdContaints.IsVisible = false;
                    slNoRecords.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Toggles by the sender image's file name. If it shows icon_CheckAns.png, the sender and
        /// imgChkAll switch to icon_UnCheckAns.png, local rows are deselected and Delete is hidden.
        /// Any other image switches both to icon_CheckAns.png, selects the local rows and shows
        /// Delete.
        /// </summary>
        private void img_CheckBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                string selectAll = "icon_UnCheckAns.png";
                string unSelectAll = "icon_CheckAns.png";
                var selectedRadioButton = (Image)sender;
                // A file image source's ToString has the form "File: name", so stripping that
                // prefix leaves the bare file name to compare.
                var checkedImagesource = (selectedRadioButton.Source).ToString();
                var substringRadioImagesource = checkedImagesource.Replace("File: ", "");
                var Isselect = false;
                if (substringRadioImagesource == unSelectAll)
                {
                    selectedRadioButton.Source = selectAll;
                    // This handler is wired to the header image imgChkAll (Select All), so the
                    // sender and imgChkAll are the same image.
                    imgChkAll.Source = selectAll;
                    Isselect = false;
                    btnDelete.IsVisible = false;
                }
                else
                {
                    selectedRadioButton.Source = unSelectAll;
                    imgChkAll.Source = unSelectAll;
                    Isselect = true;
                    btnDelete.IsVisible = true;
                }
                // For the server source only the images and the Delete button change; no row flags
                // are set.
                if (databaseType == "Local")
                {
                    foreach (var item in mAddresses)
                    {
                        item._IsSelect = Isselect;
                        // CheckImage is refreshed from the new flag so the cell shows the matching
                        // tick image.
                        item.CheckImage = item.CheckChangeImage();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Header select-all toggle that works on the local list whatever databaseType is, then
        /// derives the header image and Delete visibility from the resulting selection.
        /// </summary>
        private void img_selectAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                string selectAll = "icon_CheckAns.png";
                string unSelectAll = "icon_UnCheckAns.png";
                var checkedImagesource = (imgChkAll.Source).ToString();
                var substringSelectAllImgsrc = checkedImagesource.Replace("File: ", "");

                var Isselect = false;
                // Here icon_CheckAns.png means all selected, so clicking it clears the rows; any
                // other image selects them.
                if (substringSelectAllImgsrc == selectAll)
                {
                    imgChkAll.Source = unSelectAll;
                    Isselect = false;
                }
                else
                {
                    imgChkAll.Source = selectAll;
                    Isselect = true;
                }
                foreach (var item in mAddresses)
                {
                    item._IsSelect = Isselect;
                    item.CheckImage = item.CheckChangeImage();
                }

                // This recount reads IsSelect after the loop set _IsSelect. Example: if all three
                // of three rows report IsSelect, 3 equals 3, so the header shows icon_CheckAns.png
                // and Delete is visible; if two of three do, the header shows icon_UnCheckAns.png
                // and Delete stays visible. With no selected rows, Delete is hidden and the header
                // keeps the image set above.
                if (mAddresses.Where(x => x.IsSelect == true).Count() > 0)
                {
                    if (mAddresses.Count() == mAddresses.Where(x => x.IsSelect == true).Count())
                    {
                        imgChkAll.Source = "icon_CheckAns.png";
                    }
                    else
                    {
                        imgChkAll.Source = "icon_UnCheckAns.png";
                    }

                    btnDelete.IsVisible = true;
                }
                else
                {
                    btnDelete.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Starts deletion of the selected local rows after confirmation; the deleting itself
        /// happens later on the background worker.
        /// </summary>
        void btnDelete_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.dltMessage, null);
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage, true);
                    // The handler is attached after PushAsync is started without await. The
                    // popup's isRefresh sender carries the user's answer, converted with
                    // Convert.ToBoolean, and only true continues.
                    deleteConfirmationPopupPage.isRefresh += async (s1, e1) =>
                    {
                        if (Convert.ToBoolean(s1))
                        {
                            // Selected rows whose Completed flag is false get a second, per-report
                            // confirmation.
                            List<address> NotExportedReports = mAddresses.Where(x => x.IsSelect == true && !x.Completed).ToList();
                            if (NotExportedReports.Count() > 0)
                            {
                                loading.IsVisible = true;
                                await System.Threading.Tasks.Task.Delay(250);
                                var deleteReportConfirmationPopupPage = new DeleteReportConfirmationPopupPage(NotExportedReports);
                                await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteReportConfirmationPopupPage, true);
                                deleteReportConfirmationPopupPage.isRefresh += async (se1, ev1) =>
                                {
                                    // The second popup's sender is taken as the list of IDs to
                                    // leave undeleted. Another type gives null here, and the
                                    // worker's loop over noCheckIds then throws and ends in stage
                                    // 5.
                                    noCheckIds = se1 as List<int>;
                                    nonExportedReportOnDelete = true;
                                    backgroundWorker.RunWorkerAsync();
                                };
                            }
                            else
                            {
                                // No incomplete rows are selected, so every selected row is
                                // deleted without filtering.
                                nonExportedReportOnDelete = false;
                                backgroundWorker.RunWorkerAsync();
                            }
                        }
                    };
                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; it reads mAddresses and calls the service, and reports
        /// stage numbers for the ProgressChanged handler: 1 at start, 2 after filtered deletes when
        /// something was left to delete, 3 after unfiltered deletes, 4 on success and 5 on failure.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                backgroundWorker.ReportProgress(1);
                // IDs and job types come from the same filtered sequence, so before any removal
                // they line up index for index.
                List<int> InventoryIDs = mAddresses.Where(x => x.IsSelect == true).Select(x => x.InventoryID).ToList();
                List<string> JobTypes = mAddresses.Where(x => x.IsSelect == true).Select(x => x.JobType).ToList();
                if (nonExportedReportOnDelete)
                {
                    // List.Remove drops the first matching entry. For example, selected IDs 10, 11
                    // and 12 with noCheckIds holding 11 leave 10 and 12 to delete.
                    foreach (int noCheck in noCheckIds)
                    {
                        InventoryIDs.Remove(noCheck);
                    }
                    // When every selected ID was excluded, nothing is deleted, stage 2 is skipped
                    // and only stage 4 follows.
                    if (InventoryIDs.Count > 0)
                    {
                        for (int i = 0; i < InventoryIDs.Count; i++)
                        {
                            if (JobTypes[i] != "Legionella Risk Assessment" ||
                                JobTypes[i] != "Inspection")
                            {
                                // Each remaining ID goes to DeleteReportById in turn; an exception
                                // stops the loop, and the deletions already made stay done.
                                SearchReportService.DeleteReportById(InventoryIDs[i]);
                            }
                            else
                            {
                                SearchReportService.DeleteReportById(InventoryIDs[i]);
                            }
                        }
                        backgroundWorker.ReportProgress(2);
                    }
                }
                else
                {
                    for (int i = 0; i < InventoryIDs.Count; i++)
                    {
                        if (JobTypes[i] != "Legionella Risk Assessment" ||
                            JobTypes[i] != "Inspection")
                        {
                            SearchReportService.DeleteReportById(InventoryIDs[i]);
                        }
                        else
                        {
                            SearchReportService.DeleteReportById(InventoryIDs[i]);
                        }
                    }
                    backgroundWorker.ReportProgress(3);
                }
                // Reached after either path; a failure jumps straight to stage 5 instead.
                backgroundWorker.ReportProgress(4);
            }
            catch (Exception ex)
            {
                // The details are kept in fields rather than rethrown, so RunWorkerCompleted sees
                // no error in its Error property.
                backgroundWorker.ReportProgress(5);
                exceptionResult = ex.ToString();
                exceptionMessage = ex.Message;
            }
        }
    }
}
