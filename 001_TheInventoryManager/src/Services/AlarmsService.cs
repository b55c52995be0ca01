/*
 * Manages entries in invdata and their photos in invphoto, most of them narrowed to rows whose
 * RoomName is "Alarms" and then by section and type name. Photo rows point back to entries only by
 * item_id, so photo reads, counts and deletes find their rows through a subquery on invdata.
 * Photos must therefore be deleted before the invdata rows they belong to, or the subquery finds
 * nothing and the photos remain. Inserts and updates log exceptions and return false; reads and
 * deletes let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class AlarmsService : IDisposable
    {
        /// <summary>
        /// Taken from App.dbConn in the constructor and never closed here.
        /// </summary>
        SQLiteConnection dbConn;
        public AlarmsService()
        {
            dbConn = App.dbConn;
        }

        public bool SaveInvData(invdata invData)
        {
            int result = 0;
            try
            {
                // Fourteen columns and fourteen placeholders bound in order; d_id, which the
                // update methods use as the row key, is not written.
                result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName, RoomLabel, SectionName,TypeName,ItemName,DateTimeAdded,Brand,Qty,Colour,Condition,Notes,AdditionalComments)values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                   invData.InventoryID,invData.item_id,invData.RoomName,invData.RoomLabel,invData.SectionName,invData.TypeName, invData.ItemName, invData.DateTimeAdded,invData.Brand,invData.Qty,invData.Colour,invData.Condition,invData.Notes,invData.AdditionalComments);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public bool UpdateInvData(int id,int inventoryId,string ItemName,string typeName,string SectionName)
        {
            int result = 0;
            try
            {
                // Arguments follow the placeholders: ItemName for SET, then inventory, the fixed
                // room "Alarms", section, type and d_id. A row must meet all five conditions, or
                // nothing changes and false is returned.
                result = dbConn.Execute("update invdata set ItemName = ? where InventoryID=? and RoomName=? and SectionName=? and TypeName=? and d_id=?", ItemName,inventoryId,"Alarms",SectionName,typeName,id);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public invdata GetAlarmsByName(int InventoryId, string TypeName,string SectionName)
        {
            // RoomName is not filtered here, unlike GetAlarmsOnInventoryId, so a row from another
            // room with the same type and section can be returned; null when none match.
            return dbConn.Query<invdata>("select * from [invdata] where InventoryID=? and TypeName =? and SectionName=?", InventoryId, TypeName, SectionName).FirstOrDefault();
        }
        
        public List<invdata> GetAlarmsOnInventoryId(int inventoryId)
        {
            // The room name is a literal in the SQL, so only Alarms rows come back, as an empty
            // list when there are none.
            return dbConn.Query<invdata>("select * from [invdata] where InventoryID=? and RoomName='Alarms'", inventoryId).ToList();
        }

        public List<invdata> GetAlarmsOnSectionName(int inventoryId, string sectionName)
        {
            return dbConn.Query<invdata>("select * from [invdata] where InventoryID=? and RoomName='Alarms' and SectionName=?", inventoryId, sectionName).ToList();
        }


        public invdata GetInvDataByInvId(int InventoryId, string SectionName, string typeName)
        {
            // Same filters as GetAlarmsByName, but the parameters come in a different order:
            // section before type.
            return dbConn.Query<invdata>("Select * from [invdata] where InventoryID = ? and SectionName = ? and typeName =? ",
                InventoryId, SectionName, typeName).FirstOrDefault();
        }

        public int? GetItemIdByInvData(int InventoryId)
        {
            // ifnull turns the MAX of an empty set into 0, so ExecuteScalar<int> receives a number
            // rather than NULL; here InventoryId is matched against ReportID.
            int sectionMaxItemId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", InventoryId);
            int invDataItemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from [invdata] where invdata.InventoryID = ?", InventoryId);
            // Gives the larger of the two maxima. For example, a header maximum of 7 and an
            // invdata maximum of 12 return 12, and 0 comes back when neither table has rows. The
            // nullable return is never null.
            if (sectionMaxItemId > invDataItemId)
                return sectionMaxItemId;
            return invDataItemId;
        }
        public bool SaveInvDataPhoto(invdata invData)
        {
            int result = 0;
            try
            {
                // Writes the same columns as SaveInvData except ItemName and RoomLabel, which stay
                // unset.
                result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName,Brand, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded)values (?,?,?,?,?,?,?,?,?,?,?,?)",
                    invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName, invData.Brand, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments, invData.DateTimeAdded);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }
        public bool InsertAlarmPhoto(invphoto invPhoto)
        {
            int result = 0;
            try
            {
                // The photo is tied to its entry only through InventoryID and item_id.
                result = dbConn.Execute(@"insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)",
                    invPhoto.InventoryID,invPhoto.item_id,invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }
        public List<invphoto> GetPhotoByInvId(int InventoryId, string SectionName, string TypeName)
        {
            // InventoryId is bound twice, once for invphoto and once inside the subquery, so a
            // photo matches only entries of its own inventory.
            return dbConn.Query<invphoto>("select* from invphoto where InventoryID = ? and item_id in (select item_id from[invdata] where InventoryID = ? and SectionName = ? and TypeName = ?)", InventoryId, InventoryId, SectionName, TypeName).ToList();
        }
        public int? IsExistAlarmsData(int InventoryId, string sectionName, string typeName)
        {
            invdata existAlarm = dbConn.Query<invdata>("select * from [invdata] where invdata.InventoryID = ? and SectionName=? and TypeName=? ", InventoryId, sectionName, typeName).FirstOrDefault();
            // 0 stands for no matching entry; otherwise the result is the entry's item_id.
            return existAlarm == null ? 0 : existAlarm.item_id;
        }
        public bool DeleteInvPhotoByItemId(int? InventoryId, string roomName, string typeName, string sectionName)
        {
            // Call this before DeleteInvDataByInvId for the same room and section, because the
            // subquery reaches photos only through invdata rows that still exist.
            return dbConn.Execute("Delete From invphoto where InventoryID = ? and item_id in(select item_id from [invdata] where inventoryid=? and RoomName=? and TypeName=? and SectionName=?) ", InventoryId, InventoryId,roomName,typeName,sectionName) > 0;
        }
        public bool DeleteInvDataByInvId(int? InventoryId, string roomName, string sectionName)
        {
            // Removes every entry of that room and section regardless of type; a null InventoryId
            // binds as NULL, which equals nothing in SQL, so no rows match.
            return dbConn.Execute("Delete from [invdata] where inventoryid=? and RoomName=? and SectionName=? ", InventoryId,roomName,sectionName) > 0;
        }

        public bool DeleteInvDataByInvIdItemId(int? InventoryId,int itemId, string roomName, string sectionName)
        {
            return dbConn.Execute("Delete from [invdata] where inventoryid=? and item_id=? and RoomName=? and SectionName=? ", InventoryId, itemId, roomName, sectionName) > 0;
        }
        public int GetPhotoCountByInvId( int InventoryId, string RoomName,string TypeName,string sectionName)
        {
            // Uses the same subquery as DeleteInvPhotoByItemId, so it counts exactly the photos
            // that call would remove.
            return dbConn.ExecuteScalar<int>("select Count(*) From invphoto where InventoryID = ? and item_id in(select item_id from [invdata] where inventoryid=? and RoomName=? and TypeName=? and SectionName=?)", InventoryId, InventoryId, RoomName, TypeName, sectionName);
        }
        
        public void Dispose()
        {
            // Forces a full collection; the shared connection is left open.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        public bool UpdateInvDataSectionName(string sectionName, int inventoryId, int id)
        {
            int result = 0;
            try
            {
                // Moves one row, chosen by inventory and d_id, to another section; RoomName is not
                // checked, unlike UpdateInvData.
                result = dbConn.Execute(@"Update invdata set SectionName = ? where InventoryID=? and d_id=?", sectionName, inventoryId, id);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }
    }
}
