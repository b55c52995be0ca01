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

        // Screen-only members of the inspection photo tiles (selection, picture); not stored.
        [Ignore]
        public bool _IsCheckPhoto { get; set; }
        [Ignore]
        public bool IsCheckPhoto { get; set; }
        [Ignore]
        public int indexNo { get; set; }
        [Ignore]
        public string IsCheck { get; set; }
        [Ignore]
        public Xamarin.Forms.ImageSource DisplayItemImage => itemPhoto == null ? null : Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(itemPhoto));

        /// <summary>
        /// Image bytes are stored inline in the row.
        /// </summary>
        public byte[] itemPhoto { get; set; }
    }
}
