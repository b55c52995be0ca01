using System.Collections.Generic;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Has no SQLite attributes, so no column here is a primary key or auto-incremented.
    /// </summary>
    public class Dictionary
    {
        /// <summary>
        /// Repository of dictionary item e.g. room types, item types ...
        /// </summary>

        public int Id { get; set; }

        public string DictionaryName { get; set; }         
    }
}
