/*
 * Heads one item in an inspection report: its name and subtext, template type and category, and
 * its position. It may also carry an item id, a field count, a category name and a section
 * position.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InspectionItemHeader
    {
        public int InspectionItemHeaderId { get; set; }
        public int ReportId { get; set; }
        public string ItemName { get; set; }
        public string SubText { get; set; }
        public int TemplateTypeNumber { get; set; }
        public int InspectionCategoryId { get; set; }
        public int ItemPosition { get; set; }
        public int? ItemId { get; set; }
        public int? FieldCount { get; set; }
        public string InspectionCategoryName { get; set; }
        public int? InspectionSectionPosition { get; set; }
    }
}
