/*
 * Starts the app: the constructor opens the SQLite databases for the running platform, checks
 * their integrity, creates the log file and then shows the master page. Shared state lives in
 * public static fields that other code reads, such as the database connections, screen size and
 * display settings. Once the app has started, a repeating timer clears caches. When the app goes
 * to sleep, an open camera page is popped.
 */
using SQLite;
using System;

using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using HtmlAgilityPack;
using TheInventoryManager.Views;

using Xamarin.Forms.Xaml.Diagnostics;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Views.MasterPage;

namespace TheInventoryManager
{
    public partial class App : Application, IDisposable
    {
        /// <summary>
        /// Main data connection, assigned by InitialCheck on Android, iOS and Windows, so it is
        /// null until the constructor has run.
        /// </summary>
        public static SQLiteConnection dbConn;
        public static SQLiteConnection dbConnTemplate;
        /// <summary>
        /// Assigned only on iOS, from a file-based connection, and closed in InitialCheck's catch
        /// block if setup throws.
        /// </summary>
        public static SQLiteConnection dbConniOS;
        public static string version { get; set; } = string.Empty;
        public static string AppVersionName { get; set; } = string.Empty;
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
        public static string DataBasePath { get; set; } = string.Empty;
        public static DisplayOrientation Orientation;
        public static string iOSResourcePath { get; set; } = string.Empty;
        public static double incrementalValue { get; set; } = 0;
        public static bool isTimDbExist = false;
        public static bool isTemplateDbExist = false;

        public static Color barBackgroundColor { get; set; } = Color.FromHex("#0274BE");
        public static bool isGallaryPhoto { get; set; } = false;
        public static Page currPhotoPage { get; set; }
        public static string existingDBPath = string.Empty;
        public static FontSizeConverter sizeConverter = new FontSizeConverter();

        public static int RequestTimeOut { get; set; } = 20;
        
        public App()
        {
            InitializeComponent();
            // InitialCheck runs first, so the static connections are set before the log file is
            // created and before the main page is constructed.
            InitialCheck();
            FileManager.CreateLogFile();
            MainPage = new Views.MasterPage.MainPage();
        }

        protected override void OnStart()
        {
            // The cache-clearing callback runs every 10 minutes, and a new timer is started each
            // time OnStart runs.
            Device.StartTimer(TimeSpan.FromMinutes(10), () =>
            {
                Common.ClearAppCaches();
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            var currPage = ((FlyoutPage)Common.MasterPage).Detail;
            // If the app sleeps while the camera page is shown, the flag is cleared and that page
            // is popped from the Detail navigation stack.
            if (Common.isCurrentCameraPage)
            {
                Common.isCurrentCameraPage = false;
                ((FlyoutPage)Common.MasterPage).Detail.Navigation.PopAsync();
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        /// <summary>
        /// Chooses database file names and connection methods by platform. Android checks both
        /// databases through CheckIntegrity, passing true for the template one. Windows checks only
        /// the main database. iOS opens a third connection from TIMDATA.sqlite and runs its own
        /// check and table update on the main database instead.
        /// </summary>
        public static void InitialCheck()
        {
            try
            {
                DBIntegrityHelper dBIntegrityHelper = new DBIntegrityHelper();

                if (Device.OS == TargetPlatform.Android)
                {

                    dbConn = DependencyService.Get<ISQLite>().GetConnection("TIMDATA.db");
                    CheckIntegrity(dbConn.DatabasePath, false);

                    dbConnTemplate = DependencyService.Get<ISQLite>().GetConnection("TIMTEMPLATEDATA.db");
                    CheckIntegrity(dbConnTemplate.DatabasePath, true);
                }
                 else if (Device.OS == TargetPlatform.iOS)
                {
                    dbConn = DependencyService.Get<ISQLite>().GetConnection("TimDB.db");
                    dbConnTemplate = DependencyService.Get<ISQLite>().GetConnection("TimTemplateDB.db");
                    dbConniOS = DependencyService.Get<ISQLite>().GetConnectionFromFile("TIMDATA.sqlite");

                    dBIntegrityHelper.iOSIntegrityCheck(dbConn.DatabasePath);
                    dBIntegrityHelper.UpdateTabelWithNewAdded();
                }
                else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    dbConn = DependencyService.Get<ISQLite>().GetConnections("TIMDATA.db");
                    CheckIntegrity(dbConn.DatabasePath, false);


                    dbConnTemplate = DependencyService.Get<ISQLite>().GetConnections("TIMTEMPLATEDATA.db");
                }


                
            }
            catch (System.Exception ex)
            {
                // On any failure, the error is logged, the iOS file connection is closed if it was
                // opened, and the message is shown without awaiting the returned task.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                dbConniOS?.Close();
                _ = Common.DisplayErrorMessage(ex.Message);
            }

        }

       

        /// <summary>
        /// Runs the helper's integrity check on the given path, and only the main (non-template)
        /// database then gets its tables updated. Errors are logged and swallowed, so InitialCheck
        /// goes on to open the next database even when one check fails.
        /// </summary>
        public static void CheckIntegrity(string dbPath, bool isTemplateData)
        {
            try
            {
                DBIntegrityHelper dBIntegrityHelper = new DBIntegrityHelper();
                dBIntegrityHelper.IntegrityCheck(dbPath, isTemplateData);

                if (!isTemplateData)
                {
                    dBIntegrityHelper.UpdateTabelWithNewAdded();
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                var ex = e.Message;
                
            }

        }

        public void Dispose()
        {
            // Forces a full collection of every generation; nothing else is released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
