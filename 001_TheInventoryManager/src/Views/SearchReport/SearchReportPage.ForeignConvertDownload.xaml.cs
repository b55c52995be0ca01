/*
 * Handles three actions on rows of the search results list: deleting the checked reports after a
 * confirmation popup, opening a tapped report in the editor that matches its layout and job type,
 * and downloading a tapped report through a progress popup. Rows are address objects taken from
 * mAddresses or from the tapped image's BindingContext. The methods share the page's pickers
 * (drpOption for the search type, drpDatabase for the source) and static values on Common
 * (InventoryId, AccountNumber, IsDualJob, ReportType). defaultSettings must run before any handler
 * that reads drpDatabase.SelectedItem, because it is what fills and selects that picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Views.NavigationPage;
using TheInventoryManager.Views.NewTemplate;
using TheInventoryManager.Domain.ServerResponse;
using TheInventoryManager.Views.PropertyEditOptions;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.ProgressPopup;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Local.ShareReport;
using TheInventoryManager.Implementations.Constant;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TheInventoryManager.Exceptions.LocalException;
using TheInventoryManager.Exceptions.LocalException.Login;
using TheInventoryManager.Exceptions.LocalException.DownloadReport;
using TheInventoryManager.Views.SendReport;
using TheInventoryManager.Services.Status;
using TheInventoryManager.Services.ReportEditOption;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using SkiaSharp.Views.Forms;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Constants;
using Xamarin.Essentials;
using TheInventoryManager.Domain.Server.PestInspectionModels;
using TheInventoryManager.Domain.Server.PestInspectionModels.RODSpecificModel;
using TheInventoryManager.Extention;
using TheInventoryManager.Views.NewTemplate.ClientInfo;
using TheInventoryManager.Views.NewTemplate.Docucare;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.NewTemplate;

namespace TheInventoryManager.Views.SearchReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchReportPage : ContentPage
    {
        public SearchReportPage()
        {
            // Builds the XAML-declared controls (drpOption, drpDatabase, txtSearch, loading and
            // others) that every method below reads, so it must run before any of them.
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// Only shows the popup and attaches a handler; the deletion runs later inside isRefresh. A
        /// caller awaiting this method therefore returns before any report is deleted.
        /// </summary>
        async Task DeleteConfirmationPopup()
        {
            bool isDeleted = false;
            var confirmationPopup = new DeleteConfirmationPopupPage(ResourceMessage.confirmation, ResourceMessage.dltMessage);
            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(confirmationPopup, false);
            confirmationPopup.isRefresh += async (s1, e1) =>
            {
                // The popup passes the user's answer as the sender; anything that does not convert
                // to true, including a null sender, leaves the list untouched.
                if (Convert.ToBoolean(s1))
                {
                    loading.IsVisible = true;
                    // The loading overlay is shown at least one second, and stays up through every
                    // delete call until the reload below is started.
                    await Task.Delay(1000);
                    // Both lists apply the same IsSelect filter in the same order, so index i
                    // pairs an ID with its job type. For example, checked rows (5, "Inspection")
                    // and (9, "Survey") give InventoryId [5, 9] and JabType ["Inspection",
                    // "Survey"].
                    List<int> InventoryId = mAddresses.Where(x => x.IsSelect).Select(x => x.InventoryID).ToList();
                    List<string> JabType = mAddresses.Where(x => x.IsSelect).Select(x => x.JobType).ToList();
                    for (int i = 0; i < InventoryId.Count; i++)
                    {
                        if (JabType[i] != "Legionella Risk Assessment" || JabType[i] != "Inspection")
                        {
                            isDeleted = await SearchReportService.DeleteReportById(InventoryId[i]);
                        }
                        else
                        {
                            isDeleted = await SearchReportService.DeleteReportById(InventoryId[i]);
                        }
                    }
                    Common.DisplaySuccessMessage(ResourceMessage.rcdDeleted, 2);
                    // After deleting, the local list is replaced and the search is rerun with the
                    // current picker and text values, so removed rows do not linger.
                    mAddresses = new List<TheInventoryManager.Domain.Local.address>();
                    // Maps the displayed option text back to its key in SearchTypes; if no value
                    // matches, FirstOrDefault yields the key type's default.
                    var search = SearchTypes.Where(x => x.Value == drpOption.SelectedItem.ToString()).Select(x => x.Key).FirstOrDefault();
                    GetSearchReportsByType(drpDatabase.SelectedItem.ToString(), search, txtSearch.Text, Common.AccountNumber);
                    // No row is checked after the reload, so the delete button is hidden and the
                    // check-all icon goes back to unchecked.
                    btnDelete.IsVisible = false;
                    imgChkAll.Source = "icon_UnChecked_White.png";
                    loading.IsVisible = false;
                }
            };
        }

        /// <summary>
        /// Resets the search form to its initial state: no search type chosen, empty text, no "no
        /// records" message, and an empty results list.
        /// </summary>
        void defaultSettings()
        {
            // The source and selection are cleared before the option values are assigned, and
            // SelectedIndex is set to -1 again afterwards, so the picker shows no choice with the
            // new list.
            drpOption.ItemsSource = null;
            drpOption.SelectedItem = null;
            drpOption.SelectedIndex = -1;
            drpOption.ItemsSource = SearchTypes.Select(x => x.Value).ToList();
            drpOption.SelectedIndex = -1;
            txtSearch.Text = null;
            slNoRecords.IsVisible = false;
            mAddresses = new List<TheInventoryManager.Domain.Local.address>();
            // Only users at level 0 see the database picker; for everyone else it is hidden but
            // still filled and set to "All" below, which keeps drpDatabase.SelectedItem non-null
            // for the handlers that read it.
            if (Common.UserLevel == 0)
            {
                frmDabaseOption.IsVisible = true;
            }
            else
            {
                frmDabaseOption.IsVisible = false;
            }
            drpDatabase.ItemsSource = new List<string> { "All", "Field" };
            drpDatabase.SelectedIndex = 0;
            // Binds the list view to the new empty list, so results from an earlier search
            // disappear.
            flvSearchReports.ItemsSource = mAddresses;
        }

        /// <summary>
        /// Opens or converts the tapped report. When the row's Status is set, the user first
        /// confirms overwriting; then either the layout-based routing below runs, or, for the Field
        /// database with a layout, the report is fetched from the server and its document status
        /// decides the next page. When Status is not set, exported reports go to a details or
        /// confirmation page and the others take the layout-based routing.
        /// </summary>
        async void ConvertReport_Tapped(object se, EventArgs ev)
        {
            var mConvertReport = se as Image;
            var mAddress = mConvertReport.BindingContext as address;
            int InventoryId = mAddress.InventoryID;
            bool Status = mAddress.Status;
            bool Exported = mAddress.Exported;
            // Stored before any branch because GetMultifamilyInspectionById, SearchReport and the
            // SharedService lookups below are given Common.InventoryId.
            Common.InventoryId = mAddress.InventoryID;

            // Starts as the row's Layout; later branches may replace it with the server's layout
            // type or with the row's DrawingLayout.
            string layout = mAddress.Layout;

            if (mAddress.Status)
            {
                var mPopupPage = new ConvertReportConfirmPopupPage($"{ResourceMessage.cnvFileExist}");
                await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(mPopupPage, true);
                // Waits for the user's answer. Both following branches require true, so declining
                // ends the handler with no navigation.
                var isOverWrite = await mPopupPage.IsOverWrite;

                #region Document Convert
                // string.Format turns a null Layout into an empty string. With drpDatabase on
                // "All" this branch is taken whatever the layout; with Field it is taken only when
                // Layout is blank, otherwise the download branch below runs.
                if (drpDatabase.SelectedItem.ToString() != TheInventoryManager.Resource.ResourceMessage.Field || string.IsNullOrWhiteSpace(string.Format($"{mAddress.Layout}")))
                {
                    if (isOverWrite == true)
                    {
                        if (mAddress.DrawingLayout == DocumentConstants.MultifamilyInspection)
                        {
                            //multi-family inspection
                            GetMultifamilyInspectionById(Common.InventoryId);
                        }
                        else if (mAddress.DrawingLayout == DocumentConstants.PestInspection)
                        {
                            SearchReport(Common.InventoryId);
                        }
                        else if ((mAddress.Layout == DocumentConstants.REILayout) || (mAddress.DrawingLayout == DocumentConstants.REILayout))
                        {
                            // Task.Run with Wait blocks the handler until the server's layout type
                            // is assigned, so layout is set before the editor page is built.
                            Task task = Task.Run(async () => layout = await SharedService.GetLayoutType(Common.InventoryId));
                            task.Wait();

                            await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                        }
                        else
                        {
                            // The ?? guards Contains against a null Layout. Layouts containing
                            // "P", plus the two named ones, take the server layout type, and a
                            // non-blank DrawingLayout overrides it. For example, Layout "P2" with
                            // no DrawingLayout opens with the server value, while a DrawingLayout
                            // "X" opens with "X".
                            if ((mAddress.Layout ?? string.Empty).Contains("P") || mAddress.Layout == "Empty Pool Drain" || mAddress.Layout == "Crawl Space Encapsulation")
                            {
                                Task task = Task.Run(async () => layout = await SharedService.GetLayoutType(Common.InventoryId));
                                task.Wait();

                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    layout = mAddress.DrawingLayout;
                            }

                            // Dual jobs with report type "G" or "C" open the WDO report list. The
                            // only difference between the two calls is the layout passed: the
                            // local variable when DrawingLayout is set, otherwise the row's Layout
                            // with null turned into an empty string.
                            if (Common.IsDualJob == true && Common.ReportType == "G")
                            {
                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                else
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, string.Format($"{mAddress.Layout}"), 0, Status));
                            }
                            else if (Common.IsDualJob == true && Common.ReportType == "C")
                            {
                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                else
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, string.Format($"{mAddress.Layout}"), 0, Status));
                            }
                            else
                            {
                                // Non-dual jobs always look up the server layout type, and
                                // DrawingLayout still wins when present.
                                Task task = Task.Run(async () => layout = await SharedService.GetLayoutType(Common.InventoryId));
                                task.Wait();

                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    layout = mAddress.DrawingLayout;
                                await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                            }

                        }
                    }

                }
                #endregion
                else if (isOverWrite == true)
                {
                    // Field database with a layout: an exported report goes straight to the
                    // conversion confirmation page without downloading anything.
                    if (Exported == true)
                    {
                        await Navigation.PushAsync(new ConvertConfirmationPage(InventoryId));
                    }
                    else
                    {
                        searchReport_data = new SearchReport_data();
                        // Downloads the report for this account. A null response or one with
                        // InventoryId 0 shows the failure message with argument 10 and stops.
                        var response = await searchReport_data.SearchReportById(Common.InventoryId, Common.AccountNumber);

                        if ((response == null) || (response.InventoryId == 0))
                        {
                            TheInventoryManager.Utility.Common.DisplayFailureMessage(ResourceMessage.rptDwnFail, 10);
                            return;
                        }
                        // A failed login ends the handler quietly, with no message.
                        if (response.Error != null && response.Error.Message == "Login Failed")
                        {
                            return;
                        }

                        string Json = response.Json;

                        // The server can return one of three resource strings in place of report
                        // JSON. Each is treated as a download failure and stops the conversion.
                        if (Json == ResourceMessage.SQLError)
                        {
                            TheInventoryManager.Utility.Common.DisplayFailureMessage(ResourceMessage.rptDwnFail, 2);
                            return;
                        }

                        if (Json == ResourceMessage.Exception)
                        {
                            TheInventoryManager.Utility.Common.DisplayFailureMessage(ResourceMessage.rptDwnFail, 2);
                            return;
                        }
                        if (Json == ResourceMessage.Error)
                        {
                            TheInventoryManager.Utility.Common.DisplayFailureMessage(ResourceMessage.rptDwnFail, 2);
                            return;
                        }
                        var inventoryId = Common.InventoryId;
                        var accountNo = Common.AccountNumber;
                        TheInventoryManager.Views.SearchReport.SearchReportPage.Commonsearchreport_data obj_commonsearchreport_data = (TheInventoryManager.Views.SearchReport.SearchReportPage.Commonsearchreport_data)JsonConvert.DeserializeObject(Json, typeof(TheInventoryManager.Views.SearchReport.SearchReportPage.Commonsearchreport_data));
                        // Document-signing status decides the next page. A status with an error
                        // falls through without navigating.
                        DocucareStatus status = await SharedService.GetDocucareStatus(inventoryId, accountNo);
                        if (status?.Error != null)
                        {
                            // Document conversion should work offline, so skipped page redirection for invalid login.
                        }
                        else
                        {
                            // Not-applicable status opens the editor only if the template JSON is
                            // not one of the three failure strings and the signature-status lookup
                            // returns no error. The Signed branch below takes the same steps.
                            if (status?.Id == (int)DocucareStatusTypes.NotApplicable)
                            {
                                var docTemplateJson = SharedService.GetDocTemplatesByInventoryId(status.RefTypeId, status.RefId);
                                if (docTemplateJson == ResourceMessage.SQLError || docTemplateJson == ResourceMessage.Exception || docTemplateJson == ResourceMessage.Error)
                                {
                                    // Document conversion should work offline, so skipped page redirection for invalid login.
                                }
                                else
                                {
                                    var docTemplate = JsonConvert.DeserializeObject<DocumentTemplate>(docTemplateJson);
                                    var signedDocs = await SharedService.GetSignatureAssignmentStatus(inventoryId, accountNo);
                                    if (signedDocs?.Error != null)
                                    {
                                        // Document conversion should work offline, so skipped page redirection for invalid login.
                                    }
                                    else
                                    {
                                        await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                                    }
                                }
                            }
                            else if (status?.Id == (int)DocucareStatusTypes.Signed)
                            {
                                var docTemplateJson = SharedService.GetDocTemplatesByInventoryId(status.RefTypeId, status.RefId);
                                if (docTemplateJson == ResourceMessage.SQLError || docTemplateJson == ResourceMessage.Exception || docTemplateJson == ResourceMessage.Error)
                                {
                                    // Document conversion should work offline, so skipped page redirection for invalid login.
                                }
                                else
                                {
                                    var docTemplate = JsonConvert.DeserializeObject<DocumentTemplate>(docTemplateJson);
                                    var signedDocs = await SharedService.GetSignatureAssignmentStatus(inventoryId, accountNo);
                                    if (signedDocs?.Error != null)
                                    {
                                        // Document conversion should work offline, so skipped page redirection for invalid login.
                                    }
                                    else
                                    {
                                        await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                                    }
                                }
                            }
                            else if (status?.Id == (int)DocucareStatusTypes.InProgress)
                            {
                                // While the document template is in progress, the user can sync it
                                // now. Choosing sync shows a loading dialog and runs
                                // SyncDocumentTemplate on an EditReportList built from the
                                // downloaded JSON; no page is pushed here.
                                bool action = await DisplayAlert(ResourceMessage.information, ResourceMessage.syncDocTmptMsg, ResourceMessage.syncNow, ResourceMessage.cancel);
                                if (action)
                                {

                                    UserDialogs.Instance.ShowLoading("");
                                    await new EditReportList(ReportListType.Common, Json).SyncDocumentTemplate(response, inventoryId, accountNo);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                // Any other status id, or a null status, comes here: dual jobs
                                // with report type "G" or "C" open the WDO list, and all others
                                // open the common editor with the row's layout.
                                if (Common.IsDualJob == true && Common.ReportType == "G")
                                {
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                }
                                else if (Common.IsDualJob == true && Common.ReportType == "C")
                                {
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                }
                                else
                                {
                                    await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when the row's Status is not set, so no overwrite confirmation is asked.
                if (Exported == true)
                {
                    // A report from a non-Field database that has a layout opens its details;
                    // Field reports and reports without a layout go to the conversion confirmation
                    // page.
                    if (drpDatabase.SelectedItem.ToString() != TheInventoryManager.Resource.ResourceMessage.Field && !string.IsNullOrWhiteSpace(string.Format($"{mAddress.Layout}")))
                    {
                        await Navigation.PushModalAsync(new SearchReportDetailsPage(Common.InventoryId));
                    }
                    else
                    {
                        await Navigation.PushAsync(new ConvertConfirmationPage(InventoryId));
                    }
                }
                else
                {
                    // Same routing as the overwrite path, but taken only for a non-Field database
                    // with a non-blank Layout. That is why Layout.Contains below needs no null
                    // guard.
                    if (drpDatabase.SelectedItem.ToString() != TheInventoryManager.Resource.ResourceMessage.Field && !string.IsNullOrWhiteSpace(string.Format($"{mAddress.Layout}")))
                    {
                        if (mAddress.DrawingLayout == DocumentConstants.MultifamilyInspection)
                        {
                            //multi-family inspection
                            GetMultifamilyInspectionById(Common.InventoryId);
                        }
                        else if (mAddress.DrawingLayout == DocumentConstants.PestInspection)
                        {
                            SearchReport(Common.InventoryId);
                        }
                        else if ((mAddress.Layout == DocumentConstants.REILayout) || (mAddress.DrawingLayout == DocumentConstants.REILayout))
                        {
                            Task task = Task.Run(async () => layout = await SharedService.GetLayoutType(Common.InventoryId));
                            task.Wait();

                            if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                layout = mAddress.DrawingLayout;
                            await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                        }
                        else
                        {
                            if (mAddress.Layout.Contains("P") || mAddress.Layout == "Empty Pool Drain" || mAddress.Layout == "Crawl Space Encapsulation")
                            {
                                Task task = Task.Run(async () => layout = await SharedService.GetLayoutType(Common.InventoryId));
                                task.Wait();

                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    layout = mAddress.DrawingLayout;
                            }

                            if (Common.IsDualJob == true && Common.ReportType == "G")
                            {
                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                else
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, string.Format($"{mAddress.Layout}"), 0, Status));
                            }
                            else if (Common.IsDualJob == true && Common.ReportType == "C")
                            {
                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, layout, 0, Status));
                                else
                                    await Navigation.PushModalAsync(new EditReportList(ReportListType.WDO, string.Format($"{mAddress.Layout}"), 0, Status));
                            }
                            else
                            {
                                // Unlike the overwrite path, non-dual jobs here use the row's own
                                // Layout with no server lookup; DrawingLayout still overrides it
                                // when set.
                                layout = string.Format($"{mAddress.Layout}");
                                if (!string.IsNullOrWhiteSpace(mAddress.DrawingLayout))
                                    layout = mAddress.DrawingLayout;
                                await Navigation.PushModalAsync(new ReportEdit_Common(layout, 0, Status));
                            }
                        }
                    }
                    else
                    {
                        // Field reports, or reports with a blank layout, that are not exported go
                        // to the conversion confirmation page.
                        Navigation.PushAsync(new ConvertConfirmationPage(InventoryId));
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation before downloading the tapped report. The try block covers only
        /// building and showing the popup, and any exception there is shown as a warning.
        /// </summary>
        void AddresBook_Tapped(object se, EventArgs ev)
        {
            try
            {
                var mAddressBook = se as Image;
                var mAddress = mAddressBook.BindingContext as address;
                var mPopupPage = new DownloadConfirmPopupPage($"{ResourceMessage.rptDwnRptConfirmMsg1} {Environment.NewLine} {ResourceMessage.rptDwnRptConfirmMsg2}");
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(mPopupPage);

                // The callback captures the tapped row, so confirming the popup downloads that
                // report.
                mPopupPage.cnfrmNext = () => DownloadReportById(mAddress);
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.Common.DisplayWarningMessage(ex.Message);
            }
        }

        /// <summary>
        /// The progress popup performs the download for this report ID and the current account,
        /// then raises isRefresh. The success message appears only when that event's sender
        /// converts to true.
        /// </summary>
        void DownloadReportById(address address)
        {
            var mPopupPage = new DownloadProgressPopupPage(address.InventoryID, TheInventoryManager.Utility.Common.AccountNumber);
            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(mPopupPage, true);
            mPopupPage.isRefresh += (s1, e1) =>
            {
                if (Convert.ToBoolean(s1))
                {
                    TheInventoryManager.Utility.Common.DisplaySuccessMessage(ResourceMessage.rptDownloaded, 2);
                }
            };
        }
        #endregion

    }
}
