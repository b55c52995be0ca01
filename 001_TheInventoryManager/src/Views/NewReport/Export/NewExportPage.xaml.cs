/*
 * Lets a user review an inventory report in tabs and then either upload it as a draft or mark it
 * complete and upload it. The constructor builds the Details, Check In and Signature views into
 * three stack layouts, and the tab buttons switch which one is visible. Both the upload and
 * complete buttons follow the same path: confirm, check the connection, re-authenticate with the
 * stored credentials, read the FixFlo setting, then build the export through FillExportData and
 * FillExportPhoto. The result goes to ExportProgressPopupPage, and a successful run ends on the
 * dashboard. The completeReport flag (0 upload, 1 complete) runs through every step and marks the
 * report Completed only when it is 1.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Dashboard;
using TheInventoryManager.Views.LoginDetails;
using TheInventoryManager.Views.NewReport.Export.ContentViews;
using TheInventoryManager.Views.Popup.ConfirmAddress;
using TheInventoryManager.Views.Popup.Export;
using TheInventoryManager.Views.Popup.ProgressPopup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using FlyoutPage = Xamarin.Forms.FlyoutPage;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Resource;

namespace TheInventoryManager.Views.NewReport.Export
{
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NewExportPage : global::Xamarin.Forms.ContentPage, IDisposable
    {
        
        /// <summary>
        /// Local id of the inventory report. It keys every exportService lookup and is passed to
        /// each child view and popup.
        /// </summary>
        private int inventoryId;

        /// <summary>
        /// Report type string from the caller. The constructor matches it against exact literals to
        /// choose the tabs, and it is copied into every ExportLog.
        /// </summary>
        private string reportType;

        /// <summary>
        /// Account number written into the address data, export logs and dashboard navigation. It
        /// is set from Common.AccountNumber at construction and set again after each successful
        /// re-authentication in the upload and complete handlers.
        /// </summary>
        private int accountNo;

        /// <summary>
        /// Passed unchanged to ExportProgressPopupPage on both upload and complete.
        /// </summary>
        private UploadVideo uploadVideo;
        private ExportService exportService;

        private SignatureService signatureService;

        private SettingsService settingsService;

        /// <summary>
        /// Cached FixFlo flag. GetFixFlo_Setting must run before FillExportData, because
        /// FillExportData reads this field to decide whether issue drafts go into the export.
        /// </summary>
        private bool isFixFloEnabled = false;

        private bool Tab1Visible = false, Tab2Visible = false, Tab3Visible = false;

        /// <summary>
        /// Builds one DetailsView, one CheckInView and one SignatureView for the inventory and
        /// places them in stkTab1, stkTab2 and stkTab3. Details always starts as the visible tab.
        /// </summary>
        public NewExportPage(int inventoryId, string reportType, int accountNo, UploadVideo uploadVideo)
        {
            InitializeComponent();

            // Turns off the iOS safe-area inset, so the page content lays out across the full
            // screen, including areas under the status bar.
            On<iOS>().SetUseSafeArea(false);

            Common.Orientation(Orientation.Unspecified);

            this.inventoryId = inventoryId;
            this.reportType = reportType;
            this.uploadVideo = uploadVideo;
            // The account number comes from Common.AccountNumber here, not from the accountNo
            // argument.
            this.accountNo = Common.AccountNumber;

            this.exportService = new ExportService();
            this.signatureService = new SignatureService();
            this.settingsService = new SettingsService();
            // The views are created once, before the report-type branch, so each branch only
            // decides which stack layouts receive them.
            var dvDetails = new DetailsView(inventoryId);
            var dvCheckIn = new CheckInView(inventoryId, reportType);
            var dvSignature = new SignatureView(inventoryId);
            // On Windows targets the navigation bar gets a fixed colour and the two action labels
            // get their text set in code.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                grdNavigationBar.BackgroundColor = Color.FromHex("#0274be");
                lblUploadTemp.Text = "Store Template";
                lblComplete.Text = "Complete";
            }

            // "Check In" and "Inventory + Check In" share this branch. Only the tab label differs
            // between this branch and the next two; each adds all three views and shows Details
            // first.
            if (this.reportType == "Check In" || this.reportType == "Inventory + Check In")
            {
                checkInPage.Text = "Check In";
                checkInPage.IsVisible = true;

                stkTab1.Children.Add(dvDetails);
                stkTab2.Children.Add(dvCheckIn);
                stkTab3.Children.Add(dvSignature);
                stkTab1.IsVisible = true;
                stkTab2.IsVisible = false;
                stkTab3.IsVisible = false;
            }
            else if (this.reportType == "Check Out")
            {
                checkInPage.Text = "Check Out";
                checkInPage.IsVisible = true;

                stkTab1.Children.Add(dvDetails);
                stkTab2.Children.Add(dvCheckIn);
                stkTab3.Children.Add(dvSignature);
                stkTab1.IsVisible = true;
                stkTab2.IsVisible = false;
                stkTab3.IsVisible = false;
            }
            else if (this.reportType == "Schedule of Condition")
            {
                checkInPage.Text = "Check In/Out";
                checkInPage.IsVisible = true;

                stkTab1.Children.Add(dvDetails);
                stkTab2.Children.Add(dvCheckIn);
                stkTab3.Children.Add(dvSignature);
                stkTab1.IsVisible = true;
                stkTab2.IsVisible = false;
                stkTab3.IsVisible = false;
            }
            else
            {
                // Any other report type hides the Check In tab button and leaves stkTab2 empty.
                // Because that button is hidden, only btnDetails and btnSignature can change the
                // visible tab.
                checkInPage.IsVisible = false;
                stkTab1.Children.Add(dvDetails);
                stkTab3.Children.Add(dvSignature);
                stkTab1.IsVisible = true;
                stkTab3.IsVisible = false;
            }
        }

        /// <summary>
        /// Reads the FixFlo setting, stores it in isFixFloEnabled and returns it. If the setting
        /// row is missing, the field keeps its earlier value (false on a new page). On any
        /// exception it logs, shows the message and returns false without changing the field.
        /// </summary>
        public bool GetFixFlo_Setting()
        {
            try
            {
                // The setting name is the enum member's name as text.
                settings getResult = settingsService.GetSettingByName(Settings.FixFloEnabled.ToString());
                if (getResult != null)
                {
                    // Only the exact string "1" enables FixFlo. Values such as "true" or " 1" read
                    // as disabled.
                    isFixFloEnabled = getResult.sValue == "1" ? true : false;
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

        // Events

        private async void btnUploadTemp_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stkContainer = (StackLayout)sender;

                // Declining the confirmation ends the handler with no further checks.
                bool answer = await DisplayAlert(ResourceMessage.uploadReport, ResourceMessage.uploadReportMessage, "Confirm", "Cancel");
                if (answer)
                {
                    // Without a connection nothing is authenticated or built; the user only sees
                    // the connection-failure message.
                    if (!Common.isInternetConnected(this))
                    {
                        Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                        return;
                    }

                    //Checking UserName

                    if ((!String.IsNullOrWhiteSpace(Common.UserName) && !String.IsNullOrWhiteSpace(Common.Password)))
                    {
                        // With stored credentials, a fresh login runs first, and a failed login
                        // ends the upload silently at this point. A successful login refreshes
                        // accountNo because Common.AccountNumber may have changed.
                        var isAuthenticated = await LoginProcessing.Authenticate(Common.UserName, Common.Password);
                        if (!isAuthenticated)
                            return;

                        accountNo = Common.AccountNumber;
                    }
                    else
                    {
                        // With no stored username or password, the user may open the LoginDetails
                        // page. The upload stops either way and has to be started again once the
                        // user has logged in.
                        bool answerLogin = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin);
                        if (answerLogin)
                        {
                            FlyoutPage flyoutPage = (FlyoutPage)Common.MasterPage;
                            flyoutPage.Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Common.AccountNumber, true));
                        }
                        return;
                    }

                    // The return value is ignored. The call is made for its side effect on
                    // isFixFloEnabled, which FillExportData reads on the next line.
                    GetFixFlo_Setting();

                    // Fill Export Data

                    Domain.Server.Export export = FillExportData(inventoryId, 0);
                    // Both builders get completeReport 0, so the address is sent with Completed
                    // false and every log says "Upload". If FillExportData fails it returns null
                    // and the handler does nothing more; the error was already shown inside it.
                    List < ExportPhoto > exportPhotos = FillExportPhoto(inventoryId, 0);

                    if (export != null)
                    {
                        // The popup is opened on the main thread, so pushing it and hooking its
                        // events run on the UI thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ExportProgressPopupPage popup = new ExportProgressPopupPage(export, 0, exportPhotos, inventoryId, accountNo, uploadVideo);
                            PopupNavigation.PushAsync(popup);
                            popup.isRefresh += (s1, e1) =>
                            {
                                // The progress popup reports success through the event sender as a
                                // boolean. A false sender leaves the user on the popup's result
                                // with no completion popup.
                                if (Convert.ToBoolean(s1))
                                {
                                    ExportCompletePopupPage exportComple = new ExportCompletePopupPage();
                                    PopupNavigation.PushAsync(exportComple);
                                    exportComple.isRefresh += (sen, eve) =>
                                    {
                                        // Closing the completion popup replaces the flyout's
                                        // detail page with a new dashboard, which drops this page
                                        // from the stack.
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

        // Complete
        private void btnComplete_Clicked(object sender, EventArgs e)
        {
            try
            {
                var stkContainer = (StackLayout)sender;
                   
                // Completing starts with an address confirmation popup. Its isRefresh sender is a
                // string that selects the path: "OK" continues to export, "Edit" opens the address
                // editor, and anything else does nothing.
                ConfirmAddressPopupPage popup = new ConfirmAddressPopupPage(inventoryId);
                PopupNavigation.PushAsync(popup);

                popup.isRefresh += async (s1, e1) =>
                {
                    // The remaining steps match btnUploadTemp_Clicked, except that the completion
                    // confirmation comes first and the data is built with completeReport 1.
                    if (s1 as string == "OK")
                    {
                        bool answer = await DisplayAlert(ResourceMessage.completeReport, ResourceMessage.completeReportMessage, "Confirm", "Cancel");
                        if (!answer)
                            return;

                        //Checking UserName
                        if (!Common.isInternetConnected(this))
                        {
                            Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                            return;
                        }

                        // As in upload: stored credentials are re-checked before export, and
                        // missing credentials stop the flow after offering the login page.
                        if ((!String.IsNullOrWhiteSpace(Common.UserName) && !String.IsNullOrWhiteSpace(Common.Password)))
                        {
                            var isAuthenticated = await LoginProcessing.Authenticate(Common.UserName, Common.Password);
                            if (!isAuthenticated)
                                return;

                            accountNo = Common.AccountNumber;
                        }
                        else
                        {
                            bool answerLogin = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.strUpdateLogin);
                            if (answerLogin)
                            {
                                FlyoutPage flyoutPage = (FlyoutPage)Common.MasterPage;
                                flyoutPage.Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(Common.AccountNumber, true));
                            }

                            return;
                        }

                        // Must run before FillExportData so the issue-draft decision uses the
                        // current setting.
                        GetFixFlo_Setting();

                        // Fill Export Data
                        Domain.Server.Export export = FillExportData(inventoryId, 1);
                        // Flag 1 makes AddressData.Completed true and labels every ExportLog and
                        // the ExportInfo string "Complete".
                        List<ExportPhoto> exportPhotos = FillExportPhoto(inventoryId, 1);

                        if (export != null)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                               
                                // The progress popup receives flag 1, the same value used to build
                                // the data.
                                ExportProgressPopupPage getpopup = new ExportProgressPopupPage(export, 1, exportPhotos, inventoryId, accountNo, uploadVideo);
                                PopupNavigation.PushAsync(getpopup);
                                getpopup.isRefresh += (se, ev1) =>
                                {
                                    // A true sender means the export succeeded, and the completion
                                    // popup leads to the dashboard exactly as in upload.
                                    if (Convert.ToBoolean(se))
                                    {
                                        ExportCompletePopupPage exportComple = new ExportCompletePopupPage();
                                        PopupNavigation.PushAsync(exportComple);
                                        exportComple.isRefresh += (sen, eve) =>
                                        {                                       
                                            NavigateTo(new DashboardPage(accountNo));
                                        };
                                    }
                                };
                            });
                        }
                    }
                    else if (s1 as string == "Edit")
                    {
                        // The address editor reports through an EventPara whose isUpdated flag
                        // says whether the address was saved.
                        AddressPopupPage addpop = new AddressPopupPage(inventoryId);
                        PopupNavigation.PushAsync(addpop);
                        addpop.isRefresh += (se, ev) =>
                        {
                            var tmptitleBtn = ev as EventPara;
                            if (tmptitleBtn.isUpdated)
                            {
                                // After a saved edit, the whole handler runs again with the
                                // original sender and arguments. This reopens the address
                                // confirmation with the new address, so export only proceeds once
                                // the user answers "OK". A loop of edits keeps reopening that
                                // popup.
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
        /// Converts the local database rows for one inventory into the server Export object. Each
        /// list is assigned only when its query returns rows. Any exception, such as a date string
        /// DateTime.Parse cannot read, is logged and shown, and the method returns null, so callers
        /// get either a full Export or nothing. The method may also write to the local database: it
        /// stamps missing DateTimeAdded values and creates an empty signature row.
        /// </summary>
        public Domain.Server.Export FillExportData(int inventoryId, int completeReport)
        {
            // Created before the try block so that every section below fills the same object, and
            // sections with no rows leave their property untouched.
            Domain.Server.Export export = new Domain.Server.Export();
            try
            {
              

                List<InvRoom> invRooms = new List<InvRoom>();
                List<InvData> invDatas = new List<InvData>();
                List<Domain.Server.InspectionItemHeader> inspectionItemHeaders = new List<Domain.Server.InspectionItemHeader>();
                List<Domain.Server.InspectionItem> inspectionItems = new List<Domain.Server.InspectionItem>();
                List<SOCdata> SocDatas = new List<SOCdata>();
                List<Signature> Signatures = new List<Signature>();
                List<Domain.Server.Actions> Actions = new List<Domain.Server.Actions>();
                List<Domain.Server.IssueDraft> issueDrafts = new List<Domain.Server.IssueDraft>();

                // The photo count is read once. It feeds both ExportLog.PhotoCount and the final
                // ExportInfo string, so they stay consistent for this build.
                var countImages = exportService.GetInvPhotoByInvId(inventoryId).Count();
             
                //Object for Address

                address getAddress = exportService.GetAddressByInvId(inventoryId);

                // With no address row, AddressData is left unset, but the remaining sections are
                // still built.
                if (getAddress != null)
                {
                    // Exported is always true here, while Completed is true only for
                    // completeReport 1. LocalCreatedDateTime is parsed from the stored string, so
                    // an unparsable value throws and the whole method returns null.
                    AddressData addressData = new AddressData()
                    {
                        InventoryId = this.inventoryId,
                        AccountNo = accountNo,
                        Addr1 = getAddress.Addr1,
                        Addr2 = getAddress.Addr2,
                        Postcode = getAddress.Postcode,
                        TownCity = getAddress.TownCity,
                        County = getAddress.County,
                        JobType = getAddress.JobType,
                        PreparedBy = getAddress.PreparedBy,
                        TenantName = getAddress.TenantName,
                        Lock = getAddress.Lock,
                        OrigCheckinId = getAddress.origCheckinID,
                        Completed = completeReport == 1 ? true : false,
                        Exported = true,
                        Invoiced = getAddress.Invoiced,
                        AuditTrail = getAddress.AuditTrail,
                        Client = getAddress.Client,
                        LocalCreatedDateTime = DateTime.Parse(getAddress.LocalCreatedDateTime),
                        ReportTitle = getAddress.ReportTitle
                    };
                    export.AddressData = addressData;
                }

                // Object for Invoice Additional Question
                ReportService reportService = new ReportService();
                // The additional questions are copied only when a row exists with an ID above
                // zero. ToMode returns null if the copy throws.
                InvAdditionalQuestions getAdditionalQuestion = reportService.GetAdditionalQuesByInventoryId(inventoryId);
                if (getAdditionalQuestion != null)
                {
                    if (getAdditionalQuestion.ID > 0)
                        export.InvAdditionalQuestion = ToMode(getAdditionalQuestion);
                }

                // Object for Export Log
                ExportLog exportLog = new ExportLog()
                {
                    ConnectionStart = DateTime.Now,
                    AccountNumber = accountNo,
                    InventoryId = this.inventoryId,
                    ReportType = reportType,
                    Platform = "Android_" + App.version,
                    TIMVersion = App.AppVersionName,
                    UserName = Common.UserName,
                    ErrorMessage = "",
                    ExportType = completeReport == 1 ? "Complete" : "Upload",
                    PhotoCount = countImages.ToString(),
                };
                // The export log records the connection start at build time, the user, the report
                // type and the photo count taken above. Its ErrorMessage starts empty.
                export.ExportLog = exportLog;

                // Object for Property Info

                propertyinfo getpropInfo = exportService.GetPropInfoByInvId(inventoryId);
                // Property info is a single record per inventory and is copied only when found.
                if (getpropInfo != null)
                {
                    PropertyInfo propertyInfo = new PropertyInfo
                    {
                        InventoryId = getpropInfo.InventoryID,
                        PropertyType1 = getpropInfo.PropertyType1,
                        PropertyType2 = getpropInfo.PropertyType2,
                        Furnished = getpropInfo.Furnished,
                        GeneralNotes = getpropInfo.GeneralNotes,
                        Landlord = getpropInfo.Landlord,
                        Occupied = getpropInfo.Occupied,
                        Recommendations = getpropInfo.Recommendations,
                        TenantPresent = getpropInfo.TenantPresent
                    };

                    export.PropertyInfo = propertyInfo;
                }

                // Object for Invoice Rooms

                List<invrooms> getinvrooms = exportService.GetInvRoomsByInvId(inventoryId);
                // Room rows are mapped one to one in query order, keeping RoomOrder as stored.
                if (getinvrooms.Count() > 0)
                {

                    foreach (invrooms room in getinvrooms)
                    {
                        InvRoom invRoom = new InvRoom()
                        {
                            InventoryId = room.InventoryID,
                            RoomLabel = room.RoomLabel,
                            RoomName = room.RoomName,
                            RoomOrder = room.RoomOrder
                        };
                        invRooms.Add(invRoom);
                    }
                    // Assigned only when at least one room exists. An inventory with no rooms
                    // leaves InvRooms as the Export default.
                    export.InvRooms = invRooms;
                }

                // Object for Invoice Data
                List<invdata> getinvdata = exportService.GetInvDataByInvId(inventoryId);
                if (getinvdata.Count() > 0)
                {

                    foreach (invdata invdata in getinvdata)
                    {

                        InvData invData1 = new InvData()
                        {
                            InventoryId = invdata.InventoryID,
                            AdditionalComments = invdata.AdditionalComments,
                            Brand = invdata.Brand,
                            Colour = invdata.Colour,
                            Condition = invdata.Condition,
                            ItemId = invdata.item_id,
                            ItemName = invdata.ItemName,
                            Notes = invdata.Notes,
                            OrigCheckinId = invdata.OrigCheckinID,
                            Qty = invdata.Qty,
                            RoomLabel = invdata.RoomLabel,
                            RoomName = invdata.RoomName,
                            SectionName = invdata.SectionName,
                            TypeName = invdata.TypeName,
                            IsPortableAppliance = invdata.IsPortableAppliance,
                        };

                        // Builds a timestamp string for rows that lack one, in the form yyyy-MM-dd
                        // HH:mm:ss.ffffff with six fractional digits. It is computed for every
                        // row, but only used when the stored value is blank.
                        string _datetimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB")));
                        // A blank or whitespace DateTimeAdded is stamped: the new value is written
                        // back to the local row by d_id, so a later export sends the same time
                        // instead of a new one.
                        if (String.IsNullOrWhiteSpace(invdata.DateTimeAdded))
                        {
                            // Rows that already have a DateTimeAdded are parsed as stored and left
                            // unchanged in the database.
                            exportService.updateDatetimeAddedByInvId(inventoryId, _datetimeAdded, invdata.d_id);
                            invData1.DateTimeAdded = DateTime.Parse(_datetimeAdded);
                        }
                        else
                        {
                            invData1.DateTimeAdded = DateTime.Parse(invdata.DateTimeAdded);
                        }

                        invDatas.Add(invData1);
                    }
                    export.InvDatas = invDatas;
                }

                // Object for Inspection Item Header
                List<Domain.Local.InspectionItemHeader> getInspItemHeaderr = exportService.GetInspItemHeaderByInvId(inventoryId);
                // Inspection headers and items are plain field copies from the local types to the
                // server types with the same names, in query order.
                if (getInspItemHeaderr.Count() > 0)
                {
                    foreach (Domain.Local.InspectionItemHeader getItem in getInspItemHeaderr)
                    {
                        Domain.Server.InspectionItemHeader inspItem = new Domain.Server.InspectionItemHeader()
                        {
                            ReportId = getItem.ReportID,
                            ItemName = getItem.ItemName,
                            InspectionCategoryName = getItem.InspectionCategoryName,
                            InspectionCategoryId = getItem.InspectionCategoryID,
                            FieldCount = getItem.FieldCount,
                            InspectionSectionPosition = getItem.InspectionSectionPosition,                           
                            ItemId = getItem.ItemID,
                            ItemPosition = getItem.ItemPosition,
                            SubText = getItem.SubText,
                            TemplateTypeNumber = getItem.TemplateTypeNumber
                        };
                        inspectionItemHeaders.Add(inspItem);
                    }
                    export.InspectionItemHeaders = inspectionItemHeaders;
                }

                // Object for Inspection Item
                List<Domain.Local.InspectionItem> getInspItem = exportService.GetInspItemsByInvId(inventoryId);
                if (getInspItem.Count() > 0)
                {
                    foreach (Domain.Local.InspectionItem iItem in getInspItem)
                    {
                        Domain.Server.InspectionItem inspectionItem = new Domain.Server.InspectionItem()
                        {
                            ReportId = iItem.ReportID,
                            ItemId = iItem.ItemID,
                            FieldAnswer = iItem.FieldAnswer,
                            FieldName = iItem.FieldName,
                            FieldType = iItem.FieldType,
                            GuidanceNotes = iItem.GuidanceNotes,
                            FieldOptions = iItem.FieldOptions
                        };
                        inspectionItems.Add(inspectionItem);
                    }
                    export.InspectionItems = inspectionItems;
                }

                // Object for Soc Data
                List<socdata> getSocData = exportService.GetSocDataByInvId(inventoryId);
                if (getSocData.Count() > 0)
                {
                    foreach (socdata socdata in getSocData)
                    {
                        SOCdata soCdata = new SOCdata()
                        {
                            InventoryId = socdata.InventoryID,
                            ItemPosition = socdata.ItemPosition,
                            SOCComment = socdata.SOCcomment,
                            SOCItem = socdata.SOCitem
                        };
                        SocDatas.Add(soCdata);
                    }
                    export.SOCdatas = SocDatas;
                }

                // Object for Signature
                List<signatures> getSignature = exportService.GetSignaturesByInvId(inventoryId);

                // The signature list is never sent empty when the save succeeds. If rows exist,
                // each one is copied; otherwise a blank signature row is saved first.
                if (getSignature.Count() > 0)
                {

                    foreach (signatures sig_ in getSignature)
                    {
                        Signature signature = new Signature()
                        {
                            InventoryId = sig_.InventoryID,
                            AgentSignature = sig_.AgentSignature,
                            ClerkName = sig_.ClerkName,
                            TenantName = sig_.TenantName,
                            TennantSignature = sig_.TenantSignature,
                            VerifierName = sig_.VerifierName,
                            VerifierSignature = sig_.VerifierSignature
                        };
                        Signatures.Add(signature);
                    }
                    export.Signatures = Signatures;
                }
                else
                {
                    //First SAVE
                    signatures sig_ = new signatures()
                    {
                        InventoryID = inventoryId
                    };

                    // Only when the blank row saves does the export carry one Signature holding
                    // just the InventoryId. If the save fails, Signatures is left unset.
                    if (signatureService.SaveSignature(sig_))
                    {
                        Signatures.Add(new Signature() { InventoryId = inventoryId });
                        export.Signatures = Signatures;
                    }
                }

                // Object for Action
                List<Domain.Local.Actions> getActions = exportService.GetActionByInvId(inventoryId);

                if (getActions.Count() > 0)
                {
                    foreach (Domain.Local.Actions act in getActions)
                    {
                        Domain.Server.Actions actDb = new Domain.Server.Actions
                        {
                            ActionType = act.ActionType,
                            Comments = act.Comments,
                            InventoryId = act.InventoryID,
                            ItemId = act.ItemID
                        };
                        Actions.Add(actDb);
                    }
                    export.Actions = Actions;
                }

                // Issue drafts are exported only when GetFixFlo_Setting has already set this flag.
                // Without that call the field keeps its earlier value, false on a new page.
                if (isFixFloEnabled)
                {
                    // Object for Issue Draft

                    List<Domain.Local.IssueDraft> getIssueDrafts = exportService.GetAllIssueByInvId(inventoryId);

                    if (getIssueDrafts.Count() > 0)
                    {
                        foreach (Domain.Local.IssueDraft issDraft in getIssueDrafts)
                        {
                            Domain.Server.IssueDraft issue = new Domain.Server.IssueDraft()
                            {
                                FaultNotes = issDraft.FaultNotes,
                                InventoryId = issDraft.InventoryId,
                                IssueTitle = issDraft.IssueTitle,
                                Title = issDraft.Title,
                                UserId = Common.UserId,
                            };

                            Domain.Server.IssueDraftMedia issueDrafttMedia;

                            // Media is looked up per draft using both the inventory id and the
                            // draft id.
                            foreach (Domain.Local.IssueDraftMedia issueDrafttMd in exportService.GetAllIssuesDraftMediaByDraftId(issDraft.InventoryId, issDraft.Id))
                            {
                                // Only media linked to a stored photo (InvPhotoId above zero) is
                                // sent. Its bytes are loaded and encoded as Base64, and ShortDesc
                                // takes the parent draft's Title.
                                if (issueDrafttMd.InvPhotoId > 0)
                                {
                                    byte[] data = exportService.GetMediaByInvPhotoId(issueDrafttMd.InventoryId, issueDrafttMd.InvPhotoId);
                                    issueDrafttMedia = new Domain.Server.IssueDraftMedia()
                                    {
                                        Base64String = Convert.ToBase64String(data),
                                        IssueDrafId = issueDrafttMd.IssueDrafId,
                                        ShortDesc = issDraft.Title
                                    };
                                    issue.IssueDraftMedia.Add(issueDrafttMedia);
                                }
                            }
                            issueDrafts.Add(issue);
                        }
                        export.IssueDrafts = issueDrafts;
                    }
                }

                // UserName and ExportInfo are set last, after all sections have built without an
                // exception.
                export.UserName = Common.UserName;
                // A colon-separated summary of platform version, app version name, export type and
                // photo count. For example, a completed report with 12 photos gives "Android_" +
                // version + ":" + name + ":Complete:12".
                export.ExportInfo = "Android_" + App.version + ":" + App.AppVersionName + ":" + (completeReport == 1 ? "Complete" : "Upload") + ":" + countImages.ToString();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // Returning null tells both click handlers to skip opening the progress popup.
                return null;
            }

            return export;
        }

        /// <summary>
        /// Field-by-field copy of the local additional-questions row into the server model,
        /// including the certificate checks and expiry dates. Any exception during the copy returns
        /// null instead of propagating.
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
                    PATCertExpiryDate = invAdditional.PATCertExpiryDate,
                };

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps each local photo in its own ExportPhoto carrying its own ExportLog, so each photo
        /// can be sent on its own with its position in the batch. An inventory with no photos
        /// returns an empty list; an exception returns null after logging. The handlers pass that
        /// null on to the progress popup without checking it.
        /// </summary>
        public List<ExportPhoto> FillExportPhoto(int inventoryId, int completeReport)
        {
            List<ExportPhoto> exportPhotos = new List<ExportPhoto>();
            try
            {
                
                // Get  photos
                List<invphoto> invphotos = exportService.GetInvPhotoByInvId(inventoryId);

                // A 1-based position counter. With three photos the entries get CurrentPhoto 1, 2
                // and 3, each with PhotoTotal 3.
                int count = 1;
                if (invphotos.Count() > 0)
                {
                    foreach (invphoto photo in invphotos)
                    {
                        // ConnectionStart is taken separately for each photo as the list is built.
                        // The export type follows the same completeReport rule as FillExportData.
                        ExportPhoto expPhoto = new ExportPhoto
                        {
                            InvPhoto = new InvPhoto()
                            {
                                InventoryId = inventoryId,
                                Photo = photo.itemPhoto,
                                ItemId = photo.item_id
                            },
                            ExportLog = new ExportLog()
                            {
                                AccountNumber = accountNo,
                                ConnectionStart = DateTime.Now,
                                ExportType = completeReport == 1 ? "Complete" : "Upload",
                                InventoryId = inventoryId,
                                PhotoCount = invphotos.Count().ToString(),
                                Platform = "Android_" + App.version,
                                TIMVersion = App.AppVersionName,
                                ReportType = reportType,
                                UserName = Common.UserName,
                                ErrorMessage = "",
                            },
                            EmailAddress = Common.EmailAddress,
                            PhotoTotal = invphotos.Count(),
                            CurrentPhoto = count,
                            CompleteReport = completeReport
                        };
                        exportPhotos.Add(expPhoto);
                        // Incremented after each add, so CurrentPhoto matches the order of the
                        // photo query.
                        count++;
                    }
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }

            return exportPhotos;
        }

        // Back Button

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Returns to the previous page on this page's own navigation stack.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }    


        /// <summary>
        /// Replaces the flyout's detail with a new NavigationPage rooted at the given page, which
        /// discards the current detail stack. It then enables the flyout swipe gesture and closes
        /// the flyout menu.
        /// </summary>
        private void NavigateTo(Xamarin.Forms.Page mPage)
        {
            try
            {
                var m_NavPage = new NavigationPage(mPage);
                ((FlyoutPage)Common.MasterPage).Detail = m_NavPage;
                ((FlyoutPage)Common.MasterPage).IsGestureEnabled = true;

                // Windows targets hide the navigation bar, which fits the custom bar coloured in
                // the constructor; other platforms show it.
                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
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
        /// Each tab button shows exactly one of the three stack layouts and hides the other two, so
        /// only one tab is visible at a time.
        /// </summary>
        private void btnDetails_Cliked(object sender, EventArgs e)
        {
            try
            {
                stkTab1.IsVisible = true;
                stkTab2.IsVisible = false;
                stkTab3.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnCheckIn_Cliked(object sender, EventArgs e)
        {
            try
            {
                stkTab1.IsVisible = false;
                stkTab2.IsVisible = true;
                stkTab3.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnSignature_Cliked(object sender, EventArgs e)
        {
            try
            {
                stkTab1.IsVisible = false;
                stkTab2.IsVisible = false;
                stkTab3.IsVisible = true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Logs in through Common.userAPI with the device id. On an OK result it stores the session
        /// in Common: account number, user name, the supplied password, email, token and full name.
        /// Locked-out and unapproved results show messages; any other result changes nothing and
        /// shows nothing.
        /// </summary>
        public async Task Authenticate(string userName, string password)
        {
            try
            {
                // The loading dialog shown here is always hidden in the finally block, including
                // on the early return when there is no connection.
                UserDialogs.Instance.ShowLoading("Loading...");

                //Checking UserName
                if (!Common.isInternetConnected(this))
                {
                    Common.DisplayInfoMessage(ResourceMessage.checkIntenet);
                    return;
                }

                // The device id is sent along with the credentials on every authentication call.
                string device = Common.DeviceId;
                var response = await Common.userAPI.Authentication(userName, password, true, device);
                // IsSucess covers only the call itself. The login outcome still has to be read
                // from user.Result.
                if (response.IsSucess)
                {
                    LoginUser user = response.Value as LoginUser;
                    // Results are compared as enum member names, so the server has to return those
                    // exact strings.
                    if (user.Result == isLogin.OK.ToString())
                    {
                        Common.AccountNumber = user.AccountNumber;
                        Common.UserName = user.UserName;
                        Common.Password = password;
                        Common.EmailAddress = user.EmailAddress;
                        Common.Token = user.Token;
                        Common.FullName = $"{user.FirstName} {user.SurName}";
                    }
                    else if (user.Result == isLogin.IsLockedOut.ToString())
                    {
                        // Lockout and unapproved accounts only show a message; Common is left as
                        // it was.
                        Common.DisplayErrorMessage(ResourceMessage.accLockout);
                    }
                    else if (user.Result == isLogin.UnApproved.ToString())
                    {
                        Common.DisplayErrorMessage(ResourceMessage.accExpired);
                    }
                }
                else
                {
                    // A failed call shows the error message from the response.
                    Common.DisplayErrorMessage(response.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on every exit path, so the loading overlay never stays on screen.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Disposing forces a full garbage collection of every generation; the page releases no
        /// resources of its own here.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
