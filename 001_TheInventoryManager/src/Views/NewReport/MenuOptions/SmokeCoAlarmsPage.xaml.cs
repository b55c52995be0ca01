/*
 * Loads and shows the saved smoke alarm and CM alarm answers for one inventory, and keeps that
 * inventory's alarm photo strip current. The constructor reads stored records through
 * AlarmsService, keyed by section ("Smoke Alarm" or "CM Alarm") and item ("Exists", "Works",
 * "PowerType", "Location/Notes"). Each record goes to a Fill method, which ticks one radio image
 * and keeps the chosen answer in a string field. OnAppearing registers this page as the current
 * photo page and subscribes to "Photos" messages from App, which trigger photo processing and a
 * reload. OnSizeAllocated sizes the photo grid from the photo count and the device shape.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Rg.Plugins.Popup.Extensions;
using System;
using TheInventoryManager.Extention;
using System.IO;
using System.Collections.Generic;
using TheInventoryManager.Services;
using System.Linq;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Local;
using System.ComponentModel;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SmokeCoAlarmsPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Recreated and rewired on every OnAppearing, with cancellation and progress reporting
        /// turned on.
        /// </summary>
        BackgroundWorker backgroundWorker;
        public AlarmsService alarmsService = new AlarmsService();
        public ReportService reportService = new ReportService();
        public SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Image file names for ticked and unticked radio buttons; a radio counts as selected only
        /// by which image its Source holds.
        /// </summary>
        string radioCheck = "icon_Radio_Check.png";
        string radioUnCheck = "icon_Radio_UnCheck.png";
        /// <summary>
        /// Hold the selected answers: SAPOEF and SAIWO hold "TRUE"/"FALSE", CMAP and CAIWO hold
        /// "YES"/"No"/"N/A", SAP and CAP hold the power type. CMAP and CAIWO start as null, but
        /// getInvDataByInvId sets every one of them either to a value or to empty.
        /// </summary>
        string SAPOEF = string.Empty, SAIWO = string.Empty, SAP = string.Empty, CMAP, CAP = string.Empty, CAIWO;
        int? Item_Id = 0;
        int inventoryId;
        bool isExported;
        /// <summary>
        /// Cleared after gallery photos are processed, so later OnAppearing calls skip the initial
        /// photo reload.
        /// </summary>
        bool isRefresh = true;
        /// <summary>
        /// Decides which section's photos are counted and loaded, and which branch of the
        /// delete-button check in getInvDataByInvId runs.
        /// </summary>
        private string sectionName = "Smoke Alarm";
        private string typeName = "Photos";

        /// <summary>
        /// Its Count sets the number of rows, and so the height, of the photo grid in
        /// OnSizeAllocated.
        /// </summary>
        List<invphoto> invPhotos = new List<invphoto>();
        bool isUseCustomCamera = false;
        public SectionItemService sectionItemService;

        /// <summary>
        /// inventoryId picks the records to load; isExported makes the page read-only by disabling
        /// its save and delete buttons.
        /// </summary>
        public SmokeCoAlarmsPage(int inventoryId, bool isExported)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            

            // On Windows the system navigation bar and back button are hidden, and the page's own
            // bar grid is shown in their place.
            if ((Device.OS == TargetPlatform.Windows) || (Device.OS == TargetPlatform.WinPhone))
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }

            this.inventoryId = inventoryId;
            this.isExported = isExported;
            invPhotos = new List<invphoto>();
            sectionItemService = new SectionItemService();
            stkSmockAlarm.BackgroundColor = Color.White;
            lblSmockAlarm.TextColor = Color.FromHex("#0274be");


            #region [Disable UI if Job Type = Exported]
            // Exported jobs keep their buttons visible but disabled, for both the Windows and the
            // other layout versions of each button.
            if (this.isExported == true)
            {
                btnSave.IsEnabled = false;
                btnSave1.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnDelete1.IsEnabled = false;
            }
            #endregion
            // Must run after InitializeComponent, because the Fill methods write straight to the
            // radio images and text boxes.
            getInvDataByInvId(this.inventoryId);
        }

        /// <summary>
        /// Runs every time the page comes back into view, so the subscription and the worker setup
        /// below are redone each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            On<iOS>().SetUseSafeArea(false);
            // Marks this page as the one that owns incoming "Photos" messages; the handler below
            // ignores messages while another page holds this slot.
            App.currPhotoPage = this;
            lblTitle.Text = "Alarms";
            txtLocationNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            txtCMA_LocationNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);


            // Shows the platform's own delete button as soon as any alarm photo exists. It never
            // hides the button here.
            if (alarmsService.GetPhotoCountByInvId(inventoryId, "Alarms", "Photos", sectionName) > 0)
            {
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                    btnDelete1.IsVisible = true;
                else
                    btnDelete.IsVisible = true;
            }

            // Runs on first display; after gallery photos are processed, isRefresh is false and
            // this reload is skipped.
            if (isRefresh) GetPhotosByInvId(inventoryId, sectionName, "Photos");

            List<ImageDetails> imgBytes = new List<ImageDetails>();

            // Unsubscribing first stops repeated appearances from stacking duplicate handlers that
            // would process each photo more than once.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                if (App.currPhotoPage != this) return;

                // Gallery photos arrive with App.isGallaryPhoto set. Each image is passed to
                // ProcessPhoto with its bytes, path, this section and its taken date, and then the
                // list is reloaded once. Any other message only reloads the list.
                if (App.isGallaryPhoto)
                {
                    imgBytes = arg.ToList();
                    // An empty gallery list does nothing and leaves App.isGallaryPhoto set.
                    if (imgBytes.Count() > 0)
                    {
                        // The flag is cleared before processing, so a second message cannot
                        // process the same batch as gallery photos again.
                        App.isGallaryPhoto = false;
                        foreach (var imgDetails in imgBytes)
                        {
                            ProcessPhoto(imgDetails.image, imgDetails.imgPath, sectionName, imgDetails.takenDate);
                        }
                        isRefresh = false;
                        GetPhotosByInvId(inventoryId, sectionName, "Photos");
                    }
                }
                else
                {
                    GetPhotosByInvId(inventoryId, sectionName, "Photos");
                }
            });

            GetCustomCameraByType();

            LoadingProcessing.bindGIF(loading);
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Picks photos per row: in landscape, 9 on an iOS tablet, 6 on an iOS phone, 8 on other
        /// tablets and 5 on other phones; in portrait, 6 on tablets and 3 on phones. Each row is
        /// 110 units tall.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            double Rows = 0.0;
            double photoPerRow = 0.0;

            if (width > height)
            {
                if (Device.OS == TargetPlatform.iOS)
                    photoPerRow = (Device.Idiom == TargetIdiom.Tablet) ? 9 : 6;
                else
                    photoPerRow = (Device.Idiom == TargetIdiom.Tablet) ? 8 : 5;
            }
            else
            {
                photoPerRow = (Device.Idiom == TargetIdiom.Tablet) ? 6 : 3;
            }

            // Rounds up so a partly filled row still gets space. For example, 7 photos on a
            // portrait phone give ceil(7/3) = 3 rows, so the height is 330; 0 photos give height
            // 0.
            Rows = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / photoPerRow);
            flvSA_Photos.HeightRequest = Rows * 110;
        }

        /// <summary>
        /// The zero-duration moves put both labels 500 units to the right at once, and then each
        /// slides back over 250 ms. The awaits run these steps one after another, so the title
        /// starts moving only when the title bar text has arrived. Exceptions are caught here
        /// because an async void method has no caller to pass them to.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await lblTitlebarText.TranslateTo(500, 0, 0, Easing.Linear);
                await lblTitle.TranslateTo(500, 0, 0, Easing.Linear);
                await lblTitlebarText.TranslateTo(0, 0, 250, Easing.Linear);
                await lblTitle.TranslateTo(0, 0, 250, Easing.Linear);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region [Get Saved Data By Inventory Id]

        /// <summary>
        /// Runs the four lookups for each of the two sections. A record found is passed to its Fill
        /// method; when none is found, the radios are unticked or the text cleared and the answer
        /// field set to empty.
        /// </summary>
        public void getInvDataByInvId(int inventoryId)
        {
            try
            {
                #region [Smoke Alarm]
                #region [Exists]
                var invSA_PhotoObservationExists = alarmsService.GetInvDataByInvId(this.inventoryId, "Smoke Alarm", "Exists");
                if (invSA_PhotoObservationExists != null)
                {
                    FillSAPEF(invSA_PhotoObservationExists);
                }
                else
                {
                    img1Radio1.Source = radioUnCheck;
                    img1Radio2.Source = radioUnCheck;
                    SAPOEF = string.Empty;
                }
                #endregion
                #region [Works]
                var invSA_InspectWorkOrderObservationWorks = alarmsService.GetInvDataByInvId(this.inventoryId, "Smoke Alarm", "Works");
                if (invSA_InspectWorkOrderObservationWorks != null)
                {
                    FillSAIWO(invSA_InspectWorkOrderObservationWorks);
                }
                else
                {
                    radio2YES.Source = radioUnCheck;
                    radio2No.Source = radioUnCheck;
                    SAIWO = string.Empty;
                }
                #endregion
                #region [Power type]
                var invSA_PowerTypeObservationPowerType = alarmsService.GetInvDataByInvId(this.inventoryId, "Smoke Alarm", "PowerType");
                if (invSA_PowerTypeObservationPowerType != null)
                {
                    FillSAP(invSA_PowerTypeObservationPowerType);
                }
                else
                {
                    radio3YES.Source = radioUnCheck;
                    radio3No.Source = radioUnCheck;
                    radio3NA.Source = radioUnCheck;
                    SAP = string.Empty;
                }
                #endregion
                #region [Notes Location]
                var invSA_NotesLocationObservationNotesLocation = alarmsService.GetInvDataByInvId(this.inventoryId, "Smoke Alarm", "Location/Notes");
                if (invSA_NotesLocationObservationNotesLocation != null)
                {
                    FillSALocNotes(invSA_NotesLocationObservationNotesLocation);

                }
                else
                {
                    txtLocationNotes.Text = string.Empty;
                }
                #endregion
                #endregion
                #region [CM Alarm]
                #region [Alarms in every floor]
                var invCm_InEveryFlorObservationExists = alarmsService.GetInvDataByInvId(this.inventoryId, "CM Alarm", "Exists");
                if (invCm_InEveryFlorObservationExists != null)
                {
                    FillCmAlarmsEvryFlr(invCm_InEveryFlorObservationExists);
                }
                else
                {
                    CMAP = string.Empty;
                    radio4YES.Source = radioUnCheck;
                    radio4No.Source = radioUnCheck;
                    radio4NA.Source = radioUnCheck;
                }
                #endregion
                #region [Alarms in Works Order]
                var invCm_WorkBeenObservationWorks = alarmsService.GetInvDataByInvId(this.inventoryId, "CM Alarm", "Works");
                if (invCm_WorkBeenObservationWorks != null)
                {
                    FillCmCmAlarmsWrkOdr(invCm_WorkBeenObservationWorks);
                }
                else
                {
                    CAIWO = string.Empty;
                    radio5YES.Source = radioUnCheck;
                    radio5No.Source = radioUnCheck;
                    radio5NA.Source = radioUnCheck;
                }
                #endregion
                #region [Type of fire alarm]
                var invCm_PowerTypeObservationPowerType = alarmsService.GetInvDataByInvId(this.inventoryId, "CM Alarm", "PowerType");
                if (invCm_PowerTypeObservationPowerType != null)
                {
                    FillCmSAP(invCm_PowerTypeObservationPowerType);
                }
                else
                {
                    CAP = string.Empty;
                    radio6BO.Source = radioUnCheck;
                    radio6Mains.Source = radioUnCheck;
                    radio6NA.Source = radioUnCheck;
                }
                #endregion
                #region [Notes Location Fire Alaram]
                var invCm_NotesLocationObservationNotesLocation = alarmsService.GetInvDataByInvId(this.inventoryId, "CM Alarm", "Location/Notes");
                if (invCm_NotesLocationObservationNotesLocation != null)
                {
                    FillCmALocNotes(invCm_NotesLocationObservationNotesLocation);
                }
                else
                {
                    txtCMA_LocationNotes.Text = string.Empty;
                }
                #endregion
                #endregion

                #region [Enable/Disable Photoframe Clear Button]
                // sectionName starts as "Smoke Alarm", so the first branch runs unless the field
                // has been changed.
                if (sectionName == "Smoke Alarm")
                {
                    int photoCount = alarmsService.GetPhotoCountByInvId(inventoryId, "Alarms", "Photos", sectionName);
                    // The delete button is shown if any of that section's four records exists or
                    // it has at least one photo. Otherwise both platform versions of the button
                    // are hidden.
                    if (invSA_PhotoObservationExists != null || invSA_InspectWorkOrderObservationWorks != null || invSA_PowerTypeObservationPowerType != null || invSA_NotesLocationObservationNotesLocation != null || photoCount > 0)
                    {
                        if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                            btnDelete1.IsVisible = true;
                        else
                            btnDelete.IsVisible = true;
                    }
                    else
                    {
                        btnDelete.IsVisible = false;
                        btnDelete1.IsVisible = false;
                    }
                }
                else
                {
                    int photoCount = alarmsService.GetPhotoCountByInvId(inventoryId, "Alarms", "Photos", sectionName);
                    if(invCm_InEveryFlorObservationExists != null || invCm_WorkBeenObservationWorks != null || invCm_PowerTypeObservationPowerType != null || invCm_NotesLocationObservationNotesLocation != null || photoCount > 0)
                    {
                        if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                            btnDelete1.IsVisible = true;
                        else
                            btnDelete.IsVisible = true;
                    }
                    else
                    {
                        btnDelete.IsVisible = false;
                        btnDelete1.IsVisible = false;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// "Yes" ticks the first radio and stores "TRUE"; "No" ticks the second and stores "FALSE".
        /// Any other value unticks both and empties SAPOEF. A match ticks only its own radio and
        /// leaves the other image as it is.
        /// </summary>
        public void FillSAPEF(invdata invData)
        {
            try
            {
                // These locals hide the fields of the same name and hold the same file names.
                string radioCheck = "icon_Radio_Check.png";
                string radioUnCheck = "icon_Radio_UnCheck.png";

                if (invData.ItemName == "Yes")
                {
                    img1Radio1.Source = radioCheck;
                    SAPOEF = "TRUE";
                }
                else if (invData.ItemName == "No")
                {
                    img1Radio2.Source = radioCheck;
                    SAPOEF = "FALSE";
                }
                else
                {
                    img1Radio1.Source = radioUnCheck;
                    img1Radio2.Source = radioUnCheck;
                    SAPOEF = string.Empty;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void FillSAIWO(invdata invData)
        {
            try
            {

                // Same mapping as FillSAPEF, for the works order radios: "Yes" gives "TRUE" and
                // "No" gives "FALSE".
                if (invData.ItemName == "Yes")
                {
                    radio2YES.Source = radioCheck;
                    SAIWO = "TRUE";
                }
                else if (invData.ItemName == "No")
                {
                    radio2No.Source = radioCheck;
                    SAIWO = "FALSE";
                }
                else
                {
                    radio2YES.Source = radioUnCheck;
                    radio2YES.Source = radioUnCheck;
                    SAIWO = string.Empty;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Both "Battery" and "Battery operated" map to SAP "Battery" and tick radio3YES; "Mains"
        /// ticks radio3No and "N/A" ticks radio3NA. Because Equals is called on ItemName, a null
        /// ItemName throws, and the catch logs it and shows the message.
        /// </summary>
        public void FillSAP(invdata invData)
        {
            try
            {
                if (invData.ItemName.Equals("Battery") || invData.ItemName.Equals("Battery operated"))
                {
                    radio3YES.Source = radioCheck;
                    SAP = "Battery";
                }
                else if (invData.ItemName.Equals("Mains"))
                {
                    radio3No.Source = radioCheck;
                    SAP = "Mains";
                }
                else if (invData.ItemName.Equals("N/A"))
                {
                    radio3NA.Source = radioCheck;
                    SAP = "N/A";
                }
                else
                {
                    radio3YES.Source = radioUnCheck;
                    radio3No.Source = radioUnCheck;
                    SAP = string.Empty;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void FillSALocNotes(invdata invData)
        {
            try
            {
                // The stored ItemName is used directly as the free-text location and notes.
                txtLocationNotes.Text = invData.ItemName;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stores "YES", "No" or "N/A" in CMAP, which is not the "TRUE"/"FALSE" form used for the
        /// smoke alarm answers. Any other value unticks all three radios.
        /// </summary>
        public void FillCmAlarmsEvryFlr(invdata invData)
        {
            try
            {
                if (invData.ItemName == "Yes")
                {
                    radio4YES.Source = radioCheck;
                    CMAP = "YES";
                }
                else if (invData.ItemName == "No")
                {
                    radio4No.Source = radioCheck;
                    CMAP = "No";
                }
                else if (invData.ItemName == "N/A")
                {
                    radio4NA.Source = radioCheck;
                    CMAP = "N/A";
                }
                else
                {
                    CMAP = string.Empty;
                    radio4YES.Source = radioUnCheck;
                    radio4No.Source = radioUnCheck;
                    radio4NA.Source = radioUnCheck;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same three-way mapping as FillCmAlarmsEvryFlr, applied to the radio5 images and CAIWO.
        /// </summary>
        public void FillCmCmAlarmsWrkOdr(invdata invData)
        {
            try
            {
                if (invData.ItemName == "Yes")
                {
                    radio5YES.Source = radioCheck;
                    CAIWO = "YES";
                }
                else if (invData.ItemName == "No")
                {
                    radio5No.Source = radioCheck;
                    CAIWO = "No";
                }
                else if (invData.ItemName == "N/A")
                {
                    radio5NA.Source = radioCheck;
                    CAIWO = "N/A";
                }
                else
                {
                    CAIWO = string.Empty;
                    radio5YES.Source = radioUnCheck;
                    radio5No.Source = radioUnCheck;
                    radio5NA.Source = radioUnCheck;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
