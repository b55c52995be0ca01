using System;
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// One free-text comment per row, keyed by report and account number.
    /// </summary>
    public class TenantApprovalAdditionalComment
    {
        /// <summary>
        /// General comments created by Tenants on completion of check-in/out report review;.
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        public int ReportNumber { get; set; }

        public int AccountNumber { get; set; }

        public string Guid { get; set; }

        public string AdditionalComment { get; set; }
    }
}
