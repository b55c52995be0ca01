/*
 * Copies the contents of one inventory report, identified by address.InventoryID, into a new
 * report identified by the page's newInvId field. The copy covers rooms, item data, property info,
 * schedule-of-condition rows, actions, inspection headers and items, and photos. Each Convert
 * method loads the source rows through convertReportService, builds new entities that carry the
 * new id, and saves them one at a time. Checkboxes on the page decide which condition, comment and
 * answer values travel with them. Methods taking DoWorkEventArgs honour backgroundWorker
 * cancellation, and ConvertInvData and UpdateAlarmTypeOnConvert share an alarm counter, per-type
 * flags and section names.
 */
#region NameSpace

using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion NameSpace

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    #region ConvertReportConfirmPopupPage

    public partial class ConvertReportConfirmPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Method

        /// <summary>
        /// Copies the source inventory's rooms into newInvId and renumbers RoomOrder on the way. It
        /// returns true on cancellation or when there is nothing to copy, either because there are
        /// no rooms or because none are left after filtering. Once rooms are copied it returns
        /// false. The method contains no await, so all the work runs synchronously before the task
        /// is returned.
        /// </summary>
        public async Task<bool> ConvertInvRooms(DoWorkEventArgs e)
        {
            bool result = false;
            // This separate ReportService instance is used only to count items already saved in
            // the new inventory under a room label.
            ReportService reportService = new ReportService();
            try
            {
                // Cancellation is checked once, before any room is read; once copying starts, the
                // loop runs to the end.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                //get list of inv rooms
                var invRooms = convertReportService.GetAllInvRoomsbyByInvId(address.InventoryID);
                // The Key Exchange room is dropped when convertReport is Mid Term or Inventory;
                // for any other value every room of the source inventory is kept.
                if (invRooms.Count() > 0)
                {
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                        invRooms = invRooms.Where(x => x.InventoryID == address.InventoryID && x.RoomName != "Key Exchange").ToList();
                    else
                        invRooms = invRooms.Where(x => x.InventoryID == address.InventoryID).ToList();
                }
                else
                    result = true;
                // Checked again because filtering can leave the list empty, and an empty list
                // leads to a result of true.
                if (invRooms.Count() > 0)
                {
                    for (int i = 0; i < invRooms.Count(); i++)
                    {
                        invrooms invRoom = new invrooms();
                        invRoom.InventoryID = newInvId;
                        invRoom.RoomLabel = invRooms[i].RoomLabel;
                        invRoom.RoomName = invRooms[i].RoomName;
                        invRoom.RoomOrder = invRooms[i].RoomOrder;
                        // Order rules: a non-zero source order gains one, so 3 becomes 4. At order
                        // 0, ordinary rooms move to 1. Front of Property, Rear of Property, Meter
                        // Cupboard and Key Exchange stay at 0 unless the new inventory already
                        // holds items under that room label, in which case they also move to 1.
                        if (invRooms[i].RoomOrder == 0)
                        {
                            if (!(invRooms[i].RoomName == "Front of Property" ||
                                invRooms[i].RoomName == "Rear of Property" ||
                                invRooms[i].RoomName == "Meter Cupboard" ||
                                invRooms[i].RoomName == "Key Exchange"))
                            {
                                invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                            }
                            else
                            {
                                // This counts items in the new inventory, not the source, so the
                                // outcome depends on whether ConvertInvData has already saved rows
                                // for newInvId.
                                int iTemCount = reportService.GetItemCountByInvData(newInvId, invRooms[i].RoomLabel);
                                if (iTemCount > 0)
                                {
                                    invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                                }
                                else
                                {
                                    invRoom.RoomOrder = invRooms[i].RoomOrder;
                                }
                            }
                        }
                        else
                        {
                            invRoom.RoomOrder = invRooms[i].RoomOrder + 1;
                        }

                        // A room that roomService reports as already present in the new inventory
                        // with the same label and name is not saved at all.
                        bool bresult = roomService.isExistInvRooms(newInvId, invRoom.RoomLabel, invRoom.RoomName);
                        if (bresult == false)
                        {
                            // If another room already holds the computed order, the room is saved
                            // one step higher instead, so a taken order 4 is saved as 5.
                            if (roomService.isExistRoomsOrder(newInvId, invRoom.RoomOrder) == false)
                            {
                                convertReportService.SaveInvRooms(invRoom);
                            }
                            else
                            {
                                invRoom.RoomOrder = invRoom.RoomOrder + 1;
                                convertReportService.SaveInvRooms(invRoom);
                            }
                        }

                    }
                }
                else
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                // The full exception text is logged and the message is shown to the user. The
                // method then returns whatever value result had reached, rather than a fixed
                // value.
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Copies the source inventory's item rows into newInvId in item_id order. It reshapes
        /// smoke and carbon monoxide alarm rows, and copies condition, extent and comment text as
        /// the checkboxes allow. convertToReport names the target report type and affects only
        /// OrigCheckinID. It returns true on cancellation or when nothing is left to copy.
        /// Otherwise it returns the outcome of the last save, and it stays false if every row was
        /// skipped.
        /// </summary>
        public async Task<bool> ConvertInvData(DoWorkEventArgs e, string convertToReport)
        {
            bool result = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                List<invdata> invData = convertReportService.GetAllInvDataByInventoryId(address.InventoryID);
                if (invData.Count() > 0)
                {
                    // This is the same Key Exchange filter as in ConvertInvRooms, so items follow
                    // the same rule as rooms.
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                        invData = invData.Where(x => x.InventoryID == address.InventoryID && x.RoomName != "Key Exchange").ToList();
                    else
                        invData = invData.Where(x => x.InventoryID == address.InventoryID).ToList();
                }
                else
                    result = true;
                if (invData.Count() > 0)
                {
                    // Sorting by item_id fixes the order in which rows are saved.
                    invData = invData.OrderBy(x => x.item_id).ToList();
                    for (int i = 0; i < invData.Count(); i++)
                    {

                        invdata invDataNew = new invdata();

                        invDataNew.InventoryID = newInvId;
                        invDataNew.RoomName = invData[i].RoomName;
                        invDataNew.RoomLabel = invData[i].RoomLabel;
                        invDataNew.SectionName = invData[i].SectionName;
                        invDataNew.TypeName = invData[i].TypeName;
                        invDataNew.ItemName = invData[i].ItemName;
                        invDataNew.Brand = invData[i].Brand;
                        invDataNew.Qty = invData[i].Qty;
                        invDataNew.Colour = invData[i].Colour;
                        invDataNew.DateTimeAdded = invData[i].DateTimeAdded;

                        // ConvertInvPhoto also copies item_id unchanged, so photos in the new
                        // report still point at the same item ids.
                        invDataNew.item_id = invData[i].item_id;
                        // OrigCheckinID defaults to 0. It is set to the source id only when the
                        // source is a completed Check Out with InventoryID above 10001 and the
                        // target is one of the five listed types. For example, a completed Check
                        // Out with id 10050 converted to Check In gives 10050, while the same
                        // source converted to Check Out gives 0.
                        invDataNew.OrigCheckinID = 0;
                        invDataNew.IsPortableAppliance = invData[i].IsPortableAppliance;
                        if (address.InventoryID > 10001 && address.Completed == true && convertReport == "Check Out")
                        {
                            if (convertToReport == "Check In" || convertToReport == "Inventory" || convertToReport == "Inventory + Check In" || convertToReport == "Schedule of Condition" || convertToReport == "Mid Term")
                            {
                                invDataNew.OrigCheckinID = address.InventoryID;
                            }
                        }

                        // isAdd decides whether the row is saved, and only the alarm rules below
                        // can clear it.
                        bool isAdd = true;
                        if (!string.IsNullOrEmpty(invDataNew.SectionName))
                        {
                            // An alarm section is kept only if at least one row of that section in
                            // the source list has a non-blank ItemName. Otherwise every row of
                            // that section is dropped. The IsNullOrWhiteSpace test already covers
                            // the IsNullOrEmpty one.
                            if (invDataNew.SectionName.Equals("Smoke Alarm") || invDataNew.SectionName.Equals("CM Alarm"))
                            {
                                if (invData.Where(x => invDataNew.SectionName.Equals(x.SectionName) && !string.IsNullOrEmpty(x.ItemName) && !string.IsNullOrWhiteSpace(x.ItemName)).Count() > 0)
                                {
                                    string alarmSection = string.Empty;
                                    if (invDataNew.SectionName.Equals("Smoke Alarm"))
                                    {
                                        // The first qualifying Smoke Alarm row creates the alarm
                                        // Type row, and UpdateAlarmTypeOnConvert then sets
                                        // IsUpdateSmokeType so this is not repeated while the flag
                                        // stays set. Later rows reuse the section name stored in
                                        // smokeAlarmSection.
                                        if (!IsUpdateSmokeType)
                                            UpdateAlarmTypeOnConvert("Smoke Alarm", newInvId, invData.Max(x => x.item_id));
                                        alarmSection = smokeAlarmSection;
                                    }
                                    else if (invDataNew.SectionName.Equals("CM Alarm"))
                                    {
                                        // This is the same once-only step for carbon monoxide,
                                        // using IsUpdateCMType and cmAlarmSection.
                                        if (!IsUpdateCMType)
                                            UpdateAlarmTypeOnConvert("CM Alarm", newInvId, invData.Max(x => x.item_id));
                                        alarmSection = cmAlarmSection;
                                    }
                                    // Recognised types move into the generated Alarm N section:
                                    // Location/Notes becomes Notes, PowerType becomes How is the
                                    // alarm powered, and Photos keeps its name. Exists and Works
                                    // rows are dropped, and any other type stays in its original
                                    // section. RoomName is left as it is in the source.
                                    if (!string.IsNullOrEmpty(invDataNew.TypeName))
                                    {
                                        if (invDataNew.TypeName.Equals("Location/Notes"))
                                        {
                                            invDataNew.SectionName = alarmSection;
                                            invDataNew.TypeName = "Notes";
                                        }
                                        else if (invDataNew.TypeName.Equals("PowerType"))
                                        {
                                            invDataNew.SectionName = alarmSection;
                                            invDataNew.TypeName = "How is the alarm powered";
                                        }
                                        else if (invDataNew.TypeName.Equals("Photos"))
                                        {
                                            invDataNew.SectionName = alarmSection;
                                            invDataNew.TypeName = "Photos";
                                        }
                                        else if (invDataNew.TypeName.Equals("Exists") || invDataNew.TypeName.Equals("Works"))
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
                        // Meter Cupboard rows always keep condition, extent and notes. In every
                        // other room each of these is copied only when its checkbox is ticked;
                        // otherwise the new entity keeps its default value.
                        if (invDataNew.RoomName.Equals("Meter Cupboard"))
                        {
                            invDataNew.Condition = invData[i].Condition;
                            invDataNew.AdditionalComments = invData[i].AdditionalComments;
                            invDataNew.Notes = invData[i].Notes;
                        }
                        else
                        {
                            if (imgConditionCheck.IsChecked)
                            {
                                invDataNew.Condition = invData[i].Condition;
                            }
                            if (imgExtentCheck.IsChecked)
                            {
                                invDataNew.AdditionalComments = invData[i].AdditionalComments;
                            }
                            if (imgCommentsCheck.IsChecked)
                            {
                                invDataNew.Notes = invData[i].Notes;
                            }
                        }
                        // result is overwritten by each save, so only the outcome of the last
                        // saved row is returned.
                        if (isAdd)
                        {
                            result = convertReportService.SaveInvData(invDataNew);
                        }
                    }
                }
                else
                    result = true;
                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage( ex.Message);
                // Unlike ConvertInvRooms, a failure here returns false regardless of progress so
                // far.
                return false;
            }
        }
        /// <summary>
        /// Adds one Type row for an alarm kind to the room Alarms of inventoryId, in a new section
        /// named Alarm N, and records that name for ConvertInvData. The alarmCounter field is
        /// shared by both alarm kinds and only grows here, so N and the item id follow call order.
        /// With maxItemID 250 and a counter of 0, a Smoke call gives item 251 in Alarm 1, then a CM
        /// call gives item 252 in Alarm 2. An alarmType other than the two known names still writes
        /// a row, with an empty ItemName.
        /// </summary>
        public void UpdateAlarmTypeOnConvert(string alarmType, int inventoryId, int maxItemID)
        {
            string itemName = string.Empty;
            // This local string shares its name with the int field. this. selects the field, while
            // the bare name in the assignment below refers to the local.
            string alarmCounter = string.Empty;
            this.alarmCounter = this.alarmCounter + 1;
            // maxItemID is the highest item_id in the source list, so with a positive counter the
            // new row's id is above every copied item id.
            int item_Id = maxItemID + this.alarmCounter;
            if (alarmType.Equals("Smoke Alarm"))
            {
                IsUpdateSmokeType = true;
                itemName = "Smoke";
                smokeAlarmSection = string.Format("Alarm {0}", this.alarmCounter);
            }
            else if (alarmType.Equals("CM Alarm"))
            {
                IsUpdateCMType = true;
                itemName = "Carbon Monoxide";
                cmAlarmSection = string.Format("Alarm {0}", this.alarmCounter);
            }
            alarmCounter = string.Format("Alarm {0}", this.alarmCounter);
            // d_id is 0 and the text fields are empty strings. The timestamp is the current local
            // time, written with six fractional-second digits.
            invdata invdata = new invdata
            {
                d_id = 0,
                InventoryID = inventoryId,
                item_id = item_Id,
                RoomName = "Alarms",
                SectionName = alarmCounter,
                TypeName = "Type",
                ItemName = itemName,
                DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                Brand = "",
                Qty = 0,
                Colour = "",
                Condition = "",
                Notes = "",
                AdditionalComments = ""
            };
            convertReportService.SaveInvData(invdata);
        }

        /// <summary>
        /// Re-keys the source's property info to newInvId and saves that same object, with no
        /// cancellation check. result is never changed, so the method returns false whether or not
        /// a record was found and saved.
        /// </summary>
        public async Task<bool> ConvertPropertyInfo()
        {
            bool result = false;
            try
            {
                propertyinfo propertyInfo = convertReportService.GetpropertyInfoByInvId(address.InventoryID);
                // A missing property info record is not treated as an error; nothing is saved.
                if (propertyInfo != null)
                {
                    propertyInfo.InventoryID = newInvId;
                    convertReportService.SavePropertyInfo(propertyInfo);
                }
                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage( ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Copies schedule-of-condition rows, with their item, comment and position, to newInvId.
        /// Save results are not kept, so the method returns false after copying, and true only when
        /// there are no rows or on cancellation.
        /// </summary>
        public async Task<bool> ConvertSOCData(DoWorkEventArgs e)
        {
            bool result = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                var lstSocData = convertReportService.GetAllSocDataByInvId(address.InventoryID);

                if (lstSocData.Count() > 0)
                {
                    for (int i = 0; i < lstSocData.Count(); i++)
                    {
                        socdata socData = new socdata();
                        socData.InventoryID = newInvId;
                        socData.SOCitem = lstSocData[i].SOCitem;
                        socData.SOCcomment = lstSocData[i].SOCcomment;
                        socData.ItemPosition = lstSocData[i].ItemPosition;

                        convertReportService.SaveSocData(socData);
                    }
                }
                else
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies action rows with their type, comments and ItemID to newInvId. As in
        /// ConvertSOCData, save outcomes are ignored, and true means either nothing to copy or
        /// cancelled.
        /// </summary>
        public async Task<bool> ConvertActions(DoWorkEventArgs e)
        {
            bool result = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                var lstObjAction = convertReportService.GetAllActions(address.InventoryID);

                if (lstObjAction.Count() > 0)
                {
                    for (int i = 0; i < lstObjAction.Count(); i++)
                    {
                        Actions actionData = new Actions();

                        actionData.InventoryID = newInvId;
                        actionData.ActionType = lstObjAction[i].ActionType;
                        actionData.Comments = lstObjAction[i].Comments;
                        actionData.ItemID = lstObjAction[i].ItemID;

                        convertReportService.SaveAction(actionData);
                    }
                }
                else
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies inspection item headers to newInvId, keyed by ReportID rather than InventoryID,
        /// carrying over every listed field. The return value is the outcome of the last
        /// SaveInspItemHeader call, or true when there are no headers or on cancellation.
        /// </summary>
        public async Task<bool> ConvertInspItemHeader(DoWorkEventArgs e)
        {
            bool result = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                var lstObjInspItemHeader = convertReportService.GetAllInspItemHeader(address.InventoryID);

                if (lstObjInspItemHeader.Count() > 0)
                {
                    for (int i = 0; i < lstObjInspItemHeader.Count(); i++)
                    {
                        InspectionItemHeader newInspItemHeader = new InspectionItemHeader();
                        newInspItemHeader.ReportID = newInvId;
                        newInspItemHeader.ItemName = lstObjInspItemHeader[i].ItemName;
                        newInspItemHeader.SubText = lstObjInspItemHeader[i].SubText;
                        newInspItemHeader.TemplateTypeNumber = lstObjInspItemHeader[i].TemplateTypeNumber;
                        newInspItemHeader.InspectionCategoryID = lstObjInspItemHeader[i].InspectionCategoryID;
                        newInspItemHeader.InspectionCategoryName = lstObjInspItemHeader[i].InspectionCategoryName;
                        newInspItemHeader.ItemPosition = lstObjInspItemHeader[i].ItemPosition;
                        newInspItemHeader.ItemID = lstObjInspItemHeader[i].ItemID;
                        newInspItemHeader.FieldCount = lstObjInspItemHeader[i].FieldCount;
                        newInspItemHeader.InspectionSectionPosition = lstObjInspItemHeader[i].InspectionSectionPosition;

                        result = convertReportService.SaveInspItemHeader(newInspItemHeader);
                    }
                }
                else
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies inspection item fields to newInvId. Answers are always kept for job types other
        /// than Legionella Risk Assessment and Inspection. For those two they are kept only when
        /// imgCheckAns is ticked, and are otherwise stored as an empty string.
        /// </summary>
        public async Task<bool> ConvertInspItem(DoWorkEventArgs e)
        {
            bool result = false;
            try
            {
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return true;
                }
                var lstObjInspItem = convertReportService.GetAllInspItemsByReportId(address.InventoryID);

                if (lstObjInspItem.Count() > 0)
                {
                    for (int i = 0; i < lstObjInspItem.Count(); i++)
                    {
                        InspectionItem newInspItem = new InspectionItem();
                        newInspItem.ReportID = newInvId;
                        newInspItem.ItemID = lstObjInspItem[i].ItemID;
                        newInspItem.FieldType = lstObjInspItem[i].FieldType;
                        newInspItem.FieldName = lstObjInspItem[i].FieldName;
                        newInspItem.GuidanceNotes = lstObjInspItem[i].GuidanceNotes;
                        if (address.JobType!="Legionella Risk Assessment" && address.JobType!="Inspection")
                        {
                            newInspItem.FieldAnswer = lstObjInspItem[i].FieldAnswer;
                        }
                        else
                        {
                            if (imgCheckAns.IsChecked)
                            {
                                newInspItem.FieldAnswer = lstObjInspItem[i].FieldAnswer;
                            }
                            else
                            {
                                newInspItem.FieldAnswer = "";
                            }
                        }
                        newInspItem.FieldOptions = lstObjInspItem[i].FieldOptions;
                        result = convertReportService.SaveInspItem(newInspItem);
                    }
                }
                else
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the source inventory's photos to newInvId, keeping item_id and image data. Unlike
        /// the other copy methods, cancellation is checked before each photo rather than once at
        /// the start. A cancel part-way therefore leaves the photos saved so far in place and
        /// returns true.
        /// </summary>
        public async Task<bool> ConvertInvPhoto(DoWorkEventArgs e)
        {
            bool result = false;
            try
            {
                //get list of photos to be converted
                var invPhoto = convertReportService.GetAllInvPhotoByInvId(address.InventoryID);

                // The progress counters are reset before loading, so totals from an earlier call
                // don't carry over.
                totalPhotoCnt = 0;
                photoState = 0;
                if (invPhoto.Count() > 0)
                {
                    // For Mid Term and Inventory, photos belonging to Key Exchange items are left
                    // out, matching the room and item filters. Those item ids come from source
                    // item rows whose RoomName is Key Exchange, and a photo with a null item_id is
                    // compared as 0. Each kept photo is rebuilt with only id, item_id, InventoryID
                    // and itemPhoto, which are the fields the loop reads.
                    if (convertReport == "Mid Term" || convertReport == "Inventory")
                    {
                        List<invdata> invData = convertReportService.GetAllInvDataByInventoryId(address.InventoryID);
                        if (invData.Count > 0)
                        {
                            List<int> itemIds = invData.Where(x => x.RoomName == "Key Exchange").Select(x => x.item_id).ToList();
                            if (itemIds.Count > 0)
                            {
                                invPhoto = invPhoto.Where(ip => !itemIds.Contains(ip.item_id.GetValueOrDefault()))
                                    .Select(ip => new invphoto
                                    {
                                        id = ip.id,
                                        item_id = ip.item_id,
                                        InventoryID = ip.InventoryID,
                                        itemPhoto = ip.itemPhoto
                                    }).ToList();
                            }
                        }
                    }
                    // totalPhotoCnt is the count after filtering, so photoState reaches it once
                    // every remaining photo has been saved.
                    totalPhotoCnt = invPhoto.Count();
                    backgroundWorker.ReportProgress(3);

                    //save converted photo as a new one to the database
                    for (int i = 0; i < invPhoto.Count(); i++)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return true;
                        }

                        invphoto newPhoto = new invphoto();

                        newPhoto.InventoryID = newInvId;
                        newPhoto.item_id = invPhoto[i].item_id;
                        newPhoto.itemPhoto = invPhoto[i].itemPhoto;
                        // Each processed photo counts toward photoState whatever SaveInvPhoto
                        // returns, and result keeps only the last outcome.
                        result = convertReportService.SaveInvPhoto(newPhoto);
                        photoState++;
                        backgroundWorker.ReportProgress(4);
                    }

                }
                else
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// When convertReport is Check In, Inventory + Check In or Check Out, ensures inventoryId
        /// has Key Exchange and Meter Cupboard rooms, each with a label equal to its name and
        /// RoomOrder 0. For other report types it does nothing. Existing rooms are left untouched,
        /// and the method returns false on every path.
        /// </summary>
        public bool Clean(int inventoryId)
        {
            bool result = false;
            try
            {
                if (convertReport == "Check In" || convertReport == "Inventory + Check In" || convertReport == "Check Out")
                {

                    // Key Exchange
                    invrooms invRoom1 = (invrooms)convertReportService.GetInvRoom(inventoryId, "Key Exchange");
                    if (invRoom1 == null)
                    {
                        invrooms invro = new invrooms();
                        invro.InventoryID = inventoryId;
                        invro.RoomName = "Key Exchange";
                        invro.RoomLabel = "Key Exchange";
                        invro.RoomOrder = 0;
                        convertReportService.SaveInvRooms(invro);
                    }

                    // Meter cupboard
                    invrooms invRoom2 = (invrooms)convertReportService.GetInvRoom(inventoryId, "Meter Cupboard");
                    if (invRoom2 == null)
                    {
                        invrooms invro = new invrooms();
                        invro.InventoryID = inventoryId;
                        invro.RoomName = "Meter Cupboard";
                        invro.RoomLabel = "Meter Cupboard";
                        invro.RoomOrder = 0;
                        convertReportService.SaveInvRooms(invro);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage( ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Copies every photo of address.InventoryID into the inventoryId passed in rather than
        /// newInvId, without the Key Exchange filter, and stamps each copy with originCheckinId.
        /// Progress counting and per-photo cancellation work as in ConvertInvPhoto, except that the
        /// opening progress call passes 10.
        /// </summary>
        public async Task<bool> ConvertLocalInvPhotoOnCheckOut(DoWorkEventArgs e, int originCheckinId, int inventoryId)
        {
            bool result = false;
            try
            {
                //get list of photos to be converted
                var invPhoto = convertReportService.GetAllInvPhotoByInvId(address.InventoryID);

                totalPhotoCnt = 0;
                photoState = 0;
                if (invPhoto.Count() > 0)
                {
                    totalPhotoCnt = invPhoto.Count();
                    backgroundWorker.ReportProgress(10);

                    //save converted photo as a new one to the database
                    for (int i = 0; i < invPhoto.Count(); i++)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return true;
                        }
                        invphoto newPhoto = new invphoto();
                        newPhoto.InventoryID = inventoryId;
                        newPhoto.OriginCheckinId = originCheckinId;
                        newPhoto.item_id = invPhoto[i].item_id;
                        newPhoto.itemPhoto = invPhoto[i].itemPhoto;

                        result = convertReportService.SaveInvPhoto(newPhoto);
                        photoState++;
                        backgroundWorker.ReportProgress(4);
                    }

                }
                else
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] {ex.ToString()}");
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        #endregion Method
    }

    #endregion ConvertReportConfirmPopupPage
}
