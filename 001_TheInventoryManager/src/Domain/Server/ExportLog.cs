/*
 * Records one export attempt: when the connection started and ended, the report and export types,
 * the account, user and inventory, any error message, and the platform and app version; the photo
 * count is held as text.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class ExportLog
    {
        public DateTime ConnectionStart { get; set; }
        public DateTime ConnectionEnd { get; set; }
        public string ReportType { get; set; }
        public int AccountNumber { get; set; }
        public string UserName { get; set; }  
        public int InventoryId { get; set; }
        public string ErrorMessage { get; set; }
        public string Platform { get; set; }
        public string TIMVersion { get; set; }
        public string ExportType { get; set; }
        public string PhotoCount { get; set; }
    }
}
