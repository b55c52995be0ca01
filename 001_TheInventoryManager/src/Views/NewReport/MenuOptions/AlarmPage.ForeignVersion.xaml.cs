/*
 * Constructs the alarm page: it loads the XAML, binds the page to itself, labels the alarm type,
 * creates an alarm service, shows the smoke alarm grid and then loads the alarm data.
 */
using Rg.Plugins.Popup.Extensions;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Services.implementation;
using TheInventoryManager.Services.interfaces;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Views.DropBox;
using Plugin.Settings;
using Acr.UserDialogs;
using Dropbox.Api;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlarmPage : ContentPage
    {
        private IAlarmsService alarmsService;
        public AlarmPage()
        {
            // Must run first, since the named controls used below are assigned when the XAML
            // loads.
            InitializeComponent();
            BindingContext = this;
            lblAlaramType.Text = _sectionName;
            alarmsService = new AlarmsService();
            grdSmokeAlarm.IsVisible = true;
            // Called last, after the service exists and the grid is visible.
            GetAlarmData();
        }
    }
}
