/*
 * Extends two database tenant-approval types for use here. The comments class adds lists of its
 * photos and additional comments, along with type and item names. The photo class adds a
 * Xamarin.Forms image source built from the Base64 text it inherits.
 */
using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Local;
using Xamarin.Forms;

namespace TheInventoryManager.Domain.Server
{
    public class TenantApprovalTenantComments : TheInventoryManager.Domain.Database.TenantApprovalTenantComments
    {
        public List<TheInventoryManager.Domain.Database.TenantApprovalTenantCommentsPhotos> TenantApprovalTenantCommentsPhotos { get; set; }

        public List<TheInventoryManager.Domain.Database.TenantApprovalAdditionalComment> TenantAdditionalComments { get; set; }

        /// <summary>
        /// Starts both lists empty, so a comment with no photos or additional comments still has
        /// non-null lists.
        /// </summary>
        public TenantApprovalTenantComments()
        {
            this.TenantApprovalTenantCommentsPhotos = new List<TheInventoryManager.Domain.Database.TenantApprovalTenantCommentsPhotos>();
            this.TenantAdditionalComments = new List<TheInventoryManager.Domain.Database.TenantApprovalAdditionalComment>();
        }

        public string TypeName { get; set; }
        public string ItemName { get; set; }
    }

    public class TenantApprovalTenantCommentsPhotos : TheInventoryManager.Domain.Database.TenantApprovalTenantCommentsPhotos
    {
        public ImageSource DisplayImageSource
        {
            get
            {
                // Returns null when PhotoBase64 is null or empty; a new ImageSource is built on
                // each read.
                if (string.IsNullOrEmpty(PhotoBase64) == false)
                {
                    // Each call of the stream factory decodes the Base64 text into a fresh
                    // MemoryStream, so the image can be reloaded; malformed Base64 throws
                    // FormatException only when the stream is requested.
                    return ImageSource.FromStream(() =>
                    {
                        return new System.IO.MemoryStream(Convert.FromBase64String(PhotoBase64));
                    });
                }
                return null;
            }
        }
    }
}
