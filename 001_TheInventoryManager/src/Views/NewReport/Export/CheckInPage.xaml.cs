/*
 * Shows the key exchange and meter reading lists for one inventory report. The constructor stores
 * the inventory id and report type. OnAppearing, and CustomOnAppearing when either list is pulled
 * to refresh, then re-query ReportService and fill both ListViews. Each list's height is sized to
 * its row count. Any exception is written to the log file and shown to the user, except in the
 * constructor, where it is only shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.ListView;

namespace TheInventoryManager.Views.NewReport.Export
{
    public partial class CheckInPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used by both loaders, so they run only after
        /// construction has succeeded.
        /// </summary>
        ReportService reportService;

        /// <summary>
        /// Set once in the constructor and read again on every appearance and refresh, so a page
        /// instance always shows the same inventory.
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Compared against fixed literals to decide whether any data is loaded.
        /// </summary>
        string reportType;

        public CheckInPage(int inventoryId, string reportType)
        {
            try
            {
                // The safe-area and orientation settings are applied after InitializeComponent, so
                // they act on the page that XAML has just built.
                InitializeComponent();

                On<iOS>().SetUseSafeArea(false);
                Utility.Common.Orientation(Utility.Orientation.Unspecified);

                this.inventoryId = inventoryId;
                this.reportType = reportType;

                reportService = new ReportService();
            }
            catch (Exception ex)
            {
                // An error here is shown but not logged, and the fields assigned after the failing
                // step keep their defaults.
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Both branches load the same two lists. Any other value, including null, loads
                // nothing and leaves whatever the lists already show.
                if (reportType == "Check In" || reportType == "Inventory + Check In")
                {
                    GetKeyExchangeData(inventoryId);
                    GetMeterReadingData(inventoryId);
                }
                else if (reportType == "Check Out" || reportType == "Schedule of Condition" || reportType == "Check Out")
                {
                    GetKeyExchangeData(inventoryId);
                    GetMeterReadingData(inventoryId);
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as OnAppearing but without calling the base method, so the refresh
        /// handlers can reload data without re-running the page lifecycle.
        /// </summary>
        public void CustomOnAppearing()
        {
            try
            {
                if (reportType == "Check In" || reportType == "Inventory + Check In")
                {
                    GetKeyExchangeData(inventoryId);
                    GetMeterReadingData(inventoryId);
                }
                else if (reportType == "Check Out" || reportType == "Schedule of Condition" || reportType == "Check Out")
                {
                    GetKeyExchangeData(inventoryId);
                    GetMeterReadingData(inventoryId);
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetKeyExchangeData(int inventoryId)
        {
            try
            {
                // Each call replaces the list's ItemsSource with a new list rather than updating
                // the previous one.
                var keysData = reportService.GetAllKeysByInvId(inventoryId, "Key Exchange");

                // On an empty result the list is cleared and shrunk to its header allowance, and
                // the note is shown.
                if (keysData.Count() > 0)
                {
                    flvKeyExhange.ItemsSource = keysData.ToList();
                    // The 50 covers the header and each row adds 51, so three keys give 50 + 3 ×
                    // 51 = 203.
                    flvKeyExhange.HeightRequest = 50 + (keysData.Count() * 51);
                    lblNoKeyData.IsVisible = false;
                }
                else
                {
                    flvKeyExhange.ItemsSource = null;
                    flvKeyExhange.HeightRequest = 50;
                    lblNoKeyData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetMeterReadingData(int inventoryId)
        {
            try
            {
                // Queried with two category strings, and laid out with the same height rule as the
                // key list.
                var readingsData = reportService.GetMeterReadingByInvId(inventoryId, "Meter Cupboard", "Meter Readings");

                if (readingsData.Count() > 0)
                {
                    flvMeterReading.ItemsSource = readingsData.ToList();
                    // One reading gives 50 + 51 = 101, and four give 254.
                    flvMeterReading.HeightRequest = 50 + (readingsData.Count() * 51);
                    lblNoMeterData.IsVisible = false;
                }
                else
                {
                    flvMeterReading.ItemsSource = null;
                    flvMeterReading.HeightRequest = 50;
                    lblNoMeterData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void flvKeyExhange_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing the selection right after a tap means no row stays highlighted, so the
                // lists act as display only.
                ListView item = sender as ListView;
                if (item != null)
                    item.SelectedItem = null;
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void flvMeterReading_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView item = sender as ListView;
                if (item != null)
                    item.SelectedItem = null;
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void FlvKeyExhange_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Pulling either list waits two seconds and then reloads both lists through
                // CustomOnAppearing. Only the pulled list's own refresh indicator is turned off
                // afterwards.
                flvKeyExhange.IsRefreshing = true;
                await Task.Delay(2000);
                CustomOnAppearing();
                flvKeyExhange.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void FlvMeterReading_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Mirrors the key list handler, so it also reloads the key exchange list.
                flvMeterReading.IsRefreshing = true;
                await Task.Delay(2000);
                CustomOnAppearing();
                flvMeterReading.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a blocking collection of every generation each time the page is hidden.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public void Dispose()
        {
            // Dispose releases nothing itself; it only forces the same full collection as
            // OnDisappearing.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
