/*
 * Lets the user pick which field the search box targets and fits the keyboard to that choice. The
 * option button opens a popup of field names, and the chosen name goes into both the picker and
 * the label. The keyboard becomes numeric for report numbers and plain text otherwise, and focus
 * moves back to the search box. Errors are logged to a file and shown to the user. Disposing the
 * page forces a full garbage collection.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportPage : ContentPage, IDisposable
    {
        private void btnOption_Clicked(object sender, EventArgs e)
        {
            try
            {
                SearchReportMenuPopupPage popup = new SearchReportMenuPopupPage(new string[] { "Address", "Town / City", "County", "Postcode", "Report Number" }, ResourceMessage.selectOption);
                PopupNavigation.PushAsync(popup, true);
                // Each click builds a new popup, so this handler is attached once per popup and
                // handlers do not pile up across clicks.
                popup.isRefresh += (se, ev) =>
                {
                    string optionSelection = (string)se;
                    // Null or "Cancel" leaves the previous selection and keyboard unchanged.
                    if (optionSelection != "Cancel" && optionSelection != null)
                    {
                        drpOption.SelectedItem = optionSelection;
                        lblOption.Text = optionSelection;
                        if (optionSelection == "Report Number")
                        {
                            txtSearch.Keyboard = Keyboard.Numeric;
                        }
                        else
                        {
                            txtSearch.Keyboard = Keyboard.Text;
                        }
                        txtSearch.Focus();
                    }
                };

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Collects every generation, so disposing the page blocks while the whole heap is
            // scanned.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
