/*
 * Shows, loads and adds photos for one meter type of an inventory, and blocks adding photos to an
 * exported report. The constructor stores the inventory, section and type, shows the custom
 * navigation bar and wires a background worker. Each appearance marks the page as the current
 * photo page, reloads the grid when a refresh is due and re-subscribes to the app-wide "Photos"
 * message. Incoming gallery images are saved one after another before GetPhotosByInvId rebuilds
 * the grid, and SavePhotos looks up the meter item before storing a photo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DLToolkit.Forms.Controls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterPhotoPage : ContentPage, IDisposable
    {
        private ToolbarItem btnGetPoto;
        private SKCanvasView CaptureimageCanvas;
        private TapGestureRecognizer btnDeletePhoto;
        private Button btnInitialReportPhoto;
        private FlowListView flvMetet_Photos;
        private Frame frmDeletePhoto, frmDeletePhoto1;
        private Grid grdContent, grdNavigationBar;
        private Image imgCheckAll;
        private Label lblNoImage, lblPhotoCount, lblPhotoCount1, lblTitle, lblTitlebarText;
        private WebView loading;
        private StackLayout slNoImage, stkSelectAll;

        private int inventoryId;
        private string sectionName, typeName;
        /// <summary>
        /// isExported is fixed at construction and, when true, makes the add-photo button show a
        /// message instead of the camera or gallery choice.
        /// </summary>
        private bool isExported, isRefresh = true, isUseCustomCamera;
        private List<invphoto> invPhotos = new List<invphoto>();
        private BackgroundWorker backgroundWorker;
        private SKImage imgcanvasBackground;
        private MeterService meterService = new MeterService();
        private ReportService reportService = new ReportService();
        private SettingsService settingsService = new SettingsService();
        private List<Action<int, string>> _actionRef = new List<Action<int, string>>();

        public MeterPhotoPage(int inventoryId, string sectionName, string typeName, bool isExported, int? originalCheckInId)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            grdNavigationBar.IsVisible = true;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.isExported = isExported;
            // With a null id the comparison is false, so the initial-report button stays hidden;
            // only a positive id shows it.
            if (originalCheckInId > 0)
            {
                btnInitialReportPhoto.ClassId = Convert.ToString(originalCheckInId);
                btnInitialReportPhoto.IsVisible = true;
            }
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Checked by the handler below so that only the most recently shown photo page reacts
            // to a "Photos" message.
            App.currPhotoPage = this;
            lblTitlebarText.Text = "Photos (" + typeName + ")";
            GetCustomCameraByType();
            if (isRefresh)
            {
                GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
            }
            // Removes the previous subscription first so repeated appearances leave one handler
            // instead of stacking them.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", async (s1, arg) =>
            {
                if (App.currPhotoPage != this) return;
                if (App.isGallaryPhoto && arg.Count() > 0)
                {
                    App.isGallaryPhoto = false;
                    foreach (ImageDetails item in arg.ToList())
                    {
                        // Each image is awaited before the next, so saves run in order; the reload
                        // below runs only after all have finished.
                        await SaveImageWithText(item.image, item.imgPath, item.takenDate);
                    }
                    // Skips the reload on the next appearance, since this handler reloads the grid
                    // itself.
                    isRefresh = false;
                }
                GetPhotosByInvId(inventoryId, "Meter Cupboard", sectionName, typeName);
            });
        }

        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            if (isExported)
            {
                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                return;
            }
            // Any answer other than the two options, such as Cancel, does nothing.
            string action = await DisplayActionSheet("Select Option", "Cancel", null, "Camera", "Gallery");
            if (action == "Camera")
                OpenCamera();
            else if (action == "Gallery")
                OpenGallary();
        }

        public void GetPhotosByInvId(int inventoryId, string roomName, string sectionName, string typeName)
        {
            try
            {
                invPhotos = meterService.GetPhotoByInvId(inventoryId, roomName, sectionName, typeName) ?? new List<invphoto>();
                int index = 1;
                foreach (var item in invPhotos) { item.indexNo = index++; }
                // Three photos per row at 110 units: 4 photos give ceil(4 / 3.0) = 2 rows, a
                // height of 220.
                flvMetet_Photos.HeightRequest = Math.Ceiling(invPhotos.Count / 3.0) * 110;
                flvMetet_Photos.FlowItemsSource = invPhotos.ToList();
                slNoImage.IsVisible = invPhotos.Count == 0;
                frmDeletePhoto.IsVisible = false;
                stkSelectAll.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                // The item id is looked up from inventory, section and type on every save rather
                // than stored by the page.
                var itemId = meterService.GetItemIdByInvData(inventoryId, sectionName, typeName);
                meterService.InsertMeterPhoto(new invphoto { InventoryID = inventoryId, item_id = itemId, itemPhoto = itemPhoto });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
