/*
 * Shows a confirmation popup whose message comes from a resource string, and dismissal by tapping
 * outside is disabled. Yes raises isRefresh with true as sender and then closes the popup. No only
 * closes it. Errors from either button are logged to file and shown to the user.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Forms;

namespace TheInventoryManager.Views.Popup.Confirmation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateConfirmationPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Passes no event data, so the boxed true sent as sender is the only signal subscribers
        /// receive.
        /// </summary>
        public event EventHandler isRefresh;


        public UpdateConfirmationPopupPage()
        {
            InitializeComponent();
            lblMessage.Text = ResourceMessage.strAppUpdate;
        }

        /// <summary>
        /// Disable on background click
        /// </summary>
        protected override bool OnBackgroundClicked() => false;

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Handle click event of btnYes
        /// </summary>
        void BtnYes_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Raised before closing, so an exception from a handler skips ClosePopup and the
                // popup stays open.
                this.isRefresh(true, EventArgs.Empty);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Handle click event of BtnNo
        /// </summary>
        void BtnNo_Clicked(object sender, EventArgs e)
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

        /// <summary>
        /// Force garbage collector to dispose the objects with limited refereneces
        /// </summary>
        public void Dispose()
        {
            // Only forces a blocking collection of every generation and releases nothing held by
            // this page.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
