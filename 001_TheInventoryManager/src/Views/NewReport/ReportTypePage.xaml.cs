/*
 * Shows a fixed list of seven report type names and, when one is tapped, opens AddNewReportPage
 * with that name, the label "Report Type" and the account number given to the constructor. Any
 * error while handling the tap is written to the log and shown to the user.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Utility;
using System.Collections.Generic;
using System.Linq;
using System;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportTypePage : ContentView, IDisposable
    {
        private int accountNo;
        public ReportTypePage(int accountNo)
        {
            InitializeComponent();
            Common.Orientation(Utility.Orientation.Unspecified);
            this.accountNo = accountNo;
            var reportTypeList = new List<string>();
            reportTypeList.Add("Legionella Risk Assessment");
            reportTypeList.Add("Inventory");
            reportTypeList.Add("Check In");
            reportTypeList.Add("Inventory + Check In");
            reportTypeList.Add("Schedule of Condition");
            reportTypeList.Add("Mid Term");
            reportTypeList.Add("Check Out");
            // The tapped item is this exact string, so changing a name here changes what
            // AddNewReportPage receives.
            flvReportType.ItemsSource = reportTypeList.ToList<string>();
        }

        void flvReportType_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clears the highlight so the row does not stay selected after returning.
                    listView.SelectedItem = null;
                }
                var reportType = (e.Item as string);
                Navigation.PushAsync(new AddNewReportPage(reportType, "Report Type", accountNo));
            }
            catch (Exception ex)
            {
                // Logs the full exception, including its stack trace, but shows only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region IDisposable Implementation
        public void Dispose()
        {
            // Releases no resources itself; it only forces a blocking collection of every
            // generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
