/*
 * SQLite row holding one text entry, grouped by a numeric dictionary type, under an
 * auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class BasicDictionary    {
        [PrimaryKey, NotNull, AutoIncrement]
        public int BasicDictionaryID { get; set; }
        public int DictionaryType { get; set; }
        public string DictionaryText { get; set; }
    }

}
