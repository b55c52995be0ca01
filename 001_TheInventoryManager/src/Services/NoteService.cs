/*
 * Keeps a list of reusable note texts in the notes table through the shared App.dbConn connection.
 * Inserting does not check for duplicates, so isExistNote is used to check first. Errors are
 * logged and turned into null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class NoteService : IDisposable
    {
        private SQLiteConnection dbConn;
        public NoteService()
        {
            dbConn = App.dbConn;
        }

        public List<notes> GetAllNotesName()
        {
            try
            {
                // The GROUP BY leaves one row per distinct NoteText, and the sort then happens in
                // memory with the default string comparer.
                return dbConn.Query<notes>("select * from [notes] Group by NoteText").OrderBy(x => x.NoteText).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return null;
            }
        }

        public bool SaveCommentsNote(notes notes)
        {
            int success_Save = 0;
            try
            {
                // Inserts even if the same text is already stored.
                success_Save = dbConn.Execute("insert into notes (NoteText) values (?)", notes.NoteText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
            }

            return success_Save > 0;
        }

        public bool isExistNote(string NoteText)
        {
            try
            {
                // Matches the text exactly; an exception also gives false, so a failed query reads
                // as "not present".
                return dbConn.Query<notes>("select * from [notes] where NoteText = ? ", NoteText).Count() > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string exLog = ex.Message;
                return false;
            }
        }

        public void Dispose()
        {
            // Does not close the shared connection; it only forces a full collection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
