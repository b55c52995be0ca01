/*
 * Declares the sqlite-net table listing the fields of each template type, giving each field a
 * name, a field type and a position.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class InspectionTypeDictionary
    {
        /// <summary>
        /// Inspection Type Dictionary
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int InspectionTypeDictionaryID { get; set; }


        [NotNull]
        public int TemplateTypeNumber { get; set; }


        [NotNull, MaxLength(50)]
        public string FieldName { get; set; }


        [NotNull]
        public int FieldType { get; set; }


        /// <summary>
        /// Gives the field's order within its template type; no unique constraint stops two fields
        /// from sharing a position.
        /// </summary>
        [NotNull]
        public int FieldPosition { get; set; }
    }
}
