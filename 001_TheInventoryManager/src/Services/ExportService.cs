/*
 * Reads and rewrites the rows of one inventory across the local SQLite tables, all through the
 * shared App.dbConn connection. The Get methods each select by inventory id, except that the
 * inspection tables match on ReportID instead of InventoryID. UpdateInventoryId and
 * UpdateFixfloTableWithNewID repoint rows from an old id to a new one, and DeleteFixfloTable
 * removes the issue-draft rows of an id. The address update methods set completion and export
 * flags and stamp them with the current time as text. Many methods catch exceptions, write them to
 * FileManager.SaveLog and return false, null or an empty list instead of throwing.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class ExportService : IDisposable
    {
        /// <summary>
        /// Shared application connection that this class does not own; Dispose leaves it open.
        /// </summary>
        private SQLiteConnection dbConn;

        public ExportService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Returns the first address row for the inventory, or null when there is none; any further
        /// rows with the same id are ignored.
        /// </summary>
        public address GetAddressByInvId(int inventoryId)
        {
            return dbConn.Query<address>("select * from address where InventoryID = ? ", inventoryId).FirstOrDefault();
        }

        public propertyinfo GetPropInfoByInvId(int InventoryId)
        {
            return dbConn.Query<propertyinfo>("select * from [propertyinfo] where InventoryID=?", InventoryId).FirstOrDefault();
        }

        public List<invrooms> GetInvRoomsByInvId(int InventoryId)
        {
            return dbConn.Query<invrooms>("select * from [invrooms] where InventoryID = ?  ", InventoryId).ToList();
        }

        public List<invdata> GetInvDataByInvId(int InventoryId)
        {
            return dbConn.Query<invdata>("select * from [invdata] where InventoryID = ?", InventoryId).ToList();
        }

        /// <summary>
        /// Inspection headers store the inventory id in ReportID, so the inventory id is matched
        /// against that column.
        /// </summary>
        public List<InspectionItemHeader> GetInspItemHeaderByInvId(int InventoryId)
        {
            return dbConn.Query<InspectionItemHeader>("select * from [InspectionItemHeader] where ReportID = ?  ", InventoryId).ToList();
        }

        /// <summary>
        /// Inspection items are also keyed by ReportID rather than InventoryID.
        /// </summary>
        public List<InspectionItem> GetInspItemsByInvId(int InventoryId)
        {
            return dbConn.Query<InspectionItem>("select * from [InspectionItem] where ReportID = ?  ", InventoryId).ToList();
        }
        public List<socdata> GetSocDataByInvId(int InventoryId)
        {
            return dbConn.Query<socdata>("select * from [socdata] where InventoryID = ?  ", InventoryId).ToList();
        }
        public List<signatures> GetSignaturesByInvId(int InventoryId)
        {
            return dbConn.Query<signatures>("select * from [signatures] where InventoryID = ?  ", InventoryId).ToList();
        }

        public List<Actions> GetActionByInvId(int InventoryId)
        {
            return dbConn.Query<Actions>("select * from [Actions] where InventoryID = ?  ", InventoryId).ToList();
        }

        /// <summary>
        /// Returns only photos whose OriginCheckinId is null or 0. For example, rows with
        /// OriginCheckinId null, 0 and 12 give just the first two.
        /// </summary>
        public List<invphoto> GetInvPhotoByInvId(int InventoryId)
        {
            var invphotoitems = dbConn.Query<invphoto>("select * from [invphoto] where InventoryID = ?  ", InventoryId).ToList();
            // An empty result skips the filter and is returned as an empty list, not null.
            if (invphotoitems != null && invphotoitems.Count > 0)
            {
                invphotoitems = invphotoitems.Where(x => x.OriginCheckinId == null || x.OriginCheckinId == 0).ToList();
            }

            return invphotoitems;
        }

        /// <summary>
        /// Repoints each listed table from oldInvId to newInvId, one statement at a time with no
        /// surrounding transaction. If a statement throws, earlier tables are already moved, later
        /// ones keep the old id, and the method returns false. Example: 1 address row and 5 invdata
        /// rows gives 1 + 0 = 1, so true; 0 address rows but 5 invdata rows gives false.
        /// </summary>
        public bool UpdateInventoryId(int oldInvId, int newInvId)
        {
            // Only the address row count decides the result, so other tables with no
            // matching rows do not make this return false.
            int appRes = 0;
            int addrRes = 0;

            try
            {
                // Address moves first, and its count is held in addrRes because appRes is
                // overwritten by every later statement.
                addrRes = dbConn.Execute("update address set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update propertyinfo set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                // InvAdditionalQuestions is moved as well, though no getter in this class reads
                // it.
                appRes = dbConn.Execute("Update InvAdditionalQuestions Set InventoryID = ? where InventoryID = ? ", newInvId, oldInvId);

                appRes = dbConn.Execute("update invrooms set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update invdata set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                // The inspection tables carry the inventory id in ReportID, so those columns are
                // the ones repointed.
                appRes = dbConn.Execute("update InspectionItemHeader set ReportID = ? where ReportID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update InspectionItem set ReportId = ? where ReportId = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update socdata set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update signatures set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update Actions set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                appRes = dbConn.Execute("update invphoto set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);

                // Address was already moved at the start, so this second pass matches no rows
                // unless new rows appeared with the old id; its count is added to the first pass.
                appRes = addrRes + dbConn.Execute("update address set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, and the result is forced to false even
                // if some tables were already updated.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());

               _ =  ex.Message;
                appRes = 0;
            }

            return appRes > 0 ? true : false;
        }

        /// <summary>
        /// Moves issue drafts and their media to the new inventory id. Only InventoryID changes, so
        /// each media row's IssueDrafId link to its draft stays valid. Errors are logged and not
        /// rethrown, so the caller gets no sign of failure.
        /// </summary>
        public void UpdateFixfloTableWithNewID(int oldInvId, int newInvId)
        {
            try
            {
                dbConn.Execute("update IssueDraft set InventoryID = ? where InventoryID = ? "
                            , newInvId, oldInvId);

                dbConn.Execute("update IssueDraftMedia set InventoryID = ? where InventoryID = ? "
                                                , newInvId, oldInvId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
               
            }
        }

        /// <summary>
        /// Media rows are deleted before their drafts. If the second statement throws, the drafts
        /// remain while their media are already gone, and the caller is not told.
        /// </summary>
        public void DeleteFixfloTable(int oldInvId)
        {
            try
            {
                dbConn.Execute("Delete from IssueDraftMedia where InventoryId = ? "
                                                , oldInvId);

                dbConn.Execute("Delete from IssueDraft where InventoryId = ? "
                                                , oldInvId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
               
            }
        }

        /// <summary>
        /// Marks the inventory's address as both completed and exported and stamps both times with
        /// the current local time. The time is stored as yyyy-MM-dd HH:mm:ss.ffffff text, so the
        /// values sort in time order as strings. The two stamps are taken separately and can differ
        /// slightly. The method returns true only when at least one address row matched.
        /// </summary>
        public bool updateAddress(int inventoryId)
        {
            int appRes = 0;
            try
            {
                appRes = dbConn.Execute("update address set Completed = ?, CompletedDateTime = ?, Exported = ?, ExportedDateTime = ? where InventoryID = ? "
                                                    , true,
                                                    String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                                                    true,
                                                    String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                                                    inventoryId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());

                return false;
            }

            return appRes > 0 ? true : false;
        }

        /// <summary>
        /// Sets only the export flag and time; Completed and CompletedDateTime keep their values.
        /// </summary>
        public bool updateExportedAddress(int inventoryId)
        {
            int appRes = 0;
            try
            {
                appRes = dbConn.Execute("update address set Exported = ?, ExportedDateTime = ? where InventoryID = ? "
                                                    , true,
                                                    String.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                                                    inventoryId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());

                return false;
            }

            return appRes > 0 ? true : false;
        }

        /// <summary>
        /// Has no try/catch, so database errors reach the caller. The row must match both d_id and
        /// the inventory id, so a d_id belonging to another inventory is left alone.
        /// </summary>
        public void updateDatetimeAddedByInvId(int inventoryId, string dateTimeAdded, int d_id)
        {
              dbConn.Execute("update invdata set DateTimeAdded = ? where d_id=? and InventoryID = ? "
                                                        , dateTimeAdded, d_id, inventoryId);
        }

        /// <summary>
        /// Overwrites the six address fields with the object's values, including nulls. It has no
        /// try/catch and returns true if any row for the InventoryID was changed.
        /// </summary>
        public bool UpdateAddress(address address)
        {
            return dbConn.Execute("update address set "+"Addr1=?,"+"Addr2=?,"+"TownCity=?,"+"County=?,"+"Postcode=?,"+"TenantName=? where InventoryID=?",address.Addr1,address.Addr2,address.TownCity,address.County,address.Postcode,address.TenantName,address.InventoryID)>0;
        }

        #region
        public List<IssueDraft> GetAllIssueByInvId(int InventoryId)
        {
            return dbConn.Query<IssueDraft>("select * from [IssueDraft] where InventoryId = ?  ", InventoryId).ToList();
        }
        /// <summary>
        /// Selects media rows that match both the inventory and the draft id. On error it logs and
        /// returns an empty list, so an empty result can also mean failure.
        /// </summary>
        public List<IssueDraftMedia> GetAllIssuesDraftMediaByDraftId(int InventoryId, int issueDraftId)
        {
            try
            {
                return dbConn.Query<IssueDraftMedia>("Select * from [issueDraftMedia] Where InventoryID = ? and IssueDrafId=?", InventoryId, issueDraftId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                 _ = ex.Message;
                return new List<IssueDraftMedia>();
            }
        }

        #endregion

        /// <summary>
        /// Reads the itemPhoto blob of the photo with this id inside the given inventory; on error
        /// it logs and returns null.
        /// </summary>
        public byte[] GetMediaByInvPhotoId(int InventoryId, int invPhotoId)
        {
            try
            {
                return dbConn.ExecuteScalar<byte[]>("Select itemPhoto from [Invphoto] Where InventoryId=? and id=?", InventoryId, invPhotoId);
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                 _ = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Forces a full garbage collection and does not close the shared connection.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
