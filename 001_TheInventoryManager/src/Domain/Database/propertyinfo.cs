/*
 * Stores extra details about the property of an inventory as a sqlite-net row. The key is
 * InventoryID itself, so the table holds at most one row per inventory.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class propertyinfo
    {
        /// <summary>
        /// Additional property information
        /// </summary>

        [PrimaryKey]
        public int InventoryID { get; set; }

        [MaxLength(100)]
        public string Furnished { get; set; }

        [MaxLength(100)]
        public string Occupied { get; set; }

        /// <summary>
        /// Recommendations and GeneralNotes have no declared length, unlike the other text columns.
        /// </summary>
        public string Recommendations { get; set; }

        public string GeneralNotes { get; set; }

        [MaxLength(100)]
        public string PropertyType1 { get; set; }

        [MaxLength(100)]
        public string PropertyType2 { get; set; }

        [MaxLength(100)]
        public string TenantPresent { get; set; }

        [MaxLength(100)]
        public string Landlord { get; set; }
    }
}
