/*
 * Shows the alarms stored for one inventory as a list grouped by section, and lets the user open a
 * section or add a new alarm. On every appearance the page reloads alarms from AlarmsService,
 * groups the rows by SectionName, relabels each group from its "Type" and "Location" rows, and
 * binds the result. Tapping a group opens AlarmPage for that section. The add path shows a popup
 * of alarm types and opens AlarmPage for the chosen type. Exported reports cannot start the add
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class NewSmokeCoAlarmsPage : ContentPage
    {

        public NewSmokeCoAlarmsPage(int inventoryId, bool isExported)
        {
            InitializeComponent();
            // Turns off the iOS safe area so the page draws under the status bar; the iOS
            // background colour set below fills that strip.
            On<iOS>().SetUseSafeArea(false);
            Utility.Common.Orientation(Utility.Orientation.Unspecified);
            // The system navigation bar is hidden because grdNavigationBar supplies the back and
            // add taps itself.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            grdNavigationBar.IsVisible = true;
            this.inventoryId = inventoryId;
            this.isExported = isExported;
            invPhotos = new List<invphoto>() { };
            sectionItemService = new SectionItemService();
            // Only the title-bar button named btnAddItem is disabled here; the second add button in
            // grdNavigationBar also calls AddAlarm_Tapped, which ignores taps on exported reports.
            if (this.isExported)
            {
                btnAddItem.IsEnabled = false;
            }
            // With the safe area off, the page background shows behind the status bar on iOS, so
            // it takes the bar colour while grdMain stays white.
            if (Device.OS == TargetPlatform.iOS)
            {
                BackgroundColor = App.barBackgroundColor;
                grdMain.BackgroundColor = Color.White;
            }
        }

        #region Property & Variable

        #region Property

        public AlarmsService alarmsService = new AlarmsService();

        public ReportService reportService = new ReportService();

        public SettingsService settingsService = new SettingsService();

        #endregion

        #region Variable

        string SAPOEF = string.Empty;
        string SAIWO = string.Empty;
        string SAP = string.Empty;
        string CAP = string.Empty;
        string radioCheck = "icon_Radio_Check.png";
        string radioUnCheck = "icon_Radio_UnCheck.png";
        string CMAP, CAIWO;
        int? Item_Id = 0;
        int inventoryId;
        bool isExported;
        List<invphoto> invPhotos;
        bool isUseCustomCamera = false;
        bool isRefresh = true;
        public SectionItemService sectionItemService;
        string sectionName = "Smoke Alarm";
        string typeName = "Photos";  
        BackgroundWorker backgroundWorker;

        #endregion

        #endregion

        #region Override method

        protected override void OnAppearing()
        {
            base.OnAppearing();
            On<iOS>().SetUseSafeArea(false);
            App.currPhotoPage = this;
            lblTitle.Text = "Alarms";

            // Reloading here means alarms saved in AlarmPage appear as soon as the user navigates
            // back.
            List<invdata> alarmList = alarmsService.GetAlarmsOnInventoryId(inventoryId);
            if (alarmList != null && alarmList.Count > 0)
            {
                // Example: rows with SectionName "S1" whose "Type" row has ItemName "Smoke" and
                // whose "Location" row has ItemName "Hall" form one group keyed "S1", which the
                // loop below rekeys to "Smoke" with Value "Hall". If a group has several Type
                // rows, the last one wins; with none, the key stays the section name.
                var groupList = new ObservableCollection<Grouping<string, invdata>>(alarmList.OrderBy(al => al.SectionName)
              .GroupBy(al => al.SectionName)
              .Select(sectiongroup => new Grouping<string, invdata>(System.Convert.ToString(sectiongroup.Key), sectiongroup)));

                foreach (var grouping in groupList)
                {
                    foreach (invdata InvList in grouping)
                    {
                        if (InvList.TypeName.Equals("Type"))
                        {
                            grouping.Key = InvList.ItemName;
                        }
                        if (InvList.TypeName.Equals("Location"))
                        {
                            grouping.Value = InvList.ItemName;
                        }
                    }
                }

                slNoRecords.IsVisible = false;
                flvAlarmData.IsVisible = true;
                flvAlarmData.ItemsSource = groupList; 
            }
            else
            {
                slNoRecords.IsVisible = true;
                flvAlarmData.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a blocking collection of every generation each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion

        #region GestureRecognizer

        private void AddAlarm_Tapped(object sender, EventArgs e)
        {
            if (isExported)
            {
                return;
            }
            try
            {
                List<string> menuArry = new List<string>() { "Smoke", "Carbon Monoxide", "Combined Smoke & Carbon Monoxide", "Combined Heat & Carbon Monoxide", "Heat" };

                var popupPage = new DictionaryMenuListPopupPage(menuArry.ToArray(), "Alarm Type", true);
                // The push is not awaited, so the handler below is attached while the popup is
                // still opening.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(popupPage, true);

                // A fresh popup and handler are created per tap. The handler gets the chosen text
                // as its sender; null, empty or "Cancel" is ignored.
                popupPage.isRefresh += (se, ev) =>
                {
                    var test = se as string;

                    if (test != null && !string.IsNullOrEmpty(test) && !(test.Equals("Cancel")))
                    {
                        // The (type, inventoryId) constructor starts a new alarm, unlike the
                        // (inventoryId, section) one used by Item_Tapped.
                        AlarmPage alarmPage = new AlarmPage(test, inventoryId);
                        Navigation.PushAsync(alarmPage);
                    }
                };
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            _ = Navigation.PopAsync();
        }

        private void Item_Tapped(object sender, EventArgs e)
        {
            if (sender is Grid grid)
            {
                if (grid.BindingContext is Grouping<string, invdata>  ls)
                {
                    // The group key may already have been replaced by the alarm type, so the
                    // section is taken from the first row, whose SectionName is shared by every
                    // row in the group.
                    Navigation.PushAsync(new AlarmPage(inventoryId, ls.FirstOrDefault().SectionName));
                }
            }
        } 

        #endregion

        #region User Define function

        /// <summary>
        /// Each label jumps 500 units right instantly, then slides back over 250 ms, one after the
        /// other. Because the method is async void, callers cannot catch its errors, so they are
        /// logged and shown here.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await lblTitlebarText.TranslateTo(500, 0, 0);
                await lblTitle.TranslateTo(500, 0, 0);
                await lblTitlebarText.TranslateTo(0, 0, 250);
                await lblTitle.TranslateTo(0, 0, 250);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex);
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
