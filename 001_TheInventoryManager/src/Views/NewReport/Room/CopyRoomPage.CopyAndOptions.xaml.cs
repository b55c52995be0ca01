/*
 * Copies the selected inventory items of one room into another chosen room label on a background
 * worker, and reports numbered stages back to the page. BtnNext_Clicked checks that a target room
 * is picked, loads the source room's items and shows the item grid. btnCopy_Clicked then starts
 * the worker, whose DoWork saves one new invdata per selected row. ProgressChanged turns stage
 * codes 1, 2, 3 and 5 into showing the loading grid, a success message, closing the page, or an
 * error. Worker failures reach the UI through the exceptionResult and exceptionMessage fields,
 * which are cleared once shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.Room
{
    public partial class CopyRoomPage : ContentPage, IDisposable
    {
        #region Public Members
        public StackLayout CustomItemTypeBind(List<invdata> invDatas)
        {
            // The returned layout gets no children, so callers receive an empty StackLayout.
            StackLayout stkItemType = new StackLayout();
            var itemTypeGroup = invDatas.GroupBy(x => x.SectionName).ToList();
            return stkItemType;
        }

        private async void btnCopy_Clicked(object sender, EventArgs e)
        {
            try
            {

                // RunWorkerAsync throws InvalidOperationException while the worker is running, so
                // a second tap during a copy just returns.
                if (backgroundWorker.IsBusy)
                    return;
                else
                    backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Stage 1 is raised before any data is read so the loading grid shows at once.
                backgroundWorker.ReportProgress(1);
                // Rows are copied in ascending item_id order. With no row selected, the block is
                // skipped and stage 3 closes the page without a success message.
                var SelectedInvdata = invDatas.Where(x => x._IsSelect == true).OrderBy(x => x.item_id).ToList();
                if (SelectedInvdata.Count() > 0)
                {
                    foreach (var row in SelectedInvdata)
                    {
                        int? itemId = 0;
                        // The id is fetched inside the loop so each row follows whatever the
                        // service reports after the previous save; a returned 12 gives this row
                        // 13.
                        itemId = sectionItemService.GetItemIdByInvData(inventoryId) + 1;
                        // FirstOrDefault yields null when no entry matches the selected label, and
                        // the row is then saved with a null RoomName.
                        string rName = roomLabels.Where(x => x.RoomLabel == drpRoomLabel.SelectedItem.ToString()).Select(x => x.RoomName).FirstOrDefault();
                        invdata invdata = new invdata
                        {
                            InventoryID = inventoryId,
                            RoomLabel = drpRoomLabel.SelectedItem.ToString(),
                            RoomName = rName,
                            SectionName = row.SectionName,
                            TypeName = row.TypeName,
                            ItemName = row.ItemName,
                            Qty = row.Qty,
                            Colour = row.Colour,
                            Condition = chkCondition.IsChecked == true ? row.Condition : string.Empty,
                            Notes = imgCheck.IsChecked == true ? row.Notes : string.Empty,
                            AdditionalComments = chkExtend.IsChecked == true ? row.AdditionalComments : string.Empty,
                            DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                            item_id = itemId.GetValueOrDefault()
                        };
                        sectionItemService.SaveItemInvData(invdata);
                    }
                    // Stage 2 fires only when at least one row was saved; stage 3 follows in every
                    // non-failing run.
                    backgroundWorker.ReportProgress(2);
                }
                backgroundWorker.ReportProgress(3);
            }
            catch (Exception ex)
            {
                // Both texts go to fields because ProgressChanged, not this method, logs and shows
                // them.
                exceptionResult = ex.ToString();
                exceptionMessage = ex.Message;
                backgroundWorker.ReportProgress(5);
                // CancelAsync only sets CancellationPending; DoWork is already returning here.
                backgroundWorker.CancelAsync();
            }
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Stage 1 shows the loading grid, 2 shows success, 3 hides it and leaves, and 5
                // reports a stored failure.
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    // Disabling the content blocks input while the copy runs; progress 3 or 5
                    // enables it again.
                    Content.IsEnabled = false;
                }
                else if (e.ProgressPercentage == 2)
                {
                    Common.DisplaySuccessMessage(ResourceMessage.roomCopied, 2);
                }
                else if (e.ProgressPercentage == 3)
                {
                    grdContent.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    // PopAsync is not awaited, so the handler returns before the page has closed.
                    Navigation.PopAsync();
                }
                else if (e.ProgressPercentage == 5 && !string.IsNullOrEmpty(exceptionMessage))
                {
                    grdContent.IsVisible = false;
                    Content.IsEnabled = true;
                    FileManager.SaveLog(Environment.NewLine + " [Error] " + exceptionResult);
                    Common.DisplayErrorMessage(exceptionMessage);
                    // The fields are cleared so a later stage 5 with no new failure does nothing.
                    exceptionMessage = string.Empty;
                    exceptionResult = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnRoomLabel_Clicked(object sender, EventArgs e)
        {
        }

        private void drpRoomLabel_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        public void BindGIF()
        {
            try
            {
                // On a platform other than Android, UWP or iOS the path stays empty and the URL is
                // just load.html.
                string basePath = "";
                if (Device.RuntimePlatform == Device.Android)
                {
                    basePath = "file:///android_asset/";
                }
                else if (Device.RuntimePlatform == Device.UWP)
                {
                    basePath = "ms-appx-web:///";
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    basePath = App.iOSResourcePath;
                }
                loading.Source = new UrlWebViewSource
                {
                    Url = Path.Combine(basePath, "load.html")
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
        public void Dispose()
        {
            // A forced collection of all generations is run; no field of the page is released
            // here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                
                // SelectedIndex is -1 when no target room has been picked.
                if (drpRoomLabel.SelectedIndex == -1)
                {
                    Common.DisplayInfoMessage(ResourceMessage.requiredRoomSelection);
                }
                else
                {
                    stkHeader.IsVisible = false;
                    // The items loaded belong to the source room in roomLabel, not to the picked
                    // target.
                    GetAllInvDataByRoomLabel(inventoryId, roomLabel);
                    grdRoomItems.IsVisible = true;
                    // The title names the source roomLabel first and the target shown in
                    // lblRoomLabel second.
                    lblCopyRoomsTitle.Text = "Copy \"" + roomLabel + "\" to \"" + lblRoomLabel.Text + "\"";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void chkExtend_Check(object sender, EventArgs e)
        {
            // Flips the box on every call; its state decides whether AdditionalComments is copied.
            if (chkExtend.IsChecked == false )
            {
                chkExtend.IsChecked = true;
            }
            else
            {
                chkExtend.IsChecked = false;
            }
        }

        private void chkCondition_Check(object sender, EventArgs e)
        {
            // Flips the box on every call; its state decides whether Condition is copied.
            if (chkCondition.IsChecked == false)
            {
                chkCondition.IsChecked = true;
            }
            else
            {
                chkCondition.IsChecked = false;
            }
        }
    }
}
