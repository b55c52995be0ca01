/*
 * Carries out the action picked from a report's drop-down menu on the search results page,
 * switching on the picked text to open, delete, download or convert that report. Most actions push
 * an Rg.Plugins popup and subscribe to an event on it. When the popup raises that event, the
 * handler reloads the list through GetSearchReportsByType and, if the event carries a positive new
 * inventory id, opens that report in InventoryReportPage. Online reports are handed to popups as
 * AddressData together with accountNo, while local ones are handed over as the address record.
 * Page state shared with the rest of the class (accountNo, mAddresses, searchText, loading,
 * btnDelete, imgChkAll) is read here and partly reset after a delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Menu;
using TheInventoryManager.Views.Popup.NewTemplate;
using TheInventoryManager.Views.Popup.ProgressPopup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportContentsPage : ContentPage
    {
        /// <summary>
        /// builder carries the chosen menu text, and jobType and layout decide how any report page
        /// is opened. InventoryId identifies the report the action applies to. databaseType equal
        /// to "Online" selects addressData as the source record; any other value selects address.
        /// Being async void, the method returns to the caller once it reaches its first incomplete
        /// await or finishes the switch.
        /// </summary>
        public async void dropDownList_SelectedIndexChanged(string builder, string jobType, string layout, int InventoryId, address address, string displayReportId, string databaseType, AddressData addressData)
        {
            // The catch only sees exceptions thrown while this call itself runs, including the
            // awaited pushes. The event handlers subscribed below run later, when their popups
            // raise events, so failures inside them are not logged by this block.
            try
            {

                // Menu text that matches no case falls to default and does nothing.
                string versionNo = builder as string;

                string reportLayout = "";
                string reportType = "";
                // The opening mode is derived from the job type. For jobType "Inspection" with
                // layout "Grid", reportType becomes "Template" and reportLayout becomes "Grid";
                // with an empty layout, reportLayout stays "". Every other job type gets
                // reportType "Report Type" and an empty layout.
                if (jobType == "Inspection")
                {
                    if (!String.IsNullOrEmpty(layout)) { reportLayout = layout; }
                    reportType = "Template";
                }
                else { reportType = "Report Type"; }

                switch (versionNo)
                {
                    case "Open":
                        // The report opens with address.Completed as its last argument, whereas
                        // converted reports below are opened with false. A switch block is a
                        // single scope, so the handlers in the later cases assign to this same
                        // inventoryReportPage variable.
                        var inventoryReportPage = new InventoryReportPage(InventoryId, reportType, accountNo, reportLayout, address.Completed);
                        NavigateTo(inventoryReportPage);
                        break;
                    case "Delete":
                        // Example: with displayReportId "R12", Addr1 "Flat 2" and jobType
                        // "Inspection", the title is the deleteConfirmation text followed by "R12
                        // Flat 2 Inspection".
                        string displayTitle = ResourceMessage.deleteConfirmation + displayReportId + " " + address.Addr1 + " " + jobType;
                        var popuplist = new DeleteConfirmationPopupPage(ResourceMessage.deleteReport, displayTitle, address.LocalCreatedDateTime);
                        PopupNavigation.PushAsync(popuplist);
                        // The sender is converted to bool: true means the user confirmed in the
                        // popup, and false leaves everything unchanged.
                        popuplist.isRefresh += async (s1, e1) =>
                        {
                            if (Convert.ToBoolean(s1))
                            {
                                bool isProceed = false;
                                // The loading indicator goes on before any second prompt, and both
                                // outcomes below switch it off again.
                                loading.IsVisible = true;

                                // Completed or exported reports are deleted after the first
                                // confirmation alone. Any other report also needs a "Yes" in a
                                // second alert.
                                if (address.Completed || address.Exported)
                                {
                                    isProceed = true;
                                }
                                else
                                {
                                    isProceed = await DisplayAlert(ResourceMessage.confirmDelete, ResourceMessage.reportConfirmMessage, "Yes", "No");
                                }
                                // This one-second pause runs whether the user proceeded or
                                // declined, before either branch runs.
                                await Task.Delay(1000);

                                if (isProceed)
                                {
                                    if (jobType != "Legionella Risk Assessment" || jobType != "Inspection")
                                    {
                                        SearchReportService.DeleteReportById(InventoryId);
                                    }
                                    else
                                    {
                                        SearchReportService.DeleteReportById(InventoryId);
                                    }
                                    // After the delete, the cached list is replaced with an empty
                                    // one and the list is reloaded with "All" for both filters, so
                                    // any earlier search text is not reapplied. The delete button
                                    // is hidden and the check-all image is set back to its
                                    // unchecked icon.
                                    mAddresses = new List<address>();
                                    GetSearchReportsByType(databaseType, "All", "All", accountNo);
                                    btnDelete.IsVisible = false;
                                    imgChkAll.Source = "icon_UnCheckAns.png";
                                    loading.IsVisible = false;
                                }
                                else
                                {
                                    loading.IsVisible = false;
                                }

                            }

                        };
                        break;
                    case "Convert to New Legionella Risk Assessment":
                        ConvertReportConfirmPopupPage popup;

                        // Online reports pass AddressData plus accountNo to the four-argument
                        // constructor. Local reports pass the address record to the three-argument
                        // one. The second and third arguments are the target report type and the
                        // title for the new report.
                        if (databaseType == "Online")
                        {
                            popup = new ConvertReportConfirmPopupPage(addressData, "Legionella Risk Assessment", accountNo, "New Legionella Risk Assessment");
                        }
                        else
                        {
                            popup = new ConvertReportConfirmPopupPage(address, "Legionella Risk Assessment", "New Legionella Risk Assessment");
                        }

                        PopupNavigation.PushAsync(popup);
                        popup.isRefresh += (s1, e1) =>
                        {
                            // Unlike the other conversions, this reload passes the page's
                            // searchText as the third argument instead of "All".
                            GetSearchReportsByType(databaseType, "All", searchText, accountNo);
                            // If the event arguments are not an EventPara, or the id they carry is
                            // zero or less, the list is still reloaded but no page is opened.
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                // The converted report opens with false as its final flag. It also
                                // reuses reportType and reportLayout derived from the source
                                // report's job type, not from the target type.
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    case "Download":
                        // This break leaves the whole switch, so nothing is downloaded while
                        // offline.
                        if (!Common.isInternetConnected(this))
                        {
                            Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                            break;
                        }
                        // The download only starts when the report is not already stored locally;
                        // otherwise the user gets the reportExist message.
                        if (!SearchReportService.isExistReport(InventoryId))
                        {
                            // The download popup is built and pushed inside a main-thread
                            // callback. Its event shows a success message only when the sender
                            // converts to true.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var downloadPopup = new DownloadProgressPopupPage(InventoryId, accountNo);
                                PopupNavigation.PushAsync(downloadPopup);
                                downloadPopup.isRefresh += (s1, e1) =>
                                {
                                    if (Convert.ToBoolean(s1))
                                    {
                                        Common.DisplaySuccessMessage(ResourceMessage.rptDownloaded);
                                    }
                                };
                            });
                        }
                        else
                        {
                            Common.DisplayInfoMessage(ResourceMessage.reportExist);
                        }
                        break;
                    // Follows the Legionella conversion pattern, with target type "Inspection" and
                    // title "New Inspection". The reload here uses "All" for the search text.
                    case "Convert to New Inspection":
                        ConvertReportConfirmPopupPage popup5;
                        if (databaseType == "Online")
                        {
                            popup5 = new ConvertReportConfirmPopupPage(addressData, "Inspection", accountNo, "New Inspection");
                        }
                        else
                        {
                            popup5 = new ConvertReportConfirmPopupPage(address, "Inspection", "New Inspection");
                        }

                        PopupNavigation.PushAsync(popup5);
                        popup5.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    // Same conversion pattern, with "Check In" as both the target type and the
                    // title.
                    case "Convert to Check In":
                        ConvertReportConfirmPopupPage popup6;
                        if (databaseType == "Online")
                        {
                            popup6 = new ConvertReportConfirmPopupPage(addressData, "Check In", accountNo, "Check In");
                        }
                        else
                        {
                            popup6 = new ConvertReportConfirmPopupPage(address, "Check In", "Check In");
                        }

                        PopupNavigation.PushAsync(popup6);
                        popup6.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    // Same conversion pattern, with "Mid Term" as both the target type and the
                    // title.
                    case "Convert to Mid Term":
                        ConvertReportConfirmPopupPage popup7;
                        if (databaseType == "Online")
                        {
                            popup7 = new ConvertReportConfirmPopupPage(addressData, "Mid Term", accountNo, "Mid Term");
                        }
                        else
                        {
                            popup7 = new ConvertReportConfirmPopupPage(address, "Mid Term", "Mid Term");
                        }

                        PopupNavigation.PushAsync(popup7);
                        popup7.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    // Same conversion pattern, with "Check Out" as both the target type and the
                    // title.
                    case "Convert to Check Out":
                        ConvertReportConfirmPopupPage popup8;
                        if (databaseType == "Online")
                        {
                            popup8 = new ConvertReportConfirmPopupPage(addressData, "Check Out", accountNo, "Check Out");
                        }
                        else
                        {
                            popup8 = new ConvertReportConfirmPopupPage(address, "Check Out", "Check Out");
                        }

                        PopupNavigation.PushAsync(popup8);
                        popup8.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    // Same conversion pattern, with "Schedule of Condition" as both the target
                    // type and the title.
                    case "Convert to SOC":
                        ConvertReportConfirmPopupPage popup9;

                        if (databaseType == "Online")
                        {
                            popup9 = new ConvertReportConfirmPopupPage(addressData, "Schedule of Condition", accountNo, "Schedule of Condition");
                        }
                        else
                        {
                            popup9 = new ConvertReportConfirmPopupPage(address, "Schedule of Condition", "Schedule of Condition");
                        }

                        PopupNavigation.PushAsync(popup9);
                        popup9.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                   // Same conversion pattern, with target type "Inventory" and title "New
                   // Inventory".
                   case "Convert to New Inventory":
                        ConvertReportConfirmPopupPage popup10;
                        if (databaseType == "Online")
                        {
                            popup10 = new ConvertReportConfirmPopupPage(addressData, "Inventory", accountNo, "New Inventory");
                        }
                        else
                        {
                            popup10 = new ConvertReportConfirmPopupPage(address, "Inventory", "New Inventory");
                        }

                        PopupNavigation.PushAsync(popup10);
                        popup10.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    // Same conversion pattern, with target type "Inventory + Check In" and title
                    // "New Inv + Check In".
                    case "Convert to New Inv + Check In":
                        ConvertReportConfirmPopupPage popup11;
                        if (databaseType == "Online")
                        {
                            popup11 = new ConvertReportConfirmPopupPage(addressData, "Inventory + Check In", accountNo, "New Inv + Check In");
                        }
                        else
                        {
                            popup11 = new ConvertReportConfirmPopupPage(address, "Inventory + Check In", "New Inv + Check In");
                        }

                        // This push is awaited, so the handler is attached only after the push has
                        // completed. The other conversion cases attach theirs straight after
                        // starting the push.
                        await PopupNavigation.PushAsync(popup11);
                        popup11.isRefresh += (s1, e1) =>
                        {
                            GetSearchReportsByType(databaseType, "All", "All", accountNo);
                            var eventPara = e1 as EventPara;
                            var newInventoryId = 0;
                            if (eventPara != null)
                            {
                                newInventoryId = eventPara.newInventoryId;
                            }
                            if (newInventoryId > 0)
                            {
                                inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                NavigateTo(inventoryReportPage);
                            }
                        };
                        break;
                    case "Convert to Inspection":
                        // Collects the template inspections the user can convert from. Online mode
                        // reads every report from SearchReportService, while local mode filters
                        // the page's own mAddresses list.
                        List<address> maps = new List<address>();
                        if (databaseType == "Online")
                        {
                            var allRpts = SearchReportService.GetAllSearchReports();
                            if (allRpts != null && allRpts.Count > 0)
                            {
                                // A report is kept only if JobType is exactly "Inspection" and its
                                // lower-cased title contains "template". For example, "Inspection
                                // Template A" is kept, but an Inventory report titled "Template"
                                // is not.
                                maps = allRpts.Where(x => x.JobType == "Inspection" && x.displayTitle.ToLower().Contains("template")).ToList();
                            }
                        }
                        else
                        {
                            maps = mAddresses.Where(x => x.JobType == "Inspection" && x.displayTitle.ToLower().Contains("template")).ToList();
                        }

                        // With no matching templates, the case ends without showing anything to
                        // the user.
                        if (maps.Count > 0)
                        {
                            var popup1 = new InspectionReportsPopup(maps);
                            EventHandler eventHandler2 = (si1, ei1) =>
                            {
                                // The sender is the template the user picked in the list popup. A
                                // sender that is not an address is ignored.
                                var reportItem = si1 as address;
                                if (reportItem != null)
                                {
                                    var isOnlineMode = false;
                                    address selectedItem = null;
                                    if (databaseType == "Online")
                                    {
                                        isOnlineMode = true;
                                        // In online mode, the current report is first mapped to a
                                        // local address through MaptoLocalAddress and flagged as
                                        // online. In local mode, the address record is passed as
                                        // it is.
                                        selectedItem = MaptoLocalAddress(addressData);
                                    }
                                    else
                                    {
                                        selectedItem = address;
                                    }

                                    // The picked template's InventoryID goes to the conversion
                                    // popup along with the report being converted. The resulting
                                    // event is then handled the same way as in the other
                                    // conversions.
                                    var popup2 = new ConvertToInspectionPopupPage(selectedItem, "Inspection", "New Inspection", isOnlineMode, reportItem.InventoryID);
                                    PopupNavigation.PushAsync(popup2);
                                    popup2.isRefresh += (s2, e2) =>
                                    {
                                        GetSearchReportsByType(databaseType, "All", "All", accountNo);
                                        var eventPara = e2 as EventPara;
                                        var newInventoryId = 0;
                                        if (eventPara != null)
                                        {
                                            newInventoryId = eventPara.newInventoryId;
                                        }
                                        if (newInventoryId > 0)
                                        {
                                            inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, accountNo, reportLayout, false);
                                            NavigateTo(inventoryReportPage);
                                        }
                                    };
                                }
                            };
                            // Here the handler is attached before the list popup is pushed, so a
                            // selection cannot be raised before anything is listening.
                            popup1.refresh += eventHandler2;
                            await PopupNavigation.PushAsync(popup1);
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // The full exception text is appended to the log on a new line with an "[Error]"
                // prefix. Only the exception's message is shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
