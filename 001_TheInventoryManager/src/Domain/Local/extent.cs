/*
 * SQLite lookup row holding one extent text under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class extent
    {
        [PrimaryKey, NotNull,AutoIncrement]
        public int e_id { get; set; }
        public string Extent { get; set; }
    }

}
