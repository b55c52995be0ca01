using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// Name and value pairs per account; nothing prevents duplicate names for one account.
    /// </summary>
    public class UserOptions
    {
        /// <summary>
        /// Setup Properties for the Logged In User
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int UserOptionsID { get; set; }

        public int AccountNumber { get; set; }

        public string OptionName { get; set; }

        public string OptionValue { get; set; }
    }
}
