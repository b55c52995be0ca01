using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class IssueDraftMedia
    {
        /// <summary>
        /// Photos associated with Issue Drafts
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        public int InventoryId { get; set; }

        /// <summary>
        /// Points at IssueDraft.Id; nothing here enforces that the draft exists.
        /// </summary>
        public int IssueDrafId { get; set; }

        public byte[] EncodedByte { get; set; }

        public int InvPhotoId { get; set; }

        // Screen-only selection flag; not stored.
        [Ignore]
        public bool _IsCheckPhoto { get; set; }
    }
}
