/*
 * Declares the sqlite-net lookup table of extent text values, keyed by an e_id that the library
 * assigns on insert.
 */
using SQLite;


namespace TheInventoryManager.Domain.Database
{
    public class extent
    {
        /// <summary>
        /// Measurement extents e.g. % , 10%, 25% ...
        /// </summary>
        public extent()
        {
        }

        [PrimaryKey, NotNull, AutoIncrement]
        public int e_id { get; set; }

        public string Extent { get; set; }
    }
}
