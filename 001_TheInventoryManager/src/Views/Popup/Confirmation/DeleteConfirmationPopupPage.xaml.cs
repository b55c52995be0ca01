/*
 * Shows a yes/no confirmation with a title, a message and an optional timestamp, and reports the
 * answer to the caller. The caller subscribes to isRefresh, whose sender is a boxed bool (true for
 * Yes, false for No), and the popup then closes itself through PopupService. Handler errors are
 * logged through FileManager and shown through Common instead of being thrown.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Confirmation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteConfirmationPopupPage : PopupPage,IDisposable
    {
        /// <summary>
        /// Needs a subscriber before any button is pressed, or Invoke throws and the popup stays
        /// open after the error is shown.
        /// </summary>
        public event EventHandler isRefresh;
        public DeleteConfirmationPopupPage(string title, string message, string LocalCreatedDateTime = null)
        {
            InitializeComponent();
            lblTitle.Text = title;
            lblMessage.Text = message;
            if (LocalCreatedDateTime != null)
            {
                // Uses the current culture and throws on an unreadable string, which the
                // constructor does not catch; under an English culture, "2021-03-05 09:07:09" is
                // shown as "05 Mar 2021 09:07:09".
                DateTime? Localdatetime = DateTime.Parse(LocalCreatedDateTime);
                string date = Localdatetime.Value.ToString("dd MMM yyyy hh:mm:ss");
                lblDate.Text = date;
            }
        }

        public async void AnnimationIn()
        {
            try
            {
                // Collapsing the content instantly makes the 500 ms bounce grow it from nothing.
                await this.Content.ScaleTo(0, 0, Easing.Linear);
                await this.Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BtnYes_Clicked(object sender, EventArgs e)
        {
            try
            {
                isRefresh.Invoke(true, EventArgs.Empty);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BtnNo_Clicked(object sender, EventArgs e)
        {
            try
            {
                isRefresh.Invoke(false, EventArgs.Empty);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces an immediate blocking collection across every generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
