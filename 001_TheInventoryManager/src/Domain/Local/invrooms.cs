/*
 * SQLite row for one room in an inventory, with its order, name, label, visibility and item count.
 */
using Newtonsoft.Json;
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class invrooms
    {

        [PrimaryKey, NotNull,AutoIncrement]
        public int r_id { get; set; }
        public int? InventoryID { get; set; }
        public int? RoomOrder { get; set; }
        public string RoomName { get; set; }
  
        /// <summary>
        /// The item count is stored as text and starts as "0" for a new room.
        /// </summary>
        public string itemCount { get; set; } = "0";
        public string RoomLabel { get; set; }
        public bool isVisible { get; set; } = true;
        public int No_Of_Index { get; set; }
        [JsonIgnore]
        public bool ItemCountVisiblity
        {
            get
            {
                // A null RoomOrder makes this lifted comparison false, so null, zero and negative
                // orders all hide the count; the [JsonIgnore] above keeps it out of JSON.
                if (RoomOrder > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
}
}
