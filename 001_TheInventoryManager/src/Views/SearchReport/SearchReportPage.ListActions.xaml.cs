/*
 * Handles the search page's actions. These are: running a search, which is local or online with a
 * login check for online; toggling row and select-all checks; deleting checked local reports;
 * showing each report's action menu; and storing a downloaded online report in the local database.
 * Row taps arrive in SearchReports_Clicked, which passes the row's item to FillMenus. The option
 * chosen in the popup then opens, deletes, downloads or converts the report. drpDatabase and
 * serverType hold the Local/Online choice set in btnDatabase_Clicked. The IsSelect flags in
 * mAddresses drive the delete button and the select-all image.
 */
using Acr.UserDialogs;
using HtmlAgilityPack;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Resource;
using static TheInventoryManager.Resource.ResourceMessage;
using static TheInventoryManager.Utility.Common;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Views.SearchReport
{
    public partial class SearchReportPage : ContentPage
    {
        /// <summary>
        /// Requires search text. For Online it also requires connectivity and a successful re-login
        /// before pushing SearchReportContentsPage with the database name, the search-type key and
        /// the text.
        /// </summary>
        private async void btnSearch_Clicked(object sender, EventArgs e)
        {

            try
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    DisplayInfoMessage(ResourceMessage.requiredSearch);
                    return;
                }

                // SearchTypes pairs keys with the text shown in drpOption. This reverse lookup
                // gets the key for the selected text, or null when no pair matches.
                string searchtype = SearchTypes.Where(x => x.Value == drpOption.SelectedItem.ToString()).Select(x => x.Key).FirstOrDefault();

                if (drpDatabase.SelectedItem.ToString() == "Online")
                {
                    if (!isInternetConnected(this))
                    {
                        DisplayInfoMessage(ResourceMessage.checkIntenet);
                        return;
                    }
                    else
                    {
                        // With stored credentials the login is run again, and a failed
                        // Authenticate ends the search here.
                        if (!string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password))
                        {
                            bool isAuthenticate = await LoginProcessing.Authenticate(UserName, Password);
                            if (!isAuthenticate)
                            {
                                return;
                            }
                        }
                        else
                        {
                            // Without stored credentials the user may open the login-details page.
                            // Either answer ends this search, so the user must search again
                            // afterwards.
                            var result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin, null, "OK", "Cancel");
                            if (result == true)
                            {
                                Common.MasterPage.Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(AccountNumber, true));
                            }
                            return;
                        }
                    }
                }
                // Reached directly for Local, and for Online only after a successful
                // authentication.
                this.Navigation.PushAsync(new SearchReportContentsPage(AccountNumber, drpDatabase.SelectedItem.ToString(), searchtype, txtSearch.Text));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Toggles one row's check image. For local results it also sets the IsSelect flag of the
        /// matching rows, then updates the select-all image and the delete button from those flags.
        /// </summary>
        private void img_CheckBox_Clicked(object sender, EventArgs e)
        {
            try
            {
                string tempCheckImg = "icon_CheckAns.png";
                string tempUndCheckImg = "icon_UnCheckAns.png";
                Image imgRadiobtn = (Image)sender;
                // A file image source prints as "File: name", so removing the prefix leaves the
                // bare file name to compare.
                var img = imgRadiobtn.Source.ToString().Replace("File: ", "");

                bool isSelect = false;
                // A checked row becomes unchecked; any other image, including the unchecked one,
                // becomes checked.
                if (img == tempCheckImg)
                {
                    imgRadiobtn.Source = tempUndCheckImg;
                    isSelect = false;
                }
                else
                {
                    isSelect = true;
                    imgRadiobtn.Source = tempCheckImg;
                }
                // Selection is tracked only for local results. With Online chosen, the image
                // changes but no flag is stored.
                if (serverType == "Local")
                {
                    // The tapped image's BindingContext is the row's address. Every entry in
                    // mAddresses with the same InventoryID gets the new flag.
                    var item = imgRadiobtn.BindingContext as TheInventoryManager.Domain.Local.address;
                    if (item != null)
                        foreach (var v in mAddresses)
                        {
                            if (v.InventoryID == item.InventoryID)
                            {
                                v._IsSelect = isSelect;
                            }
                        }
                    // All rows checked shows the checked header image; some checked shows the
                    // unchecked one. The delete button shows whenever at least one row is checked,
                    // so 2 of 5 checked shows delete with the unchecked header.
                    if (mAddresses.Where(x => x.IsSelect == true).Count() > 0)
                    {
                        if (mAddresses.Count() == mAddresses.Where(x => x.IsSelect == true).Count())
                        {
                            imgChkAll.Source = "icon_Check_White.png";
                        }
                        else
                        {
                            imgChkAll.Source = "icon_UnChecked_White.png";
                        }

                        btnDelete.IsVisible = true;
                    }
                    else
                    {
                        btnDelete.IsVisible = false;
                        imgChkAll.Source = "icon_UnChecked_White.png";
                    }

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// SelectAll Images
        /// </summary>
        private void img_selectAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                string tempCheckImg = "icon_Check_White.png";
                string tempUndCheckImg = "icon_UnChecked_White.png";
                // The header image decides the direction: if it shows the checked image, all rows
                // are cleared; otherwise all rows are selected.
                string img = imgChkAll.Source.ToString().Replace("File: ", "");
                bool isSelect = false;
                if (img == tempCheckImg)
                {
                    imgChkAll.Source = tempUndCheckImg;
                    isSelect = false;
                }
                else
                {
                    imgChkAll.Source = tempCheckImg;
                    isSelect = true;
                }
                // Every row gets the same flag. CheckChangeImage recomputes each row's CheckImage
                // so the bound row images follow the header.
                foreach (var v in mAddresses.ToList())
                {
                    v._IsSelect = isSelect;
                    v.CheckImage = v.CheckChangeImage();
                }

                // The header and delete button are recomputed from the flags just set. With an
                // empty mAddresses nothing counts as selected, so delete hides even after
                // select-all.
                if (mAddresses.Where(x => x.IsSelect == true).Count() > 0)
                {
                    if (mAddresses.Count() == mAddresses.Where(x => x.IsSelect == true).Count())
                    {
                        imgChkAll.Source = "icon_Check_White.png";
                    }
                    else
                    {
                        imgChkAll.Source = "icon_UnChecked_White.png";
                    }

                    btnDelete.IsVisible = true;
                    // Unlike the single-row toggle, this path also runs DeleteBtnAnnimation in
                    // both directions.
                    DeleteBtnAnnimation(true);
                }
                else
                {
                    DeleteBtnAnnimation(false);
                    btnDelete.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
        private void btnDelete_Clicked(object sender, EventArgs e)
        {
            bool isDeleted = false;
            try
            {
                // The confirmation and the deletes run inside this async lambda, so the handler
                // returns before they finish. The surrounding try covers only the scheduling of
                // the lambda.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig
                    {
                        Message = deleteRecord,
                        Title = deleteReport,
                        OkText = AlertConfimYes,
                        CancelText = AlertConfimNo
                    });

                    if (result == true)
                    {
                        // Only local reports are deleted. With Online chosen, a confirmed delete
                        // closes the dialog and nothing else happens.
                        if (serverType == "Local")
                        {
                            // Deletes each checked row by InventoryID, one awaited call at a time.
                            // isDeleted ends up holding the result of the last call.
                            foreach (var v in mAddresses.ToList().Where(x => x.IsSelect == true))
                            {
                                isDeleted = await SearchReportService.DeleteReportById(v.InventoryID);
                            }

                            await UserDialogs.Instance.AlertAsync(rcdDeleted, "Information", "OK");
                            // A new SearchReportPage replaces the detail page through NavigateTo,
                            // so this page and its selection state are left behind.
                            NavigateTo(new SearchReportPage(AccountNumber));
                        }
                    }

                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }

        }
        private void flvSearchReports_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing SelectedItem stops the tapped row from staying highlighted. The
                    // finally block hides any loading indicator whether or not this throws.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Builds the option list for one report from its job type and database, shows it as a
        /// popup menu, and acts on the chosen text in the popup's isRefresh event. As
        /// SearchReports_Clicked calls it, Online rows pass addressData with address null, and
        /// local rows pass the reverse.
        /// </summary>
        public async void FillMenus(int InventoryId, string jobType, string layout, string displayReportId, bool Exported, string databaseType, TheInventoryManager.Domain.Local.address address, AddressData addressData)
        {
            try
            {
                // Online reports offer Download instead of Open and Delete, and the convert
                // options depend on the job type.
                if (jobType == "Inspection")
                {
                    if (databaseType == "Online")
                    {
                        searchOption = new List<string>() { "Download", "Convert to New Inspection" };
                    }
                    else
                    {
                        searchOption = new List<string>() { "Open", "Delete", "Convert to New Inspection" };
                    }
                }
                else if (jobType == "Legionella Risk Assessment")
                {
                    if (databaseType == "Online")
                    {
                        searchOption = new List<string>() { "Download", "Convert to New Legionella Risk Assessment" };
                    }
                    else
                    {
                        searchOption = new List<string>() { "Open", "Delete", "Convert to New Legionella Risk Assessment" };
                    }
                }
                else
                {
                    if (databaseType == "Online")
                    {
                        searchOption = new List<string>() { "Download", "Convert to Check In", "Convert to Mid Term", "Convert to Check Out", "Convert to SOC", "Convert to New Inventory", "Convert to New Inv + Check In" };
                    }
                    else
                    {
                        searchOption = new List<string>() { "Open", "Delete", "Convert to Check In", "Convert to Mid Term", "Convert to Check Out", "Convert to SOC", "Convert to New Inventory", "Convert to New Inv + Check In" };
                    }
                    // For the remaining job types, "Convert to Inspection" is added when any row
                    // in mAddresses, not just this report, is an Inspection whose title contains
                    // "template" in any letter case.
                    var checkList = mAddresses.Where(x => x.JobType == "Inspection").ToList();
                    if (checkList.Count > 0)
                    {
                        if (checkList.Any(x => x.displayTitle.ToLower().Contains("template")))
                        {
                            searchOption.Add("Convert to Inspection");
                        }

                    }
                }

                var searchtype = SearchTypes.Where(x => x.Value == "inventory ID").Select(x => x.Key).FirstOrDefault();
                // The menu title is the page's reportId text followed by this report's display id.
                var page = new Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(searchOption.ToArray(), reportId + displayReportId);
                PopupNavigation.PushAsync(page, true);
                // The popup passes the chosen option's text as sender.
                page.isRefresh += async (object sender, EventArgs e) =>
                {
                    var selectedIndex = ((string)sender);

                    // A PreparedBy that differs from AppName after removing "App: " marks a report
                    // made elsewhere. For such reports, Open and Delete stop with a message while
                    // other options continue. Rows passed without addressData skip this check.
                    if (addressData != null)
                    {
                        if (addressData.PreparedBy != null)
                        {
                            if (addressData.PreparedBy.Replace("App: ", "").Trim() != TheInventoryManager.Utility.Common.AppName)
                            {
                                if (selectedIndex == "Open")
                                {
                                    DisplayInfoMessage("Unable to open local report created over the web.");
                                    return;
                                }
                                else if (selectedIndex == "Delete")
                                {
                                    DisplayInfoMessage("Unable to delete local report created over the web, try deleting the report and retry syncing.");
                                    return;
                                }                                
                            }
                        }
                    }
                    switch (selectedIndex)
                    {
                        case "Open":
                            var InvoiceId = 0;
                            NavigateTo(new Views.NewReport.InventoryReportPage(InventoryId, "Report Type", AccountNumber, layout, Exported));
                            break;
                        case "Delete":
                            // The delete call is not awaited, so the handler continues before the
                            // row is removed.
                            page = null;
                            SearchReportService.DeleteReportById(InventoryId);
                            break;
                        case "Download":
                            GetInventoryDownload(InventoryId, AccountNumber);
                            break;
                        case "Convert to New Inspection":
                            // Online rows build the popup from the server AddressData plus the
                            // account number, and local rows from the local address.
                            var convertPopup = databaseType == "Online" ? new Views.Popup.NewTemplate.ConvertReportConfirmPopupPage(addressData, "Inspection", AccountNumber, "New Inspection") : new Views.Popup.NewTemplate.ConvertReportConfirmPopupPage(address, "Inspection", "New Inspection");
                            convertPopup.isRefresh += (s1, e1) =>
                            {
                                // The popup closes itself and passes the new report's id, which
                                // is 0 when nothing was created.
                                var newInventoryId = (e1 as EventPara)?.newInventoryId ?? 0;
                                if (newInventoryId > 0)
                                {
                                    NavigateTo(new Views.NewReport.InventoryReportPage(newInventoryId, "Template", AccountNumber, layout, false));
                                }
                            };
                            // The isRefresh handler is attached before the popup is pushed, so its
                            // close event is always observed.
                            await PopupNavigation.PushAsync(convertPopup, true);
                            break;

                        default:
                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
        public async Task ConvertNewInspectionReport()
        {

        }
        /// <summary>
        /// Stores one downloaded report locally. The address row is saved first, and its new local
        /// id becomes the InventoryID or ReportID of every child row: actions, property info,
        /// items, photos, rooms, inspection headers and items, and SOC rows. Each save overwrites
        /// isSaved, so the result is the last save's outcome. It is false when no address id above
        /// 0 came back or a photo precondition fails. After a caught exception it is whatever the
        /// last save returned.
        /// </summary>
        public async Task<bool> SaveDownloadReport(InventoryDownloadBase inventoryDownloadBase)
        {
            bool isSaved = false;
            int inventoryId = 0;
            try
            {
                if (inventoryDownloadBase.AddressData != null)
                {
                    // Server dates are parsed with en-GB, day-first rules and rewritten as
                    // yyyy-MM-dd HH:mm:ss.ffffff, keeping microsecond digits.
                    address address = new address()
                    {
                        Addr1 = inventoryDownloadBase.AddressData.Addr1,
                        Addr2 = inventoryDownloadBase.AddressData.Addr2,
                        AuditTrail = inventoryDownloadBase.AddressData.AuditTrail,
                        Completed = inventoryDownloadBase.AddressData.Completed,
                        CompletedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.CompletedDateTime, new CultureInfo("en-GB"))),
                        County = inventoryDownloadBase.AddressData.County,
                        Exported = inventoryDownloadBase.AddressData.Exported,
                        ExportedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.ExportedDateTime, new CultureInfo("en-GB"))),
                        InventoryID = inventoryDownloadBase.AddressData.InventoryId,
                        Invoiced = inventoryDownloadBase.AddressData.Invoiced,
                        JobType = inventoryDownloadBase.AddressData.JobType,
                        LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(inventoryDownloadBase.AddressData.LocalCreatedDateTime, new CultureInfo("en-GB"))),
                        Lock = inventoryDownloadBase.AddressData.Lock,
                        origCheckinID = inventoryDownloadBase.AddressData.OrigCheckinId ?? 0,
                        Postcode = inventoryDownloadBase.AddressData.Postcode,
                        PreparedBy = inventoryDownloadBase.AddressData.PreparedBy,
                        TenantName = inventoryDownloadBase.AddressData.TenantName,
                        TownCity = inventoryDownloadBase.AddressData.TownCity,
                        Client = inventoryDownloadBase.AddressData.Client,
                        ReportTitle = inventoryDownloadBase.AddressData.ReportTitle,
                    };
                    // SaveAddressData gives the new local id. Any value not above 0 skips every
                    // child row, and the method returns false.
                    inventoryId = convertReportService.SaveAddressData(address);
                }
                if (inventoryId > 0)
                {
                    if (inventoryDownloadBase.ActionsList.Count > 0)
                    {
                        foreach (var item in inventoryDownloadBase.ActionsList.ToList())
                        {
                            TheInventoryManager.Domain.Local.Actions actions = new TheInventoryManager.Domain.Local.Actions()
                            {
                                InventoryID = inventoryId,
                                ActionType = item.ActionType,
                                Comments = item.Comments,
                                ItemID = item.ItemId,
                            };
                            // Only the last action's save result survives, because later saves
                            // overwrite isSaved.
                            isSaved = convertReportService.SaveActionData(actions);
                        }
                    }
                    if (inventoryDownloadBase.PropertyInfo != null)
                    {

                        propertyinfo propertyinfo = new propertyinfo()
                        {
                            Furnished = inventoryDownloadBase.PropertyInfo.Furnished,
                            GeneralNotes = inventoryDownloadBase.PropertyInfo.GeneralNotes,
                            InventoryID = inventoryId,
                            Landlord = inventoryDownloadBase.PropertyInfo.Landlord,
                            Occupied = inventoryDownloadBase.PropertyInfo.Occupied,
                            PropertyType1 = inventoryDownloadBase.PropertyInfo.PropertyType1,
                            PropertyType2 = inventoryDownloadBase.PropertyInfo.PropertyType2,
                            Recommendations = inventoryDownloadBase.PropertyInfo.Recommendations,
                            TenantPresent = inventoryDownloadBase.PropertyInfo.TenantPresent
                        };
                        isSaved = convertReportService.SavePropertyInfo(propertyinfo);
                    }
                    if (inventoryDownloadBase.InvDatas.Count() > 0)
                    {
                        foreach (var item in inventoryDownloadBase.InvDatas.ToList())
                        {
                            // DateTimeAdded gets the same en-GB parse and reformat as the address
                            // dates. A missing ItemId, Qty or OrigCheckinId is stored as 0.
                            invdata _invpic = new invdata()
                            {
                                AdditionalComments = item.AdditionalComments,
                                Brand = item.Brand,
                                Colour = item.Colour,
                                Condition = item.Condition,
                                DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(item.DateTimeAdded, new CultureInfo("en-GB"))),
                                InventoryID = inventoryId,
                                ItemName = item.ItemName,
                                item_id = item.ItemId ?? 0,
                                RoomLabel = item.RoomLabel,
                                Notes = item.Notes,
                                Qty = item.Qty ?? 0,
                                OrigCheckinID = item.OrigCheckinId ?? 0,
                                RoomName = item.RoomName,
                                SectionName = item.SectionName,
                                TypeName = item.TypeName,
                            };
                            isSaved = convertReportService.SaveInvData(_invpic);
                        }
                    }

                    // Each photo needs its own server request, so connectivity and an account
                    // number are checked first. If either fails, the method returns false after
                    // the address, actions, property info and items are already saved, and rooms,
                    // inspection rows and SOC rows are not stored.
                    if (inventoryDownloadBase.InvPhotos.Count() > 0)
                    {
                        if (!isInternetConnected(this))
                        {
                            DisplayInfoMessage(ResourceMessage.checkIntenet);
                            return false;
                        }
                        if (AccountNumber <= 0)
                        {
                            DisplayErrorMessage(ResourceMessage.CredeNotFound);
                            return false;

                        }
                        foreach (var item in inventoryDownloadBase.InvPhotos.ToList())
                        {
                            // Fetched by the server photo id and server InventoryId. A failed
                            // response skips that photo, and the loop moves on.
                            Response itemresponse2 = await addressAPI.GetPhotoByIdandInventoryId(item.Id, item.InventoryId);
                            if (itemresponse2.IsSucess)
                            {
                                // The response value is Base64 text. A non-string value becomes
                                // null, which makes FromBase64String throw and ends the save in
                                // the catch.
                                var list2 = itemresponse2.Value as string;
                                invphoto _img_invpic1 = new invphoto()
                                {
                                    InventoryID = inventoryId,
                                    item_id = item.ItemId,
                                    itemPhoto = Convert.FromBase64String(list2)
                                };
                                isSaved = convertReportService.SaveInvPhoto(_img_invpic1);
                            }
                        }
                    }

                    if (inventoryDownloadBase.InvRooms.Count() > 0)
                    {
                        foreach (var item in inventoryDownloadBase.InvRooms.ToList())
                        {
                            invrooms room = new invrooms()
                            {
                                InventoryID = inventoryId,
                                RoomLabel = item.RoomLabel,
                                RoomName = item.RoomName,
                                RoomOrder = item.RoomOrder
                            };
                            isSaved = convertReportService.SaveInvRooms(room);
                        }
                    }

                    if (inventoryDownloadBase.InspectionItemHeaders.Count() > 0)
                    {
                        foreach (var item in inventoryDownloadBase.InspectionItemHeaders.ToList())
                        {
                            // Inspection headers and items are keyed by ReportID rather than
                            // InventoryID, but use the same new local id.
                            TheInventoryManager.Domain.Local.InspectionItemHeader invrooms = new TheInventoryManager.Domain.Local.InspectionItemHeader()
                            {
                                ReportID = inventoryId,
                                FieldCount = item.FieldCount,
                                InspectionCategoryID = item.InspectionCategoryId,
                                InspectionCategoryName = item.InspectionCategoryName,
                                InspectionSectionPosition = item.InspectionSectionPosition,
                                ItemID = item.ItemId,
                                ItemName = item.ItemName,
                                ItemPosition = item.ItemPosition,
                                SubText = item.SubText,
                                TemplateTypeNumber = item.TemplateTypeNumber,
                            };
                            isSaved = convertReportService.SaveInspItemHeader(invrooms);
                        }
                    }

                    if (inventoryDownloadBase.InspectionItems.Count() > 0)
                    {
                        foreach (var item in inventoryDownloadBase.InspectionItems.ToList())
                        {
                            TheInventoryManager.Domain.Local.InspectionItem invrooms = new TheInventoryManager.Domain.Local.InspectionItem()
                            {
                                ReportID = inventoryId,
                                FieldAnswer = item.FieldAnswer,
                                FieldName = item.FieldName,
                                FieldType = item.FieldType,
                                ItemID = item.ItemId,
                                GuidanceNotes = item.GuidanceNotes
                            };
                            isSaved = convertReportService.SaveInspItem(invrooms);
                        }
                    }

                    if (inventoryDownloadBase.SOCDatas.Count() > 0)
                    {
                        foreach (var item in inventoryDownloadBase.SOCDatas.ToList())
                        {
                            socdata _socdata = new socdata()
                            {
                                InventoryID = inventoryId,
                                ItemPosition = item.ItemPosition,
                                SOCcomment = item.SOCComment,
                                SOCitem = item.SOCItem
                            };
                            isSaved = convertReportService.SaveSocData(_socdata);
                        }
                    }
                }
                else
                {
                    isSaved = false;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
            return isSaved;
        }

        private async void SearchReports_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Rows from SearchReportItemTemplate send their StackLayout, so this ListView
                // branch does not apply to them.
                var listView = sender as ListView;
                if (listView != null)
                {
                    listView.SelectedItem = null;
                }


                var sp = (StackLayout)sender;
                var g = sp.Parent as Grid;
                var f = g.Parent as Frame;
                // Pulses the row's Frame to 110% and back, taking 100 ms each way, before the menu
                // opens.
                await f.ScaleTo(1.1, 100, Easing.Linear);
                await f.ScaleTo(1, 100, Easing.Linear);

                // drpDatabase decides how the BindingContext is read: as server AddressData for
                // Online or as a local address otherwise. Both pass an empty layout string.
                if (drpDatabase.SelectedItem.ToString() == "Online")
                {
                    AddressData itemonline = sp.BindingContext as AddressData;
                    FillMenus(itemonline.InventoryId, itemonline.JobType, "", itemonline.displayReportId, itemonline.Exported, "Online", null, itemonline);
                }
                else
                {
                    address item = sp.BindingContext as address;
                    FillMenus(item.InventoryID, item.JobType, string.Empty, item.displayReportId, item.Exported, "Local", item, null);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
        private void NavigateTo(Page mPage)
        {
            try
            {
                // Replacing Detail with a new NavigationPage, rather than pushing, leaves the
                // previous page off the stack. The menu is then closed and its swipe gesture
                // enabled.
                Common.MasterPage.Detail = new NavigationPage(mPage);
                Common.MasterPage.IsGestureEnabled = true;
                Common.MasterPage.IsPresented = false;
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and no message is shown.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
        private void btnDatabase_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Reuses the action-sheet popup to offer Local and Online, titled with
                // selectDatabase.
                var page = new Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(new string[] { "Local", "Online" }, selectDatabase);
                PopupNavigation.PushAsync(page, true);
                page.isRefresh += (object se, EventArgs ev) =>
                {
                    var type = ((string)se);
                    // Keeps drpDatabase (read by search and row taps), serverType (read by
                    // selection and delete) and the label in step. Online also renames the
                    // show-all button to "Show Last 100", and any other text is ignored.
                    switch (type)
                    {
                        case "Online":
                            txtSearch.Focus();
                            btnShowAll.Text = "Show Last 100";
                            drpDatabase.SelectedItem = "Online";
                            lblDatabase.Text = "Online";
                            serverType = "Online";

                            break;
                        case "Local":
                            txtSearch.Focus();
                            btnShowAll.Text = "Show All";
                            drpDatabase.SelectedItem = "Local";
                            lblDatabase.Text = "Local";
                            serverType = "Local";

                            break;
                        default:
                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                DisplayErrorMessage(ex.Message);
            }
        }
    }
}
