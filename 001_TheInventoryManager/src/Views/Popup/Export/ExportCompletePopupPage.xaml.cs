/*
 * Shows a popup page announcing that a report export has completed, with its message taken from
 * resources. Closing it with the close button or the back button raises isRefresh so the
 * subscriber can react afterwards.
 */
using System;

using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportCompletePopupPage : PopupPage, IDisposable
    {
        public event EventHandler isRefresh;
        public ExportCompletePopupPage()
        {
            InitializeComponent();
            lblMessage.Text = ResourceMessage.rptCompleted;
        }
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Raised after the base back-button handling; returning true tells the platform the
            // press has been handled.
            isRefresh(this, null);
            return true;
        }

        protected override bool OnBackgroundClicked()
        {

            base.OnBackgroundClicked();
            return false;
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so that a second tap while the popup is closing is ignored.
                btnClose.IsEnabled = false;
                PopupService.ClosePopup();
                isRefresh(this, null);
            }
            catch (Exception ex)
            {
                // Failures from closing the popup or from the isRefresh handler are logged, then
                // shown to the user.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a collection of every generation and releases no resources itself.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
