/*
 * Shows and edits one alarm's details for an inventory item: location, install and expiry dates,
 * status, power source, notes and the item's photos. Opened with an alarm type, the page starts
 * empty; opened with a section name, LoadData fills the controls from stored rows keyed by
 * TypeName. Leaving goes through BackTappCheck, which uses CheckUnsavedChanges to compare the
 * controls with the same stored rows and offers to save. OnAppearing subscribes to "Photos"
 * messages and builds a BackgroundWorker that deletes checked photos, with progress values 1 and 2
 * showing and then hiding a loading overlay.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlarmPage : ContentPage
    {
        /// <summary>
        /// Service objects, created in InitializeObjects by both constructors before any data is
        /// read.
        /// </summary>
        public ReportService reportService;
        public AlarmsService alarmsService;
        public SettingsService settingsService;
        public SectionItemService sectionItemService;
        /// <summary>
        /// Replaced by a new instance on every OnAppearing, so the handlers are attached to that
        /// fresh worker each time.
        /// </summary>
        public BackgroundWorker backgroundWorker;

        /// <summary>
        /// Stored dates are read day first with either separator, so "05-03" or "05/03" is the
        /// fifth of March, never the third of May.
        /// </summary>
        string[] dateFormats = new[] { "dd-MM-yyyy", "dd/MM/yyyy" };

        #region Variable
        /// <summary>
        /// Set by the first constructor or, when editing, by the "Type" row in LoadData; it also
        /// feeds the title label.
        /// </summary>
        private string _alarmType;
        private int _inventoryId;
        /// <summary>
        /// Becomes true once a power option is loaded or tapped; while false, CheckUnsavedChanges
        /// does not compare the power option at all.
        /// </summary>
        private bool isPoweredUpgraded = false;
        public string _sectionName;
        public List<invdata> alarmData;
        /// <summary>
        /// Label text of the last tapped power radio; CheckUnsavedChanges does not read this field
        /// but rereads the radio images through GetPoweredSelectedOption.
        /// </summary>
        public string poweredOption = string.Empty;
        /// <summary>
        /// Set to true by LoadData only when stored rows exist for the section.
        /// </summary>
        public bool isEdit;
        public bool isUseCustomCamera;
        /// <summary>
        /// Photos shown on the page; BackgroundWorker_DoWork deletes every entry whose IsCheckPhoto
        /// is set.
        /// </summary>
        public List<invphoto> invPhotos;
        public bool IsCameraInUsed;
        public bool isExported;
        #endregion
        /// <summary>
        /// Constructor for a new alarm: _sectionName stays null, so LoadData is not run and
        /// CheckUnsavedChanges always reports no changes.
        /// </summary>
        public AlarmPage(string alaramType, int inventoryId)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            grdNavigationBar.IsVisible = true;
            ToolbarItems.Clear();

            // Must run before any service call, since the fields it sets are used by LoadData and
            // the photo code.
            InitializeObjects();

            _alarmType = alaramType;
            _inventoryId = inventoryId;
            lblAlaramType.Text = alaramType + " Alarm";

            // On UWP the placeholder frames are shown in place of the date pickers, since a new
            // alarm has no dates yet.
            if (Device.RuntimePlatform == "UWP")
            {
                frmInstallDate.IsVisible = true;
                dtInstallDate.IsVisible = false;

                frmExpiredDate.IsVisible = true;
                dtExpiryDate.IsVisible = false;
            }
        }

        /// <summary>
        /// Constructor for an existing section; _alarmType is not given here, so the title comes
        /// from the "Type" row when LoadData finds one.
        /// </summary>
        public AlarmPage(int inventoryId, string sectionName)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            grdNavigationBar.IsVisible = true;
            ToolbarItems.Clear();

            InitializeObjects();

            _inventoryId = inventoryId;
            _sectionName = sectionName;
            // Runs after InitializeObjects because it uses alarmsService.
            LoadData();
        }

        public void InitializeObjects()
        {
            reportService = new ReportService();
            alarmsService = new AlarmsService();
            settingsService = new SettingsService();
            sectionItemService = new SectionItemService();

            invPhotos = new List<invphoto>();
            GetCustomCameraSetting();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Marks this page as the one that should receive photos; the handler below ignores
            // messages once another page has taken this slot.
            App.currPhotoPage = this;
            List<ImageDetails> imgBytes = new List<ImageDetails>();

            // Unsubscribing first keeps repeated appearances from stacking duplicate handlers on
            // the same page.
            MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
            MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
            {
                if (App.currPhotoPage != this)
                {
                    return;
                }

                // For gallery picks, the flag is cleared before the loop, each image goes to
                // ProcessPhoto, and the list is reloaded once at the end; an empty list leaves the
                // flag set and reloads nothing.
                if (App.isGallaryPhoto)
                {
                    imgBytes = arg.ToList();
                    if (imgBytes.Count() > 0)
                    {
                        App.isGallaryPhoto = false;
                        foreach (var img in imgBytes)
                        {
                            ProcessPhoto(img.image, img.imgPath, img.takenDate);
                        }

                        GetPhotosByInvId(_inventoryId, _sectionName);
                    }
                }
                else
                {
                    GetPhotosByInvId(_inventoryId, _sectionName);
                }
            });

            // The photo list is reloaded on every appearance, including returns from the camera or
            // a popup.
            GetPhotosByInvId(_inventoryId, _sectionName);

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            BackTappCheck();
        }

        /// <summary>
        /// With no differences the page closes at once; with differences, Save calls
        /// SaveData(false) without closing here, and Cancel closes and drops the edits.
        /// </summary>
        public async void BackTappCheck()
        {
            if (CheckUnsavedChanges())
            {
                var result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                if (result)
                {
                    SaveData(false);
                }
                else
                {
                    Navigation.PopAsync();
                }
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press so that BackTappCheck alone decides
        /// whether the page closes.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            BackTappCheck();
            return true;
        }

        /// <summary>
        /// Walks six field names in a fixed order, finds the stored row for each, and runs the
        /// branch whose control ClassId matches that name. Each branch sets the flag first and
        /// clears it only when the control matches the stored value, compared case-insensitively
        /// for text; the loop stops at the first difference. Example: stored Location "Kitchen" and
        /// typed "kitchen" give no change. With no section name or no stored rows the result is
        /// false.
        /// </summary>
        public bool CheckUnsavedChanges()
        {
            var hasChanges = false;

            if (!string.IsNullOrEmpty(_sectionName))
            {
                var alarmData = alarmsService.GetAlarmsOnSectionName(_inventoryId, _sectionName);
                if (alarmData != null && alarmData.Count > 0)
                {
                    var alarmCheckData = new List<string>() { "Location", "Install Date", "Expiry Date", "Status", "How is the alarm powered", "Notes" };

                    for (int type = 0; type < alarmCheckData.Count; type++)
                    {
                        // A name with no stored row gives null, which the branches below treat as
                        // "nothing stored".
                        var data = alarmData.Where(x => x.TypeName.Equals(alarmCheckData[type])).FirstOrDefault();
                        if (txtLocation.ClassId.Equals(alarmCheckData[type]))
                        {
                            hasChanges = true;
                            // Location has no branch for a missing row with empty text, so that
                            // case stays counted as a change, unlike Status and Notes.
                            if (data != null && data.InventoryID > 0 && !string.IsNullOrEmpty(txtLocation.Text) && txtLocation.Text.ToLower().Equals(data.ItemName.ToLower()))
                            {
                                hasChanges = false;
                            }
                        }
                        else if (dtInstallDate.ClassId.Equals(alarmCheckData[type]))
                        {
                            hasChanges = true;
                            if (data != null && data.InventoryID > 0 && dtInstallDate.NullableDate != null)
                            {
                                DateTime dateTime;
                                // Only the calendar date is compared; a stored string in neither
                                // format cannot be parsed, so the field stays counted as a change.
                                if (DateTime.TryParseExact(data.ItemName, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                                {
                                    var invData = dateTime.Date;
                                    if (invData.Equals(dtInstallDate.NullableDate.Value.Date))
                                    {
                                        hasChanges = false;
                                    }
                                }
                            }
                            else if (data == null && dtInstallDate.NullableDate == null)
                            {
                                hasChanges = false;
                            }
                        }
                        else if (dtExpiryDate.ClassId.Equals(alarmCheckData[type]))
                        {
                            hasChanges = true;
                            if (data != null && data.InventoryID > 0 && dtExpiryDate.NullableDate != null)
                            {
                                if (dtExpiryDate.NullableDate != null && DateTime.TryParseExact(data.ItemName, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                                {
                                    var invData = dateTime.Date;
                                    if (invData.Equals(dtExpiryDate.NullableDate.Value.Date))
                                    {
                                        hasChanges = false;
                                    }
                                }
                            }
                            else if (data == null && dtExpiryDate.NullableDate == null)
                            {
                                hasChanges = false;
                            }
                        }
                        else if (txtStatus.ClassId.Equals(alarmCheckData[type]))
                        {
                            hasChanges = true;
                            if (data != null && data.InventoryID > 0 && !string.IsNullOrEmpty(txtStatus.Text) && txtStatus.Text.ToLower().Equals(data.ItemName.ToLower()))
                            {
                                hasChanges = false;
                            }
                            else if (data == null && string.IsNullOrEmpty(txtStatus.Text))
                            {
                                hasChanges = false;
                            }
                        }
                        else if (stkPowerdOption.ClassId.Equals(alarmCheckData[type]) && isPoweredUpgraded)
                        {
                            hasChanges = true;
                            // Read from the radio images rather than from poweredOption.
                            var selectedOption = GetPoweredSelectedOption();
                            if (data != null && data.InventoryID > 0 && !string.IsNullOrEmpty(data.ItemName) && selectedOption.ToLower().Equals(data.ItemName.ToLower()))
                            {
                                hasChanges = false;
                            }
                            else if (data == null && string.IsNullOrEmpty(selectedOption))
                            {
                                hasChanges = false;
                            }
                        }
                        else if (txtNotes.ClassId.Equals(alarmCheckData[type]))
                        {
                            hasChanges = true;
                            if (data != null && data.InventoryID > 0 && !string.IsNullOrEmpty(txtNotes.Text) && txtNotes.Text.ToLower().Equals(data.ItemName.ToLower()))
                            {
                                hasChanges = false;
                            }
                            else if (data == null && string.IsNullOrEmpty(txtNotes.Text))
                            {
                                hasChanges = false;
                            }
                        }

                        // Because the loop stops at the first difference, a later field whose
                        // branch is skipped cannot hide an earlier change.
                        if (hasChanges)
                            break;
                    }
                }
            }
            return hasChanges;
        }

        /// <summary>
        /// True when a row exists and its ItemName is not empty.
        /// </summary>
        public bool HasValue<T>(invdata invdata)
        {
            if (invdata != null && !string.IsNullOrEmpty(invdata.ItemName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the StackLayout children of stkPowerdOption, each holding an Image at index 0 and
        /// a Label at index 1. The image source text, with its "File: " prefix stripped, is
        /// compared with the checked icon name. Returns the label of the first checked radio, or an
        /// empty string when none is checked.
        /// </summary>
        public string GetPoweredSelectedOption()
        {
            var selectedOption = string.Empty;
            for (int poweredElement = 0; poweredElement < stkPowerdOption.Children.Count; poweredElement++)
            {
                var items = stkPowerdOption.Children[poweredElement] as StackLayout;
                if (items != null)
                {
                    var radio = items.Children[0] as Image;
                    if (radio != null && radio.Source.ToString().Replace("File: ", "").Equals("icon_Radio_Check.png"))
                    {
                        var label = items.Children[1] as Label;
                        if (label != null)
                        {
                            selectedOption = label.Text;
                            break;
                        }
                    }
                }
            }

            return selectedOption;
        }

        #region background worker
        /// <summary>
        /// Runs off the UI thread. It reports 1 before the deletions and 2 after them; with no
        /// checked photos nothing is reported, so the overlay never appears. On an exception it
        /// still reports 2 so the overlay is hidden.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                var dltPics = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                if (dltPics.Count() > 0)
                {
                    backgroundWorker.ReportProgress(1);

                    foreach (var pic in dltPics)
                    {
                        reportService.DeleteInvPhotoById(_inventoryId, pic.id);
                    }

                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                backgroundWorker.ReportProgress(2);
                return;
            }
        }

        /// <summary>
        /// Value 1 shows the overlay and disables the content. Value 2 waits 500 ms, hides the
        /// overlay, stops the worker, hides the delete controls and reloads the photos so that
        /// deleted items drop out of the list.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    GetPhotosByInvId(_inventoryId, _sectionName);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Asks the worker to cancel once it has finished; any error is logged and shown to the
        /// user.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return;
            }
        }
        #endregion

        #region Common
        /// <summary>
        /// Fills each control from the stored row whose TypeName names it; rows with other names
        /// are ignored. A date row that is not empty switches that field from its placeholder frame
        /// to its picker. Afterwards, on UWP, any date not loaded falls back to its frame. With no
        /// rows, only the UWP frames are set and isEdit stays false.
        /// </summary>
        public void LoadData()
        {
            try
            {
                alarmData = alarmsService.GetAlarmsOnSectionName(_inventoryId, _sectionName);
                if (alarmData != null && alarmData.Count > 0)
                {
                    bool revisedInstallDate = false;
                    bool revisedExpiredDate = false;

                    isEdit = true;
                    btnDelete1.IsVisible = true;
                    for (int i = 0; i < alarmData.Count; i++)
                    {
                        if (alarmData[i].TypeName == "Type")
                        {
                            _alarmType = alarmData[i].ItemName;
                            lblAlaramType.Text = alarmData[i].ItemName + " Alarm";
                        }
                        else if (alarmData[i].TypeName == "Location")
                        {
                            txtLocation.Text = alarmData[i].ItemName;
                        }
                        else if (alarmData[i].TypeName == "Install Date")
                        {
                            if (!string.IsNullOrEmpty(alarmData[i].ItemName))
                            {
                                revisedInstallDate = true;
                                frmInstallDate.IsVisible = false;
                                dtInstallDate.IsVisible = true;

                                // On a parse failure the picker stays visible; on iOS its nullable
                                // date is cleared so no value is shown.
                                if (DateTime.TryParseExact(alarmData[i].ItemName, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime)) 
                                {
                                    dtInstallDate.Date = dateTime;
                                    dtInstallDate.NullableDate = dateTime;
                                    revisedInstallDate = true; 
                                }
                                else
                                {
                                    DisplayAlert("Not Converted", alarmData[i].ItemName, "OK");
                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        dtInstallDate.NullableDate = default(DateTime?);
                                    }
                                }
                            }
                        }
                        else if (alarmData[i].TypeName == "Expiry Date")
                        {
                            // Same steps as the install date, except that a failed parse shows no
                            // alert.
                            if (!string.IsNullOrEmpty(alarmData[i].ItemName))
                            {
                                revisedExpiredDate = true;
                                frmExpiredDate.IsVisible = false;
                                dtExpiryDate.IsVisible = true;

                                if (DateTime.TryParseExact(alarmData[i].ItemName, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                                {
                                    dtExpiryDate.Date = dateTime;
                                    dtExpiryDate.NullableDate = dateTime;
                                    revisedExpiredDate = true;
                                }
                                else
                                {
                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        dtExpiryDate.NullableDate = default(DateTime?);
                                    }
                                }
                            }
                        }
                        else if (alarmData[i].TypeName == "Status")
                        {
                            txtStatus.Text = alarmData[i].ItemName;
                        }
                        else if (alarmData[i].TypeName == "How is the alarm powered")
                        {
                            //Battery
                            if (alarmData[i].ItemName == "Battery" || alarmData[i].ItemName == "Battery operated")
                            {
                                radio1.Source = "icon_Radio_Check.png";
                                isPoweredUpgraded = true;
                            }
                            else if (alarmData[i].ItemName == "Mains")
                            {
                                radio2.Source = "icon_Radio_Check.png";
                                isPoweredUpgraded = true;
                            }
                        }
                        else if (alarmData[i].TypeName == "Notes")
                        {
                            txtNotes.Text = alarmData[i].ItemName;
                        }
                    }
                    // revisedInstallDate stays false when no install-date row was found or its
                    // text was empty.
                    if (!revisedInstallDate && Device.RuntimePlatform == "UWP")
                    {
                        frmInstallDate.IsVisible = true;
                        dtInstallDate.IsVisible = false;
                    }
                    if (!revisedExpiredDate && Device.RuntimePlatform == "UWP")
                    {
                        frmExpiredDate.IsVisible = true;
                        dtExpiryDate.IsVisible = false;
                    }

                    // Photos are loaded here only when stored rows exist.
                    GetPhotosByInvId(_inventoryId, _sectionName);
                }
                else
                {
                    if (Device.RuntimePlatform == "UWP")
                    {
                        frmInstallDate.IsVisible = true;
                        dtInstallDate.IsVisible = false;

                        frmExpiredDate.IsVisible = true;
                        dtExpiryDate.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return;
            }
        }
        #endregion

        #region Tapped
        /// <summary>
        /// Offers three fixed status values in a popup; the handler gets the choice as its sender
        /// string and leaves the text unchanged for "Cancel" or null.
        /// </summary>
        private void StatusList_Tapped(object sender, EventArgs e)
        {
            List<string> statusList = new List<string>();
            statusList.Add("Working");
            statusList.Add("Broken");
            statusList.Add("Missing");

            var popup = new DictionaryMenuListPopupPage(statusList.ToArray(), "Status", false);
            PopupNavigation.PushAsync(popup);
            popup.isRefresh += ((se, ev) =>
            {
                var result = se as string;
                if (result != "Cancel" && result != null)
                {
                    txtStatus.Text = result;
                }
            });
        }

        /// <summary>
        /// The sender is the tapped row's StackLayout. Both radios are reset to unchecked and then
        /// the tapped row's image is checked, so exactly one stays selected. The row's label text
        /// is stored in poweredOption. Any error is caught here and not shown to the user.
        /// </summary>
        private void Radio_Tapped(object sender, EventArgs e)
        {
            try
            {
                var items = sender as StackLayout;
                if (items != null && items.Children.Count > 0)
                {
                    isPoweredUpgraded = true;
                    radio1.Source = "icon_Radio_UnCheck.png";
                    radio2.Source = "icon_Radio_UnCheck.png";
                    var img = items.Children[0] as Image;
                    if (img != null)
                    {
                        img.Source = "icon_Radio_Check.png";
                    }

                    var lbl = items.Children[1] as Label;
                    if (lbl != null)
                    {
                        poweredOption = lbl.Text;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }
        }
        #endregion
    }
}
