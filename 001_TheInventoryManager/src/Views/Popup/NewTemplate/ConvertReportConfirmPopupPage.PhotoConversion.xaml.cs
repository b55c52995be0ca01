/*
 * Downloads inventory photos from the server one at a time, decodes each base64 payload and saves
 * it locally against a new inventory, reporting progress to the background worker as it goes. Both
 * conversion methods first check connectivity and the account number. They then reset the shared
 * counters totalPhotoCnt and photoState and lower App.RequestTimeOut to 1 for the download loop,
 * restoring it to 20 on each exit after that. The check-out variant skips photos of an item that
 * already has local photos for the original check-in. The tap handlers toggle three checkboxes,
 * and Dispose forces a garbage collection.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    public partial class ConvertReportConfirmPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Returns false when offline, when there is no account, or on an exception. Returns true
        /// when the list is empty or the work is cancelled. Otherwise it returns the result of the
        /// last save that ran; a failed download is skipped, saves nothing and leaves the flag
        /// unchanged.
        /// </summary>
        public async Task<bool> ConvertInvPhoto(List<Domain.Server.InvPhoto> invPhotos, DoWorkEventArgs e, List<Domain.Server.InvData> invDatas)
        {
            bool isSuccess = false;
            try
            {
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return isSuccess;
                }

                if(accountNo <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return isSuccess;
                }

                // Reset here so counts from an earlier run do not carry over into this one.
                totalPhotoCnt = 0;
                photoState = 0;
                if (invPhotos.Count() > 0)
                {
                    // For Mid Term and Inventory reports, photos of items in the Key Exchange room
                    // are dropped. For example, with Key Exchange items 3 and 8 and photos for
                    // items 3, 5 and 8, only the photo of 5 remains. A null ItemId counts as 0 on
                    // both sides, so a Key Exchange row without an item also drops photos that
                    // have no item.
                    if ((convertReport == "Mid Term") || (convertReport == "Inventory"))
                    {
                        if(invDatas.Count > 0)
                        {
                            List<int> itemIds = invDatas.Where(x => x.RoomName == "Key Exchange").Select(x => x.ItemId.GetValueOrDefault()).ToList();
                            // The kept photos are rebuilt as new objects that carry only Id,
                            // ItemId, InventoryId and Photo.
                            if (itemIds.Count > 0)
                                invPhotos = invPhotos.Where(ip => !itemIds.Contains(ip.ItemId.GetValueOrDefault())).Select(ip => new Domain.Server.InvPhoto { Id = ip.Id, ItemId = ip.ItemId, InventoryId = ip.InventoryId, Photo = ip.Photo }).ToList();
                        }    
                    }

                    totalPhotoCnt = invPhotos.Count();
                    backgroundWorker.ReportProgress(3);

                    App.RequestTimeOut = 1;
                    for (int i = 0; i < invPhotos.Count(); i++)
                    {
                        // Cancelling sets e.Cancel but still returns true. Photos saved before the
                        // cancel stay saved.
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            App.RequestTimeOut = 20;
                            return true;
                        }

                        Domain.Server.Response response = await Common.addressAPI.GetPhotoByIdandInventoryId(invPhotos[i].Id, invPhotos[i].InventoryId);

                        if (response.IsSucess)
                        {
                            // If Value is not a string, this yields null, and
                            // Convert.FromBase64String then throws; the catch below handles it.
                            string str_invPhoto = response.Value as string;
                            Domain.Local.invphoto invPhoto = new Domain.Local.invphoto()
                            {
                                InventoryID = newInvId,
                                item_id = invPhotos[i].ItemId,
                                itemPhoto = Convert.FromBase64String(str_invPhoto)
                            };

                            // Each save overwrites the flag, so an earlier failure is hidden if a
                            // later save succeeds.
                            isSuccess = convertReportService.SaveInvPhoto(invPhoto);

                            photoState++;
                            backgroundWorker.ReportProgress(4);
                        }
                    }
                    App.RequestTimeOut = 20;
                }
                else
                {
                    isSuccess = true;
                }
                return isSuccess;

            }
            catch (Exception ex)
            {
                // The returned flag can still be true here if a save succeeded before the
                // exception.
                App.RequestTimeOut = 20;
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return isSuccess;
            }
        }

        /// <summary>
        /// Unlike ConvertInvPhoto, this variant applies no Key Exchange filter and tags each saved
        /// photo with the original check-in id.
        /// </summary>
        public async Task<bool> ConvertOnlineInvPhotoOnCheckOut(List<Domain.Server.InvPhoto> invPhotos, DoWorkEventArgs e, int origCheckinId, int newInventoryId)
        {
            bool isSuccess = false;
            try
            {
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return isSuccess;
                }

                if(accountNo <= 0)
                {
                    Common.DisplayErrorMessage(ResourceMessage.CredeNotFound);
                    return isSuccess;
                }
                totalPhotoCnt = 0;
                photoState = 0;
                if (invPhotos.Count() > 0)
                {
                    totalPhotoCnt = invPhotos.Count();
                    backgroundWorker.ReportProgress(10);
                    

                    App.RequestTimeOut = 1;
                    // Starts at 0 and changes only after a save. Photos with no item that come
                    // before any saved photo therefore skip the lookup and are always saved.
                    int processedItemId = 0;
                    for (int i = 0; i < invPhotos.Count(); i++)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            App.RequestTimeOut = 20;
                            return true;
                        }

                        Domain.Server.Response response = await Common.addressAPI.GetPhotoByIdandInventoryId(invPhotos[i].Id, invPhotos[i].InventoryId);

                        if (response.IsSucess)
                        {
                            bool IsItemImages = true;
                            // The local lookup runs only when the item changes from the last saved
                            // one. This assumes photos of the same item come together in the list.
                            // For example, with items 5,5,7 the second photo of 5 reuses the first
                            // decision. A photo with no item counts as item 0.
                            if (invPhotos[i].ItemId.GetValueOrDefault() != processedItemId)
                            {
                                // If any local photo already exists for this item in the original
                                // check-in, the server copy is not saved. Because processedItemId
                                // is not updated on a skip, a later photo of the same item runs
                                // this lookup again.
                                List<Domain.Local.invphoto> origInvPhotos = reportService.GetInitialReporyPhotoByInvId(origCheckinId, invPhotos[i].InventoryId.GetValueOrDefault(), invPhotos[i].ItemId, null, null, null);
                                if (origInvPhotos != null && origInvPhotos.Count > 0)
                                    IsItemImages = false;
                            }

                            if(IsItemImages)
                            {
                                string str_invPhoto = response.Value as string;
                                Domain.Local.invphoto invPhoto = new Domain.Local.invphoto()
                                {
                                    InventoryID = newInventoryId,
                                    OriginCheckinId = origCheckinId,
                                    item_id = invPhotos[i].ItemId,
                                    itemPhoto = Convert.FromBase64String(str_invPhoto)
                                };
                                isSuccess = convertReportService.SaveInvPhoto(invPhoto);
                                processedItemId = invPhotos[i].ItemId.GetValueOrDefault();
                            }
                            // Skipped photos are counted too, so photoState can reach
                            // totalPhotoCnt.
                            photoState++;
                            backgroundWorker.ReportProgress(4);
                        }
                    }
                    App.RequestTimeOut = 20;
                }
                else
                {
                    isSuccess = true;
                }
                return isSuccess;

            }
            catch (Exception ex)
            {
                App.RequestTimeOut = 20;
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return isSuccess;
            }
        }
        /// <summary>
        /// Forces a blocking collection of all generations; it releases no resources of its own.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Flips the condition checkbox on each tap.
        /// </summary>
        private void CheckCondition_Tapped(object sender, EventArgs e)
        {
            if (imgConditionCheck.IsChecked)
            {
                imgConditionCheck.IsChecked = false;
            }
            else
            {
                imgConditionCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// Flips the extent checkbox on each tap.
        /// </summary>
        private void CheckExtent_Tapped(object sender, EventArgs e)
        {
            if (imgExtentCheck.IsChecked)
            {
                imgExtentCheck.IsChecked = false;
            }
            else
            {
                imgExtentCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// Flips the comments checkbox on each tap.
        /// </summary>
        private void CheckComment_Tapped(object sender, EventArgs e)
        {
            if (imgCommentsCheck.IsChecked)
            {
                imgCommentsCheck.IsChecked = false;
            }
            else
            {
                imgCommentsCheck.IsChecked = true;
            }
        }
    }
}
