using System;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.SubmitDatabase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.BackUpRestore
{
    /// <summary>
    /// Backs the user's database up to the server (SubmtDbPopupPage) and restores it from there
    /// (DownloadDbPopupPage); DatabaseCompletedPopupPage tells the user when either has finished.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackUpRestorePage : ContentPage
    {
        private int accountNo;

        public BackUpRestorePage(int accountNo)
        {
            InitializeComponent();
            this.accountNo = accountNo;
            btnBackUp.Text = ResourceMessage.strDbUploadTitle;
            btnRestore.Text = ResourceMessage.strDbRestoreTitle;
        }

        private async void btnBackUp_Clicked(object sender, EventArgs e)
        {
            // As before all online work, a fresh sign-in gives the session's token.
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var page = new SubmtDbPopupPage(App.dbConn.DatabasePath, false);
            page.isRefresh += (s, ev) => Completed(s, ResourceMessage.dbComplete, ResourceMessage.dbSubmited);
            PopupNavigation.PushAsync(page);
        }

        private async void btnRestore_Clicked(object sender, EventArgs e)
        {
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var page = new DownloadDbPopupPage();
            // The restore closes App.dbConn and writes the file under it, so the connection is
            // opened again whatever the outcome.
            page.isRefresh += (s, ev) =>
            {
                App.InitialCheck();
                Completed(s, ResourceMessage.strRestoreDbComplete, ResourceMessage.strRestoredDbSuccess);
            };
            PopupNavigation.PushAsync(page);
        }

        /// <summary>
        /// The popups raise isRefresh with "FileSaved" on success, else with the failure text.
        /// </summary>
        private void Completed(object result, string title, string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Convert.ToString(result) == "FileSaved")
                {
                    var page = new DatabaseCompletedPopupPage(title, message);
                    page.isRefresh += (s, ev) => { };
                    PopupNavigation.PushAsync(page);
                }
                else if (!string.IsNullOrEmpty(result as string))
                {
                    Common.DisplayErrorMessage(result as string);
                }
            });
        }
    }
}
