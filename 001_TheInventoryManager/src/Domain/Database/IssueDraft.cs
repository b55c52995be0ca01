using SQLite;

namespace TheInventoryManager.Domain.Database
{
    /// <summary>
    /// InventoryId and ItemId are plain ints, so an unset value saves as 0 rather than null.
    /// </summary>
    public class IssueDraft
    {
        /// <summary>
        /// Repository of Issue Drafts that will be used for offline upload
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        public int InventoryId { get; set; } 

        public string Title { get; set; }

        public string IssueTitle { get; set; }

        public string FaultNotes { get; set; }

        public int ItemId { get; set; }
    }
}
