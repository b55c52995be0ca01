/*
 * Stores one recorded item of an inventory as a sqlite-net row: its room, section, type and name,
 * condition, brand, colour, quantity and notes, and whether it is a portable appliance. Members
 * marked Ignore live only in memory for list screens, ticks and delete checks, and sqlite-net
 * never writes them to the table.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class invdata
    {
        /// <summary>
        /// Inventory Information
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int d_id { get; set; }

        public int InventoryID { get; set; }

        public int item_id { get; set; }

        public string AdditionalComments { get; set; }

        public string Brand { get; set; }

        public string Colour { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// Stored as text rather than as a date, so its format is whatever the caller writes.
        /// </summary>
        public string DateTimeAdded { get; set; }

        [MaxLength(100)]
        public string TypeName { get; set; }

        public string ItemName { get; set; }

        public string Notes { get; set; }

        [MaxLength(20)]
        public string SectionName { get; set; }

        [MaxLength(20)]
        public string RoomName { get; set; }

        [MaxLength(50)]
        public string RoomLabel { get; set; }

        /// <summary>
        /// Nullable, so an item can be saved without a quantity.
        /// </summary>
        public int? Qty { get; set; }

        public int OrigCheckinID {get;set;}

        public bool IsPortableAppliance { get; set; }

        // Screen-only members (CopyRoomPage ticks, ReviewPage selection); not stored.
        [Ignore]
        public bool _IsSelect { get; set; }
        [Ignore]
        public bool IsSelect { get; set; }
        [Ignore]
        public string _CheckImage { get; set; }
        [Ignore]
        public int room_id { get; set; }
        [Ignore]
        public bool _IsDeleteItem { get; set; }
        [Ignore]
        public bool IsDeleteCheckItem { get; set; }
        // The portable appliance list: the room's position and the text shown for the item.
        [Ignore]
        public int RoomOrder { get; set; }
        [Ignore]
        public string Description => ItemName;
        /// <summary>
        /// Picks the checkbox icon from _IsSelect, not IsSelect; the two flags are separate, and
        /// only _IsSelect drives the icon.
        /// </summary>
        public string CheckChangeImagItem()
        {
            return _IsSelect ? "icon_CheckSquare.png" : "icon_UnCheckSquare.png";
        }
    }
}
