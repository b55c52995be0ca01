/*
 * SQLite row storing tenant, agent and verifier signatures as byte arrays for one inventory,
 * together with the matching names, under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class signatures
    {
        [PrimaryKey,NotNull,AutoIncrement]
      public  int Id { get; set; }
        public  int InventoryID { get; set; }
        public  byte[] TenantSignature { get; set; }
        public  byte[] AgentSignature { get; set; }
        public  byte[] VerifierSignature { get; set; }

        [MaxLength(100)]
        public  string TenantName { get; set; }
        [MaxLength(100)]
        public  string ClerkName { get; set; }
        [MaxLength(100)]
        public  string VerifierName { get; set; }
    }
}
