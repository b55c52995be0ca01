/*
 * Reads and writes meter records for an inventory through the single SQLite connection held in
 * App.dbConn. Lookup lists of meter types, item names and suppliers come from the sectionitems
 * table, while a given inventory's recorded meters live in invdata and their photos in invphoto,
 * tied to invdata by InventoryID and item_id. Most methods catch exceptions, write them to the log
 * and return null or false, so callers must treat those values as failure. Some methods have no
 * catch, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class MeterService : IDisposable
    {
        /// <summary>
        /// Points at the app-wide connection rather than its own, so every service instance shares
        /// one connection and its state.
        /// </summary>
        private SQLiteConnection dbConn;
        public MeterService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Returns one TypeName per distinct type in the given section and room, because the query
        /// groups by typename; the row order is left to SQLite.
        /// </summary>
        public List<string> GetSectionTypeName(string SectionName, string RoomName)
        {
            try
            {
                return dbConn.Query<sectionitems>("select * from [sectionitems] where SectionName=? and RoomName=? group by typename", SectionName, RoomName).Select(x => x.TypeName).ToList();
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to the log, and null is
                // returned instead of an empty list.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        public List<string> GetItemNameByType(string TypeName)
        {
            try
            {
                List<string> _lstItemName = new List<string>();

                // "YES" is always the first entry, ahead of the item names, so with two matching
                // items the result is ["YES", item1, item2].
                _lstItemName.Add("YES");

                _lstItemName.AddRange(dbConn.Query<sectionitems>("select * from [sectionitems] where RoomName = 'Meter Cupboard' AND SectionName = 'Meter Details' AND TypeName = ? ", TypeName).Select(x => x.ItemName).ToList());
                return _lstItemName;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        public List<string> GetSupplierByType(string TypeName)
        {
            try
            {
                // The room and section are fixed in the query, so only the meter type varies
                // between calls.
                return dbConn.Query<sectionitems>("select * from [sectionitems] where RoomName = 'Meter Cupboard' AND SectionName = 'Supplier' AND TypeName = ? ", TypeName).Select(x => x.ItemName).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        public List<invdata> GetMeterInvData(int inventoryId, string RoomLabel, string SectionName, string TypeName)
        {
            try
            {
                return dbConn.Query<invdata>("select * from [invdata] where InventoryID = ? and RoomLabel = ? and SectionName = ? and TypeName = ? ", inventoryId, RoomLabel, SectionName, TypeName).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Neither query is wrapped in a try, so database errors reach the caller.
        /// </summary>
        public int? GetitemIdByInventory(int InventoryId)
        {
            // Get item id from InspectionItemHeader
            int itemid = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", InventoryId);

            // Get item id from InvData
            int privateitemid = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from [invdata] where invdata.InventoryID = ?", InventoryId);

            // Compare and return larger id
            if (itemid > privateitemid)
            {
                // Picks the larger of the two maxima: with 12 in InspectionItemHeader and 15 in
                // invdata it returns 15, and with no rows in either it returns 0.
                return itemid;
            }
            else
            {
                return privateitemid;
            }
        }

        public bool UpdateInvData(int inventoryId, string ItemName, string roomName, string typeName, string SectionName, string Notes, int Id)
        {
            int success_Update = 0;
            try
            {
                // Rows are matched on d_id as well as the inventory, room, section and type, and
                // only ItemName and Notes change.
                success_Update = dbConn.Execute("update invdata set ItemName = ?, Notes=? where InventoryID=? and RoomName=? and SectionName=? and TypeName=? and d_id=? ", ItemName, Notes, inventoryId, roomName, SectionName, typeName, Id);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
            }

            // True only if at least one row changed; an exception or no matching row both give
            // false.
            return success_Update > 0;
        }

        public invdata GetMeterByInvId(int inventoryId, string RoomName, string SectionName, string TypeName)
        {
            try
            {
                // Returns the first matching row, or null both when nothing matches and when the
                // query fails.
                return dbConn.Query<invdata>("select* from[invdata] where InventoryID = ? and RoomName = ? and SectionName = ? and TypeName = ? ", inventoryId, RoomName, SectionName, TypeName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns each distinct TypeName recorded in the room for this inventory.
        /// </summary>
        public List<string> GetMeterType(int inventoryId, string RoomName)
        {
            try
            {
                // The room filter applies to 'Meter Readings', 'Supplier' and 'Meter Details' rows
                // alike.
                return dbConn.Query<invdata>("select TypeName from[invdata] where InventoryID = ? and (RoomName = ? and (SectionName='Meter Readings' or SectionName='Supplier' or SectionName='Meter Details')) and (TypeName != '' or TypeName != null) group by TypeName", inventoryId, RoomName).Select(x => x.TypeName).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        public bool DeteteMeterByInvId(int InventoryId, string RoomName, string TypeName, string SectionName)
        {
            // Returns true when at least one row was removed.
            return dbConn.Execute("delete from [invdata] where InventoryID=? and RoomName=? and  TypeName=? and SectionName=? ", InventoryId, RoomName, TypeName, SectionName) > 0;
        }

        public List<invphoto> GetPhotoByInvId(int InventoryId, string RoomName, string SectionName, string TypeName)
        {
            // Photos are matched through the item_ids of the invdata rows that fit the room,
            // section and type, so photos whose invdata rows are gone are not returned.
            List<invphoto> _lstPhotos = dbConn.Query<invphoto>("select * from [invphoto] where InventoryID = ? and item_id in (select item_id from [invdata] where InventoryID = ? and RoomName=? and SectionName = ? and TypeName = ?)",
                                    InventoryId, InventoryId, RoomName, SectionName, TypeName).ToList();

            if (!(_lstPhotos is null))
            {
                if (_lstPhotos.Count > 0)
                {
                    // Keeps only photos whose OriginCheckinId is null or 0: of photos with 0, null
                    // and 7, the first two remain.
                    _lstPhotos = _lstPhotos.Where(x => x.OriginCheckinId is null || x.OriginCheckinId == 0).ToList();
                }
            }
            
            return _lstPhotos;
        }

        public int? GetItemIdByInvData(int InventoryId, string sectionName, string typeName)
        {
            // Has no room filter, so it takes the highest item_id for this section and type across
            // every room.
            invdata invData = dbConn.Query<invdata>("select * from[invdata] where invdata.InventoryID = ? and SectionName = ? and TypeName = ? Order by item_id desc", InventoryId, sectionName, typeName).FirstOrDefault();
            // A missing row gives 0, not null.
            return invData is null ? 0 : invData.item_id;
        }

        public bool InsertMeterPhoto(invphoto invPhoto)
        {
            int success_Save = 0;
            try
            {
                // Writes only InventoryID, item_id and itemPhoto; any other invphoto columns keep
                // the table's defaults.
                success_Save = dbConn.Execute("insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)", invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
            }

            return success_Save > 0;
        }

        public bool SaveMeterDataPhoto(invdata invData)
        {
            int success_Save = 0;
            try
            {
                // item_id is written as the caller set it; this method does not assign one.
                success_Save = dbConn.Execute("insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName,Brand, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded)" +
                    "values (?,?,?,?,?,?,?,?,?,?,?,?)", invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName,
                    invData.Brand, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments, invData.DateTimeAdded);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
            }

            return success_Save > 0;
        }

        public invdata GetMeterData(int? InventoryId, string RoomName, string TypeName, int? itemId)
        {
            // In SQL a comparison with NULL is never true, so a null InventoryId or itemId matches
            // no row and the result is null.
            return dbConn.Query<invdata>("select * from invdata where invdata.InventoryID=? and RoomName=? and TypeName=? and invdata.item_id= ?", InventoryId, RoomName, TypeName, itemId).FirstOrDefault();
        }

        public bool DeleteMeterPhotoByItemId(int InventoryId, string TypeName, string RoomName)
        {
            // Photos are found through the matching invdata rows, so this must run before
            // DeleteInvDataByItemId with the same arguments, or no photos will match.
            return dbConn.Execute("delete from [invphoto] where InventoryID = ? and item_id in ( select item_id from [invdata] Where InventoryID = ? and TypeName = ? and RoomName = ? order by item_id desc)", InventoryId, InventoryId, TypeName, RoomName) > 0;
        }

        public bool DeleteInvDataByItemId(int InventoryId, string TypeName, string RoomName)
        {
            // Removes the inventory's meter rows of this type in the room across every section.
            return dbConn.Execute("Delete from [invdata] Where InventoryID = ? and TypeName = ? and RoomName= ?", InventoryId, TypeName, RoomName) > 0;
        }

        public invdata IsExistItemId(int InventoryId, string sectionName, string typeName)
        {
            // Returns the first matching row or null rather than a bool, and has no room filter.
            return dbConn.Query<invdata>(" select * from [invdata] where InventoryID = ? and SectionName = ? and TypeName = ? ", InventoryId, sectionName, typeName).FirstOrDefault();
        }

        public void Dispose()
        {
            // Forces a full garbage collection but leaves dbConn open, since the connection
            // belongs to App and is shared.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
