/*
 * One SOC item and its comment for an inventory, with an optional position.
 */
namespace TheInventoryManager.Domain.Server
{
    public class SOCdata
    {
        public int Id { get; set; }
        public int? InventoryId { get; set; }
        public string SOCItem { get; set; }
        public string SOCComment { get; set; }
        public int? ItemPosition { get; set; }
    }
}
