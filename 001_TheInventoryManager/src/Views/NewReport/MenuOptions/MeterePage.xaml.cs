/*
 * Shows and edits the meter readings of one inventory's "Meter Cupboard" and lays out the photos
 * of the selected meter in a flow grid. The constructor creates the services, reads the meter
 * types not yet recorded and the meters already recorded, selects the first recorded meter and
 * calls GetMeterDetails. OnAppearing wires the text-box focus handlers, reloads photos while
 * isRefresh is set, subscribes to the "Photos" message, reads the custom-camera setting and
 * creates a new background worker. For the "Photos" message, it passes gallery images to
 * ProcessPhoto and then rebuilds the grid. Grid height comes from the photo count and a column
 * count chosen by orientation, platform and idiom, in both OnSizeAllocated and GetPhotosByInvId.
 * Each handler logs and displays its exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PCLStorage;
using Plugin.Permissions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Service instances are public and are created in the constructor, so they exist before
        /// any handler runs.
        /// </summary>
        public DictionaryService disctionaryService;
        public MeterService meterService;
        public ReportService reportService;
        public SectionItemService sectionItemService;
        public SettingsService settingsService;

        /// <summary>
        /// Meter type names that can still be added; the constructor removes every type already
        /// recorded for this inventory.
        /// </summary>
        private List<string> meterType;
        /// <summary>
        /// Meters already recorded for this inventory, in the order the service returns them; the
        /// picker drpSelectedItems is filled from this list.
        /// </summary>
        private List<string> selectedItems;
        private List<string> meterAccessible;
        private List<string> suppierItems;
        private int inventoryId = 0;
        private bool isExported = false;
        /// <summary>
        /// Starts true, so the first OnAppearing loads photos; set false once gallery photos from a
        /// "Photos" message are processed, after which OnAppearing no longer reloads them.
        /// </summary>
        private bool isRefresh = true;
        private int? originalCheckInId;
        /// <summary>
        /// Set from the UseCustomCamera setting by GetCustomCameraByType; stays false when that
        /// setting is missing.
        /// </summary>
        private bool isUseCustomCamera = false;
        /// <summary>
        /// Replaced by a new instance on every OnAppearing, with its three handlers attached to the
        /// new instance.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Photos of the currently selected meter, numbered from 1 in indexNo; their count drives
        /// the grid height.
        /// </summary>
        List<invphoto> invPhotos;
        SKImage imgcanvasBackground;

        /// <summary>
        /// inventoryId selects the report whose meters are shown; when isExported is true, the
        /// save, delete and camera buttons are disabled.
        /// </summary>
        public MeterePage(int inventoryId,bool isExported)
        {


            InitializeComponent();
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Orientation.Unspecified);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            grdNavigationBar.IsVisible = true;
            this.inventoryId = inventoryId;
            this.isExported = isExported;

            // These empty lists are placeholders; meterType and selectedItems are replaced further
            // down by lists from meterService.
            meterType = new List<string>();
            selectedItems = new List<string>();
            meterAccessible = new List<string>();
            suppierItems = new List<string>();
            meterService = new MeterService();
            reportService = new ReportService();
            disctionaryService = new DictionaryService();
            sectionItemService = new SectionItemService();
            settingsService = new SettingsService();
            
            invPhotos = new List<invphoto>();

            if (isExported)
            {
                btnSave1.IsEnabled = false;
                btnDelete1.IsEnabled = false;
                btnCamera1.IsEnabled = false;
            }

            slNoRecords.IsVisible = true;
            // Full list of type names for the "Meter Cupboard" room of the "Meter Readings"
            // section, before recorded meters are removed.
            meterType = meterService.GetSectionTypeName("Meter Readings", "Meter Cupboard");
            
            var MeteredItems = meterService.GetMeterType(inventoryId, "Meter Cupboard");
            if (MeteredItems.Count() > 0)
            {
                // Removes each recorded meter from the available types, e.g. types A, B, C with A
                // recorded leave B and C in meterType.
                foreach (var item in MeteredItems)
                {
                    meterType.Remove(item);
                }
            }

            // selectedItems becomes the same list instance that the service returned, not a copy.
            selectedItems = MeteredItems;

            // With at least one recorded meter, the first one is selected, its name is copied to
            // the label, and its details are loaded; with none, the picker stays empty and
            // slNoRecords stays visible.
            if (selectedItems.Count() > 0)
            {
                // A ToList copy is bound, so the picker's source is a separate list from
                // selectedItems.
                drpSelectedItems.ItemsSource = selectedItems.ToList();
                drpSelectedItems.SelectedIndex = 0;
                lblSelectedItems.Text = drpSelectedItems.SelectedItem.ToString();
                GetMeterDetails(this.inventoryId);
            }
            // On iOS the page background takes the app bar colour while the main grid is set to
            // white.
            if (Device.OS == TargetPlatform.iOS)
            {
                BackgroundColor = App.barBackgroundColor;
                grdMain.BackgroundColor = Color.White;
            }

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The "Photos" handler compares App.currPhotoPage with this page and ignores
                // messages while another page is current.
                App.currPhotoPage = this;
                lblTitle.Text = "Meter";
                // Keyboards and Focused handlers are assigned on every appearance. Handlers are
                // removed before they are added, so a focus event runs its handler once.
                txtIMA.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtSupplier.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtReading.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtSrNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtLocation.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtIMA.Focused -= TxtIMA_Focused;
                txtSupplier.Focused -= TxtSupplier_Focused;
                txtReading.Focused -= TxtReading_Focused;
                txtSrNo.Focused -= TxtSrNo_Focused;
                txtLocation.Focused -= TxtLocation_Focused;
                txtIMA.Focused += TxtIMA_Focused;
                txtSupplier.Focused += TxtSupplier_Focused;
                txtReading.Focused += TxtReading_Focused;
                txtSrNo.Focused += TxtSrNo_Focused;
                txtLocation.Focused += TxtLocation_Focused;

                // Photos are reloaded only while isRefresh is true and a meter is selected, since
                // the query needs the selected meter's name.
                if (isRefresh && drpSelectedItems.SelectedItem != null)
                {
                    GetPhotosByInvId(inventoryId, "Meter Cupboard",
                 "Meter Details", drpSelectedItems.SelectedItem.ToString());
                }
                // Captured by the message lambda and replaced there with a copy of each message's
                // list.
                var imgBytes = new List<ImageDetails>();
                // The subscription is renewed on every OnAppearing, so the handler runs once per
                // message.
                MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
                MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
                {
                    if (App.currPhotoPage != this)
                        return;

                    // Gallery results are handled once: the flag is cleared before the images are
                    // processed, so a later message without new gallery images takes the
                    // reload-only branch.
                    if (App.isGallaryPhoto)
                    {
                        imgBytes = arg.ToList();
                        if (imgBytes.Count() > 0)
                        {
                            App.isGallaryPhoto = false;
                            foreach (var item in imgBytes)
                            {
                                // Each image goes to ProcessPhoto with its path and taken date,
                                // one by one, before the grid is rebuilt once for the whole batch.
                                ProcessPhoto(item.image, item.imgPath, item.takenDate);
                            }
                            isRefresh = false;
                            GetPhotosByInvId(inventoryId, "Meter Cupboard",
                    "Meter Details", drpSelectedItems.SelectedItem.ToString());
                        }
                    }
                    else if (drpSelectedItems.SelectedItem != null)
                    {
                        // A message without the gallery flag only reloads the grid for the
                        // selected meter. It is skipped when drpSelectedItems has no selection,
                        // as SelectedItem is null when no meters have been added yet.
                        GetPhotosByInvId(inventoryId, "Meter Cupboard",
                    "Meter Details", drpSelectedItems.SelectedItem.ToString());
                    }
                }, null);

                LoadingProcessing.bindGIF(loading);


                // The custom-camera setting is read again on each appearance, so a change made
                // elsewhere applies when the page returns.
                GetCustomCameraByType();
                // The worker supports cancellation and progress reports; its DoWork,
                // ProgressChanged and RunWorkerCompleted handlers are attached here.
                backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
                backgroundWorker.DoWork += BackgroundWorker_DoWork;
                backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
                backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Recomputes the grid height from the new page size; GetPhotosByInvId repeats the same
        /// column table but reads App.ScreenWidth and App.ScreenHeight instead.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            try
            {

                double totalLine = 0;
                double columnCount = 0;

                // Landscape: 9 columns on iOS desktop, 6 on other iOS idioms, 8 on desktop
                // elsewhere, 5 otherwise; portrait: 6 on desktop, 3 otherwise.
                if (width > height)
                {
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        if (Device.Idiom == TargetIdiom.Desktop)
                        {
                            columnCount = 9;
                        }
                        else
                        {
                            columnCount = 6;
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Desktop)
                        {
                            columnCount = 8;
                        }
                        else
                        {
                            columnCount = 5;
                        }
                    }
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Desktop)
                    {
                        columnCount = 6;
                    }
                    else
                    {
                        columnCount = 3;
                    }
                }

                // Rows are rounded up and each row gets 110 units, e.g. 7 photos in portrait on a
                // phone give ceil(7 / 3) = 3 rows, so 330.
                totalLine = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / columnCount);
                flvMeteter_Photos.HeightRequest = totalLine * 110;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not navigate back
        /// itself; leaving the page is left to CheckUpdatedOnBackNavigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            try
            {
                CheckUpdatedOnBackNavigation();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Loads the photos stored for one inventory, room, section and meter type, numbers them,
        /// sizes the grid and binds them; the footer is shown only when there is at least one
        /// photo.
        /// </summary>
        public void GetPhotosByInvId(int inventoryId, string RoomName, string sectionName, string typeName)
        {
            try
            {
                var lstdispalyphoto = meterService.GetPhotoByInvId(inventoryId, RoomName, sectionName, typeName);
                if (lstdispalyphoto != null)
                {
                    // indexNo runs 1, 2, 3 in the order the service returned the photos.
                    int iIndex = 1;
                    foreach (var item in lstdispalyphoto)
                    {
                        item.indexNo = iIndex++;
                    }
                    invPhotos = lstdispalyphoto;
                    double totalLine = 0;
                    double columnCount = 0;

                    // Orientation here comes from the app's stored screen size, not from a size
                    // passed in.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Desktop)
                            {
                                columnCount = 9;
                            }
                            else
                            {
                                columnCount = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Desktop)
                            {
                                columnCount = 8;
                            }
                            else
                            {
                                columnCount = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Desktop)
                        {
                            columnCount = 6;
                        }
                        else
                        {
                            columnCount = 3;
                        }
                    }

                    totalLine = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / columnCount);
                    flvMeteter_Photos.HeightRequest = totalLine * 110;
                    // The grid gets a ToList copy, so later changes to invPhotos do not alter the
                    // bound list.
                    flvMeteter_Photos.FlowItemsSource = invPhotos.ToList();
                }

                // A null list from the service is handled as an empty one.
                if (lstdispalyphoto != null && lstdispalyphoto.Count() > 0)
                {
                    // The delete frame and select-all panel are hidden in both branches, so
                    // reloading always leaves photo-selection mode.
                    grdFooter.IsVisible = true;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                else
                {
                    invPhotos = lstdispalyphoto ?? new List<invphoto>();
                    flvMeteter_Photos.FlowItemsSource = invPhotos;
                    // The count is 0 in this branch, so the grid collapses to zero height.
                    flvMeteter_Photos.HeightRequest = invPhotos.Count;
                    grdFooter.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // The loading dialog is hidden in finally, so it closes even when loading throws.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Only the value "1" enables the custom camera; any other stored value disables it, and a
        /// missing setting leaves isUseCustomCamera unchanged.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var sIsUseCustomCamera = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
                if (sIsUseCustomCamera != null)
                {
                    isUseCustomCamera = sIsUseCustomCamera.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Each focus handler re-creates the keyboard, focuses its field and gives scrContent 300
        /// units of bottom padding on every platform except Windows, which gets 10 on all sides.
        /// </summary>
        private void TxtLocation_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtLocation.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtLocation.Focus();
                if (Device.OS != TargetPlatform.Windows)
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 300);
                }
                else
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtSrNo_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtSrNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtSrNo.Focus();
                if (Device.OS != TargetPlatform.Windows)
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 300);
                }
                else
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void TxtReading_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtReading.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtReading.Focus();
                if (Device.OS != TargetPlatform.Windows)
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 300);
                }
                else
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtSupplier_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtSupplier.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtSupplier.Focus();
                if (Device.OS != TargetPlatform.Windows)
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 300);
                }
                else
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void TxtIMA_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtIMA.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                txtIMA.Focus();
                if (Device.OS != TargetPlatform.Windows)
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 300);
                }
                else
                {
                    scrContent.Padding = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Forces a full collection of all generations each time the page disappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Places the title 500 units to the right with zero duration, then slides it back to 0
        /// over 250 ms; being async void, callers cannot await it and its exceptions are caught
        /// inside.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Task.WhenAll(
                lblTitle.TranslateTo(500, 0, 0, Easing.Linear)
                );

                await Task.WhenAny(lblTitle.TranslateTo(0, 0, 250, Easing.Linear)
                );
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

    }
}
