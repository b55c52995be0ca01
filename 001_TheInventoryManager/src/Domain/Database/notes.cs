/*
 * Declares the sqlite-net table of note texts, keyed by an auto-assigned NoteID.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class notes
    {
        /// <summary>
        /// Predefined notes
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int NoteID { get; set; }

        public string NoteText { get; set; }
    }
}
