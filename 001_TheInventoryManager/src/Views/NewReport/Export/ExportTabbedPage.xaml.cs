/*
 * Hosts the report-export screen as a tab page. The constructor builds Details, check-in/out and
 * Signature tabs from the report type, and two buttons either upload the report as a template or
 * complete it. Both buttons follow the same path: confirm, check connectivity, re-authenticate
 * with stored credentials and refresh the FixFlo flag. FillExportData and FillExportPhoto then map
 * local database rows into server objects, which go to ExportProgressPopupPage. The integer
 * completeReport (1 for complete, 0 for upload) runs through both builders and decides how the
 * address and log entries are marked, and NavigateTo swaps the flyout's detail page to the
 * dashboard once an export finishes.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Dashboard;
using TheInventoryManager.Views.LoginDetails;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ConfirmAddress;
using TheInventoryManager.Views.Popup.Export;
using TheInventoryManager.Views.Popup.ProgressPopup;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Permission = Plugin.Permissions.Abstractions.Permission;
using FlyoutPage = Xamarin.Forms.FlyoutPage;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace TheInventoryManager.Views.NewReport.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportTabbedPage : TabbedPage, IDisposable
    {
        /// <summary>
        /// Local inventory id passed to the tabs, the popups and the builders; FillExportData also
        /// reads this field directly for the address and log entries alongside its own inventoryId
        /// argument.
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Exact matches on this string choose the tab set in the constructor, and the value is
        /// copied into each ExportLog.
        /// </summary>
        string reportType;
        /// <summary>
        /// Account number sent with the export and to the popups; the constructor and each
        /// successful re-authentication in the button handlers take it from Common.AccountNumber.
        /// </summary>
        int accountNo;

        /// <summary>
        /// Filled by BtnTakeVideo_Clicked with the recorded clip's bytes, its saved path and its
        /// extension, which Path.GetExtension returns with the leading dot, e.g. ".mp4".
        /// </summary>
        byte[] videoBytes;
        string fileExtension;
        string filePath;

        /// <summary>
        /// Cached by GetFixFlo_Setting and read by FillExportData to decide whether issue drafts
        /// are built.
        /// </summary>
        bool isFixFloEnabled;

        /// <summary>
        /// Handed unchanged to ExportProgressPopupPage by both export buttons.
        /// </summary>
        UploadVideo uploadVideo;

        /// <summary>
        /// Data access for export rows, signatures and settings; each page instance creates its own
        /// services in the constructor.
        /// </summary>
        ExportService exportService;
        SignatureService signatureService;
        SettingsService settingsService;

        /// <summary>
        /// Builds the tab set for the report type; any exception is shown to the user but, unlike
        /// the other handlers in this class, is not written to the log.
        /// </summary>
        public ExportTabbedPage(int inventoryId, string reportType, int accountNo, UploadVideo uploadVideo)
        {
            try
            {
                InitializeComponent();
                // Lets the page draw under the iOS safe-area insets instead of being padded inside
                // them.
                On<iOS>().SetUseSafeArea(false);
                Common.Orientation(Orientation.Unspecified);


                this.inventoryId = inventoryId;
                this.reportType = reportType;
                this.accountNo = Common.AccountNumber;
                this.uploadVideo = uploadVideo;

                exportService = new ExportService();
                signatureService = new SignatureService();
                settingsService = new SettingsService();

                // Runs after InitializeComponent, so any toolbar items declared in the XAML are
                // removed as well.
                ToolbarItems.Clear();

                // All three tabs are created up front; the report type below only decides which of
                // them are added and what the middle tab is called.
                var detailsPage = new DetailsPage(this.inventoryId)
                {
                    Title = "Details",
                    Icon = "icon_Details.png",
                    AutomationId = "DetailsInput"
                };
                var checkInPage = new CheckInPage(this.inventoryId, this.reportType)
                {
                    Title = "Check In",
                    Icon = "icon_CheckIn.png",
                    AutomationId = "CheckInInput"
                };

                var signaturePage = new SignaturePage(this.inventoryId)
                {
                    Title = "Signature",
                    Icon = "icon_Signature.png",
                    AutomationId = "SignatureInput"
                };

                // Matching is exact and case-sensitive: "Check In" and "Inventory + Check In" keep
                // the "Check In" title, "Check Out" and "Schedule of Condition" rename the same
                // CheckInPage, and any other value, null included, gets only the Details and
                // Signature tabs.
                if (this.reportType == "Check In" || this.reportType == "Inventory + Check In")
                {
                    checkInPage.Title = "Check In";
                    Children.Add(detailsPage);
                    Children.Add(checkInPage);
                    Children.Add(signaturePage);
                }
                else if (this.reportType == "Check Out")
                {
                    checkInPage.Title = "Check Out";
                    Children.Add(detailsPage);
                    Children.Add(checkInPage);
                    Children.Add(signaturePage);
                }
                else if (this.reportType == "Schedule of Condition")
                {
                    checkInPage.Title = "Check In/Out";
                    Children.Add(detailsPage);
                    Children.Add(checkInPage);
                    Children.Add(signaturePage);
                }
                else
                {
                    Children.Add(detailsPage);
                    Children.Add(signaturePage);
                }
                // On Windows platforms the custom navigation bar is recoloured and the two button
                // labels are set in code.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    grdNavigationBar.BackgroundColor = Color.FromHex("#0274be");
                    lblUploadTemp.Text = "Store Template";
                    lblComplete.Text = "Complete";
                }
            }
            catch (Exception ex)
            {

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a full, blocking collection of all generations each time the page disappears;
            // Dispose does the same.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Reads the FixFlo setting row and caches the result in isFixFloEnabled. Only the string
        /// "1" counts as enabled, so "0", "true" or an empty value all give false. When no row
        /// exists the cached value is returned unchanged, and on an exception false is returned
        /// after logging without touching the field.
        /// </summary>
        public bool GetFixFlo_Setting()
        {

            try
            {


                settings settings = settingsService.GetSettingByName(Settings.FixFloEnabled.ToString());

                if (settings != null)
                {

                    isFixFloEnabled = (settings.sValue == "1") ? true : false;

                }
                return isFixFloEnabled;



            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;


            }




        }
        /// <summary>
        /// Slides the title in from the right: lblTitle first jumps 500 units right with a
        /// zero-length translation, then animates back to its resting place over 250 ms. Each
        /// Task.WhenAll or WhenAny wraps a single task, so each simply awaits that animation; being
        /// async void, callers cannot await it, and errors are logged and shown here.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {


                await Task.WhenAll(
                    lblTitle.TranslateTo(500, 0, 0, easing: Easing.Linear)
                );

                await Task.WhenAny(
                    lblTitle.TranslateTo(0, 0, 250, easing: Easing.Linear)
                );
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }

        }

        /// <summary>
        /// Completes the report, but only after the user confirms the address. The confirm popup's
        /// isRefresh event carries the chosen action as its sender string, and only "OK" and "Edit"
        /// are acted on; any other action ends the flow.
        /// </summary>
        private void btnComplete_Clicked(object sender, EventArgs e)
        {
            try
            {
                ConfirmAddressPopupPage confirmAddressPopupPage = new ConfirmAddressPopupPage(this.inventoryId);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(confirmAddressPopupPage);
                // PushAsync is not awaited, so this handler is attached while the popup is still
                // being shown.
                confirmAddressPopupPage.isRefresh += async (s1, e1) =>
                {
                    string action = s1 as string;
                    if (action == "OK")
                    {

                        // A second confirmation before anything is sent; Cancel ends the flow
                        // silently.
                        if (await DisplayAlert(ResourceMessage.completeReport, ResourceMessage.completeReportMessage, "Confirm", "Cancel"))
                        {
                            if (!Common.isInternetConnected(this))
                            {
                                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                                return;
                            }
                            // Stored credentials are checked again with the server before export.
                            // A failed authentication returns without exporting, and the account
                            // number is re-read afterwards so the export and popups carry the
                            // value current after login.
                            if (!String.IsNullOrWhiteSpace(Common.UserName) && !String.IsNullOrWhiteSpace(Common.Password))
                            {
                                if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                                {
                                    return;
                                }
                                this.accountNo = Common.AccountNumber;
                            }
                            else
                            {
                                // Without stored credentials the user may open the login details
                                // page, but no export starts either way; it has to be triggered
                                // again after logging in.
                                if (await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin))
                                {
                                    ((FlyoutPage)Common.MasterPage).Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Common.AccountNumber, true));
                                }
                                return;
                            }
                            // Must run before FillExportData, which reads the cached
                            // isFixFloEnabled flag to decide on issue drafts.
                            GetFixFlo_Setting();
                            // completeReport is 1 here, so the address is sent with Completed true
                            // and the log entries say "Complete".
                            Domain.Server.Export export = FillExportData(inventoryId, 1);
                            List<ExportPhoto> exportPhotos = FillExportPhoto(inventoryId, 1);
                            // A null export means FillExportData has already logged and shown the
                            // error, so no popup opens; only the export is checked, and the photo
                            // list is passed as returned.
                            if (export != null)
                            {
                                // The progress popup is created and pushed on the main thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {

                                    ExportProgressPopupPage exportProgressPopupPage = new ExportProgressPopupPage(export, 1, exportPhotos, inventoryId, accountNo, uploadVideo);
                                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(exportProgressPopupPage);
                                    // The progress popup reports its outcome as a boolean sender:
                                    // true opens the completion popup, whose own isRefresh
                                    // replaces the detail page with a fresh dashboard; false ends
                                    // the flow here.
                                    exportProgressPopupPage.isRefresh += (se, ev) =>
                                    {
                                        if (Convert.ToBoolean(se))
                                        {
                                            ExportCompletePopupPage exportCompletePopupPage = new ExportCompletePopupPage();
                                            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(exportCompletePopupPage);
                                            exportCompletePopupPage.isRefresh += (sen, eve) =>
                                            {
                                                NavigateTo(new DashboardPage(accountNo));
                                            };

                                        }
                                    };
                                });
                            }

                        }
                    }
                    else if (action == "Edit")
                    {
                        // Edit opens the address editor. When its EventPara reports an update, the
                        // whole handler runs again, so the confirm-address popup reappears with
                        // the new details and the user can keep editing until choosing OK; an
                        // unchanged address ends the flow.
                        AddressPopupPage addressPopupPage = new AddressPopupPage(this.inventoryId);
                        Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(addressPopupPage);
                        addressPopupPage.isRefresh += (se, ev) =>
                        {
                            if (((EventPara)ev).isUpdated)
                            {
                                btnComplete_Clicked(sender, e);
                            }
                        };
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
        /// Re-keys local rows from the local id to the server-assigned id through ExportService and
        /// returns its result, or false after showing the error if it throws. For example, after
        /// the server returns 512 for local report 7, the call (7, 512) moves those rows to 512.
        /// </summary>
        public bool updateInventoryId(int oldInvId, int newInvId)
        {
            bool isUpdated = false;
            try
            {
                isUpdated = exportService.UpdateInventoryId(oldInvId, newInvId);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
            return isUpdated;
        }
        /// <summary>
        /// Uploads the report as a template: the same flow as completing, without the address
        /// confirmation, and with completeReport 0, so the address is not marked Completed and the
        /// logs read "Upload".
        /// </summary>
        private async void btnUploadTemp_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (await DisplayAlert(ResourceMessage.uploadReport, ResourceMessage.uploadReportMessage, "Confirm", "Cancel"))
                {
                    if (!Common.isInternetConnected(this))
                    {
                        Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                        return;
                    }
                    if (!String.IsNullOrWhiteSpace(Common.UserName) && !String.IsNullOrWhiteSpace(Common.Password))
                    {
                        if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                        {
                            return;
                        }
                        this.accountNo = Common.AccountNumber;
                    }
                    else
                    {
                        if (await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin))
                        {
                            ((FlyoutPage)Common.MasterPage).Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Common.AccountNumber, true));
                        }

                        return;
                    }

                    // Refreshes isFixFloEnabled before the builder reads it.
                    GetFixFlo_Setting();


                    Domain.Server.Export export = FillExportData(inventoryId, 0);
                    List<ExportPhoto> exportPhotos = FillExportPhoto(inventoryId, 0);
                    if (export != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {

                            ExportProgressPopupPage exportProgressPopupPage = new ExportProgressPopupPage(export, 0, exportPhotos, inventoryId, accountNo, uploadVideo);
                            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(exportProgressPopupPage);
                            // Same outcome chain as in btnComplete_Clicked: true opens the
                            // completion popup and then the dashboard, false does nothing further.
                            exportProgressPopupPage.isRefresh += (s1, e1) =>
                            {
                                if (Convert.ToBoolean(s1))
                                {
                                    ExportCompletePopupPage exportCompletePopupPage = new ExportCompletePopupPage();
                                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(exportCompletePopupPage);
                                    exportCompletePopupPage.isRefresh += (sen, eve) =>
                                    {
                                        NavigateTo(new DashboardPage(accountNo));
                                    };
                                }

                            };

                        });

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
        /// Assembles the server export for one inventory by reading each local table and mapping
        /// its rows to server types. A section is only assigned when rows exist, so an empty table
        /// leaves that property at the Export type's default. Any exception, such as an unreadable
        /// date string, logs and shows the error and returns null, discarding the partial export.
        /// The method also writes locally: missing DateTimeAdded values are stamped, and a blank
        /// signature row is saved when none exists.
        /// </summary>
        public Domain.Server.Export FillExportData(int inventoryId, int completeReport)
        {
            Domain.Server.Export export = new Domain.Server.Export();
            try
            {
                List<InvRoom> invRooms = new List<InvRoom>();
                List<InvData> invDatas = new List<InvData>();
                List<Domain.Server.InspectionItemHeader> inspectionItemHeaders = new List<Domain.Server.InspectionItemHeader>();
                List<Domain.Server.InspectionItem> inspectionItems = new List<Domain.Server.InspectionItem>();
                List<SOCdata> soCdatas = new List<SOCdata>();
                List<Domain.Server.Signature> signatures = new List<Domain.Server.Signature>();
                List<Domain.Server.Actions> actions = new List<Domain.Server.Actions>();

                List<Domain.Server.IssueDraft> issueDrafts = new List<Domain.Server.IssueDraft>();

                // Counted once and reused for ExportLog.PhotoCount and the ExportInfo string;
                // FillExportPhoto counts the photos again on its own.
                int photoCount = exportService.GetInvPhotoByInvId(inventoryId).Count();

                //AddressData
                address locAddress = exportService.GetAddressByInvId(inventoryId);



                // Without an address row no AddressData is sent. Completed follows completeReport
                // (1 gives true, 0 gives false), while Exported is always true;
                // LocalCreatedDateTime is stored as a string, and if DateTime.Parse cannot read it
                // the whole build ends with null.
                if (locAddress != null)
                {
                    AddressData addressData = new AddressData()
                    {
                        InventoryId = this.inventoryId,
                        AccountNo = accountNo,
                        Addr1 = locAddress.Addr1,
                        Addr2 = locAddress.Addr2,
                        Postcode = locAddress.Postcode,
                        TownCity = locAddress.TownCity,
                        County = locAddress.County,
                        JobType = locAddress.JobType,
                        PreparedBy = locAddress.PreparedBy,
                        TenantName = locAddress.TenantName,
                        Lock = locAddress.Lock,
                        OrigCheckinId = locAddress.origCheckinID,
                        Completed = (completeReport == 1) ? true : false,
                        Exported = true,
                        Invoiced = locAddress.Invoiced,
                        AuditTrail = locAddress.AuditTrail,
                        Client = locAddress.Client,
                        LocalCreatedDateTime = DateTime.Parse(locAddress.LocalCreatedDateTime),
                        ReportTitle = locAddress.ReportTitle

                    };
                    export.AddressData = addressData;
                }
                ReportService reportService = new ReportService();
                InvAdditionalQuestions invAdditionalQuestions = reportService.GetAdditionalQuesByInventoryId(inventoryId);
                // Additional questions are only attached when a row with a positive ID comes back;
                // ToMode returns null if its copy throws, and that null is then assigned as it is.
                if (invAdditionalQuestions != null && invAdditionalQuestions.ID > 0)
                {
                    export.InvAdditionalQuestion = ToMode(invAdditionalQuestions);
                }

                //ExportLog
                ExportLog exportLog = new ExportLog()
                {
                    ConnectionStart = DateTime.Now,
                    AccountNumber = accountNo,
                    InventoryId = this.inventoryId,
                    ReportType = this.reportType,
                    Platform = Device.OS.ToString() + "_" + App.version,
                    TIMVersion = App.AppVersionName,
                    UserName = Common.UserName,
                    ErrorMessage = "",
                    ExportType = (completeReport == 1) ? "Complete" : "Upload",
                    PhotoCount = photoCount.ToString()
                };
                // The log records the start time, a Platform built from Device.OS, e.g. "iOS_"
                // followed by App.version, an ExportType of "Complete" or "Upload" from
                // completeReport, and an empty error message.
                export.ExportLog = exportLog;

                //PropertyInfo
                Domain.Local.propertyinfo locPropInfo = exportService.GetPropInfoByInvId(inventoryId);
                // Property info is a single optional row copied field by field.
                if (locPropInfo != null)
                {
                    Domain.Server.PropertyInfo logPropertyInfo = new Domain.Server.PropertyInfo()
                    {
                        InventoryId = locPropInfo.InventoryID,
                        PropertyType1 = locPropInfo.PropertyType1,
                        PropertyType2 = locPropInfo.PropertyType2,
                        Furnished = locPropInfo.Furnished,
                        GeneralNotes = locPropInfo.GeneralNotes,
                        Landlord = locPropInfo.Landlord,
                        Occupied = locPropInfo.Occupied,
                        Recommendations = locPropInfo.Recommendations,
                        TenantPresent = locPropInfo.TenantPresent
                    };
                    export.PropertyInfo = logPropertyInfo;
                }

                //InvRoom
                List<Domain.Local.invrooms> locRooms = exportService.GetInvRoomsByInvId(inventoryId);
                // Rooms keep their label, name and order; the list is attached only when at least
                // one room exists.
                if (locRooms.Count() > 0)
                {
                    foreach (Domain.Local.invrooms locRoom in locRooms)
                    {
                        InvRoom invRoom = new InvRoom()
                        {
                            InventoryId = locRoom.InventoryID,
                            RoomLabel = locRoom.RoomLabel,
                            RoomName = locRoom.RoomName,
                            RoomOrder = locRoom.RoomOrder
                        };
                        invRooms.Add(invRoom);
                    }
                    export.InvRooms = invRooms;
                }

                //InvData
                List<Domain.Local.invdata> locDatas = exportService.GetInvDataByInvId(inventoryId);
                // Inventory items are copied with their room, section and type names so the server
                // can place each item.
                if (locDatas.Count() > 0)
                {
                    foreach (Domain.Local.invdata locData in locDatas)
                    {
                        InvData invData = new InvData()
                        {
                            InventoryId = locData.InventoryID,
                            AdditionalComments = locData.AdditionalComments,
                            Brand = locData.Brand,
                            Colour = locData.Colour,
                            Condition = locData.Condition,
                            ItemId = locData.item_id,
                            ItemName = locData.ItemName,
                            Notes = locData.Notes,
                            OrigCheckinId = locData.OrigCheckinID,
                            Qty = locData.Qty,
                            RoomLabel = locData.RoomLabel,
                            RoomName = locData.RoomName,
                            SectionName = locData.SectionName,
                            TypeName = locData.TypeName,
                            IsPortableAppliance = locData.IsPortableAppliance
                        };
                        // Current time in the yyyy-MM-dd HH:mm:ss.ffffff format with microsecond
                        // precision; it is computed per row, so rows stamped in the same export
                        // can differ slightly.
                        string dateTimeNow = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB")));
                        // A row with no DateTimeAdded gets the current time both in the local
                        // database, keyed by d_id, and in the exported item, so later exports send
                        // the same stamp; an existing value is parsed as stored.
                        if (string.IsNullOrWhiteSpace(locData.DateTimeAdded))
                        {
                            exportService.updateDatetimeAddedByInvId(inventoryId, dateTimeNow, locData.d_id);
                            invData.DateTimeAdded = DateTime.Parse(dateTimeNow);
                        }
                        else
                        {
                            invData.DateTimeAdded = DateTime.Parse(locData.DateTimeAdded);
                        }


                        invDatas.Add(invData);
                    }
                    export.InvDatas = invDatas;
                }

                //InspectionItemHeader
                List<Domain.Local.InspectionItemHeader> locInspItemHeaders = exportService.GetInspItemHeaderByInvId(inventoryId);
                // Inspection headers carry category, position and template data for each item of
                // the report.
                if (locInspItemHeaders.Count() > 0)
                {
                    foreach (Domain.Local.InspectionItemHeader locInspItemHeader in locInspItemHeaders)
                    {
                        Domain.Server.InspectionItemHeader inspItemHeader = new Domain.Server.InspectionItemHeader()
                        {
                            ReportId = locInspItemHeader.ReportID,
                            ItemName = locInspItemHeader.ItemName,
                            InspectionCategoryName = locInspItemHeader.InspectionCategoryName,
                            InspectionCategoryId = locInspItemHeader.InspectionCategoryID,
                            FieldCount = locInspItemHeader.FieldCount,
                            InspectionSectionPosition = locInspItemHeader.InspectionSectionPosition,
                            ItemId = locInspItemHeader.ItemID,
                            ItemPosition = locInspItemHeader.ItemPosition,
                            SubText = locInspItemHeader.SubText,
                            TemplateTypeNumber = locInspItemHeader.TemplateTypeNumber
                        };
                        inspectionItemHeaders.Add(inspItemHeader);
                    }
                    export.InspectionItemHeaders = inspectionItemHeaders;
                }

                //InspectionItem
                List<Domain.Local.InspectionItem> locInspItems = exportService.GetInspItemsByInvId(inventoryId);
                // Inspection items carry one field answer each, with its type, options and
                // guidance notes.
                if (locInspItems.Count() > 0)
                {
                    foreach (Domain.Local.InspectionItem locInspItem in locInspItems)
                    {
                        Domain.Server.InspectionItem inspItem = new Domain.Server.InspectionItem()
                        {
                            ReportId = locInspItem.ReportID,
                            ItemId = locInspItem.ItemID,
                            FieldAnswer = locInspItem.FieldAnswer,
                            FieldName = locInspItem.FieldName,
                            FieldType = locInspItem.FieldType,
                            GuidanceNotes = locInspItem.GuidanceNotes,
                            FieldOptions = locInspItem.FieldOptions
                        };
                        inspectionItems.Add(inspItem);
                    }
                    export.InspectionItems = inspectionItems;
                }

                //SOCData
                List<Domain.Local.socdata> locSocDatas = exportService.GetSocDataByInvId(inventoryId);
                // Schedule-of-condition rows are copied with their position, item and comment.
                if (locSocDatas.Count() > 0)
                {
                    foreach (Domain.Local.socdata locSocData in locSocDatas)
                    {
                        Domain.Server.SOCdata socData = new SOCdata()
                        {
                            InventoryId = locSocData.InventoryID,
                            ItemPosition = locSocData.ItemPosition,
                            SOCComment = locSocData.SOCcomment,
                            SOCItem = locSocData.SOCitem
                        };
                        soCdatas.Add(socData);
                    }
                    export.SOCdatas = soCdatas;
                }

                // Existing signature rows are mapped, with the local TenantSignature going into
                // the server's TennantSignature property.
                List<Domain.Local.signatures> locSignatures = exportService.GetSignaturesByInvId(inventoryId);
                if (locSignatures.Count() > 0)
                {
                    foreach (Domain.Local.signatures locSignature in locSignatures)
                    {
                        Domain.Server.Signature signature = new Domain.Server.Signature()
                        {
                            InventoryId = locSignature.InventoryID,
                            AgentSignature = locSignature.AgentSignature,
                            ClerkName = locSignature.ClerkName,
                            TenantName = locSignature.TenantName,
                            TennantSignature = locSignature.TenantSignature,
                            VerifierName = locSignature.VerifierName,
                            VerifierSignature = locSignature.VerifierSignature
                        };
                        signatures.Add(signature);
                    }
                    export.Signatures = signatures;
                }
                else
                {
                    // When no signature row exists, an empty one for this inventory is saved
                    // locally and an empty server signature is sent; if that save fails, no
                    // Signatures section is attached.
                    Domain.Local.signatures locSignature = new Domain.Local.signatures { InventoryID = inventoryId };
                    if (signatureService.SaveSignature(locSignature))
                    {
                        signatures.Add(new Domain.Server.Signature { InventoryId = inventoryId });
                        export.Signatures = signatures;
                    }
                }

                List<Domain.Local.Actions> locActions = exportService.GetActionByInvId(inventoryId);
                // Actions keep their type, comments and the item they refer to.
                if (locActions.Count() > 0)
                {
                    foreach (Domain.Local.Actions locAction in locActions)
                    {
                        Domain.Server.Actions actionData = new Domain.Server.Actions()
                        {
                            ActionType = locAction.ActionType,
                            Comments = locAction.Comments,
                            InventoryId = locAction.InventoryID,
                            ItemId = locAction.ItemID,
                        };
                        actions.Add(actionData);
                    }
                    export.Actions = actions;
                }

                //IssueDraft
                if (isFixFloEnabled)
                {
                    // Reached only when FixFlo is enabled; each draft is stamped with the current
                    // user's id from Common instead of a stored value.
                    List<Domain.Local.IssueDraft> locIssues = exportService.GetAllIssueByInvId(inventoryId);
                    if (locIssues.Count() > 0)
                    {

                        foreach (Domain.Local.IssueDraft locissue in locIssues)
                        {
                            Domain.Server.IssueDraft issueDraft = new Domain.Server.IssueDraft()
                            {
                                FaultNotes = locissue.FaultNotes,
                                InventoryId = locissue.InventoryId,
                                IssueTitle = locissue.IssueTitle,
                                Title = locissue.Title,
                                UserId = Common.UserId,
                            };
                            // IssueDraftMedia
                            List<Domain.Local.IssueDraftMedia> lstDraftMedia = new List<Domain.Local.IssueDraftMedia>();
                            // Media are looked up by the draft's inventory id and its own Id; the
                            // empty list created just above is replaced by the result.
                            lstDraftMedia = exportService.GetAllIssuesDraftMediaByDraftId(locissue.InventoryId, locissue.Id);

                            if (lstDraftMedia.Count() > 0)
                            {

                                foreach (Domain.Local.IssueDraftMedia locDraftMedia in lstDraftMedia)
                                {
                                    // Only media linked to a stored photo (InvPhotoId above zero)
                                    // are sent. The photo bytes are loaded and Base64-encoded, and
                                    // each item's ShortDesc is the parent draft's Title.
                                    if (locDraftMedia.InvPhotoId > 0)
                                    {
                                        Domain.Server.IssueDraftMedia servDraftMedia = new Domain.Server.IssueDraftMedia()
                                        {
                                            Base64String = Convert.ToBase64String(exportService.GetMediaByInvPhotoId(locDraftMedia.InventoryId, locDraftMedia.InvPhotoId)),
                                            IssueDrafId = locDraftMedia.IssueDrafId,
                                            ShortDesc = locissue.Title
                                        };
                                        issueDraft.IssueDraftMedia.Add(servDraftMedia);
                                    }
                                }

                            }

                            issueDrafts.Add(issueDraft);
                        }

                        export.IssueDrafts = issueDrafts;
                    }
                }

                // The user name is sent at the top level as well as inside the log.
                export.UserName = Common.UserName;
                // ExportInfo is a colon-separated summary of "Android_" plus App.version, the app
                // version name, Complete or Upload, and the photo count, e.g.
                // Android_<version>:<name>:Upload:12 for an upload with 12 photos.
                export.ExportInfo = "Android_" + App.version;
                export.ExportInfo += ":";
                export.ExportInfo += App.AppVersionName;
                export.ExportInfo += ":";
                export.ExportInfo += (completeReport == 1) ? "Complete" : "Upload";
                export.ExportInfo += ":";
                export.ExportInfo += photoCount.ToString();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }
            return export;
        }
        /// <summary>
        /// Copies the additional-question row, including the gas, EICR and PAT check flags and
        /// their expiry dates, into the server model; if the copy throws, it returns null without
        /// logging.
        /// </summary>
        public InvAdditionalQuestion ToMode(InvAdditionalQuestions invAdditional)
        {
            try
            {
                return new InvAdditionalQuestion
                {
                    InventoryID = invAdditional.InventoryID,
                    EvidenceofPets = invAdditional.EvidenceofPets,
                    Evidenceofsmoking = invAdditional.Evidenceofsmoking,
                    Evidenceofunauthorisedtenants = invAdditional.Evidenceofunauthorisedtenants,

                    LocationFuseBox = invAdditional.LocationFuseBox,
                    LocationWaterMeter = invAdditional.LocationWaterMeter,
                    LocationStopTap = invAdditional.LocationStopTap,

                    GasCertChecked = invAdditional.GasCertChecked,
                    GasCertExpiryDate = invAdditional.GasCertExpiryDate,

                    EICRCertChecked = invAdditional.EICRCertChecked,
                    EICRCertExpiryDate = invAdditional.EICRCertExpiryDate,

                    PATCertChecked = invAdditional.PATCertChecked,
                    PATCertExpiryDate = invAdditional.PATCertExpiryDate
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds one upload request per local photo, each with its own ExportLog, account number
        /// and email address. CurrentPhoto is a 1-based position and PhotoTotal is the count, so
        /// three photos yield CurrentPhoto 1, 2 and 3, each with PhotoTotal 3. No photos gives an
        /// empty list; an exception logs and shows the error and returns null.
        /// </summary>
        public List<ExportPhoto> FillExportPhoto(int inventoryId, int completeReport)
        {
            List<ExportPhoto> result = new List<ExportPhoto>();
            try
            {
                List<Domain.Local.invphoto> locPhotos = exportService.GetInvPhotoByInvId(inventoryId);
                int curPhoto = 1;
                if (locPhotos.Count() > 0)
                {
                    foreach (Domain.Local.invphoto locPhoto in locPhotos)
                    {
                        ExportPhoto exportPhoto = new ExportPhoto()
                        {
                            InvPhoto = new Domain.Server.InvPhoto
                            {
                                InventoryId = inventoryId,
                                Photo = locPhoto.itemPhoto,
                                ItemId = locPhoto.item_id
                            },

                            ExportLog = new ExportLog
                            {
                                AccountNumber = accountNo,
                                ConnectionStart = DateTime.Now,
                                ExportType = (completeReport == 1) ? "Complete" : "Upload",
                                InventoryId = inventoryId,
                                PhotoCount = locPhotos.Count().ToString(),
                                Platform = "Android_" + App.version,
                                TIMVersion = App.AppVersionName,
                                ReportType = reportType,
                                UserName = Common.UserName,
                                ErrorMessage = ""
                            },

                            AccountNumber = accountNo,
                            EmailAddress = Common.EmailAddress,
                            PhotoTotal = locPhotos.Count(),
                            CurrentPhoto = curPhoto,
                            CompleteReport = completeReport
                        };
                        result.Add(exportPhoto);
                        curPhoto++;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }

            return result;
        }
        /// <summary>
        /// Uploads a built export directly and, on success, re-keys local data and sends the
        /// photos. The id the server returns decides the outcome: any value above zero counts as
        /// success, while zero or less shows the not-completed or not-uploaded message. Being async
        /// void, it cannot be awaited and reports errors only through the log and a message.
        /// </summary>
        public async void CompleteTemplate(Domain.Server.Export export, int completeReport, List<ExportPhoto> exportPhotos)
        {

            try
            {
                // The loading overlay is shown before the connectivity check; the finally block
                // hides it even on the early return.
                UserDialogs.Instance.ShowLoading("Uploading...");
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }

                int newInvId = await Common.exportAPI.ExportReport(export);
                if (newInvId > 0)
                {

                    // When the server assigns a different id, local rows are moved to it first and
                    // the photos are then sent under that id; a completion also updates the
                    // address under the new id. For example, local 7 exported as 512 re-keys 7 to
                    // 512 and sends each photo with InventoryId 512. If the same id comes back, no
                    // photos are sent from here.
                    if (newInvId > 0 && newInvId != inventoryId)
                    {
                        updateInventoryId(inventoryId, newInvId);
                        // CompletePhoto is async void, so it is started without being awaited; the
                        // success message and navigation below follow without waiting for the
                        // photo uploads.
                        CompletePhoto(exportPhotos, newInvId);

                        if (completeReport == 1)
                        {
                            exportService.updateAddress(newInvId);
                        }
                    }
                    if (completeReport == 1)
                        Common.DisplaySuccessMessage(ResourceMessage.rptCompleted);
                    else
                        Common.DisplaySuccessMessage(ResourceMessage.rptUploaded);

                    // Replaces the flyout's detail stack with a new dashboard for the current
                    // account.
                    NavigateTo(new DashboardPage(accountNo));
                }
                else
                {


                    if (completeReport == 1)
                    {
                        Common.DisplayErrorMessage(ResourceMessage.rptNotComplete);
                    }
                    else
                    {
                        Common.DisplayErrorMessage(ResourceMessage.rptNotUpload);
                    }
                }



            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

                UserDialogs.Instance.HideLoading();

            }
            finally
            {

                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Sends the photos one at a time, awaiting each, after setting both the photo's and its
        /// log's InventoryId to the new id; the ExportPhoto objects are changed in place. The first
        /// failure stops the remaining uploads, and the loading overlay is hidden when the loop
        /// ends or fails.
        /// </summary>
        public async void CompletePhoto(List<ExportPhoto> exportPhotos, int newInvId)
        {

            try
            {
                foreach (ExportPhoto exportPhoto in exportPhotos)
                {
                    exportPhoto.InvPhoto.InventoryId = newInvId;
                    exportPhoto.ExportLog.InventoryId = newInvId;
                    await Common.exportAPI.ExportPhoto(exportPhoto);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

                UserDialogs.Instance.HideLoading();

            }
            finally
            {

                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Replaces the flyout's Detail with a new blue-barred NavigationPage rooted at mPage,
        /// which discards the current navigation stack, this page included. It also re-enables the
        /// flyout swipe gesture, hides the navigation bar only on Windows platforms and closes the
        /// flyout menu; if Common.MasterPage is not a FlyoutPage, the cast throws and the error is
        /// logged and shown.
        /// </summary>
        void NavigateTo(Xamarin.Forms.Page mPage)
        {
            try
            {
                ((FlyoutPage)Common.MasterPage).Detail = new Xamarin.Forms.NavigationPage(mPage)
                {
                    BarBackgroundColor = Color.FromHex("#0274BE"),
                    BarTextColor = Color.White
                };
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    Xamarin.Forms.NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    Xamarin.Forms.NavigationPage.SetHasNavigationBar(mPage, true);
                }
                ((FlyoutPage)Common.MasterPage).IsPresented = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }
        /// <summary>
        /// Records a video with the rear camera and keeps it in the page's fields. The device must
        /// report a camera and support both photo and video capture, otherwise a notice is shown.
        /// Camera and storage permissions are requested together if either is missing, and
        /// recording goes ahead only when both end up granted.
        /// </summary>
        private async void BtnTakeVideo_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported || !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
                {
                    await DisplayAlert(ResourceMessage.notification, ResourceMessage.noCamera, "OK");
                    return;
                }
                var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The request returns a dictionary of statuses, from which both permissions
                    // are read back.
                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }

                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    Common.DisplayInfoMessage($"Only take 3 minutes video will be recorded.");
                    // Recording is capped at three minutes at low quality; a cancelled capture
                    // returns null and leaves the previous fields unchanged.
                    var file = await Plugin.Media.CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions
                    {
                        DesiredLength = TimeSpan.FromMinutes(3),
                        Quality = Plugin.Media.Abstractions.VideoQuality.Low,
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    });

                    if (file != null)
                    {

                        // The whole video stream is read into memory, and the path and extension
                        // come from the saved file.
                        byte[] image = Common.StreamToImage(file.GetStream());
                        videoBytes = image;
                        filePath = file.Path;
                        string extension = Path.GetExtension(file.Path);
                        fileExtension = extension;
                    }
                }
                else
                {
                    Common.DisplayInfoMessage("Permissions Denied, Unable to take video.");
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }
        /// <summary>
        /// Logs in against the user API and, on an OK result, stores the account number, user name,
        /// password, email, token and full name in Common for later requests. Locked-out and
        /// unapproved results show their messages, any other result changes nothing, and a failed
        /// response shows the server's error. The loading overlay is hidden in finally on every
        /// path, including the offline return.
        /// </summary>
        public async Task Authenticate(string userName, string password)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }

                string deviceId = Common.DeviceId;
                Response response = await Common.userAPI.Authentication(userName, password, true, deviceId);
                if (response.IsSucess)
                {
                    LoginUser result = response.Value as LoginUser;

                    // The result string is compared with isLogin member names converted by
                    // ToString.
                    if (result.Result == isLogin.OK.ToString())
                    {
                        Common.AccountNumber = result.AccountNumber;
                        Common.UserName = result.UserName;
                        Common.Password = password;
                        Common.EmailAddress = result.EmailAddress;
                        Common.Token = result.Token;
                        // The full name is the first name and surname joined by one space.
                        Common.FullName = result.FirstName + " " + result.SurName;
                    }
                    else if (result.Result == isLogin.IsLockedOut.ToString())
                    {
                        Common.DisplayErrorMessage(ResourceMessage.accLockout);
                    }
                    else if (result.Result == isLogin.UnApproved.ToString())
                    {
                        Common.DisplayErrorMessage(ResourceMessage.accExpired);
                    }

                }
                else
                {
                    Common.DisplayErrorMessage(response.ErrorMessage);
                }
                return;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return;
            }
            finally
            {

                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Only forces a full garbage collection; it releases none of the page's fields or
        /// services.
        /// </summary>
        public void Dispose()
        {

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
