/*
 * Confirms and then carries out the conversion of an existing report into a new report of another
 * job type, copying its records under a freshly allocated inventory id on a BackgroundWorker.
 * OnAppearing builds the worker and the Continue tap starts it. DoWork runs one of two pipelines:
 * when isLocalConvertReport is set, the address, property info and alarm rows come from a server
 * download; otherwise they come from the local store. Rooms, schedule-of-condition rows, actions
 * and inspection headers and items come from originInventoryId in both pipelines. Every copy step
 * writes to newInvId, which the ConvertAddress step sets, so that step has to run first. Progress
 * codes 1, 2 and 5 drive the loading indicator and the screen-sleep lock, and when the worker
 * completes the popup closes and raises isRefresh with the new id.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConvertToInspectionPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        // Background threading
        System.ComponentModel.BackgroundWorker backgroundWorker;

        /// <summary>
        /// Data-access object used by every conversion step, both to read the source report's rows
        /// and to save the copies made under newInvId.
        /// </summary>
        ConvertReportService convertReportService = new ConvertReportService();
        public bool isPhoto = false, isAnswer = false;
        /// <summary>
        /// photoState is the number written into lblphotoCount whenever the worker reports progress
        /// code 4.
        /// </summary>
        public int photoState = 0, totalPhotoCnt = 0;
        /// <summary>
        /// True from the moment Continue is tapped until it is reset on a lost connection; the
        /// close and back handlers check it to decide between cancelling the worker and closing the
        /// popup directly.
        /// </summary>
        public bool isSync = false;
        /// <summary>
        /// Source report passed in by the caller; its InventoryID and JobType select the rows to
        /// copy in the local pipeline and the download in the server pipeline.
        /// </summary>
        private address address;
        /// <summary>
        /// Target job type text for the new report; it is compared against "Mid Term", "Inventory"
        /// and "Check Out" to decide which tables and rows are copied.
        /// </summary>
        string convertReport;
        /// <summary>
        /// Inventory id allocated by ConvertAddress and used as the owner id for every copied row;
        /// RunWorkerCompleted passes it to isRefresh subscribers.
        /// </summary>
        int newInvId;
        /// <summary>
        /// Counter table that both ConvertAddress overloads read and advance to obtain newInvId.
        /// </summary>
        IdTableService idTableService = new IdTableService();
        /// <summary>
        /// Used by ConvertInvRooms to skip rooms that already exist for the new id and to detect a
        /// clash in room order.
        /// </summary>
        RoomService roomService = new RoomService();
        /// <summary>
        /// Chooses the pipeline in DoWork: true runs ConvertToOnlineTable, which starts from a
        /// server download, and false runs ConvertToLocalTable.
        /// </summary>
        bool isLocalConvertReport;
        /// <summary>
        /// Id whose rooms, schedule-of-condition rows, actions and inspection headers and items are
        /// copied, and whose non-alarm inventory rows are copied in the local pipeline.
        /// </summary>
        int originInventoryId;
        /// <summary>
        /// Builds the confirmation text from the source address and target type; no conversion work
        /// starts until Continue is tapped.
        /// </summary>
        public ConvertToInspectionPopupPage(address address, string convertReport, string strConvertType, bool isLocalConvert, int originInventoryId)
        {
            InitializeComponent();
            this.address = address;
            this.convertReport = convertReport;
            // strConvertType is used only in this message; the conversion itself is driven by
            // convertReport.
            string bodyMessage = "Please confirm conversion of " + address.JobType + " " + address.displayReportId + " to a " + strConvertType + " report.";
            // Parsed with the device culture, so a LocalCreatedDateTime that does not parse throws
            // out of the constructor to the caller; the result is shown with a 12-hour clock (hh).
            DateTime dt = DateTime.Parse(address.LocalCreatedDateTime);
            String newDate = dt.ToString("dd MMM yyyy hh:mm:ss");
            lblMessage.Text = bodyMessage;
            lblDate.Text = newDate;
            this.isLocalConvertReport = isLocalConvert;
            this.originInventoryId = originInventoryId;
        }

        /// <summary>
        /// Raised once when the worker completes, with an EventPara carrying the new inventory id.
        /// It is invoked without a null check, so a subscriber has to be attached before the
        /// conversion finishes.
        /// </summary>
        public event EventHandler isRefresh;

        /// <summary>
        /// Each appearance creates a new worker, and the handlers below assume this has run before
        /// Continue, close or back can be used.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads the animated loading page into the web view before it is shown by progress
            // code 1.
            bindGIF();
            isPhoto = true;
            // Create the background worker
            backgroundWorker = new System.ComponentModel.BackgroundWorker()
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };

            // The handlers are attached to the worker just created, so a later appearance replaces
            // the worker instead of stacking duplicate handlers on one instance.
            backgroundWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged +=
                new System.ComponentModel.ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on a pool thread. It reports 1 to show the indicator, runs the chosen pipeline to
        /// the end, and reports 2 only when the pipeline returns true.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Check for cancellation
                if (backgroundWorker.CancellationPending == true)
                {
                    // Marks the run as cancelled so RunWorkerCompleted sees e.Cancelled; this only
                    // happens if a cancel request arrived before work began.
                    e.Cancel = true;
                    return;
                }

                // A true flag takes the server-download pipeline and false takes the local-store
                // pipeline; both report the same progress codes.
                if (isLocalConvertReport)
                {
                    backgroundWorker.ReportProgress(1);
                    // Result blocks this worker thread until the whole async chain has finished,
                    // so code 2 and RunWorkerCompleted follow the last saved row, while the UI
                    // thread stays free to animate the indicator.
                    if (ConvertToOnlineTable(e).Result)
                    {
                        // When the pipeline returns false no code 2 is sent, so the indicator
                        // stays up until RunWorkerCompleted closes the popup.
                        backgroundWorker.ReportProgress(2);
                    }
                }
                else
                {
                    backgroundWorker.ReportProgress(1);
                    if (ConvertToLocalTable(e).Result)
                    {
                        backgroundWorker.ReportProgress(2);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception escaping the pipeline is logged. CancelAsync only raises
                // CancellationPending; the worker still ends normally and RunWorkerCompleted still
                // closes the popup.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                backgroundWorker.CancelAsync();
            }
            finally
            {
                // Runs after every run, whether it succeeded or failed, forcing finalizers and a
                // collection once the copy work is done.
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        //*** Handling postback messages from thread ***
        private void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs through the context captured when Continue started the worker, which is why it
            // can change labels and visibility directly; codes 1, 2, 4 and 5 are handled and any
            // other code is ignored.
            try
            {

                // Code 1 shows the web view, loading animation and process label and keeps the
                // screen awake for the length of the copy.
                if (e.ProgressPercentage == 1)
                {
                    //Show process indicator
                    stkWebView.IsVisible = true;
                    loading.IsVisible = true;
                    lblProcess.IsVisible = true;
                    // The sleep lock service is only requested on Android and iOS; other platforms
                    // skip both Disable and Enable.
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        // Set this item to stay on always while this page is displayed
                        DependencyService.Get<ISleepOnOff>().Disable();
                    }
                }
                //After conversion has finished
                else if (e.ProgressPercentage == 2)
                {
                    //Hide process indicator
                    stkWebView.IsVisible = false;
                    loading.IsVisible = false;
                    lblProcess.IsVisible = false;
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        // Stop this item to stay on always while this page is displayed
                        DependencyService.Get<ISleepOnOff>().Enable();
                    }
                }
                else if (e.ProgressPercentage == 4)
                {
                    // Code 4 refreshes the photo counter from photoState, which is read at the
                    // moment the progress message is handled.
                    lblphotoCount.Text = Convert.ToString(photoState);
                }
                else if (e.ProgressPercentage == 5)
                {
                    // Code 5 comes from the close and back handlers while a conversion is running.
                    // It requests cancellation and releases the sleep lock but leaves the popup
                    // open for RunWorkerCompleted to close.
                    backgroundWorker.CancelAsync();
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        // Stop this item to stay on always while this page is displayed
                        DependencyService.Get<ISleepOnOff>().Enable();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        //*** Handling end of background thread ***
        private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs on completion whether the run succeeded, failed or was cancelled. It releases
            // the sleep lock, closes the popup and notifies subscribers of newInvId, which is
            // still 0 if ConvertAddress never ran.
            try
            {
                backgroundWorker.CancelAsync();
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    // Stop this item to stay on always while this page is displayed
                    DependencyService.Get<ISleepOnOff>().Enable();
                }
                // Re-enables Continue in case the popup instance is shown again.
                btnContinue.IsEnabled = true;
                PopupService.ClosePopup();
                // Subscribers receive the new id even when a later copy step returned false.
                isRefresh(this, new EventPara { newInventoryId = newInvId });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it, so the only ways out
        /// are the close controls and the back button.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// While a conversion runs, back asks the worker to stop and the popup closes later in
        /// RunWorkerCompleted; otherwise it only releases the sleep lock.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            if (isSync)
            {
                // Goes through ProgressChanged so cancellation and the sleep-lock release happen
                // on the same path as every other progress code.
                backgroundWorker.ReportProgress(5);
                backgroundWorker.CancelAsync();
            }
            else
            {
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    // Stop this item to stay on always while this page is displayed
                    DependencyService.Get<ISleepOnOff>().Enable();
                }
            }
            // True marks the back press as handled, so the platform does not pop the popup itself.
            return true;
        }

        /// <summary>
        /// Entrance effect: the content snaps to zero scale with a zero-length animation and then
        /// grows back to full size with a bounce over 500 ms.
        /// </summary>
        public async void AnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 000, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Points the loading web view at load.html in each platform's bundled-asset location.
        /// </summary>
        public void bindGIF()
        {
            try
            {
                string filepath = "";

                // Android reads from the APK assets, Windows from the app package, and iOS from
                // App.iOSResourcePath; any other platform leaves the prefix empty.
                if (Device.OS == TargetPlatform.Android)
                {
                    filepath = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    filepath = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    filepath = App.iOSResourcePath;
                }
                loading.Source = new UrlWebViewSource()
                {
                    Url = System.IO.Path.Combine(filepath, "load.html")
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Events

        /// <summary>
        /// Close label: during a conversion it asks the worker to stop and lets completion close
        /// the popup; otherwise it releases the sleep lock and closes straight away.
        /// </summary>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so repeated taps cannot send several cancel requests or close
                // calls.
                lblClosePopup.IsEnabled = false;
                if (isSync)
                {
                    backgroundWorker.ReportProgress(5);
                    backgroundWorker.CancelAsync();
                }
                else
                {
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        // Stop this item to stay on always while this page is displayed
                        DependencyService.Get<ISleepOnOff>().Enable();
                    }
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
        /// Close button: same branching as the close label, but when no conversion is running it
        /// closes without releasing the sleep lock.
        /// </summary>
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Short pulse animation; both awaits finish before the button is disabled and the
                // action runs.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                // Disable button that becomes redundant
                bntClose.IsEnabled = false;
                if (isSync)
                {
                    // The popup stays open here; RunWorkerCompleted closes it once the worker
                    // notices the request or finishes.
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
        /// Starts the conversion. The internet check applies only when a source address is set;
        /// with a null address the worker is started without checking.
        /// </summary>
        async void btnContinue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Set before the animation awaits, so a close or back during the pulse already
                // takes the cancel path.
                isSync = true;
                await btnContinue.ScaleTo(1.1, 100, Easing.Linear);
                await btnContinue.ScaleTo(1, 100, Easing.Linear);
                // Disable button that becomes redundant
                btnContinue.IsEnabled = false;
                if (address != null)
                {
                    // When offline, the button and isSync are restored so the user can retry
                    // later.
                    if (!Common.isInternetConnected(this))
                    {
                        btnContinue.IsEnabled = true;
                        isSync = false;
                        Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    backgroundWorker.RunWorkerAsync();
                }
                else
                {
                    backgroundWorker.RunWorkerAsync();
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
                // Runs after both the normal and the error path; RunWorkerAsync returns at once,
                // so this does not wait for the conversion.
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Local pipeline. It copies the address, property info, inventory rows, rooms and,
        /// depending on the target type, schedule-of-condition rows and actions, then inspection
        /// headers and items. Only ConvertInspItem's result is returned; earlier results are
        /// discarded.
        /// </summary>
        public async Task<bool> ConvertToLocalTable(System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Must run first because it allocates newInvId, which every later step uses as the
                // owner id.
                await ConvertAddress();
                await ConvertPropertyInfo();
                await ConvertInvData(e,address.JobType);
                // Runs after ConvertInvData because room ordering checks how many items were
                // already copied under newInvId.
                await ConvertInvRooms(e);
                // Schedule-of-condition rows are skipped when the target is "Mid Term" or
                // "Inventory"; any other target copies them.
                if (convertReport != "Mid Term" && convertReport != "Inventory")
                {
                    await ConvertSOCData(e);
                    // Actions are copied only when the source job type and the target are both
                    // "Check Out".
                    if (address.JobType == "Check Out" && convertReport == "Check Out")
                    {
                        await ConvertActions(e);
                    }
                }
                // Inspection headers are copied before items, and this pair runs for every target
                // type.
                await ConvertInspItemHeader(e);
                return await ConvertInspItem(e);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertAddress()
        {
            // Allocates the next inventory id and creates the new address record for it from the
            // locally stored source address. It returns the save result, or false when no source
            // address is found or an exception is caught.
            bool isSaved = false;
            try
            {
                //Save new id in idtble

                IdTable lastId = idTableService.GetLastIdTable();

                // Next id is the last counter plus one, or 1 for an empty table; for example a
                // last CounterNumber of 41 gives 42.
                int newID = lastId != null ? (lastId.CounterNumber + 1) : 1;

                IdTable idTbl = new IdTable
                {
                    CounterID = lastId?.CounterID ?? 0,
                    CounterNumber = newID
                };

                // The counter is saved before any rows are copied, so the id stays claimed even if
                // a later step fails.
                idTableService.SaveIdTable(idTbl);

                newInvId = newID;

                //convert address to local
                address address = convertReportService.GetAddresByInvId(this.address.InventoryID);
                // The local address hides the field; the lookup uses this.address.InventoryID. The
                // audit entry records the source id, source job type and current time as
                // day/month/year and a 24-hour clock.
                string activity = address.InventoryID + " - " + address.JobType + " - " + String.Format("{0:dd/MM/yyyy | HH:mm:ss}", DateTime.Now);

                if (address != null)
                {
                    // The copy keeps the location, client and tenant details but takes the target
                    // job type, the new id and a fresh timestamp, with completion, export and
                    // origin fields reset.
                    address log = new address
                    {
                        Addr1 = address.Addr1,
                        Addr2 = address.Addr2,
                        County = address.County,
                        Invoiced = address.Invoiced,
                        Lock = address.Lock,
                        Postcode = address.Postcode,
                        PreparedBy = address.PreparedBy,
                        TenantName = address.TenantName,
                        TownCity = address.TownCity,
                        InventoryID = newInvId,
                        JobType = convertReport,
                        LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        LocalRecord = 0,
                        Completed = false,
                        CompletedDateTime = null,
                        Exported = false,
                        ExportedDateTime = null,
                        origCheckinID = 0,
                        AuditTrail = address.AuditTrail,
                        Client = address.Client,
                        ReportTitle = address.ReportTitle,
                    };

                    // The new entry is appended after a comma, so a trail "A" becomes "A, 57 -
                    // Check In - " followed by the time; an empty trail holds just the entry.
                    if (log.AuditTrail != null)
                    {
                        log.AuditTrail = log.AuditTrail + ", " + activity;
                    }
                    else
                    {
                        log.AuditTrail = activity;
                    }
                    // A null source address leaves isSaved false, and nothing is saved.
                    isSaved = convertReportService.SaveAddress(log);
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertPropertyInfo()
        {
            // Reuses the fetched property info object, only changing its InventoryID to newInvId
            // before saving it, so every other field is carried over unchanged.
            bool isSaved = false;
            try
            {
                //convert property info to local
                propertyinfo propertyinfo = convertReportService.GetpropertyInfoByInvId(this.address.InventoryID);
                if (propertyinfo != null)
                {
                    propertyinfo.InventoryID = newInvId;
                    convertReportService.SavePropertyInfo(propertyinfo);
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertInvData(System.ComponentModel.DoWorkEventArgs e, string convertToReport)
        {
            // Copies inventory rows under newInvId. It returns the result of the last save, true
            // when there is nothing to copy, true on a pending cancel, and false on an exception.
            bool isSaved = false;
            try
            {

                // A pending cancel is reported as success so the caller moves on; the remaining
                // steps check the same flag and stop too.
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                List<invdata> invData = new List<invdata>();
                // All candidate rows are fetched for the source id; the filters below narrow them
                // by owner id and room.
                List<invdata> invDatavalist = convertReportService.GetAllInvDataByInventoryId(this.address.InventoryID);
                if (invDatavalist.Count() > 0)
                {
                    // For "Mid Term" and "Inventory" targets every source room except "Key
                    // Exchange" is kept.
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        invData = invDatavalist.Where(x => x.InventoryID == this.address.InventoryID && x.RoomName != "Key Exchange").ToList();
                    }
                    else
                    {
                        // For other targets the "Alarms" rows of the source id come first,
                        // followed by the non-alarm rows of originInventoryId, so alarms are never
                        // taken from the origin report.
                        List<invdata> allRooms = invDatavalist.Where(x => x.InventoryID == this.address.InventoryID && x.RoomName == "Alarms").ToList();
                        if (allRooms.Count > 0)
                        {
                            invData.AddRange(allRooms);
                        }
                        List<invdata> invDatavaliForConvert = invDatavalist.Where(x => x.InventoryID == this.originInventoryId && x.RoomName != "Alarms").ToList();
                        if (invDatavaliForConvert.Count > 0)
                        {
                            invData.AddRange(invDatavaliForConvert);
                        }
                    }

                }
                else
                {
                    // An empty source list counts as success.
                    isSaved = true;
                }

                if (invData.Count() > 0)
                {
                    for (int invDataA = 0; invDataA < invData.Count(); invDataA++)
                    {
                        invdata invDatas = new invdata
                        {
                            InventoryID = newInvId,
                            RoomName = invData[invDataA].RoomName,
                            RoomLabel = invData[invDataA].RoomLabel,
                            SectionName = invData[invDataA].SectionName,
                            TypeName = invData[invDataA].TypeName,
                            ItemName = invData[invDataA].ItemName,
                            Brand = invData[invDataA].Brand,
                            Qty = invData[invDataA].Qty,
                            Colour = invData[invDataA].Colour,
                            Condition = invData[invDataA].Condition,
                            Notes = invData[invDataA].Notes,
                            AdditionalComments = invData[invDataA].AdditionalComments,
                            DateTimeAdded = invData[invDataA].DateTimeAdded,
                            item_id = invData[invDataA].item_id,
                            OrigCheckinID = 0,
                            IsPortableAppliance = invData[invDataA].IsPortableAppliance,
                        };

                        // convertToReport receives the source report's JobType from
                        // ConvertToLocalTable. OrigCheckinID links back to the source id only when
                        // that id is above 10001, the target is "Check Out" and the source type is
                        // one of the five listed; otherwise it stays 0.
                        if (this.address.InventoryID > 10001 && convertReport == "Check Out")
                        {
                            if (convertToReport == "Check In" || convertToReport == "Inventory"
                                || convertToReport == "Inventory + Check In" || convertToReport == "Schedule of Condition"
                                || convertToReport == "Mid Term")
                            {
                                invDatas.OrigCheckinID = this.address.InventoryID;
                            }
                        }

                        // Each save overwrites isSaved, so only the last row's result is returned.
                        isSaved = convertReportService.SaveInvData(invDatas);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertInvRooms(System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies the room list of originInventoryId under newInvId, shifting each room's order
            // by one except for some outdoor and utility rooms, and skipping rooms the new report
            // already has.
            bool isSaved = false;
            // Used only to count items already copied for a room, which decides the order of the
            // special rooms.
            ReportService reportService = new ReportService();
            try
            {

                // A pending cancel returns true so the caller continues to the next step, which
                // checks the same flag.
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                // Rooms are read for originInventoryId, then kept only where InventoryID equals
                // that id.
                List<invrooms> invData = convertReportService.GetAllInvRoomsbyByInvId(originInventoryId);
                if (invData.Count() > 0)
                {
                    // For "Mid Term" and "Inventory" targets the "Key Exchange" room is dropped;
                    // any other target keeps all rooms.
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        invData = invData.Where(x => x.InventoryID == this.originInventoryId && x.RoomName != "Key Exchange").ToList();
                    }
                    else
                    {
                        invData = invData.Where(x => x.InventoryID == this.originInventoryId).ToList();
                    }
                }
                else
                {
                    isSaved = true;
                }

                if (invData.Count() > 0)
                {
                    for (int invDataA = 0; invDataA < invData.Count(); invDataA++)
                    {

                        invrooms invDatas = new invrooms
                        {
                            InventoryID = newInvId,
                            RoomLabel = invData[invDataA].RoomLabel,
                            RoomName = invData[invDataA].RoomName,
                            RoomOrder = invData[invDataA].RoomOrder
                        };
                        // Most rooms move down one place: order 3 becomes 4 and order 0 becomes 1.
                        // Rooms at order 0 named Front of Property, Rear of Property, Meter
                        // Cupboard or Key Exchange stay at 0 unless items were already copied for
                        // them.
                        if (invData[invDataA].RoomOrder == 0)
                        {
                            if (invData[invDataA].RoomName != "Front of Property" && invData[invDataA].RoomName != "Rear of Property" && invData[invDataA].RoomName != "Meter Cupboard" && invData[invDataA].RoomName != "Key Exchange")
                            {
                                invDatas.RoomOrder = invData[invDataA].RoomOrder + 1;
                            }
                            else
                            {
                                // Counts items stored under newInvId for this room label, so it
                                // depends on ConvertInvData having already run; with one or more
                                // items the room moves to 1.
                                int cnt = reportService.GetItemCountByInvData(newInvId, invData[invDataA].RoomLabel);
                                if (cnt > 0)
                                {
                                    invDatas.RoomOrder = invData[invDataA].RoomOrder + 1;
                                }
                                else
                                {
                                    invDatas.RoomOrder = invData[invDataA].RoomOrder;
                                }
                            }
                        }
                        else
                        {
                            invDatas.RoomOrder = invData[invDataA].RoomOrder + 1;
                        }

                        // A room with the same label and name under the new id is skipped, so
                        // rerunning this step does not duplicate rooms.
                        if (roomService.isExistInvRooms(newInvId, invDatas.RoomLabel, invDatas.RoomName) == false)
                        {
                            if (roomService.isExistRoomsOrder(newInvId, invDatas.RoomOrder) == false)
                            {
                                convertReportService.SaveInvRooms(invDatas);
                            }
                            else
                            {
                                // When the order is taken the room is moved one further and saved
                                // without checking again; order 4 taken gives 5 even if 5 is also
                                // in use.
                                invDatas.RoomOrder = invDatas.RoomOrder + 1;
                                convertReportService.SaveInvRooms(invDatas);
                            }
                        }

                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return isSaved;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertSOCData(System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies every schedule-of-condition row of originInventoryId under newInvId with its
            // item, comment and position. It returns true when there are none or on a pending
            // cancel.
            bool isSaved = false;
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                // Unlike the inventory rows, these rows are not filtered by room or target type
                // here; the caller decides whether this step runs.
                List<socdata> socData = convertReportService.GetAllSocDataByInvId(this.originInventoryId);
                if (socData.Count() > 0)
                {

                    for (int socDataA = 0; socDataA < socData.Count(); socDataA++)
                    {
                        socdata socDatas = new socdata
                        {
                            InventoryID = newInvId,
                            SOCitem = socData[socDataA].SOCitem,
                            SOCcomment = socData[socDataA].SOCcomment,
                            ItemPosition = socData[socDataA].ItemPosition
                        };
                        convertReportService.SaveSocData(socDatas);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertActions(System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies every action of originInventoryId under newInvId with its type, comment and
            // item id. The result is true when there are none or on a pending cancel.
            bool isSaved = false;
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                List<Actions> action = convertReportService.GetAllActions(this.originInventoryId);
                if (action.Count() > 0)
                {

                    for (int socDataA = 0; socDataA < action.Count(); socDataA++)
                    {
                        Actions actions = new Actions
                        {
                            InventoryID = newInvId,
                            ActionType = action[socDataA].ActionType,
                            Comments = action[socDataA].Comments,
                            ItemID = action[socDataA].ItemID
                        };
                        convertReportService.SaveAction(actions);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertInspItemHeader(System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies the inspection item headers of originInventoryId under newInvId, keeping
            // template, category and position details, so the items copied next fall under the
            // same structure.
            bool isSaved = false;
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                List<InspectionItemHeader> insHeader = convertReportService.GetAllInspItemHeader(this.originInventoryId);
                if (insHeader.Count() > 0)
                {
                    for (int insHeaderA = 0; insHeaderA < insHeader.Count(); insHeaderA++)
                    {
                        // ReportID, not InventoryID, links a header to its report, and it is set
                        // to the new id.
                        InspectionItemHeader SOCHeader = new InspectionItemHeader
                        {
                            ReportID = newInvId,
                            ItemName = insHeader[insHeaderA].ItemName,
                            SubText = insHeader[insHeaderA].SubText,
                            TemplateTypeNumber = insHeader[insHeaderA].TemplateTypeNumber,
                            InspectionCategoryID = insHeader[insHeaderA].InspectionCategoryID,
                            InspectionCategoryName = insHeader[insHeaderA].InspectionCategoryName,
                            ItemPosition = insHeader[insHeaderA].ItemPosition,
                            ItemID = insHeader[insHeaderA].ItemID,
                            FieldCount = insHeader[insHeaderA].FieldCount,
                            InspectionSectionPosition = insHeader[insHeaderA].InspectionSectionPosition,
                        };

                        // Only the last header's save result survives in isSaved.
                        isSaved = convertReportService.SaveInspItemHeader(SOCHeader);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// convert to local report
        /// </summary>
        public async Task<bool> ConvertInspItem(System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies the inspection fields of originInventoryId under newInvId with their type,
            // name, guidance and options, keeping the template but none of the answers.
            bool isSaved = false;
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                List<InspectionItem> inspItems = convertReportService.GetAllInspItemsByReportId(this.originInventoryId);
                if (inspItems.Count() > 0)
                {
                    for (int inspItemA = 0; inspItemA < inspItems.Count(); inspItemA++)
                    {
                        InspectionItem inspItem = new InspectionItem
                        {
                            ReportID = newInvId,
                            ItemID = inspItems[inspItemA].ItemID,
                            FieldType = inspItems[inspItemA].FieldType,
                            FieldName = inspItems[inspItemA].FieldName,
                            GuidanceNotes = inspItems[inspItemA].GuidanceNotes,
                            FieldOptions = inspItems[inspItemA].FieldOptions,
                        };
                        // Answers are cleared so the new report starts with every field blank,
                        // whatever the source report held.
                        inspItem.FieldAnswer = "";
                        isSaved = convertReportService.SaveInspItem(inspItem);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }


        public async Task<bool> ConvertToOnlineTable(System.ComponentModel.DoWorkEventArgs e)
        {
            // Server pipeline. It downloads the source report, builds the address and property
            // info from the download and copies only its alarm rows, then copies rooms,
            // schedule-of-condition rows, actions and inspection data from the local store as the
            // local pipeline does.
            bool isSaved = false;
            try
            {
                // Result blocks the worker thread until the download completes.
                Domain.Server.Response response = Common.addressAPI.GetInventoryDownload(address.InventoryID).Result;
                if (response.IsSucess)
                {
                    // A Value of another type yields null, and then no address or property info is
                    // created.
                    Domain.Server.InventoryDownloadBase inventory = response.Value as Domain.Server.InventoryDownloadBase;
                    if (inventory != null)
                    {
                        // Allocates newInvId before any rows are copied; property info then uses
                        // that id.
                        isSaved = ConvertAddress(inventory.AddressData).Result;
                        isSaved = ConvertPropertyInfo(inventory.PropertyInfo).Result;
                    }
                    if (inventory.InvDatas != null)
                    {
                        List<Domain.Server.InvData> logs = new List<Domain.Server.InvData>();
                        // Only rows whose section is "CM Alarm" or "Smoke Alarm" are copied from
                        // the download; all other downloaded rows are left out.
                        List<Domain.Server.InvData> allRooms = inventory.InvDatas.Where(x => x.SectionName == "CM Alarm" || x.SectionName == "Smoke Alarm").ToList();
                        if (allRooms.Count > 0)
                        {
                            logs.AddRange(allRooms);
                        }
                        isSaved = ConvertInvData(logs, e).Result;
                    }
                    // From here on the same local copy steps run, keyed by originInventoryId and
                    // subject to the same target-type conditions.
                    isSaved = await ConvertInvRooms(e);
                    if (convertReport != "Mid Term" && convertReport != "Inventory")
                    {
                        isSaved = await ConvertSOCData(e);
                        if (address.JobType == "Check Out" && convertReport == "Check Out")
                        {
                            isSaved = await ConvertActions(e);
                        }
                    }
                    isSaved = await ConvertInspItemHeader(e);
                    // Each step overwrites isSaved, so the method returns the inspection items'
                    // result.
                    isSaved = await ConvertInspItem(e);
                }
                else
                {
                    // A failed download only shows the server's message; nothing is copied and
                    // false is returned.
                    Common.DisplayErrorMessage(response.ErrorMessage);
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        public async Task<bool> ConvertAddress(Domain.Server.AddressData addressData)
        {
            // Same as the local ConvertAddress, but the new address record is filled from the
            // server's address data instead of a local lookup.
            bool isSaved = false;
            try
            {
                //Save new id in idtble
                IdTable lastId = idTableService.GetLastIdTable();
                int newID = lastId != null ? (lastId.CounterNumber + 1) : 1;
                IdTable idTbl = new IdTable
                {
                    CounterID = lastId?.CounterID ?? 0,
                    CounterNumber = newID
                };
                idTableService.SaveIdTable(idTbl);
                newInvId = newID;


                // The audit entry uses the server's InventoryId and JobType for the source report.
                string activity = addressData.InventoryId + " - " + addressData.JobType + " - " + String.Format("{0:dd/MM/yyyy | HH:mm:ss}", DateTime.Now);
                if (addressData != null)
                {
                    // Fields that are not copied are reset exactly as in the local overload, so
                    // both pipelines produce the same shape of address record.
                    address log = new address
                    {
                        Addr1 = addressData.Addr1,
                        Addr2 = addressData.Addr2,
                        County = addressData.County,
                        Invoiced = addressData.Invoiced,
                        Lock = addressData.Lock,
                        Postcode = addressData.Postcode,
                        PreparedBy = addressData.PreparedBy,
                        TenantName = addressData.TenantName,
                        TownCity = addressData.TownCity,
                        InventoryID = newInvId,
                        JobType = convertReport,
                        LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        LocalRecord = 0,
                        Completed = false,
                        CompletedDateTime = null,
                        Exported = false,
                        ExportedDateTime = null,
                        origCheckinID = 0,
                        Client = addressData.Client,
                        AuditTrail = addressData.AuditTrail,
                        ReportTitle = addressData.ReportTitle,
                    };
                    if (log.AuditTrail != null)
                    {
                        log.AuditTrail = log.AuditTrail + ", " + activity;
                    }
                    else
                    {
                        log.AuditTrail = activity;
                    }
                    isSaved = convertReportService.SaveAddress(log);
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        public async Task<bool> ConvertInvData(List<Domain.Server.InvData> invDatas, System.ComponentModel.DoWorkEventArgs e)
        {
            // Copies the downloaded rows passed in, already limited to alarms by the caller, under
            // newInvId. It returns the last save's result, or true when nothing is copied or on a
            // pending cancel.
            bool isSaved = false;
            try
            {
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return true;
                }
                if (invDatas.Count() > 0)
                {
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        // The "Key Exchange" rule for "Mid Term" and "Inventory" targets matches
                        // the local overload.
                        invDatas = invDatas.Where(x => x.RoomName != "Key Exchange").ToList();
                    }
                }
                else
                {
                    isSaved = true;
                }
                if (invDatas.Count() > 0)
                {
                    for (int invDataA = 0; invDataA < invDatas.Count(); invDataA++)
                    {
                        // Nullable server fields fall back to defaults: Qty and ItemId to 0 and
                        // IsPortableAppliance to false. DateTimeAdded is rewritten in the local
                        // "yyyy-MM-dd HH:mm:ss.ffffff" text form. OrigCheckinID is always 0 in
                        // this pipeline.
                        invdata invData = new invdata
                        {
                            InventoryID = newInvId,
                            RoomName = invDatas[invDataA].RoomName,
                            RoomLabel = invDatas[invDataA].RoomLabel,
                            SectionName = invDatas[invDataA].SectionName,
                            TypeName = invDatas[invDataA].TypeName,
                            ItemName = invDatas[invDataA].ItemName,
                            Brand = invDatas[invDataA].Brand,
                            Qty = invDatas[invDataA].Qty.GetValueOrDefault(),
                            Colour = invDatas[invDataA].Colour,
                            Condition = invDatas[invDataA].Condition,
                            Notes = invDatas[invDataA].Notes,
                            AdditionalComments = invDatas[invDataA].AdditionalComments,
                            DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(invDatas[invDataA].DateTimeAdded, new System.Globalization.CultureInfo("en-GB"))),
                            item_id = invDatas[invDataA].ItemId.GetValueOrDefault(),
                            OrigCheckinID = 0,
                            IsPortableAppliance = invDatas[invDataA].IsPortableAppliance.GetValueOrDefault()
                        };
                        isSaved = convertReportService.SaveInvData(invData);
                    }
                }
                else
                {
                    isSaved = true;
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        public async Task<bool> ConvertPropertyInfo(Domain.Server.PropertyInfo propertyInfo)
        {
            // Builds a new local property info record for newInvId from the downloaded one. A null
            // download returns false without saving.
            bool isSaved = false;
            try
            {
                if (propertyInfo != null)
                {
                    propertyinfo log = new propertyinfo
                    {
                        InventoryID = newInvId,
                        Furnished = propertyInfo.Furnished,
                        GeneralNotes = propertyInfo.GeneralNotes,
                        Landlord = propertyInfo.Landlord,
                        Occupied = propertyInfo.Occupied,
                        PropertyType1 = propertyInfo.PropertyType1,
                        PropertyType2 = propertyInfo.PropertyType2,
                        Recommendations = propertyInfo.Recommendations,
                        TenantPresent = propertyInfo.TenantPresent
                    };
                    isSaved = convertReportService.SavePropertyInfo(log);
                }
                return isSaved;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps a local inventory row to the server shape. It carries d_id as Id and parses the
        /// stored DateTimeAdded text with the device culture.
        /// </summary>
        public Domain.Server.InvData MapInvDataToServer(invdata mInvData)
        {
            return new Domain.Server.InvData()
            {
                Id = mInvData.d_id,
                InventoryId = mInvData.InventoryID,
                ItemId = mInvData.item_id,
                AdditionalComments = mInvData.AdditionalComments,
                Brand = mInvData.Brand,
                Colour = mInvData.Colour,
                Condition = mInvData.Condition,
                DateTimeAdded = Convert.ToDateTime(mInvData.DateTimeAdded),
                TypeName = mInvData.TypeName,
                ItemName = mInvData.ItemName,
                Notes = mInvData.Notes,
                SectionName = mInvData.SectionName,
                RoomName = mInvData.RoomName,
                RoomLabel = mInvData.RoomLabel,
                Qty = mInvData.Qty,
                OrigCheckinId = mInvData.OrigCheckinID,
                IsPortableAppliance = mInvData.IsPortableAppliance
            };
        }
        #endregion

        /// <summary>
        /// Dispose only forces a full blocking collection of every generation; the worker and
        /// services are not released here.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }

}
