/*
 * Copies template content into the working database: every read goes to App.dbConnTemplate and
 * every write to App.dbConn, both captured at construction. The reads select rooms, inventory
 * data, socdata, inspection headers and inspection items by inventory or report id. Some read
 * overloads also drop one room name. A row moves across when the caller passes it to the matching
 * Save method, which writes only the columns it names. The room, data and socdata inserts log and
 * swallow exceptions and return false; the inspection inserts and all reads let exceptions reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class TemplateDbService : IDisposable
    {
        SQLite.SQLiteConnection dbConn;
        SQLite.SQLiteConnection dbConnTemplate;
        public TemplateDbService()
        {
            dbConn = App.dbConn;
            dbConnTemplate = App.dbConnTemplate;
        }

        /// <summary>
        /// RoomName != ? drops rows named like the given room and returns the rest in RoomOrder; a
        /// null name makes the comparison NULL in SQL, so no rows come back.
        /// </summary>
        public List<invrooms> GetAllInvRooms(int InventoryId, string RoomName)
        {
            return dbConnTemplate.Query<invrooms>(@"select * from [invrooms] where InventoryID = ? and RoomName != ? ORDER By RoomOrder ", InventoryId, RoomName).ToList();
        }

        public List<invrooms> GetAllInvRooms(int InventoryId)
        {
            return dbConnTemplate.Query<invrooms>(@"select * from [invrooms] where InventoryID = ? ORDER By RoomOrder ", InventoryId).ToList();
        }

        public List<invdata> GetAllInvData(int InventoryId, string roomName)
        {
            // Uses the same exclusion as the rooms overload but has no ORDER BY, so row order is
            // whatever SQLite returns.
            return dbConnTemplate.Query<invdata>(@"select * from [invdata] where InventoryID= ? and RoomName != ? ", InventoryId, roomName).ToList();
        }

        public List<invdata> GetAllInvData(int InventoryId)
        {
            return dbConnTemplate.Query<invdata>(@"select * from [invdata] where InventoryID= ? ", InventoryId).ToList();
        }

        public List<socdata> GetAllSocData(int InventoryId)
        {
            // Unlike SOCItemService.GetAllSocData, this has no ORDER BY, so the rows come back in
            // no set order; each row keeps its own ItemPosition.
            return dbConnTemplate.Query<socdata>(@"select * from [socdata] where InventoryID = ? ", InventoryId).ToList();
        }

        public List<InspectionItemHeader> GetAllInspItemHeader(int InventoryId)
        {
            // Headers are keyed by ReportID, and the InventoryId argument is compared against that
            // column.
            return dbConnTemplate.Query<InspectionItemHeader>(@"select * from [InspectionItemHeader] where ReportID = ? ", InventoryId).ToList();
        }

        public List<InspectionItemHeader> GetInspHeaderByCateName(string categoryName)
        {
            // Filters on category name alone, across every report in the template database.
            return dbConnTemplate.Query<InspectionItemHeader>(@"select * from [InspectionItemHeader] where InspectionCategoryName = ? ", categoryName).ToList();
        }

        public List<InspectionItem> GetAllInspItems(int InventoryId)
        {
            return dbConnTemplate.Query<InspectionItem>("select* from[InspectionItem] where ReportID = ? ", InventoryId).ToList();
        }

        public bool SaveInvRooms(invrooms invRooms)
        {
            var result = 0;
            try
            {
                // Writes to dbConn, not the template connection the rooms were read from, and
                // keeps the given InventoryID, label and RoomOrder.
                result = dbConn.Execute("insert into invrooms (InventoryID,RoomName,RoomLabel,RoomOrder)values (?,?,?,?)", invRooms.InventoryID, invRooms.RoomName, invRooms.RoomLabel, invRooms.RoomOrder);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool SaveInvData(invdata invData)
        {
            var result = 0;
            try
            {
                // The thirteen columns map one-to-one to the thirteen placeholders and arguments
                // in the same order, so a new column must go into both lists at the same position.
                result = dbConn.Execute("insert into invdata (InventoryID,item_id,AdditionalComments,Colour,Condition,DateTimeAdded,TypeName,ItemName,Notes,SectionName,RoomName,RoomLabel,Qty)values (?,?,?,?,?,?,?,?,?,?,?,?,?)",
                    invData.InventoryID, invData.item_id, invData.AdditionalComments, invData.Colour, invData.Condition, invData.DateTimeAdded, invData.TypeName, invData.ItemName, invData.Notes, invData.SectionName, invData.RoomName, invData.RoomLabel, invData.Qty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool SaveSocData(socdata sOCData)
        {
            var result = 0;
            try
            {
                // A caught exception leaves result at 0, so this returns false rather than
                // throwing.
                result = dbConn.Execute("insert into socdata (ItemPosition,SOCItem,SocComment,InventoryID)values (?,?,?,?)", sOCData.ItemPosition, sOCData.SOCitem, sOCData.SOCcomment, sOCData.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool SaveInspItemHeader(InspectionItemHeader inspectionItemHeader)
        {
            // With no try/catch here, a failing insert throws to the caller instead of returning
            // false.
            return dbConn.Execute("insert into InspectionItemHeader (ReportID,ItemID,InspectionCategoryID,ItemName,ItemPosition,FieldCount, TemplateTypeNumber, InspectionCategoryName , InspectionSectionPosition, SubText )values (?,?,?,?,?,?,?,?,?,?)", inspectionItemHeader.ReportID, inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition,
                inspectionItemHeader.FieldCount, inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName, inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText) > 0;
        }

        public bool SaveInspItem(int reportId, int? itemId, string fieldName, int fieldType, string fieldAnswer)
        {
            // A null itemId binds as SQL NULL; this overload writes no GuidanceNotes or
            // FieldOptions.
            return dbConn.Execute("insert into InspectionItem (ItemID,ReportID,FieldType,FieldName,FieldAnswer)values (?,?,?,?,?)", itemId, reportId, fieldType, fieldName, fieldAnswer) > 0;
        }

        public bool SaveInspItem(InspectionItem inspectionItem)
        {
            // The SQL names seven columns and seven placeholders and passes a value for each,
            // including FieldOptions.
            return dbConn.Execute("insert into InspectionItem (ItemID,ReportID,FieldType,FieldName,FieldAnswer,GuidanceNotes, FieldOptions)values (?,?,?,?,?,?,?)", inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType, inspectionItem.FieldName, inspectionItem.FieldAnswer, inspectionItem.GuidanceNotes, inspectionItem.FieldOptions) > 0;
        }

        public void Dispose()
        {
            // Forces a full garbage collection only; neither shared connection is closed.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
