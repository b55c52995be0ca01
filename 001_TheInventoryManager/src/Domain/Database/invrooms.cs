/*
 * Declares the sqlite-net table of an inventory's rooms, holding a name, a label and a nullable
 * order position under an auto-assigned r_id.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class invrooms
    {
        /// <summary>
        /// Room data
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int r_id { get; set; }

        public int? InventoryID { get; set; }

        public int? RoomOrder { get; set; }

        public string RoomName { get; set; }

        public string RoomLabel { get; set; }
    }
}
