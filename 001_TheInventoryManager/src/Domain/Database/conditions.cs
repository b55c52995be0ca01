using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Lookup table of condition labels; rows are matched by c_id, so the text can be renamed
    /// without breaking references.
    /// </summary>
    public class conditions
    {
        /// <summary>
        /// Conditions of an Item e.g. good, fair, poor ...
        /// </summary>
        public conditions()
        {
        }

        [PrimaryKey, NotNull, AutoIncrement]
        public int c_id { get; set; }

        public string Condition { get; set; }
    }
}
