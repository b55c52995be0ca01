/*
 * Shows a popup listing the condition strings passed in. It also offers two radio-style images
 * that pick an append or replace mode, and that choice is kept in the settings store. OnAppearing
 * fills the list, or shows an empty-state panel, and then calls GetSettingData. GetSettingData
 * loads the stored mode into the radio images, seeding a replace value if none exists, and sets
 * isDefault from the AppendReplace setting. The radio handlers persist a new mode only while
 * isDefault is false. Tapping an item raises isRefresh with the item string as the sender and then
 * closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.AppendReplace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemConditionPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Shared by GetSettingData and the radio handlers, which read and rewrite settings by name
        /// through it.
        /// </summary>
        SettingsService settingsService;
        string[] itemCondition;
        /// <summary>
        /// True when the stored AppendReplace setting is "0". It stays false when that setting is
        /// missing. While true, radio taps change only the images and nothing is saved.
        /// </summary>
        bool isDefault;
        /// <summary>
        /// The caller must subscribe before any item is tapped. The handlers invoke it directly, so
        /// with no subscriber they throw into their catch blocks and the popup stays open.
        /// </summary>
        public event EventHandler isRefresh;

        /// <summary>
        /// The array is only stored here and is read in OnAppearing. A null array would make the
        /// Count call there throw.
        /// </summary>
        public ItemConditionPopupPage(string[] itemCondition)
        {
            InitializeComponent();
            settingsService = new SettingsService();
            this.itemCondition = itemCondition;
            lblTitle.Text = ResourceMessage.selectConditions;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // With an empty array, the list and the append/replace section are hidden and only the
            // no-records panel shows.
            if (itemCondition.Count() > 0)
            {
                flvMenu.ItemsSource = itemCondition.ToList();
            }
            else
            {
                slNoRecords.IsVisible = true;
                flvMenu.IsVisible = false;
                slAppendReplace.IsVisible = false;
            }
            GetSettingData();
        }

        /// <summary>
        /// Settings are read on every appearance, so the radio images and isDefault always reflect
        /// the store rather than earlier taps.
        /// </summary>
        public void GetSettingData()
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";
                var getcondition = settingsService.GetSettingByName(Settings.AppendTextCondition.ToString());

                if (getcondition != null)
                {
                    // A stored value of 1 checks the append image and 2 checks the replace image.
                    // Any other number leaves both images as the XAML sets them. A non-numeric
                    // value makes Convert.ToInt32 throw, and the error is logged and displayed.
                    if (getcondition.sName == Settings.AppendTextCondition.ToString())
                    {
                        int intval = Convert.ToInt32(getcondition.sValue);

                        if (intval == 1)
                        {
                            imgAppend.Source = icon_Radio_Check;
                        }
                        else if (intval == 2)
                        {
                            imgReplace.Source = icon_Radio_Check;
                        }
                    }
                }
                else
                {
                    #region Start Insert AppendReplace Condition Data
                    // With no stored mode, replace becomes the default. It is written to the store
                    // and shown as checked.
                    settings setting = new settings
                    {
                        Setting = string.Empty,
                        sName = Settings.AppendTextCondition.ToString(),
                        sValue = TextAppendReplace.Replace_All.GetHashCode().ToString()
                    };
                    // Deleting by name before inserting keeps at most one row for this setting
                    // name.
                    settingsService.deleteSettingByName(Settings.AppendTextCondition.ToString());
                    settingsService.InsertSettings(setting);
                    imgReplace.Source = icon_Radio_Check;
                    #endregion
                }

                var getAppendReplace = settingsService.GetSettingByName(Settings.AppendReplace.ToString());
                if (getAppendReplace != null)
                {
                    // Compared as text, so only the exact string "0" turns isDefault on.
                    if (getAppendReplace.sValue == Convert.ToString(0))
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
        /// Scales the content to zero instantly and then bounces it back to full size over 500 ms.
        /// Because the method is async void, its exceptions can only be handled in this catch.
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
        /// Returning false keeps an outside tap from dismissing the popup.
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

        /// <summary>
        /// Clearing SelectedItem lets the same row be tapped again. This path raises isRefresh with
        /// EventArgs.Empty, so the subscriber gets no mode information, unlike ItemTap_Tapped.
        /// </summary>
        private void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (sender is ListView lv) lv.SelectedItem = null;


                var name = e.Item as string;
                isRefresh(name, EventArgs.Empty);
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

        /// <summary>
        /// Checks append and unchecks replace, then saves the append value unless isDefault is set.
        /// </summary>
        private void btnAppend_Tapped(object sender, EventArgs e)
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";
                string icon_Radio_UnCheck = "icon_Radio_UnCheck.png";

                // The image source's text carries a "File: " prefix, which is removed so the text
                // can be compared with the plain file name.
                string imagcondition = imgAppend.Source.ToString().Replace("File: ", "");

                if (imagcondition == icon_Radio_Check)
                {
                    imgAppend.Source = icon_Radio_Check;
                }
                else
                {
                    imgAppend.Source = icon_Radio_Check;
                    imgReplace.Source = icon_Radio_UnCheck;
                }

                settings setting = new settings
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextCondition.ToString(),
                    sValue = TextAppendReplace.Append_All.GetHashCode().ToString()
                };

                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextCondition.ToString());
                    settingsService.InsertSettings(setting);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors btnAppend_Tapped: unchecks append, checks replace, and saves the replace value
        /// unless isDefault is set.
        /// </summary>
        private void btnReplace_Tapped(object sender, EventArgs e)
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";
                string icon_Radio_UnCheck = "icon_Radio_UnCheck.png";

                string imagcondition = imgReplace.Source.ToString().Replace("File: ", "");

                // When replace is already checked, only the append image is reset and the replace
                // image is left as it is.
                if (imagcondition == icon_Radio_Check)
                {
                    imgAppend.Source = icon_Radio_UnCheck;
                }
                else
                {
                    imgAppend.Source = icon_Radio_UnCheck;
                    imgReplace.Source = icon_Radio_Check;
                }

                settings setting = new settings
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextCondition.ToString(),
                    sValue = TextAppendReplace.Replace_All.GetHashCode().ToString()
                };

                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextCondition.ToString());
                    settingsService.InsertSettings(setting);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Item tap from the row template. The item string comes from the tapped Grid's
        /// BindingContext, and the mode is read from the append image. For example, a checked
        /// append image sends 1, and anything else sends 2.
        /// </summary>
        private void ItemTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                string name = (sender as Grid).BindingContext as string; int appendreplace = 1;
                string imagcondition = imgAppend.Source.ToString().Replace("File: ", "");

                string icon_Radio_Check = "icon_Radio_Check.png";

                if (imagcondition == icon_Radio_Check)
                {
                    appendreplace = 1;
                }
                else
                {
                    appendreplace = 2;
                }

                // The EventPara passes both the chosen mode and isDefault, so the subscriber can
                // decide how to apply the text even when nothing was saved.
                isRefresh(name, new EventPara() { AppendReplace = appendreplace, isDefault = isDefault });
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only forces a full garbage collection across all generations; no fields or event
        /// subscriptions are released.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
