/*
 * Shows a read-only summary of one report's address and status, looked up by inventory id. The
 * constructor builds the UI, creates a ReportService and then calls BindAddressDetails, which
 * fetches the record once and copies its fields into labels, shortening long text first. Failures
 * in either step are shown to the user as a message rather than thrown, and BindAddressDetails
 * also writes them to the log. Leaving the page or disposing it forces a full garbage collection.
 */
using System;
using Xamarin.Essentials;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsPage : ContentPage, IDisposable
    {
        ReportService reportService;

        int inventoryId;
        address address;

        public DetailsPage(int inventoryId)
        {
            try
            {
                InitializeComponent();
                // Turns off the iOS safe-area insets, so page content may extend under the status
                // bar or notch.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                Common.Orientation(Utility.Orientation.Unspecified);
                this.inventoryId = inventoryId;
                address = new address();
                reportService = new ReportService();

                // Errors raised while binding are caught and logged inside BindAddressDetails, so
                // the catch below mainly covers the setup steps above.
                BindAddressDetails(inventoryId);
            }
            catch(Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);                
            }
        }

        
        protected override void OnAppearing()
        {
            base.OnAppearing();
         }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a blocking collection of all generations each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public void BindAddressDetails(int inventoryId)
        {
            try
            {

                // This local hides the field of the same name, and the labels are filled from it.
                // If no record is found, the labels keep their XAML values.
                address address = reportService.GetAddressByInvId(inventoryId);
                if (address != null)
                {
                    lblReportNo.Text = Convert.ToString(address.InventoryID);
                    lblJobType.Text = address.JobType;
                    // Each text field has a length limit and a shorter cut length: an Addr1 of 120
                    // characters becomes its first 80, while one of 90 characters is kept whole.
                    // Null or blank values pass through unchanged.
                    if (!String.IsNullOrWhiteSpace(address.Addr1) && address.Addr1.Length > 100)
                        address.Addr1 = address.Addr1.Substring(0, 80);
                    lblLine1.Text = address.Addr1;
                    if (!String.IsNullOrWhiteSpace(address.Addr2) && address.Addr2.Length > 100)
                        address.Addr2 = address.Addr2.Substring(0, 80);
                    lblLine2.Text = address.Addr2;
                    // Shorter fields use a limit of 50 and a cut length of 30, so a 60-character
                    // town is cut to 30 characters.
                    if (!String.IsNullOrWhiteSpace(address.TownCity) && address.TownCity.Length > 50)
                        address.TownCity = address.TownCity.Substring(0, 30);
                    lblCity.Text = address.TownCity;
                    if (!String.IsNullOrWhiteSpace(address.County) && address.County.Length > 50)
                        address.County = address.County.Substring(0, 30);
                    lblCountry.Text = address.County;
                    if (!String.IsNullOrWhiteSpace(address.Postcode) && address.Postcode.Length > 50)
                        address.Postcode = address.Postcode.Substring(0, 30);
                    lblZipCode.Text = address.Postcode;

                    if (!String.IsNullOrWhiteSpace(address.TenantName) && address.TenantName.Length > 50)
                        address.TenantName = address.TenantName.Substring(0, 30);
                    lblTenantName.Text = address.TenantName;

                    if (!String.IsNullOrWhiteSpace(address.PreparedBy) && address.PreparedBy.Length > 50)
                        address.PreparedBy = address.PreparedBy.Substring(0, 30);
                    lblPreparedBy.Text = address.PreparedBy;

                    lblDateCreated.Text = address.displayLocalCreatedDateTime;
                    lblDateExported.Text = address.displayExportedDateTime;

                    if (!String.IsNullOrWhiteSpace(address.Client) && address.Client.Length > 50)
                        address.Client = address.Client.Substring(0, 30);
                    // A null or empty client shows "None", but a client made only of spaces is
                    // shown as it is.
                    lblClientName.Text = !String.IsNullOrEmpty(address.Client) ? address.Client : "None";
                    // A completed report counts as exported even when its Exported flag is false.
                    if (address.Exported || address.Completed)
                    {
                        lblStatus.Text = "Exported";
                    }
                    else
                    {
                        lblStatus.Text = "Not Exported";
                    }
                }
            }
            catch(Exception ex)
            {
                // The log gets the full exception text with its stack trace, while the user sees
                // only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }        
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
