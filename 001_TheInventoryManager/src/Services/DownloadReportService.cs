/*
 * Holds the shared App.dbConn connection but runs no queries, and Dispose only forces a full
 * garbage collection, leaving that connection open.
 */
using SQLite;
using System;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Services
{
    public class DownloadReportService : IDisposable
    {
        private SQLiteConnection dbConn;

        public DownloadReportService()
        {
            dbConn = App.dbConn;
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
