/*
 * Defines one field of a template type within a dictionary: its name, numeric field type and
 * position.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InspectionTypeDictionary
    {
        public int InspectionTypeDictionaryId { get; set; }
        public int DictionaryId { get; set; }
        public int TemplateTypeNumber { get; set; }

        public string FieldName { get; set; }
        public int FieldType { get; set; }
        public int FieldPosition { get; set; }

    }
}
