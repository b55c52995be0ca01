/*
 * Sets up the report details wizard page in three ways: a new report, the property details of an
 * existing report, or a report made from a template. The other two constructors chain to the
 * first, so the pickers, the visible detail panel, the photo grid templates and the FOP, ROP and
 * FCP workers exist before their own bodies run. For an existing report, FillReportDetails then
 * reads the stored details into the controls. Each time the page appears it reads the custom
 * camera setting, subscribes again to gallery photos and reloads the front, rear and FCP photos
 * when an inventory id is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport
{
    /// <summary>
    /// Constructors and state of the report details wizard (address, property details, property
    /// photos, notes and additional questions).
    /// </summary>
    public partial class AddNewReportPage : ContentPage
    {
        ReportService reportService = new ReportService();
        TemplateDbService templateDbService = new TemplateDbService();
        SettingsService settingsService = new SettingsService();
        SectionItemService sectionItemService = new SectionItemService();
        IdTableService tableService = new IdTableService();
        Domain.Database.InvAdditionalQuestions mInvAdditionalQuestions;
        /// <summary>
        /// The three photo lists start empty rather than null, one each for the front, ROP and FCP
        /// photo grids.
        /// </summary>
        List<invphoto> invPhotos = new List<invphoto>(), invROPPhotos = new List<invphoto>(), invFCPPhotos = new List<invphoto>();
        List<string> propertyList = new List<string>(), propertyTypeList = new List<string>(), dropProperty1 = new List<string>(), dropProperty2 = new List<string>();
        List<string> pCO = new List<string>(), pCF = new List<string>(), iTP = new List<string>();
        BackgroundWorker FOP_backgroundWorker, ROP_backgroundWorker, FCP_backgroundWorker;
        /// <summary>
        /// All of these start at 0: inventroyId stays 0 for a new report, which LoadPropertyPhotos
        /// treats as having no saved photos, and selectedInsLayout stays 0 when reportLayout does
        /// not parse.
        /// </summary>
        int inventroyId, accountNo, templateInvId, originalCheckInId, positon, selectedInsLayout;
        /// <summary>
        /// Only reportLayout gets an initial value, an empty string; the other strings stay null
        /// until set, and tempReportType and reportTitle are set only by the template constructor.
        /// </summary>
        string typeName, type, tempReportType, reportTitle, photoType, reportLayout = "";
        /// <summary>
        /// Only isRefresh starts true; the other flags start false, and only the existing-report
        /// constructor sets isEditMode to true.
        /// </summary>
        bool isExported, isEditMode, isNextBtnClick, isFCPhoto, isUseCustomCamera, isRefresh = true;
        string iconUp = "iconUpArrow.png", iconDown = "icondropdown.png", radioCheck = "icon_Radio_Check.png", radioUnCheck = "icon_Radio_UnCheck.png";

        /// <summary>
        /// New report of the chosen type (type is "Report Type").
        /// </summary>
        public AddNewReportPage(string reportType, string type, int accountNo)
        {
            // InitializeComponent must run first, because every later line uses controls it
            // creates.
            InitializeComponent();
            Common.Orientation(Utility.Orientation.Unspecified);
            this.typeName = reportType;
            this.type = type;
            this.accountNo = accountNo;

            // These Fill calls run before the body of any chained constructor, so the lists are in
            // place before FillReportDetails selects stored values in them.
            FillProperty();
            FillPropertyType();
            FillPCO();
            FillPCF();
            FillITP();

            // Legionella and Inspection reports use the second set of pickers and the comments.
            bool isInspection = typeName == "Legionella Risk Assessment" || typeName == "Inspection";
            // Exactly one of the two detail panels is visible; FillReportDetails later checks
            // stkInspDetails.IsVisible to decide which pickers and notes box get the stored
            // values.
            stkInvDetails.IsVisible = !isInspection;
            stkInspDetails.IsVisible = isInspection;

            flvItemPhotos.FlowColumnTemplate = CreateItemPhotoTemplate();
            flvROPItemPhotos.FlowColumnTemplate = CreateROPItemPhotoTemplate();
            flvFCPItemPhotos.FlowColumnTemplate = new DataTemplate(CreatePhotoItemView);

            // Each worker gets its own work, progress and completion handlers through
            // CreateWorker.
            FOP_backgroundWorker = CreateWorker(FOP_backgroundWorker_DoWork, FOP_backgroundWorker_ProgressChanged, FOP_backgroundWorker_RunWorkerCompleted);
            ROP_backgroundWorker = CreateWorker(ROP_backgroundWorker_DoWork, ROP_backgroundWorker_ProgressChanged, ROP_backgroundWorker_RunWorkerCompleted);
            FCP_backgroundWorker = CreateWorker(FCP_backgroundWorker_DoWork, FCP_backgroundWorker_ProgressChanged, FCP_backgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Property details of an existing report (report menu "Property Details").
        /// </summary>
        public AddNewReportPage(string reportType, string type, int accountNo, int inventoryId, bool isExported) : this(reportType, type, accountNo)
        {
            // By this point the base constructor has run, so the controls, lists and panel
            // visibility exist when the stored details are loaded.
            this.inventroyId = inventoryId;
            this.isExported = isExported;
            isEditMode = true;
            FillReportDetails();
        }

        /// <summary>
        /// New report made from a template; reportLayout names the inspection layout (Utility.ReportLayout).
        /// </summary>
        public AddNewReportPage(int accountNo, int templateInvId, string reportType, string type, string tempReportType, int originalCheckInId, string reportLayout, string reportTitle) : this(reportType, type, accountNo)
        {
            this.templateInvId = templateInvId;
            this.tempReportType = tempReportType;
            this.originalCheckInId = originalCheckInId;
            this.reportLayout = reportLayout;
            this.reportTitle = reportTitle;

            // Layout1 is stored as 2 (TemplateTypeNumber), so the selected layout is one less.
            if (System.Enum.TryParse(reportLayout, out ReportLayout layout))
            {
                // Reached only when reportLayout parses; otherwise selectedInsLayout keeps 0.
                selectedInsLayout = (int)layout - 1;
            }
            // The template constructor loads no stored details, so the initial photo buttons are
            // set here from the originalCheckInId passed in; with 0 they stay hidden.
            ShowInitialPhotoButtons();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Marks this page as the one that receives photos; the Photos handler below ignores
            // messages while another page holds App.currPhotoPage.
            App.currPhotoPage = this;

            settings customCamera = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
            // The custom camera is used only when the setting exists and its value is exactly "1";
            // a missing setting means false.
            isUseCustomCamera = customCamera != null && customCamera.sValue == "1";

            // Gallery photos come back through the "Photos" message; photoType and isFCPhoto were
            // stored by OpenGallary.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            // The Unsubscribe just before keeps repeated OnAppearing calls from adding a second
            // handler, which would store each gallery batch twice.
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                if (App.currPhotoPage != this || !App.isGallaryPhoto) return;
                // Clearing the flag first means a later message that comes without a new gallery
                // pick is ignored.
                App.isGallaryPhoto = false;
                foreach (ImageDetails item in arg)
                {
                    // Each returned image is stored with the photoType and isFCPhoto saved when
                    // the gallery opened; the grids are then reloaded once for the whole batch.
                    ProcessPhoto(item.image, item.imgPath, isFCPhoto, photoType, item.takenDate);
                }
                LoadPropertyPhotos();
            });

            // Photos are also reloaded on every appearance, for example after returning from
            // another page.
            LoadPropertyPhotos();
        }

        private void LoadPropertyPhotos()
        {
            // An inventory id of 0, a new report that is not yet saved, loads nothing.
            if (inventroyId > 0)
            {
                // Enum names become labels by replacing underscores, so Front_of_Property gives
                // "Front of Property"; the front label is read twice, with false for the front
                // grid and true for the FCP grid.
                InventoryPhotoByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), false);
                LoadReportImages(inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), false);
                InventoryFCPhotoByItemId(inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), true);
            }
        }

        private BackgroundWorker CreateWorker(DoWorkEventHandler doWork, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler completed)
        {
            // Progress reporting and cancellation are switched on for all three workers.
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += doWork;
            worker.ProgressChanged += progressChanged;
            worker.RunWorkerCompleted += completed;
            return worker;
        }

        /// <summary>
        /// Shows the wizard step 0 (address) to 3 (notes and additional questions).
        /// </summary>
        private void ChangeViews(int positon)
        {
            // Only the matching step is shown; a value outside 0 to 3 hides all four.
            stkStep0.IsVisible = positon == 0;
            stkStep1.IsVisible = positon == 1;
            stkStep2.IsVisible = positon == 2;
            stkStep3.IsVisible = positon == 3;
        }

        /// <summary>
        /// Photos are stored as plain JPEG bytes (invphoto.itemPhoto), so they display as they are.
        /// </summary>
        private byte[] DecompressImage(byte[] imageBytes)
        {
            return imageBytes;
        }

        /// <summary>
        /// Makes sure the rear of property room exists before its photos are read.
        /// </summary>
        private void InsertROPInvPhoto(int inventoryId)
        {
            InsertRoom(inventoryId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "));
        }

        private void ShowInitialPhotoButtons()
        {
            // All three initial-report photo buttons follow one rule: they are shown only when
            // originalCheckInId is above 0.
            btnFOPInitialReportPhoto.IsVisible = btnROPInitialReportPhoto.IsVisible = btnFCPInitialReportPhoto.IsVisible = originalCheckInId > 0;
        }

        /// <summary>
        /// Fills the page from the stored address, property info, additional questions and tenant
        /// comments of the report.
        /// </summary>
        private void FillReportDetails()
        {
            // Any failure is logged and shown, and controls filled before the failure keep their
            // values.
            try
            {
                address address = reportService.GetAddressByInventoryId(inventroyId);
                if (address != null)
                {
                    txtAddress1.Text = address.Addr1;
                    txtAddress2.Text = address.Addr2;
                    txtTownCity.Text = address.TownCity;
                    txtCountry.Text = address.County;
                    txtPostcode.Text = address.Postcode;
                    txtTenantName.Text = address.TenantName;
                    txtPreparedBy.Text = address.PreparedBy;
                    txtClient.Text = address.Client;
                    // A null origCheckinID becomes 0, which hides the initial photo buttons in the
                    // next call.
                    originalCheckInId = address.origCheckinID.GetValueOrDefault();
                    ShowInitialPhotoButtons();
                }

                propertyinfo propInfo = reportService.GetPropertyInfoByInvId(inventroyId);
                if (propInfo != null)
                {
                    // Which pickers get the stored types depends on the panel the base constructor
                    // chose from the report type.
                    if (stkInspDetails.IsVisible)
                    {
                        lblDrpProperty3.Text = propInfo.PropertyType1;
                        drpProperty3.SelectedItem = propInfo.PropertyType1;
                        lblDrpProperty4.Text = propInfo.PropertyType2;
                        drpProperty4.SelectedItem = propInfo.PropertyType2;
                        txtOverallComments.Text = propInfo.GeneralNotes;
                    }
                    else
                    {
                        lblDrpProperty1.Text = propInfo.PropertyType1;
                        drpProperty1.SelectedItem = propInfo.PropertyType1;
                        lblDrpProperty2.Text = propInfo.PropertyType2;
                        drpProperty2.SelectedItem = propInfo.PropertyType2;
                        txtNotes.Text = propInfo.GeneralNotes;
                        // Stored answers are applied by calling the tap handlers with null
                        // arguments, so the radio icons update as they would for a tap; any value
                        // other than YES, NO or N/A leaves them unchanged.
                        if (propInfo.Occupied == "YES") ImgOccuYes_Tapped(null, null);
                        else if (propInfo.Occupied == "NO") ImgOccuNo_Tapped(null, null);
                        else if (propInfo.Occupied == "N/A") ImgOccuNone_Tapped(null, null);
                        if (propInfo.Furnished == "YES") ImgFurniYes_Tapped(null, null);
                        else if (propInfo.Furnished == "NO") ImgFurniNo_Tapped(null, null);
                        else if (propInfo.Furnished == "N/A") ImgFurniNone_Tapped(null, null);
                    }
                    // Only the exact value YES switches tenant present on; anything else, null
                    // included, switches it off.
                    swITP.IsToggled = propInfo.TenantPresent == "YES";
                    txtLanLoard.Text = propInfo.Landlord;
                    txtReCommendations.Text = propInfo.Recommendations;
                }

                // Additional questions and tenant comments load even when no address or property
                // info is stored.
                GetAndFillAdditionalQuestions(inventroyId);
                CheckTenantComments();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
