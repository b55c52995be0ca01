/*
 * Downloads the user's database backup from the support API, saves it as a local file, and then
 * feeds that file chunk by chunk to a platform SQLite service on a background worker to restore
 * the app's database. OnAppearing gets the backup path and bytes, AddLocalStorage writes them to
 * disk and opens them once with SQLite, and BindData sets the shared fields path, dbSize and
 * dataStartPosition before it starts the worker. DoWork advances dataStartPosition and reports
 * numeric progress codes, which ProgressChanged turns into label updates, closing the popup and
 * raising isRefresh with messageResult. Device sleep is disabled on appearing and enabled again
 * when the worker completes.
 */
using PCLStorage;
using Rg.Plugins.Popup.Pages;
using SQLite;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.SubmitDatabase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadDbPopupPage : PopupPage, IDisposable
    {
        SettingsService settingsService;
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Starts as the constructor argument. AddLocalStorage replaces it with the saved backup's
        /// path, which BindData measures, DoWork reads and progress code 2 deletes.
        /// </summary>
        public string path;
        /// <summary>
        /// Byte offset of the next chunk. DoWork advances it after each accepted chunk and loops
        /// until it reaches dbSize, and ProgressChanged reads it to show the megabytes done.
        /// </summary>
        public long dataStartPosition;
        /// <summary>
        /// Length in bytes of the saved backup file, set by BindData.
        /// </summary>
        public long dbSize;

        /// <summary>
        /// Raised with messageResult as sender after progress codes 2 and 6, and with false as
        /// sender from the cancel button's catch.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// 51200 bytes is 50 KB, and BindData assigns the same value again before each run.
        /// </summary>
        public int MAX_BUFFER_SIZE = 51200;
        /// <summary>
        /// Set by DoWork before it reports a code: "FileSaved" on success, or the service reply or
        /// exception text on failure.
        /// </summary>
        public string messageResult = string.Empty;
        /// <summary>
        /// Only prepares the worker; its handlers are attached later by BindData.
        /// </summary>
        public DownloadDbPopupPage(string path = null)
        {
            InitializeComponent();
            this.path = path;
            settingsService = new SettingsService();

            //...Start The BackGround Worker
            backgroundWorker = new BackgroundWorker();
            // CancelAsync, which the back button, cancel button and progress handler call, throws
            // InvalidOperationException unless this flag is true.
            backgroundWorker.WorkerSupportsCancellation = true;
            // ReportProgress in DoWork would throw InvalidOperationException without this flag.
            backgroundWorker.WorkerReportsProgress = true;
            lblMessageInsruct.Text = ResourceMessage.strDownloadNote;

        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            bindGIF();
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ISleepOnOff>().Disable();
            });
            // A successful response carries the backup's server path as a string in Value; an
            // empty path means the user has no backup.
            var response = await Common.supportAPI.RestoreUserDatabase(Common.UserName);

            if (response.IsSucess)
            {
                string path = response.Value as string;
                if (!string.IsNullOrWhiteSpace(path))
                {
                    lblUploading.Text = "Downloading...";
                    // Shows 0.00 MB as a placeholder until BindData knows the real file size.
                    string downloadedSize = string.Format("{0:0.00}", 0);
                    lblTotalSize.Text = string.Format("{0} {1}", downloadedSize, "MB");
                    lblDownloadedSize.Text = "0";
                    // The file's contents come back as a byte array in Value, which
                    // AddLocalStorage writes to disk.
                    var url = await Common.supportAPI.DownloadDabaseFile(path);
                    if (url.IsSucess)
                    {
                        byte[] byteArray = url.Value as byte[];
                        if (byteArray != null)
                        {
                            await AddLocalStorage(byteArray);
                        }
                    }
                }
                else
                {
                    // No stored backup for this user, so the popup closes without downloading.
                    Common.DisplayInfoTopMessage(ResourceMessage.strDbNotExits);
                    PopupService.ClosePopup();
                    return;
                }
            }
            else
            {
                Common.DisplayErrorMessage(response.ErrorMessage);
                PopupService.ClosePopup();
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Only sets CancellationPending. DoWork notices it at its next check, before reading
            // or after writing a chunk.
            backgroundWorker.CancelAsync();
            btnCancel.IsEnabled = false;
            gifLoad.IsVisible = false;
            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Sleep is enabled again here only on iOS and Android; RunWorkerCompleted enables it
            // on every platform.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<ISleepOnOff>().Enable();
            }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #region Region To Store DbFile
        /// <summary>
        /// If any step throws, for example the SQLite query because the bytes are not a database
        /// with an invrooms table, the catch logs and shows the error and BindData is never
        /// reached.
        /// </summary>
        public async Task AddLocalStorage(byte[] dbFileByte)
        {
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(ResourceMessage.strDbDirectoryName, CreationCollisionOption.OpenIfExists);
                IFile file;
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    // Windows targets await the create call; the other platforms block on Result
                    // instead.
                    file = await folder.CreateFileAsync(ResourceMessage.strDbFileName, CreationCollisionOption.ReplaceExisting);
                }
                else
                {
                    file = folder.CreateFileAsync(ResourceMessage.strDbFileName, CreationCollisionOption.ReplaceExisting).Result;
                }
                Stream Stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite);

                if (Stream != null)
                    await Stream.WriteAsync(dbFileByte, 0, dbFileByte.Length);


                SQLiteConnection conn1 = new SQLiteConnection(file.Path, true);
                // The row count is not used further; only whether the query succeeds matters for
                // reaching BindData.
                var data = conn1.Query<invrooms>("Select * from [invrooms]").ToList().Count();
                conn1.Close();

                Stream.Close();

                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.Windows)
                {
                    // Closes the app's shared connection on Android and Windows only; iOS keeps it
                    // open during the restore.
                    App.dbConn.Close();
                }
                // From here on, path points at the saved copy that BindData measures and DoWork
                // reads.
                path = file.Path;

                BindData();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Picks each platform's asset base. On any other platform the base stays empty, so Combine
        /// yields the bare file name.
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
                gifLoad.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(path, "download.html") };
                gifCancle.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(path, "load.html") };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Attaches the worker handlers with +=, so it expects one call per page; a second call
        /// would run each handler twice.
        /// </summary>
        public void BindData()
        {
            try
            {
                //...Set Cuttent Chunk Index To 0...
                dataStartPosition = 0;

                //...Max Buffer Size Is 50 KB...
                MAX_BUFFER_SIZE = 1024 * 50;

                //...Get Total Size...
                dbSize = new FileInfo(path).Length;
                // For example, a 5,242,880-byte file shows as 5.00 MB.
                string downloadedSize = string.Format("{0:0.00}", ConvertBytesToMegabytes(dbSize));
                lblTotalSize.Text = string.Format("{0} {1}", downloadedSize, "MB");
                lblDownloadedSize.Text = "0";
                lblUploading.Text = "Restoring...";
                //...Start Backgroung Worker Process...
                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    // The chunks go to a fresh ".restore" file beside the live database, which it
                    // replaces only once the whole file is written, so a restore cut short leaves the
                    // live database as it was.
                    DependencyService.Get<ISQLite>().EmptyDbFile("TIMDATA.db.restore");
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    // iOS restores into a differently named file than Android and Windows.
                    DependencyService.Get<ISQLite>().EmptyDbFile("TimDB.db.restore");
                }

                backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                // RunWorkerAsync throws InvalidOperationException if the worker is already busy,
                // and the catch below then logs it.
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Divides in float, so 1,572,864 bytes gives 1.5 MB.
        /// </summary>
        public double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }

        /// <summary>
        /// Runs on a worker thread. Example with dbSize 120,000 and a 51,200 buffer: chunks of
        /// 51,200 at 0, 51,200 at 51,200, then 17,600 at 102,400, which brings dataStartPosition to
        /// 120,000 and ends the loop.
        /// </summary>
        void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                using (FileStream fileStream = System.IO.File.OpenRead(path))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    {
                        do
                        {
                            // Forces a full collection before each chunk buffer is allocated.
                            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                            //...Check For CancellationPending...
                            if (backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            //...Set The Buffer Size...
                            byte[] data = new byte[MAX_BUFFER_SIZE];

                            //...Check The remainin datasize. If it's less than MaxBufferSize then assign remaining size...
                            if (dataStartPosition + data.Length > dbSize)
                                data = new byte[dbSize - dataStartPosition];

                            //...Read The Bytes...
                            if (binaryReader.Read(data, 0, data.Length) > 0)
                            {
                                // The service answers "ChunkSaved" for an intermediate chunk and
                                // "FileSaved" for the last one. An empty reply or any other text
                                // ends the restore with code 6.
                                string isFinalCallBack = string.Empty;
                                if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                                {
                                    // Offset and total size are narrowed to int, so
                                    // Convert.ToInt32 throws on a backup over int.MaxValue bytes
                                    // (about 2 GB); the catch below ends the restore through code 6
                                    // with that message.
                                    isFinalCallBack = DependencyService.Get<ISQLite>().RestoreConnection("TIMDATA.db.restore", data, Convert.ToInt32(dataStartPosition), Convert.ToInt32(dbSize), data.Length).Result;
                                }
                                else if (Device.OS == TargetPlatform.iOS)
                                {
                                    isFinalCallBack = DependencyService.Get<ISQLite>().RestoreConnection("TimDB.db.restore", data, Convert.ToInt32(dataStartPosition), Convert.ToInt32(dbSize), data.Length).Result;
                                }
                                if (!string.IsNullOrEmpty(isFinalCallBack))
                                {

                                    // This check runs after the chunk has been written but before
                                    // dataStartPosition moves, so a cancel here leaves the offset
                                    // at the start of that chunk.
                                    if (backgroundWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }

                                    if (dataStartPosition + data.Length > dbSize)
                                    {
                                        int size = Convert.ToInt32(dbSize - dataStartPosition);
                                        //...Update The Datastart postion with Databuffer Length...
                                        dataStartPosition += size;
                                    }
                                    else
                                    {
                                        //...Update The Datastart postion with Databuffer Length...
                                        dataStartPosition += data.Length;
                                    }
                                    //..Check File is restored or not...
                                    if (isFinalCallBack.Equals("FileSaved"))
                                    {
                                        // The live database's path differs by platform, matching
                                        // the restore file names used in BindData.
                                        string dbPath = DependencyService.Get<ISQLite>().GetDatabasePath(Device.OS == TargetPlatform.iOS ? "TimDB.db" : "TIMDATA.db");
                                        // Moves the finished restore file over the live database
                                        // without keeping a backup copy (null), so the restore
                                        // file no longer exists afterwards.
                                        System.IO.File.Replace(dbPath + ".restore", dbPath, null);
                                        // Set before ReportProgress so the code 2 handler raises
                                        // isRefresh with "FileSaved".
                                        messageResult = "FileSaved";
                                        backgroundWorker.ReportProgress(2);
                                        // Jumps to the loop test; after the last chunk
                                        // dataStartPosition equals dbSize, so the loop ends.
                                        continue;
                                    }
                                    else if (isFinalCallBack.Equals("ChunkSaved"))
                                    {
                                        backgroundWorker.ReportProgress(1);
                                        continue;
                                    }
                                    else
                                    {
                                        // An unknown reply also ends with code 6, and
                                        // messageResult keeps whatever value it already had.
                                        backgroundWorker.ReportProgress(6);
                                        e.Cancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    // An empty reply leaves messageResult empty before the code 6
                                    // handler passes it on.
                                    messageResult = isFinalCallBack;
                                    backgroundWorker.ReportProgress(6);
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                        //...Loop till complete file restore...
                        while (dataStartPosition < dbSize);
                    }
                    fileStream.Close();
                }
            }
            catch (Exception ex1)
            {
                // Exceptions from reading, from Convert.ToInt32 or from File.Replace all end here;
                // the worker reports code 6 but does not set e.Cancel.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex1.ToString());
                messageResult = ex1.Message;
                backgroundWorker.ReportProgress(6);
            }
        }

        /// <summary>
        /// Raised through the context captured when BindData started the worker from the page, so
        /// it updates controls directly.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 0)
                {
                    proggress.Progress = 0;
                    await Task.Delay(250);
                }
                else if (e.ProgressPercentage == 1)
                {
                    // The label shows dataStartPosition as it stands after the one-second delay.
                    // The bar is set to 1 on every chunk, so only the label follows the real
                    // position.
                    await Task.Delay(1000);
                    string downloadedSize = string.Format("{0:0.00}", ConvertBytesToMegabytes(dataStartPosition));
                    lblDownloadedSize.Text = string.Format("{0}", downloadedSize);
                    proggress.Progress = 1;
                }
                else if (e.ProgressPercentage == 2)
                {
                    backgroundWorker.CancelAsync();
                    // Deletes the downloaded copy once its contents have replaced the live
                    // database.
                    System.IO.File.Delete(path);
                    PopupService.ClosePopup();
                    isRefresh.Invoke(messageResult, EventArgs.Empty);
                }
                else if (e.ProgressPercentage == 5)
                {
                    // Code 5 closes the popup without raising isRefresh.
                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    PopupService.ClosePopup();
                }
                else if (e.ProgressPercentage == 6)
                {
                    backgroundWorker.CancelAsync();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    PopupService.ClosePopup();
                    // Code 6 passes the error text, or an empty string, to listeners as the
                    // sender.
                    isRefresh.Invoke(messageResult, EventArgs.Empty);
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
        /// Runs after DoWork returns, whether it finished, was cancelled or stopped in its catch.
        /// </summary>
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DependencyService.Get<ISleepOnOff>().Enable();
                // The worker has already finished here, so this call only sets the cancellation
                // flag.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Region Control Events

        /// <summary>
        /// Closes the popup without asking the worker to cancel.
        /// </summary>
        void lblClosePopup_Tapped(System.Object sender, System.EventArgs e)
        {
            PopupService.ClosePopup();
        }
        void BtnCancel_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The control changes are posted to the main thread, while cancellation and
                // closing happen at once.
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCancel.IsEnabled = false;
                    gifLoad.IsVisible = false;
                });
                backgroundWorker.CancelAsync();
                PopupService.ClosePopup();
                return;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                PopupService.ClosePopup();
                // On failure, listeners get false as the sender instead of a message string.
                isRefresh.Invoke(false, EventArgs.Empty);
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on both paths, including after the return in the try block.
                App.InitialCheck();
            }
        }

        public void Dispose()
        {
            // Only forces a full garbage collection; it releases neither the worker nor the file.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion Region


    }
}
