using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// CounterID is the auto-incremented key; CounterNumber is a separate value the app sets
    /// itself.
    /// </summary>
    public class idtable
    {
        /// <summary>
        /// Unique incremental number table for originating check-in and check-out reports
        /// </summary>

        [PrimaryKey, AutoIncrement]
        public int CounterID { get; set; }

        public int CounterNumber { get; set; }
    }
}
