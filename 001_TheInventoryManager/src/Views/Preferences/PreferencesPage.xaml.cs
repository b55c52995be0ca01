/*
 * Loads the stored photo, camera and Dropbox settings into the page's pickers, switches and token
 * entry when the page is built. When Save is tapped it writes them all back, one settings row per
 * Utility.Settings name. Value reads a row by the enum member's name, Index turns that text into a
 * picker position, and Save inserts or updates the row. Switches are stored as "1" or "0".
 */
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Preferences
{
    /// <summary>The settings rows that the photo, dictionary and Dropbox pages read.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : ContentPage
    {
        readonly SettingsService settingsService = new SettingsService();
        readonly int accountNo;

        public PreferencesPage(int accountNo)
        {
            InitializeComponent();
            this.accountNo = accountNo;
            // A missing or non-numeric value falls back to the default position: 1 for compression
            // and 0 for append/replace. For example, a row holding "abc" selects index 1.
            drpCompressPhotos.SelectedIndex = Index(Utility.Settings.CompressPhotos, 1);
            drpAppendReplace.SelectedIndex = Index(Utility.Settings.AppendReplace, 0);
            swStorePhotos.IsToggled = Value(Utility.Settings.StorePhotos) == "1";
            swQuickCapture.IsToggled = Value(Utility.Settings.QuickCapture) == "1";
            swUseCustomCamera.IsToggled = Value(Utility.Settings.UseCustomCamera) == "1";
            txtDropboxToken.Text = Value(Utility.Settings.DropboxToken);
        }

        /// <summary>
        /// Returns null when no row has this name, so the switch checks compare false and the token
        /// entry starts empty.
        /// </summary>
        string Value(Utility.Settings name) => settingsService.GetSettingByName(name.ToString())?.sValue;

        int Index(Utility.Settings name, int otherwise) => int.TryParse(Value(name), out int index) ? index : otherwise;

        void Save(Utility.Settings name, string value)
        {
            var setting = new settings { sName = name.ToString(), sValue = value ?? string.Empty };
            // Insert and update are separate calls, so the row is looked up first. A null value
            // has already been turned into an empty string above.
            if (settingsService.GetSettingByName(setting.sName) == null) settingsService.InsertSettings(setting);
            else settingsService.UpdateSettings(setting);
        }

        private void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen, and Math.Max stores 0 in that case.
                Save(Utility.Settings.CompressPhotos, Math.Max(drpCompressPhotos.SelectedIndex, 0).ToString());
                Save(Utility.Settings.AppendReplace, Math.Max(drpAppendReplace.SelectedIndex, 0).ToString());
                Save(Utility.Settings.StorePhotos, swStorePhotos.IsToggled ? "1" : "0");
                Save(Utility.Settings.QuickCapture, swQuickCapture.IsToggled ? "1" : "0");
                Save(Utility.Settings.UseCustomCamera, swUseCustomCamera.IsToggled ? "1" : "0");
                Save(Utility.Settings.DropboxToken, txtDropboxToken.Text);
                new DBIntegrityHelper().SetImageQuality();
                Common.DisplaySuccessMessage(ResourceMessage.prefSaved);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
