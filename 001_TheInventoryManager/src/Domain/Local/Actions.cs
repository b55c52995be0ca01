/*
 * One SQLite table row that records an action of a numbered type on one item of an inventory, with
 * optional comments and a database-assigned key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class Actions
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int ActionsID { get; set; }
        public int InventoryID { get; set; }
        public int ItemID { get; set; }
        public int ActionType { get; set; }
        public string Comments { get; set; }

    }
}
