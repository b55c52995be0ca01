/*
 * Stores an inventory's tenant, agent and verifier signatures as byte arrays in a sqlite-net row,
 * together with the tenant, clerk and verifier names.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class signatures
    {
        /// <summary>
        /// Signatures Captured for an Inventory
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Not unique, so the table allows several rows per inventory.
        /// </summary>
        public int InventoryID { get; set; }

        public byte[] TenantSignature { get; set; }

        public byte[] AgentSignature { get; set; }

        public byte[] VerifierSignature { get; set; }

        [MaxLength(100)]
        public string TenantName { get; set; }

        [MaxLength(100)]
        public string ClerkName { get; set; }

        [MaxLength(100)]
        public string VerifierName { get; set; }
    }
}
