/*
 * Describes a draft issue raised against an inventory: two title fields, fault notes, the user, an
 * optional Guid, a commit reference id and a list of attached media.
 */
using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Domain.Server
{
    public class IssueDraft
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public string Title { get; set; }
        public string IssueTitle { get; set; }
        public string FaultNotes { get; set; }
        public int UserId { get; set; }
        public Guid? IssueDraftId { get; set; }

        public string IssueDraftCommitRefId { get; set; }
        public List<IssueDraftMedia> IssueDraftMedia { get; set; }

        /// <summary>
        /// Starts the media list empty, so attachments can be added at once.
        /// </summary>
        public IssueDraft()
        {
            this.IssueDraftMedia = new List<IssueDraftMedia>();
        }
    }

    /// <summary>
    /// One attachment of a draft, held as bytes and/or Base64 text with a short description, linked
    /// to its draft through IssueDrafId.
    /// </summary>
    public class IssueDraftMedia
    {
        public int Id { get; set; }
        public int IssueDrafId { get; set; }
        public byte[] EncodedByte { get; set; }
        public string Base64String { get; set; }

        public string ShortDesc { get; set; }

    }
}
