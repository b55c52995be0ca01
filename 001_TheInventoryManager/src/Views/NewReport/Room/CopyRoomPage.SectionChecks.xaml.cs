/*
 * Handles the checkboxes that choose which inventory rows get copied, the copy button and the
 * room-picker popup. CheckSection flips a section checkbox, sets the selection and check image of
 * every invDatas row in that section, and then sets the checkbox in each matching section grid of
 * grdContents. CheckSectionItem flips one item's checkbox and updates the rows that share its
 * d_id. The handlers share invDatas and grdContents as page state, and the ones with try blocks
 * log any error and show its message.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Domain.Local;
using System.Linq;
using TheInventoryManager.Utility;
using TheInventoryManager.Resource;
using System.Data;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Extention;

namespace TheInventoryManager.Views.NewReport.Room
{
    public partial class CopyRoomPage : ContentPage
    {
        #region copy design

        private async void CheckSection(CheckBox chkBox, IGrouping<string, invdata> invData, StackLayout s1, EventArgs e2)
        {
            try
            {
                // The box is flipped by hand and IsCheck keeps the new state, so the rows follow
                // it: a checked box becomes unchecked and every row in the section gets _IsSelect
                // false.
                bool IsCheck = false;
                if (chkBox.IsChecked)
                {
                    chkBox.IsChecked = IsCheck = false;
                }
                else
                {
                    chkBox.IsChecked = IsCheck = true;
                }
                string sectionName = invData.Key;

                var filteredRows = s1.BindingContext;
                // A null section key skips the row update, but the grid loop below still runs.
                if (sectionName != null)
                {
                    foreach (var inv in invDatas.Where(x => x.SectionName == sectionName))
                    {
                        inv._IsSelect = IsCheck;
                        inv._CheckImage = inv.CheckChangeImagItem();
                    }
                }

                // Skip(1) leaves out the first child of grdContents, and foreach casts each
                // remaining child to Grid, so any other child type throws into the catch.
                foreach (Grid gd in grdContents.Children.Skip(1).ToList<View>())
                {
                    // Section grids are found by a ClassId of "grd" plus the section name.
                    if (gd.ClassId == "grd" + sectionName)
                    {
                        // The section checkbox is expected to be the first child of the grid's
                        // first StackLayout.
                        CheckBox cb = (gd.Children.FirstOrDefault() as StackLayout).Children.FirstOrDefault() as CheckBox;

                        if (IsCheck)
                        {
                            cb.IsChecked = IsCheck;
                        }
                        else
                        {
                            cb.IsChecked = IsCheck;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);

            }
        }

        private async void CheckSectionItem(CheckBox chkBoxItem, StackLayout s1, EventArgs e2)
        {
            bool IsCheck = false;
            if (chkBoxItem.IsChecked)
            {
                chkBoxItem.IsChecked = IsCheck = false;
            }
            else
            {
                chkBoxItem.IsChecked = IsCheck = true;
            }
            // The item's invdata comes from the BindingContext of the first child of s1; every row
            // with the same d_id takes the new state.
            var secID = (s1.Children.FirstOrDefault().BindingContext as invdata);
            if (secID != null)
            {
                foreach (invdata inv in invDatas)
                {

                    if (inv.d_id == secID.d_id)
                    {
                        inv._IsSelect = IsCheck;
                    }
                }
            }
        }

        #endregion

        private async void btnCopyRoom_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The button is disabled before the worker starts, because RunWorkerAsync throws
                // if the worker is already busy.
                btnCopy.IsEnabled = false;

                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Custom Event

        private async void ClkRoom_On_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                var menu = new SearchReportMenuPopupPage(roomLabels.Select(x => x.RoomLabel).ToArray(), ResourceMessage.selectRoom);
                PopupNavigation.PushAsync(menu);
                menu.isRefresh += (se, ev) =>
                {
                    // The popup passes the chosen room label as the sender; "Cancel" or null
                    // leaves the page unchanged.
                    var sendMenu = (string)se;
                    if (sendMenu != "Cancel" && sendMenu != null)
                    {
                        // Only a label that differs from the current one updates the picker and
                        // label and enables Go and Next.
                        if (sendMenu != lblRoomLabel.Text)
                        {
                            this.drpRoomLabel.SelectedItem = sendMenu;
                            this.lblRoomLabel.Text = sendMenu;
                            btnGo.IsEnabled = true;
                            btnNext.IsEnabled = true;
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

    }
}
