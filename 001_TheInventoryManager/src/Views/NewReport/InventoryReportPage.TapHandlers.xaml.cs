/*
 * Handles taps on the report page: the main menu, add room, review, export, add items, section
 * navigation, item context actions, item check boxes and pull-to-refresh. Most actions open a page
 * or a popup. Popup results come back through the popup's isRefresh event, whose handler reloads
 * data with GetTemplateData or GetHeaderByCategoryName. The current section is shared state:
 * lblCategoryName.Text names it and itemPossition indexes it in categoryNames, and the handlers
 * that move between sections update both. Each handler's body is wrapped so that exceptions raised
 * while it runs are logged with FileManager.SaveLog and shown; popup callbacks run later, outside
 * those blocks.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport.Export;
using TheInventoryManager.Views.NewReport.MenuOptions;
using TheInventoryManager.Views.NewReport.MenuOptions.Certificate;
using TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages;
using TheInventoryManager.Views.NewReport.MenuOptions.PortableAppliance;
using TheInventoryManager.Views.NewReport.OpenTemplate;
using TheInventoryManager.Views.NewReport.Room;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Menu;
using TheInventoryManager.Views.Popup.NewTemplate;
using Xamarin.Forms;
using static SQLite.SQLite3;
using InspectionItemHeader = TheInventoryManager.Domain.Local.InspectionItemHeader;

namespace TheInventoryManager.Views.NewReport
{
    public partial class InventoryReportPage : ContentPage
    {
        #region Menu
        /// <summary>
        /// Builds the menu for the current report type, drops entries that do not apply, shows it
        /// in MenuPopupPage and acts on the chosen entry when the popup raises isRefresh.
        /// </summary>
        private void grdMenu_Tapped(Object sender, EventArgs e)
        {
            try
            {
                // Disabled while the menu is built. The finally block turns it back on as soon as
                // the popup has been pushed, without waiting for a choice.
                grdMenu.IsEnabled = false;

                // Inventory and Mid Term share one list, and Inspection and Legionella Risk
                // Assessment get section editing entries. Any other type falls to the last list,
                // which adds Key Exchange and Schedule of Condition.
                if (reportType == "Inventory" || reportType == "Mid Term")
                {
                    menuItems = new List<string> { "Property Details", "Certificates", "Smoke/CO Alarms", "Meters", "Fitness for Human Habitation", "HHSRS Checklist", "Room Order", "Fixflo Issues", "Portable Appliance List", "Close Report" };
                }
                else if (reportType == "Inspection" || reportType == "Legionella Risk Assessment")
                {
                    // Once a report is exported, only viewing entries stay; section rename, copy,
                    // delete and ordering are left out.
                    if (!isExported)
                    {
                        if (reportType == "Inspection")
                        {
                            menuItems = new List<string> { "Property Details", "Certificates", "Smoke/CO Alarms", "Fitness for Human Habitation", "HHSRS Checklist", "Rename Current Section", "Copy Current Section", "Delete Current Section", "Section Order", "Item Order", "Fixflo Issues", "Close Report" };
                        }
                        else
                        {
                            menuItems = new List<string> { "Property Details", "Certificates", "Smoke/CO Alarms", "Fitness for Human Habitation", "HHSRS Checklist", "Rename Current Section", "Copy Current Section", "Delete Current Section", "Section Order", "Item Order", "Fixflo Issues", "Close Report" };
                        }

                    }
                    else
                    {
                        menuItems = new List<string> { "Property Details", "Certificates", "Smoke/CO Alarms", "Fitness for Human Habitation", "HHSRS Checklist", "Close Report" };
                    }
                }
                else
                {
                    menuItems = new List<string> { "Property Details", "Certificates", "Smoke/CO Alarms", "Meters" , "Key Exchange", "Schedule of Condition", "Fitness for Human Habitation", "HHSRS Checklist", "Room Order", "Fixflo Issues", "Portable Appliance List", "Close Report" };
                }

                // The Portable Appliance List entry is removed when the inventory has no appliance
                // data. Calling Remove on a list without that entry, as for inspections, just
                // returns false.
                var portableApplianceInventoryData = reportService.GetInvDataForPortableAppliance(inventoryId);
                if (portableApplianceInventoryData.Count == 0)
                {
                    menuItems.Remove("Portable Appliance List");
                }

                // Get Category ID From inspectionItemHeader Table (For Open Review)
                int categoryId = categoryNames.Where(x => x.InspectionCategoryName == lblCategoryName.Text).Select(x => x.InspectionCategoryID).FirstOrDefault();

                // Fixflo Issues is dropped when the setting read by GetFixFlo_Setting is off.
                if (!GetFixFlo_Setting())
                {
                    menuItems.Remove("Fixflo Issues");
                }
                // The popup title uses the address's ReportTitle and falls back to the report type
                // when the address is null or the title is empty.
                var title = string.Empty;
                if (mAddress != null)
                {
                    if (!string.IsNullOrEmpty(mAddress.ReportTitle))
                    {
                        title = mAddress.ReportTitle;
                    }
                    else
                    {
                        title = reportType;
                    }
                }
                else
                {
                    title = reportType;
                }
                MenuPopupPage objMenuPopup = new MenuPopupPage(title, menuItems.ToArray());
                PopupNavigation.PushAsync(objMenuPopup);

                // Subscribed after the push. The sender carries the chosen entry text, and
                // anything that is not a string matches no case.
                objMenuPopup.isRefresh += async (se, ev) =>
                {

                    var result = se as string;
                    switch (result)
                    {
                        case "Property Details":
                            // For an exported report the not-edited notice is shown, and the
                            // details page still opens, receiving isExported.
                            if (isExported)
                            {
                                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);                                
                            }

                            await Common.MasterPage.Detail.Navigation.PushAsync(new AddNewReportPage(reportType, type, accountNo, inventoryId, isExported));
                            break;

                        case "Certificates":
                            CertificatePage objCertificatePage = new CertificatePage(inventoryId, isExported);
                            Navigation.PushAsync(objCertificatePage);
                            break;
                        case "Smoke/CO Alarms":
                            CheckAndOpenAlarmView();
                            break;
                        case "Meters":
                            MeterePage meterePage = new MeterePage(inventoryId, isExported);
                            Navigation.PushAsync(meterePage);
                            break;
                        case "Room Order":
                            // Room reordering is refused for exported reports.
                            if (!isExported)
                            {
                                Navigation.PushAsync(new RoomOrderPage(inventoryId));
                            }
                            else
                            {
                                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                            }
                            break;
                        case "Close Report":
                            NavigateTo(new Dashboard.DashboardPage(accountNo));
                            break;
                        case "Rename Current Section":

                            // categoryId comes from matching the section label against
                            // categoryNames. FirstOrDefault yields 0 when nothing matches, and 0
                            // is treated as no section.
                            if (categoryId > 0)
                            {
                                RenameCurrentSectionPopupPage renameSectionPopupPage = new RenameCurrentSectionPopupPage(inventoryId, lblCategoryName.Text, categoryId);
                                PopupNavigation.PushAsync(renameSectionPopupPage);
                                renameSectionPopupPage.isRefresh += (s1, e1) =>
                                {
                                    // After a rename, the template data for the inventory is
                                    // reloaded.
                                    GetTemplateData(inventoryId);
                                };
                            }
                            else
                            {
                                Common.DisplayErrorMessage(ResourceMessage.noSection);
                            }
                            break;
                        case "Copy Current Section":                            
                            if (categoryId > 0)
                            {
                                CopyCurrentSectionPopupPage copyCurrentSectionPopupPage = new CopyCurrentSectionPopupPage(inventoryId, lblCategoryName.Text);
                                PopupNavigation.PushAsync(copyCurrentSectionPopupPage);
                                copyCurrentSectionPopupPage.isRefresh += (s1, e1) =>
                                {
                                    // Re-reads all headers and points itemPossition at the last
                                    // index before reloading: with 6 headers after the copy, it
                                    // becomes 5.
                                    var inspectionItemHeader = reportService.GetAllInspItemHeader(inventoryId);
                                    itemPossition = inspectionItemHeader.Count()-1;
                                    GetTemplateData(inventoryId);
                                };
                            }
                            else
                            {
                                Common.DisplayErrorMessage(ResourceMessage.noSection);
                            }
                            break;
                        case "Delete Current Section":
                            if (categoryId > 0)
                            {

                                string confirmMsg = ResourceMessage.deleteCurrSection + lblCategoryName.Text;
                                DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(confirmMsg, ResourceMessage.deleteSection);
                                PopupNavigation.PushAsync(deleteConfirmationPopupPage);

                                // The popup sends its answer as the sender, and only a value that
                                // converts to true deletes anything.
                                deleteConfirmationPopupPage.isRefresh += (sen, eve) =>
                                {
                                    if (Convert.ToBoolean(sen))
                                    {
                                        // Every header of the current section is fetched by name.
                                        // For each one, its items, header row, draft media and
                                        // photos are then deleted by ItemID, in that order.
                                        List<InspectionItemHeader> lstInspectionItemHeader = sectionItemService.GetInspItemHeader(inventoryId, lblCategoryName.Text);

                                        if (lstInspectionItemHeader.Count() > 0)
                                        {
                                            foreach (InspectionItemHeader itemHeader in lstInspectionItemHeader)
                                            {
                                                sectionItemService.DeleteInspItemByItemId(inventoryId, itemHeader.ItemID);
                                                sectionItemService.DeleteInspItemHeaderByItemId(inventoryId, itemHeader.ItemID);
                                                sectionItemService.DeleteDraftMedia(inventoryId, itemHeader.ItemID);
                                                sectionItemService.DeleteInspInvPhoto(inventoryId, itemHeader.ItemID);
                                            }
                                            Common.DisplaySuccessMessage(lblCategoryName.Text + ResourceMessage.deleteSMS);
                                            // Steps back one section so the index stays inside the
                                            // shorter list, but never goes below 0. When no
                                            // headers are found, nothing is deleted and the
                                            // position is kept.
                                            if (itemPossition != 0)
                                            {
                                                itemPossition--;
                                            }
                                            GetTemplateData(inventoryId);
                                        }
                                    }
                                };
                            }
                            else
                            {
                                Common.DisplayErrorMessage(ResourceMessage.noSection);
                            }
                            break;
                        case "Section Order":
                            // Section Order needs no current section and is not checked against
                            // isExported here.
                            Navigation.PushAsync(new SectionOrderPage(inventoryId));
                            break;
                        case "Item Order":
                            if (categoryId > 0)
                            {
                                // Item ordering works on the current section, passing its name as
                                // shown in the label.
                                Navigation.PushAsync(new ItemOrderPage(inventoryId, lblCategoryName.Text));
                            }
                            else
                            {
                                Common.DisplayErrorMessage(ResourceMessage.noSection);
                            }
                            break;
                        case "Key Exchange":
                            Navigation.PushAsync(new KeyExchangePage(inventoryId, isExported));
                             break;
                        case "Schedule of Condition":
                            SOCPage sOCPage = new SOCPage(inventoryId, isExported);
                            Navigation.PushAsync(sOCPage);
                            break;
                        case "Fitness for Human Habitation":
                            await Navigation.PushAsync(new FhhPage(inventoryId, isExported));
                            break;
                        case "HHSRS Checklist":
                            await Navigation.PushAsync(new HHSRSChecklistPage(inventoryId, isExported));
                            break;
                        case "Video":
                            takeVideo();
                            break;
                        case "Fixflo Issues":
                            await Navigation.PushAsync(new IssueDraftListPage(inventoryId));
                            break;
                        case "Portable Appliance List":
                            await Navigation.PushAsync(new PortableAppliancePage(inventoryId, isExported, type, reportLayout, accountNo));
                            break;
                        default:
                            break;
                    }

                };

            }
            catch (Exception ex)
            {
                // Logs the full exception text after a newline and an [Error] marker, then shows
                // only the message to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                grdMenu.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the existing alarms page when the inventory already has a Smoke Alarm or CM Alarm
        /// section; otherwise it opens the page for entering new alarms.
        /// </summary>
        public void CheckAndOpenAlarmView()
        {
            try
            {
                List<invdata> invDataList = alarmsService.GetAlarmsOnInventoryId(inventoryId);
                // Contains is a case-sensitive substring test, so a section named "Kitchen Smoke
                // Alarm 2" counts.
                if (invDataList != null && invDataList.Count > 0 && invDataList.Any(x => x.SectionName.Contains("Smoke Alarm") || x.SectionName.Contains("CM Alarm")))
                {
                    Navigation.PushAsync(new SmokeCoAlarmsPage(inventoryId, isExported));
                }
                else
                {
                    Navigation.PushAsync(new NewSmokeCoAlarmsPage(inventoryId, isExported));
                }
            }
            catch (Exception)
            {
                // Rethrows to the caller. From the menu, that caller is the async isRefresh
                // lambda, which runs outside grdMenu_Tapped's catch.
                throw;
            }
        }
        #endregion Menu

        #region Add Room Add-Item Review
        /// <summary>
        /// Opens AddRoomPage for editable reports; exported reports only get the not-edited notice.
        /// </summary>
        private void grdAddRoom_Tapped(Object sender, EventArgs e)
		{
			try
			{
                // The button stays disabled after this handler returns; nothing here turns it back
                // on.
                grdAddRoom.IsEnabled = false;

                if (!isExported)
                {
                    Navigation.PushAsync(new AddRoomPage(inventoryId));
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Inspection-style reports go to InspectionReviewPage. Other reports need at least one
		/// room before ReviewPage opens.
		/// </summary>
		private async void grdReview_Tapped(Object sender, EventArgs e)
		{
            try
            {
                grdReview.IsEnabled = false;

                if (reportType == "Legionella Risk Assessment" || reportType == "Inspection")
                {
                    Navigation.PushAsync(new InspectionReviewPage(inventoryId, type, reportLayout));
                }
                else
                {
                    if (invRooms.Count() == 0)
                    {
                        Common.DisplayInfoMessage(ResourceMessage.atleastOneRoom);
                        // Re-enabled only on this early return, since no page is opened.
                        grdReview.IsEnabled = true;
                        return;
                    }
                    else
                    {
                        // Pushed on the master page's detail navigation, not on this page's own
                        // stack.
                        await Common.MasterPage.Detail.Navigation.PushAsync(new ReviewPage(inventoryId, string.Empty, isExported, type, reportLayout, accountNo));
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
		}

        

        /// <summary>
        /// Starts export for a report not yet exported, passing the recorded video bytes, extension
        /// and path in an UploadVideo bundle.
        /// </summary>
        private void grdExport_Tapped(Object sender, EventArgs e)
        {
            try
            {
                grdExport.IsEnabled = false;

                if (isExported == false)
                {
                    var videoUploadData = new UploadVideo()
                    {
                        VideoBytes = videoBytes,
                        FileExtension = fileExtension,
                        InventoryId = inventoryId,
                        FilePath = filePath,
                    };

                    // Windows gets NewExportPage on the master page's detail stack; other
                    // platforms get ExportTabbedPage on this page's stack.
                    if (Device.OS == TargetPlatform.Windows)
                    {
                        Common.MasterPage.Detail.Navigation.PushAsync(new NewExportPage(inventoryId, reportType, accountNo, videoUploadData));
                    }
                    else
                    {
                        Navigation.PushAsync(new ExportTabbedPage(inventoryId, reportType, accountNo, videoUploadData));
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the add-item popup for the current section of an editable report, and reloads that
        /// section's headers when the popup reports back.
        /// </summary>
        private void grdAddItems_Tapped(Object sender, EventArgs e)
        {
            try
            {
                grdAddItems.IsEnabled = false;

                if (!isExported)
                {
                    // The label is matched here trimmed and ignoring case, while the other
                    // handlers compare it exactly.
                    var categoryModel = categoryNames.Where(x => x.InspectionCategoryName.ToLower() == lblCategoryName.Text.Trim().ToLower()).FirstOrDefault();

                    if (categoryModel != null)
                    {

                        // Item ID 0 is passed here, while the Rename action in
                        // btnOpenContext_Tapped passes an existing ItemID to the same popup.
                        AddItemPagePopup objAddItemPagePopup = new AddItemPagePopup(inventoryId, categoryModel.InspectionCategoryID, lblCategoryName.Text, 0);
                        PopupNavigation.PushAsync(objAddItemPagePopup, true);

                        objAddItemPagePopup.isRefresh += (s1, e1) =>
                        {
                            GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                        };
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.noSection);
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                grdAddItems.IsEnabled = true;
            }
        }

        #endregion Add Room Add-Item Review

        #region Inspection and Legal
        /// <summary>
        /// Lets the user jump to any section by name, then updates the label, the shown headers and
        /// itemPossition together.
        /// </summary>
        private void btnSelectCategory_Tapped(Object sender, EventArgs e)
        {
            try
            {                
                RoomOptionMenuPopupPage objRoomOptionMenuPopupPage = new RoomOptionMenuPopupPage(categoryNames.Select(x => x.InspectionCategoryName).ToArray(), ResourceMessage.selectSection);
                PopupNavigation.PushAsync(objRoomOptionMenuPopupPage, true);

                objRoomOptionMenuPopupPage.isRefresh += (se, ev) =>
                {
                    var sectionName = se as string;

                    if(sectionName != null)
                    {
                        // Choosing Cancel keeps the current label, but the headers are still
                        // reloaded and the index recomputed.
                        lblCategoryName.Text = sectionName == "Cancel" ? lblCategoryName.Text : sectionName;
                        GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                        // FindIndex gives -1 when the label matches no category name, and btnNext
                        // would then move to index 0.
                        itemPossition = categoryNames.FindIndex(a => a.InspectionCategoryName == lblCategoryName.Text);
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves to the next section, stopping at the last. At the last of 3 categories, index 3 is
        /// pulled back to 2 and nothing reloads.
        /// </summary>
        private async void btnNext_Clicked(Object sender, EventArgs e)
        {
            try
            {
                itemPossition = itemPossition + 1;

                if (itemPossition > categoryNames.Count() - 1)
                {
                    itemPossition = categoryNames.Count() - 1;
                }
                else
                {
                    // Jumps the label 100 units left at once, then slides it back over 100 ms
                    // before the text changes.
                    await lblCategoryName.TranslateTo(-100, 0, 0, Easing.Linear);
                    await lblCategoryName.TranslateTo(0, 0, 100, Easing.SinInOut);
                    lblCategoryName.Text = categoryNames[itemPossition].InspectionCategoryName.ToString();
                    GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves to the previous section. Stepping below index 0 resets it to 0, with no animation
        /// or reload.
        /// </summary>
        private async void btnPrev_Clicked(Object sender, EventArgs e)
        {
            try
            {
                itemPossition = itemPossition - 1;
                if (itemPossition >= 0)
                {
                    await lblCategoryName.TranslateTo(100, 0, 0, Easing.Linear);
                    await lblCategoryName.TranslateTo(0, 0, 100, Easing.SinInOut);
                    lblCategoryName.Text = categoryNames[itemPossition].InspectionCategoryName.ToString();
                    GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                }
                else
                {
                    itemPossition = 0;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion Inspection and Legal

        #region RoomItemTapped
        /// <summary>
        /// Shows the per-room option popup for the tapped room.
        /// </summary>
        private void flvRooms_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem keeps the tapped row from staying highlighted.
                var control = ((sender as ListView));
                if (control != null)
                {
                    control.SelectedItem = null;
                }

                // The tapped item is expected to be an invrooms. RoomLabel is read from it below,
                // so any other item type raises an exception that the catch logs.
                invrooms invRooms = e.Item as invrooms;

                RoomOptionMenuPopupPage objRoomOptionMenuPopupPage = new RoomOptionMenuPopupPage(new string[] { "Add Items", "Copy Room", "Delete Room", "Rename Room", "Review" }, ResourceMessage.roomOption + invRooms.RoomLabel);                
                PopupNavigation.PushAsync(objRoomOptionMenuPopupPage, true);
                // The room options are handled by GetRoomMenuHandler (InventoryReportPage.RoomMenuHandlers).
                objRoomOptionMenuPopupPage.isRefresh += GetRoomMenuHandler(invRooms);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only clears the selection; header actions are reached through btnOpenContext_Tapped and
        /// btnCkhImage_Tapped.
        /// </summary>
        private void flvHeaderItems_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var control = ((sender as ListView));
                if (control != null)
                {
                    control.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Offers Open, Rename and Delete for one item header, taken from the tapped StackLayout's
        /// BindingContext.
        /// </summary>
        private async void btnOpenContext_Tapped(object sender, EventArgs e)
        {
            try
            {
                var control = (StackLayout)sender;
                var insItemHeader = control.BindingContext as InspectionItemHeader;

                // A quick pulse to 1.1 scale and back, 100 ms each way, acknowledges the tap
                // before the popup appears.
                await control.ScaleTo(1.1, 100, Easing.Linear);
                await control.ScaleTo(1.0, 100, Easing.Linear);

                // Resolved before the popup opens, so every action uses the section shown at tap
                // time. It is 0 when the label matches no category.
                int categoryId = categoryNames.Where(x => x.InspectionCategoryName == lblCategoryName.Text).Select(x => x.InspectionCategoryID).FirstOrDefault();                

                RoomOptionMenuPopupPage objRoomOptionMenuPopupPage = new RoomOptionMenuPopupPage(new string[] { "Open", "Rename", "Delete" }, ResourceMessage.selectOption);
                await PopupNavigation.PushAsync(objRoomOptionMenuPopupPage, true);

                // The result strings are compared with the Constants values for the three entries.
                objRoomOptionMenuPopupPage.isRefresh += (se, ev) =>
                {
                    var result = se as string;
                    if (result != null)
                    {
                        switch (result)
                        {
                            case Constants.OPEN:
                                Navigation.PushAsync(new EditItemTemplatePage(inventoryId, insItemHeader.ItemID, insItemHeader.ItemName, categoryId, isExported, insItemHeader.TemplateTypeNumber, lblCategoryName.Text, insItemHeader.SubText));
                                break;
                            case Constants.RENAME:
                                AddItemPagePopup objRenameSectionItemPopupPage = new AddItemPagePopup(inventoryId, categoryId, lblCategoryName.Text, insItemHeader.ItemID);
                                PopupNavigation.PushAsync(objRenameSectionItemPopupPage, true);
                                // After renaming, both the template data and the current section's
                                // header list are reloaded.
                                objRenameSectionItemPopupPage.isRefresh += (s1, e1) =>
                                {
                                    GetTemplateData(inventoryId);
                                    GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                                };
                                break;
                            case Constants.DELETE:
                                DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage("Do you really want to delete this section?", ResourceMessage.deleteSection);
                                PopupNavigation.PushAsync(deleteConfirmationPopupPage);

                                // Deletes only this header's ItemID (items, header row, draft
                                // media and photos), then reloads.
                                deleteConfirmationPopupPage.isRefresh += (s1, e1) =>
                                {
                                    if (Convert.ToBoolean(s1))
                                    {
                                        sectionItemService.DeleteInspItemByItemId(inventoryId, insItemHeader.ItemID);
                                        sectionItemService.DeleteInspItemHeaderByItemId(inventoryId, insItemHeader.ItemID);
                                        sectionItemService.DeleteDraftMedia(inventoryId, insItemHeader.ItemID);
                                        sectionItemService.DeleteInspInvPhoto(inventoryId, insItemHeader.ItemID);
                                        Common.DisplaySuccessMessage(ResourceMessage.deleteSection + ResourceMessage.deleteSMS);
                                        GetTemplateData(inventoryId);
                                        GetHeaderByCategoryName(inventoryId, lblCategoryName.Text);
                                    }
                                };
                                break;
                            default:
                                break;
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

        /// <summary>
        /// Toggles the tapped check box image, copies the new state onto the matching header and
        /// opens that item's edit page.
        /// </summary>
        private void btnCkhImage_Tapped(object sender, EventArgs e)
        {
            try
            {
                var control = (Image)sender;
                var insItemHeader = control.BindingContext as InspectionItemHeader;

                string checkImage = "icon_CheckSquare.png";
                string unCheckImage = "icon_UnCheckSquare.png";
                // The image source's text form carries a "File: " prefix, which is removed so it
                // can be compared with the bare file name.
                string currentImage = control.Source.ToString().Replace("File: ", "");

                bool isSelectCheckBox = false;
                if (currentImage == checkImage)
                {
                    control.Source = unCheckImage;
                    isSelectCheckBox = false;
                }
                else
                {
                    control.Source = checkImage;
                    isSelectCheckBox = true;
                }

                // Every header with the same InspectionItemHeaderID gets the new selection and a
                // check image recomputed by CheckChangeImage.
                foreach (InspectionItemHeader itemHeader in inspectionItemHeaders)
                {
                    if (itemHeader.InspectionItemHeaderID == insItemHeader.InspectionItemHeaderID)
                    {
                        itemHeader._IsSelect = isSelectCheckBox;
                        itemHeader._CheckImage = itemHeader.CheckChangeImage();
                    }
                }

                int categoryId = categoryNames.Where(x => x.InspectionCategoryName == lblCategoryName.Text).Select(x => x.InspectionCategoryID).FirstOrDefault();

                // The edit page opens on every tap, whether the box was just checked or cleared.
                Navigation.PushAsync(new EditItemTemplatePage(inventoryId, insItemHeader.ItemID, insItemHeader.ItemName, categoryId, isExported, insItemHeader.TemplateTypeNumber, lblCategoryName.Text, insItemHeader.SubText));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion RoomItemTapped

        # region PullToRefresh
        /// <summary>
        /// Pull-to-refresh reloads the page by calling OnAppearing directly, then ends the refresh
        /// indicator.
        /// </summary>
        private void FlvRooms_Refreshing(object sender, EventArgs e)
        {
            try
            {
                flvRooms.IsRefreshing = true;
                OnAppearing();
                flvRooms.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion PullToRefresh
    }
}
