/*
 * Shows a popup that lists the given extent strings and lets the user pick one, along with an
 * append-or-replace mode shown as two radio images. On each appearance it fills the list, or shows
 * a no-records panel if the array is empty. It then marks the radio image that matches the stored
 * AppendTextExtent setting, writing a Replace_All default if none is stored. Tapping a radio image
 * swaps the images and, unless the AppendReplace setting equals Default, saves the new mode.
 * Choosing an item raises isRefresh with the chosen string as sender, then closes the popup
 * through PopupService.
 */
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.AppendReplace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemExtentPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Created in the constructor and shared by GetSettingData and both radio handlers for
        /// reading and rewriting settings.
        /// </summary>
        SettingsService settingsService;
        string[] itemExtent;
        /// <summary>
        /// Raised with the chosen string as sender; ItemTap_Tapped passes an EventPara carrying the
        /// mode and isDefault, while FlvMenu_ItemTapped passes EventArgs.Empty.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// Set from the stored AppendReplace setting in GetSettingData; while true, the radio
        /// handlers change only the images and store nothing. Stays false when no AppendReplace
        /// setting exists.
        /// </summary>
        bool isDefault;
        /// <summary>
        /// The array must be non-null, because OnAppearing calls Count() on it.
        /// </summary>
        public ItemExtentPopupPage(string[] itemExtent)
        {
            InitializeComponent();
            settingsService = new SettingsService();
            this.itemExtent = itemExtent;
            lblTitle.Text = Resource.ResourceMessage.selectExtent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty array hides the append/replace section and shows the no-records panel
            // instead of the list.
            if (itemExtent.Count() > 0)
            {
                flvMenu.ItemsSource = itemExtent.ToList();
            }
            else
            {
                slAppendReplace.IsVisible = false;
                slNoRecords.IsVisible = true;
            }
            // Runs on every appearance, so the radio images follow the stored setting each time
            // the popup is shown.
            GetSettingData();
        }
        public void GetSettingData()
        {
            try
            {
                string strSelectedSource = "icon_Radio_Check.png";
                settings extentSetting;

                extentSetting = settingsService.GetSettingByName(Settings.AppendTextExtent.ToString());
                if (extentSetting != null)
                {
                    if (extentSetting.sName == Settings.AppendTextExtent.ToString())
                    {
                        // sValue is parsed as an int, so a non-numeric value throws and goes to
                        // the catch below. A value matching neither mode leaves both images as the
                        // XAML set them.
                        if (Convert.ToInt32(extentSetting.sValue) == (int)TextAppendReplace.Append_All)
                        {
                            imgAppend.Source = strSelectedSource;
                        }
                        else if (Convert.ToInt32(extentSetting.sValue) == (int)TextAppendReplace.Replace_All)
                        {
                            imgReplace.Source = strSelectedSource;
                        }
                    }
                }
                else
                {
                    // With no stored setting, Replace_All becomes the default. GetHashCode on an
                    // enum returns its underlying integer, so sValue matches the (int) casts
                    // compared elsewhere.
                    settings setting = new settings()
                    {
                        Setting = string.Empty,
                        sName = Settings.AppendTextExtent.ToString(),
                        sValue = TextAppendReplace.Replace_All.GetHashCode().ToString()
                    };
                    // Deleting by name before inserting keeps a single row for this setting name.
                    settingsService.deleteSettingByName(Settings.AppendTextExtent.ToString());
                    settingsService.InsertSettings(setting);
                    imgReplace.Source = strSelectedSource;
                }
                var flag = settingsService.GetSettingByName(Settings.AppendReplace.ToString());
                // If AppendReplace is not stored, isDefault keeps its previous value.
                if (flag != null)
                {
                    if (flag.sValue == Convert.ToString((int)TextAppendReplace.Default))
                    {

                        isDefault = true;

                    }
                    else
                    {
                        isDefault = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Sets the content's scale to zero at once, then grows it back to full size over 500 ms
        /// with a bounce. Being async void, it must catch its own exceptions.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }
        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it; it closes only
        /// through the close label, Cancel, or an item tap.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing the selection removes the highlight, so the same row raises
                    // ItemTapped again on the next tap.
                    listView.SelectedItem = null;
                }
                // If the tapped item is not a string, size is null.
                string size = e.Item as string;
                isRefresh(size, EventArgs.Empty);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnAppend_Tapped(object sender, EventArgs e)
        {
            try
            {
                string strSelectedSource = "icon_Radio_Check.png";
                string strNormalSource = "icon_Radio_UnCheck.png";
                // ToString on a file image source yields "File: name", so the prefix is stripped
                // before comparing file names. Both branches leave Append checked; only the else
                // branch also unchecks Replace.
                if (imgAppend.Source.ToString().Replace("File: ", "") == strSelectedSource)
                {
                    imgAppend.Source = strSelectedSource;
                }
                else
                {
                    imgAppend.Source = strSelectedSource;
                    imgReplace.Source = strNormalSource;
                }
                settings setting = new settings()
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextExtent.ToString(),
                    sValue = TextAppendReplace.Append_All.GetHashCode().ToString()
                };
                // When isDefault is true, the mode lives only in the images, which ItemTap_Tapped
                // still reads when an item is chosen.
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextExtent.ToString());
                    settingsService.InsertSettings(setting);
                }
            }
            catch (Exception ex)
            {

                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnReplace_Tapped(object sender, EventArgs e)
        {
            try
            {
                string strSelectedSource = "icon_Radio_Check.png";
                string strNormalSource = "icon_Radio_UnCheck.png";
                // If Replace is already checked, only Append is reset; otherwise the two images
                // swap.
                if (imgReplace.Source.ToString().Replace("File: ", "") == strSelectedSource)
                {
                    imgAppend.Source = strNormalSource;
                }
                else
                {
                    imgAppend.Source = strNormalSource;
                    imgReplace.Source = strSelectedSource;
                }
                settings setting = new settings()
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextExtent.ToString(),
                    sValue = TextAppendReplace.Replace_All.GetHashCode().ToString()
                };
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextExtent.ToString());
                    settingsService.InsertSettings(setting);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void ItemTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                var size = (sender as Grid).BindingContext as string;
                // The starting value of 1 is always overwritten below. The mode is read from the
                // Append image alone, so any state other than a checked Append, including neither
                // image checked, yields Replace_All.
                int appendReplace = 1;
                string strSelectedSource = "icon_Radio_Check.png";
                if (imgAppend.Source.ToString().Replace("File: ", "") == strSelectedSource)
                {
                    appendReplace = (int)TextAppendReplace.Append_All;
                }
                else
                {
                    appendReplace = (int)TextAppendReplace.Replace_All;
                }
                // The receiver gets the chosen extent together with the mode and isDefault, so it
                // can apply the choice even when nothing was saved.
                isRefresh(size, new EventPara() { AppendReplace = appendReplace, isDefault = isDefault });
                PopupService.ClosePopup();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking collection of all generations; no fields are released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
