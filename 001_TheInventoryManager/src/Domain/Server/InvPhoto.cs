/*
 * One photo as raw bytes, optionally linked to an inventory and an item.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class InvPhoto
    {
        public int Id { get; set; }
        public int? InventoryId { get; set; }
        public int? ItemId { get; set; }
        public Byte[] Photo { get; set; }
    }
}
