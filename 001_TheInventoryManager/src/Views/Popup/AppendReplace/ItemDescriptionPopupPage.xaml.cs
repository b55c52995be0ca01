/*
 * A popup that lists item description strings and lets the user pick one, along with whether the
 * pick should append to or replace existing text. On appearing it fills the list or shows a
 * no-records panel, then reads the AppendTextItem setting to mark the matching radio image and
 * reads the AppendReplace setting into isDefault. The two radio handlers swap the images and,
 * unless isDefault is set, rewrite the stored mode. Tapping a row raises isRefresh with the chosen
 * string and then closes the popup, while close and cancel raise it with the page itself as
 * sender. Each event handler catches exceptions, logs them through FileManager and shows the
 * message.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Utility;

using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using Rg.Plugins.Popup.Pages;

namespace TheInventoryManager.Views.Popup.AppendReplace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDescriptionPopupPage : PopupPage, IDisposable
    {
        private SettingsService settingsService;
        /// <summary>
        /// Raised without a null check, so a subscriber must be attached before any tap, or the
        /// invocation throws into the handler's catch. Subscribers tell outcomes apart by sender: a
        /// string for a chosen item, or this page for close and cancel.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// Must not be null: OnAppearing calls Count() on it outside any try block.
        /// </summary>
        string[] ItemDescription;
        bool isDefault;

        public ItemDescriptionPopupPage(string[] ItemDescription)
        {
            InitializeComponent();
            settingsService = new SettingsService();

            this.ItemDescription = ItemDescription;
            lblTitle.Text = TheInventoryManager.Resource.ResourceMessage.itemDescription;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
       
            // An empty array hides the list and the append/replace panel and shows only the
            // no-records panel.
            if(ItemDescription.Count() > 0)
            {
                slNoRecords.IsVisible = false;
                flvMenu.ItemsSource = ItemDescription.ToList();
            }
            else
            {
                flvMenu.IsVisible = false;
                slNoRecords.IsVisible = true;
                slAppendReplace.IsVisible = false;
            }

            // Runs on every appearance, so the radio images and isDefault are refreshed from
            // stored settings each time.
            GetSettingData();
        }

        public void GetSettingData()
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";

                var urlitem = settingsService.GetSettingByName(Settings.AppendTextItem.ToString());
                if (urlitem != null)
                {
                    if (urlitem.sName == Settings.AppendTextItem.ToString())
                    {
                        // A non-numeric stored value makes Convert.ToInt32 throw into the catch
                        // below; a numeric value matching neither mode leaves both images as they
                        // were.
                        if (Convert.ToInt32(urlitem.sValue) == (int)TextAppendReplace.Append_All)
                        {
                            imgAppend.Source = icon_Radio_Check;
                        }
                        else if (Convert.ToInt32(urlitem.sValue) == (int)TextAppendReplace.Replace_All)
                        {
                            imgReplace.Source = icon_Radio_Check;
                        }
                    }
                }
                else
                {
                    // With no stored mode, Append_All is saved as the starting value and its image
                    // is checked.
                    settings newSettings = new settings
                    {
                        Setting = string.Empty,
                        sName = Settings.AppendTextItem.ToString(),
                        sValue = TextAppendReplace.Append_All.GetHashCode().ToString()
                    };
                    // Delete-then-insert by name is the pattern this page uses for every write of
                    // this setting.
                    settingsService.deleteSettingByName(Settings.AppendTextItem.ToString());
                    settingsService.InsertSettings(newSettings);

                    imgAppend.Source = icon_Radio_Check;
                }

                var settingDefault = settingsService.GetSettingByName(Settings.AppendReplace.ToString());
                if (settingDefault != null)
                {
                    // A stored "0" sets isDefault, any other value clears it; if the setting is
                    // missing, isDefault keeps its previous value, false on first use.
                    if (settingDefault.sValue == Convert.ToString(0))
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
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Scales the content to zero instantly, then bounces it back to full size over 500 ms;
        /// awaiting inside the try lets errors after either step reach the catch.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch(Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Prevent Popup hide
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Closes first, then notifies, so the popup is gone even if raising the event
                // fails.
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing the selection removes the row highlight and lets the same row be
                    // tapped again.
                    listView.SelectedItem = null; // de-select
                }

                var Item = e.Item as string;

                // Passes EventArgs.Empty, so no append or replace mode reaches subscribers on this
                // path, unlike ItemTap_Tapped.
                isRefresh(Item, EventArgs.Empty);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BtnCancel_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        void btnAppend_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";
                string icon_Radio_UnCheck = "icon_Radio_UnCheck.png";

                // The image source's string form carries a "File: " prefix, which is removed so
                // the bare file name can be compared.
                if (imgAppend.Source.ToString().Replace("File: ", "") == icon_Radio_Check)
                {
                    // Already checked, so only the append image is set again; the replace image is
                    // left as it is.
                    imgAppend.Source = icon_Radio_Check;
                }
                else
                {
                    imgAppend.Source = icon_Radio_Check;
                    imgReplace.Source = icon_Radio_UnCheck;
                }

                
                settings newSettings = new settings
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextItem.ToString(),
                    sValue = TextAppendReplace.Append_All.GetHashCode().ToString()
                };
                // When isDefault is set, only the images change; the mode still reaches
                // subscribers because ItemTap_Tapped reads it from the append image.
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextItem.ToString());
                    settingsService.InsertSettings(newSettings);
                }
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void btnReplace_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                string icon_Radio_Check = "icon_Radio_Check.png";
                string icon_Radio_UnCheck = "icon_Radio_UnCheck.png";


                // Both branches uncheck the append image; only when replace was not already
                // checked is the replace image checked.
                if (imgReplace.Source.ToString().Replace("File: ", "") == icon_Radio_Check)
                {
                    imgAppend.Source = icon_Radio_UnCheck;
                }
                else
                {
                    imgAppend.Source = icon_Radio_UnCheck;
                    imgReplace.Source = icon_Radio_Check;
                }

                settings newSettings = new settings
                {
                    Setting = string.Empty,
                    sName = Settings.AppendTextItem.ToString(),
                    sValue = TextAppendReplace.Replace_All.GetHashCode().ToString()
                };
                if (!isDefault)
                {
                    settingsService.deleteSettingByName(Settings.AppendTextItem.ToString());
                    settingsService.InsertSettings(newSettings);
                }
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void ItemTap_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // The starting 1 is always overwritten by one of the branches below.
                int AppendReplace = 1;
   
                string icon_Radio_Check = "icon_Radio_Check.png";

                // A sender that is not a Grid yields null here, and the dereference throws into
                // the catch.
                var item = (sender as Grid).BindingContext as string;

                // The mode comes from the append image, not from storage: anything other than a
                // checked append image, including both unchecked, sends Replace_All.
                if (imgAppend.Source.ToString().Replace("File: ", "") == icon_Radio_Check)
                {
                    AppendReplace = (int)TextAppendReplace.Append_All;
                }
                else
                {
                    AppendReplace = (int)TextAppendReplace.Replace_All;
                }

                // EventPara carries the chosen mode and isDefault so the subscriber can apply the
                // selected string.
                isRefresh(item, new EventPara { AppendReplace = AppendReplace, isDefault = isDefault });
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                // Save log   
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // The page holds nothing of its own to release; disposal only forces a blocking
            // collection of all generations.
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
