/*
 * Uploads a local database file to a server in base64-encoded chunks on a BackgroundWorker,
 * showing progress in a popup and letting the user cancel. The constructor sets up the animations
 * and calls BindData, which wires the worker events and starts the upload. DoWork reads the file
 * in pieces of up to MAX_BUFFER_SIZE bytes, posts each piece with its offset and the total size,
 * and advances dataStartPosition when the server accepts it. Results reach the UI thread as
 * progress codes: 1 for a stored chunk, 2 for the whole file, and 6 for a failure, with
 * messageResult holding the text; codes 2 and 6 close the popup and raise isRefresh. When isSync
 * is set, success deletes the local file and writes "True" to the SynchBackupDB setting, while a
 * failure or a confirmed cancel writes "False". Device sleep is turned off while the upload runs
 * and turned back on when the worker completes or the page disappears.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.SubmitDatabase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmtDbPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Created in the constructor with cancellation and progress reporting switched on;
        /// CancelAsync and ReportProgress throw InvalidOperationException without those flags.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Byte offset of the next chunk to send. The worker thread writes it and ProgressChanged
        /// reads it on the UI thread to show the uploaded size.
        /// </summary>
        public long dataStartPosition;
        public String uplodingResult = String.Empty;
        public String path = String.Empty;
        /// <summary>
        /// File length in bytes, read in BindData; the upload loop runs until dataStartPosition
        /// reaches it.
        /// </summary>
        public long dbSize;
        /// <summary>
        /// Chunk size in bytes: 512000 is 500 × 1024. BindData sets it again before the worker
        /// starts.
        /// </summary>
        public int MAX_BUFFER_SIZE = 512000;
        public int bufferSize;
        /// <summary>
        /// Decides whether the outcome updates the SynchBackupDB setting and whether the local file
        /// is deleted after a full upload.
        /// </summary>
        public bool isSync;
        /// <summary>
        /// Set by the worker just before it reports code 2 or 6, and passed as the sender when
        /// isRefresh is raised.
        /// </summary>
        public string messageResult = string.Empty;
        SettingsService settingsService;
        /// <summary>
        /// Invoked directly, so a caller must subscribe before the upload finishes. The sender is
        /// messageResult, or false after a cancel from the Cancel button.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// The upload starts here, before the page is shown. If dbPath does not exist,
        /// FileInfo.Length throws inside BindData, which logs and shows the error and never starts
        /// the worker.
        /// </summary>
        public SubmtDbPopupPage(string dbPath, bool isSync)
        {
            InitializeComponent();
            path = dbPath;
            this.isSync = isSync;
            settingsService = new SettingsService();
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            lblMessageInsruct.Text = ResourceMessage.strInsruction;
            bindGIF();
            BindData();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Picks the platform's base URL for the bundled HTML animations: gifLoad runs during the
        /// upload and gifCancle during cancelling. On any other platform folderPath stays empty and
        /// the URLs are bare file names.
        /// </summary>
        public void bindGIF()
        {
            try
            {
                var folderPath = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    folderPath = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    folderPath = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    folderPath = App.iOSResourcePath;
                }
                gifLoad.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(folderPath, "loading.html") };
                gifCancle.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(folderPath, "load.html") };
            }
            catch (Exception xcep)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + xcep.ToString());
                Common.DisplayErrorMessage(xcep.Message);
            }
        }
        /// <summary>
        /// Resets the offset, shows the total size and starts the worker. The handlers must be
        /// attached before RunWorkerAsync, or early events would be missed. For example, a
        /// 1,536,000-byte file shows "1.46 MB" and is sent as three 512000-byte chunks.
        /// </summary>
        public void BindData()
        {
            try
            {
                dataStartPosition = 0;
                MAX_BUFFER_SIZE = 512000;
                dbSize = new FileInfo(path).Length;
                String strMb = string.Format("{0:0.00}", ConvertBytesToMegabytes(dbSize));
                lblTotalSize.Text = string.Format("{0} {1}", strMb, "MB");
                lbluploadSize.Text = "0";
                backgroundWorker.DoWork += BackgroundWorker_DoWork;
                backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
                backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception xcep)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + xcep.ToString());
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                Common.DisplayErrorMessage(xcep.Message);
            }
        }
        /// <summary>
        /// Runs after DoWork returns by any path, including a cancel or a caught exception, so this
        /// is where sleep is turned back on.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DependencyService.Get<ISleepOnOff>().Enable();
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Raised on the thread that started the worker (the UI thread, because the constructor
        /// starts it), so controls and the popup can be touched here. DoWork reports 1 after each
        /// stored chunk, 2 after the last one, and 6 for any failure.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 0)
                {
                    this.proggress.Progress = 0;
                    await Task.Delay(250);
                }
                else if (e.ProgressPercentage == 1)
                {
                    // Reads the shared offset when the message is handled, so it already includes
                    // the chunk just accepted. After two 512000-byte chunks, 1024000 bytes shows
                    // as "0.98". The bar is set to 1 (full) rather than to a fraction.
                    String strDataProgress = String.Format("{0:0.00}", this.ConvertBytesToMegabytes(dataStartPosition));
                    lbluploadSize.Text = String.Format("{0}", strDataProgress);
                    this.proggress.Progress = 1;
                }
                else if (e.ProgressPercentage == 2)
                {
                    // Full upload: closes the popup, and when syncing deletes the uploaded local
                    // file and marks SynchBackupDB as "True" before notifying with "FileSaved".
                    backgroundWorker.CancelAsync();
                    PopupService.ClosePopup();
                    if(isSync)
                    {
                        File.Delete(path);
                        UpdateSynchOption("True");
                        isRefresh(messageResult, EventArgs.Empty);
                    }
                    else
                    {
                        isRefresh(messageResult, EventArgs.Empty);
                    }
                    
                }

                else if (e.ProgressPercentage == 5)
                {

                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    PopupService.ClosePopup();
                }

                else if (e.ProgressPercentage == 6)
                {
                    // Failure: the local file is kept, SynchBackupDB becomes "False" when syncing,
                    // and the subscriber receives the failure text in messageResult.
                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    PopupService.ClosePopup();
                    if (isSync)
                    {
                        UpdateSynchOption("False");
                        isRefresh(messageResult, EventArgs.Empty);
                    }
                    else
                    {
                        isRefresh(messageResult, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }

        }
        /// <summary>
        /// Runs on a thread-pool thread, so turning sleep off is sent to the main thread. Each pass
        /// checks for a cancel, sizes the buffer, reads, encodes, checks connectivity, posts the
        /// chunk and advances the offset.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => DependencyService.Get<ISleepOnOff>().Disable());
                using (FileStream inputStream = File.OpenRead(path))
                {
                    using (BinaryReader inputReader = new BinaryReader(inputStream))
                    {
                        do
                        {
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            // The last chunk is shrunk to the bytes that remain. A 1,200,000-byte
                            // file goes out as 512000, 512000 and 176000 bytes.
                            Byte[] buffer = new Byte[MAX_BUFFER_SIZE];
                            if (dataStartPosition + buffer.Length > dbSize)
                            {
                                buffer = new Byte[(int)(dbSize - dataStartPosition)];
                            }
                            // The whole buffer is encoded and sent, so BufferSize is the buffer
                            // length and not the count that Read returns.
                            if (inputReader.Read(buffer, 0, buffer.Length) > 0)
                            {
                                String base64String = Convert.ToBase64String(buffer);

                                // Convert.ToInt32 throws OverflowException for a file larger than
                                // int.MaxValue bytes; the catch below reports that as notBackUpDb.
                                SubmitUserDatabase submitUserDatabase = new SubmitUserDatabase
                                {
                                    UserName = Common.UserName,
                                    Base64String = base64String,
                                    DataStartPosition = Convert.ToInt32(dataStartPosition),
                                    TotalDatabaseSize = Convert.ToInt32(dbSize),
                                    BufferSize = buffer.Length
                                };


                                base64String = string.Empty;
                                // Checked before every chunk; without a connection the worker
                                // reports code 6 with the internet message and stops.
                                if(!Common.isInternetConnected(this))
                                {
                                    messageResult = ResourceMessage.checkIntenet;
                                    backgroundWorker.ReportProgress(6);
                                    return;
                                }
                                // Result blocks this worker thread until the call finishes, which
                                // does not freeze the UI. A failing call throws an
                                // AggregateException into the catch.
                                var response = Common.supportAPI.SubmitUserDatabase(submitUserDatabase).Result;
                                if (response.IsSucess)
                                {
                                    // A cancel that arrives during the send stops the worker
                                    // before the offset advances, so that chunk is not counted as
                                    // uploaded.
                                    if (backgroundWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                    String message = response.Value as string;
                                    // Because the buffer was already trimmed, the offset lands
                                    // exactly on dbSize after the last chunk, which ends the loop.
                                    if (dataStartPosition + buffer.Length > dbSize)
                                    {
                                        int bufferLeft = (int)(dbSize - dataStartPosition);
                                        dataStartPosition += bufferLeft;
                                    }
                                    else
                                    {
                                        dataStartPosition += buffer.Length;
                                    }
                                    // If Value is not a string, message is null, and this call
                                    // throws into the catch, which reports notBackUpDb.
                                    if (message.Equals("FileSaved"))
                                    {
                                        messageResult = "FileSaved";
                                        backgroundWorker.ReportProgress(2);
                                        // In a do-while, continue jumps to the condition. After
                                        // "FileSaved" the offset equals dbSize, so the loop exits.
                                        continue;
                                    }
                                    else if (message.Equals("ChunkSaved"))
                                    {
                                        // "ChunkSaved" goes on with the next chunk.
                                        backgroundWorker.ReportProgress(1);
                                        continue;
                                    }
                                    else if(message == "ErrorLogin")
                                    {
                                        messageResult = ResourceMessage.incorrectCredential;
                                        backgroundWorker.ReportProgress(6);
                                    }
                                    else if (message.Contains("ErrorSave"))
                                    {
                                        messageResult = ResourceMessage.errorSavingOnDb;
                                        backgroundWorker.ReportProgress(6);
                                    }
                                    else if (message.Contains("File that you are trying to upload is too large"))
                                    {
                                        messageResult = ResourceMessage.errorLargeFile;
                                        backgroundWorker.ReportProgress(6);

                                    }
                                    else if (message == "ErrorUpload")
                                    {
                                        messageResult = ResourceMessage.dbNotUploaded;
                                        backgroundWorker.ReportProgress(6);
                                    }
                                    else if(response.ErrorMessage == "AccountExpired" || response.ErrorMessage == "TrialExpired")
                                    {
                                        messageResult = ResourceMessage.accExpired;
                                        backgroundWorker.ReportProgress(6);
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(response.ErrorMessage))
                                        {
                                            messageResult = ResourceMessage.notBackUpDb;
                                            backgroundWorker.ReportProgress(6);
                                        }
                                        else
                                        {
                                            messageResult = response.ErrorMessage;
                                            backgroundWorker.ReportProgress(6);
                                        }
                                    }
                                    // Every answer except "FileSaved" and "ChunkSaved" ends the
                                    // worker as cancelled.
                                    e.Cancel = true;
                                    return;


                                }
                                else
                                {
                                    // An unsuccessful response passes the server's ErrorMessage
                                    // straight to the subscriber.
                                    messageResult = response.ErrorMessage;
                                    backgroundWorker.ReportProgress(6);
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                        while (dataStartPosition < dbSize);
                    }
                    inputStream.Close();
                }
                return;
            }
            catch (Exception ex)
            {
                // Any exception, including a file-read or network error, is logged and reported as
                // the generic notBackUpDb failure.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                messageResult = ResourceMessage.notBackUpDb;
                backgroundWorker.ReportProgress(6);
                return;
            }
            finally
            {
                // Runs on the worker thread after every exit path, including the early returns.
                App.InitialCheck();
            }
        }

        /// <summary>
        /// Divides by 1024 twice: 512000 bytes is about 0.488, shown as "0.49".
        /// </summary>
        public double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }

        /// <summary>
        /// In Rg.Plugins.Popup, returning false keeps the popup open when the backdrop is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Asks the worker to stop, switches the UI to the cancelling state, and sends the server
        /// cancel five seconds later. Unlike the Cancel button, it ignores the server's answer,
        /// leaves the setting alone and does not raise isRefresh.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            backgroundWorker.CancelAsync();
            btnCancel.IsEnabled = false;
            gifLoad.IsVisible = false;
            gifCancle.IsVisible = true;
            lblUploading.Text = "Cancelling...";
            Device.BeginInvokeOnMainThread(async () => {
                await Task.Delay(5000);
                await Common.supportAPI.CancelSubmitUserDatabaseProcess();
            });
          
            return false;
        }

        /// <summary>
        /// Sleep is turned back on only on Android and iOS, the platforms where this page turns it
        /// off through ISleepOnOff.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                DependencyService.Get<ISleepOnOff>().Enable();
            }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Scales the content to zero at once, then bounces it to full size over 500 ms.
        /// </summary>
        public async void AnnimationIn()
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
        /// Only closes the popup; the worker is not asked to cancel here.
        /// </summary>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
        }

        /// <summary>
        /// Upserts the SynchBackupDB setting: it updates the entry when it exists and inserts it
        /// otherwise.
        /// </summary>
        public void UpdateSynchOption(string value)
        {
            try
            {
                if (settingsService.GetSettingByName(Settings.SynchBackupDB.ToString()) != null)
                {
                    settingsService.UpdateSettings(new TheInventoryManager.Domain.Local.settings { sName = Settings.SynchBackupDB.ToString(), sValue = value });

                }
                else
                {
                    settingsService.InsertSettings(new TheInventoryManager.Domain.Local.settings { sName = Settings.SynchBackupDB.ToString(), sValue = value });
                }
              
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only forces a garbage collection; the worker and its event handlers are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Needs a connection and a positive AccountNumber before it does anything. It then sets
        /// the cancelling UI, asks the worker to stop, waits five seconds and asks the server to
        /// cancel the upload. If the server confirms and isSync is set, SynchBackupDB becomes
        /// "False" and isRefresh receives false. The popup closes in every case.
        /// </summary>
        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                if(!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }
                if (Common.AccountNumber <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return;
                }
                
                Device.BeginInvokeOnMainThread(() => {
                    btnCancel.IsEnabled = false;
                    gifLoad.IsVisible = false;
                    gifCancle.IsVisible = true;
                    lblUploading.Text = "Cancelling...";
                });
                backgroundWorker.CancelAsync();
                await Task.Delay(5000);
                bool isCancelUploadDatabase = await Common.supportAPI.CancelSubmitUserDatabaseProcess();
                if (isCancelUploadDatabase)
                {
                    backgroundWorker.CancelAsync();
                    if(isSync)
                    {
                            UpdateSynchOption("False");
                            isRefresh(false, EventArgs.Empty);
                    }
                    PopupService.ClosePopup();

                }
                else
                {
                    backgroundWorker.CancelAsync();
                    PopupService.ClosePopup();
                }
            }
            catch (Exception xcep)
            {
                // On an exception the popup closes and isRefresh is raised with false whether or
                // not isSync is set.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + xcep.ToString());
                PopupService.ClosePopup();
                isRefresh(false, EventArgs.Empty);
                Common.DisplayErrorMessage(xcep.Message);

            }
            finally
            {
                App.InitialCheck();
            }
        }
    }
}
