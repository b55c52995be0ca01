/*
 * SQLite lookup row holding one colour name under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class colour
    {
        [PrimaryKey, NotNull,AutoIncrement]
        public int c_id { get; set; }
        public string Colour { get; set; }
    }

}
