/*
 * Connects the meter page's XAML layout to typed fields so the rest of the partial class can work
 * with its controls. The assembly attribute registers the embedded XAML resource under the page
 * type, which lets the loader find the markup from typeof(MeterePage). InitializeComponent
 * forwards to a runtime routine that first inflates the XAML into the page and then looks up each
 * named element and stores it in the matching field. These fields are assigned only by that
 * routine, so it has to run before other code in the class reads them.
 */
using System;
using DLToolkit.Forms.Controls;
using SkiaSharp.Views.Forms;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlResourceId("TheInventoryManager.src.Views.NewReport.MenuOptions.MeterePage.xaml", "src/Views/NewReport/MenuOptions/MeterePage.xaml", typeof(TheInventoryManager.Views.NewReport.MenuOptions.MeterePage))]

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Each control field here is filled from the XAML element whose x:Name is the same string
        /// as the field name, so renaming either side breaks that pairing.
        /// </summary>
        private Grid grdNavigationBar, grdMain, grdMeterContants, grdSelectedItems, grdFooter, grdContent;
        private Label lblTitle, lblNoRecords, lblSelectedItems, lblMovePhotos, lblPhotoCount, lblPhotoCount1;
        /// <summary>
        /// These btn-named entries are StackLayouts rather than Buttons, so they have no Clicked
        /// event of their own.
        /// </summary>
        private StackLayout btnAddMeter1, btnCamera1, btnPhotos1, btnCameraGallary1, btnDelete1, btnSave1, slNoRecords, stkSelectAll;
        private ScrollView scrContent;
        private ExtPicker drpSelectedItems;
        private Image btnSpeechAccess, btnMeterAcc, btnSpeechSupp, btnSupplier, btnSpeechLocation, btnAddMeter11;
        private ExtEntry1 txtIMA, txtSupplier, txtReading, txtSrNo;
        private ExtEditor txtLocation;
        private Button btnPhotos11, btnDelete11, btnSave11, btnInitialReportPhoto;
        private CheckBox imgCheckAll;
        private Frame frmMovePhoto, frmDeletePhoto, frmDeletePhoto1;
        /// <summary>
        /// Gesture recognizers carry x:Name in the XAML as well and are fetched from the same name
        /// scope as the visual elements.
        /// </summary>
        private TapGestureRecognizer MovePhotoTap, btnDeletePhoto;
        private FlowListView flvMeteter_Photos;
        private SKCanvasView CaptureimageCanvas;
        private WebView loading;
        /// <summary>
        /// Only forwards to the runtime loader below and adds no steps of its own.
        /// </summary>
        private void InitializeComponent() => __InitComponentRuntime();

        #region Private Method
        private void __InitComponentRuntime()
        {
            // Has to come before every lookup: the markup is parsed and its named elements are
            // registered only during this call, so a FindByName made earlier would have nothing to
            // find.
            this.LoadFromXaml(typeof(MeterePage));
            // The generic argument is the type the result is returned as, so it must agree with
            // the element type declared in XAML for that name.
            this.grdNavigationBar = this.FindByName<Grid>("grdNavigationBar");
            this.lblTitle = this.FindByName<Label>("lblTitle");
            this.btnAddMeter1 = this.FindByName<StackLayout>("btnAddMeter1");
            this.btnCamera1 = this.FindByName<StackLayout>("btnCamera1");
            this.btnPhotos1 = this.FindByName<StackLayout>("btnPhotos1");
            this.btnCameraGallary1 = this.FindByName<StackLayout>("btnCameraGallary1");
            this.btnDelete1 = this.FindByName<StackLayout>("btnDelete1");
            this.btnSave1 = this.FindByName<StackLayout>("btnSave1");
            this.grdMain = this.FindByName<Grid>("grdMain");
            this.slNoRecords = this.FindByName<StackLayout>("slNoRecords");
            this.lblNoRecords = this.FindByName<Label>("lblNoRecords");
            this.scrContent = this.FindByName<ScrollView>("scrContent");
            this.grdMeterContants = this.FindByName<Grid>("grdMeterContants");
            this.grdSelectedItems = this.FindByName<Grid>("grdSelectedItems");
            this.lblSelectedItems = this.FindByName<Label>("lblSelectedItems");
            this.drpSelectedItems = this.FindByName<ExtPicker>("drpSelectedItems");
            this.btnSpeechAccess = this.FindByName<Image>("btnSpeechAccess");
            this.btnMeterAcc = this.FindByName<Image>("btnMeterAcc");
            this.txtIMA = this.FindByName<ExtEntry1>("txtIMA");
            this.btnSpeechSupp = this.FindByName<Image>("btnSpeechSupp");
            this.btnSupplier = this.FindByName<Image>("btnSupplier");
            this.txtSupplier = this.FindByName<ExtEntry1>("txtSupplier");
            this.txtReading = this.FindByName<ExtEntry1>("txtReading");

            // Serial number, reading, supplier and IMA inputs all use the ExtEntry1 control, while
            // the location field uses ExtEditor.
            this.txtSrNo = this.FindByName<ExtEntry1>("txtSrNo");
            this.txtLocation = this.FindByName<ExtEditor>("txtLocation");
            this.btnSpeechLocation = this.FindByName<Image>("btnSpeechLocation");
            this.btnPhotos11 = this.FindByName<Button>("btnPhotos11");
            this.btnDelete11 = this.FindByName<Button>("btnDelete11");
            this.btnSave11 = this.FindByName<Button>("btnSave11");
            this.btnInitialReportPhoto = this.FindByName<Button>("btnInitialReportPhoto");
            this.grdFooter = this.FindByName<Grid>("grdFooter");
            this.stkSelectAll = this.FindByName<StackLayout>("stkSelectAll");
            this.imgCheckAll = this.FindByName<CheckBox>("imgCheckAll");
            this.frmMovePhoto = this.FindByName<Frame>("frmMovePhoto");
            this.lblMovePhotos = this.FindByName<Label>("lblMovePhotos");
            this.MovePhotoTap = this.FindByName<TapGestureRecognizer>("MovePhotoTap");
            this.frmDeletePhoto = this.FindByName<Frame>("frmDeletePhoto");
            this.lblPhotoCount = this.FindByName<Label>("lblPhotoCount");
            this.btnDeletePhoto = this.FindByName<TapGestureRecognizer>("btnDeletePhoto");
            this.frmDeletePhoto1 = this.FindByName<Frame>("frmDeletePhoto1");
            this.lblPhotoCount1 = this.FindByName<Label>("lblPhotoCount1");
            // The photo list and the SkiaSharp canvas are fetched here like the other controls.
            this.flvMeteter_Photos = this.FindByName<FlowListView>("flvMeteter_Photos");
            this.CaptureimageCanvas = this.FindByName<SKCanvasView>("CaptureimageCanvas");
            this.btnAddMeter11 = this.FindByName<Image>("btnAddMeter11");
            this.grdContent = this.FindByName<Grid>("grdContent");
            // The loading indicator is a WebView rather than an activity control, and it is looked
            // up the same way as the rest.
            this.loading = this.FindByName<WebView>("loading");
        }
        #endregion
    }
}
