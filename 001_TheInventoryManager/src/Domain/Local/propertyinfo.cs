/*
 * SQLite row of property details for one inventory: furnishing, occupancy, types, tenant presence,
 * landlord and notes. InventoryID is the primary key without AutoIncrement, so the caller must set
 * it before inserting.
 */
using SQLite;
namespace TheInventoryManager.Domain.Local
{
    public class propertyinfo
    {
        [PrimaryKey]
        public int InventoryID { get; set; }
        [MaxLength(100)]
        public string Furnished { get; set; }
        [MaxLength(100)]
        public string Occupied { get; set; }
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
