/*
 * Handles the actions picked from a search result's menu on the report search page, and what
 * follows a delete confirmation. The menu handler reads the action name from the sender string and
 * works out a report type and layout from the page's job type. It then downloads the report, opens
 * it, or shows a convert or delete confirmation popup. Each convert popup's isRefresh event
 * reloads the search list and, when the event carries a positive new inventory id, opens that new
 * report. The delete popup's isRefresh goes to ConvertSearchReportPage_isRefresh, which may ask
 * again, deletes the report and resets the list and selection controls. Both handlers take their
 * data from page fields such as InventoryId, address, addressData, databaseType and jobType, not
 * from their arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Resource.ControlTemplate;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.NewTemplate;
using TheInventoryManager.Views.NewReport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportPage : ContentPage
    {
        /// <summary>
        /// Menu click handler: it sends one action name to one of the download, convert, open or
        /// delete flows. Convert flows don't navigate at once. They attach a handler to the popup's
        /// isRefresh event, and that handler does the reload and the navigation only when the popup
        /// raises it.
        /// </summary>
        private async void OnMenuClicked(object sender, Events.MenuClickEventArgs e)
        {
            // The whole body is wrapped because this is async void. Without the catch, an
            // exception from an awaited call such as Authenticate would escape the handler instead
            // of being shown to the user.
            try
            {
                // The action name comes from the sender, not from the event args. If the sender is
                // not a string, s is null, no case matches, and the default branch does nothing.
                string s = sender as string;
                // reportLayout stays empty unless the Inspection branch below overrides it. Other
                // job types always pass an empty layout to InventoryReportPage.
                string reportLayout = "";
                string reportType;
                // Worked example: jobType "Inspection" with layout "L1" gives reportType
                // "Template" and reportLayout "L1". "Inspection" with an empty layout gives
                // "Template" and "". Any other job type gives "Report Type" and "". Convert
                // callbacks capture these two values when the menu is clicked, so later field
                // changes do not affect them.
                if (jobType == "Inspection")
                {
                    if (!string.IsNullOrEmpty(layout))
                    {
                        reportLayout = layout;
                    }
                    reportType = "Template";
                }
                else
                {
                    reportType = "Report Type";
                }				
                // The case labels must match the menu's item text exactly. A different spelling
                // falls through to default, which silently does nothing.
                switch (s)
                {
                    // A download needs three things in order: a live connection, no local copy of
                    // the report yet, and a successful fresh login. Each failed check stops the
                    // flow at that point.
                    case "Download":
                        if (Common.isInternetConnected(this))
                        {
                            // An existing local copy is reported as a message instead of being
                            // downloaded again over it.
                            if (!SearchReportService.isExistReport(InventoryId))
                            {
                                // If authentication returns false, this method shows nothing, and
                                // no job fetch is started.
                                if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                                {
                                    // GetJobById is marshalled to the UI thread because the code
                                    // resumes here after an await.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        GetJobById("download");
                  
                                    });
                                }
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.reportExist);
                            }
                        }
                        else
                        {
                            // Reached only when there is no connection; the existence check and
                            // the login are not tried.
                            Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                        }
                        break;
                    // Every convert case uses the same pattern: Online databases use addressData
                    // and the account-number constructor, and need a successful login. Any other
                    // database type uses address with the three-argument constructor and no login.
                    // The two string arguments are the target job type and its menu label.
                    case "Convert to New Inspection":
                        if (databaseType == "Online")
                        {
                            // A failed login leaves no popup open and shows no message from this
                            // method.
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage inspectionPopup = new ConvertReportConfirmPopupPage(addressData, "Inspection", Common.AccountNumber, "New Inspection");
                                // This push is not awaited, so the isRefresh subscription on the
                                // next line runs right after the push starts. It does not wait for
                                // the popup animation to finish.
                                PopupNavigation.PushAsync(inspectionPopup, true);
                                // This callback runs each time the popup raises isRefresh. It
                                // always reloads the list with "All" filters first, then navigates
                                // only if the event gives a positive id.
                                inspectionPopup.isRefresh += (s1, e1) =>
                                {
                                    // The reload happens even when no new report was created, so
                                    // the list reflects whatever the popup changed.
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    // Event args that are not EventPara, or null, leave
                                    // newInventoryId at 0, which skips navigation.
                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    // Worked example: EventPara with newInventoryId 57 opens
                                    // report 57 using the reportType and reportLayout captured
                                    // above. An id of 0 or a negative id only refreshes the list.
                                    if (newInventoryId > 0)
                                    {
                                        // The new report always opens with false as the last
                                        // argument, while Open passes address.Exported. A
                                        // converted report is therefore opened with that flag
                                        // cleared.
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // The non-Online path builds the popup from the address object, with
                            // no account number, and opens it without logging in first.
                            ConvertReportConfirmPopupPage inspectionPopup = new ConvertReportConfirmPopupPage(address, "Inspection", "New Inspection");
                            PopupNavigation.PushAsync(inspectionPopup, true);
                            inspectionPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Same flow as the inspection conversion, with "Check In" as both the target
                    // job type and the label.
                    case "Convert to Check In":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                // As in every Online convert case, the account number goes to the
                                // popup, so the conversion is scoped to the current account.
                                ConvertReportConfirmPopupPage checkInPopup = new ConvertReportConfirmPopupPage(addressData, "Check In", Common.AccountNumber, "Check In");
                                PopupNavigation.PushAsync(checkInPopup, true);
                                checkInPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // Non-Online Check In conversion: the popup opens at once, with no
                            // login check.
                            ConvertReportConfirmPopupPage checkInPopup = new ConvertReportConfirmPopupPage(address, "Check In", "Check In");
                            PopupNavigation.PushAsync(checkInPopup, true);
                            checkInPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Same flow, with "Mid Term" as the target job type and the label.
                    case "Convert to Mid Term":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage midTermPopup = new ConvertReportConfirmPopupPage(addressData, "Mid Term", Common.AccountNumber, "Mid Term");
                                PopupNavigation.PushAsync(midTermPopup, true);
                                midTermPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // Non-Online Mid Term conversion: the popup opens at once, with no
                            // login check.
                            ConvertReportConfirmPopupPage midTermPopup = new ConvertReportConfirmPopupPage(address, "Mid Term", "Mid Term");
                            PopupNavigation.PushAsync(midTermPopup, true);
                            midTermPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Same flow, with "Check Out" as the target job type and the label.
                    case "Convert to Check Out":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage checkOutPopup = new ConvertReportConfirmPopupPage(addressData, "Check Out", Common.AccountNumber, "Check Out");
                                PopupNavigation.PushAsync(checkOutPopup, true);
                                checkOutPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // Non-Online Check Out conversion: the popup opens at once, with no
                            // login check.
                            ConvertReportConfirmPopupPage checkOutPopup = new ConvertReportConfirmPopupPage(address, "Check Out", "Check Out");
                            PopupNavigation.PushAsync(checkOutPopup, true);
                            checkOutPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // The menu text says SOC, but the popup gets the full name "Schedule of
                    // Condition" as both job type and label.
                    case "Convert to SOC":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage socPopup = new ConvertReportConfirmPopupPage(addressData, "Schedule of Condition", Common.AccountNumber, "Schedule of Condition");
                                PopupNavigation.PushAsync(socPopup, true);
                                socPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // Non-Online SOC conversion: the popup opens at once, with no login
                            // check.
                            ConvertReportConfirmPopupPage socPopup = new ConvertReportConfirmPopupPage(address, "Schedule of Condition", "Schedule of Condition");
                            PopupNavigation.PushAsync(socPopup, true);
                            socPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Here the job type passed is "Inventory" while the label is "New Inventory".
                    // The two arguments differ, unlike in most other cases.
                    case "Convert to New Inventory":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage invPopup = new ConvertReportConfirmPopupPage(addressData, "Inventory", Common.AccountNumber, "New Inventory");
                                PopupNavigation.PushAsync(invPopup, true);
                                invPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            // Non-Online inventory conversion: the popup opens at once, with no
                            // login check.
                            ConvertReportConfirmPopupPage invPopup = new ConvertReportConfirmPopupPage(address, "Inventory", "New Inventory");
                            PopupNavigation.PushAsync(invPopup, true);
                            invPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Combined conversion: job type "Inventory + Check In" with the shorter label
                    // "New Inv + Check In".
                    case "Convert to New Inv + Check In":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage invCheckInPopup = new ConvertReportConfirmPopupPage(addressData, "Inventory + Check In", Common.AccountNumber, "New Inv + Check In");
                                // This push is awaited, unlike the other convert cases. The
                                // isRefresh handler is attached only after the push task
                                // completes.
                                await PopupNavigation.PushAsync(invCheckInPopup, true);
                                invCheckInPopup.isRefresh += (s1, e1) =>
                                {
                                    this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };

                            }
                        }
                        else
                        {
                            ConvertReportConfirmPopupPage invCheckInPopup = new ConvertReportConfirmPopupPage(address, "Inventory + Check In", "New Inv + Check In");
                            // The offline combined conversion also awaits the push before
                            // subscribing.
                            await PopupNavigation.PushAsync(invCheckInPopup, true);
                            invCheckInPopup.isRefresh += (s1, e1) =>
                            {
                                this.GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Legionella conversion: the target job type and label are "Legionella Risk
                    // Assessment" and "New Legionella Risk Assessment".
                    case "Convert to New Legionella Risk Assessment":
                        if (databaseType == "Online")
                        {
                            if (await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                            {
                                ConvertReportConfirmPopupPage legPopup = new ConvertReportConfirmPopupPage(addressData, "Legionella Risk Assessment", Common.AccountNumber, "New Legionella Risk Assessment");
                                PopupNavigation.PushAsync(legPopup, true);
                                legPopup.isRefresh += (s1, e1) =>
                                {
                                    // Unlike the other convert cases, the reload passes the search
                                    // box text as the third filter instead of "All". The list
                                    // comes back filtered by what the user typed.
                                    this.GetSearchReportsByType(databaseType, "All", txtSearch.Text, Common.AccountNumber);

                                    EventPara p = e1 as EventPara;
                                    int newInventoryId = 0;
                                    if (p != null)
                                    {
                                        newInventoryId = p.newInventoryId;
                                    }
                                    if (newInventoryId > 0)
                                    {
                                        var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                        NavigateTo(inventoryReportPage);
                                    }
                                };
                            }
                        }
                        else
                        {
                            ConvertReportConfirmPopupPage legPopup = new ConvertReportConfirmPopupPage(address, "Legionella Risk Assessment", "New Legionella Risk Assessment");
                            PopupNavigation.PushAsync(legPopup, true);
                            legPopup.isRefresh += (s1, e1) =>
                            {
                                // The offline Legionella path also reloads with the current search
                                // text.
                                this.GetSearchReportsByType(databaseType, "All", txtSearch.Text, Common.AccountNumber);

                                EventPara p = e1 as EventPara;
                                int newInventoryId = 0;
                                if (p != null)
                                {
                                    newInventoryId = p.newInventoryId;
                                }
                                if (newInventoryId > 0)
                                {
                                    var inventoryReportPage = new InventoryReportPage(newInventoryId, reportType, Common.AccountNumber, reportLayout, false);
                                    NavigateTo(inventoryReportPage);
                                }
                            };
                        }
                        break;
                    // Open shows the current report directly. It passes the report's real Exported
                    // flag, not the false used after a conversion.
                    case "Open":
                        var inventoryReportPage1 = new InventoryReportPage(InventoryId, reportType, Common.AccountNumber, reportLayout, address.Exported);
                        NavigateTo(inventoryReportPage1);
                        break;
                    case "Delete":
                        // Builds the confirmation text by joining the delete prompt,
                        // displayReportId, a space, the first address line, a space and the job
                        // type. Worked example: id "R12", address "1 High St" and job "Inventory"
                        // append "R12 1 High St Inventory" to the prompt.
                        string msg = ResourceMessage.deleteConfirmation + displayReportId + " " + address.Addr1 + " " + jobType;
                        // The local creation time is passed along with the title and message for
                        // the popup to show.
                        DeleteConfirmationPopupPage invDeletePopup = new DeleteConfirmationPopupPage(ResourceMessage.deleteReport, msg, address.LocalCreatedDateTime);
                        // This popup is pushed without animation; the convert popups use
                        // animation.
                        PopupNavigation.PushAsync(invDeletePopup, false);
                        // A named method is subscribed instead of a lambda. The popup's sender
                        // then carries the yes/no decision that ConvertSearchReportPage_isRefresh
                        // converts to a bool.
                        invDeletePopup.isRefresh += ConvertSearchReportPage_isRefresh;
                        break;
                    // Unknown or null action names do nothing.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user; the stack and the inner exceptions
                // are not shown.
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Runs when the delete popup raises isRefresh. The sender is read as the user's first
        /// answer. A true answer may lead to a second confirmation; then the report is deleted and
        /// the list and the select-all controls are reset.
        /// </summary>
        private async void ConvertSearchReportPage_isRefresh(object s1, EventArgs e)
        {
            // Convert.ToBoolean turns a null sender into false, so nothing happens. A sender that
            // cannot be converted to a bool throws here, and no catch in this method handles it.
            bool isDelete = Convert.ToBoolean(s1);
            if (isDelete)
            {
                bool isFlag = false;
                // The loading overlay is shown before any second prompt. It stays visible until
                // one of the two branches below hides it.
                loading.IsVisible = true;
                // Reports not exported get a second Yes/No alert, where Yes returns true. Exported
                // reports skip it and go straight to deletion.
                if (!Exported)
                {
                    isFlag = await DisplayAlert(ResourceMessage.confirmDelete, ResourceMessage.reportConfirmMessage, "Yes", "No");
                }
                else
                {
                    isFlag = true;
                }
                // The one-second pause happens whichever answer was given, with the overlay still
                // showing.
                await Task.Delay(1000);

                if (isFlag)
                {
                    // Both branches call DeleteReportById with the same InventoryId, so the job
                    // type does not change what gets deleted.
                    if (jobType != "Legionella Risk Assessment" || jobType != "Inspection")
                    {
                         SearchReportService.DeleteReportById(InventoryId);
                    }
                    else
                    {
                        SearchReportService.DeleteReportById(InventoryId);
                    }
                   
                   
                    // The bound address list is replaced with an empty one before the reload. Rows
                    // from the deleted report are not kept while new results load.
                    mAddresses = new List<address>();
                    // The reload always uses "All" filters, so any search text the user typed is
                    // not applied afterward.
                    GetSearchReportsByType(databaseType, "All", "All", Common.AccountNumber);
                    // After a delete, the bulk-delete button is hidden and the select-all icon is
                    // set back to unchecked. The UI then matches a list with no selection.
                    btnDelete.IsVisible = false;
                    imgChkAll.Source = "icon_UnChecked_White.png";
                    loading.IsVisible = false;
                }
                else
                {
                    // When the user answers No, only the overlay is hidden; the list and the
                    // selection stay as they were.
                    loading.IsVisible = false;
                }
            }
        }
    }
}
