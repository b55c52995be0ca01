/*
 * Shows, loads and adds photos for one key-exchange item of an inventory. The constructor stores
 * the item's identity, shows the custom navigation bar and wires a background worker. Each
 * appearance marks the page as the current photo page, reloads the grid when a refresh is due and
 * re-subscribes to the app-wide "Photos" message, whose images are processed before the grid is
 * rebuilt. SavePhotos stores one photo's bytes against the same inventory and item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DLToolkit.Forms.Controls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class KeyExchangePhotoPage : ContentPage, IDisposable
    {
        private ToolbarItem btnGetPhoto;
        private SKCanvasView CaptureimageCanvas;
        private TapGestureRecognizer btnDeletePhoto;
        private Button btnInitialReportPhoto;
        private FlowListView flvKeys_Photos;
        private Frame frmDeletePhoto, frmDeletePhoto1;
        private Grid grdContent, grdNavigationBar;
        private Image imgCheckAll;
        private Label lblNoImage, lblPhotoCount, lblPhotoCount1, lblTitle, lblTitlebarText;
        private WebView loading;
        private StackLayout slNoImage, stkSelectAll;

        /// <summary>
        /// Identity of the item whose photos are shown; set by the constructor and passed unchanged
        /// to each load and save.
        /// </summary>
        private int inventoryId;
        private string sectionName, typeName, itemName;
        private int? itemId;
        /// <summary>
        /// isRefresh starts true so the first appearance loads photos; the message handler clears
        /// it after processing gallery images, because it reloads the grid itself.
        /// </summary>
        private bool isRefresh = true, isUseCustomCamera;
        private List<invphoto> invPhotos = new List<invphoto>();
        private BackgroundWorker backgroundWorker;
        private SKImage imgcanvasBackground;
        private SectionItemService sectionItemService = new SectionItemService();
        private SettingsService settingsService = new SettingsService();

        public KeyExchangePhotoPage(int inventoryId, string sectionName, string typeName, string itemName, int? itemId, int originalCheckInId)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            grdNavigationBar.IsVisible = true;
            this.inventoryId = inventoryId;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.itemName = itemName;
            this.itemId = itemId;
            // Only a positive check-in id reveals the initial-report photo button, with the id
            // carried as text in its ClassId.
            if (originalCheckInId > 0)
            {
                btnInitialReportPhoto.ClassId = Convert.ToString(originalCheckInId);
                btnInitialReportPhoto.IsVisible = true;
            }
            // The worker allows cancellation and progress reports; its three handlers are attached
            // here, when the page is built.
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The message handler below compares against this, so only the page most recently
            // shown reacts to a "Photos" message.
            App.currPhotoPage = this;
            lblTitlebarText.Text = "Photos (" + typeName + ")";
            GetCustomCameraByType();
            if (isRefresh)
            {
                GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);
            }
            // Unsubscribing first keeps one handler per page even though OnAppearing runs each
            // time the page returns to view; without it each return would add another handler and
            // process every image again.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                if (App.currPhotoPage != this) return;
                if (App.isGallaryPhoto && arg.Count() > 0)
                {
                    App.isGallaryPhoto = false;
                    foreach (ImageDetails item in arg.ToList())
                    {
                        ProcessPhoto(item.image, item.imgPath, item.takenDate);
                    }
                    isRefresh = false;
                }
                // The grid is reloaded for every message, including one with no gallery images.
                GetPhotosByInvId(inventoryId, "Key Exchange", sectionName, typeName, itemName, itemId);
            });
        }

        private async void btnGetPhoto_Clicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("Select Option", "Cancel", null, "Camera", "Gallery");
            if (action == "Camera")
                OpenCamera();
            else if (action == "Gallery")
                OpenGallary();
        }

        public void GetPhotosByInvId(int inventoryId, string roomName, string sectionName, string typeName, string itemName, int? itemId)
        {
            try
            {
                invPhotos = sectionItemService.GetPhotoByInvId(inventoryId, roomName, sectionName, typeName, itemName, itemId) ?? new List<invphoto>();
                int index = 1;
                foreach (var item in invPhotos) { item.indexNo = index++; }
                // Sizes the list to three photos per row at 110 units each: 7 photos give ceil(7 /
                // 3.0) = 3 rows, so 330; no photos give 0.
                flvKeys_Photos.HeightRequest = Math.Ceiling(invPhotos.Count / 3.0) * 110;
                flvKeys_Photos.FlowItemsSource = invPhotos.ToList();
                slNoImage.IsVisible = invPhotos.Count == 0;
                frmDeletePhoto.IsVisible = false;
                stkSelectAll.IsVisible = false;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and shown, and the grid keeps what it showed
                // before.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void SavePhotos(byte[] itemPhoto)
        {
            try
            {
                // item_id may be null when the page was opened without an item id.
                sectionItemService.InsertKeyPhoto(new invphoto { InventoryID = inventoryId, item_id = itemId, itemPhoto = itemPhoto });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
