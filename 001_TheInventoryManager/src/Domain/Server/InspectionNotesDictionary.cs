/*
 * A stock inspection note held in a dictionary and assigned to one inspection category.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InspectionNotesDictionary
    {
        public int InspectionNotesDictionaryId { get; set; }
        public int DictionaryId { get; set; }
        public int InspectionCategoryId { get; set; }
        public string InspectionNote { get; set; }
    }
}
