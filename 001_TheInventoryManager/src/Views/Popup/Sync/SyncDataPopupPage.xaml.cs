/*
 * Uploads a local SQLite database file to the server in base64 chunks from a popup, shows a
 * percentage and records the result in the SynchBackupDB setting. When the page appears it
 * measures the file and starts a BackgroundWorker. The worker's DoWork posts the file 100 KB at a
 * time, sending each chunk's offset and the total size, and blocks on each response before reading
 * the next. The worker reports outcomes through ReportProgress codes rather than percentages: 1
 * for a saved chunk, 2 for the finished file, and 5, 6 and 7 for licence, expiry and other
 * failures. A finished upload deletes the local file and records True; failures, Not now and
 * Cancel record False, and each of these ends closes the popup and raises isRefresh with the
 * outcome as sender.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TheInventoryManager.Utility.Common;
namespace TheInventoryManager.Views.Popup.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncDataPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Path of the file being uploaded; it is also deleted from here once the server answers
        /// FileSaved.
        /// </summary>
        public string databasePath = string.Empty;
        /// <summary>
        /// Holds the last non-chunk value the server returned, such as FileSaved.
        /// </summary>
        public string uplodingResult = string.Empty;
        /// <summary>
        /// Chunk size in bytes (102,400); BindData also divides the file size by it to count
        /// chunks.
        /// </summary>
        public int MAX_BUFFER_SIZE = 1024 * 100;
        /// <summary>
        /// Text shown by ProgressChanged for code 7, set either from the server's error or from a
        /// caught exception.
        /// </summary>
        public string errorMessge = string.Empty;

        private Services.SettingsService settingsService;
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Byte offset of the next chunk to read and send; it also ends the upload loop once it
        /// reaches dbSize.
        /// </summary>
        public long dataStartPosition = 0;
        public long dbSize;
        /// <summary>
        /// Percentage steps to animate for each saved chunk, computed in BindData.
        /// </summary>
        public int incrementalValue = 0;
        
        /// <summary>
        /// The percentage currently shown, from 0 up to 100.
        /// </summary>
        public int incrementValue = 0;
        /// <summary>
        /// Raised with a boxed bool as sender, true only after a completed upload. It is invoked
        /// without a null check, so a subscriber must be attached before any closing path runs.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// The start-up import: uploads the old TIMDATA.sqlite found among the backup files in
        /// App.existingDBPath.
        /// </summary>
        public SyncDataPopupPage(System.Collections.Generic.List<string> backupFiles) : this(Path.Combine(App.existingDBPath, "TIMDATA.sqlite"))
        {
        }
        /// <summary>
        /// Shows the progress grid right away, so the upload view appears without the initial
        /// question grid.
        /// </summary>
        public SyncDataPopupPage(string dbPath)
        {
            this.InitializeComponent();
            this.settingsService = new Services.SettingsService();
            this.databasePath = dbPath;
            this.grdInitialCheck.IsVisible = false;
            this.grdProgress.IsVisible = true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Must run before the worker starts, because DoWork and the progress steps depend on
            // dbSize and incrementalValue.
            this.BindData(this.databasePath);
           
            this.lblMessageInstruct.Text = ResourceMessage.strWaitProcess;
            
            this.backgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            // Starts the upload as soon as the popup appears, without waiting for a button press.
            backgroundWorker.RunWorkerAsync();
           
        }
       
        protected override bool OnBackgroundClicked()
        {
            base.OnBackgroundClicked();
            // Returning false keeps a tap outside the popup from closing it while data is moving.
            return false;
        }
        /// <summary>
        /// Measures the file, builds the size message and works out how far each saved chunk moves
        /// the percentage. A missing or unreadable file is logged and shown, and dbSize stays 0.
        /// </summary>
        public void BindData(string dbPath)
        {
            try
            {
                this.dbSize = new FileInfo(dbPath).Length;
                string val = string.Format("{0:0.00}", this.ConvertBytesToMegabytes(this.dbSize));
                var valu = string.Format("{0} {1}", val, "MB");
                // Number of whole chunks. Example: a 50 MB file of 52,428,800 bytes gives 512.
                long totalSz = this.dbSize / MAX_BUFFER_SIZE;
                // totalSz / 100 is long division, so the quotient is already whole before
                // rounding: 512 / 100 gives 5. Any file under 10,240,000 bytes gives 0.
                this.incrementalValue = (int)Math.Round(Convert.ToDouble(totalSz / 100), MidpointRounding.AwayFromZero);
                lblMessage.Text = "Found existing data of around " + valu + " which needs to sync, would you like to synchronize data?";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It checks connectivity and the account, keeps the device awake,
        /// then sends the file chunk by chunk. Each request is waited on with .Result, so chunks go
        /// strictly in order.
        /// </summary>
        async void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            
                try
                {
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    // An early return still leads to RunWorkerCompleted, but no progress code is
                    // reported, so the popup stays open.
                    return;
                }
                
                if (Common.AccountNumber <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return;
                }
                
                // Paired with Enable in RunWorkerCompleted, which runs however DoWork ends.
                DependencyService.Get<ISleepOnOff>().Disable();
                
                using (var stream = File.OpenRead(this.databasePath))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                       

                        do
                        {
                            // Cancellation is checked only here, between chunks, so a request
                            // already in flight finishes first.
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                            byte[] buffer = new byte[this.MAX_BUFFER_SIZE];

                            // Shrinks the last chunk to the bytes left. Example with 250,000
                            // bytes: chunks of 102,400 and 102,400, then at offset 204,800 a chunk
                            // of 45,200.
                            if (this.dataStartPosition + buffer.Length > this.dbSize)
                            {
                                buffer = new byte[this.dbSize - this.dataStartPosition];
                            }
                            
                            if (reader.Read(buffer, 0, buffer.Length) > 0)
                            {
                                string text = Convert.ToBase64String(buffer);
                                SubmitUserDatabase submitUserDatabase = new SubmitUserDatabase
                                {
                                    UserName = Common.UserName,
                                    Base64String = text,
                                    DataStartPosition = Convert.ToInt32(dataStartPosition),
                                    TotalDatabaseSize = Convert.ToInt32(this.dbSize),
                                    BufferSize = Convert.ToInt32(buffer.Length)
                                };
                                // Drops the local reference to the base64 text once it has been
                                // placed in the request.
                                text = string.Empty;
                                
                                Response response = Common.supportAPI.SubmitUserDatabase(submitUserDatabase).Result;

                                if (response.IsSucess)
                                {
                                    if (this.dataStartPosition + buffer.Length > this.dbSize)
                                    {
                                        int val = Convert.ToInt32(this.dbSize - this.dataStartPosition);
                                        this.dataStartPosition = this.dataStartPosition + val;
                                    }
                                    else
                                    {
                                        this.dataStartPosition = this.dataStartPosition + buffer.Length;
                                    }

                                    string resp = response.Value as string;
                                    // FileSaved marks the whole file as received and ChunkSaved
                                    // one chunk. Any other value is stored and the loop carries on
                                    // to the next chunk.
                                    if (resp.Equals("FileSaved"))
                                    {
                                        this.uplodingResult = response.Value as string;
                                        backgroundWorker.ReportProgress(2);
                                    }
                                    else if (resp.Equals("ChunkSaved"))
                                    {
                                        backgroundWorker.ReportProgress(1);
                                    }
                                    else
                                    {
                                        this.uplodingResult = resp;
                                    }
                                    
                                }
                                else
                                {
                                    // On any failed response the loop stops after reporting: 5 for
                                    // a licence check, 6 for an expired account or trial, 7
                                    // otherwise.
                                    if (response.ErrorMessage == "CheckLicence")
                                    {
                                        backgroundWorker.ReportProgress(5);
                                    }
                                    else if (response.ErrorMessage == "AccountExpired" || response.ErrorMessage == "TrialExpired")
                                    {
                                        backgroundWorker.ReportProgress(6);
                                    }
                                   
                                    else
                                    {
                                        this.errorMessge = response.ErrorMessage;
                                        backgroundWorker.ReportProgress(7);
                                    }
                                    
                                    e.Cancel = true;
                                    break;
                                }
                            }
                        }
                        while (dataStartPosition < this.dbSize);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                this.errorMessge = ex.Message;
                // Reports the exception through the same path as a server error, so the popup
                // shows the message and closes.
                backgroundWorker.ReportProgress(7);
                backgroundWorker.CancelAsync();
            }
            finally
            {
                
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                    // Reassigns the app-wide connection to TimDB.db after every run, whether it
                    // succeeded, failed or returned early.
                    App.dbConn = DependencyService.Get<ISQLite>().GetConnection("TimDB.db");
               
            }
        }
        /// <summary>
        /// Called for each ReportProgress, on the context that started the worker. Because it
        /// awaits between steps, the animation for one chunk can still be running while later
        /// chunks upload.
        /// </summary>
        async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // Code 1 animates incrementalValue steps at 200 ms each. Example: a step of 5 adds
                // 5 points over one second. With a step of 0 the percentage stays put until code
                // 2.
                if (this.incrementValue < 100)
                {
                    int m = 0;
                    while (m < this.incrementalValue)
                    {
                        this.incrementValue++;
                        if (this.incrementValue <= 100)
                        {
                            this.lblPercentage.Text = Convert.ToString(this.incrementValue);
                            await Task.Delay(200);
                        }
                        m++;
                    }
                }
            }
            else if (e.ProgressPercentage == 2)
            {
                if (this.incrementValue < 100)
                {
                    // Code 2 fills the rest up to 100, then records success, deletes the uploaded
                    // file and closes.
                    int j = 100 - this.incrementValue;
                    for (int i = 0; i < j; i++)
                    {
                        this.incrementValue++;
                        if (this.incrementValue <= 100)
                        {
                            this.lblPercentage.Text = Convert.ToString(this.incrementValue);
                            await Task.Delay(200);
                        }
                    }
                }

                this.UpdateSynchOption("True");
                File.Delete(this.databasePath);
                PopupService.ClosePopup();
                this.isRefresh(true, EventArgs.Empty);
            }
            else if (e.ProgressPercentage == 5)
            {
                // Code 5 closes without showing a message and records False.
                backgroundWorker.CancelAsync();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                this.UpdateSynchOption("False");
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
            }
            else if (e.ProgressPercentage == 6)
            {
                backgroundWorker.CancelAsync();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                this.UpdateSynchOption("False");
                // Code 6 shows the expiry message before closing.
                Common.DisplayErrorMessage(ResourceMessage.accExpired);
               
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
            }
            else if(e.ProgressPercentage == 7)
            {
                this.UpdateSynchOption("False");
                Common.DisplayErrorMessage(errorMessge);
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
                backgroundWorker.CancelAsync();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }
        /// <summary>
        /// Restores the device's sleep setting that DoWork turned off.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
             backgroundWorker.CancelAsync();
            DependencyService.Get<ISleepOnOff>().Enable();
        }
        /// <summary>
        /// Divides by 1,048,576 using float arithmetic; 52,428,800 bytes gives 50.00.
        /// </summary>
        public double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }
        /// <summary>
        /// Plays a 200 ms pulse on the tapped StackLayout, then switches to the progress grid and
        /// starts the worker. A sender that is not a StackLayout throws here and the error is
        /// shown.
        /// </summary>
        private async void btnLetsDo_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                this.grdInitialCheck.IsVisible = false;
                this.grdProgress.IsVisible = true;
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Declines the upload: it reopens the shared connection if its handle is null, records
        /// False, closes and reports false.
        /// </summary>
        private async void btnNotNow_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stk = (StackLayout)sender;
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                if (App.dbConn.Handle == null)
                {
                    App.dbConn = DependencyService.Get<ISQLite>().GetConnection("TimDB.db");
                }
                
                this.UpdateSynchOption("False");
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Telling the server to drop the partial upload needs the same connection and
                // account checks as uploading. Without either the popup closes without it.
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                }
                else if (Common.AccountNumber <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                }
                else
                {
                    // CancelAsync only sets CancellationPending; the upload loop stops before its
                    // next chunk, and the server is then asked to drop what it already received.
                    backgroundWorker.CancelAsync();
                    await Common.supportAPI.CancelSubmitUserDatabaseProcess();
                }
                backgroundWorker.CancelAsync();
                this.UpdateSynchOption("False");
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                PopupService.ClosePopup();
                this.isRefresh(false, EventArgs.Empty);
            }
           
        }
        /// <summary>
        /// Writes SynchBackupDB as "True" or "False", updating the row when a setting of that name
        /// exists and inserting one otherwise. Errors are logged and shown, not thrown.
        /// </summary>
        public void UpdateSynchOption(string value)
        {
            try
            {
                if (this.settingsService.GetSettingByName(Settings.SynchBackupDB.ToString()) != null)
                {
                    var updateById = new settings()
                    {
                        sName = Settings.SynchBackupDB.ToString(),
                        sValue = value,
                    };
                    settingsService.UpdateSettings(updateById);
                }
                else
                {
                    var updateById = new settings()
                    {
                        sName = Settings.SynchBackupDB.ToString(),
                        sValue = value,
                    };
                    this.settingsService.InsertSettings(updateById);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void Dispose()
        {
            // Forces a full blocking garbage collection; nothing else is released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
