/*
 * Stores issue drafts, and the photo media attached to them, in local SQLite tables through the
 * shared App.dbConn connection. Each draft belongs to an inventory and an item. Each media row
 * points to a draft through IssueDrafId and to an invphoto row through InvPhotoId, and
 * GetAllIssuesDraftMediaByItemId follows that chain from an item back to its photos.
 * InsertIssueDraft returns the new draft's id by reading the largest Id for that inventory after
 * the insert. Every query method logs exceptions through FileManager.SaveLog and returns 0, false,
 * an empty list or a default object instead of throwing.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class IssueDraftService : IDisposable
    {
        private SQLiteConnection dbConn;

        public IssueDraftService()
        {
            dbConn = App.dbConn;
        }

        #region IssueDraft
        /// <summary>
        /// Returns an empty list both when the inventory has no drafts and when the query fails.
        /// </summary>
        public List<IssueDraft> GetAllIssuesByInventoryId(int InventoryId)
        {
            var issueDraftList = new List<IssueDraft>();
            try
            {
                issueDraftList = dbConn.Query<IssueDraft>("Select * from [IssueDraft] Where InventoryID = ?", InventoryId).ToList();
                return issueDraftList;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return issueDraftList;
            }
        }

        /// <summary>
        /// Returns the Id of the matching draft, which equals issueDraftId when the draft exists.
        /// With no match, FirstOrDefault gives null and reading .Id throws, which the catch turns
        /// into 0.
        /// </summary>
        public int GetIssueDraftById(int InventoryId, int issueDraftId)
        {
            try
            {
                return dbConn.Query<IssueDraft>("Select * from [IssueDraft] Where InventoryID = ? and Id=?", InventoryId, issueDraftId).FirstOrDefault().Id;
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return 0;
            }
        }

        public int InsertIssueDraft(IssueDraft issueDraft)
        {
            int issueDrafId = 0;
            try
            {
                dbConn.Execute("insert into IssueDraft (InventoryId,Title,IssueTitle,FaultNotes,ItemId) values (?,?,?,?,?)",
                                                                           issueDraft.InventoryId,
                                                                           issueDraft.Title,
                                                                           issueDraft.IssueTitle,
                                                                           issueDraft.FaultNotes,
                                                                           issueDraft.ItemId);

                // The new id is taken as the largest Id for this inventory. That is correct only
                // while ids increase and no other draft for the same inventory is inserted between
                // the two statements. ifnull yields 0 when no row is found, and on error the id
                // stays 0.
                issueDrafId = App.dbConn.ExecuteScalar<int>("SELECT ifnull(MAX(Id), 0 ) FROM [IssueDraft] WHERE InventoryId = ?", issueDraft.InventoryId);


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
            }

            return issueDrafId;
        }

        /// <summary>
        /// Changes only IssueTitle and FaultNotes on the draft with issueDraft.Id. It returns 0 in
        /// every case, whether the update matched, matched nothing or failed.
        /// </summary>
        public int UpdateIssueDraft(IssueDraft issueDraft)
        {
            int issueDrafId = 0;
            try
            {
                dbConn.Execute("update [IssueDraft] set IssueTitle=?,FaultNotes=?  where Id = ? ",
                                                                           issueDraft.IssueTitle,
                                                                           issueDraft.FaultNotes,
                                                                           issueDraft.Id);



            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
            }

            return issueDrafId;
        }



        #endregion

        #region IssueDraftMedia
        /// <summary>
        /// Counts the media rows of one draft within the inventory; it returns 0 both for none and
        /// on error.
        /// </summary>
        public int GetItemCountByInvData(int InventoryId, int issueId)
        {
            try
            {
                return dbConn.ExecuteScalar<int>("select Count(*) from[IssueDraftMedia] where InventoryId=? and IssueDrafId=? ", InventoryId, issueId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns true when the media row was inserted. InvPhotoId links the row to the invphoto
        /// record it came from.
        /// </summary>
        public bool InsertIssueDraftMedia(IssueDraftMedia issueDraftMedia)
        {
            try
            {
                return dbConn.Execute("insert into IssueDraftMedia (InventoryId,IssueDrafId,EncodedByte,InvPhotoId) " +
                                                             "values (?,?,?,?)",
                                                    issueDraftMedia.InventoryId,
                                                    issueDraftMedia.IssueDrafId,
                                                    issueDraftMedia.EncodedByte,
                                                    issueDraftMedia.InvPhotoId) > 0;

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return false;
            }
        }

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

        /// <summary>
        /// Returns the photos linked to the drafts of the given item in this inventory.
        /// </summary>
        public List<invphoto> GetAllIssuesDraftMediaByItemId(int InventoryId, int itemId)
        {
            // Walks from item to drafts to media to photos. Because IN matches each photo row
            // once, a photo linked from several drafts appears only once.
            try
            {
                // The inventory id is passed three times because the outer and both inner queries
                // filter on it.
                return dbConn.Query<invphoto>("Select * from [InvPhoto] where InventoryId=? and Id in (Select InvPhotoId from [IssueDraftMedia] where InventoryID=? and IssueDrafId in (Select Id from [IssueDraft] where InventoryId=? and ItemId=?))", InventoryId, InventoryId, InventoryId, itemId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return new List<invphoto>();
            }

        }

        /// <summary>
        /// The argument is a draft id, not a media id, so every media row of that draft is removed.
        /// Returns false when the draft had no media.
        /// </summary>
        public bool DeleteDraftMediaById(int drafId)
        {
            try
            {
                return dbConn.Execute("Delete from [IssueDraftMedia] where IssueDrafId = ? ", drafId) > 0 ? true : false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes only the draft row; its media rows stay unless DeleteDraftMediaById is also
        /// called.
        /// </summary>
        public bool DeleteIssueDraft(int id)
        {
            try
            {
                return dbConn.Execute("delete from [IssueDraft] where Id = ? ", id) > 0 ? true : false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the first draft for the item, or null when there is none. If the query throws,
        /// it returns the empty IssueDraft created before the query, so an error and no match give
        /// different results.
        /// </summary>
        public IssueDraft GetIssueByItemId(int InventoryId, int ItemId)
        {
            var issueDraft = new IssueDraft();
            try
            {
                issueDraft = dbConn.Query<IssueDraft>("Select * from [IssueDraft] Where InventoryId = ? and ItemId = ?", InventoryId, ItemId).FirstOrDefault();
                return issueDraft;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                _ = ex.Message;
                return issueDraft;
            }
        }
        #endregion

        /// <summary>
        /// Forces a full garbage collection and leaves the shared connection open.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
