/*
 * Asks the user to confirm converting a report into another report type, then runs the conversion
 * on a BackgroundWorker. The conversion saves a new local record and reports its id back through
 * isRefresh. Each constructor sets either a local address or a server AddressData, and that choice
 * later decides which conversion path DoWork takes. OnAppearing must run before Continue or Close
 * are pressed, because it creates the worker those handlers use. Progress codes sent by the worker
 * drive the spinner and photo counters on the UI thread. When the worker finishes, the popup
 * closes and subscribers receive the new inventory id.
 */
namespace TheInventoryManager.Views.Popup.NewTemplate
{
    using Acr.UserDialogs;
    using Rg.Plugins.Popup.Pages;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;
    using TheInventoryManager.DependencyServices;
    using TheInventoryManager.Domain.Local;
    using TheInventoryManager.Resource;
    using TheInventoryManager.Services;
    using TheInventoryManager.Utility;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Common = TheInventoryManager.Utility.Common;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConvertReportConfirmPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Raised from RunWorkerCompleted with an EventPara carrying newInvId; a caller must
        /// subscribe before the worker finishes, because Invoke is called without a null check.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// Created anew in each OnAppearing, so the Continue and Close handlers need the page to
        /// have appeared first.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        ConvertReportService convertReportService;
        IdTableService idTableService;
        RoomService roomService;
        ReportService reportService;

        /// <summary>
        /// Mirror the copy-photos and copy-answers checkboxes; the toggle handlers keep each flag
        /// equal to its checkbox state.
        /// </summary>
        public bool isPhoto, isAnswer;
        /// <summary>
        /// Number of photos processed so far; progress code 4 copies it into lblphotoCount.
        /// </summary>
        public int photoState;
        /// <summary>
        /// Total photo count; progress codes 3 and 10 show it in lblTotal.
        /// </summary>
        public int totalPhotoCnt;
        /// <summary>
        /// Set true when Continue is pressed and set back to false if a pre-check fails; while it
        /// is true, the close actions cancel the worker instead of closing the popup.
        /// </summary>
        public bool isSync;
        /// <summary>
        /// Source record for a local conversion; it is only set by the first two constructors.
        /// </summary>
        address address;
        /// <summary>
        /// Source record for a server conversion; when it is non-null, DoWork takes the online path
        /// instead of the local one.
        /// </summary>
        Domain.Server.AddressData addressData;
        /// <summary>
        /// Target job type name, which is stored as the new record's JobType and compared with
        /// "Check Out", "Mid Term" and "Inventory" to pick conversion steps.
        /// </summary>
        string convertReport;
        /// <summary>
        /// Id of the new record, taken from the IdTable counter in ConvertAddress; it stays 0 if
        /// the worker never reaches that step.
        /// </summary>
        int newInvId;
        /// <summary>
        /// Only set by the server constructor; Continue refuses to start the server conversion
        /// while it is 0 or negative.
        /// </summary>
        int accountNo;
        public string smokeAlarmSection = string.Empty ;
        public string cmAlarmSection = string.Empty;
        public bool IsUpdateSmokeType,IsUpdateCMType;
        public int alarmCounter;
        /// <summary>
        /// Local-report constructor: it sets which copy options are shown from the source job type,
        /// then builds the confirmation text and creation date.
        /// </summary>
        public ConvertReportConfirmPopupPage(address address, string convertReport, string strConvertType)
        {
            InitializeComponent();
            this.address = address;
            this.convertReport = convertReport;
            convertReportService = new ConvertReportService();
            idTableService = new IdTableService();
            roomService = new RoomService();
            reportService = new ReportService();
            // Legionella Risk Assessment and Inspection sources offer only the copy-answers row,
            // with answers preselected; all other job types show the condition and extent options,
            // both checked.
            if(this.address.JobType == "Legionella Risk Assessment" || this.address.JobType == "Inspection")
            {
                slCopyAns.IsVisible = true;
                stkCopyOption.IsVisible = false;
                imgConditionCheck.IsChecked = false;
                imgExtentCheck.IsChecked = false;
                imgExtentCheck.IsChecked = false;
                isAnswer = true;
            }
            else
            {
                slCopyAns.IsVisible = false;
                stkCopyOption.IsVisible = true;
                imgConditionCheck.IsChecked = true;
                imgExtentCheck.IsChecked = true;
                imgExtentCheck.IsChecked = true;
            }
            var message = string.Empty;
            DateTime? inventoryDate = null;
            if (address != null)
            {
                string strReportName = string.Empty;
                if (!string.IsNullOrEmpty(address.ReportTitle))
                {
                    strReportName = address.ReportTitle;
                }
                else
                {
                    strReportName = address.JobType;
                }
                // With an empty ReportTitle, JobType "Check In", displayReportId "125" and
                // strConvertType "Check Out", this gives "Please confirm conversion of Check In
                // 125 to a Check Out report."
                message = "Please confirm conversion of " + strReportName + " "+ address.displayReportId+ " to a "+strConvertType+" report.";
                // The local record stores its creation time as a string, so it is parsed here; a
                // string that cannot be parsed throws out of the constructor.
                inventoryDate = DateTime.Parse(address.LocalCreatedDateTime);
            }
            lblMessage.Text = message;
            if (inventoryDate != null)
            {
                lblDate.Text = inventoryDate.Value.ToString("dd MMM yyyy hh:mm:ss");
            }
        }

