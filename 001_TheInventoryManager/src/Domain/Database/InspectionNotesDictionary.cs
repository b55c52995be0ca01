/*
 * Declares the sqlite-net table of inspection note texts, each tied to a required inspection
 * category ID and keyed by an ID the library assigns on insert.
 */
using System.Collections.Generic;
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class InspectionNotesDictionary
    {
        /// <summary>
        /// Inspection Notes Dictionary
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int InspectionNotesDictionaryID { get; set; }


        [NotNull]
        public int InspectionCategoryID { get; set; }


        public string InspectionNote { get; set; }
    }
}
