/*
 * Wraps the app-wide SQLite connection with insert, read, update, delete and existence-check calls
 * for the lookup tables the app edits: colours, conditions, extents, notes, SOC items, section
 * items, rooms, basic dictionary entries, and inspection item and note dictionaries. Each method
 * sends one parameterised SQL statement through the same connection, which the constructor takes
 * from App, so every instance shares that connection and whatever state it holds. Most methods
 * catch any exception, write it to the log file and then return false or null, so a caller sees a
 * database error the same way as an empty or unmatched result. The inserts do not check for
 * duplicates; the isExist methods count matching rows and can be called before the matching Save
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Services
{
    /// <summary>
    /// Implements IDisposable, but Dispose only forces a garbage collection. The connection is
    /// owned by App and is neither opened nor closed here, so wrapping the service in a using block
    /// leaves the database open for other callers.
    /// </summary>
    public class DictionaryService : IDisposable
    {
        /// <summary>
        /// Holds a reference to the shared App.dbConn taken at construction. If App.dbConn is
        /// replaced later, an existing service keeps using the connection it captured.
        /// </summary>
        SQLite.SQLiteConnection dbConn;
        public DictionaryService()
        {
            // Copies the reference rather than opening a connection, so App.dbConn must already be
            // set before a service is built. If it is null, every call throws; most methods log
            // that and return false or null.
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Inserts one note under a category and leaves the ID column to the table's default. The
        /// same text can be saved twice; GetInspNoteDict or isExistInspNoteDictionary can be called
        /// first to see whether it is already stored.
        /// </summary>
        public bool SaveInspNoteDisc(InspectionNotesDictionary inspectionNotesDictionary)
        {
            // Stays 0 when Execute throws, so the failure path falls through to the final
            // comparison and returns false.
            var result = 0;
            try
            {
                // The concatenation puts the values keyword straight after the closing bracket of
                // the column list, which SQLite still parses. The two arguments bind in order to
                // the two ? markers, so they are passed as values and never spliced into the SQL
                // text.
                result = dbConn.Execute("insert into InspectionNotesDictionary (InspectionCategoryID,InspectionNote)" + "values (?,?)", inspectionNotesDictionary.InspectionCategoryID, inspectionNotesDictionary.InspectionNote);
            }
            catch (Exception ex)
            {
                // Logs the full exception text, stack trace included, with a leading newline so
                // each entry starts on its own line. The exception is then swallowed and not
                // rethrown.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            // Execute returns the number of rows changed. One inserted note gives 1 and so true;
            // an exception leaves result at 0 and gives false.
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Returns the first row that matches both the category and the exact note text, or null
        /// when none does. Unlike the other methods this one has no try/catch, so a database error
        /// reaches the caller as an exception.
        /// </summary>
        public InspectionNotesDictionary GetInspNoteDict(int categoryId, string Note)
        {
            return dbConn.Query<InspectionNotesDictionary>("select * from [InspectionNotesDictionary] where InspectionCategoryID=? and InspectionNote=? ", categoryId, Note).FirstOrDefault();
        }

        /// <summary>
        /// Adds one colour name without checking for an existing one. It returns true for one
        /// inserted row and false after a logged exception.
        /// </summary>
        public bool SaveColour(colour colour)
        {
            // Left at 0 if the insert throws, which turns the result into false below.
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into colour (Colour) values (?)", colour.Colour);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Adds one condition text with the same insert, log and return pattern as SaveColour.
        /// </summary>
        public bool SaveCondition(conditions conditions)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into conditions (Condition) values (?)", conditions.Condition);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Stores a single row keyed by the four names Item, Room, Type and Section.
        /// isExistSectionitems checks the same four columns, so calling it first keeps a
        /// combination from being stored twice.
        /// </summary>
        public bool SaveSectionItems(sectionitems sectionItem)
        {
            var result = 0;
            try
            {
                // Arguments are bound in the same order as the column list: item, room, type,
                // section. Swapping two of them would store the names in the wrong columns without
                // any error.
                result = dbConn.Execute("insert into sectionitems (ItemName,RoomName,TypeName,SectionName) values (?,?,?,?)", sectionItem.ItemName, sectionItem.RoomName, sectionItem.TypeName, sectionItem.SectionName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Counts rows that match all four names exactly, so the same item under a different
        /// RoomName counts as absent. Errors are logged and come back as false, which a caller
        /// cannot tell apart from "not found".
        /// </summary>
        public bool isExistSectionitems(string sectionName, string roomName, string typeName, string itemName)
        {
            try
            {
                var result = dbConn.Query<sectionitems>("select * from [sectionitems] where SectionName = ? and  RoomName = ? and TypeName = ? and ItemName= ?", sectionName, roomName, typeName, itemName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one extent text with the same statement and return rules as SaveExtent further
        /// down.
        /// </summary>
        public bool SaveExtend(extent extent)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into extent (Extent) values (?)", extent.Extent);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Checks sectionitems with the same four-name condition as isExistSectionitems. Only the
        /// row count is used, so the row type that the query maps to has no effect on the answer.
        /// </summary>
        public bool isExistItem(string sectionName, string roomName, string typeName, string itemName)
        {
            try
            {
                var result = dbConn.Query<colour>("select * from [sectionitems] where SectionName = ? and RoomName = ? and TypeName = ? and ItemName = ? ", sectionName, roomName, typeName, itemName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Tests for an exact match on the stored colour text. A value that differs by trailing
        /// spaces, for example, counts as a new colour.
        /// </summary>
        public bool isExistColour(string colorName)
        {
            try
            {
                var result = dbConn.Query<colour>("select * from [colour] where Colour = ? ", colorName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Exact-text check on conditions. It returns false both for no match and for a logged
        /// error.
        /// </summary>
        public bool isExistCondition(string conditionName)
        {
            try
            {
                var result = dbConn.Query<conditions>("select * from [conditions] where Condition=?", conditionName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Compares the argument with the SOCitem column of socitems, whatever the parameter name
        /// says. It gives the same answer as isExistSocitems.
        /// </summary>
        public bool isSocItems(string conditionName)
        {
            try
            {
                var result = dbConn.Query<socitems>("select * from [socitems] where SOCitem=? ", conditionName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Exact-text check on the extent table. Errors are logged and reported as false.
        /// </summary>
        public bool isExistExtent(string extentName)
        {
            try
            {
                var result = dbConn.Query<extent>("select * from [extent] where Extent = ? ", extentName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks in the notes table, which the Comment methods below also use, for an exact
        /// NoteText match.
        /// </summary>
        public bool isExistComments(string noteText)
        {
            try
            {
                var result = dbConn.Query<notes>("select * from [notes] where NoteText = ? ", noteText).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Both the text and the dictionary type must match, so the same text stored under type 1
        /// does not count as existing for type 2.
        /// </summary>
        public bool isExistBasicDictionary(string dictionaryText, int dictionaryType)
        {
            try
            {
                var result = dbConn.Query<BasicDictionary>("select * from [BasicDictionary] where DictionaryText = ? and DictionaryType=? ", dictionaryText, dictionaryType).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Matches ItemName in every inspection category. An item stored under one category counts
        /// as existing for all of them.
        /// </summary>
        public bool isExistInspDictionary(string itemName)
        {
            try
            {
                var result = dbConn.Query<InspectionItemDictionary>("select * from [InspectionItemDictionary] where ItemName = ? ", itemName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Matches the note text in every category, unlike GetInspNoteDict, which also filters by
        /// category.
        /// </summary>
        public bool isExistInspNoteDictionary(string itemName)
        {
            try
            {
                var result = dbConn.Query<InspectionNotesDictionary>("select * from [InspectionNotesDictionary] where InspectionNote = ? ", itemName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Matches only the item and type names. The same item and type under another room or
        /// section still counts as existing, which is broader than isExistSectionitems.
        /// </summary>
        public bool isExistSectionItems(string itemName, string typeName)
        {
            try
            {
                var result = dbConn.Query<sectionitems>("select * from [sectionitems] where ItemName = ? and TypeName=? ", itemName, typeName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns every colour in the order SQLite yields the rows, or null after a logged error.
        /// Callers therefore have to handle null as well as an empty list.
        /// </summary>
        public List<colour> GetAllColours()
        {
            try
            {
                // The missing spaces around "from" and the bracketed name still parse in SQLite.
                return dbConn.Query<colour>("select* from[colour]").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns every condition, unsorted, or null on error.
        /// </summary>
        public List<conditions> GetAllConditions()
        {
            try
            {
                return dbConn.Query<conditions>("select* from[conditions]").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up a colour by c_id. It returns null both when no row has that id and when the
        /// query fails.
        /// </summary>
        public colour GetColorById(int Id)
        {
            try
            {
                return dbConn.Query<colour>("select * from [colour] where c_id = ? ", Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up a condition by its c_id, with the same null-on-miss-or-error rule.
        /// </summary>
        public conditions GetConditionById(int Id)
        {
            try
            {
                return dbConn.Query<conditions>("select * from [conditions] where c_id = ? ", Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Rewrites only the Colour text, using c_id to pick the row. An id that matches no row
        /// changes 0 rows, so the method returns false without any exception.
        /// </summary>
        public bool updateColor(colour colour)
        {
            try
            {
                return dbConn.Execute("update [colour] set Colour = ?  where c_id = ? ", colour.Colour, colour.c_id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes by c_id. It returns true only when a row was actually removed, so deleting an id
        /// that is already gone gives false.
        /// </summary>
        public bool deleteColor(int id)
        {
            try
            {
                return dbConn.Execute("delete from [colour] where c_id = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Changes only the Condition text of the row chosen by c_id. The result is true when at
        /// least one row changed.
        /// </summary>
        public bool updateConditions(conditions conditions)
        {
            try
            {
                return dbConn.Execute("update [conditions] set Condition=?  where c_id = ? ", conditions.Condition, conditions.c_id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes the condition with that c_id. A missing id or a logged error both give false.
        /// </summary>
        public bool deleteCondition(int id)
        {
            try
            {
                return dbConn.Execute("delete from [conditions] where c_id = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the SOC items of one type, or null on error. SQLite column names ignore case, so
        /// SocType here and SOCType in GetSocItemsById name the same column.
        /// </summary>
        public List<socitems> GetAllSocItemsByType(int socType)
        {
            try
            {
                return dbConn.Query<socitems>("select* from[socitems] where SocType = ?", socType).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Both the id and the type must match, so a valid id passed with another type returns
        /// null. The type is passed as a string here, while GetAllSocItemsByType takes an int.
        /// </summary>
        public socitems GetSocItemsById(int Id, string socType)
        {
            try
            {
                return dbConn.Query<socitems>("select * from [socitems] where SOCitemID = ? and  SOCType= ? ", Id, socType).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Uses the table name SOCItems. SQLite table names ignore case, so this is the same
        /// socitems table the other methods query.
        /// </summary>
        public bool SavesocItems(socitems sOCItems)
        {
            var result = 0;
            try
            {
                // Binds the item text and its type in column order. No existence check is made, so
                // isExistSocitems can be called first to avoid repeats.
                result = dbConn.Execute("insert into SOCItems (SOCitem,SOCType) values (?,?)", sOCItems.SOCitem, sOCItems.SOCtype);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Changes only the SOCitem text. The row keeps its SOCType, so an item cannot be moved to
        /// another type through this method.
        /// </summary>
        public bool updateSocItems(socitems sOCItems)
        {
            try
            {
                return dbConn.Execute("update [SOCItems] set SOCitem = ? where SOCitemID = ? ", sOCItems.SOCitem, sOCItems.SOCitemID) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes by SOCitemID. It returns true only if a row was removed.
        /// </summary>
        public bool deletesocItems(int id)
        {
            try
            {
                return dbConn.Execute("delete from [socitems] where SOCitemID = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes one section item row by its s_id, whatever its room, section or type.
        /// </summary>
        public bool deleteSectionitems(int id)
        {
            try
            {
                return dbConn.Execute("delete from [sectionitems] where s_id = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks in the socdata table, not socitems, for an exact SOCitem match.
        /// </summary>
        public bool isExistSocdata(string sOCitem)
        {
            try
            {
                return dbConn.Query<socdata>("Select * from [socdata] where SOCitem = ? ", sOCitem).Count() > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Exact-text check against socitems. It returns the same answer as isSocItems.
        /// </summary>
        public bool isExistSocitems(string sOCitem)
        {
            try
            {
                return dbConn.Query<socitems>("Select * from [socitems] where SOCitem = ? ", sOCitem).Count() > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the rooms sorted by RoomName in SQL, or null after a logged error.
        /// </summary>
        public List<rooms> GetAllRooms()
        {
            try
            {
                return dbConn.Query<rooms>("select * from [rooms] Order By RoomName").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns one row per distinct SectionName for a room, sorted by section name in memory
        /// after the query runs.
        /// </summary>
        public List<sectionitems> GetSectionsByRoomName(string roomName)
        {
            try
            {
                // The comparison with "All Rooms" is exact. Any other spelling is bound as an
                // ordinary room name and goes to the second query.
                if (roomName == "All Rooms")
                {
                    // Instead of binding the argument, this query takes rows whose RoomName is one
                    // of the literal values '1' through '5'. GROUP BY with SELECT * returns one
                    // row per SectionName, and the other columns of that row come from one member
                    // of the group, so only SectionName is dependable.
                    return dbConn.Query<sectionitems>("SELECT * FROM sectionitems WHERE RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5' Group By SectionName").OrderBy(x => x.SectionName).ToList();
                }
                else
                {
                    // Uses the same grouping for a single room. For example, rows with SectionName
                    // B, A, B collapse to two rows, B and A, which the OrderBy returns as A then
                    // B.
                    return dbConn.Query<sectionitems>("SELECT * FROM sectionitems WHERE RoomName = ? Group By SectionName", roomName).OrderBy(x => x.SectionName).ToList();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns one row per distinct TypeName within a room and section. It picks one of three
        /// queries based on the room and section names.
        /// </summary>
        public List<sectionitems> GetTypeBySectionName(string roomName, string sectionName)
        {
            try
            {
                if (roomName == "All Rooms")
                {
                    // Every row here has the same SectionName, and LINQ OrderBy is stable. The
                    // rows therefore stay in the order SQLite returns the TypeName groups.
                    return dbConn.Query<sectionitems>("SELECT * FROM [sectionitems] WHERE (RoomName = '1' OR RoomName = '2' OR RoomName = '3' OR RoomName = '4' OR RoomName = '5') AND sectionName=? Group By TypeName", sectionName).OrderBy(x => x.SectionName).ToList();
                }
                else if (sectionName != "Front of Property" && sectionName != "Rear of Property" && sectionName != "General")
                {
                    // This branch runs for a named room when the section is none of the three
                    // names in the condition above. It keeps every TypeName; a section named Hall
                    // would come here, for example.
                    return dbConn.Query<sectionitems>("select* from[sectionitems] where RoomName = ? and SectionName = ? Group By TypeName", roomName, sectionName).OrderBy(x => x.TypeName).ToList();
                }

                else
                {
                    // For Front of Property, Rear of Property and General, the type named General
                    // is left out. Types General, Doors and Windows, for example, come back as
                    // Doors and Windows. The table is spelled sectionItems here, which SQLite
                    // resolves to sectionitems because table names ignore case.
                    return dbConn.Query<sectionitems>("select * from [sectionItems] where RoomName = ? and SectionName = ? and TypeName != 'General' Group By TypeName", roomName, sectionName).OrderBy(x => x.TypeName).ToList();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns full item rows for a room, section and type, sorted by ItemName in SQL. This is
        /// the only one of the three sectionitems lookups without GROUP BY, so duplicate item rows
        /// all come back.
        /// </summary>
        public List<sectionitems> GetAllItems(string roomName, string sectionName, string typeName)
        {
            try
            {
                if (roomName == "All Rooms")
                {
                    // notnull is SQLite's postfix form of IS NOT NULL. Together with != '', it
                    // drops rows whose ItemName is NULL or empty, so those rows never appear in
                    // the item list.
                    return dbConn.Query<sectionitems>("select* from [sectionitems] where (RoomName = '1' or RoomName = '2' or RoomName = '3' or RoomName = '4' or RoomName = '5') and SectionName = ? and TypeName = ? and ItemName notnull and ItemName != '' order by ItemName", sectionName, typeName).ToList();
                }
                else
                {
                    // The room is bound as a parameter here, so it must match RoomName exactly.
                    return dbConn.Query<sectionitems>("select * from [sectionitems] where RoomName = ? and SectionName = ? and TypeName = ?  and ItemName notnull and ItemName != '' Order By ItemName", roomName, sectionName, typeName).ToList();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Renames only ItemName for the row with that s_id. Room, section and type stay unchanged,
        /// so this method cannot move a row to another room, section or type.
        /// </summary>
        public bool updateSectionItems(sectionitems sectionItems)
        {
            try
            {
                return dbConn.Execute("update [sectionitems] set ItemName = ? where s_id = ? ", sectionItems.ItemName, sectionItems.s_id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads one section item by s_id. It returns null when no row has that id or the query
        /// fails.
        /// </summary>
        public sectionitems GetSectionItemsById(int Id)
        {
            try
            {
                return dbConn.Query<sectionitems>("select * from [sectionitems] where s_id = ? ", Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns all extents sorted by their text in SQL, or null on error.
        /// </summary>
        public List<extent> GetAllExtents()
        {
            try
            {
                return dbConn.Query<extent>("select * from [extent] Order By Extent").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up an extent by e_id, returning null on a miss or an error.
        /// </summary>
        public extent GetExtentById(int Id)
        {
            try
            {
                return dbConn.Query<extent>("select * from [extent] where e_id = ? ", Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Changes the Extent text of the row chosen by e_id. It is true only when a row changed.
        /// </summary>
        public bool updateExtent(extent extent)
        {
            try
            {
                return dbConn.Execute("update [extent] set Extent=?  where e_id = ? ", extent.Extent, extent.e_id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one extent text. Execute reports 1 changed row on success, which gives true; a
        /// logged exception gives false.
        /// </summary>
        public bool SaveExtent(extent extent)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into extent (Extent) values (?)", extent.Extent);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Deletes by e_id and reports whether any row was removed.
        /// </summary>
        public bool deleteExtent(int id)
        {
            try
            {
                return dbConn.Execute("delete from [extent] where e_id = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the notes table, here called comments, sorted by NoteText. It returns null on
        /// error.
        /// </summary>
        public List<notes> GetAllComments()
        {
            try
            {
                return dbConn.Query<notes>("select * from [notes] Order By NoteText").ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up a note by NoteID, returning null on a miss or an error.
        /// </summary>
        public notes GetCommentById(int Id)
        {
            try
            {
                return dbConn.Query<notes>("select * from [notes] where NoteID = ? ", Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Replaces NoteText for the row with that NoteID. It is true only when a row changed.
        /// </summary>
        public bool updateComment(notes notes)
        {
            try
            {
                return dbConn.Execute("update [notes] set NoteText=?  where NoteID = ? ", notes.NoteText, notes.NoteID) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one note text without a duplicate check. isExistNote or isExistComments can be
        /// called first.
        /// </summary>
        public bool SaveComment(notes notes)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into notes (NoteText) values (?)", notes.NoteText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Deletes a note by NoteID. It returns false when the id is absent or an error was logged.
        /// </summary>
        public bool deleteComment(int id)
        {
            try
            {
                return dbConn.Execute("delete from [notes] where NoteID = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs the same check as isExistComments: an exact NoteText match in notes.
        /// </summary>
        public bool isExistNote(string noteText)
        {
            try
            {
                return dbConn.Query<notes>("Select * from [notes] where NoteText = ? ", noteText).Count() > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// DictionaryType splits one table into separate lists. GROUP BY DictionaryText returns one
        /// row per text, so two type 1 entries reading Good come back once, carrying the id of one
        /// of them.
        /// </summary>
        public List<BasicDictionary> GetAllBasicDictionary(int type)
        {
            try
            {
                return dbConn.Query<BasicDictionary>("select * from [BasicDictionary] where DictionaryType = ? Group By DictionaryText", type).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Both the id and the type must match, so an id that belongs to another type gives null.
        /// </summary>
        public BasicDictionary GetBasicDiscById(int Id, int type)
        {
            try
            {
                return dbConn.Query<BasicDictionary>("select * from [BasicDictionary] where BasicDictionaryID = ? and DictionaryType = ? ", Id, type).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Changes only DictionaryText. The entry keeps its DictionaryType.
        /// </summary>
        public bool updateBasicDict(BasicDictionary basicDictionary)
        {
            try
            {
                return dbConn.Execute("update [BasicDictionary] set DictionaryText=?  where BasicDictionaryID = ? ", basicDictionary.DictionaryText, basicDictionary.BasicDictionaryID) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts the text together with its type, so the type decides which list returned by
        /// GetAllBasicDictionary the entry joins.
        /// </summary>
        public bool SaveBasicDisc(BasicDictionary basicDictionary)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into BasicDictionary (DictionaryText,DictionaryType) values (?,?)", basicDictionary.DictionaryText, basicDictionary.DictionaryType);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Deletes by BasicDictionaryID whatever the type. It returns true only when a row was
        /// removed.
        /// </summary>
        public bool deleteBasicDict(int id)
        {
            try
            {
                return dbConn.Execute("delete from [BasicDictionary] where BasicDictionaryID = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a category's items sorted by ItemName, or null on error.
        /// </summary>
        public List<InspectionItemDictionary> GetAllInspItemsByCategoryId(int categoryId)
        {
            try
            {
                return dbConn.Query<InspectionItemDictionary>("select * from [InspectionItemDictionary] where InspectionCategoryId=? Order By ItemName", categoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// The id must also belong to the given category; otherwise the result is null.
        /// </summary>
        public InspectionItemDictionary GetInspItemsDictById(int Id, int categoryId)
        {
            try
            {
                return dbConn.Query<InspectionItemDictionary>("select * from [InspectionItemDictionary] where InspectionItemDictionaryID = ? and InspectionCategoryId = ? ", Id, categoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes ItemName and SubText together in one statement. A null SubText on the object is
        /// therefore stored as NULL, replacing the old text.
        /// </summary>
        public bool updateInspItemDisc(InspectionItemDictionary inspectionItemDictionary)
        {
            try
            {
                return dbConn.Execute("update [InspectionItemDictionary] set ItemName=? ,SubText=?  where InspectionItemDictionaryID = ? ", inspectionItemDictionary.ItemName, inspectionItemDictionary.SubText, inspectionItemDictionary.InspectionItemDictionaryID) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts the name, sub-text and category in column order. No duplicate check is made.
        /// </summary>
        public bool SaveInspItemDisc(InspectionItemDictionary inspectionItemDictionary)
        {
            var result = 0;
            try
            {
                result = dbConn.Execute("insert into InspectionItemDictionary (ItemName,SubText,InspectionCategoryID) values (?,?,?)", inspectionItemDictionary.ItemName, inspectionItemDictionary.SubText, inspectionItemDictionary.InspectionCategoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Deletes an inspection item by its ID, in any category.
        /// </summary>
        public bool deleteInspItemDisc(int id)
        {
            try
            {
                return dbConn.Execute("delete from [InspectionItemDictionary] where InspectionItemDictionaryID = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Exact ItemName match in all categories, the same as isExistInspDictionary.
        /// </summary>
        public bool isExistInspectionItemDictionary(string itemName)
        {
            try
            {
                var result = dbConn.Query<InspectionItemDictionary>("Select * from [InspectionItemDictionary] where ItemName = ? ", itemName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a category's notes sorted by note text, or null on error.
        /// </summary>
        public List<InspectionNotesDictionary> GetAllInspNoteByCategoryId(int categoryId)
        {
            try
            {
                return dbConn.Query<InspectionNotesDictionary>("select * from [InspectionNotesDictionary] where InspectionCategoryID = ? Order By InspectionNote", categoryId).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The id and the category must both match for a row to come back.
        /// </summary>
        public InspectionNotesDictionary GetInspNoteDictById(int Id, int categoryId)
        {
            try
            {
                return dbConn.Query<InspectionNotesDictionary>("select * from [InspectionNotesDictionary] where InspectionNotesDictionaryID = ? and InspectionCategoryID = ? ", Id, categoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Changes only the note text. The row keeps its category.
        /// </summary>
        public bool updateInspNoteDisc(InspectionNotesDictionary inspectionNotesDictionary)
        {
            try
            {
                return dbConn.Execute("update [InspectionNotesDictionary] set InspectionNote=? where InspectionNotesDictionaryID = ? ", inspectionNotesDictionary.InspectionNote, inspectionNotesDictionary.InspectionNotesDictionaryID) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes an inspection note by its ID. It returns false when the id is absent or an error
        /// was logged.
        /// </summary>
        public bool deleteInspNoteDisc(int id)
        {
            try
            {
                return dbConn.Execute("delete from [InspectionNotesDictionary] where InspectionNotesDictionaryID = ? ", id) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Exact note-text match in all categories, the same check as isExistInspNoteDictionary.
        /// </summary>
        public bool isExistInspectionNotesDictionary(string itemNote)
        {
            try
            {
                var result = dbConn.Query<InspectionNotesDictionary>("Select * from [InspectionNotesDictionary] where InspectionNote = ? ", itemNote).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reports whether any settings row has this sName. It returns false on a miss or a logged
        /// error.
        /// </summary>
        public bool isExistSetting(string sName)
        {
            try
            {
                var result = dbConn.Query<settings>("Select * from [settings] where sName = ? ",sName).Count();
                return result > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Forces a blocking collection of every generation. It does not touch dbConn, which stays
        /// open for App and any other service instances.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
