/*
 * Stores and reads socdata rows for an inventory, plus the socitems lookup list, through the
 * application-wide SQLite connection taken in the constructor. Each statement binds its values to
 * ? placeholders in order, and each write reports success as an affected-row count above zero.
 * Rows are addressed by SOCid together with InventoryID. The insert, lookup, list and delete
 * methods log a caught exception through FileManager.SaveLog and return false or null; the other
 * methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class SOCItemService : IDisposable
    {
        /// <summary>
        /// Shared with the other services; Dispose only forces a garbage collection and never
        /// closes this connection.
        /// </summary>
        SQLite.SQLiteConnection dbConn;
        public SOCItemService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Returns false both when no row is inserted and when the insert throws, since result
        /// stays 0 after a caught exception.
        /// </summary>
        public bool SaveSocData(socdata sOCData)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into socdata (ItemPosition,SOCitem,SOCcomment,InventoryID)values (?,?,?,?)", sOCData.ItemPosition, sOCData.SOCitem, sOCData.SOCcomment, sOCData.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public List<string> GetAllSocItemsByTypeName(string socType)
        {
            try
            {
                // Projects each row to its SOCitem text, sorted alphabetically; an error yields
                // null rather than an empty list.
                return dbConn.Query<socitems>(@"select * from SOCitems where SOCtype = ? ORDER BY SOCitem ", socType).Select(x => x.SOCitem).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return null;
            }
        }

        public List<socdata> GetAllSocData(int inventoryId)
        {
            try
            {
                // CAST sorts numerically, so if ItemPosition holds text, "10" comes after "9"
                // rather than before "2".
                return dbConn.Query<socdata>(@"select * from [socdata] where InventoryID=? Order by CAST(ItemPosition AS INT)", inventoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return null;
            }
        }

        public int GetPositionByInvId(int InventoryId)
        {
            // Loads every row for the inventory and counts them in memory: three rows give 3, and
            // none gives 0.
            return dbConn.Query<socdata>(@"select * from [socdata] where InventoryID = ?", InventoryId).Count();
        }

        public socdata GetSocDataById(int InventoryId, int Id)
        {
            return dbConn.Query<socdata>(@"select * from [socdata] where InventoryID = ? and SOCid = ?", InventoryId, Id).FirstOrDefault();
        }

        public bool UpdateSocData(socdata sOCData, int socId)
        {
            // Only SOCitem and SOCcomment change; ItemPosition is changed separately by
            // UpdateSocPossition.
            return dbConn.Execute("update [socdata] set SOCitem=?,SOCcomment=? where SOCid=? and InventoryID=? ", sOCData.SOCitem, sOCData.SOCcomment, socId, sOCData.InventoryID) > 0;
        }

        public bool DeleteSocData(int InventoryId, int socId)
        {
            try
            {
                return dbConn.Execute("Delete From socdata where InventoryID=? and SOCid=? ", InventoryId, socId) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return false;
            }
        }

        public bool UpdateSocPossition(int ItemPosition, int InventoryId, int socId)
        {
            return dbConn.Execute("update [socdata] set ItemPosition=? where SOCid=? and InventoryId=? ", ItemPosition, socId, InventoryId) > 0;
        }
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
