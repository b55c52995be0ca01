/*
 * Keeps a counter in the IdTable table through the shared connection. GetLastIdTable reads the
 * first row, or an empty IdTable when there is none. SaveIdTable inserts when CounterID is 0 and
 * otherwise updates the row with that id.
 */
using SQLite;
using System;
using System.Linq;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Services
{
   public class IdTableService:IDisposable
    {
        private SQLiteConnection dbConn;

        public IdTableService()
        {
            dbConn = App.dbConn;
        }   

        public IdTable GetLastIdTable()
        {
            IdTable LastinvData = new IdTable();
            // The object created just above is replaced by the query result. A missing row yields
            // a fresh IdTable, so callers never receive null.
            LastinvData = dbConn.Query<IdTable>("Select * from [IdTable]").FirstOrDefault();

            if (LastinvData == null)
            {
                return new IdTable();
            }
            return LastinvData;
        }

        public bool SaveIdTable(IdTable idTable)
        {
            int appRes;

            // The insert does not write the new CounterID back into idTable, so saving the same
            // object again inserts another row.
            if (idTable.CounterID == 0) // INSERT
            {
                appRes = dbConn.Execute("insert into idtable(CounterNumber) values (?)", idTable.CounterNumber);
            }
            else
            {
                appRes = dbConn.Execute("Update idtable set CounterNumber = ? where CounterID = ? ", idTable.CounterNumber, idTable.CounterID);
            }

            return appRes > 0 ? true : false;
        }

        public bool DeleteIdTable()
        {
            // Deletes every row and returns false when the table was already empty.
            return dbConn.Execute("Delete From IdTable") > 0 ? true : false;
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
