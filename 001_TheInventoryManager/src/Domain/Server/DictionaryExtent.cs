/*
 * One extent entry, optionally tied to a dictionary by a nullable id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionaryExtent
    {
        public int Id { get; set; }
        public int? DictionaryId { get; set; }
        public string Extent { get; set; }
    }
}
