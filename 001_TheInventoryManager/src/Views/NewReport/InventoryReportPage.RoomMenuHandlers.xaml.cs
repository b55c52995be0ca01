/*
 * Builds the click handlers for the context menus on room rows and inspection item rows of an
 * inventory report page. Each factory captures one room or item header and returns an async
 * handler that switches on the chosen menu text, passed as the sender. Edit actions run only while
 * the page's isExported flag is false; otherwise an info message is shown instead. Deletes go
 * through a confirmation popup, and the actual deletion runs later in the popup's isRefresh
 * callback. After a change, the page reloads its data through GetInventoryData and GetInvRooms, or
 * through GetHeaderByCategoryName for items.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport.MenuOptions;
using TheInventoryManager.Views.NewReport.OpenTemplate;
using TheInventoryManager.Views.NewReport.Room;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.NewTemplate;
using TheInventoryManager.Views.Popup.Room;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    public partial class InventoryReportPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Returns the full room menu handler for one room, captured as invRooms. The menu labels
        /// are matched as exact literals, so a label that differs in case or spacing does nothing.
        /// </summary>
        EventHandler GetRoomMenuHandler(Domain.Local.invrooms invRooms)
        {
            return async (object se, EventArgs ev) =>
            {
                // A sender that is not a string becomes null here, and null matches no case, so
                // the handler silently does nothing.
                var selectedMenu = se as string;

                switch (selectedMenu)
                {
                    case "Add Items":
                        {
                            if (!isExported)
                            {
                                // The item page receives the room label and the room name
                                // separately. Several rooms can share a name but differ by label,
                                // and the later deletes also key on one or both of these.
                                AddItemPage itemPage = new AddItemPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName, 0, isExported, type, this.reportLayout, this.accountNo);
                                // PushAsync is not awaited, so the handler returns before the page
                                // is shown; the same holds for the other non-Review pushes below.
                                Navigation.PushAsync(itemPage);
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Delete Room":
                        {
                            if (!isExported)
                            {
                                // The body text ends with a literal closing quote and question, so
                                // the label sits between the resource prefix and that suffix. For
                                // example, label "Bedroom 1" gives the prefix, then "Bedroom 1",
                                // then the trailing text.
                                DeleteConfirmationPopupPage popupPage = new DeleteConfirmationPopupPage(ResourceMessage.deleteRoom + invRooms.RoomLabel, ResourceMessage.deleteMessage + invRooms.RoomLabel + "\" and all the data it contains?");
                                PopupNavigation.PushAsync(popupPage, true);

                                // Each menu use creates a new popup, so this subscription belongs
                                // to that popup alone and does not pile up across uses.
                                popupPage.isRefresh += (object sen, EventArgs eve) =>
                                {
                                    // The popup reports its answer through the sender.
                                    // Convert.ToBoolean turns a null sender into false, so nothing
                                    // is deleted; a value that cannot be converted throws inside
                                    // the callback.
                                    if (Convert.ToBoolean(sen))
                                    {
                                        // The room row is deleted first. Its result is only used
                                        // later to decide whether to refresh, while the photo and
                                        // data cleanup below runs whatever the result.
                                        bool isDeleted = reportService.DeleteInvRoomLabel(inventoryId, invRooms.RoomLabel);

                                        // Photo item ids are looked up by both room name and
                                        // label, so only items belonging to this exact room
                                        // instance are touched.
                                        var listPhotoItems = reportService.GetInvPhotoItemId(inventoryId, invRooms.RoomName, invRooms.RoomLabel);
                                        if (listPhotoItems.Count() > 0)
                                        {
                                            foreach (var i in listPhotoItems)
                                            {
                                                // For each item, its draft media and its photo are
                                                // removed. For "Check Out" reports, the actions tied
                                                // to the item are also deleted, keyed by item id and
                                                // inventory.
                                                sectionItemService.DeleteDraftMedia(inventoryId, i);
                                                reportService.DeleteInvPhoto(inventoryId, i);
                                                if (reportType == "Check Out")
                                                {
                                                    actionService.deleteActionsByItemId(i, inventoryId);
                                                }
                                            }
                                        }

                                        // Room-level photo data is matched by name and label, but
                                        // the room data on the next line is matched by label only.
                                        reportService.DeleteInvDataPhoto(inventoryId, invRooms.RoomName, invRooms.RoomLabel);
                                        reportService.DeleteInvData(inventoryId, invRooms.RoomLabel);

                                        // The refresh and any room re-creation happen only when
                                        // the room row delete reported success.
                                        if (isDeleted)
                                        {
                                            GetInventoryData(inventoryId);
                                            GetInvRooms(inventoryId);

                                            // A deleted Meter Cupboard comes back while meter
                                            // details are still stored under that name and label
                                            // pair. If the count is above zero and no such room
                                            // exists, a new room is saved with order 0; with a
                                            // count of 0 it stays deleted.
                                            if (invRooms.RoomName == "Meter Cupboard")
                                            {
                                                bool IsMeterCupboardExist = reportService.GetMeterDetailByInvId(inventoryId, "Meter Cupboard", "Meter Cupboard") > 0;
                                                if (IsMeterCupboardExist == true)
                                                {
                                                    if (roomService.IsExistMeterCupboardRoom(inventoryId, invRooms.RoomName) == false)
                                                    {
                                                        Domain.Local.invrooms newInvRooms = new Domain.Local.invrooms();
                                                        newInvRooms.InventoryID = inventoryId;
                                                        newInvRooms.RoomName = "Meter Cupboard";
                                                        newInvRooms.RoomLabel = "Meter Cupboard";
                                                        newInvRooms.RoomOrder = 0;

                                                        roomService.SaveInvRooms(newInvRooms);
                                                    }
                                                }
                                            }
                                            else if (invRooms.RoomName == "Front of Property" || invRooms.RoomName == "Rear of Property")
                                            {
                                                // Front and Rear of Property are always re-saved
                                                // after deletion, with no existence check. The label
                                                // is reset to the name, so deleting "Front of
                                                // Property 2", named "Front of Property", saves a
                                                // room labelled "Front of Property".
                                                Domain.Local.invrooms newInvRooms = new Domain.Local.invrooms();
                                                newInvRooms.InventoryID = inventoryId;
                                                newInvRooms.RoomLabel = invRooms.RoomName;
                                                newInvRooms.RoomName = invRooms.RoomName;
                                                newInvRooms.RoomOrder = 0;

                                                roomService.SaveInvRooms(newInvRooms);
                                            }
                                        }
                                    }
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Rename Room":
                        {
                            if (!isExported)
                            {
                                // The rename popup gets the inventory id, label and name, and it
                                // performs the rename itself.
                                RenameRoomPopupPage popupPage = new RenameRoomPopupPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName);
                                PopupNavigation.PushAsync(popupPage, true);

                                // The reload runs on any isRefresh raise; unlike delete, the
                                // sender value is not checked.
                                popupPage.isRefresh += (object s1, EventArgs e1) =>
                                {
                                    GetInventoryData(inventoryId);
                                    GetInvRooms(inventoryId);
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Copy Room":
                        {
                            if (!isExported)
                            {
                                // The copy page is pushed on this page's own navigation stack, so
                                // it returns here when popped.
                                CopyRoomPage page = new CopyRoomPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName);

                                Navigation.PushAsync(page);
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Review":
                        {
                            // Review is allowed even for exported reports, since it does not edit
                            // anything.
                            ReviewPage review = new ReviewPage(inventoryId, invRooms.RoomLabel, isExported, type, this.reportLayout, this.accountNo);
                            // Review is pushed on the flyout's Detail stack rather than this
                            // page's stack, and it is the only push that is awaited. The hard cast
                            // throws InvalidCastException if MasterPage is not a FlyoutPage.
                            await ((FlyoutPage)Utility.Common.MasterPage).Detail.Navigation.PushAsync(review);
                            break;
                        }
                }
            };
        }

        /// <summary>
        /// Returns the handler for one inspection item header within category categoryId.
        /// lblCategoryName.Text is read when a menu item is clicked, not when the handler is built,
        /// so it reflects the label shown at that moment.
        /// </summary>
        EventHandler GetInspectionItemMenuHandler(Domain.Local.InspectionItemHeader insItemHeader, int categoryId)
        {
            return async (object se, EventArgs ev) =>
            {
                var selectedMenu = se as string;
                switch (selectedMenu)
                {
                    case "Open":
                        {
                            if (!isExported)
                            {
                                // The edit page receives the item's template type number and sub
                                // text, along with the current category label.
                                Navigation.PushAsync(new EditItemTemplatePage(this.inventoryId, insItemHeader.ItemID, insItemHeader.ItemName, categoryId, isExported, insItemHeader.TemplateTypeNumber, lblCategoryName.Text, insItemHeader.SubText));
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Rename":
                        {
                            if (!isExported)
                            {
                                // Renaming reuses AddItemPagePopup, passing the existing item id
                                // so the popup works on that header.
                                AddItemPagePopup popupPage = new AddItemPagePopup(this.inventoryId, categoryId, lblCategoryName.Text, (insItemHeader.ItemID));
                                PopupNavigation.PushAsync(popupPage, true);
                                popupPage.isRefresh += (object s1, EventArgs e1) =>
                                {
                                    // Only the header list for the shown category is reloaded; the
                                    // room data is left as is.
                                    GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Delete":
                        {
                            if (!isExported)
                            {
                                DeleteConfirmationPopupPage popupPage = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.deleteRecord);
                                PopupNavigation.PushAsync(popupPage, true);
                                popupPage.isRefresh += (object sen, EventArgs eve) =>
                                {
                                    if (Convert.ToBoolean(sen))
                                    {
                                        // The headers in the item's category are counted to decide
                                        // whether deleting is allowed.
                                        var countInspItems = sectionItemService.GetLastInspItemHeader(inventoryId, insItemHeader.InspectionCategoryName);

                                        // The last header in a category cannot be deleted. With
                                        // two headers, the selected one is removed; with one or
                                        // none, unableDelete is shown instead.
                                        if (countInspItems.Count() > 1)
                                        {
                                            // All four deletes run in order, whatever the result
                                            // of each: the inspection item, its header, the draft
                                            // media and the photos. Only the first two results
                                            // decide which message is shown.
                                            bool isHeaderDeleted = sectionItemService.DeleteInspItem(inventoryId, insItemHeader.ItemID);
                                            bool isItemHeaderDeleted = sectionItemService.DeleteInspItemHeader(inventoryId, insItemHeader.ItemID);
                                            sectionItemService.DeleteDraftMedia(inventoryId, insItemHeader.ItemID);
                                            sectionItemService.DeleteInvPhoto(inventoryId, insItemHeader.ItemID);

                                            if (isHeaderDeleted && isItemHeaderDeleted)
                                            {
                                                // On success the message is shown, and then the top
                                                // page of this page's navigation stack is popped
                                                // without awaiting.
                                                Utility.Common.DisplaySuccessMessage(ResourceMessage.tempDelete);
                                                Navigation.PopAsync();
                                            }
                                            else
                                            {
                                                Utility.Common.DisplayErrorMessage(ResourceMessage.tempDelete);
                                            }
                                            // The headers are reloaded after both success and
                                            // failure, so the list matches what actually remains.
                                            GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                                        }
                                        else
                                            Utility.Common.DisplayInfoMessage(ResourceMessage.unableDelete);
                                    }
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;
                }
            };
        }

        /// <summary>
        /// Returns the basic room menu handler. Its menu texts and flow match GetRoomMenuHandler,
        /// and only the delete branch differs.
        /// </summary>
        EventHandler GetBasicRoomMenuHandler(Domain.Local.invrooms invRooms)
        {
            return async (object se, EventArgs ev) =>
            {
                var selectedMenu = se as string;

                switch (selectedMenu)
                {
                    case "Add Items":
                        {
                            if (!isExported)
                            {
                                AddItemPage itemPage = new AddItemPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName, 0, isExported, type, this.reportLayout, this.accountNo);
                                Navigation.PushAsync(itemPage);
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Delete Room":
                        {
                            if (!isExported)
                            {
                                // The confirmation text is built the same way as in the full room
                                // menu: resource prefix, room label, then the literal suffix.
                                DeleteConfirmationPopupPage popupPage = new DeleteConfirmationPopupPage(ResourceMessage.deleteRoom + invRooms.RoomLabel, ResourceMessage.deleteMessage + invRooms.RoomLabel + "\" and all the data it contains?");
                                PopupNavigation.PushAsync(popupPage, true);

                                popupPage.isRefresh += (object sen, EventArgs eve) =>
                                {
                                    // As in the full handler, a false or null sender leaves
                                    // everything in place.
                                    if (Convert.ToBoolean(sen))
                                    {
                                        // The room row delete result gates only the refresh; the
                                        // cleanup below runs regardless.
                                        bool isDeleted = reportService.DeleteInvRoomLabel(inventoryId, invRooms.RoomLabel);

                                        var listPhotoItems = reportService.GetInvPhotoItemId(inventoryId, invRooms.RoomName, invRooms.RoomLabel);
                                        if (listPhotoItems.Count() > 0)
                                        {
                                            foreach (var i in listPhotoItems)
                                            {
                                                // Unlike the full handler, draft media is not
                                                // deleted per item here; only the photo is, plus the
                                                // actions for "Check Out" reports.
                                                reportService.DeleteInvPhoto(inventoryId, i);
                                                if (reportType == "Check Out")
                                                {
                                                    actionService.deleteActionsByItemId(i, inventoryId);
                                                }
                                            }
                                        }

                                        // Room photo data is matched by name and label, while the
                                        // room data is matched by label alone.
                                        reportService.DeleteInvDataPhoto(inventoryId, invRooms.RoomName, invRooms.RoomLabel);
                                        reportService.DeleteInvData(inventoryId, invRooms.RoomLabel);

                                        if (isDeleted)
                                        {
                                            GetInventoryData(inventoryId);
                                            GetInvRooms(inventoryId);

                                            // The Meter Cupboard is re-saved whenever meter
                                            // details remain. There is no IsExistMeterCupboardRoom
                                            // check, and Front or Rear of Property rooms are not
                                            // re-created here.
                                            if (invRooms.RoomName == "Meter Cupboard" && reportService.GetMeterDetailByInvId(inventoryId, "Meter Cupboard", "Meter Cupboard") > 0)
                                            {
                                                Domain.Local.invrooms newInvRooms = new Domain.Local.invrooms();
                                                newInvRooms.InventoryID = inventoryId;
                                                newInvRooms.RoomName = "Meter Cupboard";
                                                newInvRooms.RoomLabel = "Meter Cupboard";
                                                newInvRooms.RoomOrder = 0;

                                                roomService.SaveInvRooms(newInvRooms);
                                            }
                                        }
                                    }
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Rename Room":
                        {
                            if (!isExported)
                            {
                                // The rename popup does the renaming, and this page only reloads
                                // once it raises isRefresh.
                                RenameRoomPopupPage popupPage = new RenameRoomPopupPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName);
                                PopupNavigation.PushAsync(popupPage, true);

                                // Any isRefresh raise triggers the reload, whatever the sender
                                // holds.
                                popupPage.isRefresh += (object s1, EventArgs e1) =>
                                {
                                    GetInventoryData(inventoryId);
                                    GetInvRooms(inventoryId);
                                };
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Copy Room":
                        {
                            if (!isExported)
                            {
                                // Copy uses the same label and name pair as the other room
                                // actions.
                                CopyRoomPage page = new CopyRoomPage(inventoryId, invRooms.RoomLabel, invRooms.RoomName);

                                Navigation.PushAsync(page);
                            }
                            else
                                Utility.Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                        }
                        break;

                    case "Review":
                        {
                            // Review opens for exported reports too and passes isExported along
                            // with the room label.
                            ReviewPage review = new ReviewPage(inventoryId, invRooms.RoomLabel, isExported, type, this.reportLayout, this.accountNo);
                            // This push goes to the flyout's Detail navigation and is awaited, and
                            // the cast throws if MasterPage is not a FlyoutPage.
                            await ((FlyoutPage)Utility.Common.MasterPage).Detail.Navigation.PushAsync(review);
                            break;
                        }
                }
            };
        }
    }
}
