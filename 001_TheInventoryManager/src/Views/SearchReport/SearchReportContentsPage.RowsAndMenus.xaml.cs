/*
 * Backs the search report page's row handling: the row menus, row selection and the progress
 * reports of a background worker. A background worker posts numeric progress codes that this page
 * turns into loader, selection and message changes, reloading through OnAppearing. Tapping a row
 * calls FillMenus, which builds the option list from the job type and from whether the row is
 * online or local, then opens a popup. The popup's isRefresh event carries the chosen option to
 * dropDownList_SelectedIndexChanged along with the row's details. The two check handlers share the
 * selection flags on mAddresses items and recount them to set the select-all image and the delete
 * button.
 */
using Acr.UserDialogs;
using Dropbox.Api.Files;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TheInventoryManager;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using System.ComponentModel;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Views.SearchReport;

namespace TheInventoryManager.Views.SearchReport
{
	public partial class SearchReportContentsPage : ContentPage, IDisposable
    {
        // event BackgroundWorker_ProgressChanged
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Each progress code is a command from the worker. Code 1 shows the loader, 2 and
                // 3 report a finished delete, 4 resets and reloads without a message, and 5 shows
                // an error the worker stored in exceptionMessage and exceptionResult.
                if (e.ProgressPercentage == 1)
                {
                    grdloader.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    grdloader.IsVisible = false;
                    btnDelete.IsVisible = false;
                    imgChkAll.Source = "icon_UnCheckAns.png";
                    Common.DisplaySuccessMessage(ResourceMessage.rcdDeleted, 2);
                    // mAddresses is replaced with an empty list before OnAppearing reloads the
                    // page, so the deleted rows and their selection flags are no longer held.
                    mAddresses = new List<address>();
                    OnAppearing();
                }
                else if (e.ProgressPercentage == 3)
                {
                    // Code 3 repeats code 2 but also asks the worker to stop and leaves the
                    // loader's visibility as it is. CancelAsync only sets CancellationPending; the
                    // worker has to check that flag itself.
                    backgroundWorker.CancelAsync();
                    btnDelete.IsVisible = false;
                    imgChkAll.Source = "icon_UnCheckAns.png";
                    Common.DisplaySuccessMessage(ResourceMessage.rcdDeleted, 2);
                    mAddresses = new List<address>();
                    OnAppearing();
                }
                else if (e.ProgressPercentage == 4)
                {
                    // Code 4 stops the worker, hides the loader and resets the selection controls,
                    // then reloads without showing any message.
                    backgroundWorker.CancelAsync();
                    grdloader.IsVisible = false;
                    btnDelete.IsVisible = false;
                    imgChkAll.Source = "icon_UnCheckAns.png";
                    OnAppearing();
                }
                else if (e.ProgressPercentage == 5)
                {
                    backgroundWorker.CancelAsync();
                    grdloader.IsVisible = false;
                    // An empty exceptionMessage makes code 5 only stop the worker and hide the
                    // loader.
                    if (!string.IsNullOrEmpty(exceptionMessage))
                    {
                        // Open popups are dismissed before the error is shown. PopAllAsync is not
                        // awaited, so the message follows at once.
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            //Close PopUp.
                            PopupNavigation.PopAllAsync();
                        }
                        // exceptionResult holds the full detail for the log, and exceptionMessage
                        // holds the text shown to the user.
                        FileManager.SaveLog(Environment.NewLine + " [Error] " + exceptionResult);
                        Common.DisplayErrorMessage(exceptionMessage);
                        // Both fields are cleared, so a later code 5 with no new error shows
                        // nothing.
                        exceptionMessage = String.Empty;
                        exceptionResult = String.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        // event BackgroundWorker_RunWorkerCompleted
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Completion calls CancelAsync again, so the worker ends every run flagged as
                // cancelled.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        // event flvSearchReports_FlowItemTapped
        private void flvSearchReports_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView lstView = sender as ListView;
                if (lstView != null)
                {
                    // Clearing SelectedItem removes the highlight, so the tapped row does not stay
                    // selected.
                    lstView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // The loading dialog is hidden whether or not the tap handling threw.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        // event SearchReports_Clicked
        private void SearchReports_Clicked(object sender, EventArgs e)
        {
            try
            {
                ListView lstView = sender as ListView;
                if (lstView != null)
                {
                    lstView.SelectedItem = null;
                }
                // The sender is the row's StackLayout, and its BindingContext is the row item. The
                // item is an AddressData for online rows and an address for local rows, chosen by
                // databaseType. If the sender is not a StackLayout, the cast throws and the catch
                // below logs it.
                StackLayout stk = (StackLayout)sender;
                var par = (stk.Parent as Grid).Parent;
                if (databaseType == "Online")
                {
                    AddressData data = stk.BindingContext as AddressData;
                    // Online rows pass their AddressData and a null address. Local rows do the
                    // reverse, so the menu handler receives whichever record matches the source.
                    FillMenus(data.InventoryId, data.JobType, "", data.displayReportId, data.Completed, "Online", null, data);
                }
                else
                {
                    address data = stk.BindingContext as address;
                    FillMenus(data.InventoryID, data.JobType, string.Empty, data.displayReportId, data.Completed, "Local", data, null);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// The option list depends on the job type and the database type. For example, a local
        /// "Inspection" row gets Open, Delete and Convert to New Inspection, and an online one gets
        /// Download and Convert to New Inspection. Any other job type gets the convert options,
        /// plus "Convert to Inspection" when at least one Inspection report has a title containing
        /// "template". The layout value is passed through unchanged to the selection handler.
        /// </summary>
        public void FillMenus(int InventoryId, string jobType, string layout, string displayReportId, bool Exported, string databaseType, address address, AddressData addressData)
        {
            try
            {
                if (jobType == "Inspection")
                {
                    if (databaseType == "Online")
                    {
                        searchOptions = new List<string>() { "Download", "Convert to New Inspection" };
                    }
                    else
                    {
                        searchOptions = new List<string>() { "Open", "Delete", "Convert to New Inspection" };
                    }
                }
                else if (jobType == "Legionella Risk Assessment")
                {
                    if (databaseType == "Online")
                    {
                        searchOptions = new List<string>() { "Download", "Convert to New Legionella Risk Assessment" };
                    }
                    else
                    {
                        searchOptions = new List<string>() { "Open", "Delete", "Convert to New Legionella Risk Assessment" };
                    }
                }
                else
                {
                    if (databaseType == "Online")
                    {
                        searchOptions = new List<string>() { "Download", "Convert to Check In", "Convert to Mid Term", "Convert to Check Out", "Convert to SOC", "Convert to New Inventory", "Convert to New Inv + Check In" };
                        // The online branch looks for templates in the reports returned by
                        // SearchReportService, while the local branch looks in the page's own
                        // mAddresses. A null or empty result leaves the convert-to-inspection
                        // option out.
                        List<address> addresses = SearchReportService.GetAllSearchReports();
                        if (addresses != null && addresses.Count > 0)
                        {
                            // The title is lowercased before matching, so "Template" or "TEMPLATE"
                            // also counts. A null displayTitle on an Inspection report throws
                            // here, and the catch then shows the error instead of a menu.
                            List<address> inspectionTemplates = addresses.Where(x => x.JobType == "Inspection" && x.displayTitle.ToLower().Contains("template")).ToList();
                            if (inspectionTemplates.Count > 0)
                            {
                                searchOptions.Add("Convert to Inspection");
                            }
                        }
                    }
                    else
                    {
                        searchOptions = new List<string>() { "Open", "Delete", "Convert to Check In", "Convert to Mid Term", "Convert to Check Out", "Convert to SOC", "Convert to New Inventory", "Convert to New Inv + Check In" };
                        List<address> inspectionTemplates = mAddresses.Where(x => x.JobType == "Inspection" && x.displayTitle.ToLower().Contains("template")).ToList();
                        if (inspectionTemplates.Count > 0)
                        {
                            searchOptions.Add("Convert to Inspection");
                        }
                    }
                }
                // The popup title is the reportId resource text followed by the row's
                // displayReportId.
                SearchReportMenuPopupPage popUp = new SearchReportMenuPopupPage(searchOptions.ToArray(), ResourceMessage.reportId + displayReportId);
                // The lambda captures this row's values, so the chosen option, passed as the
                // sender string s, is applied to the row that opened the menu.
                popUp.isRefresh += (s, e) => dropDownList_SelectedIndexChanged(s as string, jobType, layout, InventoryId, address, displayReportId, databaseType, addressData);
                PopupNavigation.PushAsync(popUp);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Copies an online record into a local address, field by field. Only the listed fields are
        /// set, and the others keep their defaults. The three date-time fields are stored as text,
        /// converted with Convert.ToString. A missing OrigCheckinId becomes 0.
        /// </summary>
        public address MaptoLocalAddress(AddressData addressData)
        {
            address localAddress = new address()
            {
                InventoryID = addressData.InventoryId,
                Addr1 = addressData.Addr1,
                Addr2 = addressData.Addr2,
                TownCity = addressData.TownCity,
                County = addressData.County,
                Postcode = addressData.Postcode,
                TenantName = addressData.TenantName,
                PreparedBy = addressData.PreparedBy,
                JobType = addressData.JobType,
                LocalCreatedDateTime = Convert.ToString(addressData.LocalCreatedDateTime),
                Exported = addressData.Exported,
                ExportedDateTime = Convert.ToString(addressData.ExportedDateTime),
                Completed = addressData.Completed,
                CompletedDateTime = Convert.ToString(addressData.CompletedDateTime),
                Lock = addressData.Lock,
                Invoiced = addressData.Invoiced,
                origCheckinID = addressData.OrigCheckinId == null ? 0 : addressData.OrigCheckinId.Value,
                AuditTrail = addressData.AuditTrail,
                Client = addressData.Client,
                Latest = addressData.Latest,
                ReportTitle = addressData.ReportTitle
            };

            return localAddress;
        }
        // event btnMenu_Clicked
        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Goes back by popping this page off the navigation stack. The pop is not awaited.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        // function Navigate Page
        private void NavigateTo(Page mPage)
        {
            // Replaces the master page's Detail with a new NavigationPage around mPage. It then
            // closes the side drawer and allows swiping it open again. Errors here are only
            // logged.
            try
            {
                (Common.MasterPage).Detail = new NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };
                (Common.MasterPage).IsGestureEnabled = true;
                (Common.MasterPage).IsPresented = false;
                // The navigation bar is hidden on the Windows targets and shown on the others.
                if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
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
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        // function bindGIF
        public void bindGIF()
        {
            try
            {
                string basePath = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    basePath = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    basePath = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    basePath = App.iOSResourcePath;
                }
                loading.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(basePath, "load.html") };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void Dispose()
        {
            // Dispose only forces a blocking collection of every generation. It does not detach
            // handlers or release controls.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        //event CheckBox_CheckedChanged
        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                // The new state is IsChecked as it is on entry. IsChecked is not written here,
                // since that would raise CheckedChanged again.
                CheckBox checkBox = (CheckBox)sender;
                bool getSelected = false;
                if (checkBox.IsChecked)
                {
                    getSelected = true;
                }
                else
                {
                    getSelected = false;
                }
                // Only local rows carry selection flags, so changes on online rows are ignored.
                if (databaseType == "Local")
                {
                    address data = checkBox.BindingContext as address;
                    if (data != null)
                    {
                        // Every entry with the same InventoryID is updated, so duplicate IDs
                        // toggle together.
                        foreach (address add in mAddresses)
                        {
                            if (add.InventoryID == data.InventoryID)
                            {
                                add._IsSelect = getSelected;
                            }
                        }
                    }
                    // Flags are written through _IsSelect and read back through IsSelect. The
                    // select-all image is checked only when every row is selected. With 3 of 3
                    // selected it shows icon_CheckAns.png. With 2 of 3 it shows the unchecked icon
                    // while the delete button stays visible. With 0 selected both are reset.
                    int count = mAddresses.Where(x => x.IsSelect == true).Count();
                    if (count > 0)
                    {
                        if (mAddresses.Count() == mAddresses.Where(x => x.IsSelect == true).Count())
                            imgChkAll.Source = "icon_CheckAns.png";
                        else
                            imgChkAll.Source = "icon_UnCheckAns.png";
                        btnDelete.IsVisible = true;
                    }
                    else
                    {
                        btnDelete.IsVisible = false;
                        imgChkAll.Source = "icon_UnCheckAns.png";
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        //event ReportCheckTap_Tapped
        private void ReportCheckTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // As named here, imgCheck holds the unchecked icon and imgUnCheck the checked one.
                // The current state is read from the image source's text with the "File: " prefix
                // removed. For example, "File: icon_CheckAns.png" becomes "icon_CheckAns.png",
                // which matches imgUnCheck, so the row turns unchecked.
                string imgCheck = "icon_UnCheckAns.png";
                string imgUnCheck = "icon_CheckAns.png";
                Image image = (Image)sender;
                string getImgCheck = image.Source.ToString().Replace("File: ", "");
                bool IsSelect = false;
                if (getImgCheck == imgUnCheck)
                {
                    image.Source = imgCheck;
                    btnDelete.IsVisible = false;
                }
                else
                {
                    image.Source = imgUnCheck;
                    // Checking a row sets the select-all image to checked for now. The recount
                    // below sets it back to unchecked unless every row is selected.
                    imgChkAll.Source = imgUnCheck;
                    IsSelect = true;
                    btnDelete.IsVisible = true;
                }
                // The row's address is found through the image's BindingContext. Its InventoryID
                // picks which mAddresses entries change.
                address data = image.BindingContext as address;
                foreach (address add in mAddresses)
                {
                    if (add.InventoryID == data.InventoryID)
                    {
                        add._IsSelect = IsSelect;
                        // CheckImage is refreshed after the flag changes, so the row's stored
                        // image keeps step with its selection. CheckBox_CheckedChanged updates
                        // only the flag.
                        add.CheckImage = add.CheckChangeImage();
                    }
                }
                // When no row is left selected, only the delete button is hidden here. imgChkAll
                // keeps the value set above, which is the unchecked icon in that case.
                int count = mAddresses.Where(x => x.IsSelect == true).Count();
                if (count > 0)
                {
                    if (mAddresses.Count() == mAddresses.Where(x => x.IsSelect == true).Count())
                        imgChkAll.Source = "icon_CheckAns.png";
                    else
                        imgChkAll.Source = "icon_UnCheckAns.png";
                    btnDelete.IsVisible = true;
                }
                else
                {
                    btnDelete.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the page through OnAppearing when a popup asks for a refresh. An exception from
        /// the reload produces no log or message.
        /// </summary>
        private void PopUp_isRefresh(object sender, EventArgs e)
        {
            try
            {
                OnAppearing();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
