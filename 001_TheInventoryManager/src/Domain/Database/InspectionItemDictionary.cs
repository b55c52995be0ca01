/*
 * Declares the sqlite-net table of item names and sub texts, each listed under an inspection
 * category ID.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class InspectionItemDictionary
    {
        /// <summary>
        /// Inspection Item table dictionary
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int InspectionItemDictionaryID { get; set; }


        /// <summary>
        /// Unlike most IDs in these tables, this link carries no NotNull constraint.
        /// </summary>
        public int InspectionCategoryID { get; set; }


        public string ItemName { get; set; }


        public string SubText { get; set; }
    }
}
