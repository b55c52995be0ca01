/*
 * Gives the app's pages one data-access layer over the local SQLite database held in App.dbConn.
 * It reads lookup lists such as section names, types, item names, colours, conditions and extents.
 * It writes and removes inventory rows in invdata with their photos in invphoto, and keeps
 * inspection headers and field rows in InspectionItemHeader and InspectionItem. Rows in all of
 * these tables are tied together by an inventory (report) id plus an item id, and new ids are
 * derived from the highest id already in both invdata and InspectionItemHeader. Write methods
 * report success as "at least one row changed"; some catch and log errors and return false, null
 * or 0, while others let exceptions reach the caller. Deletes that find their rows through a
 * subquery on invdata or invphoto must run before the rows they look through are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using Xamarin.Essentials;
using Xamarin.Forms;
using TheInventoryManager.Utility;
using SQLite;
using System.Windows.Input;

namespace TheInventoryManager.Services
{
    /// <summary>
    /// Holds no state besides the connection, so an instance can be created for each use; Dispose
    /// does not close that connection.
    /// </summary>
    public class SectionItemService : IDisposable
    {
        /// <summary>
        /// Copied from App.dbConn once in the constructor; the methods that use App.dbConn directly
        /// reach the same connection unless App.dbConn is reassigned after this object is built.
        /// </summary>
        SQLiteConnection dbConn;

        public SectionItemService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Picks one of three queries by room name and returns the distinct section names. 'Key
        /// Exchange' sees only its own rows. 'Meter Cupboard' sees only rows whose RoomName is '1'
        /// to '5'. Any other room sees its own rows plus those '1' to '5' rows. Only SectionName is
        /// selected, so the mapped sectionitems objects carry no other value.
        /// </summary>
        public List<string> GetAllsectionName(string RoomName)
        {
            
            List<string> Item = new List<string>();
            if(RoomName == "Key Exchange")
            {
                Item = dbConn.Query<sectionitems>("select DISTINCT SectionName from [sectionitems] where RoomName=? ORDER BY RoomName", RoomName).Select(x => x.SectionName).ToList();
            }
            else if(RoomName == "Meter Cupboard")
            {
                Item = dbConn.Query<sectionitems>("SELECT DISTINCT SectionName from sectionitems WHERE RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5' ORDER BY RoomName").Select(x => x.SectionName).ToList();
            }
            else
            {
                Item = dbConn.Query<sectionitems>("SELECT DISTINCT SectionName from sectionitems WHERE RoomName = ? OR RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5' ORDER BY RoomName", RoomName).Select(x => x.SectionName).ToList();
            }
            return Item;
        }
        /// <summary>
        /// Returns the distinct type names of one section, drawn from the room's rows plus the '1'
        /// to '5' rows. Because &amp;&amp; binds tighter than ||, the first query runs unless the
        /// room is 'Front of Property' or 'Rear of Property' and the section is also 'General'.
        /// Example: room 'Rear of Property' with section 'General' takes the else branch and drops
        /// TypeName 'General'; the same room with any other section takes the first branch.
        /// </summary>
        public List<string> GetAllsectionType(string RoomName,string sectionName)
        {

            List<string> Item = new List<string>();
            if (RoomName != "Front of Property" && RoomName != "Rear of Property" || sectionName != "General")
            {
                Item = dbConn.Query<sectionitems>("SELECT DISTINCT TypeName FROM sectionitems WHERE (RoomName = ? OR RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5') AND SectionName = ? ", RoomName, sectionName).Select(x => x.TypeName).ToList();
            }
            else
            {

                Item = dbConn.Query<sectionitems>("SELECT DISTINCT TypeName FROM sectionitems WHERE (RoomName = ? OR RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5') AND SectionName = ? AND TypeName <> 'General' ", RoomName , sectionName).Select(x => x.TypeName).ToList();
            }
            return Item;
        }
        /// <summary>
        /// Uses the same room filter as the type lookup, narrowed to one section and type. Rows
        /// with a null or empty ItemName are dropped, and GROUP BY ItemName yields each name once.
        /// </summary>
        public List<string>GetItemName(string RoomName, string sectionName, string typeName)
        {
            var item = dbConn.Query<sectionitems>("select * from [sectionitems] WHERE (RoomName=? or  RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5') and SectionName = ? and TypeName=? and ItemName is Not null and ItemName != '' group by ItemName", RoomName,sectionName,typeName).Select(x => x.ItemName).ToList();

            return item;
        }
        /// <summary>
        /// Unlike GetConditions and GetExtent, a failure here is not caught and reaches the caller.
        /// </summary>
        public List<string> GetColour()
        {
            var colour = dbConn.Query<colour>("select * from [colour] Order By Colour asc").Select(x => x.Colour).ToList();
            return colour;
        }
        /// <summary>
        /// Returns null, not an empty list, when the query throws, after writing the exception to
        /// the log. Callers must check for null before iterating.
        /// </summary>
        public List<string> GetConditions()
        {
            try
            {
                var condition = dbConn.Query<conditions>("select * from [conditions] order By Condition").Select(x => x.Condition).ToList();
                return condition;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Same error contract as GetConditions: the exception is logged, then null is returned.
        /// </summary>
        public List<string> GetExtent()
        {
            try
            {
                var extent = dbConn.Query<extent>("select * from [extent] order By Extent").Select(x => x.Extent).ToList();
                return extent;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Finds the highest item id already used for this inventory across both
        /// InspectionItemHeader and invdata, so any id above it is free in both tables. ifnull
        /// turns an empty table into 0. Example: a header maximum of 7 and an invdata maximum of 12
        /// give 12; no rows in either table give 0. Same result as GetLastItemId, but without its
        /// try/catch.
        /// </summary>
        public int GetItemIdByInvData(int InventoryId)
        {
            int InspItemId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", InventoryId);
            int invDataItemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from [invdata] where invdata.InventoryID = ?", InventoryId);
            if (InspItemId > invDataItemId)
            {
                return InspItemId;
            }
            else
            {
                return invDataItemId;
            }
        }

        /// <summary>
        /// Writes one invdata row that includes IsPortableAppliance but not Brand or d_id.
        /// Exceptions are not caught here. Returns true when the insert reported a changed row.
        /// </summary>
        public bool SaveItemInvData(invdata invData)
        {
            int result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded,RoomLabel,ItemName,IsPortableAppliance)values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                                        invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments,invData.DateTimeAdded,invData.RoomLabel,invData.ItemName, invData.IsPortableAppliance);

            return result > 0;
        }
        /// <summary>
        /// The subquery keeps only photos whose item id also has an invdata row in the same
        /// inventory, so photos of an item with no invdata row are not returned. A null itemId
        /// binds as SQL NULL, and "= NULL" matches nothing, so the result is an empty list.
        /// </summary>
        public List<invphoto> GetPhotoByInvId(int InventoryId, int? itemId)
        {

            var Item = dbConn.Query<invphoto>("select * from [invphoto] where InventoryID = ? and item_id in (select item_id from [InvData] where InventoryID = ? and item_id = ? )", InventoryId, InventoryId, itemId).ToList();
            // Keeps photos whose OriginCheckinId is null or 0 and drops the rest; this filter runs
            // in memory after the full query.
            if (Item != null && Item.Count > 0)
            {
                Item = Item.Where(x => x.OriginCheckinId == null || x.OriginCheckinId == 0).ToList();
            }
            return Item;
        }
        /// <summary>
        /// Same insert shape as SaveKeyData: it includes Brand and omits IsPortableAppliance. An
        /// exception is logged and leaves result at 0, so the caller sees false rather than an
        /// error.
        /// </summary>
        public bool SaveRoomItemPhotoInvData(invdata invData)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName,Brand, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded,ItemName,RoomLabel)values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                                        invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName, invData.Brand, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments, invData.DateTimeAdded, invData.ItemName, invData.RoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        /// <summary>
        /// Finds the row by the separate itemId argument together with invData.InventoryID and
        /// invData.d_id, so invData.item_id plays no part in the match. d_id must come from a row
        /// read earlier; an unmatched d_id updates nothing and returns false. RoomName,
        /// SectionName, RoomLabel and Brand are left unchanged. SQLite column names ignore case, so
        /// Item_Id and item_id name the same column.
        /// </summary>
        public bool UpdateRoomItemPhotoInvData(invdata invData,int? itemId)
        {
            int result = dbConn.Execute(@"update invdata set Qty=?,Colour=?,Condition=?,Notes=?,AdditionalComments=?,ItemName=?, TypeName=?, IsPortableAppliance=? where Item_Id=? AND InventoryID=? AND d_id=?",
                                        invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments, invData.ItemName, invData.TypeName, invData.IsPortableAppliance, itemId, invData.InventoryID, invData.d_id);

            return result > 0;
        }
        /// <summary>
        /// Moves one photo, chosen by its id, to another item id. A photo id outside the given
        /// inventory changes nothing and returns false.
        /// </summary>
        public bool UpdateInvPhotoItemIDById(int itemId , int id,int inventpryId)
        {
            int result = dbConn.Execute(@"update invphoto set item_id=? where id=? AND InventoryID=?", itemId, id, inventpryId);
                                        
            return result > 0;
        }
        /// <summary>
        /// Errors are logged and turned into false. InsertKeyPhoto and InsertInspItemPhoto run the
        /// same statement.
        /// </summary>
        public bool InsertRoomItemPhoto(invphoto invPhoto)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)",
                                    invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }

        /// <summary>
        /// Returns the first invdata row for the inventory, room and item id, or null when none
        /// match.
        /// </summary>
        public invdata GetRoomItemData(int InventoryId,string RoomName, string TypeName,int? itemId)
        {
            return dbConn.Query<invdata>("  select * from invdata where InvData.InventoryID=? and RoomName=?  and InvData.Item_Id= ?", InventoryId, RoomName, itemId).FirstOrDefault();

        }
        /// <summary>
        /// Removes every invdata row of the item, not just one. DeleteItemInvData runs the same
        /// statement.
        /// </summary>
        public bool DeleteInvDataPhoto(int InventoryId, int? itemId)
        {
            var result = dbConn.Execute("Delete From invdata where InventoryID=? and item_id=? ", InventoryId, itemId);
            return result > 0;
        }
        /// <summary>
        /// Deletes all photos of the item. Run DeleteDraftMedia first: it finds its rows through
        /// these photos, so after this call it would match nothing.
        /// </summary>
        public bool DeleteInvPhoto(int InventoryId, int? itemId)
        {
            var result = dbConn.Execute("Delete From invphoto where InventoryID=? and item_id=? ", InventoryId, itemId);
            return result > 0;
        }
        /// <summary>
        /// Removes IssueDraftMedia rows that point at any photo of the item. The subquery needs the
        /// invphoto rows to still exist, so call this before DeleteInvPhoto or DeleteInspPhoto for
        /// the same item.
        /// </summary>
        public bool DeleteDraftMedia(int InventoryId, int? itemId)
        {
            var result = dbConn.Execute("Delete from [IssueDraftMedia] Where InvPhotoId in (Select id from [InvPhoto] where InventoryId=? and item_id=?)", InventoryId, itemId);
            return result > 0;
        }
        /// <summary>
        /// Deletes one photo by its id, limited to the given inventory. DeleteInspItemPhoto does
        /// the same.
        /// </summary>
        public bool DeleteInspPhoto(int InventoryId, int invPhotoId)
        {
            var result = dbConn.Execute("Delete From invphoto where InventoryID=? and id =? ", InventoryId, invPhotoId);
            return result > 0;
        }
        public bool DeleteItemInvData(int InventoryId, int? itemId)
        {
            var result = dbConn.Execute("Delete From [invdata] where InventoryID=? and item_id=? ", InventoryId, itemId);
            return result > 0;
        }
        /// <summary>
        /// Deletes the photos of every invdata item in the given room, label, section and type
        /// whose ItemName is 'Photo', covering all matching item ids. It finds those items through
        /// invdata, so it must run before the matching invdata rows are removed.
        /// </summary>
        public bool DeleteInvItemPhoto(int InventoryId, int? itemId, string RoomName,string RoomLabel,string SectionName,string TypeName)
        {
            var result = dbConn.Execute("Delete From invphoto where InventoryID=? and item_id in (select item_id from[invdata] where InventoryID = ? and RoomName = ? and RoomLabel = ? and SectionName = ? and TypeName = ? and ItemName = 'Photo' ) ",
                InventoryId, InventoryId, RoomName, RoomLabel, SectionName, TypeName);
            return result > 0;
        }
        /// <summary>
        /// A matching item id is not enough: the section and type must also agree, or null is
        /// returned.
        /// </summary>
        public invdata GetItemByItemId(int inventoryId, int? ItemId, string sectionName,string typeName)
        {
            var Item = dbConn.Query<invdata>("select * from invdata where InvData.InventoryID=? and InvData.Item_Id= ? and SectionName=? and TypeName=?", inventoryId, ItemId, sectionName, typeName).FirstOrDefault();
            return Item;
        }
        /// <summary>
        /// Lists the type names defined for the Key Exchange section. GROUP BY returns one row per
        /// name, and the list is then sorted in memory.
        /// </summary>
        public List<string> GetSectionTypeName()
        {
            var Item = dbConn.Query<sectionitems>("select * from [sectionitems] where RoomName='Key Exchange' AND SectionName = 'Key Exchange' Group by TypeName").OrderBy(x => x.TypeName).Select(x => x.TypeName).ToList();
            return Item;
        }
        /// <summary>
        /// Returns the ItemName of every sectionitems row with this type, in any room or section.
        /// Unlike GetItemName, repeats and null names are kept.
        /// </summary>
        public List<string> GetSectionItemName(string typeName)
        {
            var Item = dbConn.Query<sectionitems>("select * from [sectionitems] where TypeName=? order by TypeName ", typeName).Select(x => x.ItemName).ToList();
            return Item;
        }
        /// <summary>
        /// Loads the matching rows and counts them in memory. Returns true when the inventory
        /// already has a room with this name.
        /// </summary>
        public bool isExistRoom(string RoomName,int inventoryId)
        {
            int result = dbConn.Query<invrooms>("select * from [invrooms] where RoomName= ? and InventoryID=? ", RoomName,inventoryId).Count();

            return result > 0;
        }
        /// <summary>
        /// Errors are logged and reported as false, so the caller cannot tell a failed insert from
        /// one that changed no rows.
        /// </summary>
        public bool SaveInvRooms(invrooms invRooms)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invrooms (InventoryID,RoomName,RoomLabel,RoomOrder) values (?,?,?,?)",
                                        invRooms.InventoryID, invRooms.RoomName, invRooms.RoomLabel, invRooms.RoomOrder);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        /// <summary>
        /// Inserts the invdata columns without Brand or IsPortableAppliance. Errors are logged and
        /// false is returned.
        /// </summary>
        public bool SaveKeyExchangeData(invdata invData)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded,RoomLabel,ItemName)values (?,?,?,?,?,?,?,?,?,?,?,?,?)",
                                        invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments,invData.DateTimeAdded,invData.RoomLabel,invData.ItemName);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        /// <summary>
        /// Returns every invdata row of the room except those typed 'Photo'. A row with a NULL
        /// TypeName is also left out, because a comparison with NULL is never true in SQL.
        /// </summary>
        public List<invdata> GetAllKeyData(int inventoryId,string RoomName)
        {
            var Item = dbConn.Query<invdata>("select * from[invdata] where InventoryID = ? and RoomName = ? and TypeName != 'Photo' ", inventoryId, RoomName).ToList();
            return Item;
        }
        /// <summary>
        /// Same statement and error handling as SaveRoomItemPhotoInvData.
        /// </summary>
        public bool SaveKeyData(invdata invData)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName,Brand, Qty, Colour, Condition, Notes, AdditionalComments,DateTimeAdded,ItemName,RoomLabel)values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                                        invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName, invData.Brand, invData.Qty, invData.Colour, invData.Condition, invData.Notes, invData.AdditionalComments, invData.DateTimeAdded, invData.ItemName, invData.RoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        public bool InsertKeyPhoto(invphoto invPhoto)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)",
                                    invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        /// <summary>
        /// Changes only Qty, Notes and ItemName. The row is found by itemId, InventoryID and d_id,
        /// so all three must match one existing row.
        /// </summary>
        public bool UpdateKeyExchangeInvData(invdata invData,int? itemId)
        {
            int result = dbConn.Execute(@"update invdata set Qty=?,Notes=?,ItemName=? where item_id=? and InventoryID=? and d_id=?",
                                        invData.Qty, invData.Notes, invData.ItemName, itemId, invData.InventoryID, invData.d_id);

            return result > 0;
            
        }
        /// <summary>
        /// The section is fixed to 'Key Exchange', so an item id from any other section returns
        /// null.
        /// </summary>
        public invdata GetKeyDataByItemId(int InventoryId, int? itemId)
        {
            var invData = dbConn.Query<invdata>("select * from invdata where InvData.InventoryID=? and InvData.item_id= ? and SectionName = ?", InventoryId, itemId,"Key Exchange").FirstOrDefault();
            return invData;
        }

        /// <summary>
        /// Unlike the two-argument overload, this one needs no matching invdata row. The photos are
        /// then filtered on OriginCheckinId in the same way.
        /// </summary>
        public List<invphoto> GetPhotoByInvId(int InventoryId, string RoomName, string SectionName, string TypeName,string RoomLabel,int? itemmId)
        {
            var Item = dbConn.Query<invphoto>("select * from [invphoto] where InventoryID = ? and item_id = ?",
                                    InventoryId, itemmId).ToList();
            if (Item != null && Item.Count > 0)
            {
                Item = Item.Where(x => x.OriginCheckinId == null || x.OriginCheckinId == 0).ToList();
            }
            return Item;

        }

        /// <summary>
        /// Deletes the photos of every invdata item with the given type, section and room label. It
        /// finds those items through invdata, so it must be called before DeleteKeyData; in the
        /// other order the subquery is empty and the photos remain.
        /// </summary>
        public bool DeleteKeyPhotos(int InventoryId, string typeName, string sectionName, string roomLabel)
        {
            var result = dbConn.Execute("Delete from[invphoto] Where InventoryID = ? and item_id in (select item_id from [invdata] Where InventoryID = ? and TypeName = ? and SectionName = ? and RoomLabel = ? )",
                                      InventoryId, InventoryId, typeName, sectionName, roomLabel);

            return result > 0;
        }
        /// <summary>
        /// Removes all invdata rows with that type, section and label in the inventory, whatever
        /// their item ids.
        /// </summary>
        public bool DeleteKeyData(int InventoryId, string typeName, string sectionName, string roomLabel)
        {
            var result = dbConn.Execute("Delete from [invdata] Where InventoryID = ? and TypeName = ? and SectionName = ? and RoomLabel = ? ",
                                        InventoryId, typeName, sectionName, roomLabel);
            return result > 0;
        }

        /// <summary>
        /// Matches on label only, so every room in the inventory with that label is removed.
        /// </summary>
        public bool DeleteKeyFromInvRooms(int InventoryId,string roomLabel)
        {
            var result = dbConn.Execute("Delete from [invrooms] Where InventoryID = ? and RoomLabel = ? ",
                                        InventoryId, roomLabel);
            return result > 0;
        }

        /// <summary>
        /// Returns one dictionary entry per ItemName in the category, sorted by name in memory.
        /// Which duplicate row stands for a name is left to SQLite's GROUP BY. Returns null on
        /// error, after logging.
        /// </summary>
        public List<InspectionItemDictionary> GetInspItemDisc(int inspectionCategoryID)
        {
            try
            {
                var data = dbConn.Query<InspectionItemDictionary>(@"select * from [InspectionItemDictionary] where InspectionCategoryID = ? Group By ItemName", inspectionCategoryID).OrderBy(x => x.ItemName).ToList();
                return data;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
           
        }
        /// <summary>
        /// Inserts without checking for an existing name. Duplicates only collapse when read back
        /// through GetInspItemDisc.
        /// </summary>
        public bool SaveInspItemDisc(InspectionItemDictionary inspectionItemDictionary)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into InspectionItemDictionary (InspectionCategoryId,ItemName,SubText)values (?,?,?)",
                                        inspectionItemDictionary.InspectionCategoryID, inspectionItemDictionary.ItemName, inspectionItemDictionary.SubText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        /// <summary>
        /// True when the report already has a header with this item name in this category.
        /// </summary>
        public bool isExistItemName(int inventoryId, string itemName,string categoryName)
        {
            int result = dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID = ? and InspectionCategoryName=? and ItemName = ?", inventoryId, categoryName, itemName).Count();
            return result > 0;
        }
        /// <summary>
        /// Not wrapped in try/catch, so a failed insert throws to the caller. The header's ItemID
        /// is what SaveInspItem rows and invphoto rows use to refer to the item.
        /// </summary>
        public bool SaveInspItemHeader(InspectionItemHeader inspectionItemHeader)
        {
            int result = dbConn.Execute("insert into InspectionItemHeader (ReportID,ItemId,InspectionCategoryId,ItemName,ItemPosition,FieldCount, TemplateTypeNumber, InspectionCategoryName , InspectionSectionPosition, SubText )"+
                "values (?,?,?,?,?,?,?,?,?,?)",inspectionItemHeader.ReportID, inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition, inspectionItemHeader.FieldCount,
                inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName , inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText);
            return result > 0;
        }
        /// <summary>
        /// A field row is tied to its header only through ReportID and ItemId. A failed insert
        /// throws.
        /// </summary>
        public bool SaveInspItem(InspectionItem inspectionItem)
        {
            int result = dbConn.Execute("insert into InspectionItem (ItemId,ReportID,FieldType,FieldName,FieldAnswer, FieldOptions) values (?,?,?,?,?,?)", inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType, inspectionItem.FieldName, inspectionItem.FieldAnswer, inspectionItem.FieldOptions);
            return result > 0;
        }
        /// <summary>
        /// Returns the item's field rows in no set order, or null on error. GetAllInspItemsByInvId
        /// returns the same rows ordered by InspectionItemID.
        /// </summary>
        public List<InspectionItem> GetInspectionItemByInvId(int inventoryId,int? itemId)
        {
            try
            {
                var Items = dbConn.Query<InspectionItem>("select * from [InspectionItem] where ReportID=? and ItemId=?", inventoryId, itemId).ToList();
                return Items;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns all headers of the category with the highest ItemPosition first, so element 0
        /// holds the last position. The list is empty when the category has no headers and null on
        /// error.
        /// </summary>
        public List<InspectionItemHeader> GetLastInspItemHeader(int inventoryId, string categoryName)
        {
            try
            {
                var header = dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID = ? and InspectionCategoryName = ? Order By ItemPosition desc", inventoryId, categoryName).ToList();
                return header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Computes the same maximum as GetItemIdByInvData, but a failure is logged and reported as
        /// 0. An inventory with no items also gives 0, so the two cases look the same to the
        /// caller.
        /// </summary>
        public int GetLastItemId(int inventoryId)
        {
            try
            {
                int InspItemId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(ItemID), 0 ) FROM [InspectionItemHeader] WHERE ReportID = ?", inventoryId);
                int invDataItemId = App.dbConn.ExecuteScalar<int>("select ifnull(MAX(item_id), 0 ) from [invdata] where invdata.InventoryID = ?", inventoryId);
                if (InspItemId > invDataItemId)
                {
                    return InspItemId;
                }
                else
                {
                    return invDataItemId;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return 0;
            }
        }
        /// <summary>
        /// Ordering by InspectionItemID returns fields in the order they were inserted.
        /// </summary>
        public List<InspectionItem> GetAllInspItemsByInvId(int inventoryId, int? itemId) 
        {
            try
            {
                var Header = dbConn.Query<InspectionItem>("select * from[InspectionItem] where ReportID = ? and ItemId = ? order By InspectionItemID", inventoryId, itemId).ToList();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Updates every header row with this report and item id, whatever its category.
        /// </summary>
        public bool UpdateItemHeader(int inventoryId, int? itemId, string itemName, string Subtext)
        {
            var result = dbConn.Execute("update InspectionItemHeader set ItemName=?, SubText=? where ReportID=? and ItemId=?", itemName, Subtext, inventoryId, itemId);
            return result > 0;
        }
        /// <summary>
        /// Returns the first header for the item, or null when none exists or the query fails.
        /// </summary>
        public InspectionItemHeader GetItemHeaderByItemId(int inventoryId, int? ItemId)
        {
            try
            {
                var item = dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID=? and ItemId=?", inventoryId, ItemId).FirstOrDefault();
                return item;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Same OriginCheckinId filter as GetPhotoByInvId, but without the invdata subquery.
        /// </summary>
        public List<invphoto> GetAllItemPhotoByItemId(int InventoryId, int? itemId)
        {
            List<invphoto> Item = new List<invphoto>();
            Item = dbConn.Query<invphoto>("select * from [invphoto] where InventoryID=? and item_id=?", InventoryId,itemId).ToList();
            if (Item != null && Item.Count > 0)
            {
                Item = Item.Where(x => x.OriginCheckinId == null || x.OriginCheckinId == 0).ToList();
            }
            return Item;

        }
        public bool InsertInspItemPhoto(invphoto invPhoto)
        {
            int result = 0;
            try
            {
                result = dbConn.Execute(@"insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)",
                                    invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            return result > 0;
        }
        public bool DeleteInspItemPhoto(int InventoryId, int Id)
        {
            var result = dbConn.Execute("Delete From invphoto where InventoryID=? and id=? ", InventoryId, Id);
            return result > 0;
        }
        /// <summary>
        /// True when at least one field of the item has an answer. Empty strings and NULL answers
        /// both fail the != '' test, so after ClearAllAns this returns false.
        /// </summary>
        public bool GetFieldAnswerByItemId(int inventoryId, int? itemId)
        {
            var Header = dbConn.Query<InspectionItem>("select * from[InspectionItem] where ReportID = ? and ItemId = ? and FieldAnswer != '' ", inventoryId, itemId).Count();
            return Header > 0;
        }
        /// <summary>
        /// Returns the first answered field, or null when no field has an answer.
        /// </summary>
        public InspectionItem GetAnswerByItemId(int inventoryId, int? itemId)
        {
            var Header = dbConn.Query<InspectionItem>("select * from[InspectionItem] where ReportID = ? and ItemId = ? and FieldAnswer != '' ", inventoryId, itemId).FirstOrDefault();
            return Header;
        }
        /// <summary>
        /// Errors are not caught here.
        /// </summary>
        public List<InspectionNotesDictionary> GetInspNotesDisc(int categoryId)
        {
            var Header = dbConn.Query<InspectionNotesDictionary>("select* from[InspectionNotesDictionary] where InspectionCategoryId =?", categoryId).ToList();
            return Header;

        }
        /// <summary>
        /// Writes one answer. The row is picked by InspectionItemID together with report, item and
        /// field type, so a field type that does not match that row leaves it unchanged and returns
        /// false.
        /// </summary>
        public bool UpdateInspItems(int inventoryId, int itemId, string fieldAnswer, int fieldType, int id)
        {
            var result = dbConn.Execute("update InspectionItem set FieldAnswer=? where ReportID=? and ItemID=? and FieldType=? and InspectionItemID = ?", fieldAnswer, inventoryId, itemId, fieldType, id);
            return result > 0;
        }
        /// <summary>
        /// Removes all field rows of the item. DeleteInspItemByItemId runs the same statement but
        /// catches errors.
        /// </summary>
        public bool DeleteInspItem(int InventoryId, int? ItemId)
        {
            var result = dbConn.Execute("Delete From InspectionItem where ReportID=? and ItemID=? ", InventoryId, ItemId);
            return result > 0;
        }
        /// <summary>
        /// Removes the item's header rows in every category. DeleteInspItemHeaderByItemId is the
        /// version that catches errors.
        /// </summary>
        public bool DeleteInspItemHeader(int InventoryId, int? ItemId)
        {
            var result = dbConn.Execute("Delete From InspectionItemHeader where ReportID=? and ItemID=? ", InventoryId, ItemId);
            return result > 0;
        }
        /// <summary>
        /// Same statement as DeleteInvPhoto. If draft media must go too, DeleteDraftMedia has to
        /// run first.
        /// </summary>
        public bool DeleteInspPhoto(int InventoryId, int? ItemId)
        {
            var result = dbConn.Execute("Delete From invphoto where InventoryID=? and item_id=? ", InventoryId, ItemId);
            return result > 0;
        }
        /// <summary>
        /// Renames a category for every header in the report that uses the old name. Returns false
        /// if no header had that name.
        /// </summary>
        public bool UpdateInspItemHeader(int inventoryId, string newCategoryName, string oldCategoryName)
        {
            var result = dbConn.Execute("update InspectionItemHeader set InspectionCategoryName=? where ReportID=? and InspectionCategoryName=?", newCategoryName, inventoryId, oldCategoryName);
            return result > 0;

        }
        /// <summary>
        /// True when the report has at least one header in this category. A failure is logged and
        /// also gives false.
        /// </summary>
        public bool GetInspItemBycategoryName(int inventoryId, string categoryName)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>("select* from[InspectionItemHeader] where ReportID = ? and InspectionCategoryName = ? ", inventoryId, categoryName).Count();
                return Header > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Overload chosen by the second argument's type: a string returns the headers of one
        /// category.
        /// </summary>
        public List<InspectionItemHeader> GetInspItemHeader(int InventoryId, string categoryName)
        {
            var Header = dbConn.Query<InspectionItemHeader>("select * from[InspectionItemHeader] where ReportID = ? and InspectionCategoryName = ? ", InventoryId, categoryName).ToList();
            return Header;
        }
        /// <summary>
        /// An int? second argument returns the field rows of one item.
        /// </summary>
        public List<InspectionItem> GetInspItemHeader(int InventoryId, int? itemId)
        {
            var Header = dbConn.Query<InspectionItem>("select * from [InspectionItem] where ReportID = ? and ItemId = ? ", InventoryId, itemId).ToList();
            return Header;
        }
        /// <summary>
        /// Errors are logged, passed to Common.DisplayErrorMessage, and reported as false.
        /// </summary>
        public bool DeleteInspItemByItemId(int InventoryId, int? itemId)
        {
            try
            {
                var result = dbConn.Execute("Delete from [InspectionItem] where ReportID = ? and ItemId = ? ", InventoryId, itemId);
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        public bool DeleteInspItemHeaderByItemId(int InventoryId, int? itemId)
        {
            try
            {
                var result = dbConn.Execute("Delete from[InspectionItemHeader] where ReportID = ? and ItemId = ? ", InventoryId, itemId);
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }
        public bool DeleteInspInvPhoto(int InventoryId, int? itemId)
        {
            try
            {
                var result = dbConn.Execute("Delete from[invphoto] where InventoryID = ? and item_id = ? ", InventoryId, itemId);
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Returns one header per category in the report, ordered in memory by
        /// InspectionSectionPosition. Empty category names and the 'Fitness for Human Habitation'
        /// and 'HHSRS' categories are skipped. GROUP BY keeps one arbitrary row per category, so
        /// only category-level fields of each result are meaningful.
        /// </summary>
        public List<InspectionItemHeader> GetAllInspItemsHeader(int inventoryId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>("Select * from [InspectionItemHeader] where ReportID= ? and InspectionCategoryName != '' and InspectionCategoryName != 'Fitness for Human Habitation' and InspectionCategoryName != 'HHSRS' Group By InspectionCategoryName ", inventoryId).OrderBy(x => x.InspectionSectionPosition).ToList();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Sets the section position on every header of the category, which keeps them together for
        /// the ordering used by GetAllInspItemsHeader and GetLastInspItemsHeaderByReportId.
        /// </summary>
        public bool UpdateItemHeaderPossition(int InspItemPosition, int InventoryId, string categoryName)
        {
            var result = dbConn.Execute("update [InspectionItemHeader] set InspectionSectionPosition=? where ReportID = ? and InspectionCategoryName=? ", InspItemPosition, InventoryId, categoryName);
            return result > 0;
        }
        /// <summary>
        /// Same query as GetInspHeaderBycategoryName, but an error is not caught.
        /// </summary>
        public List<InspectionItemHeader> GetItemHeaderBycateName(int InventoryId, string categoryName)
        {
            var item = dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID=? and InspectionCategoryName =? ORDER BY ItemPosition ", InventoryId, categoryName).ToList();
            return item;
        }
        /// <summary>
        /// Moves one item to a new position inside its category.
        /// </summary>
        public bool UpdateItemHeaderItemPossition(int itemPossition, int inventoryId, int? itemId, string categoryName)
        {
            var result = dbConn.Execute("update [InspectionItemHeader] set ItemPosition=? where ReportID = ? and ItemId = ? and InspectionCategoryName = ? ", itemPossition, inventoryId, itemId,categoryName);
            return result > 0;
        }
        public List<InspectionItemHeader> GetInspHeaderBycategoryName(int inventoryId, string categoryName)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>("select* from [InspectionItemHeader] where ReportID = ? and InspectionCategoryName = ? Order By ItemPosition ", inventoryId, categoryName).ToList();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the field rows with the highest FieldType first, or null on error.
        /// GetInspItemsByItemId with an int? item id runs the same query.
        /// </summary>
        public List<InspectionItem> GetInspItemByItemId(int inventoryId, int? itemId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItem>("select* from [InspectionItem] where ReportID = ? and ItemId = ? Order By FieldType desc ", inventoryId, itemId).ToList();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }

        public List<InspectionItem> GetInspItemsByItemId(int inventoryId, int? itemId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItem>("select* from [InspectionItem] where ReportID = ? and ItemId = ? Order By FieldType desc ", inventoryId, itemId).ToList();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the first header with a non-empty TemplateTypeNumber outside the two excluded
        /// categories. Without ORDER BY, which row comes first is not fixed.
        /// </summary>
        public InspectionItemHeader GetInspItemsHeaderByReportId(int inventoryId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>(" select * from [InspectionItemHeader] where ReportID= ? and TemplateTypeNumber != '' and InspectionCategoryName != 'Fitness for Human Habitation' and InspectionCategoryName != 'HHSRS' ", inventoryId).FirstOrDefault();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Because itemId is an int here, a call with an int argument binds to this overload and
        /// gets a single row. A call with an int? binds to the list version.
        /// </summary>
        public InspectionItem GetInspItemsByItemId(int inventoryId, int itemId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItem>(
                    @"Select * from [InspectionItem] Where ReportID = ? and ItemId = ? Order By FieldType desc ",
                    inventoryId, itemId).FirstOrDefault();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Also shows the error through Common.DisplayErrorMessage before returning null.
        /// </summary>
        public InspectionItemHeader GetInspItemHeaderByItemId(int inventoryId, int itemId, string categoryName)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>(
                    @" select * from [InspectionItemHeader] where ReportID= ? and ItemID = ? and InspectionCategoryName = ?",
                    inventoryId, itemId, categoryName).FirstOrDefault();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Blanks every answer of the item with an empty string rather than NULL. Returns true when
        /// the item has at least one field row.
        /// </summary>
        public bool ClearAllAns(int reportId, int? itemId)
        {
            int result = dbConn
                .Execute("update InspectionItem set FieldAnswer=? where ReportID=? and ItemID=? ", string.Empty, reportId,
                    itemId);
            return result > 0;
        }
        /// <summary>
        /// Returns the row, or null, rather than a bool. A non-null result means the item id is
        /// already used in invdata for this inventory.
        /// </summary>
        public invdata IsExistItemId(int InventoryId, int? itemId)
        {
            var invdata = dbConn.Query<invdata>("select * from [invdata] where InventoryID = ? and item_id = ? ", InventoryId, itemId).FirstOrDefault();
            return invdata;
        }
        /// <summary>
        /// Returns the highest item_id among rows with this section and type, or 0 when no row
        /// matches. Example: matching rows with ids 3 and 9 give 9. The one-argument overload
        /// instead returns the maximum across the whole inventory.
        /// </summary>
        public int? GetItemIdByInvData(int InventoryId, string sectionName, string typeName)
        {
            var invdata = dbConn.Query<invdata>("select * from[invdata] where invdata.InventoryID = ? and SectionName = ? and TypeName = ? Order by item_id desc", InventoryId, sectionName, typeName).FirstOrDefault();
            int? itemId = invdata != null ? invdata.item_id : 0;
            return itemId;

        }
        /// <summary>
        /// Returns the header with the greatest InspectionSectionPosition in the report, or null
        /// when the report has none or the query fails.
        /// </summary>
        public InspectionItemHeader GetLastInspItemsHeaderByReportId(int inventoryId)
        {
            try
            {
                var Header = dbConn.Query<InspectionItemHeader>("select * from [inspectionItemHeader] where ReportID = ? order by InspectionSectionPosition desc", inventoryId).FirstOrDefault();
                return Header;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Forces a full garbage collection across all generations. The shared connection is not
        /// closed, so later service instances keep using it.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
