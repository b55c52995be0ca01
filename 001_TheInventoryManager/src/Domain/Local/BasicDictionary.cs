/*
 * SQLite row of text entries grouped by a numeric type, with an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
public class BasicDictionary    {
        [PrimaryKey, NotNull,AutoIncrement]
        public int BasicDictionaryID { get; set; }
        public int DictionaryType { get; set; }
        public string DictionaryText { get; set; }
    }

}
