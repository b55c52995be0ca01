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

        // The meter photo page's names: inventoryTable_id is InventoryID; the others are not stored.
        [Ignore]
        public int? inventoryTable_id { get => InventoryID; set => InventoryID = value; }
        [Ignore]
        public string item_type { get; set; }
        [Ignore]
        public string tenantName { get; set; }
        [Ignore]
        public System.DateTime dateCreated { get; set; }
        [Ignore]
        public System.DateTime? dateTakenPhoto { get; set; }

        // Front cover photo grid of the report details (AddNewReportPage); not stored.
        [Ignore]
        public bool IsRearImage { get; set; }

        public System.Threading.Tasks.Task<Xamarin.Forms.View> GetInvPhotoView(Xamarin.Forms.Page page)
        {
            byte[] photo = itemPhoto;
            Xamarin.Forms.View view = new Xamarin.Forms.Image { Source = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(photo)), Aspect = Xamarin.Forms.Aspect.AspectFill, HeightRequest = 85, WidthRequest = 85 };
            return System.Threading.Tasks.Task.FromResult(view);
        }


        public int? item_id { get; set; }

        // Screen-only members of the inspection photo tiles (selection, picture); not stored.
        [Ignore]
        public bool _IsCheckPhoto { get; set; }
        [Ignore]
        public bool IsCheckPhoto { get; set; }
        [Ignore]
        public int indexNo { get; set; }
        [Ignore]
        public string IsCheck { get; set; } = "icon_UnCheckWhite.png";
        [Ignore]
        public Xamarin.Forms.ImageSource DisplayItemImage => itemPhoto == null ? null : Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(itemPhoto));

        /// <summary>
        /// Image bytes are stored inline in the row.
        /// </summary>
        public byte[] itemPhoto { get; set; }
    }
}
