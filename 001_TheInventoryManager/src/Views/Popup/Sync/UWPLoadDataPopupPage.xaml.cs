/*
 * Copies two given SQLite databases through the platform ISQLite service while a popup shows a
 * wait message, then reports the outcome. OnAppearing starts BindData without awaiting it.
 * BindData copies the TIM database and then the template database, one after the other. The OK
 * button on the completion panel closes the popup and raises isRefresh.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UWPLoadDataPopupPage : PopupPage, IDisposable
    {

        SQLite.SQLiteConnection timDb;
        SQLite.SQLiteConnection templateDb;
        /// <summary>
        /// Raised after the OK button closes the popup.
        /// </summary>
        public event EventHandler isRefresh;

        public UWPLoadDataPopupPage(SQLite.SQLiteConnection timDb, SQLite.SQLiteConnection templateDb)
        {
            InitializeComponent();
            this.timDb = timDb;
            this.templateDb = templateDb;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblMessage.Text = Resource.ResourceMessage.strWaitProcessData;
            BindData(timDb, templateDb);
        }

        /// <summary>
        /// Because this is async void, OnAppearing returns at once, and any exception has to be
        /// caught here.
        /// </summary>
        public async void BindData(SQLite.SQLiteConnection timDb, SQLite.SQLiteConnection templateDb)
        {
            try
            {
                await Task.Delay(2000);
                // This copy finishes before the template copy starts.
                bool isInserted = await DependencyService.Get<ISQLite>().InsertTimDB(timDb);

                bool isNativeDBinserted = await DependencyService.Get<ISQLite>().InserTemplateDb(templateDb);
                // The completion panel, and with it the OK button, appears only when both copies
                // report success; otherwise an error is shown and the popup is closed.
                if (isInserted && isNativeDBinserted)
                {
                    slMainContent.IsVisible = false;
                    slComplete.IsVisible = true;
                }
                else
                {
                    Common.DisplayErrorMessage("The data could not be loaded.");
                    PopupService.ClosePopup();
                }
            }
            catch(Exception ex)
            {

                // Unlike the failed-result branch, this path leaves the popup open.
                FileManager.SaveLog($"{Environment.NewLine} {" [Error] "} {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);

            }
        }


        protected override bool OnBackgroundClicked()
        {
            base.OnBackgroundClicked();
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }

        private void btnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so a second tap cannot close the popup and raise the event again.
                btnOk.IsEnabled = false;
                PopupService.ClosePopup();
                isRefresh(this, null);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                throw;
            }
        }

 
        public void Dispose()
        {

            // Forces a blocking collection of every generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
