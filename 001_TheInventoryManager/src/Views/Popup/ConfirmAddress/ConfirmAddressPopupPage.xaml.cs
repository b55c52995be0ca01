/*
 * Shows the address tied to an inventory record in a modal popup and lets the user confirm it or
 * choose to edit it. The constructor stores the inventory id, and each appearance looks the
 * address up through the report service and makes it the page's binding context. The OK and Edit
 * buttons close all open popups and raise isRefresh with the string "OK" or "Edit" as the sender,
 * so the subscriber tells the choices apart by the sender. Handler failures are written to the log
 * file and shown as an error message instead of being thrown.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.ConfirmAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class ConfirmAddressPopupPage : PopupPage, IDisposable 
    {
        #region Private Var

        private ReportService reportService;
        private int inventoryId;

        #endregion
        #region # Events & EventFunction
        /// <summary>
        /// Raised by the confirmation buttons; the sender is the string "OK" or "Edit", not this
        /// page, and the args are always EventArgs.Empty.
        /// </summary>
        public event EventHandler isRefresh;

        #endregion
        #region # Constructor

        public ConfirmAddressPopupPage(int inventoryId)
        {
            InitializeComponent();

            this.inventoryId = inventoryId;

            reportService = new ReportService();
        }

        #endregion

        #region # OnAppearing & Private Function
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads on every appearance, so a reopened popup shows the current stored address.
            GetAddressByInvId(inventoryId);
        }

        private void GetAddressByInvId(int inventoryId)
        {
            try
            {
                address address = reportService.GetAddressByInventoryId(inventoryId);

                // When no address is found, the binding context is left unchanged, so the fields
                // keep whatever they showed before.
                if (address != null)
                {
                    BindingContext = address;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion
        #region # Open/Close Annimation

        public async void AnnimationIn()
        {
            try 
            {
                // Collapses the content instantly (zero duration) so the next step grows it from
                // nothing to full size with a 500 ms bounce.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion       

        #region # Event Button

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pulses the button to 110% and back, 100 ms each way, before closing.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);

                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion
        #region # Override

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped, so it
            // closes only through the buttons or the back button.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            return base.OnBackButtonPressed();
        }


        #endregion

        #region # Confirmation

        private void bntEdit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // PopAllAsync is not awaited, so isRefresh is raised while the popups may still be
                // closing.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                isRefresh("Edit",EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                isRefresh("OK",EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

       

        public void Dispose()
        {
            // Forces a blocking collection of every generation; nothing else is released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion


    }
}
