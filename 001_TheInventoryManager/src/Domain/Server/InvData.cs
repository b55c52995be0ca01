/*
 * One item line of an inventory, placed by room name and label, section, type and item name. It
 * holds brand, quantity, colour, condition, notes and comments, with an optional date added, item
 * ids and a checkout code.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class InvData
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public string RoomName { get; set; }
        public string RoomLabel { get; set; }
        public string SectionName { get; set; }
        public string TypeName { get; set; }
        public string ItemName { get; set; }
        public string Brand { get; set; }
        public int? Qty { get; set; }
        public string Colour { get; set; }
        public string Condition { get; set; }
        public string Notes { get; set; }
        public string AdditionalComments { get; set; }
        public DateTime? DateTimeAdded { get; set; }
        public int? ItemId { get; set; }
        public int? OrigCheckinId { get; set; }
        public string CheckoutCode { get; set; }

        /// <summary>
        /// These flags are nullable, so each has three states: true, false or not set.
        /// </summary>
        public bool? AddendumEntry { get; set; }
        public bool? IsPortableAppliance { get; set; }
    }
}
