/*
 * Declares the sqlite-net table of statement items and their comments recorded for an inventory,
 * each with a nullable position.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class socdata
    {
        /// <summary>
        /// Statement of Condition
        /// </summary>


        [PrimaryKey, NotNull, AutoIncrement]
        public int SOCid { get; set; }

        public int InventoryID { get; set; }

        public int? ItemPosition { get; set; }

        public string SOCitem { get; set; }

        public string SOCcomment { get; set; }
    }
}
