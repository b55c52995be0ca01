/*
 * A popup that lists the colour strings it is given, lets the user pick one, reports the pick
 * through isRefresh and then closes. When it appears it binds the list and reads two stored
 * settings. AppendTextColour decides which Append/Replace radio image starts checked, and it is
 * created as Replace_All if it is missing. AppendReplace set to No_Option turns on isDefault. The
 * Append and Replace taps swap the radio images and, unless isDefault is set, rewrite
 * AppendTextColour, while ItemTap_Tapped reads the checked image back to choose the mode it
 * reports.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.AppendReplace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemColourPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Raised with the chosen colour string as sender. It is invoked without a null check, so
        /// it needs a subscriber before a row is tapped, or the call throws and the surrounding
        /// catch logs and shows the error.
        /// </summary>
        public event EventHandler isRefresh;
        SettingsService settingsService;
        string[] itemColour;
        /// <summary>
        /// True only when the stored AppendReplace value equals No_Option. While it is true, the
        /// Append and Replace taps change the images but do not save anything. If AppendReplace is
        /// not stored, this keeps its previous value, which is false on a new page.
        /// </summary>
        bool isDefault;
        public ItemColourPopupPage(string[] itemColour)
        {
            InitializeComponent();
            settingsService = new SettingsService();
            // The array is kept as given and only turned into a list for binding when the page
            // appears.
            this.itemColour = itemColour;
            lblTitle.Text = ResourceMessage.selectColor;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (itemColour.Count() > 0)
            {
                // The empty-list panel is set visible only when there are no colours.
                flvMenu.ItemsSource = itemColour.ToList();
            }
            else
            {
                slNoRecords.IsVisible = false;
                slNoRecords.IsVisible = true;
            }
            GetSettingData();
        }
        public void GetSettingData()
        {
            try
            {
                // Radio state is tracked only by which image file name each image shows, and the
                // tap handlers compare against this same name.
                string checkedImage = "icon_Radio_Check.png";
                var objDefaultAppend = settingsService.GetSettingByName(Settings.AppendTextColour.ToString());

                if (objDefaultAppend != null)
                {
                    if (objDefaultAppend.sName == Utility.Settings.AppendTextColour.ToString())
                    {
                        // Convert.ToInt32 throws on a non-numeric stored value, and the catch
                        // below handles it. A number that is neither Append_All nor Replace_All
                        // leaves both images as the XAML set them.
                        if (Convert.ToInt32(objDefaultAppend.sValue) == (int)TextAppendReplace.Append_All)
                        {
                            imgAppend.Source = checkedImage;
                        }
                        else if (Convert.ToInt32(objDefaultAppend.sValue) == (int)TextAppendReplace.Replace_All)
                        {
                            imgReplace.Source = checkedImage;
                        }
                    }
                }
                else
                {
                    var insertSetting = new Domain.Local.settings()
                    {
                        Setting = string.Empty,
                        sName = Settings.AppendTextColour.ToString(),
                        sValue = ((int)TextAppendReplace.Replace_All).ToString()
                    };
                    // Any row with this name is removed before inserting, so the setting is
                    // written as a replacement rather than added alongside an old one.
                    settingsService.deleteSettingByName(Settings.AppendTextColour.ToString());
                    settingsService.InsertSettings(insertSetting);
                    imgReplace.Source = checkedImage;

                }
                // This is read after AppendTextColour, so isDefault does not affect which image
                // starts checked.
                var objDefault = settingsService.GetSettingByName(Utility.Settings.AppendReplace.ToString());
                if (objDefault != null)
                {
                    if (objDefault.sValue == Convert.ToString((int)TextAppendReplace.No_Option))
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
        public async void AnnimationIn()
        {
            try
            {
                // A zero-length scale to 0 hides the content at once, then it grows back to full
                // size over 500 ms with a bounce.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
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
                var lv = sender as ListView;
                // Clearing the selection removes the row highlight after the tap.
                if (lv != null) lv.SelectedItem = null;
                var selectedItem = e.Item as string;
                // This path sends EventArgs.Empty, so the subscriber gets no mode or isDefault,
                // unlike ItemTap_Tapped.
                isRefresh(selectedItem, EventArgs.Empty);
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
                string checkedImage = "icon_Radio_Check.png";
                string unCheckedImage = "icon_Radio_UnCheck.png";
                // A file image source prints as "File: name", so the prefix is stripped before
                // comparing. Both branches leave Append checked, and only the else branch also has
                // to uncheck Replace.
                if (imgAppend.Source.ToString().Replace("File: ", "") == checkedImage)
                {
                    imgAppend.Source = checkedImage;
                }
                else
                {
                    imgAppend.Source = checkedImage;
                    imgReplace.Source = unCheckedImage;
                }
                var insertSetting = new Domain.Local.settings()
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextColour.ToString(),
                    sValue = ((int)TextAppendReplace.Append_All).ToString()
                };
                // The choice is saved only when isDefault is false, in the same delete-then-insert
                // way as in GetSettingData.
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextColour.ToString());
                    settingsService.InsertSettings(insertSetting);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnReplace_Tapped(object sender, EventArgs e)
        {
            try
            {
                string checkedImage = "icon_Radio_Check.png";
                string unCheckedImage = "icon_Radio_UnCheck.png";
                // If Replace is already checked, only the Append image needs resetting. Otherwise
                // both images are swapped.
                if (imgReplace.Source.ToString().Replace("File: ", "") == checkedImage)
                {
                    imgAppend.Source = unCheckedImage;
                }
                else
                {
                    imgAppend.Source = unCheckedImage;
                    imgReplace.Source = checkedImage;
                }
                var insertSetting = new Domain.Local.settings()
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextColour.ToString(),
                    sValue = ((int)TextAppendReplace.Replace_All).ToString()
                };
                // The choice is saved only when isDefault is false. Otherwise the change lasts
                // only for this popup's images.
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextColour.ToString());
                    settingsService.InsertSettings(insertSetting);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void ItemTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // This starting value is always overwritten by one of the two branches below.
                int appendReplace = 1;
                string checkedImage = "icon_Radio_Check.png";
                var grd = sender as Grid;
                // The sender is the tapped row's Grid, and its BindingContext is the colour string
                // bound from itemColour.
                var selectedItem = grd.BindingContext as string;
                // The mode comes only from the Append image. For example, after btnAppend_Tapped
                // it is Append_All. Any other state, including neither image checked, gives
                // Replace_All.
                if (imgAppend.Source.ToString().Replace("File: ", "") == checkedImage)
                {
                    appendReplace = ((int)TextAppendReplace.Append_All);
                }
                else
                {
                    appendReplace = ((int)TextAppendReplace.Replace_All);
                }
                // EventPara carries both the mode and isDefault, so the subscriber can tell
                // whether the mode was saved.
                isRefresh(selectedItem, new EventPara { AppendReplace = appendReplace, isDefault = isDefault });
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Dispose only forces a full blocking garbage collection and releases nothing else.
        /// </summary>
        public void Dispose()
        {
            // Forced collection of every generation may pause the UI briefly.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
