/*
 * Copies a report downloaded from the server into local tables as a new report of the type held in
 * convertReport. ConvertToOnlineTable fetches the inventory download and then calls the Convert*
 * methods in a fixed order. ConvertAddress runs first because it reserves the new local id in the
 * shared field newInvId, and every later record is stamped with that id. The other steps map
 * server records to local ones. What they keep depends on convertReport, the source job type and
 * the popup's check boxes. Each step logs and shows any exception and reports a bool result.
 */
using Acr.UserDialogs;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    public partial class ConvertReportConfirmPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Runs the whole conversion for the field addressData's InventoryId and blocks on each
        /// async call through .Result. It is driven from a BackgroundWorker, which is where e and
        /// the cancellation checks come from. It returns false when the server call fails, when
        /// ConvertAddress fails or when an exception is thrown. If the download value is not an
        /// InventoryDownloadBase, nothing is written, Clean is skipped and false is returned.
        /// </summary>
        public async Task<bool> ConvertToOnlineTable(DoWorkEventArgs e)
        {
            bool isSucess = false;
            try
            {
                var serverResponse = Common.addressAPI.GetInventoryDownload(addressData.InventoryId).Result;

                if (serverResponse.IsSucess)
                {
                    // The as cast yields null for any other value type, and isSucess then stays
                    // false.
                    var downloadResult = serverResponse.Value as Domain.Server.InventoryDownloadBase;

                    if (downloadResult != null)
                    {

                        // An incomplete source report (AddressData present but not Completed)
                        // clears isUnlocked. The address and inv data steps receive this as
                        // IsAddCheckInId, so such a source is never linked through origCheckinID.
                        bool isUnlocked = true;
                        if (downloadResult.AddressData != null && !downloadResult.AddressData.Completed)
                        {
                            isUnlocked = false;
                        }

                        // The address step must come first because it sets newInvId. It is also
                        // the only step whose failure stops the conversion before any other table
                        // is written.
                        isSucess = ConvertAddress(downloadResult.AddressData, isUnlocked).Result;
                        if (!isSucess)
                        {
                            return false;
                        }

                        // From here each step's result overwrites isSucess without stopping the
                        // run, so the value returned is that of the last step executed.
                        isSucess = ConvertPropertyInfo(downloadResult.PropertyInfo).Result;

                        isSucess = ConvertAdditionalQuestion(downloadResult.InvAdditionalQuestion).Result;

                        // The source report's job type is passed in the parameter named
                        // convertToReport. This step runs before ConvertInvRooms, which counts
                        // these saved items when it orders rooms.
                        isSucess = ConvertInvData(downloadResult.InvDatas, addressData.InventoryId, e, downloadResult.AddressData.JobType, isUnlocked).Result;

                        isSucess = ConvertInvRooms(downloadResult.InvRooms, e).Result;

                        // SOC data is skipped for Mid Term and Inventory targets. Actions are
                        // copied only when both the source and the target are Check Out.
                        if (convertReport != "Mid Term" && convertReport != "Inventory")
                        {
                            isSucess = ConvertSOCData(downloadResult.SOCDatas, e).Result;

                            if (addressData.JobType == "Check Out" && convertReport == "Check Out")
                            {
                                isSucess = ConvertActions(downloadResult.ActionsList, e).Result;
                            }
                        }
                        // Inspection item headers and inspection items are copied for every target
                        // type.
                        isSucess = CopyInspectionItemHeaders(e, downloadResult.InspectionItemHeaders).Result;
                        isSucess = ConvertInspItem(downloadResult.InspectionItems, e).Result;
                        // Photos are copied only when imgCheck is ticked. The inv data list is
                        // passed along with them.
                        if (imgCheck.IsChecked)
                        {
                            isSucess = ConvertInvPhoto(downloadResult.InvPhotos, e, downloadResult.InvDatas).Result;
                        }
                        // Tenant comments are fetched in a second server call, only for a Check
                        // Out target. Each comment, each additional comment and each comment photo
                        // is restamped with newInvId so it belongs to the new report.
                        if (convertReport.Equals("Check Out"))
                        {
                            var tenantCommentResponse = Common.addressAPI.GetTenantCommentsList(addressData.InventoryId, convertReport).Result;
                            if (tenantCommentResponse.IsSucess)
                            {
                                var tenantResult = tenantCommentResponse.Value as System.Collections.Generic.List<Domain.Server.TenantApprovalTenantComments>;
                                if (tenantResult != null)
                                {
                                    foreach (Domain.Server.TenantApprovalTenantComments tenantComments in tenantResult)
                                    {
                                        tenantComments.ReportNumber = newInvId;
                                        isSucess = convertReportService.SaveTenantComment(tenantComments);

                                        if (tenantComments.TenantAdditionalComments != null && tenantComments.TenantAdditionalComments.Count > 0)
                                        {
                                            foreach (var additionTenantComment in tenantComments.TenantAdditionalComments)
                                            {
                                                additionTenantComment.ReportNumber = newInvId;
                                                // The result of saving an additional comment is not
                                                // captured, so it does not affect isSucess.
                                                convertReportService.SaveAdditionalTenantComment(additionTenantComment);
                                            }
                                        }


                                        if (tenantComments.TenantApprovalTenantCommentsPhotos != null && tenantComments.TenantApprovalTenantCommentsPhotos.Count > 0)
                                        {
                                            foreach (var tenantComment in tenantComments.TenantApprovalTenantCommentsPhotos)
                                            {
                                                tenantComment.ReportNumber = newInvId;
                                                isSucess = convertReportService.SaveTenantCommentPhotos(tenantComment);
                                            }
                                        }
                                    }
                                }
                            }


                            // This covers converting any other report type into a Check Out when
                            // the download has photos. The old and new ids both go to
                            // ConvertOnlineInvPhotoOnCheckOut, and its result is discarded.
                            if (addressData.JobType != "Check Out" && convertReport == "Check Out" && (downloadResult.InvPhotos != null && downloadResult.InvPhotos.Count > 0))
                            {
                                _ = ConvertOnlineInvPhotoOnCheckOut(downloadResult.InvPhotos, e, addressData.InventoryId, newInvId).Result;
                            }
                        }

                        // Runs only after a download was parsed, whatever the individual steps
                        // returned.
                        Clean(newInvId);
                    }
                }
                else
                {
                    // On a server failure its message is shown and false is returned, because
                    // isSucess is still at its initial value.
                    Common.DisplayErrorMessage(serverResponse.ErrorMessage);
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                // The full exception is logged and only its message is shown. This method does not
                // roll back rows that earlier steps already saved.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        #region Converting Online data to local database

        /// <summary>
        /// Reserves the next local report id and writes the new address row. The parameter
        /// addressData shadows the class field of the same name, so here it means the downloaded
        /// server record. IsAddCheckInId controls whether the new row is linked back to the source.
        /// </summary>
        public async Task<bool> ConvertAddress(Domain.Server.AddressData addressData, bool IsAddCheckInId)
        {
            bool isSucess = false;
            try
            {
                Domain.Local.IdTable idTable = idTableService.GetLastIdTable();
                // If the last counter has CounterNumber 41, the new id is 42. If there is no
                // counter row yet, the new id is 1.
                int lastInvId = idTable != null ? idTable.CounterNumber + 1 : 1;

                // The existing counter row is updated in place through its CounterID, or a first
                // row is created. The counter is saved before the address, so the id is used up
                // even if the address save fails.
                idTableService.SaveIdTable(idTable != null ? new Domain.Local.IdTable() { CounterID = idTable.CounterID, CounterNumber = lastInvId } : new Domain.Local.IdTable() { CounterNumber = lastInvId });
                // newInvId is the shared field that every later Convert* step writes into its
                // records.
                newInvId = lastInvId;

                // The audit entry records the source id, the source job type and the local time in
                // dd/MM/yyyy | HH:mm:ss form.
                string addAuditTrail = addressData.InventoryId.ToString() + " - " + addressData.JobType + " - " + String.Format("{0:dd/MM/yyyy | HH:mm:ss}", DateTime.Now);

                if (addressData != null)
                {
                    // The new row takes the target type as its JobType. It starts as not
                    // completed, not exported and with LocalRecord 0. Its creation time is written
                    // as yyyy-MM-dd HH:mm:ss.ffffff.
                    Domain.Local.address onlineAddress = new Domain.Local.address
                    {
                        Addr1 = addressData.Addr1,
                        Addr2 = addressData.Addr2,
                        County = addressData.County,
                        Invoiced = addressData.Invoiced,
                        Lock = addressData.Lock,
                        Postcode = addressData.Postcode,
                        PreparedBy = addressData.PreparedBy,
                        TenantName = addressData.TenantName,
                        TownCity = addressData.TownCity,
                        InventoryID = newInvId,
                        JobType = convertReport,
                        LocalCreatedDateTime = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        LocalRecord = 0,
                        Completed = false,
                        CompletedDateTime = null,
                        Exported = false,
                        ExportedDateTime = null,
                        origCheckinID = 0,
                        Client = addressData.Client,
                        AuditTrail = addressData.AuditTrail,
                        ReportTitle = addressData.ReportTitle
                    };

                    // The source id is linked only when converting to Check Out, the source id is
                    // above 10001, the source is unlocked and the source type is one of the five
                    // listed. For example, a completed Check In 10500 gives origCheckinID 10500.
                    // Source id 10001 itself leaves origCheckinID at 0.
                    if ((convertReport == "Check Out" && addressData.InventoryId > 10001) && IsAddCheckInId)
                    {
                        if (addressData.JobType == "Check In" || addressData.JobType == "Inventory" || addressData.JobType == "Inventory + Check In" || addressData.JobType == "Schedule of Condition" || addressData.JobType == "Mid Term")
                        {
                            onlineAddress.origCheckinID = addressData.InventoryId;
                        }
                    }

                    // An existing trail gets the new entry appended after a comma. Otherwise the
                    // entry starts the trail.
                    if (onlineAddress.AuditTrail != null)
                    {
                        onlineAddress.AuditTrail = onlineAddress.AuditTrail + ", " + addAuditTrail;
                    }
                    else
                    {
                        onlineAddress.AuditTrail = addAuditTrail;
                    }

                    isSucess = convertReportService.SaveAddress(onlineAddress);
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the downloaded rooms into the new report and shifts their order numbers by one.
        /// Key Exchange rooms are dropped for Mid Term and Inventory targets.
        /// </summary>
        public async Task<bool> ConvertInvRooms(System.Collections.Generic.List<Domain.Server.InvRoom> invRooms, DoWorkEventArgs e)
        {
            bool isSucess = false;
            ReportService reportService = new ReportService();
            try
            {
                // A pending cancel sets e.Cancel and returns true, so this step does not report it
                // as a failure. The same pattern is used in the other list steps.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                // An empty list counts as success.
                if (invRooms != null && invRooms.Count() > 0)
                {
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        invRooms = invRooms.Where(x => x.RoomName != "Key Exchange").ToList();
                    }
                }
                else
                {
                    isSucess = true;
                }




                // Room order rule: the server order is raised by one. The exception is an order-0
                // room named Front of Property, Rear of Property, Meter Cupboard or Key Exchange,
                // which keeps 0 unless the new report already holds inv data items under its
                // label. For example, Bedroom at 0 becomes 1, Front of Property at 0 with no items
                // stays 0, and order 3 becomes 4.
                if (invRooms.Count() > 0)
                {
                    for (int i = 0; i < invRooms.Count(); i++)
                    {
                        var invRoom = new Domain.Local.invrooms()
                        {
                            InventoryID = newInvId,
                            RoomLabel = invRooms[i].RoomLabel,
                            RoomName = invRooms[i].RoomName,
                        };
                        if (invRooms[i].RoomOrder == 0)
                        {
                            if (invRooms[i].RoomName != "Front of Property" && invRooms[i].RoomName != "Rear of Property" && invRooms[i].RoomName != "Meter Cupboard" && invRooms[i].RoomName != "Key Exchange")
                                invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                            else if (reportService.GetItemCountByInvData(newInvId, invRooms[i].RoomLabel) > 0)
                                invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                            else
                                invRoom.RoomOrder = invRooms[i].RoomOrder;
                        }
                        else
                            invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                        // A room whose label and name already exist for newInvId is skipped. If
                        // its order number is already taken, it moves up one place, and that
                        // bumped order is not checked again.
                        if (!roomService.isExistInvRooms(newInvId, invRoom.RoomLabel, invRoom.RoomName))
                        {
                            if (!roomService.isExistRoomsOrder(newInvId, invRoom.RoomOrder))
                                isSucess = convertReportService.SaveInvRooms(invRoom);
                            else
                            {
                                invRoom.RoomOrder = invRoom.RoomOrder + 1;
                                isSucess = convertReportService.SaveInvRooms(invRoom);
                            }
                        }
                    }
                }
                else
                {
                    isSucess = true;
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the downloaded item rows into the new report. Null Qty, ItemId and
        /// IsPortableAppliance become their defaults, so a null ItemId is saved as item_id 0.
        /// inventoryId is the source id, convertToReport is the source job type, and IsAddCheckInId
        /// allows linking back to the source.
        /// </summary>
        public async Task<bool> ConvertInvData(System.Collections.Generic.List<Domain.Server.InvData> invDatas, int inventoryId, DoWorkEventArgs e, string convertToReport, bool IsAddCheckInId)
        {
            bool isSucess = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                if (invDatas != null && invDatas.Count() > 0)
                {
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        invDatas = invDatas.Where(x => x.RoomName != "Key Exchange").ToList();
                    }
                }
                else
                {
                    isSucess = true;
                }

                if (invDatas.Count() > 0)
                {
                    // Rows are saved in ItemId order, and null ItemIds sort first.
                    invDatas = invDatas.OrderBy(x => x.ItemId).ToList();
                    for (int i = 0; i < invDatas.Count(); i++)
                    {
                        // DateTimeAdded is read with en-GB culture (day before month) and
                        // rewritten as yyyy-MM-dd HH:mm:ss.ffffff.
                        var invData = new Domain.Local.invdata()
                        {
                            InventoryID = newInvId,
                            RoomName = invDatas[i].RoomName,
                            RoomLabel = invDatas[i].RoomLabel,
                            SectionName = invDatas[i].SectionName,
                            TypeName = invDatas[i].TypeName,
                            ItemName = invDatas[i].ItemName,
                            Brand = invDatas[i].Brand,
                            Qty = invDatas[i].Qty.GetValueOrDefault(),
                            Colour = invDatas[i].Colour,
                            DateTimeAdded = String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(invDatas[i].DateTimeAdded, new System.Globalization.CultureInfo("en-GB"))),
                            item_id = invDatas[i].ItemId.GetValueOrDefault(),
                            OrigCheckinID = 0,
                            IsPortableAppliance = invDatas[i].IsPortableAppliance.GetValueOrDefault(),
                        };

                        // The link-back rule is the same as in ConvertAddress, checked against the
                        // source job type passed in.
                        if ((inventoryId > 10001 && convertReport == "Check Out") && IsAddCheckInId)
                        {
                            if (convertToReport == "Check In" || convertToReport == "Inventory" || convertToReport == "Inventory + Check In" || convertToReport == "Schedule of Condition" || convertToReport == "Mid Term")
                            {
                                invData.OrigCheckinID = inventoryId;
                            }
                        }

                        // Smoke Alarm and CM Alarm rows are kept only if some row of the same
                        // section in the download has a non-blank ItemName. Otherwise every row of
                        // that section is dropped.
                        bool isAdd = true;
                        if (!String.IsNullOrEmpty(invData.SectionName))
                        {
                            if (invData.SectionName.Equals("Smoke Alarm") || invData.SectionName.Equals("CM Alarm"))
                            {
                                if (invDatas.Where(x => invData.SectionName.Equals(x.SectionName) && !String.IsNullOrEmpty(x.ItemName) && !String.IsNullOrWhiteSpace(x.ItemName)).Count() > 0)
                                {
                                    string section = string.Empty;
                                    if (invData.SectionName.Equals("Smoke Alarm"))
                                    {
                                        // UpdateAlarmTypeOnConvert is called with the highest
                                        // ItemId in the list, gated by IsUpdateSmokeType. This
                                        // method does not change that flag itself.
                                        if (IsUpdateSmokeType == false)
                                        {
                                            UpdateAlarmTypeOnConvert(invData.SectionName, newInvId, invDatas.Max(x => x.ItemId).Value);
                                        }
                                        // Kept alarm rows are moved into the section name held in
                                        // smokeAlarmSection or cmAlarmSection, depending on their
                                        // source section.
                                        section = smokeAlarmSection;
                                    }
                                    else if (invData.SectionName.Equals("CM Alarm"))
                                    {
                                        if (IsUpdateCMType == false)
                                        {
                                            UpdateAlarmTypeOnConvert(invData.SectionName, newInvId, invDatas.Max(x => x.ItemId).Value);
                                        }
                                        section = cmAlarmSection;
                                    }

                                    // Type names map as follows: Location/Notes becomes Notes,
                                    // PowerType becomes "How is the alarm powered", and Photos
                                    // stays Photos. Exists and Works rows are dropped. Any other
                                    // type keeps its original section and name.
                                    if (!String.IsNullOrEmpty(invData.TypeName))
                                    {
                                        if (invData.TypeName.Equals("Location/Notes"))
                                        {
                                            invData.SectionName = section;
                                            invData.TypeName = "Notes";
                                        }
                                        else if (invData.TypeName.Equals("PowerType"))
                                        {
                                            invData.SectionName = section;
                                            invData.TypeName = "How is the alarm powered";
                                        }
                                        else if (invData.TypeName.Equals("Photos"))
                                        {
                                            invData.SectionName = section;
                                            invData.TypeName = "Photos";
                                        }
                                        else if (invData.TypeName.Equals("Exists") || invData.TypeName.Equals("Works"))
                                        {
                                            isAdd = false;
                                        }
                                    }
                                }
                                else
                                {
                                    isAdd = false;
                                }
                            }
                        }

                        // Meter Cupboard rows always keep their condition, additional comments and
                        // notes. In other rooms each field is copied only when its check box is
                        // ticked: imgConditionCheck for Condition, imgExtentCheck for
                        // AdditionalComments and imgCommentsCheck for Notes.
                        if (invData.RoomName.Equals("Meter Cupboard"))
                        {
                            invData.Condition = invDatas[i].Condition;
                            invData.AdditionalComments = invDatas[i].AdditionalComments;
                            invData.Notes = invDatas[i].Notes;
                        }
                               else
                            {
                                if (imgConditionCheck.IsChecked)
                                {
                                    invData.Condition = invDatas[i].Condition;
                                }
                                if (imgExtentCheck.IsChecked)
                                {
                                    invData.AdditionalComments = invDatas[i].AdditionalComments;
                                }
                                if (imgCommentsCheck.IsChecked)
                                {
                                    invData.Notes = invDatas[i].Notes;
                                }
                            }

                        // The result is that of the last saved row. Dropped rows leave isSucess
                        // unchanged.
                        if (isAdd)
                        {
                            isSucess = convertReportService.SaveInvData(invData);
                        }
                    }
                }
                else
                {
                    isSucess = true;
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the single property info record under newInvId. A null record returns false.
        /// </summary>
        public async Task<bool> ConvertPropertyInfo(Domain.Server.PropertyInfo propertyInfo)
        {
            bool isSucess = false;
            try
            {
                if (propertyInfo != null)
                {
                    var info = new Domain.Local.propertyinfo
                    {
                        InventoryID = newInvId,
                        Furnished = propertyInfo.Furnished,
                        GeneralNotes = propertyInfo.GeneralNotes,
                        Landlord = propertyInfo.Landlord,
                        Occupied = propertyInfo.Occupied,
                        PropertyType1 = propertyInfo.PropertyType1,
                        PropertyType2 = propertyInfo.PropertyType2,
                        Recommendations = propertyInfo.Recommendations,
                        TenantPresent = propertyInfo.TenantPresent
                    };

                    isSucess = convertReportService.SavePropertyInfo(info);
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the additional questions record. The fuse box, water meter and stop tap locations
        /// are always copied.
        /// </summary>
        public async Task<bool> ConvertAdditionalQuestion(Domain.Server.InvAdditionalQuestion invAdditionalQuestion)
        {
            bool isSucess = false;
            try
            {
                if (invAdditionalQuestion != null)
                {
                    var info = new Domain.Database.InvAdditionalQuestions
                    {
                        InventoryID = newInvId,
                        LocationFuseBox = invAdditionalQuestion.LocationFuseBox,
                        LocationWaterMeter = invAdditionalQuestion.LocationWaterMeter,
                        LocationStopTap = invAdditionalQuestion.LocationStopTap
                    };

                    // Evidence answers and the gas, EICR and PAT certificate checks and expiry
                    // dates are carried over only when imgCommentsCheck is ticked.
                    if (imgCommentsCheck.IsChecked)
                    {
                        info.EvidenceofPets = invAdditionalQuestion.EvidenceofPets;
                        info.Evidenceofsmoking = invAdditionalQuestion.Evidenceofsmoking;
                        info.Evidenceofunauthorisedtenants = invAdditionalQuestion.Evidenceofunauthorisedtenants;

                        info.GasCertChecked = invAdditionalQuestion.GasCertChecked;
                        info.GasCertExpiryDate = invAdditionalQuestion.GasCertExpiryDate;
                        info.EICRCertChecked = invAdditionalQuestion.EICRCertChecked;
                        info.EICRCertExpiryDate = invAdditionalQuestion.EICRCertExpiryDate;
                        info.PATCertChecked = invAdditionalQuestion.PATCertChecked;
                        info.PATCertExpiryDate = invAdditionalQuestion.PATCertExpiryDate;
                    }
                    // This record is saved through reportService rather than convertReportService.
                    isSucess = reportService.SaveAdditionalQuestion(info);
                }
                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies each schedule of condition item with its comment and position. The result is that
        /// of the last save, and an empty list counts as success.
        /// </summary>
        public async Task<bool> ConvertSOCData(System.Collections.Generic.List<Domain.Server.SOCdata> sOCDatas, DoWorkEventArgs e)
        {
            bool isSucess = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                if (sOCDatas.Count() > 0)
                {
                    for (int i = 0; i < sOCDatas.Count(); i++)
                    {
                        var socData = new Domain.Local.socdata()
                        {
                            InventoryID = newInvId,
                            SOCitem = sOCDatas[i].SOCItem,
                            SOCcomment = sOCDatas[i].SOCComment,
                            ItemPosition = sOCDatas[i].ItemPosition
                        };
                        isSucess = convertReportService.SaveSocData(socData);
                    }
                }
                else
                {
                    isSucess = true;
                }

                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies each downloaded action, with its type, comments and ItemID, under newInvId.
        /// </summary>
        public async Task<bool> ConvertActions(System.Collections.Generic.List<Domain.Server.Actions> actions, DoWorkEventArgs e)
        {
            bool isSucess = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                if (actions.Count() > 0)
                {
                    for (int i = 0; i < actions.Count(); i++)
                    {
                        var action = new Domain.Local.Actions()
                        {
                            InventoryID = newInvId,
                            ActionType = actions[i].ActionType,
                            Comments = actions[i].Comments,
                            ItemID = actions[i].ItemId
                        };
                        convertReportService.SaveAction(action);
                    }
                }
                else
                {
                    isSucess = true;
                }
                return isSucess;


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies inspection items under newInvId as ReportID. The answers depend on the source job
        /// type, read from the class field addressData rather than a parameter.
        /// </summary>
        public async Task<bool> ConvertInspItem(System.Collections.Generic.List<Domain.Server.InspectionItem> inspItems, DoWorkEventArgs e)
        {
            bool isSucess = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                if (inspItems.Count() > 0)
                {
                    for (int i = 0; i < inspItems.Count(); i++)
                    {
                        var invInspItem = new Domain.Local.InspectionItem()
                        {
                            ReportID = newInvId,
                            ItemID = inspItems[i].ItemId,
                            FieldType = inspItems[i].FieldType,
                            FieldName = inspItems[i].FieldName,

                            GuidanceNotes = inspItems[i].GuidanceNotes,
                            FieldOptions = inspItems[i].FieldOptions
                        };
                        // Answers are copied as they are for most source types. For Legionella
                        // Risk Assessment and Inspection sources they are kept only when
                        // imgCheckAns is ticked, and are otherwise set to an empty string.
                        if (addressData.JobType != "Legionella Risk Assessment" && addressData.JobType != "Inspection")
                        {
                            invInspItem.FieldAnswer = inspItems[i].FieldAnswer;
                        }
                        else
                        {
                            invInspItem.FieldAnswer = imgCheckAns.IsChecked ? inspItems[i].FieldAnswer : "";
                        }
                        isSucess = convertReportService.SaveInspItem(invInspItem);
                    }
                }
                else
                {
                    isSucess = true;
                }

                return isSucess;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        #endregion
    }
}
