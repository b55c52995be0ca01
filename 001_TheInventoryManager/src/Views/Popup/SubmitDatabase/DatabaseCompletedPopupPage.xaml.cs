/*
 * Displays a popup with a caller-supplied title and message that only the close button can
 * dismiss. That button closes it through PopupService, then raises isRefresh so the opener can
 * react; any exception on that path is logged to file and shown.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.SubmitDatabase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatabaseCompletedPopupPage : PopupPage, IDisposable
    {
        public event EventHandler isRefresh;
        public DatabaseCompletedPopupPage(string title, string message)
        {
            InitializeComponent();
            lblTitle.Text = title;
            lblMessage.Text = message;
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            base.OnBackgroundClicked();
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }
        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling first stops repeated taps from closing twice.
                btnClose.IsEnabled = false;
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void Dispose()
        {
            // Forces a full blocking collection of every generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
