/*
 * Reads and writes the records of an inventory report in the local SQLite database, one table per
 * method pair: address, invrooms, invdata, propertyinfo, socdata, Actions, inspection item headers
 * and items, invphoto, and tenant approval comments and photos. Getters select rows for one
 * inventory ID through parameterized queries, and savers insert one row each with an explicit
 * column list that must line up with the argument list. Every call runs on the connection taken
 * from App when the service is built; the service keeps no other state. Most methods catch
 * exceptions, log them through FileManager and return null, 0 or false, while those without a try
 * let SQLite exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Utility;

using Actions = TheInventoryManager.Domain.Local.Actions;
using InspectionItem = TheInventoryManager.Domain.Local.InspectionItem;
using InspectionItemHeader = TheInventoryManager.Domain.Local.InspectionItemHeader;
using TenantApprovalTenantComments = TheInventoryManager.Domain.Database.TenantApprovalTenantComments;
using TenantApprovalTenantCommentsPhotos = TheInventoryManager.Domain.Database.TenantApprovalTenantCommentsPhotos;

namespace TheInventoryManager.Services
{
    /// <summary>
    /// Thin data access wrapper over the shared SQLite connection; each method is a single
    /// statement except SaveAddressData and GetItemIdByInvId, which run two.
    /// </summary>
    public class ConvertReportService :IDisposable
    {
        /// <summary>
        /// Shared connection, not opened or closed by this class.
        /// </summary>
        SQLiteConnection dbConn;
        public ConvertReportService()
        {
            // Captures App.dbConn as it is at construction, so App must have set it before the
            // service is created; if it is null, every call throws a NullReferenceException, which
            // most methods catch and turn into null, 0 or false.
            this.dbConn = App.dbConn;
        }

        public address GetAddresByInvId(int InventoryId)
        {
            // Returns the first matching address, or null both when no row has this InventoryID
            // and when the query fails, so a caller cannot tell the two apart.
            try
            {
                return dbConn.Query<address>("select * from [address] where InventoryID = ?", InventoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public int GetLastInvId()
        {
            try
            {
                // Ordering by InventoryID descending and taking the first row yields the highest
                // ID, e.g. rows 3, 7 and 12 give 12. On an empty table FirstOrDefault returns
                // null, reading InventoryID throws, and the catch returns 0, so 0 stands for both
                // an empty table and a failed query.
                return dbConn.Query<address>("select * FROM [address] Order By InventoryID desc").FirstOrDefault().InventoryID;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return 0;
            }
        }

        public bool SaveAddress(address address)
        {
            // Stays 0 if the insert throws, so the method then returns false.
            int isUpdated = 0;
            try
            {
                // The 21 placeholders match the column list one for one; adding or reordering a
                // column means changing the list and the arguments together. InventoryID is
                // supplied explicitly rather than
                // left to the table.
                isUpdated = dbConn.Execute("insert into address (Addr1,Addr2,TownCity,County,Postcode,TenantName,PreparedBy,JobType,ReportTitle,LocalCreatedDateTime,Exported,ExportedDateTime,Completed,CompletedDateTime,Lock,Invoiced, origCheckinID,AuditTrail, LocalRecord,Client,InventoryID) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", address.Addr1, address.Addr2, address.TownCity, address.County, address.Postcode, address.TenantName, address.PreparedBy, address.JobType, address.ReportTitle, address.LocalCreatedDateTime, address.Exported, address.ExportedDateTime, address.Completed, address.CompletedDateTime, address.Lock, address.Invoiced, address.origCheckinID, address.AuditTrail, address.LocalRecord, address.Client, address.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Unlike the other savers, a failure here is also shown to the user, not only
                // written to the log.
                Common.DisplayErrorMessage(ex.Message);
            }
            return isUpdated > 0;
        }

        /// <summary>
        /// Inserts an address and returns the InventoryID of the inserted row, or 0 if nothing was
        /// inserted. The insert itself is not inside the try, so a failed insert throws to the
        /// caller, while a failed read-back is only logged.
        /// </summary>
        public int SaveAddressData(address address)
        {
            int isUpdated = 0;
            // Execute returns the number of rows affected; only when that is above 0 does the
            // read-back run, otherwise the method returns 0 without querying.
            if (dbConn.Execute("insert into address (Addr1,Addr2,TownCity,County,Postcode,TenantName,PreparedBy,JobType,ReportTitle,LocalCreatedDateTime,Exported,ExportedDateTime,Completed,CompletedDateTime,Lock,Invoiced, origCheckinID,AuditTrail, LocalRecord,Client,InventoryID) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", address.Addr1, address.Addr2, address.TownCity, address.County, address.Postcode, address.TenantName, address.PreparedBy, address.JobType, address.ReportTitle, address.LocalCreatedDateTime, address.Exported, address.ExportedDateTime, address.Completed, address.CompletedDateTime, address.Lock, address.Invoiced, address.origCheckinID, address.AuditTrail, address.LocalRecord, address.Client, address.InventoryID) > 0)
            {
                try
                {
                    // Reads back the row with the InventoryID just written.
                    isUpdated = dbConn.Query<address>("select* from[address] where InventoryID = ?", address.InventoryID).FirstOrDefault().InventoryID;
                }
                catch (Exception ex)
                {
                    // If the read-back finds no row, FirstOrDefault returns null and reading
                    // InventoryID throws into this catch, so the method returns 0 even though the
                    // insert succeeded.
                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                    var Message = ex.Message;
                }
            }
            return isUpdated;
        }

        public List<invrooms> GetAllInvRoomsbyByInvId(int InventoryId)
        {
            try
            {
                // Yields an empty list when the inventory has no rooms, and null only when the
                // query throws.
                return dbConn.Query<invrooms>("select* from [invrooms]  where InventoryID=?", InventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SaveInvRooms(invrooms invRooms)
        {
            int isUpdated = 0;
            // No try here, so a failed insert throws to the caller instead of returning false.
            isUpdated = dbConn.Execute("insert into invrooms (InventoryID,RoomName,RoomLabel,RoomOrder)values (?,?,?,?)", invRooms.InventoryID, invRooms.RoomName, invRooms.RoomLabel, invRooms.RoomOrder);
            return isUpdated > 0;
        }

        public List<invdata> GetAllInvData()
        {
            try
            {
                // Reads invdata rows for every inventory; GetAllInvDataByInventoryId narrows the
                // same query to one ID.
                return dbConn.Query<invdata>("select * from [invdata]").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public List<invdata> GetAllInvDataByInventoryId(int inventoryId)
        {
            try
            {
                return dbConn.Query<invdata>("select * from [invdata] where InventoryID=?", inventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SaveInvData(invdata invData)
        {
            int isUpdated = 0;
            try
            {
                // Sixteen placeholders line up with sixteen columns in order; the table's other
                // columns, if any, are left to their defaults.
                isUpdated = dbConn.Execute("insert into invdata (InventoryID,item_id,AdditionalComments,Colour,Condition,DateTimeAdded,TypeName,ItemName,Notes,SectionName,RoomName,RoomLabel,Qty,OrigCheckinID,Brand, IsPortableAppliance)values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", invData.InventoryID, invData.item_id, invData.AdditionalComments, invData.Colour, invData.Condition, invData.DateTimeAdded, invData.TypeName, invData.ItemName, invData.Notes, invData.SectionName, invData.RoomName, invData.RoomLabel, invData.Qty, invData.OrigCheckinID, invData.Brand, invData.IsPortableAppliance);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public propertyinfo GetpropertyInfoByInvId(int inventoryId)
        {
            try
            {
                // Without an ORDER BY, if several propertyinfo rows share an InventoryID, which
                // one comes back first is left to SQLite.
                return dbConn.Query<propertyinfo>("select *from [propertyinfo] where InventoryID=?", inventoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SavePropertyInfo(propertyinfo propertyInfo)
        {
            int isUpdated = 0;
            try
            {
                isUpdated = dbConn.Execute("insert into propertyinfo (InventoryID,Furnished,Occupied,GeneralNotes,PropertyType1,PropertyType2,TenantPresent,Recommendations,Landlord) values (?,?,?,?,?,?,?,?,?)", propertyInfo.InventoryID, propertyInfo.Furnished, propertyInfo.Occupied, propertyInfo.GeneralNotes, propertyInfo.PropertyType1, propertyInfo.PropertyType2, propertyInfo.TenantPresent, propertyInfo.Recommendations, propertyInfo.Landlord);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public List<socdata> GetAllSocDataByInvId(int inventoryId)
        {
            try
            {
                // Statement of condition rows for one inventory, returned in whatever order SQLite
                // yields; ItemPosition is stored but not used to sort here.
                return dbConn.Query<socdata>("select * from [socdata] where InventoryID=?", inventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public List<Actions> GetAllActions(int inventoryId)
        {
            try
            {
                // Actions here is the local domain type named in the using alias, not a server or
                // database type of the same name.
                return dbConn.Query<Actions>("select * from [Actions] where InventoryID=?", inventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }

        }

        public bool SaveSocData(socdata sOCData)
        {
            int isUpdated = 0;
            try
            {
                // Only the four listed columns are written.
                isUpdated = dbConn.Execute("insert into socdata (ItemPosition,SOCitem,SOCcomment,InventoryID)values (?,?,?,?)", sOCData.ItemPosition, sOCData.SOCitem, sOCData.SOCcomment, sOCData.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public bool SaveAction(Actions action)
        {
            int isUpdated = 0;
            try
            {
                // Inserts the four action columns; SaveActionData runs the same insert.
                isUpdated = dbConn.Execute("insert into Actions (ActionType,Comments,InventoryID,ItemID)values (?,?,?,?)", action.ActionType, action.Comments, action.InventoryID, action.ItemID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public List<InspectionItemHeader> GetAllInspItemHeader(int inventoryId)
        {
            try
            {
                // Header rows are keyed by ReportID, and the inventory ID is passed as that report
                // ID; GetAllInspItemsByReportId matches items the same way.
                return dbConn.Query<InspectionItemHeader>("select * from[InspectionItemHeader] where ReportID = ? ", inventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SaveInspItemHeader(InspectionItemHeader inspectionItemHeader)
        {
            int isUpdated = 0;
            // No try, so a constraint or schema error throws to the caller.
            isUpdated = dbConn.Execute("insert into InspectionItemHeader (ReportID,ItemID,InspectionCategoryID,ItemName,ItemPosition,FieldCount, TemplateTypeNumber, InspectionCategoryName , InspectionSectionPosition, SubText)values (?,?,?,?,?,?,?,?,?,?)", inspectionItemHeader.ReportID, inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition, inspectionItemHeader.FieldCount, inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName,inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText);
            return isUpdated > 0;
        }

        public List<InspectionItem> GetAllInspItemsByReportId(int inventoryId)
        {
            try
            {
                return dbConn.Query<InspectionItem>("select * from [InspectionItem] where ReportID = ? ", inventoryId).ToList();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SaveInspItem(InspectionItem inspectionItem)
        {
            int isUpdated = 0;
            // ItemID ties each field row to its header row from SaveInspItemHeader; like that
            // method, a failure here throws.
            isUpdated = dbConn.Execute("insert into InspectionItem (ItemID,ReportID,FieldType,FieldName,FieldAnswer,GuidanceNotes,FieldOptions)values (?,?,?,?,?,?,?)", inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType, inspectionItem.FieldName, inspectionItem.FieldAnswer, inspectionItem.GuidanceNotes, inspectionItem.FieldOptions);
            return isUpdated > 0;
        }

        public List<invphoto> GetAllInvPhotoByInvId(int inventoryId)
        {
            try
            {
                // ToList never returns null, so the null check below only guards the empty case,
                // in which the filter is skipped.
                List<invphoto> list = dbConn.Query<invphoto>("select *  from[invphoto] where InventoryID = ?", inventoryId).ToList();

                if (list != null && list.Count > 0)
                    list = list.Where(x => !x.OriginCheckinId.HasValue || x.OriginCheckinId == 0).ToList();

                return list;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }
        }

        public bool SaveInvPhoto(invphoto invPhoto)
        {
            int isUpdated = 0;
            try
            {
                // OriginCheckinId is written as given, so a photo saved with a nonzero value is
                // stored but left out by GetAllInvPhotoByInvId.
                isUpdated = dbConn.Execute("insert into invphoto (InventoryID,item_id,itemPhoto, OriginCheckinId) values (?,?,?,?)", invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto, invPhoto.OriginCheckinId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public invrooms GetInvRoom(int inventoryId, string roomName)
        {
            try
            {
                // Both the inventory ID and the room name must match; the first matching room is
                // returned, or null when none matches or the query throws.
                return dbConn.Query<invrooms>("select * from [invrooms] where InventoryID=? and RoomName= ? ", inventoryId, roomName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
                return null;
            }

        }

        public bool DeleteInvData(int InventoryId, string sectionName)
        {
            int isUpdated = 0;
            // Removes every invdata row of one section in one inventory; returns false when
            // nothing matched, and throws to the caller on error since there is no try.
            isUpdated = dbConn.Execute("Delete From [invdata] where InventoryID=? and SectionName=? ", InventoryId, sectionName);
            return isUpdated > 0;
        }

        public bool SaveActionData(Actions actions)
        {
            int isUpdated = 0;
            try
            {
                // Same statement as SaveAction, with the same logging on failure.
                isUpdated = dbConn.Execute("insert into Actions(ActionType,Comments,InventoryID,ItemID) values (?,?,?,?)", actions.ActionType, actions.Comments, actions.InventoryID, actions.ItemID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public int GetItemIdByInvId(int InventoryId)
        {
            // ifnull turns the MAX over no rows, which SQLite returns as NULL, into 0, so an
            // inventory with no headers yields 0 here.
            var inspectionItemID = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", InventoryId);
            var auditTrailItemID = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from [invdata] where invdata.InventoryID = ?", InventoryId);

            // Returns the larger of the two maxima, e.g. header max 12 and invdata max 30 give 30;
            // with no rows in either table the result is 0. Both queries sit outside any try, so
            // errors reach the caller.
            if (inspectionItemID > auditTrailItemID)
                return inspectionItemID;

            return auditTrailItemID;
        }


        public bool SaveTenantComment(TenantApprovalTenantComments mTenantComment)
        {
            int isUpdated = 0;
            try
            {
                // The Guid is taken from the object as supplied, not generated here.
                isUpdated = dbConn.Execute("Insert Into TenantApprovalTenantComments (ReportNumber, RoomName, ItemId, TenantComment, Guid) values (?,?,?,?,?)", mTenantComment.ReportNumber, mTenantComment.RoomName, mTenantComment.ItemId, mTenantComment.TenantComment, mTenantComment.Guid);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }
        public bool SaveAdditionalTenantComment(TenantApprovalAdditionalComment mTenantComment)
        {
            int isUpdated = 0;
            try
            {
                // Additional comments carry an AccountNumber with the ReportNumber and are not
                // tied to a room or item.
                isUpdated = dbConn.Execute("Insert Into TenantApprovalAdditionalComment (ReportNumber, AccountNumber, Guid, AdditionalComment) values (?,?,?,?)", mTenantComment.ReportNumber, mTenantComment.AccountNumber, mTenantComment.Guid, mTenantComment.AdditionalComment);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public bool SaveTenantCommentPhotos(TenantApprovalTenantCommentsPhotos mTenantCommentsPhotos)
        {
            int isUpdated = 0;
            try
            {
                // The photo is stored as a base64 string and linked to its comment through
                // TenantCommentsId as set by the caller.
                isUpdated = dbConn.Execute("Insert Into TenantApprovalTenantCommentsPhotos (ItemId, TenantCommentsId, PhotoBase64, Guid, AccountNumber, ReportNumber) values (?,?,?,?,?,?)", mTenantCommentsPhotos.ItemId, mTenantCommentsPhotos.TenantCommentsId, mTenantCommentsPhotos.PhotoBase64, mTenantCommentsPhotos.Guid, mTenantCommentsPhotos.AccountNumber, mTenantCommentsPhotos.ReportNumber);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var Message = ex.Message;
            }
            return isUpdated > 0;
        }

        public void Dispose()
        {
            // Forces a blocking collection of all generations; it does not close dbConn, which
            // belongs to App and stays open for other users of the connection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
