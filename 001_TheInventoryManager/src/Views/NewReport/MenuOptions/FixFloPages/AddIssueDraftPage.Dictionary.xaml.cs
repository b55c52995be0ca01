/*
 * Lets the user pick a saved note from a popup list and adds it to the issue note box, either as
 * the whole text or as a new line after what is already there.
 */
using System;
using System.Linq;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages;
using TheInventoryManager.Views.Popup.ActionSheetMenu;

namespace TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages
{
    public partial class AddIssueDraftPage : ContentPage
    {
        /// <summary>
        /// Errors while opening the popup are logged to file and shown to the user, and the finally
        /// block re-enables the button even on failure.
        /// </summary>
        private void btnDictionary_Tapped(object sender, EventArgs e)
        {
            try
            {
                btnDictionary.IsEnabled = false;
                // The popup gets a snapshot array of notesList and the selectComments message.
                var dictionaryMenuList = new Views.Popup.ActionSheetMenu.DictionaryMenuListPopupPage(notesList.ToArray(), ResourceMessage.selectComments, false);
                PopupNavigation.PushAsync(dictionaryMenuList);
                // The popup raises isRefresh with the chosen string as the sender.
                dictionaryMenuList.isRefresh += ((se, ev) =>
                {
                    var option = (string)se;
                    // Null or "Cancel" leaves the text unchanged. If the box is empty or
                    // whitespace, the pick replaces it. Otherwise "Leak" plus the pick "Replace
                    // tap" becomes "Leak", a newline, then "Replace tap".
                    if (option != "Cancel" && option != null)
                        if (string.IsNullOrWhiteSpace(txtIssueNote.Text))
                            txtIssueNote.Text = option == "Cancel" ? txtIssueNote.Text : option;
                        else
                            txtIssueNote.Text = txtIssueNote.Text + Environment.NewLine + (option == "Cancel" ? txtIssueNote.Text : option); ;

                });

            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
            finally { btnDictionary.IsEnabled = true; }

        }
    }

}
