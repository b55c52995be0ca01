/*
 * Stores signatures rows keyed by InventoryID in the shared SQLite connection, each holding name
 * and signature pairs for tenant, clerk and verifier. SaveSignature inserts all three pairs at
 * once. Each update method then rewrites one pair and leaves the other columns alone.
 * GetSignByInvId only reports whether a row exists for the inventory. Writes log caught exceptions
 * through FileManager.SaveLog and return false, while both reads let exceptions through.
 */
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class SignatureService : IDisposable
    {
        SQLite.SQLiteConnection dbConn;
        public SignatureService()
        {
            dbConn = App.dbConn;
        }

        public bool SaveSignature(signatures signatures)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into signatures (InventoryID,TenantName,TenantSignature,ClerkName,AgentSignature,VerifierName,VerifierSignature)values (?,?,?,?,?,?,?)", signatures.InventoryID, signatures.TenantName,
                                        signatures.TenantSignature, signatures.ClerkName, signatures.AgentSignature, signatures.VerifierName, signatures.VerifierSignature);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool GetSignByInvId(int InventoryId)
        {
            // Loads the matching rows and counts them; any count above zero, including duplicates,
            // gives true.
            var result = dbConn.Query<signatures>(@"select * from [signatures] where InventoryID=?", InventoryId).Count();

            return result > 0;
        }

        public bool UpdateSignatureTenant(signatures signatures)
        {
            var result = 0;
            try
            {
                // Changes every row with this InventoryID; when no row exists yet, 0 rows are
                // affected and false is returned, so a row must be saved first.
                result = dbConn.Execute("update signatures set TenantName = ?,TenantSignature = ? where InventoryID = ? ", signatures.TenantName, signatures.TenantSignature, signatures.InventoryID);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;

        }

        public bool UpdateSignatureClerk(signatures signatures)
        {
            var result = 0;
            try
            {
                // AgentSignature is the signature column paired with ClerkName.
                result = dbConn.Execute("update signatures set  ClerkName = ?,AgentSignature = ? where InventoryID = ?",
                 signatures.ClerkName, signatures.AgentSignature, signatures.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool UpdateSignatureVeriFire(signatures signatures)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("update signatures set VerifierName = ?,VerifierSignature = ? where InventoryID = ?",
                 signatures.VerifierName, signatures.VerifierSignature, signatures.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public signatures GetSignatureByInvId(int InventoryId)
        {
            // Returns null when the inventory has no row; with several rows and no ORDER BY, the
            // row is whichever one SQLite yields first.
            return (dbConn.Query<signatures>(@"select * from [signatures] where InventoryID=?", InventoryId).FirstOrDefault());
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
