/*
 * Handles bulk selection and deletion of inventory photos on this page. Tapping the select-all
 * icon flips every photo's check flags together, then shows or hides the delete frame with a
 * count. The background worker deletes each checked photo through the report service, reporting
 * progress 1 before deleting and 2 afterwards or on error. Dispose forces a full garbage
 * collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmockAlarmPhotoPage : ContentPage, IDisposable
    {
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Cancellation is checked only once, before any deletion; a cancel requested
                // mid-loop is not seen.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Takes a snapshot list so the loop deletes a fixed set of photos.
                var SelectedPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();

                if (SelectedPhotos.Count() > 0)
                {
                    // Progress is reported only when at least one photo is checked; with none, the
                    // worker ends silently.
                    backgroundWorker.ReportProgress(1);
                    foreach (var obj in SelectedPhotos)
                    {
                        this.reportService.DeleteInvPhotoById(this.inventoryId, obj.id);
                    }

                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                // Value 2 is reported on failure too; photos deleted before the exception stay
                // deleted.
                backgroundWorker.ReportProgress(2);
            }
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                var imgTickPath = "icon_CheckAns.png";
                var imgUnTickPath = "icon_UnCheckAns.png";

                // A file image source prints as "File: name", so the prefix is stripped to compare
                // bare file names.
                var imgCheckAllPath = this.imgCheckAll.Source.ToString().Replace("File: ", "");
                var isChecked = false;
                // Any source other than the tick icon counts as unchecked, so the next tap checks
                // everything.
                if (imgCheckAllPath == imgTickPath)
                {
                    this.imgCheckAll.Source = imgUnTickPath;
                    isChecked = false;
                }
                else
                {
                    this.imgCheckAll.Source = imgTickPath;
                    isChecked = true;
                }

                foreach (var p in invPhotos)
                {
                    p._IsCheckPhoto = isChecked;
                    p.IsCheckPhoto = isChecked;
                }

                // Every photo got the same flag, so this count is either zero or the total number
                // of photos.
                int CountCheckPhotos = invPhotos.Where(r => r._IsCheckPhoto).ToList().Count();

                if (CountCheckPhotos > 0)
                {
                    this.frmDeletePhoto.IsVisible = true;
                    lblPhotoCount.Text = string.Format("Delete ({0})", CountCheckPhotos);
                    this.stkSelectAll.IsVisible = true;
                }
                else
                {
                    this.frmDeletePhoto.IsVisible = false;
                    this.stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
