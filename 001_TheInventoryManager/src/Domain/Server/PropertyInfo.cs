/*
 * Describes the property for one inventory: occupied and furnished states, two property-type
 * fields, tenant presence, landlord, general notes and recommendations, all as strings.
 */
namespace TheInventoryManager.Domain.Server
{
    public class PropertyInfo
    {
        public int InventoryId { get; set; }
        public string Occupied { get; set; }
        public string Furnished { get; set; }
        public string PropertyType1 { get; set; }
        public string PropertyType2 { get; set; }
        public string GeneralNotes { get; set; }
        public string TenantPresent { get; set; }
        public string Landlord { get; set; }
        public string Recommendations { get; set; }
    }
}
