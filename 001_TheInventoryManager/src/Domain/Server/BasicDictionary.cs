/*
 * A generic dictionary entry: one text value tagged with a numeric DictionaryType and an optional
 * owning dictionary id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class BasicDictionary
    {
        public int BasicDictionaryId { get; set; }
        public int? DictionaryId { get; set; }
        public int DictionaryType { get; set; }
        public string DictionaryText { get; set; }
    }
}
