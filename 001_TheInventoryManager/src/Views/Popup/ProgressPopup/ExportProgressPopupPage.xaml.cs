/*
 * Shows a modal popup that posts one report to the server and then uploads its photos on a
 * BackgroundWorker, driving the UI from integer progress codes. The constructor stores the export
 * data and sets up the worker. OnAppearing reads the FixFlo setting, subscribes the worker events
 * and starts it, then loads the spinner page. DoWork checks connectivity and calls
 * CompleteTemplate, which retries failed requests, stamps every photo with the server id and
 * rewrites local records to that id. The worker thread and the UI-thread ProgressChanged handler
 * share the stage fields: messageResult, photoState and the retry counters.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.ProgressPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportProgressPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Report payload posted first; the positive id the server returns becomes the new
        /// inventory id for the photos and local records.
        /// </summary>
        Domain.Server.Export mExport;
        /// <summary>
        /// Mode code compared with the GetHashCode values of ProcessPhoto.Upload and
        /// ProcessPhoto.Completed; it picks the title, the failure text and which address update
        /// runs.
        /// </summary>
        int completeReport;
        /// <summary>
        /// Photos sent one at a time, in list order, once the report has been posted; its Count
        /// feeds the "out of" label and progressIncremental.
        /// </summary>
        List<ExportPhoto> mExportPhotos;
        /// <summary>
        /// Local inventory id that UpdateInventoryId replaces with the server id once every photo
        /// has uploaded.
        /// </summary>
        int inventoryId;
        int accountNo;
        /// <summary>
        /// Set to photo count / 100 in BindData, then assigned 0.5 and 1 in the Photo branch of
        /// ProgressChanged.
        /// </summary>
        public double progressIncremental;
        /// <summary>
        /// Running count of uploaded photos, incremented on the worker thread and shown by the
        /// Photo branch of ProgressChanged.
        /// </summary>
        public int photoState;
        private BackgroundWorker backgroundWorker;
        private UploadVideo uploadVideo;
        public long dataStartPosition;
        public long videoSize;
        public int bufferSize;
        public int MAX_BUFFER_SIZE = 102400; // 1024 * 100;
        /// <summary>
        /// Text that ProgressChanged shows for the ResultUplodMessage and connectionError codes;
        /// written by DoWork, CompleteTemplate through DisplayUIMessage, and the close and cancel
        /// handlers.
        /// </summary>
        public string messageResult = string.Empty;
        public bool isBusy = true;
        /// <summary>
        /// Consecutive-failure count shared by the report loop and each photo: values 1 to 3 wait
        /// and retry, 4 asks the user, above 4 gives up; each success resets it to 0.
        /// </summary>
        public int PromptAttempt;
        /// <summary>
        /// Filled by GetFixFlo_Setting before the worker starts, and read by UpdateInventoryId to
        /// decide whether the Fixflo table also gets the new id.
        /// </summary>
        bool isFixFloEnabled = false;
        ExportService exportService;
        /// <summary>
        /// Raised with true as the sender after a successful upload or a back press; it is invoked
        /// without a null check, so a subscriber must be attached before either path runs.
        /// </summary>
        public event EventHandler isRefresh;
        SettingsService settingsService;
        /// <summary>
        /// Retry numbers shown in the "Retrying attempt(n)" label; ProgressChanged increments them
        /// on the UI thread and the worker resets them to 0 after a success.
        /// </summary>
        int retryDataAttempt = 0;
        int retryPhotoAttempt = 0;
        /// <summary>
        /// uploadVideo is optional and defaults to null; any completeReport other than the two
        /// tested codes keeps the title from the XAML.
        /// </summary>
        public ExportProgressPopupPage(Domain.Server.Export mExport, int completeReport, List<ExportPhoto> mExportPhotos, int inventoryId, int accountNo, UploadVideo uploadVideo = null)
        {
            InitializeComponent();
            this.mExport = mExport;
            this.completeReport = completeReport;
            this.mExportPhotos = mExportPhotos;
            this.inventoryId = inventoryId;
            this.accountNo = accountNo;
            this.uploadVideo = uploadVideo;

            exportService = new ExportService();
            settingsService = new SettingsService();
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true, and CancelAsync needs WorkerSupportsCancellation, so both flags are set before
            // the worker is used.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;

            if (completeReport == ProcessPhoto.Upload.GetHashCode()) // upload report
            {
                lblTitle.Text = "Upload report";
            }
            else if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
            {
                lblTitle.Text = "Complete report";
            }
        }

        /// <summary>
        /// The setting is read before BindData starts the worker, so isFixFloEnabled is already set
        /// when the worker calls UpdateInventoryId; the returned bool is not used here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetFixFlo_Setting();
            BindData();
            bindGIF();
        }

        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, so a request already in flight finishes
        /// before the worker stops at its next check. Returning true suppresses the default close,
        /// because PopupService closes the popup itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            base.OnBackButtonPressed();
            backgroundWorker.CancelAsync();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            PopupService.ClosePopup();
            isRefresh.Invoke(true, EventArgs.Empty);
            // Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }


        /// <summary>
        /// Only an sValue of "1" enables the setting. A missing row leaves isFixFloEnabled at its
        /// current value, false at first. An exception returns false but leaves the field
        /// unchanged.
        /// </summary>
        public bool GetFixFlo_Setting()
        {
            bool isEnabled = false;

            try
            {
                TheInventoryManager.Domain.Local.settings settings = settingsService.GetSettingByName(TheInventoryManager.Utility.Settings.FixFloEnabled.ToString());

                if (settings != null)
                {
                    isFixFloEnabled = (settings.sValue == "1" ? true : false);
                }

                isEnabled = isFixFloEnabled;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                isEnabled = false;
            }

            return isEnabled;
        }

        /// <summary>
        /// Each call adds the three handlers again. If the worker is still running, RunWorkerAsync
        /// throws InvalidOperationException, which the catch logs and shows.
        /// </summary>
        public async void BindData()
        {
            try
            {
                // For example, 50 photos give 0.5 and 250 photos give 2.5.
                progressIncremental = ((double)mExportPhotos.Count / 100);
                lblProcess.Text = "Uploading data...";


                backgroundWorker.DoWork += BackgroundWorker_DoWork;
                backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
                backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();

                // Disable Sleep
                if (global::Xamarin.Forms.Device.OS == TargetPlatform.Android || global::Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    // Sleep is disabled only on Android and iOS; RunWorkerCompleted enables it
                    // again on the same platforms.
                    DependencyService.Get<ISleepOnOff>().Disable();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Points the loading WebView at the bundled load.html under each platform's asset root; on
        /// any other platform the root stays empty and the URL is just "load.html".
        /// </summary>
        public void bindGIF()
        {
            try
            {
                string ResourcePath = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    ResourcePath = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    ResourcePath = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    ResourcePath = App.iOSResourcePath;
                }

                UrlWebViewSource urlSource = new UrlWebViewSource();
                urlSource.Url = System.IO.Path.Combine(ResourcePath, "load.html");
                loading.Source = urlSource;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; ReportProgress hands each code to ProgressChanged through
        /// the synchronization context captured by RunWorkerAsync, which is how UI changes reach
        /// the main thread.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int progessState = 0;
                string message = string.Empty;

                // messageResult is set before the connectionError code goes out, so the handler
                // shows the connection failure, then cancels the worker and closes the popup.
                if (!Common.isInternetConnected(this))
                {
                    messageResult = ResourceMessage.connectionFail;

                    progessState = ProggressState.connectionError.GetHashCode();
                    backgroundWorker.ReportProgress(progessState);
                    return;
                }
                else
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        // Sends code 0 before any upload; ProgressChanged acts on it only if 0
                        // equals one of the state codes it tests.
                        backgroundWorker.ReportProgress(progessState);
                        // CompleteTemplate contains no await and blocks on .Result, so it runs to
                        // the end on this worker thread; DoWork returns, and RunWorkerCompleted
                        // fires, only after it finishes.
                        CompleteTemplate(mExport, completeReport, mExportPhotos, e);
                    }
                }                             
            }
            catch (Exception ex)
            {
                // Errors here are only logged, with no message shown and no popup closed.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Sets the content scale to 0 at once, then grows it to full size over 500 ms with a
        /// bounce easing.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Rewrites local records from oldInvId to newInvId. The Fixflo update runs only when
        /// enabled, and its result is ignored. Returns the main update's result, or false if either
        /// call throws.
        /// </summary>
        public bool UpdateInventoryId(int oldInvId, int newInvId)
        {
            bool isSucess = false;
            try
            {
                isSucess = exportService.UpdateInventoryId(oldInvId, newInvId);
                if (isFixFloEnabled)
                    exportService.UpdateFixfloTableWithNewID(oldInvId, newInvId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                return false;
            }

            return isSucess;
        }

        /// <summary>
        /// ReportProgress posts the event, so the handler runs after this method returns and shows
        /// the messageResult set just below. That handler then cancels the worker and closes the
        /// popup again.
        /// </summary>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
                {
                    backgroundWorker.ReportProgress(ProggressState.ResultUplodMessage.GetHashCode());
                    messageResult = ResourceMessage.rptNotComplete;
                }
                else // upload report
                {
                    backgroundWorker.ReportProgress(ProggressState.ResultUplodMessage.GetHashCode());
                    messageResult = ResourceMessage.rptNotUpload;
                }
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The button is disabled at once so repeat taps do nothing. The popup is not closed here;
        /// the ResultUplodMessage handler shows the message, cancels the worker and closes it.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnCancel.IsEnabled = false;
                if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
                {
                    backgroundWorker.ReportProgress(ProggressState.ResultUplodMessage.GetHashCode());
                    messageResult = ResourceMessage.rptNotComplete;
                }
                else // upload report
                {
                    backgroundWorker.ReportProgress(ProggressState.ResultUplodMessage.GetHashCode());
                    messageResult = ResourceMessage.rptNotUpload;
                }

                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// The outer loop posts the report until the server returns a positive id or the retries
        /// run out. The inner loop sends each photo until it succeeds or the user gives up. Local
        /// records are rewritten only after every photo has uploaded.
        /// </summary>
        public async void CompleteTemplate(Domain.Server.Export export, int completeReport, List<ExportPhoto> exportPhotos, DoWorkEventArgs e)
        {
            try
            {
                int progessState = 0;
                string message = string.Empty;

                // Connectivity is checked again here, using the same handling as DoWork.
                if (!Common.isInternetConnected(this))
                {
                    messageResult = ResourceMessage.connectionFail;

                    progessState = ProggressState.connectionError.GetHashCode();
                    backgroundWorker.ReportProgress(progessState);
                    return;
                }

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                while (true)
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // .Result blocks the worker thread until the request ends; any value above 0
                    // counts as success and is used as the server inventory id.
                    var jobPostUpload = Common.exportAPI.ExportReport(export).Result;
                    if (jobPostUpload > 0)
                    {
                        backgroundWorker.ReportProgress(progessState);

                        retryDataAttempt = 0;
                        // Resets the report retry counters so photo failures start counting from
                        // zero.
                        PromptAttempt = 0;

                        progessState = ProggressState.PathPhotos.GetHashCode();
                        backgroundWorker.ReportProgress(progessState);

                        // 1-based position of the photo being sent, used in the retry dialog;
                        // after two successes, a failing third photo shows "from the point 3".
                        int photoCount = 1;
                        backgroundWorker.ReportProgress(ProggressState.RetryingClear.GetHashCode());
                        // Kept at 1 while photos upload; RunWorkerCompleted sets it back to 20.
                        App.RequestTimeOut = 1;
                        foreach (ExportPhoto p in exportPhotos)
                        {

                            while (true)
                            {
                                // The photo and its log entry are stamped with the server id on
                                // every attempt before sending.
                                p.InvPhoto.InventoryId = jobPostUpload;
                                p.ExportLog.InventoryId = jobPostUpload;
                                var result = Common.exportAPI.ExportPhoto(p).Result;
                                if (!result.IsSucess)
                                {

                                    // Failures 1 to 3 show "Retrying attempt(n)" and wait 2 s.
                                    // Failure 4 opens a Retry/Cancel dialog and blocks the worker
                                    // until the user answers; Retry gives one more try labelled
                                    // "Last". Failure 5 ends with connectionFail.
                                    PromptAttempt++;
                                    if (PromptAttempt <= 3)
                                    {
                                        backgroundWorker.ReportProgress(ProggressState.Photo_RetryingAttempt.GetHashCode());
                                        Task.Delay(2000).Wait();
                                    }
                                    else if (PromptAttempt == 4)
                                    {
                                        var isRetry = UserDialogs.Instance.ConfirmAsync($"Failed to upload Photos from the point {photoCount}, Would you like to retry?", "Failed Connection", "Retry", "Cancel").Result;
                                        if (!isRetry)
                                        {
                                            progessState = ProggressState.ResultUplodMessage.GetHashCode();
                                            message = ResourceMessage.connectionFail;
                                            // Leaves the whole method, so the remaining photos,
                                            // the id rewrite and the CompleteUpload report are all
                                            // skipped.
                                            DisplayUIMessage(progessState, message);
                                            return;
                                        }
                                        else
                                        {
                                            backgroundWorker.ReportProgress(ProggressState.Photo_RetryingAttempt.GetHashCode(), "Last");
                                            Task.Delay(2000).Wait();
                                        }
                                    }
                                    else
                                    {
                                        progessState = ProggressState.ResultUplodMessage.GetHashCode();
                                        message = ResourceMessage.connectionFail;
                                        DisplayUIMessage(progessState, message);
                                        return;
                                    }
                                }
                                else
                                {

                                    // Cancellation is checked only after a successful send; a
                                    // failing photo keeps retrying until it succeeds or the policy
                                    // gives up.
                                    if (backgroundWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }

                                    progessState = ProggressState.Photo.GetHashCode();
                                    backgroundWorker.ReportProgress(progessState);
                                    photoCount++;
                                    // photoState is incremented after the Photo code has been
                                    // reported; the handler reads it when it runs on the UI
                                    // thread.
                                    photoState++;
                                    PromptAttempt = 0;
                                    retryPhotoAttempt = 0;
                                    backgroundWorker.ReportProgress(ProggressState.RetryingClear.GetHashCode());
                                    break;
                                }
                            }
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                        // Shows the processing text while local records are updated; no video is
                        // sent in this method.
                        progessState = ProggressState.Video_Processing.GetHashCode();
                        backgroundWorker.ReportProgress(progessState);

                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Its bool result is ignored, so the address update and the CompleteUpload
                        // report still run if the id rewrite fails.
                        UpdateInventoryId(inventoryId, jobPostUpload);

                        // A complete report calls updateAddress and an upload report calls
                        // updateExportedAddress, both with the server id.
                        if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
                        {
                            exportService.updateAddress(jobPostUpload);
                        }
                        else
                        {
                            exportService.updateExportedAddress(jobPostUpload);
                        }

                        // CompleteUpload closes the popup and raises isRefresh.
                        backgroundWorker.ReportProgress(ProggressState.CompleteUpload.GetHashCode());
                        // RunWorkerCompleted will see Cancelled as true even on success; the
                        // completed handler here does not read it.
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Report failures follow the same 3-retries, dialog, one-last-try policy
                        // as photos, but the final message depends on the report mode.
                        PromptAttempt++;
                        if (PromptAttempt <= 3)
                        {
                            backgroundWorker.ReportProgress(ProggressState.RetryingAttempt.GetHashCode());
                            Task.Delay(2000).Wait();
                        }
                        else if (PromptAttempt == 4)
                        {
                            var isRetry = UserDialogs.Instance.ConfirmAsync("Failed to upload data, Would you like to retry from that point?", "Failed Connection", "Retry", "Cancel").Result;
                            if (!isRetry)
                            {
                                progessState = ProggressState.ResultUplodMessage.GetHashCode();
                                if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
                                {
                                    message = ResourceMessage.rptNotComplete;
                                }
                                else // upload report
                                {
                                    message = ResourceMessage.rptNotUpload;
                                }

                                DisplayUIMessage(progessState, message);
                                // break leaves the outer loop and ends the method with nothing
                                // uploaded.
                                break;
                            }
                            else
                            {
                                backgroundWorker.ReportProgress(ProggressState.RetryingAttempt.GetHashCode(), "Last");
                                Task.Delay(2000).Wait();
                            }
                        }
                        else
                        {
                            progessState = ProggressState.ResultUplodMessage.GetHashCode();
                            if (completeReport == ProcessPhoto.Completed.GetHashCode()) // complete report
                            {
                                message = ResourceMessage.rptNotComplete;
                            }
                            else // upload report
                            {
                                message = ResourceMessage.rptNotUpload;
                            }
                            DisplayUIMessage(progessState, message);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports ResultUplodMessage with whatever messageResult already holds, so the
                // popup closes showing that text, or an empty one if none was set.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                backgroundWorker.ReportProgress(ProggressState.ResultUplodMessage.GetHashCode());
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Runs on the UI thread and switches on the integer code. Because it is async void, the
        /// delays in the Photo branch let later progress events run in between.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == ProggressState.Data.GetHashCode())
                {
                    chkData.IsChecked = true;
                }
                else if (e.ProgressPercentage == ProggressState.PathPhotos.GetHashCode())
                {
                    string txtPhotoCount = Convert.ToString(mExportPhotos.Count);
                    lblTotal.Text = string.Format(" out of {0} (Photos)", txtPhotoCount);
                    chkPhotos.IsChecked = true;
                    lblProcess.Text = "Uploading photos..";
                }
                else if (e.ProgressPercentage == ProggressState.Photo.GetHashCode())
                {
                    // Each photo pulses the bar: it is set to 0.5, raised by 1 after 1 s and reset
                    // to 0 after 1.5 s more, so it shows activity rather than overall progress.
                    lblphotoCount.Text = Convert.ToString(photoState);
                    proggress.Progress = progressIncremental = 0.5;
                    await Task.Delay(1000);
                    proggress.Progress = proggress.Progress + (progressIncremental = 1);
                    await Task.Delay(1500);
                    proggress.Progress = 0;
                }
                else if (e.ProgressPercentage == ProggressState.Photo_RetryingAttempt.GetHashCode())
                {
                    lblRetryAttempt.IsVisible = true;

                    // The "Last" user state marks the single retry granted after the dialog; other
                    // retries bump and show the photo counter.
                    if (e.UserState != null && e.UserState.ToString() == "Last")
                    {
                        lblRetryAttempt.Text = "Retrying last attempt";
                    }
                    else
                    {
                        retryPhotoAttempt++;
                        lblRetryAttempt.Text = string.Format(" Retrying attempt({0})", retryPhotoAttempt);
                    }
                }
                else if (e.ProgressPercentage == ProggressState.VideoPaths.GetHashCode())
                {
                    // Ticks the video box and changes the status text.
                    chkVideo.Source = "icon_CheckSquare.png";
                    lblProcess.Text = "Uploading video..";
                }
                else if (e.ProgressPercentage == ProggressState.Video_Processing.GetHashCode())
                {
                    lblProcess.Text = ResourceMessage.processing;
                }
                else if (e.ProgressPercentage == ProggressState.ResultUplodMessage.GetHashCode() || e.ProgressPercentage == ProggressState.connectionError.GetHashCode())
                {
                    // Shared end path for failures and user cancel: shows messageResult, asks the
                    // worker to stop and closes the popup.
                    Common.DisplayInfoMessage(messageResult);
                    backgroundWorker.CancelAsync();
                    PopupService.ClosePopup();

                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                }
                else if (e.ProgressPercentage == ProggressState.CompleteUpload.GetHashCode())
                {
                    // Success path: closes the popup and raises isRefresh so the caller can
                    // refresh.
                    PopupService.ClosePopup();
                    isRefresh.Invoke(true, EventArgs.Empty);
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                }
                else if (e.ProgressPercentage == ProggressState.RetryingAttempt.GetHashCode())
                {
                    lblRetryAttempt.IsVisible = true;

                    if (e.UserState != null && e.UserState.ToString() == "Last")
                    {
                        lblRetryAttempt.Text = "Retrying last attempt";
                    }
                    else
                    {
                        // The data retry counter is incremented here and reset to 0 by the worker
                        // after the report posts.
                        retryDataAttempt++;
                        lblRetryAttempt.Text = string.Format(" Retrying attempt({0})", retryDataAttempt);
                    }
                }
                else if (e.ProgressPercentage == ProggressState.RetryingClear.GetHashCode())
                {
                    // Hides the retry label and clears its text, as sent before photos start and
                    // after each photo succeeds.
                    lblRetryAttempt.IsVisible = false;
                    lblRetryAttempt.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Runs after DoWork returns, whether it succeeded, failed or was cancelled, and restores
        /// the request timeout that CompleteTemplate lowered to 1.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                App.RequestTimeOut = 20;
                backgroundWorker.CancelAsync();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                // Enable Sleep
                if (global::Xamarin.Forms.Device.OS == TargetPlatform.Android || global::Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    DependencyService.Get<ISleepOnOff>().Enable();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }



        /// <summary>
        /// Reports the code to ProgressChanged and stores the text it shows.
        /// </summary>
        public void DisplayUIMessage(int progressState, string message)
        {
            backgroundWorker.ReportProgress(progressState);
            messageResult = message;
        }

        /// <summary>
        /// Dispose only forces a full blocking garbage collection.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
