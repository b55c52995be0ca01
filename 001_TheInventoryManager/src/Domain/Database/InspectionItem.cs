/*
 * Declares the sqlite-net table of inspection item fields, each tied to a report and an item and
 * holding a field name, field type, answer, guidance notes and options.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class InspectionItem
    {
        /// <summary>
        /// Inspection Item table
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int InspectionItemID { get; set; }


        [NotNull]
        public int ItemID { get; set; }


        [NotNull]
        public int ReportID { get; set; }


        [NotNull]
        public int FieldType { get; set; }


        /// <summary>
        /// Declared with length 50, the same as InspectionTypeDictionary.FieldName.
        /// </summary>
        [MaxLength(50)]
        public string FieldName { get; set; }


        public string FieldAnswer{ get; set; }


        [MaxLength(2000)]
        public string GuidanceNotes { get; set; }


        public string FieldOptions { get; set; }   
    }
}
