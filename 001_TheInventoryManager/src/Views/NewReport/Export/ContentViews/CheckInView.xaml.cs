/*
 * Shows the key exchange entries and meter readings for one inventory inside an export report
 * screen. The constructor stores the inventory id and report type and then calls
 * CustomOnAppearing, which picks the loads by report type and runs both list loaders. Each loader
 * asks ReportService for its rows and either binds them to its list or shows its "no data" label.
 * Pulling down either list reloads both lists. Every method catches its own exceptions and shows
 * the message instead of throwing.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.Export.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInView : ContentView, IDisposable
    {
        #region Variable

        /// <summary>
        /// Service created once per view and shared by both loaders and every refresh.
        /// </summary>
        readonly ReportService reportService;
        /// <summary>
        /// Id of the inventory whose keys and meter readings are loaded; fixed for the view's
        /// lifetime and reused on each refresh.
        /// </summary>
        readonly int inventoryId;
        /// <summary>
        /// Report type label that CustomOnAppearing compares against exact strings, so a
        /// differently spelled value loads nothing.
        /// </summary>
        readonly string reportType;

        #endregion

        #region Constructor

        public CheckInView(int inventoryId, string reportType)
        {
            try
            {
                // Must run first, because the loaders called below write to the list and label
                // controls it creates.
                InitializeComponent();
                // The fields are set before CustomOnAppearing runs, since that method reads both
                // of them.
                this.inventoryId = inventoryId;
                this.reportType = reportType;
                this.reportService = new ReportService();

                //Get data for key exchange and meter reading.
                CustomOnAppearing();
            }
            catch (Exception ex)
            {
                // Only the message is shown here; the loaders log their own errors before they
                // reach this point.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region Method

        //Get all data when reloading.
        public void CustomOnAppearing()
        {
            try
            {
                // Both branches load the same two lists. A report type matching neither branch
                // leaves both lists and labels as they were.
                if (reportType == "Check In" || reportType == "Inventory + Check In")
                {
                    GetKeyExchangeData(this.inventoryId);
                    GetMeterReadingData(this.inventoryId);
                }
                else if (reportType == "Check Out" || reportType == "Schedule of Condition" || reportType == "Check Out")
                {
                    GetKeyExchangeData(this.inventoryId);
                    GetMeterReadingData(this.inventoryId);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the log file; the
                // user sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Get data for key exchange.
        /// </summary>
        /// <param name="inventoryId"></param>
        public void GetKeyExchangeData(int inventoryId)
        {
            try
            {
                // "Key Exchange" is passed to the service as-is; the rows it returns decide what
                // the list shows.
                List<invdata> lstKeys = this.reportService.GetAllKeysByInvId(inventoryId, "Key Exchange");

                //Display data in list
                if (lstKeys.Count() > 0)
                {
                    // ToList hands the list view a new list, separate from the one the service
                    // returned.
                    this.flvKeyExhange.ItemsSource = lstKeys.ToList();
                    this.lblNoKeyData.IsVisible = false;
                }
                else
                {
                    // When the query returns no rows, only the label's visibility changes.
                    this.lblNoKeyData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Get data for meter reading.
        /// </summary>
        public void GetMeterReadingData(int inventoryId)
        {
            try
            {
                // Meter rows are requested with two category strings, "Meter Cupboard" and "Meter
                // Readings".
                List<invdata> lstMeter = this.reportService.GetMeterReadingByInvId(inventoryId, "Meter Cupboard", "Meter Readings");

                //Display data in list
                if (lstMeter.Count() > 0)
                {
                    this.flvMeterReading.ItemsSource = lstMeter.ToList();
                    this.lblNoMeterData.IsVisible = false;
                }
                else
                {
                    this.lblNoMeterData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        #region Event

        private void flvKeyExhange_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView listView = sender as ListView;

                if (listView != null)
                {
                    // Clearing the selection straight after a tap keeps the tapped row from
                    // staying highlighted.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void flvMeterReading_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView listView = sender as ListView;

                if (listView != null)
                {
                    // Same as the key list: the tapped row is deselected at once.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        //Pull down to reload data for Key Exchange.
        private async void FlvKeyExhange_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // The spinner is set explicitly and stays on for the fixed 2000 ms wait plus the
                // reload time.
                this.flvKeyExhange.IsRefreshing = true;
                await System.Threading.Tasks.Task.Delay(2000);
                // Reloads both lists, not only the key list, because CustomOnAppearing always runs
                // both loaders.
                CustomOnAppearing();
                this.flvKeyExhange.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        //Pull down to reload data for Meter Reading.
        private async void FlvMeterReading_Refreshing(object sender, EventArgs e)
        {
            try
            {
                this.flvMeterReading.IsRefreshing = true;
                await System.Threading.Tasks.Task.Delay(2000);
                // Reloads both lists as well, so refreshing the meter list also refreshes the key
                // list.
                CustomOnAppearing();
                this.flvMeterReading.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        public void Dispose()
        {
            // Forces a blocking collection of every generation; the view holds nothing else to
            // release.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
