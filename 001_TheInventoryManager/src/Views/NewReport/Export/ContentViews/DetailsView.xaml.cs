/*
 * Fills a read-only details panel for one inventory report from the address record that
 * ReportService returns for its inventory id. The constructor builds the XAML, keeps the id and
 * creates the service, then binds. Binding shortens over-long text before showing it and derives a
 * status label from the export and completion flags. Failures are reported through
 * Common.DisplayErrorMessage, and Dispose only forces a garbage collection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
namespace TheInventoryManager.Views.NewReport.Export.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsView : ContentView, IDisposable
    {
        ReportService reportService;
        int inventoryId;

        address address;
        public DetailsView(int inventoryId)
        {
            try
            {
                InitializeComponent();
                
                this.inventoryId = inventoryId;

                address = new address();

                // reportService has to exist before the bind call below; otherwise
                // BindAddressDetails throws and ends up in its own catch.
                reportService = new ReportService();

                BindAddressDetails(inventoryId);
            }
            catch (Exception ex)
            {
                // Errors caught here are only shown, not logged; errors raised inside
                // BindAddressDetails are logged by that method's catch.
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        public void BindAddressDetails(int inventoryId)
        {
            try
            {
                var obj = reportService.GetAddressByInvId(inventoryId);

                // When no record comes back, every label keeps its XAML value.
                if(obj != null)
                {
                    lblReportNo.Text = Convert.ToString(obj.InventoryID);
                    lblJobType.Text = obj.JobType;
                    // Text over the limit is cut well below it: a 120-character Addr1 becomes its
                    // first 80 characters, while one of exactly 100 stays whole. The shortened
                    // text is written back into obj.
                    if (!string.IsNullOrWhiteSpace(obj.Addr1) && obj.Addr1.Length > 100)
                    {
                        obj.Addr1 = obj.Addr1.Substring(0, 80);
                    }
                    lblLine1.Text = obj.Addr1;
                    if (!string.IsNullOrWhiteSpace(obj.Addr2) && obj.Addr2.Length > 100)
                    {
                        obj.Addr2 = obj.Addr2.Substring(0, 80);
                    }
                    lblLine2.Text = obj.Addr2;
                    // The remaining fields use a 50-character limit and a 30-character cut, so a
                    // 51-character town shows 30 characters.
                    if (!string.IsNullOrWhiteSpace(obj.TownCity) && obj.TownCity.Length > 50)
                    {
                        obj.TownCity = obj.TownCity.Substring(0, 30);
                    }
                    lblCity.Text = obj.TownCity;
                    if (!string.IsNullOrWhiteSpace(obj.County) && obj.County.Length > 50)
                    {
                        obj.County = obj.County.Substring(0, 30);
                    }
                    lblCountry.Text = obj.County;
                    if (!string.IsNullOrWhiteSpace(obj.Postcode) && obj.Postcode.Length > 50)
                    {
                        obj.Postcode = obj.Postcode.Substring(0, 30);
                    }
                    lblZipCode.Text = obj.Postcode;
                    if (!string.IsNullOrWhiteSpace(obj.TenantName) && obj.TenantName.Length > 50)
                    {
                        obj.TenantName = obj.TenantName.Substring(0, 30);
                    }
                    lblTenantName.Text = obj.TenantName;
                    if (!string.IsNullOrWhiteSpace(obj.PreparedBy) && obj.PreparedBy.Length > 50)
                    {
                        obj.PreparedBy = obj.PreparedBy.Substring(0, 30);
                    }
                    lblPreparedBy.Text = obj.PreparedBy;

                    lblDateCreated.Text = obj.displayLocalCreatedDateTime;
                    lblDateExported.Text = obj.displayExportedDateTime;
                    if (!string.IsNullOrWhiteSpace(obj.Client) && obj.Client.Length > 50)
                    {
                        obj.Client = obj.Client.Substring(0, 30);
                    }
                    // Only a null or empty Client becomes "None"; whitespace-only text is shown as
                    // it is.
                    lblClientName.Text = !string.IsNullOrEmpty(obj.Client) ? obj.Client : "None";
                    // A report that is Completed but not Exported is also shown as "Exported".
                    if (obj.Exported || obj.Completed)
                    {
                        lblStatus.Text = "Exported";
                    }
                    else
                    {
                        lblStatus.Text = "Not Exported";
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception, stack trace included, goes to the log file; the user sees
                // only the message.
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] "+ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking collection of every generation; no field is released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
