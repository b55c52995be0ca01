/*
 * One room of an inventory with its name, label and an optional sort order.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InvRoom
    {
        public int Id { get; set; }
        public int? InventoryId { get; set; }
        public string RoomName { get; set; }
        public string RoomLabel { get; set; }

        public int? RoomOrder { get; set; }
    }
}