        /// <summary>
        /// Local-report constructor used for conversion to inspection. When the flag is true, every
        /// copy option is hidden and unchecked; when it is false, the controls keep their XAML
        /// defaults.
        /// </summary>
        public ConvertReportConfirmPopupPage(address address, string convertReport, string strConvertType, bool isConvertToInspection)
        {
            InitializeComponent();
            this.address = address;
            this.convertReport = convertReport;
            convertReportService = new ConvertReportService();
            idTableService = new IdTableService();
            roomService = new RoomService();
            reportService = new ReportService();
            if (isConvertToInspection)
            {
                slCopyAns.IsVisible = false;
                slCopyPhoto.IsVisible = false;
                // The chained assignment clears both the checkbox and its backing flag in one
                // step.
                imgCheckAns.IsChecked = isAnswer = false;
                imgCheck.IsChecked = isPhoto = false;
                stkCopyOption.IsVisible = false;
                imgConditionCheck.IsChecked = false;
                imgExtentCheck.IsChecked = false;
                imgExtentCheck.IsChecked = false;
            }
            var message = string.Empty;
            DateTime? inventoryDate = null;
            if (address != null)
            {
                string strReportName = string.Empty;
                if (!string.IsNullOrEmpty(address.ReportTitle))
                {
                    strReportName = address.ReportTitle;
                }
                else
                {
                    strReportName = address.JobType;
                }
                message = "Please confirm conversion of " + strReportName + " " + address.displayReportId + " to a " + strConvertType + " report.";
                inventoryDate = DateTime.Parse(address.LocalCreatedDateTime);
            }
            lblMessage.Text = message;
            if (inventoryDate != null)
            {
                lblDate.Text = inventoryDate.Value.ToString("dd MMM yyyy hh:mm:ss");
            }
        }

        /// <summary>
        /// Server-report constructor: it keeps the account number for the check done in Continue
        /// and sets the copy options with the same job-type rule as the local constructor.
        /// </summary>
        public ConvertReportConfirmPopupPage(Domain.Server.AddressData addressData, string convertReport, int accountNo, string strConvertType)
        {
            InitializeComponent();
            this.addressData = addressData;
            this.convertReport = convertReport;
            this.accountNo = accountNo;
            convertReportService = new ConvertReportService();
            idTableService = new IdTableService();
            roomService = new RoomService();
            reportService = new ReportService();
            if (this.addressData.JobType == "Legionella Risk Assessment" || this.addressData.JobType == "Inspection")
            {
                slCopyAns.IsVisible = true;
                isAnswer = true;
                stkCopyOption.IsVisible = false;
                imgConditionCheck.IsChecked = false;
                imgExtentCheck.IsChecked = false;
            }
            else
            {
                slCopyAns.IsVisible = false;
                stkCopyOption.IsVisible = true;
                imgConditionCheck.IsChecked = true;
                imgExtentCheck.IsChecked = true;
            }
            var message = string.Empty;
            DateTime? inventoryDate = null;
            if (addressData != null)
            {
                string strReportName = string.Empty;
                if (!string.IsNullOrEmpty(addressData.ReportTitle))
                {
                    strReportName = addressData.ReportTitle;
                }
                else
                {
                    strReportName = addressData.JobType;
                }
                message = "Please confirm conversion of " + strReportName + " " + addressData.displayReportId + " to a " + strConvertType + " report.";
                // AddressData already holds a DateTime here, so no parsing is needed.
                inventoryDate = addressData.LocalCreatedDateTime;
            }
            lblMessage.Text = message;
            if (inventoryDate != null)
            {
                lblDate.Text = inventoryDate.Value.ToString("dd MMM yyyy hh:mm:ss");
            }
        }


