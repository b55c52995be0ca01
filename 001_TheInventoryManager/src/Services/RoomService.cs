/*
 * Reads and updates the room rows (invrooms) and item rows (invdata) of an inventory through the
 * SQLite connection shared as App.dbConn. Most writes return true only when at least one row
 * changed. Most of them catch any exception, log it with FileManager.SaveLog and return false
 * instead of throwing. Rows with RoomOrder 0 are treated as a separate kind, which
 * IsExistMeterCupboardRoom looks up by name, and most room queries and the bulk delete skip them.
 * A room label is stored in both tables, so a relabel has to update invrooms and invdata together,
 * as RenameRoom does in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Services
{
    public class RoomService : IDisposable
    {
        /// <summary>
        /// Taken from App.dbConn rather than opened here, so every service instance works on the
        /// same connection.
        /// </summary>
        SQLiteConnection dbConn;

        public RoomService()
        {
            dbConn = App.dbConn;
        }

        public List<Domain.Local.rooms> GetAllRooms()
        {
            // Returns every room name in the rooms table, sorted alphabetically, with no filter by
            // inventory.
            return dbConn.Query<Domain.Local.rooms>("select * from [rooms] order by RoomName asc").ToList();
        }

        public bool SaveInvRooms(Domain.Local.invrooms invRooms)
        {
            int res = 0;
            try
            {
                res = dbConn.Execute("insert into invrooms (InventoryID,RoomName,RoomLabel,RoomOrder)values (?,?,?,?)",
                    invRooms.InventoryID, invRooms.RoomName, invRooms.RoomLabel,invRooms.RoomOrder);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            // If the insert throws, res stays 0, so a failure and a zero-row result both come back
            // as false.
            return res > 0;
        }

        public bool UpdateInvRooms(Domain.Local.invrooms invRooms)
        {
            int res = 0;
            try
            {
                // Matches a single row by r_id, unlike UpdateInvRoomsOrder below, which changes
                // every row sharing the label.
                res = dbConn.Execute("update [invrooms] set RoomLabel = ? where InventoryID = ? and r_id = ? ",
                    invRooms.RoomLabel, invRooms.InventoryID, invRooms.r_id);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return res > 0;
        }

        public bool UpdateInvRoomsOrder(Domain.Local.invrooms invRooms)
        {
            int res = 0;
            try
            {
                // Keyed by InventoryID and RoomLabel only, so all rows with that label get the
                // same order, whatever their RoomName.
                res = dbConn.Execute("update [invrooms] set RoomOrder = ? where InventoryID = ? and RoomLabel = ? ",
                    invRooms.RoomOrder, invRooms.InventoryID, invRooms.RoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return res > 0;
        }

        public bool UpdateInvRoomsForProperty(int InventoryID, string RoomLabel, string RoomName, int? RoomOrder)
        {
            int res = 0;
            try
            {
                // RoomOrder is nullable here; a null sets the column to NULL.
                res = dbConn.Execute("update [invrooms] set RoomOrder = ? where InventoryID = ? and RoomLabel = ? and RoomName=?",
                    RoomOrder, InventoryID, RoomLabel, RoomName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return res > 0;
        }
        public bool UpdateInvDataRooms(Domain.Local.invdata invData,string oldRoomLabel)
        {
            int res = 0;
            try
            {
                // Moves every invdata row of the old label to the new one, including the General
                // sections that UpdateInvDataForProperty leaves alone.
                res = dbConn.Execute("update [invdata] set RoomLabel = ? where InventoryID = ? and RoomLabel = ?",
                    invData.RoomLabel, invData.InventoryID,oldRoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return res > 0;
        }

        public bool UpdateInvDataForProperty(Domain.Local.invrooms invRooms, string oldRoomLabel)
        {
            int res = 0;
            try
            {
                res = dbConn.Execute("update [invdata] set RoomLabel = ? where InventoryID = ? and RoomLabel = ? and TypeName != 'General' and sectionName != 'General'",
                    invRooms.RoomLabel, invRooms.InventoryID, oldRoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return res > 0;
        }

        public int GetLastCountByRoomName(int InventoryId, string RoomName)
        {
            // Counts the invrooms rows of this inventory that share RoomName, across all labels
            // and orders.
            return dbConn.ExecuteScalar<int>("select count(*) from [invrooms] where InventoryID=? and RoomName = ? ", InventoryId, RoomName);
        }

        public List<Domain.Local.invrooms> GetItemsByRoomName(int InventoryId, string RoomName)
        {
            List<Domain.Local.invrooms> invRooms = new List<Domain.Local.invrooms>();
            // With a null or empty RoomName, the name filter is dropped and every room row of the
            // inventory is returned.
            if (!string.IsNullOrEmpty(RoomName))
            {
                invRooms = dbConn.Query<Domain.Local.invrooms>("select * from [invrooms] where InventoryID=? and RoomName = ? ", InventoryId, RoomName).ToList();
            }
            else
            {
                invRooms = dbConn.Query<Domain.Local.invrooms>("select * from [invrooms] where InventoryID=?", InventoryId);
            }
            return invRooms;
        }

        public bool isExistInvRooms(int InventoryId, string roomLabel, string roomName)
        {
            return dbConn.ExecuteScalar<int>("select count(*) from [invrooms] where InventoryID=? and RoomLabel=? and RoomName = ?", InventoryId, roomLabel, roomName) > 0;
        }

        public bool isExistInvdata(int InventoryId, string roomLabel, string roomName)
        {
            return dbConn.ExecuteScalar<int>("select count(*) from [invdata] where InventoryID=? and RoomLabel=? and RoomName = ? and TypeName != 'General' and SectionName != 'General' ", InventoryId, roomLabel, roomName) > 0;
        }

        public int GetLastRoomOrderByInvId(int InventoryId)
        {
            // Sorting on the cast value orders the rooms numerically, so 10 ranks above 9. Only
            // the first row, the highest order, is used.
            var room = dbConn.Query<Domain.Local.invrooms>("select * from [InvRooms] where InventoryID = ? order by  CAST(RoomOrder AS INT) desc", InventoryId).FirstOrDefault();

            if (room == null)
            {
                // Also covers an inventory with no rooms: 0 comes back, the same value as for a
                // room whose order is null.
                return 0;
            }

            return room.RoomOrder.GetValueOrDefault();
        }

        public bool IsExistRoomName(int inventoryId, string roomLabel, string roomName)
        {
            return dbConn.ExecuteScalar<int>("select * from [invrooms] where InventoryID=? and RoomLabel=? and RoomName=? and RoomOrder != 0",
                inventoryId, roomLabel, roomName) > 0;
        }

        public bool IsExistMeterCupboardRoom(int inventoryId, string roomName)
        {
            return dbConn.ExecuteScalar<int>("select * from [invrooms] where RoomOrder == 0 and InventoryID=? and RoomName=?",
               inventoryId, roomName) > 0;
        }

        public bool RenameRoom(string roomLabel, int inventoryId, string oldRoomLabel, string RoomName)
        {
            // Only rows with RoomOrder other than 0 are relabelled. In SQL a NULL RoomOrder fails
            // this test too.
            int res = dbConn.Execute("update [invrooms] set RoomLabel=? where InventoryID=? and RoomLabel=? and RoomName=? and RoomOrder != 0",
                roomLabel, inventoryId, oldRoomLabel, RoomName);

            // The matching item rows follow the new label, except General items and the meter and
            // supplier sections. Their row count does not affect the result. No try block here, so
            // any exception reaches the caller.
            dbConn.Execute("update [invdata] set RoomLabel = ? where InventoryID = ? and RoomLabel = ? and RoomName=? and TypeName != 'General' and sectionName != 'General' and sectionName != 'Meter Readings' and SectionName != 'Supplier' and SectionName != 'Meter Details' ",
                roomLabel, inventoryId, oldRoomLabel, RoomName);

            return res > 0;
        }

        public List<Domain.Local.invrooms> GetAllInvRoomOrders( int inventoryId)
        {
            // Excludes RoomOrder 0 and NULL rows, ordered by RoomOrder as stored.
            return dbConn.Query<Domain.Local.invrooms>("select * from [invrooms] where InventoryID = ? and RoomOrder != 0 order by RoomOrder", inventoryId).ToList();
        }

        public bool DeleteInvRoomByInvId(int InventoryId)
        {
            try
            {
                // Rows with RoomOrder 0 are kept, so after this call only those rows remain for
                // the inventory.
                int res = dbConn.Execute("Delete From invrooms where InventoryID=? and RoomOrder != 0", InventoryId);
                return res > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }          
            
        }

        public List<Domain.Local.invrooms> GetAllRoomLabelByInvId(int inventoryId)
        {
            // Group By returns one row per RoomLabel, with SQLite choosing which row of the group.
            // The result is then sorted in memory by RoomOrder, where null orders come first.
            return dbConn.Query<Domain.Local.invrooms>("Select * from [invrooms] where InventoryID= ? and RoomName != 'Key Exchange' and RoomLabel != 'Key Exchange' and RoomOrder != '0' Group By RoomLabel ", inventoryId).OrderBy(x => x.RoomOrder).ToList();
        }
        public int GetCleaningAndMaintenance(int inventoryId, string actionType)
        { 
            // Loads the matching Actions rows and counts them in memory.
            return dbConn.Query<Domain.Local.Actions>("Select * from [Actions] where InventoryID= ? and ActionType = ?", inventoryId, actionType).ToList().Count();
        }

       public List<Domain.Local.invdata> GetAllRoomsByInventoryId(int InventoryId, string roomLabel)
        {
            return dbConn.Query<Domain.Local.invdata>("select * from invdata where InventoryID = ? and roomLabel = ? and TypeName != 'General' and SectionName!='Meter Readings' and SectionName!= 'Supplier' and SectionName!='Meter Details' ", InventoryId, roomLabel).ToList();
        }

        public List<Domain.Local.invdata> GetAllActionsByInventoryId (int InventoryId,int actionType)
        {
            // Returns the inventory's item rows that have at least one Actions row of the given
            // type for the same inventory.
            return dbConn.Query<Domain.Local.invdata>("select * from [InvData] where InventoryID=? and item_id in(select ItemID from [Actions] where InventoryId=? and ActionType=?)",InventoryId,InventoryId,actionType).ToList();
        }

        public int GetItemPhotoCount(int InventoryId, int? itemId)
        {
            // Counts only photos with no OriginCheckinId whose item belongs to this inventory. A
            // null itemId never equals item_id, so the count is 0.
            return dbConn.ExecuteScalar<int>("Select count(*) from [invphoto] where InventoryID =? and OriginCheckinId is null and item_id in (select item_id from [InvData] where InventoryID = ? and item_id = ?)", InventoryId, InventoryId,itemId);
        }



        public List<Domain.Local.invrooms> GetAllRoomLabels(int inventoryId, string roomLabel)
        {
            // Lists the other room labels of the inventory, leaving out the given label, Key
            // Exchange and order-0 rows, sorted alphabetically.
            return dbConn.Query<Domain.Local.invrooms>("select * from [invrooms] where InventoryID=? and RoomLabel != ? and RoomLabel != 'Key Exchange' and RoomOrder != 0 ORDER BY RoomLabel asc", inventoryId, roomLabel).ToList();
        }

        public List<Domain.Local.invdata> GetAllInvDataByInvId(int inventoryId,string roomLabel)
        {
            return dbConn.Query<Domain.Local.invdata>("select * from [invdata] where InventoryID=? and RoomLabel=? Order by SectionName ", inventoryId, roomLabel).ToList();
        }

        public List<Domain.Local.invdata> GetAllInvDataByInvIdRoomName(int inventoryId, string roomName)
        {
            return dbConn.Query<Domain.Local.invdata>("select * from [invdata] where InventoryID=? and RoomName=?", inventoryId, roomName).ToList();
        }

        public List<Domain.Local.invrooms> GetAllRoomNameByInvId(int inventoryId, string roomName)
        {
            // Among rooms with the given name, the outside areas and Key Exchange are excluded,
            // and the result is sorted in memory by label.
            return dbConn.Query<Domain.Local.invrooms>("select * from [invrooms] where InventoryID= ? and RoomName != 'Key Exchange' and RoomName != 'Front of Property' and RoomName != 'Rear of Property' and RoomName = ? and RoomLabel != 'Key Exchange' ", inventoryId, roomName).OrderBy(x => x.RoomLabel).ToList();
        }

        public bool isExistRoomsOrder(int InventoryId, int? roomOrder)
        {
            // A null or non-positive roomOrder gives false before any query runs, because the
            // lifted comparison with 0 is false.
            return roomOrder > 0 && dbConn.ExecuteScalar<int>("Select* from[invrooms] where inventoryId = ? and CAST(RoomOrder AS INT) = ?",
                InventoryId, roomOrder) > 0;
        }

        public bool isExistRoomsOrder(int InventoryId, int? roomOrder,int roomId)
        {
            // Same check as the overload above, but the room with roomId is ignored, so a room
            // being edited does not clash with its own order.
            return roomOrder > 0 && dbConn.ExecuteScalar<int>("Select* from[invrooms] where inventoryId = ? and CAST(RoomOrder AS INT) = ? and r_id != ?",
                InventoryId, roomOrder,roomId) > 0;
        }

        public void Dispose()
        {
            // Forces a full garbage collection. It does not close dbConn, which stays shared
            // through App.dbConn.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
