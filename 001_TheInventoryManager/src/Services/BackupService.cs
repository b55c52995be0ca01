/*
 * Reads, empties and refills ten tables through the SQLite connection held in App.dbConn. The GET
 * methods return a whole table each, and nine of the tables also have an unfiltered delete and a
 * Save method that inserts one row from the given object. Emptying a table and then saving rows
 * into it replaces its contents, so the delete must run before the saves for that table, or it
 * removes the new rows too. Deletes and saves log exceptions through FileManager.SaveLog and
 * return false; the getters let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

using System.Threading.Tasks;
using TheInventoryManager.Utility;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Services
{
   public class BackupService:IDisposable
    {
        /// <summary>
        /// Assigned from App.dbConn in the constructor; this class never opens or closes it.
        /// </summary>
        SQLiteConnection dbConn;
        public BackupService()
        {
            dbConn = App.dbConn;
        }

        #region #### GET Services  #####

        public List<colour> GetAllColour()
        {
            // Query maps columns onto the type's properties by name; an empty table gives an empty
            // list.
            return dbConn.Query<colour>("select * from [colour] ").ToList();
        }

        public List<conditions> GetAllConditions()
        {
            return dbConn.Query<conditions>("select * from [conditions] ").ToList();
        }

        public List<BasicDictionary> GetAllBasicDictionary()
        {
            return dbConn.Query<BasicDictionary>("select * from [BasicDictionary] ").ToList();
        }

        public List<extent> GetAllExtent()
        {
            return dbConn.Query<extent>("select * from [extent] ").ToList();
        }

        public List<notes> GetAllNotes()
        {
            return dbConn.Query<notes>("select * from [notes] ").ToList();
        }

        public List<socitems> GetAllSOCItems()
        {
            return dbConn.Query<socitems>("select * from [socitems] ").ToList();
        }

      public List<sectionitems> GetAllsectionItems()
        {
            // SQLite table names ignore case, so [SectionItems] refers to the same table
            // regardless of how the type is spelled.
            return dbConn.Query<sectionitems>("select * from [SectionItems] ").ToList();
        }

        public List<InspectionItemDictionary> GetAllInspectionItemDictionary()
        {
            return dbConn.Query<InspectionItemDictionary>("select * from [InspectionItemDictionary]").ToList();
        }

        public List<InspectionNotesDictionary> GetAllInspectionNotesDictionary()
        {
            return dbConn.Query<InspectionNotesDictionary>("select * from [InspectionNotesDictionary]").ToList();
        }

        public List<InspectionTypeDictionary> GetAllInspectionTypeDictionary()
        {
            // This table is only read here; this class never deletes or inserts its rows.
            return dbConn.Query<InspectionTypeDictionary>("select * from [InspectionTypeDictionary]").ToList();
        }

        #endregion

        #region  ####  Delete ###

        /// <summary>
        /// Declared async without an await, so the delete runs synchronously during the call and
        /// the returned Task is already complete.
        /// </summary>
        public async Task<bool> deleteAllBasicDictionary()
        {
            try
            {
                // Execute returns the number of rows removed, so a table that was already empty
                // gives false just as a failure does.
                return dbConn.Execute("delete from [BasicDictionary]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public bool deleteAllColour()
        {
            try
            {
                // No WHERE clause: the whole table is emptied in one statement, and a later
                // GetAllColour returns an empty list.
                return dbConn.Execute("delete from [colour]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }
        public bool deleteAllConditions()
        {
            try
            {
                // Like the other deletes, false means either an empty table or a logged exception.
                return dbConn.Execute("delete from [conditions]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public bool deleteAllExtents()
        {
            try
            {
                return dbConn.Execute("delete from [extent]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public bool deleteAllNotes()
        {
            try
            {
                // Every note row is removed; nothing in this class restores them except SaveNotes,
                // one row per call.
                return dbConn.Execute("delete from [notes]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public bool deleteAllSectionItems()
        {
            try
            {
                return dbConn.Execute("delete from [SectionItems]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }
        public bool deleteAllSOCItems()
        {
            try
            {
                return dbConn.Execute("delete from [socitems]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        #endregion

        #region  ##### Save  ####

        /// <summary>
        /// Runs synchronously despite async; the returned Task carries the insert's success.
        /// </summary>
        public async Task<bool> SaveBasicDictionary(BasicDictionary basicDictionary)
        {
            int result = 0;
            try
            {
                // Only DictionaryType and DictionaryText are written, bound by position; any other
                // property of the object is ignored.
                result = dbConn.Execute("insert into BasicDictionary (DictionaryType,DictionaryText) values (?,?)", basicDictionary.DictionaryType,basicDictionary.DictionaryText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveColour(colour colour)
        {
            int result = 0;
            try
            {
                // A duplicate colour is inserted again unless the table's own constraints reject
                // it, in which case the exception is logged and false is returned.
                result = dbConn.Execute("insert into colour (Colour) values (?)", colour.Colour);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveConditions(conditions conditions)
        {
            int result = 0;
            try
            {
                // Writes one Condition value per call; restoring a list takes one call per
                // element.
                result = dbConn.Execute("insert into conditions (Condition) values (?)", conditions.Condition);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveExtent(extent extent)
        {
            int result = 0;
            try
            {
                // Writes only the Extent column of the given object.
                result = dbConn.Execute("insert into extent (Extent) values (?)", extent.Extent);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveNotes(notes notes)
        {
            int result = 0;
            try
            {
                // Writes only NoteText; a null text binds as NULL.
                result = dbConn.Execute("insert into notes (NoteText) values (?)", notes.NoteText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveSectionItem(sectionitems sectionItem)
        {
            int result = 0;
            try
            {
                // Values go in the order ItemName, RoomName, SectionName, TypeName, matching the
                // column list, since each ? binds by position.
                result = dbConn.Execute("insert into SectionItems (ItemName,RoomName,SectionName,TypeName) values (?,?,?,?)",
                    sectionItem.ItemName, sectionItem.RoomName, sectionItem.SectionName, sectionItem.TypeName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public async Task<bool> SaveSOCItems(socitems sOCItems)
        {
            int result = 0;
            try
            {
                // The properties SOCitem and SOCtype differ in case from the columns, but binding
                // is positional, so only their order matters.
                result = dbConn.Execute(@"insert into socitems (SOCItem,SOCType) values (?,?)", sOCItems.SOCitem, sOCItems.SOCtype);
               
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public bool deleteAllInspItemDict()
        {
            try
            {
                // Empties InspectionItemDictionary, which SaveInspItemDict then refills one row at
                // a time.
                return dbConn.Execute("delete from [InspectionItemDictionary]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public async Task<bool> SaveInspItemDict(InspectionItemDictionary inspectionItemDictionary)
        {
            int result = 0;
            try
            {
                // InspectionCategoryID fills the column written InspectionCategoryId; SQLite
                // column names ignore case, so both spellings name the same column.
                result = dbConn.Execute(@"insert into InspectionItemDictionary (InspectionCategoryId,ItemName,SubText) values (?,?,?)",
                    inspectionItemDictionary.InspectionCategoryID, inspectionItemDictionary.ItemName, inspectionItemDictionary.SubText);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        public bool deleteAllInspNoteDict()
        {
            try
            {
                // False means either an already empty table or a logged exception.
                return dbConn.Execute("delete from [InspectionNotesDictionary]") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return false;
        }

        public async Task<bool> SaveInspNoteDict(InspectionNotesDictionary inspectionNotesDictionary)
        {
            int result = 0;
            try
            {
                // Two values bound in order: the category id, then the note text.
                result = dbConn.Execute(@"insert into InspectionNotesDictionary (InspectionCategoryId,InspectionNote) values (?,?)",
                    inspectionNotesDictionary.InspectionCategoryID, inspectionNotesDictionary.InspectionNote);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string message = ex.Message;
            }
            return result > 0;
        }

        #endregion
        public void Dispose()
        {
            // Forces a full blocking garbage collection; the shared connection stays open for
            // other services.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
