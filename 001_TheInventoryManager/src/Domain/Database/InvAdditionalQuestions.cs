/*
 * Stores the additional inspection answers for an inventory as a sqlite-net row. Free-text
 * evidence and location answers sit beside three certificate checks, and each check pairs a text
 * answer with a nullable expiry date.
 */
using System;
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class InvAdditionalQuestions
    {
        /// <summary>
        /// Repository for the Additional Questions fields that sit on the General tab for an PROPERTY CONDITION REPORT Inspection
        /// </summary>

        public InvAdditionalQuestions()
        {
            // A new instance starts with every text answer empty rather than null and every expiry
            // date null.
            EvidenceofPets = string.Empty;
            Evidenceofsmoking = string.Empty;
            Evidenceofunauthorisedtenants = string.Empty;
            LocationFuseBox = string.Empty;
            LocationWaterMeter = string.Empty;
            LocationStopTap = string.Empty;
            GasCertChecked = string.Empty;
            GasCertExpiryDate = null;
            EICRCertChecked = string.Empty;
            EICRCertExpiryDate = null;
            PATCertChecked = string.Empty;
            PATCertExpiryDate = null;
        }

        [PrimaryKey, NotNull, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// Links the answers to their inventory; nothing here makes this unique, so several rows
        /// may share one inventory.
        /// </summary>
        public int InventoryID { get; set; }

        public string EvidenceofPets { get; set; }

        public string Evidenceofsmoking { get; set; }

        public string Evidenceofunauthorisedtenants { get; set; }

        public string LocationFuseBox { get; set; }

        public string LocationWaterMeter { get; set; }

        public string LocationStopTap { get; set; }

        public string GasCertChecked { get; set; }

        /// <summary>
        /// Nullable so that the row can be saved without a date.
        /// </summary>
        public DateTime? GasCertExpiryDate { get; set; }

        public string EICRCertChecked { get; set; }

        public DateTime? EICRCertExpiryDate { get; set; }

        public string PATCertChecked { get; set; }

        public DateTime? PATCertExpiryDate { get; set; }
    }
}
