/*
 * A dictionary entry for an inspection item's name and subtext, placed in one inspection category.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InspectionItemDictionary
    {
        public int InspectionItemDictionaryId { get; set; }
        public int DictionaryId { get; set; }
        public string ItemName { get; set; }
        public string SubText { get; set; }
        public int InspectionCategoryId { get; set; }
    }
}
