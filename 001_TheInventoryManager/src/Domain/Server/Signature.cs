/*
 * Holds the tenant, agent and verifier signatures of one inventory as byte arrays, together with
 * the tenant, clerk and verifier names.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class Signature
    {
        public int InventoryId { get; set; }
        public Byte[] TennantSignature { get; set; }

        public Byte[] AgentSignature { get; set; }

        public Byte[] VerifierSignature { get; set; }

        public string TenantName { get; set; }
        public string ClerkName { get; set; }
        public string VerifierName { get; set; }

    }
}
