/*
 * Shows a popup for viewing and editing the address stored for one inventory, then saving it back.
 * The constructor keeps the inventory id and creates the two services. Each time the page appears,
 * it sets keyboards on the entries and loads the stored address as the BindingContext. The Update
 * button validates the fields, sends a copy of the bound address to the export service, closes
 * every popup and raises isRefresh with an EventPara whose isUpdated reports whether the save
 * worked. Handlers catch exceptions, write them to the log file and show the message instead of
 * rethrowing.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.ConfirmAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Raised by btnUpdate_Clicked after a save attempt. The EventPara argument's isUpdated
        /// tells the subscriber whether UpdateAddress returned true.
        /// </summary>
        public event EventHandler isRefresh;
        ReportService reportService;
        ExportService exportService;
        /// <summary>
        /// Set once in the constructor and reused on every appearance to reload the address.
        /// </summary>
        int inventoryId;

        public AddressPopupPage(int inventoryId)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.reportService = new ReportService();
            this.exportService = new ExportService();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Word capitalisation with suggestions for the name and address fields. The postcode
            // below uses character capitalisation, so every letter typed is upper case.
            txtAddress1.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
            txtAddress2.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
            txtTownCity.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
            txtCountry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
            txtTenantName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
            txtPostcode.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);
            // Each Focused handler applies a keyboard again when its entry gains focus.
            txtAddress1.Focused += TxtAddress1_Focused;
            txtAddress2.Focused += TxtAddress2_Focused;
            txtTownCity.Focused += TxtTownCity_Focused;
            txtCountry.Focused += TxtCountry_Focused;
            txtTenantName.Focused += TxtTenantName_Focused;
            txtPostcode.Focused += TxtPostcode_Focused;

            // Runs on every appearance, so showing the popup again reloads the stored values into
            // the entries.
            GetAddressByInvId(inventoryId);
        }
        private void TxtPostcode_Focused(object sender, FocusEventArgs e)
        {
            this.txtPostcode.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);
        }
        private void TxtAddress2_Focused(object sender, FocusEventArgs e)
        {
            this.txtAddress1.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
        }
        private void TxtAddress1_Focused(object sender, FocusEventArgs e)
        {
            this.txtAddress1.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
        }
        private void TxtTenantName_Focused(object sender, FocusEventArgs e)
        {
            this.txtTenantName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
        }
        private void TxtCountry_Focused(object sender, FocusEventArgs e)
        {
            this.txtCountry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
        }
        private void TxtTownCity_Focused(object sender, FocusEventArgs e)
        {
            this.txtTownCity.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord | KeyboardFlags.Suggestions);
        }
        /// <summary>
        /// Looks up the address for the given inventory. When the service returns null,
        /// BindingContext is not changed, so the entries keep whatever they were bound to before.
        /// Failures are logged and shown rather than rethrown.
        /// </summary>
        private void GetAddressByInvId(int inventoryId)
        {
            try
            {
                Domain.Local.address _address = reportService.GetAddressByInventoryId(inventoryId);
                if (_address != null)
                {
                    this.BindingContext = _address;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        /// <summary>
        /// Scales the content to zero at once, then back to full size over 500 ms with a bounce.
        /// Because the method is async void, callers cannot await it, so its own catch is the only
        /// error handling.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await this.Content.ScaleTo(0.0f, 0);
                await this.Content.ScaleTo(1.0f, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Closes every popup on the navigation stack, not only this one.
        /// </summary>
        void lblClosePopup_Tapped(object sender, EventArgs e)
        {

            try
            {
                PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        /// <summary>
        /// Pulses the button to 1.1 scale and back, 100 ms each way, before closing all popups.
        /// </summary>
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupNavigation.Instance.PopAllAsync();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Clears all popups, then returns whatever the base page decides for the back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            PopupNavigation.Instance.PopAllAsync();
            return base.OnBackButtonPressed();
        }
        private void btnUpdate_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAddress())
                {

                    // Assumes BindingContext holds the address set by GetAddressByInvId. The
                    // object sent to UpdateAddress is a new instance with the same seven values,
                    // not the bound instance.
                    Domain.Local.address _objModel = (this.BindingContext) as Domain.Local.address;
                    Domain.Local.address objModel = new Domain.Local.address()
                    {
                        InventoryID = _objModel.InventoryID,
                        Addr1 = _objModel.Addr1,
                        Addr2 = _objModel.Addr2,
                        TownCity = _objModel.TownCity,
                        County = _objModel.County,
                        Postcode = _objModel.Postcode,
                        TenantName = _objModel.TenantName
                    };
                    // Both outcomes close all popups and raise isRefresh. Only the isUpdated flag
                    // differs.
                    if (exportService.UpdateAddress(objModel))
                    {
                        PopupNavigation.Instance.PopAllAsync();
                        isRefresh(this, new EventPara() { isUpdated = true });
                    }
                    else
                    {
                        PopupNavigation.Instance.PopAllAsync();
                        isRefresh(this, new EventPara() { isUpdated = false });
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        #region Command
        /// <summary>
        /// The return key moves focus through the entries in this order: Address1, Address2,
        /// TownCity, Country, Postcode, TenantName. TenantName has no Completed handler, so the
        /// chain ends there.
        /// </summary>
        private void TxtAddress1_Completed(object sender, EventArgs e)
        {
            txtAddress2.Focus();
        }

        private void TxtAddress2_Completed(object sender, EventArgs e)
        {
            txtTownCity.Focus();
        }
        private void TxtTownCity_Completed(object sender, EventArgs e)
        {
            txtCountry.Focus();
        }
        private void TxtCountry_Completed(object sender, EventArgs e)
        {
            txtPostcode.Focus();
        }
        private void TxtPostcode_Completed(object sender, EventArgs e)
        {
            txtTenantName.Focus();
        }
        #endregion

        #region Function
        public bool ValidateAddress()
        {
            bool result = true;
            try
            {
                if (string.IsNullOrEmpty(txtAddress1.Text) || string.IsNullOrWhiteSpace(txtAddress1.Text))
                {
                    txtAddress1.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requiredAddress1);
                    result = false;
                    return result;
                }
                else if (string.IsNullOrEmpty(txtPostcode.Text) || string.IsNullOrWhiteSpace(txtPostcode.Text))
                {
                    txtPostcode.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requiredPostcode);
                    result = false;
                    return result;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // An exception during the check counts as a failed validation, so no update is
                // attempted.
                return false;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Forces a blocking collection of every generation.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
