using System;
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Comments are tied to a report number and item id; Guid is stored as text.
    /// </summary>
    public class TenantApprovalTenantComments
    {
        /// <summary>
        /// General and Item comments created by Tenants on completion of check-in/out report review;.
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        public int ReportNumber{ get; set; }

        public string RoomName { get; set; }

        public int ItemId { get; set; }

        public string TenantComment { get; set; }

        public string Guid { get; set; }
    }
}
