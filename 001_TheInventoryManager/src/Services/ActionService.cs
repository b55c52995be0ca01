/*
 * Stores, edits, reads and deletes rows of the Actions table through the connection held in
 * App.dbConn, keyed by inventory, item and action type. Each method runs one parameterised
 * statement. The writes count success as at least one affected row, log exceptions through
 * FileManager.SaveLog and return false instead of throwing. The two lookups let exceptions
 * propagate and return null when nothing matches.
 */
using System;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
namespace TheInventoryManager.Services
{
    public class ActionService : IDisposable
    {
        /// <summary>
        /// Taken from App.dbConn in the constructor; this class neither opens nor closes it.
        /// </summary>
        SQLiteConnection dbConn;
        public ActionService()
        {
            dbConn = App.dbConn;
        }

        public bool InsertAction(Actions mActions)
        {
            int result = 0;
            try
            {
                // The ? placeholders bind by position, so the arguments must follow the column
                // list; ActionsID is not written here.
                result = dbConn.Execute("insert into Actions (InventoryID,ItemID,ActionType,Comments) values (?,?,?,?)", mActions.InventoryID, mActions.ItemID, mActions.ActionType, mActions.Comments);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }
        public bool UpdateAction(Actions mActions)
        {
            int result = 0;
            try
            {
                // Only Comments changes; an ActionsID that matches no row yields false.
                result = dbConn.Execute("update [Actions] set Comments=?  where ActionsID = ? ", mActions.Comments,mActions.ActionsID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public Actions GetActionByItemId(int InventoryId, int itemId,int actionType)
        {
            // FirstOrDefault returns the first matching row in the order SQLite yields them, or
            // null when none match.
            return dbConn.Query<Actions>("select * from [Actions] where InventoryID = ? and ItemID = ? and ActionType = ? ",
                InventoryId,itemId,actionType).FirstOrDefault();
        }

        public bool deleteActionsById(int actionId)
        {
            try
            {
                return dbConn.Execute("delete from [Actions] where ActionsID = ? ",
                actionId) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public bool deleteActionsByItemId(int itemId,int inventoryId)
        {
            try
            {
                // Removes the item's actions of every type in that inventory; inventoryId is bound
                // first to match the SQL, though it is declared second.
                return dbConn.Execute("delete from [Actions] where InventoryID=? and ItemID =? ", inventoryId, itemId) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }
        public bool deleteActionsByItemId(int itemId,int inventoryId,int actionType)
        {
            try
            {
                return dbConn.Execute("delete from [Actions] where InventoryID = ? and ItemID = ? and ActionType = ?",
                    inventoryId,itemId,actionType)>0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }
        /// <summary>
        /// Without the action-type filter, an action of any type for the item may come back.
        /// </summary>
        public Actions GetActionByItemId(int InventoryId,int itemId)
        {
            return dbConn.Query<Actions>("select * from [Actions] where InventoryID = ? and ItemID = ?",
                InventoryId,itemId).FirstOrDefault();
        }
        public void Dispose()
        {
            // Forces a blocking collection of all generations; the shared connection stays open.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
