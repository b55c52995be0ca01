/*
 * Holds extra answers for one inventory: evidence of pets, smoking and unauthorised tenants; where
 * the fuse box, water meter and stop tap are; and, for the gas, EICR and PAT certificates, whether
 * each was checked and when it expires.
 */
using System;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Domain.Server
{
    public class InvAdditionalQuestion
    {
        public int ID { get; set; }
        public int InventoryID { get; set; }
        public string EvidenceofPets { get; set; }
        public string Evidenceofsmoking { get; set; }
        public string Evidenceofunauthorisedtenants { get; set; }
        public string LocationFuseBox { get; set; }
        public string LocationWaterMeter { get; set; }
        public string LocationStopTap { get; set; }
        public string GasCertChecked { get; set; }
        /// <summary>
        /// Each expiry date is nullable, so a certificate's check answer can be stored without any
        /// date.
        /// </summary>
        public DateTime? GasCertExpiryDate { get; set; }
        public string EICRCertChecked { get; set; }
        public DateTime? EICRCertExpiryDate { get; set; }
        public string PATCertChecked { get; set; }
        public DateTime? PATCertExpiryDate { get; set; }


    }
}
