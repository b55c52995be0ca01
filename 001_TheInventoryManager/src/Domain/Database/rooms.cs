using SQLite;

namespace TheInventoryManager.Domain.Local
{
    /// <summary>
    /// Dictionary of room names, separate from the per-inventory invrooms table.
    /// </summary>
    public class rooms
    {
        /// <summary>
        /// Repository of dictionary room names e.g. bedroom, kitchen, living room
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int r_id { get; set; }

        public string RoomName { get; set; }
    }
}
