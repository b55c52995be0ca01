/*
 * Loads the photos stored for one inventory item into a flow-list grid on the new-report page, and
 * shows or hides the related controls. Two near-identical loaders each fetch photos from
 * reportService, number them from 1, and save them in a page field. Each sizes its grid from the
 * photo count and a per-row count chosen by orientation, platform and device idiom, then binds the
 * list. Errors are logged and shown to the user, and the loading dialog is hidden on every exit
 * path.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Connectivity;
using System.Linq;
using Xamarin.Essentials;
using Plugin.LatestVersion;
using Xamarin.Forms.Internals;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using Dropbox.Api.Files;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Fills invPhotos and flvItemPhotos; InventoryFCPhotoByItemId below runs the same steps
        /// against the FCP fields and controls, so a change to one usually belongs in both.
        /// </summary>
        private async void InventoryPhotoByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            try
            {
                // The third argument is 0 when isFCPhoto is true and -1 otherwise.
                var objItem = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
                if (objItem != null)
                {
                    // indexNo is reassigned 1, 2, 3… in the order the service returned the photos,
                    // overwriting any earlier value.
                    int indexNo = 1;
                    foreach (var item in objItem)
                    {
                        item.indexNo = indexNo++;
                    }
                    invPhotos = objItem;
                    double height = 0;
                    double showItemsOnRow = 0;
                    // Photos per row: landscape iOS gives 9 on a tablet and 6 on a phone,
                    // landscape on other platforms gives 8 and 5, and portrait gives 6 and 3 on
                    // any platform.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                                showItemsOnRow = 9;
                            else
                                showItemsOnRow = 6;
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                                showItemsOnRow = 8;
                            else
                                showItemsOnRow = 5;
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                            showItemsOnRow = 6;
                        else
                            showItemsOnRow = 3;
                    }
                    // Each row is 110 units tall and a partial row counts as a full one; for
                    // example, 7 photos on a portrait phone give ceil(7 / 3) = 3 rows, so the
                    // height is 330.
                    height = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / showItemsOnRow);
                    flvItemPhotos.HeightRequest = height * 110;
                    // ToList binds a new list instance, not invPhotos itself.
                    flvItemPhotos.FlowItemsSource = invPhotos.ToList();
                }
                else
                {
                    invPhotos = objItem;
                    flvItemPhotos.FlowItemsSource = null;
                }
                // A null result counts as zero photos, so null and empty both take the no-image
                // branch.
                int count = objItem?.Count() ?? 0;
                if (count > 0)
                {
                    // With photos present, the delete frame and select-all stack stay hidden until
                    // some other code shows them.
                    slNoImage.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                else
                {
                    // Reached for a null or empty result; the height becomes 0 either way and the
                    // no-image placeholder is shown.
                    invPhotos = objItem;
                    flvItemPhotos.FlowItemsSource = objItem;
                    flvItemPhotos.HeightRequest = objItem?.Count ?? 0;
                    slNoImage.IsVisible = true;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs after success or an exception, so the loading dialog never stays on screen
                // after a failed load.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Same steps as InventoryPhotoByItemId, writing invFCPPhotos, flvFCPItemPhotos and the FCP
        /// placeholder, delete and select-all controls instead.
        /// </summary>
        private async void InventoryFCPhotoByItemId(int InventoryId, string photoType, bool isFCPhoto)
        {
            try
            {
                var objItem = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
                if (objItem != null)
                {
                    int indexNo = 1;
                    foreach (var item in objItem)
                    {
                        item.indexNo = indexNo++;
                    }
                    invFCPPhotos = objItem;
                    double height = 0;
                    double showItemsOnRow = 0;
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                                showItemsOnRow = 9;
                            else
                                showItemsOnRow = 6;
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                                showItemsOnRow = 8;
                            else
                                showItemsOnRow = 5;
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                            showItemsOnRow = 6;
                        else
                            showItemsOnRow = 3;
                    }
                    // For example, 10 photos on a landscape Android tablet give ceil(10 / 8) = 2
                    // rows, so the height is 220.
                    height = Math.Ceiling(Convert.ToDouble(invFCPPhotos.Count) / showItemsOnRow);
                    flvFCPItemPhotos.HeightRequest = height * 110;
                    flvFCPItemPhotos.FlowItemsSource = invFCPPhotos.ToList();
                }
                else
                {
                    invFCPPhotos = objItem;
                    flvFCPItemPhotos.FlowItemsSource = null;
                }
                int count = objItem?.Count() ?? 0;
                if (count > 0)
                {
                    slFCPNoImage.IsVisible = false;
                    frmFCPDeletePhoto.IsVisible = false;
                    stkFCPSelectAll.IsVisible = false;
                }
                else
                {
                    // Null or empty result: the FCP grid is cleared to height 0 and its no-image
                    // placeholder is shown.
                    invFCPPhotos = objItem;
                    flvFCPItemPhotos.FlowItemsSource = objItem;
                    flvFCPItemPhotos.HeightRequest = objItem?.Count ?? 0;
                    slFCPNoImage.IsVisible = true;
                    frmFCPDeletePhoto.IsVisible = false;
                    stkFCPSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
