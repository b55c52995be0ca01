/*
 * One dictionary entry naming a room, section, type and item as plain strings, optionally tied to
 * a dictionary id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionarySectionItem
    {
        public int Id { get; set; }

        public int? DictionaryId { get; set; }
        public string RoomName { get; set; }

        public string SectionName { get; set; }
        public string TypeName { get; set; }
        public string ItemName { get; set; }
    }
}
