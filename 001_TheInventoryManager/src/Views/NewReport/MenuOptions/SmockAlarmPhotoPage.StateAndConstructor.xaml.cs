/*
 * Lists the photos stored for one alarm section and type of an inventory, and stores new photos
 * against an alarm data row that it creates on first use. OnAppearing loads the list through
 * GetPhotosByInvId and subscribes to "Photos" messages from App. When a gallery batch arrives,
 * each image goes through ProcessPhoto and the list is reloaded. SavePhotos finds or creates the
 * alarm row's item id before inserting the photo, so every photo is tied to an item id. The
 * background worker is built and wired once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SkiaSharp;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmockAlarmPhotoPage : ContentPage, IDisposable
    {
        private int inventoryId;
        private string sectionName, typeName;
        /// <summary>
        /// isRefresh starts true so that the first appearance loads the photos; it is cleared after
        /// a gallery batch is handled.
        /// </summary>
        private bool isExported, isRefresh = true, isUseCustomCamera;
        private List<invphoto> invPhotos = new List<invphoto>();
        private BackgroundWorker backgroundWorker;
        private SKImage imgcanvasBackground;
        private AlarmsService alarmsService = new AlarmsService();
        private ReportService reportService = new ReportService();
        private SettingsService settingsService = new SettingsService();
        public event EventHandler isRefreshEvent;

        public SmockAlarmPhotoPage(int inventoryId, string sectionName, string typeName, bool isExported)
        {
            InitializeComponent();
            // The platform navigation bar is hidden, and the page's own bar grid is shown in its
            // place.
            NavigationPage.SetHasNavigationBar(this, false);
            grdNavigationBar.IsVisible = true;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.isExported = isExported;
            // The worker allows both cancellation and progress reports. Its handlers are attached
            // here, once per page, rather than on each appearance.
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The message handler compares App.currPhotoPage with itself, so any other photo page
            // still subscribed ignores the broadcast.
            App.currPhotoPage = this;
            lblTitlebarText.Text = "Photos (" + typeName + ")";
            GetCustomCameraByType();
            if (isRefresh)
            {
                GetPhotosByInvId(inventoryId, sectionName, typeName);
            }
            // The list is reloaded on every message, even when it carries no gallery images.
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                if (App.currPhotoPage != this) return;
                if (App.isGallaryPhoto && arg.Count() > 0)
                {
                    // The flag is cleared before the loop, so a later message processes no images
                    // unless the flag is set again.
                    App.isGallaryPhoto = false;
                    foreach (ImageDetails item in arg.ToList())
                    {
                        ProcessPhoto(item.image, item.imgPath, item.takenDate);
                    }
                    // Stops the next OnAppearing from reloading; the reload below already covers
                    // it.
                    isRefresh = false;
                }
                GetPhotosByInvId(inventoryId, sectionName, typeName);
            });
        }

        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            // Exported reports are read-only, so no photo can be added.
            if (isExported)
            {
                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                return;
            }
            // Cancel or a dismissed sheet matches neither option, and nothing opens.
            string action = await DisplayActionSheet("Select Option", "Cancel", null, "Camera", "Gallery");
            if (action == "Camera")
                OpenCamera();
            else if (action == "Gallery")
                OpenGallary();
        }

        public void GetPhotosByInvId(int inventoryId, string sectionName, string typeName)
        {
            try
            {
                // A null result becomes an empty list, so the count, numbering and binding below
                // still work.
                invPhotos = alarmsService.GetPhotoByInvId(inventoryId, sectionName, typeName) ?? new List<invphoto>();
                int index = 1;
                // Gives each photo a 1-based position in list order.
                foreach (var item in invPhotos) { item.indexNo = index++; }
                // Three photos per row at 110 units each. For example, 7 photos give ceil(7/3.0) =
                // 3 rows, which is 330; 0 photos give a height of 0, and the no-image panel shows
                // instead.
                flvSA_Photos.HeightRequest = Math.Ceiling(invPhotos.Count / 3.0) * 110;
                flvSA_Photos.FlowItemsSource = invPhotos.ToList();
                slNoImage.IsVisible = invPhotos.Count == 0;
                // A reload clears the selection UI: the delete button and Select All are hidden.
                frmDeletePhoto.IsVisible = false;
                stkSelectAll.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user, not rethrown.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                // A result of 0 means no alarm row exists yet for this inventory, section and
                // type.
                int? itemId = alarmsService.IsExistAlarmsData(inventoryId, sectionName, typeName);
                if (itemId == 0)
                {
                    // The new item id is one past the value the service returns; for example, 12
                    // gives 13.
                    itemId = alarmsService.GetItemIdByInvData(inventoryId) + 1;
                    // The placeholder row has empty text fields and a quantity of 0 under the room
                    // "Alarms". Its timestamp uses six fractional-second digits.
                    alarmsService.SaveInvDataPhoto(new invdata
                    {
                        AdditionalComments = "", Brand = "", Colour = "", Condition = "", Notes = "", Qty = 0,
                        InventoryID = inventoryId, RoomName = "Alarms", SectionName = sectionName, TypeName = typeName,
                        item_id = itemId.GetValueOrDefault(),
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB")))
                    });
                }
                // The photo is linked to the item id that was either found or just created.
                alarmsService.InsertAlarmPhoto(new invphoto { InventoryID = inventoryId, item_id = itemId, itemPhoto = itemPhoto });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
