/*
 * One answered field of an inspection item: its numeric type and name, the answer, guidance notes
 * and options text, with an optional report id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class InspectionItem
    {
        public int? ReportId { get; set; }
        public int InspectionItemId { get; set; }
        public int ItemId { get; set; }
        public int FieldType { get; set; }
        public string FieldName { get; set; }
        public string FieldAnswer { get; set; }
        public string GuidanceNotes { get; set; }
        public string FieldOptions { get; set; }
    }
}
