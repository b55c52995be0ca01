/*
 * SQLite row linking an inventory and an item to a numeric action type and comments, under an
 * auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class Actions
    {
      [PrimaryKey, NotNull,AutoIncrement]
        public int ActionsID { get; set; }
        public int InventoryID { get; set; }
        public int ItemID { get; set; }
        public int ActionType { get; set; }
        public string Comments { get; set; }
    }

}
