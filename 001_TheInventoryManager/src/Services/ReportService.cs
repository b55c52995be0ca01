/*
 * Reads and writes the SQLite rows behind a property report: address, property info, rooms, item
 * data, photos, inspection questions, tenant comments and the extra questions. Template lists come
 * from a separate template database, and everything else comes from the report database. Rows are
 * tied together by InventoryID (ReportID or ReportNumber in some tables) and by item_id. Photos in
 * invphoto point at invdata items through item_id. Inspection questions in InspectionItem point at
 * InspectionItemHeader rows through ItemID. Most writes return whether at least one row was
 * affected, and some of them log the exception or show it to the user and then return a default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

using InspectionItem = TheInventoryManager.Domain.Local.InspectionItem;
using InspectionItemHeader = TheInventoryManager.Domain.Local.InspectionItemHeader;
using TenantApprovalTenantComments = TheInventoryManager.Domain.Server.TenantApprovalTenantComments;
using TenantApprovalTenantCommentsPhotos = TheInventoryManager.Domain.Server.TenantApprovalTenantCommentsPhotos;

namespace TheInventoryManager.Services
{
    /// <summary>
    /// Stateless apart from the two connections. Each method runs one or a few SQL statements with
    /// positional ? parameters, so methods can be called in any order on the same instance.
    /// </summary>
    public class ReportService : IDisposable
    {
        /// <summary>
        /// Report database connection, taken from App. It is shared with the rest of the app, so
        /// this class neither opens nor closes it.
        /// </summary>
        private SQLiteConnection dbConn;
        /// <summary>
        /// Template database connection, also taken from App. Only the template lookups in the
        /// Templates region read from it.
        /// </summary>
        private SQLiteConnection dbConnTemplateDb;

        /// <summary>
        /// Copies the connection references held on App when the service is built. A later
        /// reassignment on App is not seen by an instance that already exists.
        /// </summary>
        public ReportService()
        {
            dbConn = App.dbConn;
            dbConnTemplateDb = App.dbConnTemplate;
        }
        #region Templates
        /// <summary>
        /// Template addresses whose JobType is exactly 'Inspection', sorted by Addr2. Any other
        /// spelling or casing of the job type is left out.
        /// </summary>
        public List<address> GetAllInspectionTemplates()
        {
            return dbConnTemplateDb.Query<address>("select * from address where JobType = 'Inspection' order by Addr2").ToList();
        }

        /// <summary>
        /// Same as the inspection list, but it matches the literal JobType 'Inventory + Check In'.
        /// </summary>
        public List<address> GetAllInventoryTemplates()
        {
            return dbConnTemplateDb.Query<address>("select * from address where JobType = 'Inventory + Check In' order by Addr2").ToList();
        }

        /// <summary>
        /// Reads from the template database, unlike GetPropertyInfoByInvId, which reads the report
        /// database. It returns null when the template has no propertyinfo row.
        /// </summary>
        public propertyinfo GetPropertyInfoByInventoryId(int inventoryId)
        {
            return dbConnTemplateDb.Query<propertyinfo>("select * from propertyinfo where InventoryID = ?", inventoryId).FirstOrDefault();
        }
        #endregion

        #region Address
        /// <summary>
        /// Only the listed columns change. ReportTitle and LocalCreatedDateTime keep their inserted
        /// values. The method returns false when no address row has this InventoryID.
        /// </summary>
        public bool UpdateAddress(address address)
        {
            // The ? markers bind in order, and the tenth one is the InventoryID used in the WHERE
            // clause.
            string sql = "update address set Addr1=?,Addr2=?,TownCity=?,County=?,Postcode=?,TenantName=?,PreparedBy=?,JobType=?,Client=? where InventoryID=?";

            return dbConn.Execute(sql, address.Addr1, address.Addr2, address.TownCity, address.County, address.Postcode, address.TenantName, address.PreparedBy,
                                    address.JobType, address.Client, address.InventoryID) > 0;
        }

        /// <summary>
        /// Save new address given by template
        /// </summary>
        /// <param name="address"></param>
        public int InsertAddress(address address)
        {
            // Stays 0 when the insert affects no rows or the read-back throws. A result of 0
            // therefore means failure.
            int inventoryId = 0;

            string sqlAddress = "insert into address (Addr1,Addr2,TownCity,County,Postcode,TenantName,PreparedBy,JobType,ReportTitle,LocalCreatedDateTime,Client,InventoryID) " +
                                                         "values (?,?,?,?,?,?,?,?,?,?,?,?)";

            // InventoryID is supplied by the caller and is not generated by the database. The
            // twelve values bind to the twelve listed columns in the same order.
            if (dbConn.Execute(sqlAddress, address.Addr1, address.Addr2, 
                                            address.TownCity, address.County, address.Postcode, address.TenantName,
                                            address.PreparedBy, address.JobType, address.ReportTitle, address.LocalCreatedDateTime,
                                            address.Client, address.InventoryID) > 0)
            {
                try
                {
                    // Reads back the row with the InventoryID just written. If no such row is
                    // found, FirstOrDefault gives null and the catch below handles it.
                    inventoryId = dbConn.Query<address>("select * from [address] where InventoryID = ?", address.InventoryID).FirstOrDefault().InventoryID;
                }
                catch (Exception ex)
                {
                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                    string msg = ex.Message;                    
                }
            }            
            // On success this equals address.InventoryID. For example, inserting with InventoryID
            // 512 returns 512.
            return inventoryId;
        }
        

        /// <summary>
        /// Save new PropertyInfo given by template
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public bool InsertPropertyInfo(propertyinfo propertyInfo)
        {
            var sql = string.Format("insert into propertyinfo (InventoryID," +
                "Furnished,Occupied,GeneralNotes,PropertyType1,PropertyType2,TenantPresent,Recommendations,Landlord) " +
                "values (?,?,?,?,?,?,?,?,?)");

            int result = 0;
            // Any exception from the insert is logged and swallowed, so the caller only sees
            // false.
            try
            {
                 result = dbConn.Execute(sql, propertyInfo.InventoryID, propertyInfo.Furnished, propertyInfo.Occupied, propertyInfo.GeneralNotes,
                                                     propertyInfo.PropertyType1, propertyInfo.PropertyType2, propertyInfo.TenantPresent, propertyInfo.Recommendations,
                                                     propertyInfo.Landlord);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
            return result > 0;
        }

        /// <summary>
        /// Update property info
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public bool UpdatePropertyInfo(propertyinfo propertyInfo)
        {
            // InventoryID is both set and used in the WHERE clause, so it is written back
            // unchanged. Landlord comes before Recommendations here, and the argument list below
            // follows that same order.
            string sql = "update propertyinfo set InventoryID=?,Furnished=?,Occupied=?,GeneralNotes=?,PropertyType1=?,PropertyType2=?,TenantPresent=?,Landlord=?,Recommendations=? where InventoryId=?";

            return dbConn.Execute(sql, propertyInfo.InventoryID, propertyInfo.Furnished, propertyInfo.Occupied, 
                                    propertyInfo.GeneralNotes, propertyInfo.PropertyType1, propertyInfo.PropertyType2, propertyInfo.TenantPresent,
                                    propertyInfo.Landlord, propertyInfo.Recommendations, propertyInfo.InventoryID) > 0;
        }


        /// <summary>
        /// Check id Property Info
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public bool GetIdByPropInfo(int InventoryId)
        {
            // Existence check on the report database. True means UpdatePropertyInfo has a row to
            // change, and false means InsertPropertyInfo is needed first.
            string sql = "select Count(*) from [propertyinfo] where InventoryID=?";

            return dbConn.ExecuteScalar<int>(sql, InventoryId) > 0;

        }
        #endregion

        public bool InsertItemPhoto(invphoto invPhoto)
        {
            // Only three columns are written. Any other invphoto column, including
            // OriginCheckinId, takes the table's default.
            var sql = string.Format("insert into invphoto (InventoryID," +
                "item_id,itemPhoto) " +
                "values (?,?,?)");

            int result = 0;
            try
            {
                 // Exceptions are logged and swallowed, and the method then returns false.
                 result = dbConn.Execute(sql, invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);                 
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
            return result > 0;
        }

        /// <summary>
        /// MAX over no matching rows is NULL in SQL, so a type with no items yet returns null, not
        /// 0.
        /// </summary>
        public int? GetMaxItemId(string typeName, int inventoryId)
        {
            return dbConn.ExecuteScalar<int?>("select MAX(item_id) from [invdata] where TypeName = ? and InventoryID = ?", typeName, inventoryId);
        }

        public int GetMaxIndexNo(string type, int inventoryId)
        {
            // The result counts every photo of the inventory, not only the last index used, and
            // adds one. For example, 4 existing invphoto rows give 5, and none gives 1.
            return dbConn.ExecuteScalar<int>("select count(*) from [invphoto] where InventoryID = ?", inventoryId) + 1;
        }

        public bool InsertBinData(invphoto invPhoto)
        {
            // The InventoryID column is filled from inventoryTable_id. Unlike InsertItemPhoto,
            // exceptions are not caught here and reach the caller.
            return dbConn.Execute("insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)", invPhoto.inventoryTable_id, invPhoto.item_id, invPhoto.itemPhoto) > 0;
        }

        /// <summary>
        /// Get Inventory media photo data by Inventory id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<invphoto> GetAllPhotoByItemId(int InventoryId, string RoomName, int itemId = -1)
        {
            // Starts as an empty list, so the method never returns null.
            List<invphoto> invphotoList = new List<invphoto>();
            
            // Only itemId 0 takes this branch. The default of -1 and every other value use the
            // General/General lookup below.
            if(itemId == 0)
            {
                invphotoList = dbConn.Query<invphoto>("select * from" + "[invphoto] where InventoryID = ? and item_id in " +
                                                     "(select Item_Id from" + "[invdata] where InventoryID = ? and RoomName = ? and Item_Id = ?) order by id",
                                                    InventoryId, InventoryId, RoomName, itemId).ToList();
            }
            else
            {
                // In this branch itemId is not used at all. The room's photos are found through
                // its General/General invdata row; the front cover photos (item 0, listed by the
                // branch above) are left out.
                invphotoList = dbConn.Query<invphoto>("select * from" + "[invphoto] where InventoryID = ? and item_id in " +
                                                       "(select Item_Id from" + "[invdata] where InventoryID = ? and RoomName = ? and TypeName = ? and SectionName= ?) order by id",
                                                        InventoryId, InventoryId, RoomName, "General", "General").Where(x => x.item_id != 0).ToList();
            }


            // Query already returns a list, so the null check only guards the filter step.
            if (invphotoList != null && invphotoList.Count > 0)
            {
                // Drops photos tied to an origin check-in (a non-null, non-zero OriginCheckinId).
                // GetPropertyInitialPhotos and GetInitialReporyPhotoByInvId return those photos
                // instead.
                invphotoList = invphotoList.Where(x => x.OriginCheckinId == null || x.OriginCheckinId == 0).ToList();
            }
            return invphotoList;
        }

        /// <summary>
        /// Get Item Id by inventory
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public int? GetItemIdByInventory(int InventoryId)
        {
            // ifnull turns an empty table into 0. Both maxima are therefore plain ints, and a
            // report with no headers and no items yields 0.
            int count  = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", InventoryId);
            int itemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from" + "[invdata] where invdata.InventoryID = ?", InventoryId);

            // Returns the larger of the header maximum and the invdata maximum. For example, a
            // header maximum of 26 and an invdata maximum of 30 give 30. When the two are equal,
            // the invdata value is returned, which is the same number.
            if (count > itemId)
            {
                return count;
            }
            else
            {
                return itemId;
            }
        }

        /// <summary>
        /// Get Item Id By Inventory and Room Name
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="roomName"></param>
        /// <returns></returns>
        public int? GetItemIdByInventory(int InventoryId, string roomName)
        {
            // Finds the room's own General/General invdata row, the row that holds the room-level
            // photos.
            string sql = "select * from invdata where InventoryID=? and SectionName=? and TypeName=? and RoomName=?";
            var invData = dbConn.Query<invdata>(sql, InventoryId, "General", "General", roomName).FirstOrDefault();
            // Returns 0 when the room has no General/General row. Item 0 is also the id the photo
            // lookup treats as its own branch, so callers cannot tell the two cases apart from the
            // return value.
            return invData != null ? invData.item_id : 0;
        }

        /// <summary>
        /// Insert Item data
        /// </summary>
        /// <param name="invData"></param>
        /// <returns></returns>
        public bool SaveInvData(invdata invData)
        {
            // The SQL text has no {n} markers, so string.Format returns the column list as
            // written. The values come from the Execute call below, bound to the ? marks in column
            // order.
            var sql = string.Format("insert into invdata (" +
                                                 "InventoryID,item_id,AdditionalComments,Colour,Condition,DateTimeAdded," +
                                                 "TypeName,ItemName,Notes,SectionName,RoomName,RoomLabel,Qty)" +
                                                 "values (?,?,?,?,?,?,?,?,?,?,?,?,?)", invData.InventoryID, invData.item_id,  invData.AdditionalComments, invData.Colour, invData.Condition, invData.DateTimeAdded
                                                                                                 , invData.TypeName, invData.ItemName, invData.Notes, invData.SectionName, invData.RoomName 
                                                                                                ,invData.RoomLabel, invData.Qty);
            int result = 0;
            try
            {
                 // Thirteen arguments for thirteen ? marks. A throw is logged and turned into
                 // false.
                 result = dbConn.Execute(sql, invData.InventoryID, invData.item_id, invData.AdditionalComments, invData.Colour, invData.Condition, invData.DateTimeAdded
                                                                                                 , invData.TypeName, invData.ItemName, invData.Notes, invData.SectionName,invData.RoomName 
                                                                                                , invData.RoomLabel, invData.Qty);                
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
            return result > 0;
        }


        /// <summary>
        /// Check item by Inventory and item_id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public invdata GetInvData(int? InventoryId, int? itemId)
        {
            // Returns the first match or null. Duplicate InventoryID/item_id pairs are not
            // detected.
            string sql = "select * from invdata where invdata.InventoryID=? and invdata.item_id=?";

            return dbConn.Query<invdata>(sql, InventoryId, itemId).FirstOrDefault();
        }

        /// <summary>
        /// Get portable appliance items by Inventory
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<invdata> GetInvDataForPortableAppliance(int? InventoryId)
        {
            // Matches IsPortableAppliance stored as 1. Rows with 0 or NULL are left out.
            string sql = "select * from invdata where invdata.InventoryID=? and invdata.IsPortableAppliance=1";
            return dbConn.Query<invdata>(sql, InventoryId);
        }

        /// <summary>
        /// Check things is Getting from Property Panel
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="roomName"></param>
        /// <param name="typeName"></param>
        /// <param name="sectionName"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public invdata GetInvData(int? InventoryId, string roomName, string typeName, string sectionName, string itemName)
        {
            // roomName is bound twice, so RoomName and RoomLabel must both equal it. item_id != 0
            // excludes the item 0 rows.
            string sql = "Select * from invdata where invdata.InventoryID = ? and RoomName = ? and RoomLabel = ? and TypeName = ? " +
                                                                        "and SectionName = ? and ItemName = ? and item_id != 0";
            return dbConn.Query<invdata>(sql, InventoryId, roomName, roomName, typeName, sectionName, itemName).FirstOrDefault();
        }

        /// <summary>
        /// Check things by section name
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="roomLabel"></param>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public invdata GetInvDataBySectionName(int? InventoryId, string roomLabel, string sectionName)
        {
            // Returns the first matching row or null. The match uses RoomLabel rather than
            // RoomName.
            string sql = "select * from invdata where invdata.InventoryID=? and invdata.RoomLabel=? and invdata.SectionName=?";

            return dbConn.Query<invdata>(sql, InventoryId, roomLabel, sectionName).FirstOrDefault();
        }

        /// <summary>
        /// Delete photo from item id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool DeleteInvPhoto(int? InventoryId, int? itemId)
        {
            // Removes every photo of that item, whatever its OriginCheckinId.
            string sql = "Delete From invphoto where InventoryID = ? and item_id = ? ";

            return dbConn.Execute(sql, InventoryId, itemId) > 0;
        }

        /// <summary>
        /// Delete Invphoto By inventory id and invphoto Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteInvPhotoById(int? InventoryId, int id)
        {
            // Targets one photo row by its own id. The InventoryID condition stops an id from
            // another report matching.
            string sql = "Delete From invphoto where InventoryID = ? and id = ? ";

            return dbConn.Execute(sql, InventoryId, id) > 0;
        }

        /// <summary>
        /// Delete Draft Media by id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="invPhotoId"></param>
        /// <returns></returns>
        public bool DeleteDraftMedia(int InventoryId, int? invPhotoId)
        {
            // Removes draft media linked to a photo id. It is a separate statement from the photo
            // delete, so both must be called to clear a photo and its draft entry.
            string sql = "Delete from [IssueDraftMedia] Where InventoryId=? and InvPhotoId =?";

            return dbConn.Execute(sql, InventoryId, invPhotoId) > 0;
        }

        /// <summary>
        /// Delete invdata by inventoryId and Item Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool DeleteInvData(int? InventoryId, int? itemId)
        {
            // Deletes the invdata row only, and the item's invphoto rows stay.
            string sql = "Delete From InvData where InventoryID=? and item_id=? ";

            return dbConn.Execute(sql, InventoryId, itemId) > 0;
        }

        /// <summary>
        /// Get Inventory Rooms count
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="roomName"></param>
        /// <returns></returns>
        public int GetInvRoomsCount(int InventoryId, string roomName)
        {
            // Returns a count rather than a bool, so a result above 1 shows duplicate room names
            // for the inventory.
            string sql = "select count(*) from invrooms where invrooms.InventoryID=? and invrooms.RoomName=?";

            return dbConn.ExecuteScalar<int>(sql, InventoryId, roomName);
        }

        /// <summary>
        /// ADD/Save/Insert Rooms
        /// </summary>
        /// <param name="invRooms"></param>
        /// <returns></returns>
        public bool SaveInvRooms(invrooms invRooms)
        {
            // RoomOrder is stored as supplied. Rooms with RoomOrder 0 are hidden by
            // GetInvRoomsByInvId and spared by DeleteInvRoomLabel.
            string sql = "insert into invrooms (InventoryID,RoomName,RoomLabel,RoomOrder)" +
                                                "values (?,?,?,?)";

            return dbConn.Execute(sql, invRooms.InventoryID, invRooms.RoomName, invRooms.RoomLabel, invRooms.RoomOrder) > 0;
        }

        /// <summary>
        /// Get Inventory by Inventory id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public address GetInventoryData(int InventoryId)
        {
            // Returns the first address row for the id, or null when none exists.
            var invData = dbConn.Query<address>("select * from" + "[address] Where InventoryID=?", InventoryId).FirstOrDefault();

            return invData;
        }

        /// <summary>
        /// Get Inventory Rooms by Inventory Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<invrooms> GetInvRoomsByInvId(int InventoryId)
        {
            // Hides the Key Exchange label and rooms with RoomOrder 0. The CAST sorts numerically
            // even if RoomOrder holds text, so 10 follows 9 instead of 1.
            var invRooms = dbConn.Query<invrooms>("select * from [invrooms] where InventoryID=? and RoomLabel != 'Key Exchange' and RoomOrder != 0 order by CAST(RoomOrder AS INT) asc", InventoryId).ToList();
            return invRooms;
        }

        /// <summary>
        /// Get All Inventory Rooms by Inventory Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<invrooms> GetAllInvRoomsByInvId(int InventoryId)
        {
            // Unlike GetInvRoomsByInvId, nothing is filtered and no order is set.
            var invRooms = dbConn.Query<invrooms>("select * from [invrooms] where InventoryID=?", InventoryId).ToList();
            return invRooms;
        }

        /// <summary>
        /// Get Room Item Count by Inventory Id and RoomName
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public int GetItemCountByInvData(int? InventoryId, string RoomLabel)
        {
            // Counts ordinary items only. In SQL, != against NULL is never true, so rows with a
            // NULL TypeName or SectionName are not counted either.
            return dbConn.ExecuteScalar<int>("select Count(*) from" + "[invdata] where InventoryID=? and RoomLabel=? and TypeName != 'General' and SectionName != 'Meter Readings' and SectionName != 'Supplier' and SectionName!= 'Meter Details' and SectionName != 'Key Exchange' "
                , InventoryId, RoomLabel);
        }

        /// <summary>
        /// Get Meter detail Count by inventory Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomName"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public int GetMeterDetailByInvId(int? InventoryId, string RoomName, string RoomLabel)
        {
            // Counts every invdata row for the room name and label, with no type or section
            // filter.
            return dbConn.ExecuteScalar<int>("select Count(*) from" + "[invdata] where InventoryID=? and RoomName = ? and RoomLabel=?", InventoryId, RoomName, RoomLabel);
        }

        /// <summary>
        /// Get Photo count by inventory id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public int GetInvPhotoCount(int InventoryId)
        {
            // Only rows with a NULL OriginCheckinId are counted. Rows holding 0 are not counted,
            // although GetAllPhotoByItemId keeps them.
            string sql = "select Count(*) from [invphoto] Where InventoryID=? And OriginCheckinId is null";

            return dbConn.ExecuteScalar<int>(sql, InventoryId);
        }

        /// <summary>
        /// Get Address By Inventory
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public address GetAddressByInventoryId(int InventoryId)
        {
            // Same lookup as GetInventoryData. It returns null when the address is absent.
            var invData = dbConn.Query<address>("select * from [address] where InventoryID=?", InventoryId).FirstOrDefault();
            return invData;
        }

        /// <summary>
        /// GetPropertyInfoByInvId
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public propertyinfo GetPropertyInfoByInvId(int InventoryId)
        {
            // Reads the report database, not the template database. It returns null when there is
            // no row.
            var invData = dbConn.Query<propertyinfo>("select * from [propertyinfo] where InventoryID=?", InventoryId).FirstOrDefault();
            return invData;
        }

        /// <summary>
        /// Delete Room Label
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public bool DeleteInvRoomLabel(int InventoryId, string RoomLabel)
        {
            try
            {
                // Rooms with RoomOrder 0 are never removed by this call. The method returns false
                // when nothing matched.
                return dbConn.Execute("Delete From invrooms where InventoryID=? and RoomLabel=? and RoomOrder != 0", InventoryId, RoomLabel) > 0;
            }
            catch(Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Get Item id from inv data
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomName"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public List<int> GetInvPhotoItemId(int InventoryId, string RoomName, string RoomLabel)
        {
            try
            {
                // Uses the same filter as DeleteInvDataPhoto, so it lists exactly the item ids
                // that delete would remove. Items with a NULL TypeName or SectionName fall outside
                // both.
                string sql = "Select * From invdata where InventoryID = ? and RoomName = ? and RoomLabel = ? and TypeName != 'General' and SectionName !='General' and SectionName!='Meter Readings' and SectionName!='Supplier' and SectionName!='Meter Details' ";

                var invData = dbConn.Query<invdata>(sql, InventoryId, RoomName, RoomLabel).Select(x => x.item_id).ToList();
                return invData;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // Callers get null after an error, but an empty list when there are simply no
                // items, so they need to check for both.
                return null;

            }
        }

        /// <summary>
        /// Delete Item from invphoto
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool DeleteInvPhoto(int InventoryId, int itemId)
        {
            try
            {
                // Deletes by item_id for one inventory, across all origin check-ins. The error is
                // logged, shown to the user, and returned as false.
                string sql = "Delete from [invphoto] where InventoryID= ? and item_id = ? ";
                return dbConn.Execute(sql, InventoryId, itemId) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Delete Inv data By roomName and RoomLabel
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomName"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public bool DeleteInvDataPhoto(int InventoryId, string RoomName, string RoomLabel)
        {
            try
            {

                // The invphoto rows of the deleted items are not touched. To remove them, read the
                // ids with GetInvPhotoItemId first and pass each one to DeleteInvPhoto.
                return dbConn.Execute("Delete From invdata where InventoryID = ? and RoomName = ? and RoomLabel = ? and TypeName != 'General' and SectionName !='General' and SectionName!='Meter Readings' and SectionName!='Supplier' and SectionName!='Meter Details' "
                                                , InventoryId, RoomName, RoomLabel) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Delete Inv data By RoomLabel
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomLabel"></param>
        /// <returns></returns>
        public bool DeleteInvData(int InventoryId, string RoomLabel)
        {
            try
            {
                // Same filter as DeleteInvDataPhoto, but without the RoomName condition. Every
                // room sharing the label loses its ordinary items.
                return dbConn.Execute("Delete From invdata where InventoryID = ? and RoomLabel = ? and TypeName != 'General' and SectionName !='General' and SectionName!='Meter Readings' and SectionName!='Supplier' and SectionName!='Meter Details' "
                                                , InventoryId, RoomLabel) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Set Up LEgionella Template Creator
        /// </summary>
        /// <param name="inventoryId"></param>
        public bool SetUpLegionellaTempCreator(int inventoryId)
        {
            // Holds only the result of the most recent insert. An earlier false is overwritten by
            // a later true.
            bool result = false;
            try
            {
                // The number of header rows written. header, itemName, fieldCount, templateType
                // and itemPosition each hold 26 entries, read at index count-1.
                int ItemCount = 26;
                // Empty strings mark headers that show no guidance text.
                string[] header = new string[] { "", "", "", "Cold water must flow from outlets at below 20°C to minimise risk.", "Hot water must flow from outlets at above 50°C to minimise risk. If temperatures are too low/high then adjustments need to be made.", "Identify any risks and related recommendations " +
                "associated with water outlet temperature. If any action is required identify responsible person:", "", "", "All cold water tanks should have tight fitting lids to prevent debris entering the system.", "If any debris etc. is present in the system it should be drained and thoroughly cleaned. If debris is from corrosion on the tank itself then the tank may need to be replaced.", "The water in the tank should be below 20°C and the tank should be insulated to prevent the temperature rising above this level.", "", "Identify any risk and related recommendations associated with cold water storage. If any action is required identify responsible person:", "If the temperature is set at above 60°C this can cause scalding to users.", "Identify any risks and related recommendations associated with hot water. If any action is required identify responsible person:", "Any little used outlets should be flushed through weekly by running water through the outlet for at least 2 minutes. Aerosol production should be minimised during this process.", "Identify any risks and related recommendations associated with little used outlets. If any action is required identify responsible person:", "All shower heads should be cleaned, disinfected and descaled at least once every 6 months. Aerosol production should be minimised during this process.", "Identify any risks and related recommendations associated with little used outlets. If any action is required identify responsible person:", "Sections of pipework which are redundant or owing to the system design and have little/no through flow of water (known as \"dead legs\") can allow water to stagnate in the system. Any dead legs in pipework should be removed or the system altered so that water flows through all pipework on a regular basis.", "Identify any risks and related recommendations associated with dead legs. If any action is required identify responsible person:", "During periods of unoccupancy all outlets on hot and cold water systems should be flushed through at least once a week for at least 2 minutes. For long periods consider draining the system. Make sure that the system is flushed through when it is re-occupied by running all outlets for at least 2 minutes.", "Identify any risks and related recommendations associated with unoccupancy. If any action is required identify responsible person:", "Hot tubs (or spas) that are not cleaned and disinfected enough can become contaminated with Legionella. Make sure that the hot tub has the right disinfectant and pH levels.", "Identify any risks and related recommendations associated with Hot tubs (or spas). If any action is required identify responsible person:","" };
                string[] itemName = new string[] { "Is there any tenant, resident or regular visitor particularly susceptible to Legionella due to age, health or lifestyle?", "Describe type of cold water system e.g. mains feed or from storage tank.", "Describe type of hot water system e.g. mains feed via combi boiler or from storage tank.", "Is cold water temperature at outlets below 20°C?", "Is the hot water temperature above 50°C at outlets?", "Identify Risk", "Is cold water storage tank present?", "Location?", "Does it have a tight fitting lid?", "Is the water in the tank clean and free from rust, debris, scale and organic matter?", "Is the temperature of the water in the tank below 20°C?", "Is the tank insulated?", "Identify Risk", "Is the temperature setting on the boiler and/or hot water tank such that the hot water is heated to and stored at a temperature of 60°C?", "Identify Risk", "Are there any water outlets that are used less than once per week e.g. in guest bathrooms or outdoor taps?", "Identify Risk", "Are there any showers in the property? If yes, identify location.", "Identify Risk", "Are there any dead legs in the property? If yes, identify location.", "Identify Risk", "Is the property left unoccupied for periods of time, e.g. in the case of student lettings over the summer holiday or at Christmas/New Year?", "Identify Risk", "Are there any Hot Tubs/Whirlpool / Spa Baths in the property? If yes, identify location.", "Identify Risk", "Has advice been given to the tenants as to the risks of Legionnaires Disease in a domestic setting and their responsibilities to minimise risk?" };
                // Category position for each header, counted from 1. It is used as a position and,
                // minus one, as an index into category.
                int[] itemId = new int[] { 1, 1, 1, 2, 2, 2, 3, 3, 3, 3, 3, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 1 };
                string[] category = new string[] { "Overview", "Water outlet temperature", "Cold water storage tanks", "Hot water", "Little used outlets", "Shower heads", "Dead legs and redundant pipework", "Unoccupied properties", "Hot Tubs/Whirlpool / Spa Baths", "Advice to tenants" };
                // Items 1 to 3 take one answer field and the rest take two. This matches the
                // number of times each ItemID appears in idref below.
                int[] fieldCount = new int[] { 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
                int categoryId = 4;
                // templateType and itemPosition are matched to headers by index. ItemPosition
                // restarts at 0 within each category, so GetItemHeaderByCategoryName returns them
                // in this order.
                int[] templateType = new int[] { 0, 0, 0, 5, 5, 7, 5, 5, 5, 5, 5, 5, 7, 5, 7, 5, 7, 5, 7, 5, 7, 5, 7, 5, 7, 5 };
                int[] itemPosition = new int[] { 0, 1, 2, 0, 1, 2, 0, 1, 2, 3, 4, 5, 6, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0 };
                // Equal to the length of idref, idquestion and inputfield. The three arrays are
                // read in step at the same index.
                int itemquestioncount = 49;
                // Items 1, 2 and 3 appear once, and items 4 to 26 appear twice each, which gives 3
                // + 46 = 49 answer rows.
                int[] idref = new int[] { 1, 2, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 14, 14, 15, 15, 16, 16, 17, 17, 18, 18, 19, 19, 20, 20, 21, 21, 22, 22,
                                         23, 23, 24, 24, 25, 25, 26, 26};
                int[] idquestion = new int[] { 1, 1, 1, 2, 1, 2, 1, 1, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1, 1, 1, 2, 1 };
                string[] inputfield = new string[] { "Comments", "Comments", "Comments", "Yes/No", "Notes", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Yes/No", "Notes", "Yes/No", "Notes", "Yes/No", "Notes", "Yes/No", "Notes", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes", "Risk", "Recommendations", "Yes/No", "Notes" };
                // The loop starts at 1, so the loop counter is also the ItemID. Header rows get
                // ItemIDs 1 to 26, which GetLastItemHeaderItemId then reports as 26.
                for (int count = 1; count <= ItemCount; count++)
                {
                    InspectionItemHeader mInspectionItemHeader = new InspectionItemHeader();
                    mInspectionItemHeader.ReportID = inventoryId;
                    mInspectionItemHeader.SubText = header[count-1];
                    mInspectionItemHeader.ItemName = itemName[count - 1];
                    mInspectionItemHeader.ItemID = count;
                    mInspectionItemHeader.FieldCount = fieldCount[count - 1];
                    mInspectionItemHeader.InspectionSectionPosition = itemId[count - 1];
                    // Example: count 4 reads itemId[3] = 2, so the category is category[1], "Water
                    // outlet temperature", at section position 2.
                    mInspectionItemHeader.InspectionCategoryName = category[itemId[count - 1] - 1];
                    mInspectionItemHeader.InspectionCategoryID = categoryId;
                    mInspectionItemHeader.TemplateTypeNumber = templateType[count - 1];
                    mInspectionItemHeader.ItemPosition = itemPosition[count - 1];
                    // Each header is a separate insert. If a later insert throws, the rows already
                    // written remain, and the catch returns false.
                    result = SaveInspItemHeader(mInspectionItemHeader);
                }
                // Runs after all headers exist, so every idref value refers to a header written
                // above.
                for (int count = 0; count < itemquestioncount; count++)
                {
                    // Example: index 7 gives ItemID 6, FieldType 1 and FieldName "Risk", and index
                    // 8 gives ItemID 6 with "Recommendations". Together they are the two fields of
                    // the sixth header. Answers start empty.
                    InspectionItem mInspectionItem = new InspectionItem()
                    {
                        ReportID = inventoryId,
                        ItemID = idref[count],
                        FieldType = idquestion[count],
                        FieldName = inputfield[count],
                        FieldAnswer = ""
                    };
                    result = SaveInspItem(mInspectionItem);
                }

                // True means the final question insert affected a row. It says nothing about the
                // earlier inserts.
                return result;
            }
            catch (Exception ex)
            {
                // Errors are logged, shown to the user and reported as false, whatever has already
                // been inserted.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Save Inspect ItemHeader data
        /// </summary>
        /// <param name="inspectionItemHeader"></param>
        /// <returns></returns>
        public bool SaveInspItemHeader(InspectionItemHeader inspectionItemHeader)
        {
            var sql = string.Format("insert into InspectionItemHeader (" +
                                                 "ReportID,ItemID,InspectionCategoryID,ItemName,ItemPosition,FieldCount, TemplateTypeNumber, InspectionCategoryName , InspectionSectionPosition, SubText )" +
                                                 "values (?,?,?,?,?,?,?,?,?,?)", inspectionItemHeader.ReportID, inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition
                                                                             , inspectionItemHeader.FieldCount, inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName, inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText);


            // Ten values bound to the ten listed columns in order. There is no try/catch, so
            // SetUpLegionellaTempCreator's catch handles failures during setup.
            return dbConn.Execute(sql, inspectionItemHeader.ReportID, inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition
                                                                             , inspectionItemHeader.FieldCount, inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName, inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText) > 0;

        }

        /// <summary>
        /// Save Inspect Item data
        /// </summary>
        /// <param name="inspectionItem"></param>
        /// <returns></returns>
        public bool SaveInspItem(InspectionItem inspectionItem)
        {
            var sql = string.Format("insert into InspectionItem (" +
                                                 "ItemID,ReportID,FieldType,FieldName,FieldAnswer,FieldOptions, GuidanceNotes)" +
                                                 "values (?,?,?,?,?,?,?)", inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType, inspectionItem.FieldName, inspectionItem.FieldAnswer,
                                                                                 inspectionItem.FieldOptions, inspectionItem.GuidanceNotes);

            // FieldOptions and GuidanceNotes are written as they are on the object. The Legionella
            // setup leaves them unset.
            return dbConn.Execute(sql, inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType, inspectionItem.FieldName, inspectionItem.FieldAnswer,
                                                                                 inspectionItem.FieldOptions, inspectionItem.GuidanceNotes) > 0;
        }

        /// <summary>
        /// Get all Inspection Item Header by inventoryId
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<InspectionItemHeader> GetAllInspItemHeader(int InventoryId)
        {
            // GROUP BY returns one row per category name. In SQLite the other columns come from an
            // arbitrary row of each group, and the rows are then sorted in memory by section
            // position. Empty names and the two named categories are left out.
            return dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID=? and InspectionCategoryName != '' and InspectionCategoryName !='Fitness for Human Habitation' and InspectionCategoryName != 'HHSRS'  Group BY InspectionCategoryName ", InventoryId).OrderBy(x => x.InspectionSectionPosition).ToList();
        }

        /// <summary>
        /// Get Item header by Category Name
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        public List<InspectionItemHeader> GetItemHeaderByCategoryName(int InventoryId, string categoryName)
        {
            // All headers of one category ordered by ItemPosition. The name must match exactly.
            return dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID=? and InspectionCategoryName =? ORDER BY ItemPosition ", InventoryId, categoryName).ToList();
        }

        /// <summary>
        /// Get all Inspection Item Header by inventoryId
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<InspectionItemHeader> GetAllInspectionItemHeader(int InventoryId)
        {
            // The same filter as GetAllInspItemHeader without grouping. LINQ OrderBy is stable, so
            // headers with equal section positions keep the query's row order.
            return dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID=? and InspectionCategoryName != '' and InspectionCategoryName !='Fitness for Human Habitation' and InspectionCategoryName != 'HHSRS'", InventoryId).OrderBy(x => x.InspectionSectionPosition).ToList();

        }

        /// <summary>
        /// Get Address by Inventory id
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <returns></returns>
        public address GetAddressByInvId(int inventoryId)
        {
            try
            {
                // Same query as GetAddressByInventoryId, but a database error is logged and shown,
                // and the method then returns null.
                return dbConn.Query<address>("select * from address where InventoryID= ? ", inventoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get Keys BY InvId
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <returns></returns>
        public List<invdata> GetAllKeysByInvId(int inventoryId, string roomName)
        {
            // Every invdata row of the room, sorted by TypeName. No section filter is applied.
            return dbConn.Query<invdata>("select* from[invdata] where InventoryID = ? and RoomName = ? order By TypeName ", inventoryId, roomName).ToList();
        }

        /// <summary>
        /// Get Meter Readings by Invid
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="roomName"></param>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public List<invdata> GetMeterReadingByInvId(int inventoryId, string roomName, string sectionName)
        {
            // Keeps rows where ItemName or Notes is non-empty. A row where both are NULL, or one
            // is '' and the other NULL, is dropped because a NULL comparison is not true.
            return dbConn.Query<invdata>("select * from[invdata] where InventoryID = ? and RoomName = ? and sectionName = ? and (ItemName != '' or Notes != '') order By TypeName ",
                                                                         inventoryId, roomName, sectionName).ToList();
        }

        /// <summary>
        /// Get last Item ID based on Report Id
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public int? GetLastItemHeaderItemId(int reportId)
        {
            // Same calculation as GetItemIdByInventory(int): the larger of the header and invdata
            // maxima, with 0 when both tables are empty.
            int countExistsItemHeaderItemId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", reportId);

            int countExistsItemDataItemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from" + "[invdata] where invdata.InventoryID = ?", reportId);

            // Example: after the Legionella setup with no invdata, the result is max(26, 0) = 26.
            return (countExistsItemHeaderItemId > countExistsItemDataItemId) ? countExistsItemHeaderItemId : countExistsItemDataItemId;
        }

        public int GetLastItemIdInspItem(int reportId)
        {
            // Identical queries to GetLastItemHeaderItemId, returned as a non-nullable int.
            int countExistsItemHeaderItemId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", reportId);

            int countExistsItemDataItemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from" + "[invdata] where invdata.InventoryID = ?", reportId);
            return (countExistsItemHeaderItemId > countExistsItemDataItemId) ? countExistsItemHeaderItemId : countExistsItemDataItemId;
        }

        /// <summary>
        /// Check Duplicate Item
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="roomName"></param>
        /// <param name="roomLabel"></param>
        /// <returns></returns>
        public bool IsExistProperty(int? inventoryId, string roomName,string roomLabel)
        {
            try
            {
                // True when the room name and label have at least one ordinary item. Query loads
                // the rows before counting.
                return dbConn.Query<invdata>("select * FROM [invdata] Where InventoryID = ? and TypeName != 'General' and SectionName != 'General'"
                                                                        + " and RoomName = ? and RoomLabel=?", inventoryId, roomName,roomLabel).Count() > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Get Tenant Comment from Item Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public List<TenantApprovalTenantComments> GetTenantComment(int InventoryId, int? ItemId)
        {
            List<TenantApprovalTenantComments> CommentList = new List<TenantApprovalTenantComments>();

            // A null ItemId returns every tenant comment on the report, and a value limits the
            // list to that item.
            if (ItemId != null)
            {
                CommentList = dbConn.Query<TenantApprovalTenantComments>("Select * From TenantApprovalTenantComments where ReportNumber=? And ItemId=?"
                                                                        , InventoryId, ItemId).ToList();
            }
            else
            {
                CommentList = dbConn.Query<TenantApprovalTenantComments>("Select * From TenantApprovalTenantComments where ReportNumber=?"
                                                                       , InventoryId).ToList();
            }
            return CommentList;
        }

        /// <summary>
        /// Get Additional Tenant Comments
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<TenantApprovalAdditionalComment> GetAdditionalTenantComment(int InventoryId)
        {
            List<TenantApprovalAdditionalComment> CommentList = new List<TenantApprovalAdditionalComment>();           
               // The initial empty list is replaced by the query result, which may itself be
               // empty.
               CommentList = dbConn.Query<TenantApprovalAdditionalComment>("Select * From TenantApprovalAdditionalComment where ReportNumber=?"
                                                                       , InventoryId).ToList();           
            return CommentList;
        }

        /// <summary>
        /// Get Tenant Comment Photos from Item Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public List<TenantApprovalTenantCommentsPhotos> GetTenantCommentPhotos(int InventoryId, int ItemId)
        {
            // Matches on ReportNumber and ItemId. It returns an empty list when nothing matches.
            return dbConn.Query<TenantApprovalTenantCommentsPhotos>("Select * From TenantApprovalTenantCommentsPhotos where ReportNumber=? And ItemId=?"
                                                                    , InventoryId, ItemId).ToList();
        }

        /// <summary>
        /// Get Additional Question by inventoryId 
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public InvAdditionalQuestions GetAdditionalQuesByInventoryId(int InventoryId)
        {
            // At most one row is returned per inventory. Extra rows are ignored.
            var data = dbConn.Query<InvAdditionalQuestions>("select * from [InvAdditionalQuestions] where InventoryID=?", InventoryId).FirstOrDefault();
            return data;
        }

        /// <summary>
        /// Save and Update Additiona question
        /// </summary>
        /// <param name="invAdditionalQuestions"></param>
        /// <returns></returns>
        public bool SaveAdditionalQuestion(InvAdditionalQuestions invAdditionalQuestions)
        {
            try
            {
                bool result = false;
                // Decides between update and insert by whether a row already exists, so calling
                // this twice does not create a second row.
                InvAdditionalQuestions IAQ = GetAdditionalQuesByInventoryId(invAdditionalQuestions.InventoryID);
                // A row with ID 0 or lower counts as absent, and an insert follows.
                if (IAQ != null && IAQ.ID > 0)
                {
                    result = this.UpdateAdditionalQuestons(invAdditionalQuestions);
                }
                else
                {
                    result = this.AddAdditionalQuestion(invAdditionalQuestions);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user but not logged, and the method returns false.
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Save Additional question
        /// </summary>
        /// <param name="invAdditionalQuestions"></param>
        /// <returns></returns>
        public bool AddAdditionalQuestion(InvAdditionalQuestions invAdditionalQuestions)
        {
            // Thirteen values bound to the thirteen listed columns in order, with InventoryID
            // first.
            return dbConn.Execute("Insert Into InvAdditionalQuestions(InventoryID, EvidenceofPets, Evidenceofsmoking, " +
                                        "Evidenceofunauthorisedtenants, LocationFuseBox, LocationWaterMeter, LocationStopTap, GasCertChecked, GasCertExpiryDate, EICRCertChecked, EICRCertExpiryDate, " +
                                        "PATCertChecked, PATCertExpiryDate)" +
                                        " Values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                       invAdditionalQuestions.InventoryID, invAdditionalQuestions.EvidenceofPets, invAdditionalQuestions.Evidenceofsmoking,
                                        invAdditionalQuestions.Evidenceofunauthorisedtenants, invAdditionalQuestions.LocationFuseBox, invAdditionalQuestions.LocationWaterMeter, invAdditionalQuestions.LocationStopTap,
                                        invAdditionalQuestions.GasCertChecked, invAdditionalQuestions.GasCertExpiryDate, invAdditionalQuestions.EICRCertChecked, invAdditionalQuestions.EICRCertExpiryDate, invAdditionalQuestions.PATCertChecked, invAdditionalQuestions.PATCertExpiryDate
                                      )>0;
        }

        /// <summary>
        /// Update Additional Questions
        /// </summary>
        /// <param name="invAdditionalQuestions"></param>
        /// <returns></returns>
        public bool UpdateAdditionalQuestons(InvAdditionalQuestions invAdditionalQuestions)
        {
            // Matches on InventoryID alone, so every row for the inventory receives the same
            // values. InventoryID is the last bound argument.
            return dbConn.Execute("Update InvAdditionalQuestions Set EvidenceofPets = ?, Evidenceofsmoking = ?, " +
                                                "Evidenceofunauthorisedtenants = ?, LocationFuseBox = ?, LocationWaterMeter = ?, LocationStopTap = ?, GasCertChecked = ?, GasCertExpiryDate = ?, EICRCertChecked = ?, EICRCertExpiryDate = ?, PATCertChecked = ?, PATCertExpiryDate = ?" +
                                                " where InventoryID = ?",invAdditionalQuestions.EvidenceofPets, invAdditionalQuestions.Evidenceofsmoking,
                                                    invAdditionalQuestions.Evidenceofunauthorisedtenants, invAdditionalQuestions.LocationFuseBox, invAdditionalQuestions.LocationWaterMeter, invAdditionalQuestions.LocationStopTap,
                                                     invAdditionalQuestions.GasCertChecked, invAdditionalQuestions.GasCertExpiryDate, invAdditionalQuestions.EICRCertChecked, invAdditionalQuestions.EICRCertExpiryDate, invAdditionalQuestions.PATCertChecked, invAdditionalQuestions.PATCertExpiryDate
                                                ,invAdditionalQuestions.InventoryID) > 0;
        }

        /// <summary>
        /// Delete Additional Quest
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DeleteAdditionalQuesByInventoryId(int InventoryId,int Id)
        {
            // Both InventoryID and ID must match, so an ID from another inventory deletes nothing.
            return dbConn.Execute("Delete From InvAdditionalQuestions where InventoryID = ? And ID=? ", InventoryId, Id) > 0;
        }


        /// <summary>
        /// Get Photo from Origin CheckIn Id and Inventory Id and Item Id
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <returns></returns>
        public List<invphoto> GetInitialReporyPhotoByInvId(int originCheckinId,int InventoryId, int? itemId,string roomName =null,string sectionName=null,string typeName =null)
        {
            List<invphoto> invPhotoList = new List<invphoto>();
            // All three names must be non-empty to use the invdata subquery. Otherwise itemId is
            // matched directly, and a null itemId matches no rows because equality with NULL is
            // never true.
            if (!string.IsNullOrEmpty(roomName) && !string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(sectionName))
            {
                invPhotoList = dbConn.Query<invphoto>("select * from [invphoto] where OriginCheckinId=? and InventoryID = ? and item_id in (select item_id from [invdata] where InventoryID = ? and RoomName=? and SectionName = ? and TypeName = ?)", originCheckinId, InventoryId, InventoryId, roomName, sectionName, typeName).ToList();
            }
            else
            {
                // Matches photos of one origin check-in and one item.
                invPhotoList = dbConn.Query<invphoto>("select * from [invphoto] where OriginCheckinId=? and InventoryID = ? and item_id  = ?", originCheckinId, InventoryId, itemId).ToList();
            }
            return invPhotoList;
        }

        /// <summary>
        /// GetPropertyInitialPhotos
        /// </summary>
        /// <param name="InventoryId"></param>
        /// <param name="RoomName"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public List<invphoto> GetPropertyInitialPhotos(int originCheckInID, int InventoryId, string RoomName, int itemId = -1)
        {
            // Mirrors GetAllPhotoByItemId, but keeps only photos of the given origin check-in and
            // applies no item_id != 0 filter to the General branch.
            if (itemId == 0)
            {
                return dbConn.Query<invphoto>("select * from" + "[invphoto] where OriginCheckinId =? and InventoryID = ? and item_id in " +
                                                   "(select Item_Id from" + "[invdata] where InventoryID = ? and RoomName = ? and Item_Id = ?) order by id",
                                                   originCheckInID, InventoryId, InventoryId, RoomName, itemId).ToList();
            }
            else
            {
                // Any itemId other than 0, including the default -1, takes the room's
                // General/General path.
                return dbConn.Query<invphoto>("select * from" + "[invphoto] where OriginCheckinId =? and InventoryID = ? and item_id in " +
                                                       "(select Item_Id from" + "[invdata] where InventoryID = ? and RoomName = ? and TypeName = ? and SectionName= ?) order by id",
                                                        originCheckInID, InventoryId, InventoryId, RoomName, "General", "General").ToList();
            }
        }


        /// <summary>
        /// Copy and Paste Initial Image
        /// </summary>
        /// <param name="mInvphoto"></param>
        /// <returns></returns>
        public bool CopyInitialPhoto(invphoto mInvphoto)
        {
            // Only three columns are copied, so OriginCheckinId takes the table default rather
            // than the source photo's value. With a NULL default, the copy counts as a photo of
            // this report in GetInvPhotoCount.
            return dbConn.Execute("Insert Into invphoto(InventoryID, item_id, itemPhoto)Values (?, ?, ?)", mInvphoto.InventoryID, mInvphoto.item_id, mInvphoto.itemPhoto) > 0;
        }

        /// <summary>
        /// Dispose all service
        /// </summary>
        public void Dispose()
        {
            // Only forces a full garbage collection. The connections are shared with App and stay
            // open.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
