/*
 * Declares the sqlite-net table of item names, each tagged with a section, a room and a type.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class sectionitems
    {
        /// <summary>
        /// Repository of dictionary item types
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int s_id { get; set; }

        [MaxLength(100)]
        public string ItemName { get; set; }

        /// <summary>
        /// Section and room names are declared with length 20, the same as in invdata.
        /// </summary>
        [MaxLength(20)]
        public string SectionName { get; set; }

        [MaxLength(20)]
        public string RoomName { get; set; }

        [MaxLength(100)]
        public string TypeName { get; set; }
    }
}
