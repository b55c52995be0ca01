/*
 * Shows two lists of report templates from ReportService, one for inventory and one for
 * inspection, and turns a tap on either list into navigation. The constructor loads both lists
 * once and sizes each list view to fit its rows. Tapping an inspection template pushes a
 * LayoutPage directly. Tapping an inventory template first shows a popup menu of report kinds,
 * then pushes an AddNewReportPage for the kind chosen. Both tap handlers clear the list selection
 * and log and display any exception instead of letting it escape, and the constructor's account
 * number is passed to every page they open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplatePage : ContentView, IDisposable
    {
        readonly ReportService reportService = new ReportService();

        /// <summary>
        /// Account number set once in the constructor and passed to each page pushed from the tap
        /// handlers.
        /// </summary>
        int accountNo;
        public TemplatePage(int accountNo)
        {
            InitializeComponent();
            Common.Orientation(Utility.Orientation.Unspecified);
            this.accountNo = accountNo;

            List<address> inventroy = reportService.GetAllInventoryTemplates();
            List<address> inspection = reportService.GetAllInspectionTemplates();

            lblInventroyTitle.Text = "Inventory Templates";
            flvinventroyReport.ItemsSource = inventroy.ToList();
            // Height is a 50-unit base plus 51 per row, so 3 templates give 50 + 153 = 203, and an
            // empty list still gets 50.
            flvinventroyReport.HeightRequest = 50 + (inventroy.Count() * 51);

            lblInspectionTitle.Text = "Inspection Templates";
            flvInspectionReport.ItemsSource = inspection.ToList();
            flvInspectionReport.HeightRequest = 50 + (inspection.Count() * 51);
        }

        private void flvInspectionReport_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var lst = sender as ListView;
                if (lst != null)
                {
                    // Clearing the selection lets the same row be tapped again and raise this
                    // handler again.
                    lst.SelectedItem = null;
                }
                var x = e.Item as address;
                // The literal "Template" is passed along with the tapped template's InventoryID,
                // JobType and ReportTitle.
                Navigation.PushAsync(new LayoutPage(accountNo, x.InventoryID, "Template", x.JobType, x.ReportTitle));
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, goes to the log file, while the user
                // sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void flvinventroyReport_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var lst = sender as ListView;
                if (lst != null)
                {
                    lst.SelectedItem = null;
                }
                var objAddress = e.Item as address;
                // These six option strings are also the values matched in the switch below, so
                // renaming a label here needs the same change in its case.
                RoomOptionMenuPopupPage actionSheetMenu = new RoomOptionMenuPopupPage(new string[] { "Inventory", "Check In", "Inventory + Check In", "Schedule of Condition", "Mid Term", "Check Out" }, ResourceMessage.option);
                PopupNavigation.PushAsync(actionSheetMenu);

                // The chosen option is read from the sender's ToString, and a value that matches
                // no case opens nothing.
                actionSheetMenu.isRefresh += (se, ev) =>
                {
                    var opt = se.ToString();
                    switch (opt)
                    {
                        case "Inventory":
                            // The cases differ only in the report kind passed third, and the fixed
                            // 0 and "" arguments are the same in all of them.
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Inventory", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                        case "Check In":
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Check In", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                        case "Inventory + Check In":
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Inventory + Check In", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                        case "Schedule of Condition":
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Schedule of Condition", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                        case "Mid Term":
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Mid Term", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                        case "Check Out":
                            Navigation.PushAsync(new AddNewReportPage(accountNo, objAddress.InventoryID, "Check Out", "Template", objAddress.JobType, 0, "", objAddress.ReportTitle));
                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Dispose releases nothing itself and only forces a blocking collection of every
        /// generation.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
