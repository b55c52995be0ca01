/*
 * Shows a popup that downloads one inventory from the server into local storage on a
 * BackgroundWorker thread and displays its progress. OnAppearing starts the worker through
 * BindData. DoWork checks connectivity and cancellation, then GetInventoryDownload fetches the
 * inventory, and SaveDownloadReport writes the address, additional questions, actions, property
 * info, items, rooms, inspection data and SOC rows before fetching the photos one at a time. The
 * worker reaches the UI only through ReportProgress, whose value is a state code that
 * BackgroundWorker_ProgressChanged turns into label updates, sleep control and closing the popup.
 * The worker and the UI handlers share photoCount, photoState, progressIncremental and
 * messageResult.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TheInventoryManager.Views.Popup.ProgressPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadProgressPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
		#region - Instance -
		/// <summary>
		/// Created in the constructor. Nothing in this class calls it.
		/// </summary>
		public SearchReportService SearchReportService;
        /// <summary>
        /// Does every local save in SaveDownloadReport and UpdateAlarmTypeOnConvert, so it must
        /// exist before the worker starts.
        /// </summary>
        public ConvertReportService convertReportService;
        /// <summary>
        /// Answers the room-order lookups used while saving rooms, in particular whether a given
        /// order number is already taken for the report.
        /// </summary>
        RoomService roomService = new RoomService();
        /// <summary>
        /// Set by SaveDownloadReport to the photo count divided by 100, so 40 photos give 0.4. The
        /// code 2 handler then overwrites it with 0.5 and 1 while it animates the bar.
        /// </summary>
        double progressIncremental;
        /// <summary>
        /// Photo total kept as text because it is only pasted into lblTotal when code 1 is handled.
        /// </summary>
        string photoCount = "0";
        /// <summary>
        /// Number of photos saved so far. The worker raises it after it posts code 2, and the
        /// handler reads the field when it runs on the UI thread, so the label shows the count held
        /// at that moment.
        /// </summary>
        int photoState = 0;
        /// <summary>
        /// Runs the whole download off the UI thread. Its ReportProgress calls are the only way the
        /// download signals the page.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Text shown by the code 4 and code 5 handlers when it is not blank. It holds a
        /// connection-failure message, a server error message or an exception message.
        /// </summary>
        public string messageResult = string.Empty;
        readonly ReportService reportService = new ReportService();
        /// <summary>
        /// Identifies the inventory to download. It is passed to the API call and to
        /// GetInventoryDownload.
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Checked only in OnAppearing. A value of zero or less stops the download before it
        /// starts.
        /// </summary>
        int accountNo;
        /// <summary>
        /// These flags and section names are set only by UpdateAlarmTypeOnConvert, one per alarm
        /// type.
        /// </summary>
        public bool IsUpdateSmokeType = false;
        public bool IsUpdateCMType = false;
        /// <summary>
        /// Shared counter that numbers the alarm sections. It persists across calls for the life of
        /// the page and is never reset.
        /// </summary>
        public int alarmCounter = 0;
        public string smokeAlarmSection = string.Empty;
        public string cmAlarmSection = string.Empty;

        #endregion

        #region - Event Callers -

        /// <summary>
        /// Raised when the popup closes on the back button, the close label or success. The sender
        /// is a boxed bool: true for back and success, false for the close label. A failure (code
        /// 5) does not raise it.
        /// </summary>
        public event EventHandler isRefresh;

        #endregion

        public DownloadProgressPopupPage(int inventoryId, int accountNo)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.accountNo = accountNo;
            // Both flags below are required. ReportProgress throws InvalidOperationException
            // unless WorkerReportsProgress is true, and CancelAsync throws unless
            // WorkerSupportsCancellation is true.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            SearchReportService = new SearchReportService();
            convertReportService = new ConvertReportService();
        }

		#region - Override -

		protected override void OnAppearing()
        {
            base.OnAppearing();
            // The loading animation is set up before the account check, so it shows even when the
            // download does not start.
            bindGIF();
            // Without an account number the error is shown and the worker never runs, so the popup
            // stays open until the user closes it.
            if (accountNo <= 0)
            {
                Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                return;
            }
            BindData();
        }
        /// <summary>
        /// Returning false keeps a tap outside the popup from closing it, so the download can only
        /// be left through the back button, the close label or the cancel button.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // CancelAsync only sets CancellationPending. The worker stops at its next check, which
            // may come after the photo request in flight has finished.
            backgroundWorker.CancelAsync();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            PopupNavigation.Instance.PopAsync();
            // Returning true below marks the back press as handled, so the popup closes only
            // through the PopAsync call above, and the opener is told to refresh.
            isRefresh.Invoke(true, EventArgs.Empty);
            return true;
        }

		#endregion

		#region - Methods -

		public void bindGIF()
        {
            try
            {
                string basePatch = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    basePatch = "file:///android_asset/"; //full path // full path
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    basePatch = "ms-appx-web:///"; //full path // full path
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    basePatch = App.iOSResourcePath; //full path // full path

                }
                // The loading animation is an HTML page shown in the WebView named loading, not an
                // image control.
                loading.Source = new UrlWebViewSource
                {
                    Url = Path.Combine(basePatch, "load.html") //file name
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void BindData()
        {
            try
            {
                lblProcess.Text = "Downloading data...";
                // The three handlers are attached each time BindData runs. The constructor
                // attaches none, so the worker does nothing until this method is called.
                backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted come
                // back on the UI thread because the worker is started from OnAppearing.
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            // Cancels and closes without re-enabling sleep. That happens in
            // BackgroundWorker_RunWorkerCompleted once the worker ends.
            backgroundWorker.CancelAsync();
            PopupNavigation.Instance.PopAsync();
            isRefresh.Invoke(false, EventArgs.Empty);
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Lets the device sleep again, undoing the Disable done when code 0 is handled.
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    Xamarin.Forms.DependencyService.Get<ISleepOnOff>().Enable();
                }

                // Cancel works by posting the failure code 5. Its handler calls CancelAsync and
                // closes the popup, and the worker then stops at its next CancellationPending
                // check.
                backgroundWorker.ReportProgress(5);
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void AnnimationIn()
        {
            try
            {
                // Snaps the content to scale 0 with zero duration, then grows it to full size over
                // 500 ms with a bounce. The first await is needed so the second starts from zero.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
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
                // Runs after every ending of DoWork: success, failure, cancel, or an early return.
                // This makes it the common place to re-enable sleep.
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                {
                    Xamarin.Forms.DependencyService.Get<ISleepOnOff>().Enable();
                }
                backgroundWorker.CancelAsync();
                // Restores the normal request timeout after SaveDownloadReport lowered it to 1 for
                // photos. This also covers the early returns inside the photo loop, where the
                // timeout is left at 1.
                App.RequestTimeOut = 20;
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage is used as a state code, not a percentage. Code 0 is posted
                // twice before any server data is fetched, once by DoWork and once by
                // GetInventoryDownload. Both times it ticks chkData and keeps the device awake.
                if (e.ProgressPercentage == 0) //Indicate that inventory is saved into local
                {
                    chkData.IsChecked = true;

                    //Prevent the device from sleeping
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                    {
                        Xamarin.Forms.DependencyService.Get<ISleepOnOff>().Disable();
                    }
                }
                else if (e.ProgressPercentage == 1) //Indicate that inventory photo count
                {
                    // photoCount was set on the worker thread before code 1 was posted, so it
                    // already holds the real total here.
                    lblTotal.Text = string.Format(" out of {0} (Photos)", photoCount);
                    chkPhotos.IsChecked = true;
                    lblProcess.Text = "Downloading photos..";
                }
                else if (e.ProgressPercentage == 2) //Indicate that inventory photo saved
                {
                    lblphotoCount.Text = Convert.ToString(photoState);
                    // Sets the bar to 0.5, then after one second adds 1 to it, then after another
                    // 1.5 seconds resets it to 0. The handler is async void, so the worker keeps
                    // running and more code 2 reports can overlap this animation.
                    proggress.Progress = progressIncremental = 0.5;
                    await Task.Delay(1000);
                    proggress.Progress += progressIncremental = 1;
                    await Task.Delay(1500);
                    proggress.Progress = 0;
                }
                else if (e.ProgressPercentage == 3)
                {
                    lblProcess.Text = ResourceMessage.processing;
                }
                else if (e.ProgressPercentage == 4) //Indicate process done
                {
                    if (!string.IsNullOrWhiteSpace(messageResult))
                    {
                        Common.DisplayInfoMessage(messageResult);
                    }
                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    isRefresh.Invoke(true, EventArgs.Empty);
                    PopupNavigation.Instance.PopAsync();
                }
                else if (e.ProgressPercentage == 5) //Indicate process failed
                {
                    if (!string.IsNullOrWhiteSpace(messageResult))
                    {
                        Common.DisplayInfoMessage(messageResult);
                    }
                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    PopupNavigation.Instance.PopAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int state = 0;
                // A missing connection ends the work with code 5 and the connection-failure
                // message before anything is downloaded.
                if (!Common.isInternetConnected(this))
                {
                    messageResult = ResourceMessage.connectionFail;
                    state = 5;
                    backgroundWorker.ReportProgress(state);
                    return;
                }
                // Honours a cancel that arrived before the download began. Setting e.Cancel marks
                // the worker result as cancelled.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                backgroundWorker.ReportProgress(state); // to reset progress
                // Runs the whole download synchronously on this worker thread. Cancellation and
                // failures are handled inside it.
                GetInventoryDownload(inventoryId, accountNo, e);
            }
            catch (Exception ex)
            {
                // An exception that escapes to here is only logged. No code 5 is posted, so the
                // popup gets no failure signal from this path.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
        }

        public void GetInventoryDownload(int inventoryId, int accountNo, DoWorkEventArgs e)
        {
            try
            {
                int state = 0;
                backgroundWorker.ReportProgress(state); // to reset progress
                // Blocks the worker thread on the async API call with .Result, so the calls that
                // follow run strictly in order. A faulted task throws here, is caught below, and
                // posts code 5.
                var data = Common.addressAPI.GetInventoryDownload(inventoryId).Result;
                if (data.IsSucess)
                {
                    // The server payload comes back as an object and is cast with "as". A value of
                    // any other type becomes null and makes SaveDownloadReport throw, which it
                    // catches and reports as code 5.
                    var _inventoryDownloadBase = data.Value as TheInventoryManager.Domain.Server.InventoryDownloadBase;
                    // The bool returned by SaveDownloadReport is not used here. Success or failure
                    // reaches the page only through the codes it posts.
                    SaveDownloadReport(_inventoryDownloadBase, e);
                }
                else
                {
                    messageResult = data.ErrorMessage;
                    backgroundWorker.ReportProgress(5);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
                backgroundWorker.ReportProgress(5);
            }
        }

        public bool SaveDownloadReport(TheInventoryManager.Domain.Server.InventoryDownloadBase inventoryDownloadBase, DoWorkEventArgs e)
        {
            // isDownloaded is overwritten by each save call, so on the normal path the method
            // returns the result of the last save made. The caller does not read it.
            bool isDownloaded = false;
            int reportId = 0;
            int state = 0;
            try
            {
                // reportId is set only inside this block. With no address data it stays 0, and
                // later only the additional questions can be saved. No code 4 or 5 is posted in
                // that case, so the popup stays open.
                if (inventoryDownloadBase.AddressData != null)
                {

                    address address = new address
                    {
                        InventoryID = inventoryDownloadBase.AddressData.InventoryId,
                        Addr1 = inventoryDownloadBase.AddressData.Addr1,
                        Addr2 = inventoryDownloadBase.AddressData.Addr2,
                        AuditTrail = inventoryDownloadBase.AddressData.AuditTrail,
                        Completed = inventoryDownloadBase.AddressData.Completed,
                        County = inventoryDownloadBase.AddressData.County,
                        Exported = inventoryDownloadBase.AddressData.Exported,
                        Invoiced = inventoryDownloadBase.AddressData.Invoiced,
                        JobType = inventoryDownloadBase.AddressData.JobType,
                        Lock = inventoryDownloadBase.AddressData.Lock,
                        origCheckinID = 0,
                        Postcode = inventoryDownloadBase.AddressData.Postcode,
                        PreparedBy = inventoryDownloadBase.AddressData.PreparedBy,
                        TenantName = inventoryDownloadBase.AddressData.TenantName,
                        TownCity = inventoryDownloadBase.AddressData.TownCity,
                        Client = inventoryDownloadBase.AddressData.Client,
                        ReportTitle = inventoryDownloadBase.AddressData.ReportTitle,
                    };

                    // Each optional timestamp is stored as text in the pattern yyyy-MM-dd
                    // HH:mm:ss.ffffff: 24-hour time with six fractional digits. The field is left
                    // unset when the server sent no value.
                    if (inventoryDownloadBase.AddressData.LocalCreatedDateTime.HasValue)
                    {
                        address.LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.LocalCreatedDateTime, new System.Globalization.CultureInfo("en-GB")));
                    }

                    if (inventoryDownloadBase.AddressData.CompletedDateTime.HasValue)
                    {
                        address.CompletedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.CompletedDateTime, new System.Globalization.CultureInfo("en-GB")));
                    }

                    if (inventoryDownloadBase.AddressData.ExportedDateTime.HasValue)
                    {
                        address.ExportedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.ExportedDateTime, new System.Globalization.CultureInfo("en-GB")));
                    }

                    convertReportService.SaveAddressData(address);
                    // All child rows below use this server inventory id as their InventoryID, not
                    // the inventoryId passed to the page.
                    reportId = inventoryDownloadBase.AddressData.InventoryId;

                }

                // The additional questions are saved on their own id check, independent of
                // reportId, so they can be stored even when no address was sent.
                if (inventoryDownloadBase.InvAdditionalQuestion != null && inventoryDownloadBase.InvAdditionalQuestion.InventoryID > 0)
                {
                    var serverData = inventoryDownloadBase.InvAdditionalQuestion;

                    var localData = new TheInventoryManager.Domain.Database.InvAdditionalQuestions
                    {
                        InventoryID = serverData.InventoryID,
                        EvidenceofPets = serverData.EvidenceofPets,
                        Evidenceofsmoking = serverData.Evidenceofsmoking,
                        Evidenceofunauthorisedtenants = serverData.Evidenceofunauthorisedtenants,
                        LocationFuseBox = serverData.LocationFuseBox,
                        LocationWaterMeter = serverData.LocationWaterMeter,
                        LocationStopTap = serverData.LocationStopTap,
                        //Create Report Additional Questions
                        GasCertChecked = serverData.GasCertChecked,
                        GasCertExpiryDate = serverData.GasCertExpiryDate,
                        EICRCertChecked = serverData.EICRCertChecked,
                        EICRCertExpiryDate = serverData.EICRCertExpiryDate,
                        PATCertChecked = serverData.PATCertChecked,
                        PATCertExpiryDate = serverData.PATCertExpiryDate,
                    };
                    reportService.SaveAdditionalQuestion(localData);

                }

                if (reportId > 0)
                {
                    // ActionsList, InvDatas, InvRooms and the other collections are dereferenced
                    // without null checks. A null list from the server throws, and the outer catch
                    // then logs it and reports failure.
                    if (inventoryDownloadBase.ActionsList.Count > 0)
                    {
                        foreach (var action in inventoryDownloadBase.ActionsList)
                        {
                            Actions actionRes = new Actions
                            {
                                InventoryID = reportId,
                                ActionType = action.ActionType,
                                Comments = action.Comments,
                                ItemID = action.ItemId
                            };
                            isDownloaded = convertReportService.SaveActionData(actionRes);
                        }
                    }

                    if (inventoryDownloadBase.PropertyInfo != null)
                    {
                        propertyinfo propertyInfo = new propertyinfo
                        {
                            InventoryID = reportId,
                            Furnished = inventoryDownloadBase.PropertyInfo.Furnished,
                            GeneralNotes = inventoryDownloadBase.PropertyInfo.GeneralNotes,
                            Landlord = inventoryDownloadBase.PropertyInfo.Landlord,
                            Occupied = inventoryDownloadBase.PropertyInfo.Occupied,
                            PropertyType1 = inventoryDownloadBase.PropertyInfo.PropertyType1,
                            PropertyType2 = inventoryDownloadBase.PropertyInfo.PropertyType2,
                            Recommendations = inventoryDownloadBase.PropertyInfo.Recommendations,
                            TenantPresent = inventoryDownloadBase.PropertyInfo.TenantPresent
                        };
                        isDownloaded = convertReportService.SavePropertyInfo(propertyInfo);
                    }

                    // The item rows are sorted by ItemId before saving, with null ids first, so
                    // rows are inserted in item order. They must be saved before the rooms,
                    // because the room-order logic below counts saved items by room label.
                    if (inventoryDownloadBase.InvDatas.Count() > 0)
                    {
                        inventoryDownloadBase.InvDatas = inventoryDownloadBase.InvDatas
                        .OrderBy(x => x.ItemId).ToList<TheInventoryManager.Domain.Server.InvData>();

                        foreach (var invData in inventoryDownloadBase.InvDatas.ToList())
                        {
                            invdata invdata = new invdata
                            {
                                InventoryID = reportId,
                                AdditionalComments = invData.AdditionalComments,
                                Brand = invData.Brand,
                                Colour = invData.Colour,
                                Condition = invData.Condition,
                                ItemName = invData.ItemName,
                                item_id = invData.ItemId ?? 0,
                                RoomLabel = invData.RoomLabel,
                                Notes = invData.Notes,
                                Qty = invData.Qty ?? 0,
                                OrigCheckinID = invData.OrigCheckinId ?? 0,
                                RoomName = invData.RoomName,
                                SectionName = invData.SectionName,
                                TypeName = invData.TypeName
                            };

                            if (invData.DateTimeAdded.HasValue)
                            {
                                invdata.DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(invData.DateTimeAdded, new System.Globalization.CultureInfo("en-GB")));
                            }

                            isDownloaded = convertReportService.SaveInvData(invdata);
                        }
                    }

                    if (inventoryDownloadBase.InvRooms.Count() > 0)
                    {
                        foreach (var invRoom in inventoryDownloadBase.InvRooms.ToList())
                        {
                            int? lastRoomCountByName = roomService.GetLastCountByRoomName(reportId, invRoom.RoomName);
                            int? lastRoomOrderByInvId = roomService.GetLastRoomOrderByInvId(reportId);

                            invrooms invrooms = new invrooms
                            {
                                InventoryID = reportId,
                                RoomLabel = invRoom.RoomLabel,
                                RoomName = invRoom.RoomName
                            };

                            // The room order from the server is shifted up by one for ordinary
                            // rooms, so 0 becomes 1 and 3 becomes 4. The four named special rooms
                            // get the same +1 only when saved items exist under their label.
                            // Otherwise they end up at order 0 in both branches. For example,
                            // "Meter Cupboard" with order 5 becomes 6 if it has items, and 0 if it
                            // has none.
                            if(invRoom.RoomOrder == 0)
                            {
                                if(invRoom.RoomName != "Front of Property" && 
                                    invRoom.RoomName != "Rear of Property" &&
                                    invRoom.RoomName != "Meter Cupboard" && 
                                    invRoom.RoomName != "Key Exchange")
                                {
                                    invrooms.RoomOrder = invRoom.RoomOrder + 1;
                                }
                                else
                                {
                                    //Check item by invid && r_label
                                    if(reportService.GetItemCountByInvData(reportId, invRoom.RoomLabel) > 0)
                                    {
                                        invrooms.RoomOrder = invRoom.RoomOrder + 1;
                                    }
                                    else
                                    {
                                        invrooms.RoomOrder = invRoom.RoomOrder;
                                    }
                                }
                            }
                            else
                            {
                                if (invRoom.RoomName != "Front of Property" &&
                                    invRoom.RoomName != "Rear of Property" &&
                                    invRoom.RoomName != "Meter Cupboard" &&
                                    invRoom.RoomName != "Key Exchange")
                                {
                                    invrooms.RoomOrder = invRoom.RoomOrder + 1;
                                }
                                else
                                {
                                    //Check item by invid && r_label
                                    if (reportService.GetItemCountByInvData(reportId, invRoom.RoomLabel) > 0)
                                    {
                                        invrooms.RoomOrder = invRoom.RoomOrder + 1;
                                    }
                                    else
                                    {
                                        invrooms.RoomOrder = 0;
                                    }
                                }
                            }                            

                            // If the computed order is already used by a local room for this
                            // report, it is bumped by one. The new value is not checked again, so
                            // it is saved even if that order is taken too.
                            if (!roomService.isExistRoomsOrder(reportId, invrooms.RoomOrder))
                            {
                                isDownloaded = convertReportService.SaveInvRooms(invrooms);
                            }
                            else
                            {
                                invrooms.RoomOrder = invrooms.RoomOrder + 1;
                                isDownloaded = convertReportService.SaveInvRooms(invrooms);
                            }                       
                        }
                    }

                    if (inventoryDownloadBase.InspectionItemHeaders.Count() > 0)
                    {
                        foreach (var invItemHeader in inventoryDownloadBase.InspectionItemHeaders.ToList())
                        {
                            // Inspection headers and items are keyed by ReportID rather than
                            // InventoryID, but they receive the same reportId value.
                            InspectionItemHeader inspHeader = new InspectionItemHeader
                            {
                                ReportID = reportId,
                                FieldCount = invItemHeader.FieldCount,
                                InspectionCategoryID = invItemHeader.InspectionCategoryId,
                                InspectionCategoryName = invItemHeader.InspectionCategoryName,
                                InspectionSectionPosition = invItemHeader.InspectionSectionPosition,
                                ItemID = invItemHeader.ItemId,
                                ItemName = invItemHeader.ItemName,
                                ItemPosition = invItemHeader.ItemPosition,
                                SubText = invItemHeader.SubText,
                                TemplateTypeNumber = invItemHeader.TemplateTypeNumber
                            };
                            isDownloaded = convertReportService.SaveInspItemHeader(inspHeader);
                        }
                    }

                    if (inventoryDownloadBase.InspectionItems.Count() > 0)
                    {
                        foreach (var invItem in inventoryDownloadBase.InspectionItems.ToList())
                        {
                            InspectionItem inspItem = new InspectionItem
                            {
                                ReportID = reportId,
                                FieldAnswer = invItem.FieldAnswer,
                                FieldName = invItem.FieldName,
                                FieldType = invItem.FieldType,
                                ItemID = invItem.ItemId,
                                GuidanceNotes = invItem.GuidanceNotes,
                                FieldOptions = invItem.FieldOptions
                            };
                            isDownloaded = convertReportService.SaveInspItem(inspItem);
                        }
                    }

                    if (inventoryDownloadBase.SOCDatas.Count() > 0)
                    {
                        foreach (var soc in inventoryDownloadBase.SOCDatas.ToList())
                        {
                            socdata socdata = new socdata
                            {
                                InventoryID = reportId,
                                ItemPosition = soc.ItemPosition,
                                SOCcomment = soc.SOCComment,
                                SOCitem = soc.SOCItem,
                            };
                            isDownloaded = convertReportService.SaveSocData(socdata);
                        }
                    }

                    // With no photos the download finishes here and posts code 4 straight away.
                    // With photos, code 1 is posted first so the total appears before any photo is
                    // fetched.
                    if (inventoryDownloadBase.InvPhotos.Count() > 0)
                    {
                        photoCount = Convert.ToString(inventoryDownloadBase.InvPhotos.Count);
                        progressIncremental = inventoryDownloadBase.InvPhotos.Count / 100.00;
                        state = 1;
                        backgroundWorker.ReportProgress(state); // photo count

                        int loadedPhotoCount = 1;
                        // The request timeout is lowered for photo calls and set back to 20
                        // afterwards, in the catch, or when the worker completes after a return on
                        // cancel or lost connection.
                        App.RequestTimeOut = 1;
                        foreach (var invPhoto in inventoryDownloadBase.InvPhotos.ToList())
                        {
                            // Connectivity and cancellation are checked again for every photo,
                            // because each one is a separate network call. A lost connection ends
                            // the run with code 5 and a return of false.
                            if (!Common.isInternetConnected(this))
                            {
                                messageResult = ResourceMessage.connectionFail;
                                state = 5;
                                backgroundWorker.ReportProgress(state);
                                return false;
                            }
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return false;
                            }

                            // Blocks on the photo request. The response value is expected to be a
                            // Base64 string, which is decoded into bytes for local storage. A
                            // string that is not valid Base64 throws FormatException and ends up
                            // in the catch below as code 5.
                            var imgData = Common.addressAPI.GetPhotoByIdandInventoryId(invPhoto.Id, invPhoto.InventoryId).Result;
                            if (imgData.IsSucess)
                            {
                                // Checks cancellation again after the request, because the request
                                // may have taken a while and a cancel may have come in meanwhile.
                                // Photos already saved stay saved.
                                if (backgroundWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    return false;
                                }

                                var img = imgData.Value as string;
                                invphoto invphoto = new invphoto
                                {
                                    InventoryID = reportId,
                                    item_id = invPhoto.ItemId,
                                    itemPhoto = Convert.FromBase64String(img)
                                };
                                isDownloaded = convertReportService.SaveInvPhoto(invphoto);

                                state = 2;
                                backgroundWorker.ReportProgress(state); // photo saved
                                loadedPhotoCount++;
                                photoState++;
                            }
                            else
                            {
                                // A failed photo reports code 5, which closes the popup, and the
                                // download stops there.
                                messageResult = imgData.ErrorMessage;
                                state = 5;
                                backgroundWorker.ReportProgress(state);
                                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                                App.RequestTimeOut = 20;
                                return false;
                            }

                            // Third cancellation check, made after the photo is saved and before
                            // the next request starts.
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return false;
                            }
                        }
                        // Reached only when every photo was saved. The timeout is restored here
                        // before success is posted.
                        App.RequestTimeOut = 20;
                        state = 4;//All Done
                        backgroundWorker.ReportProgress(state);
                    }
                    else
                    {
                        //All Done
                        state = 4;
                        backgroundWorker.ReportProgress(state);
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return false;
                        }
                    }

                }
                else
                {
                    isDownloaded = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the saves or conversions ends the whole download. Rows already
                // written stay in local storage, the exception text becomes the message shown, and
                // code 5 closes the popup.
                App.RequestTimeOut = 20;
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
                isDownloaded = false;
                messageResult = message;
                backgroundWorker.ReportProgress(5);
            }
            return isDownloaded;
        }

        public void UpdateAlarmTypeOnConvert(string alarmType, int inventoryId, int itemId)
        {
            string itmName = string.Empty;
            string secId = string.Empty;
            // The counter is raised before use, so the first call creates section "Alarm1" and the
            // second "Alarm2", whatever their alarm types.
            alarmCounter = alarmCounter + 1;
            // Only the exact strings "Smoke Alarm" and "CM Alarm" set a flag and an item name. Any
            // other type still uses up a counter number and saves a row with an empty ItemName.
            if (alarmType.Equals("Smoke Alarm"))
            {
                IsUpdateSmokeType = true;
                itmName = "Smoke";
                smokeAlarmSection = string.Format("Alarm{0}", alarmCounter);

            }
            else if (alarmType.Equals("CM Alarm"))
            {
                IsUpdateCMType = true;
                itmName = "Carbon Monoxide";
                cmAlarmSection = string.Format("Alarm{0}", alarmCounter);
            }
            secId = string.Format("Alarm{0}", alarmCounter);
            // Builds an empty item row in the "Alarms" room, with the numbered section and the
            // current local time. d_id is set to 0.
            invdata invData = new invdata
            {
                d_id = 0,
                InventoryID = inventoryId,
                item_id = itemId,
                RoomName = "Alarms",
                RoomLabel = "Alarms",
                SectionName = secId,
                TypeName = "Type",
                ItemName = itmName,
                DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                Brand = "",
                Qty = 0,
                Colour = "",
                Condition = "",
                Notes = "",
                AdditionalComments = ""
            };

            // The result of the save is ignored.
            convertReportService.SaveInvData(invData);
        }

		#endregion

		#region - IDisposable -

		/// <summary>
		/// Dispose releases nothing. It only forces a full garbage collection.
		/// </summary>
		public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion

    }
}
