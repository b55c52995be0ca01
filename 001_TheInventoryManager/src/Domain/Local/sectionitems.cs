/*
 * SQLite lookup row naming an item together with its section, room and type; section and room
 * names are declared with a MaxLength of 20.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class sectionitems
    {
        [PrimaryKey, NotNull,AutoIncrement]
        public int s_id { get; set; }
        public string ItemName { get; set; }
        [MaxLength(20)]
        public string SectionName { get; set; }
        [MaxLength(20)]
        public string RoomName { get; set; }
        [MaxLength(100)]
        public string TypeName { get; set; }
    }

}
