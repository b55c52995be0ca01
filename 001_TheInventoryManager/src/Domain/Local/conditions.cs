/*
 * SQLite lookup row holding one condition text under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
 public class conditions
    {
    [PrimaryKey, NotNull,AutoIncrement]
    public int c_id { get; set; }
    public string Condition { get; set; }
    }

}
