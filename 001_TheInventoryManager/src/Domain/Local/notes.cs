/*
 * SQLite row holding one free-text note under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class notes
    {
        [PrimaryKey, NotNull,AutoIncrement]
        public int NoteID { get; set; }
        public string NoteText { get; set; }
     
    }

}