        /// <summary>
        /// Loads the spinner page and wires a fresh cancellable worker that reports progress.
        /// Opening the page again replaces the previous worker.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            bindGIF();
            // Resets the photo flag to true each time the page appears, whatever the constructor
            // set.
            isPhoto = true;
            backgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }


        /// <summary>
        /// Runs on a worker thread. It checks for cancellation once at the start, shows the spinner
        /// with code 1, runs one conversion path and hides the spinner with code 2 only when that
        /// path returns true.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (addressData != null)
                {
                    backgroundWorker.ReportProgress(1);
                    // Reading Result blocks this worker thread until the async conversion
                    // finishes, so RunWorkerCompleted fires only after every conversion step has
                    // run.
                    var result = ConvertToOnlineTable(e);
                    if (result.Result == true)
                    {
                        backgroundWorker.ReportProgress(2); 
                    }
                }
                else
                {
                    backgroundWorker.ReportProgress(1);
                    
                    var result = ConvertToLocalTable(e);
                    if (result.Result == true)
                    {
                        backgroundWorker.ReportProgress(2);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so RunWorkerCompleted still closes the
                // popup and raises isRefresh after a failure.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                backgroundWorker.CancelAsync();
                string strErrorMessage = ex.Message;
            }
            finally
            {
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Runs on the UI thread and maps integer codes to UI actions: 1 shows the spinner, 2 hides
        /// it, 3 and 10 set the total label, 4 sets the current count, and 5 requests cancellation.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    loading.IsVisible = true;
                    lblProcess.IsVisible = true;
                    // Keeps the device from sleeping during the conversion; RunWorkerCompleted
                    // turns sleep back on.
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        DependencyService.Get<ISleepOnOff>().Disable();
                    }
                }
                else if (e.ProgressPercentage == 2)
                {
                    loading.IsVisible = false;
                    lblProcess.IsVisible = false;
                }
                else if (e.ProgressPercentage == 3)
                {
                    lblTotal.Text = " / "+totalPhotoCnt + " (Photos)";
                }
                else if (e.ProgressPercentage == 4)
                {
                    lblphotoCount.Text = Convert.ToString(photoState);
                }
                else if (e.ProgressPercentage == 5)
                {
                    backgroundWorker.CancelAsync();
                }else if (e.ProgressPercentage == 10)
                {
                    lblTotal.Text = " / " + totalPhotoCnt + " (Downloading Check In Photos)";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Fires whether the work succeeded, failed or was cancelled. It turns sleep back on,
        /// closes the popup and passes newInvId to isRefresh subscribers.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                backgroundWorker.CancelAsync();
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    DependencyService.Get<ISleepOnOff>().Enable();
                }
                btnContinue.IsEnabled = true;
                PopupService.ClosePopup();
                this.isRefresh.Invoke(this, new EventPara { newInventoryId = newInvId });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the page stays open; during a sync,
        /// the press only sends cancel requests to the worker.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();


            if (isSync == true)
            {
                // Code 5 is handled on the UI thread by another CancelAsync, so cancellation is
                // requested both through the progress handler and directly.
                backgroundWorker.ReportProgress(5);
                backgroundWorker.CancelAsync();
            }

            return true;
        }
        public async void AnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Points the loading WebView at load.html under a per-platform asset root. On other
        /// platforms the root stays empty, so only the bare file name is used.
        /// </summary>
        public void bindGIF()
        {
            try
            {
                string path = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    path = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    path = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    path = App.iOSResourcePath;
                }
                loading.Source = new UrlWebViewSource { Url = Path.Combine(path, "load.html") };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }

    #region for content button [Button touch Event and Animation]
    public partial class ConvertReportConfirmPopupPage : PopupPage
    {
        /// <summary>
        /// Disables itself to block repeated taps. During a sync it only asks the worker to stop,
        /// and the popup then closes in RunWorkerCompleted.
        /// </summary>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                lblClosePopup.IsEnabled = false;
                if (isSync == true)
                {
                    backgroundWorker.ReportProgress(5);
                    backgroundWorker.CancelAsync();
                }
                else
                {
                    PopupService.ClosePopup();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Toggles the copy-photos checkbox and isPhoto together; ConvertToLocalTable reads the
        /// checkbox state to decide whether photos are copied.
        /// </summary>
        private void btnCheckPhoto_Check(object sender, EventArgs e)
        {
            try
            {
                if (imgCheck.IsChecked == false)
                {
                    imgCheck.IsChecked = true;
                    isPhoto = true;
                }
                else
                {
                    imgCheck.IsChecked = false;
                    isPhoto = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Toggles the copy-answers checkbox and isAnswer together.
        /// </summary>
        private void btnCheckAnswer_Check(object sender, EventArgs e)
        {
            try
            {
                if (imgCheckAns.IsChecked == false)
                {
                    imgCheckAns.IsChecked = true;
                    isAnswer = true;
                }
                else
                {
                    imgCheckAns.IsChecked = false;
                    isAnswer = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        /// <summary>
        /// Plays a short press animation, then acts like lblClosePopup_Tapped: it cancels a running
        /// sync or closes the popup directly.
        /// </summary>
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                bntClose.IsEnabled = false;
                if (isSync == true)
                {
                    backgroundWorker.ReportProgress(5);
                    backgroundWorker.CancelAsync();
                }
                else
                {
                    PopupService.ClosePopup();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Starts the conversion. isSync is set first so that the close actions switch to
        /// cancelling, and the copy options are locked while it runs.
        /// </summary>
        private async void btnContinue_Clicked(object sender, EventArgs e)
        {
            try
            {
                isSync = true;
                await btnContinue.ScaleTo(1.1, 100, Easing.Linear);
                await btnContinue.ScaleTo(1, 100, Easing.Linear);
                btnContinue.IsEnabled = false;
                slCopyAns.IsEnabled = false;
                slCopyPhoto.IsEnabled = false;
                if (addressData != null)
                {
                    // Only the server path needs a network connection and a positive account
                    // number; a failed check re-enables Continue, resets isSync and returns
                    // without starting the worker.
                    if (Common.isInternetConnected(this) == false)
                    {
                        btnContinue.IsEnabled = true;
                        isSync = false;
                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    if (accountNo <= 0)
                    {
                        btnContinue.IsEnabled = true;
                        isSync = false;
                        Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                        return;
                    }
                    backgroundWorker.RunWorkerAsync();
                }
                else
                {
                                  
                    // Local conversions start with no pre-checks.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Hides any Acr loading dialog on every exit path, including the early returns
                // above.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
    }
    #endregion

    #region Convert local report
    public partial class ConvertReportConfirmPopupPage : PopupPage
    {
        /// <summary>
        /// This runs the conversion steps in a fixed order. The address step comes first because it
        /// creates newInvId, and every later step copies data into that id. Each step overwrites
        /// isConverted, so the value returned reflects only the last step that ran. If the address
        /// step fails, nothing else runs; any later step that fails does not stop the ones after it.
        /// </summary>
        public async Task<bool> ConvertToLocalTable(DoWorkEventArgs e)
        {
            bool isConverted = false;
            try
            {
                //1
                isConverted = await ConvertAddress();
                if (!isConverted)
                {
                    return false;
                }
                //2
                isConverted = await ConvertPropertyInfo();
                //3 
                isConverted = await CopyAdditionalQuestions();
                //4 
                isConverted = await ConvertInvData(e, address.JobType);
                //5
                isConverted = await ConvertInvRooms(e);
                // Targets Mid Term and Inventory skip the SOC step; the actions step runs only
                // when a Check Out is converted into another Check Out.
                if (convertReport != "Mid Term" && convertReport != "Inventory")
                {
                    //7 
                    isConverted = await ConvertSOCData(e);
                    if (address.JobType == "Check Out" && convertReport == "Check Out")
                    {
                        //9 
                        isConverted = await ConvertActions(e);
                    }
                }
                //10 
                isConverted = await ConvertInspItemHeader(e);
                //11
                isConverted = await ConvertInspItem(e);
                // Photo copying follows the checkbox itself, not the isPhoto field.
                if (imgCheck.IsChecked == true)
                {
                    //12
                    isConverted = await ConvertInvPhoto(e);
                }
                // A completed source that is not a Check Out and is converted to Check Out gets
                // its photos carried over using the old and new ids; this step's result does not
                // change isConverted.
                if (address.JobType != "Check Out" && address.Completed == true && convertReport == "Check Out")
                {
                    await ConvertLocalInvPhotoOnCheckOut(e, address.InventoryID, newInvId);
                }
                // Runs on the new id after all steps, whatever their individual results.
                Clean(newInvId);
                return isConverted;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Reserves the next inventory id from the IdTable counter, then saves a copy of the source
        /// address under that id with the new job type and reset completion and export state. It
        /// returns the save result, or false if the source record is not found or an exception is
        /// thrown.
        /// </summary>
        public async Task<bool> ConvertAddress()
        {
            bool isSave = false;
            try
            {
                IdTable lastIdTable = idTableService.GetLastIdTable();
                int counterNumber = 0;
                // With a last counter of 10450 the new id is 10451; with no counter row the first
                // id is 1.
                counterNumber = lastIdTable != null ? lastIdTable.CounterNumber + 1 : 1;
                // The existing counter row's id is kept when there is one.
                IdTable newIdTable = new IdTable { CounterNumber = counterNumber };
                if (lastIdTable != null)
                {
                    newIdTable.CounterID = lastIdTable.CounterID;
                }
                idTableService.SaveIdTable(newIdTable);
                // The id is recorded before the source is read, so newInvId holds the counter
                // value even if the address save later fails.
                newInvId = counterNumber;
                address mAddress = convertReportService.GetAddresByInvId(this.address.InventoryID);
                // The entry reads like "10420 - Check In - " followed by the current time in the
                // form dd/MM/yyyy | HH:mm:ss.
                string AuditEntry = mAddress.InventoryID.ToString() + " - " + mAddress.JobType + " - "+ string.Format("{0:dd/MM/yyyy | HH:mm:ss}", DateTime.Now);
                
                if (mAddress != null)
                {
                    // Location, tenant, client and audit fields are copied from the source.
                    // Completion and export flags are cleared, and the creation time is stored as
                    // a "yyyy-MM-dd HH:mm:ss.ffffff" string that the constructor later parses
                    // back.
                    address address = new address
                    {
                        Addr1 = mAddress.Addr1,
                        Addr2 = mAddress.Addr2,
                        County = mAddress.County,
                        Invoiced = mAddress.Invoiced,
                        Lock = mAddress.Lock,
                        Postcode = mAddress.Postcode,
                        PreparedBy = mAddress.PreparedBy,
                        TenantName = mAddress.TenantName,
                        TownCity = mAddress.TownCity,
                        InventoryID = newInvId,
                        JobType = convertReport,
                        LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", System.Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        LocalRecord = 0,
                        Completed = false,
                        CompletedDateTime = null,
                        Exported = false,
                        ExportedDateTime = null,
                        origCheckinID = 0,
                        AuditTrail = mAddress.AuditTrail,
                        Client = mAddress.Client,
                        ReportTitle = mAddress.ReportTitle
                    };

                    // For a completed source of a listed job type converted to Check Out, an id
                    // above 10002 is linked as origCheckinID (for example, 10500 gives
                    // origCheckinID 10500), while 10002 or below shows the local-report alert and
                    // leaves it at 0.
                    if (mAddress.Completed == true && convertReport == "Check Out")
                    {
                        if (mAddress.JobType == "Check In" || mAddress.JobType == "Inventory" || mAddress.JobType == "Inventory + Check In" || mAddress.JobType == "Schedule of Condition" || mAddress.JobType == "Mid Term")
                        {
                            if (mAddress.InventoryID > 10002)
                            {
                                address.origCheckinID = mAddress.InventoryID;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(ResourceMessage.convertLocalMessage,
                                       ResourceMessage.localReport, "OK");
                            }
                        }
                    }
                    // This block repeats the completed-source rule. For a listed job type that is
                    // not completed, it also shows the alert when the source is not exported and
                    // its id is below 10002.
                    if (convertReport == "Check Out")
                    {
                        if (mAddress.JobType == "Check In" || mAddress.JobType == "Inventory" || mAddress.JobType == "Inventory + Check In" || mAddress.JobType == "Schedule of Condition" || mAddress.JobType == "Mid Term")
                        {
                            if (mAddress.Completed == true)
                            {
                                if (mAddress.InventoryID > 10002)
                                {
                                    address.origCheckinID = mAddress.InventoryID;
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync(ResourceMessage.convertLocalMessage,
                                       ResourceMessage.localReport, "OK");
                                }
                            }
                            else
                            {
                                if (mAddress.Exported == false && mAddress.InventoryID < 10002)
                                {
                                    await UserDialogs.Instance.AlertAsync(ResourceMessage.convertLocalMessage, ResourceMessage.localReport, "OK");
                                }
                            }
                        }
                    }
                    // Appends to an existing trail with a comma separator, so "A" becomes "A, "
                    // followed by the new entry; an empty trail just receives the entry.
                    if (address.AuditTrail != null)
                    {
                        address.AuditTrail += ", " + AuditEntry;
                    }
                    else
                    {
                        address.AuditTrail = AuditEntry;
                    }
                    isSave = convertReportService.SaveAddress(address);
                }
                // If the source was not found, isSave is still false, so ConvertToLocalTable stops
                // before any copy step.
                return isSave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;

            }
        }
    }
    #endregion
}
