using SQLite;

namespace TheInventoryManager.Domain.Local
{
    /// <summary>
    /// The key is not auto-incremented, so the caller must supply a unique id before inserting.
    /// </summary>
    public class invphoto
    {
        /// <summary>
        /// Photograph of an Item
        /// </summary>

        [PrimaryKey]
        public int id { get; set; }

        public int? InventoryID { get; set; }

        public int? OriginCheckinId { get; set; }


        public int? item_id { get; set; }

        /// <summary>
        /// Image bytes are stored inline in the row.
        /// </summary>
        public byte[] itemPhoto { get; set; }
    }
}
