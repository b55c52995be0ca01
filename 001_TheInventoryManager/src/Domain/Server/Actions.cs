namespace TheInventoryManager.Domain.Server
{
    /// <summary>An item's action (cleaning, maintenance) as the server sends and receives it.</summary>
    public class Actions
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public int ItemId { get; set; }
        public int ActionType { get; set; }
        public string Comments { get; set; }
    }
}
