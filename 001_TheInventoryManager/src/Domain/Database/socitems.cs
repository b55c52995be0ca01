using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Dictionary of condition statements; SOCtype has no length limit, unlike SOCitem.
    /// </summary>
    public class socitems
    {
        /// <summary>
        /// Repository of dictionary statement of condition items
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int SOCitemID { get; set; }

        [MaxLength(200)]
        public string SOCitem { get; set; }

        public string SOCtype { get; set; }
    }
}
