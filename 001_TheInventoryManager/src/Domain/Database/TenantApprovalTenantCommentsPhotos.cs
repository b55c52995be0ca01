using System;
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Photos are kept as base64 text; TenantCommentsId refers to TenantApprovalTenantComments.Id.
    /// </summary>
    public class TenantApprovalTenantCommentsPhotos
    {
        /// <summary>
        /// Photos linked to General and Item comments created by Tenants on completion of check-in/out report review;.
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TenantCommentsId { get; set; }

        public string PhotoBase64 { get; set; }

        public string Guid { get; set; }

        public int AccountNumber { get; set; }

        public int ReportNumber { get; set; }
    }
}
