using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Tables;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    /// <summary>
    /// Reads come from the bundled older database (dbConnIos) and writes go to the app's own
    /// database (dbConn). Both connections are shared instances taken from App; this class neither
    /// opens nor closes them.
    /// </summary>
    public class TimDataService : IDisposable
    {
        private SQLiteConnection dbConnIos;
        private SQLiteConnection dbConn;

        /// <summary>
        /// The Constructor
        /// </summary>
        public TimDataService()
        {
            // Only the references are copied. Any other user of App.dbConniOS and App.dbConn works
            // on the same connections as this service.
            dbConnIos = App.dbConniOS;
            dbConn = App.dbConn;
        }

        /// <summary>
        /// GetAllActions From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZACTIONS</returns>
        public List<ZACTIONS> GetAllActions()
        {            
            // All the GetAll readers below follow this pattern: the whole table is read from the
            // bundled database. An empty table gives an empty list, and a SQL or connection error
            // is not caught, so it reaches the caller.
            return dbConnIos.Query<ZACTIONS>("Select * from [ZACTIONS]").ToList();
        }

        /// <summary>
        /// GetAllAddress From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZADDRESS</returns>
        public List<ZADDRESS> GetAllAddress()
        {
            return dbConnIos.Query<ZADDRESS>("Select * from [ZADDRESS]").ToList();
        }

        /// <summary>
        /// GetAllBasicDictionry From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZBASICDICTIONARY</returns>
        public List<ZBASICDICTIONARY> GetAllBasicDictionry()
        {
            return dbConnIos.Query<ZBASICDICTIONARY>("Select * from [ZBASICDICTIONARY]").ToList();
        }

        /// <summary>
        /// GetAllBrand From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZBRANDS</returns>
        public List<ZBRANDS> GetAllBrand()
        {
            return dbConnIos.Query<ZBRANDS>("Select * from [ZBRANDS]").ToList();
        }

        /// <summary>
        /// GetAllColours From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZCOLOURS</returns>
        public List<ZCOLOURS> GetAllColours()
        {
            return dbConnIos.Query<ZCOLOURS>("Select * from [ZCOLOURS]").ToList();
        }

        /// <summary>
        /// GetAllConditions From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZCONDITIONS</returns>
        public List<ZCONDITIONS> GetAllConditions()
        {
            return dbConnIos.Query<ZCONDITIONS>("Select * from [ZCONDITIONS]").ToList();
        }

        /// <summary>
        /// GetAllExtents From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of Z_EXTENT</returns>
        public List<Z_EXTENT> GetAllExtents()
        {
            // The SQL table is ZEXTENT while the mapped type is Z_EXTENT. Query<T> fills
            // properties from the result's column names, so the type name does not have to match
            // the table.
            return dbConnIos.Query<Z_EXTENT>("Select * from [ZEXTENT]").ToList();
        }

        /// <summary>
        /// GetAllIdTables From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZIDTABLE</returns>
        public List<ZIDTABLE> GetAllIdTables()
        {
            return dbConnIos.Query<ZIDTABLE>("Select * from [ZIDTABLE]").ToList();
        }

        /// <summary>
        /// GetAllInspectionItems From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINSPECTIONITEM</returns>
        public List<ZINSPECTIONITEM> GetAllInspectionItems()
        {
            return dbConnIos.Query<ZINSPECTIONITEM>("Select * from [ZINSPECTIONITEM]").ToList();
        }

        /// <summary>
        /// GetAllInspItemDict From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINSPECTIONITEMDICTIONARY</returns>
        public List<ZINSPECTIONITEMDICTIONARY> GetAllInspItemDict()
        {
            return dbConnIos.Query<ZINSPECTIONITEMDICTIONARY>("Select * from [ZINSPECTIONITEMDICTIONARY]").ToList();
        }

        /// <summary>
        /// GetAllInspItemHeader From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINSPECTIONITEMHEADER</returns>
        public List<ZINSPECTIONITEMHEADER> GetAllInspItemHeader()
        {
            return dbConnIos.Query<ZINSPECTIONITEMHEADER>("Select * from [ZINSPECTIONITEMHEADER]").ToList();
        }

        /// <summary>
        /// GetAllInspNoteDictionary From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINSPECTIONNOTESDICTIONARY</returns>
        public List<ZINSPECTIONNOTESDICTIONARY> GetAllInspNoteDictionary()
        {
            return dbConnIos.Query<ZINSPECTIONNOTESDICTIONARY>("Select * from [ZINSPECTIONNOTESDICTIONARY]").ToList();
        }

        /// <summary>
        /// GetAllInvData From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINVDATA</returns>
        public List<ZINVDATA> GetAllInvData()
        {
            return dbConnIos.Query<ZINVDATA>("Select * from [ZINVDATA]").ToList();
        }

        /// <summary>
        /// GetAllInvPhoto From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINVPHOTO</returns>
        public List<ZINVPHOTO> GetAllInvPhoto()
        {
            return dbConnIos.Query<ZINVPHOTO>("Select * from [ZINVPHOTO]").ToList();
        }

        /// <summary>
        /// GetAllInvRoom From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZINVROOMS</returns>
        public List<ZINVROOMS> GetAllInvRoom()
        {
            return dbConnIos.Query<ZINVROOMS>("Select * from [ZINVROOMS]").ToList();
        }

        /// <summary>
        /// GetAllNotes From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZNOTES</returns>
        public List<ZNOTES> GetAllNotes()
        {
            return dbConnIos.Query<ZNOTES>("Select * from [ZNOTES]").ToList();
        }

        /// <summary>
        /// GetAllPropertyInfo From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZPROPERTYINFO</returns>
        public List<ZPROPERTYINFO> GetAllPropertyInfo()
        {
            return dbConnIos.Query<ZPROPERTYINFO>("Select * from [ZPROPERTYINFO]").ToList();
        }

        /// <summary>
        /// GetAllRooms From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZROOMS</returns>
        public List<ZROOMS> GetAllRooms()
        {
            return dbConnIos.Query<ZROOMS>("Select * from [ZROOMS]").ToList();
        }

        /// <summary>
        /// GetAllSearchType From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSEARCHTYPES</returns>
        public List<ZSEARCHTYPES> GetAllSearchType()
        {
            return dbConnIos.Query<ZSEARCHTYPES>("Select * from [ZSEARCHTYPES]").ToList();
        }

        /// <summary>
        /// GetAllsectionItems From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSECTIONITEMS</returns>
        public List<ZSECTIONITEMS> GetAllsectionItems()
        {
            return dbConnIos.Query<ZSECTIONITEMS>("Select * from [ZSECTIONITEMS]").ToList();
        }

        /// <summary>
        /// GetAllSettings From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSETTINGS</returns>
        public List<ZSETTINGS> GetAllSettings()
        {
            return dbConnIos.Query<ZSETTINGS>("Select * from [ZSETTINGS]").ToList();
        }

        /// <summary>
        /// GetAllSignature From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSIGNATURES</returns>
        public List<ZSIGNATURES> GetAllSignature()
        {
            return dbConnIos.Query<ZSIGNATURES>("Select * from [ZSIGNATURES]").ToList();
        }

        /// <summary>
        /// GetAllSocdata From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSOCDATA</returns>
        public List<ZSOCDATA> GetAllSocdata()
        {
            return dbConnIos.Query<ZSOCDATA>("Select * from [ZSOCDATA]").ToList();
        }

        /// <summary>
        /// GetAllSocItems From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZSOCITEMS</returns>
        public List<ZSOCITEMS> GetAllSocItems()
        {
            return dbConnIos.Query<ZSOCITEMS>("Select * from [ZSOCITEMS]").ToList();
        }

        /// <summary>
        /// GetAllItems From Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of ZTERMS</returns>
        public List<ZTERMS> GetAllItems()
        {
            return dbConnIos.Query<ZTERMS>("Select * from [ZTERMS]").ToList();
        }

        
        /// <summary>
        /// GetAllMetaData from Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of Z_METADATA</returns>
        public List<Z_METADATA> GetAllMetaData()
        {
            return dbConnIos.Query<Z_METADATA>("Select * from [Z_METADATA]").ToList();
        }

        /// <summary>
        /// GetAllModelCache from Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of Z_MODELCACHE</returns>
        public List<Z_MODELCACHE> GetAllModelCache()
        {
            return dbConnIos.Query<Z_MODELCACHE>("Select * from [Z_MODELCACHE]").ToList();
        }

        /// <summary>
        /// GetAllPrimaryKeys from Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>List of Z_PRIMARYKEY</returns>
        public List<Z_PRIMARYKEY> GetAllPrimaryKeys()
        {
            return dbConnIos.Query<Z_PRIMARYKEY>("Select * from [Z_PRIMARYKEY]").ToList();
        }

        /// <summary>
        /// GetIdTable from Present Sqlitdatabase within the IOs Project
        /// </summary>
        /// <returns>A singgle ZIDTABLE</returns>
        public ZIDTABLE GetIdTable()
        {
            // Without ORDER BY, which row comes first is up to SQLite. An empty ZIDTABLE returns
            // null, so callers must check for it.
            return dbConnIos.Query<ZIDTABLE>("Select * from [ZIDTABLE]").FirstOrDefault();
        }

        /// <summary>
        /// Save Address data
        /// </summary>
        /// <param name="address"><see cref="TheInventoryManager.Domain.Local.address"/></param>
        /// <returns><c>true</c> if data is saved; otherwise, <c>false</c>.</returns>
        public bool SaveAddress(address address)
        {
            // Values bind to the ? markers by position, so the argument order must follow the
            // column list exactly: 22 columns, 22 markers, 22 arguments. Execute returns the
            // number of rows changed, so a single insert gives true. Unlike most save methods
            // here, errors are not caught and reach the caller.
            bool result = dbConn.Execute("insert into address (InventoryID,Addr1,Addr2,TownCity,County,Postcode,TenantName,PreparedBy,JobType,ReportTitle,LocalCreatedDateTime,Client,id,ExportedDateTime,CompletedDateTime,Completed,Exported,Lock,origCheckinID,AuditTrail,LocalRecord,Invoiced) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)" +
                "", address.InventoryID, address.Addr1, address.Addr2, address.TownCity, address.County, address.Postcode, address.TenantName, address.PreparedBy, address.JobType,
                                                                         address.ReportTitle, address.LocalCreatedDateTime, address.Client, address.id, address.ExportedDateTime,
                                                                         address.CompletedDateTime, address.Completed, address.Exported, address.Lock, address.origCheckinID, address.AuditTrail, address.LocalRecord, address.Invoiced) > 0;

            return result;
        }

        /// <summary>
        /// check whether mainTable data is already being saved or not
        /// </summary>
        /// <returns><c>true</c> if exist; otherwise, <c>false</c>.</returns>
        /// <param name="InventoryId">Inventory identifier.</param>
        public bool IsExistAddressData(int InventoryId)
        {
            // Every matching row is loaded only to be counted. One or more rows with this
            // InventoryID gives true.
            int iCount = dbConn.Query<address>("select * from [address] where InventoryID=?", InventoryId).ToList().Count();
            return iCount > 0 ? true : false;
        }

        /// <summary>
        /// Save Actions
        /// </summary>
        /// <param name="actions"><see cref="TheInventoryManager.Domain.Local.Actions"/></param>
        /// <returns><c>true</c> if save actions; otherwise, <c>false</c>.</returns>
        public bool SaveAction(Actions actions)
        {
            // Errors are not caught here, so a failed insert throws instead of returning false.
            bool result = dbConn.Execute("insert into Actions (InventoryID,ItemID,ActionType,Comments) values (?,?,?,?)" +
                                         "", actions.InventoryID, actions.ItemID, actions.ActionType, actions.Comments) > 0;

            return result;

        }

        /// <summary>
        /// Save BasicDictionary
        /// </summary>
        /// <param name="basicDictionary"><see cref="TheInventoryManager.Domain.Local.BasicDictionary"/></param>
        /// <returns><c>true</c> if save BasicDictionary; otherwise, <c>false</c>.</returns>
        public bool SaveBasicDisc(BasicDictionary basicDictionary)
        {
            // This holds the count of rows affected, not a new row id. It stays 0 if the insert
            // throws.
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into BasicDictionary (DictionaryText,DictionaryType) values (?,?)" +
                                             "", basicDictionary.DictionaryText, basicDictionary.DictionaryType);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller only sees false. The same
                // logging and fallback is used by every try/catch block in this class.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }



            // Returns true only when one or more rows were inserted; false covers both no rows
            // inserted and a logged exception.
            return newIdasc > 0;

        }

        /// <summary>
        /// Save Colour
        /// </summary>
        /// <param name="colour"><see cref="TheInventoryManager.Domain.Local.colour"/></param>
        /// <returns><c>true</c> if the Colour data is save; otherwise, <c>false</c>.</returns>
        public bool SaveColour(colour colour)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into colour (Colour) values (?)" +
                                           "", colour.Colour);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }



            return newIdasc > 0;
        }

        /// <summary>
        /// Save Condition data
        /// </summary>
        /// <param name="conditions"><see cref="TheInventoryManager.Domain.Local.conditions"/></param>
        /// <returns><c>true</c> if the conditions data is save; otherwise, <c>false</c>.</returns>
        public bool SaveCondition(conditions conditions)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into conditions (Condition) values (?)" +
                                           "", conditions.Condition);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }



            return newIdasc > 0;
        }

        /// <summary>
        /// Save Extent data
        /// </summary>
        /// <param name="extent"><see cref="TheInventoryManager.Domain.Local.extent"/></param>
        /// <returns><c>true</c> if the extent data is save; otherwise, <c>false</c>.</returns>
        public bool SaveExtent(extent extent)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into extent (Extent) values (?)" +
                                           "", extent.Extent);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }



            return newIdasc > 0;
        }

        /// <summary>
        /// save InspectionItem data
        /// </summary>
        /// <param name="inspectionItem"><see cref="TheInventoryManager.Domain.Local.InspectionItem"/></param>
        /// <returns><c>true</c> if the InspectionItem data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInspItem(InspectionItem inspectionItem)
        {
            // The "values" text joins straight onto the closing column bracket with no space.
            // SQLite still parses this.
            bool result = dbConn.Execute("insert into InspectionItem (ItemID,ReportID,FieldType,FieldName,FieldAnswer)" +
                                         "values (?,?,?,?,?)" +
                                         "", inspectionItem.ItemID, inspectionItem.ReportID, inspectionItem.FieldType,
                                         inspectionItem.FieldName, inspectionItem.FieldAnswer) > 0;

            return result;
        }


        /// <summary>
        /// save InspectionItemDictionary data
        /// </summary>
        /// <param name="inspectionItemDictionary"><see cref="TheInventoryManager.Domain.Local.InspectionItemDictionary"/></param>
        /// <returns><c>true</c> if the InspectionItemDictionary data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInspItemDisc(InspectionItemDictionary inspectionItemDictionary)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into InspectionItemDictionary (ItemName,SubText,InspectionCategoryID) values (?,?,?)" +
                                           "", inspectionItemDictionary.ItemName, inspectionItemDictionary.SubText, inspectionItemDictionary.InspectionCategoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }


        /// <summary>
        /// save InspectionItemHeader data
        /// </summary>
        /// <param name="inspectionItemHeader"><see cref="TheInventoryManager.Domain.Local.InspectionItemHeader"/></param>
        /// <returns><c>true</c> if the InspectionItemHeader data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInspItemHeader(InspectionItemHeader inspectionItemHeader)
        {
            bool result = dbConn.Execute("insert into InspectionItemHeader (ReportID,ItemID,InspectionCategoryID,ItemName,ItemPosition,FieldCount, TemplateTypeNumber, InspectionCategoryName , InspectionSectionPosition, SubText )values (?,?,?,?,?,?,?,?,?,?)" +
                                        "", inspectionItemHeader.ReportID,
                                         inspectionItemHeader.ItemID, inspectionItemHeader.InspectionCategoryID, inspectionItemHeader.ItemName, inspectionItemHeader.ItemPosition,
                                         inspectionItemHeader.FieldCount, inspectionItemHeader.TemplateTypeNumber, inspectionItemHeader.InspectionCategoryName,
                                         inspectionItemHeader.InspectionSectionPosition, inspectionItemHeader.SubText) > 0;

            return result;
        }

        /// <summary>
        /// save InspectionNotesDictionary data
        /// </summary>
        /// <param name="inspectionNotesDictionary"><see cref="TheInventoryManager.Domain.Local.InspectionNotesDictionary"/></param>
        /// <returns><c>true</c> if the InspectionNotesDictionary data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInspNoteDictionary(InspectionNotesDictionary inspectionNotesDictionary)
        {
            bool result = dbConn.Execute("insert into InspectionNotesDictionary (InspectionCategoryID,InspectionNote)values (?,?)" +
                                        "", inspectionNotesDictionary.InspectionCategoryID, inspectionNotesDictionary.InspectionNote) > 0;

            return result;
        }

        /// <summary>
        /// save invdata data
        /// </summary>
        /// <param name="invData"><see cref="TheInventoryManager.Domain.Local.invdata"/></param>
        /// <returns><c>true</c> if the invdata data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInvData(invdata invData)
        {
            int newIdasc = 0;
            try
            {
                // Fourteen columns, each matched by position to the fourteen arguments that
                // follow.
                newIdasc = dbConn.Execute("insert into invdata (InventoryID,item_id,RoomName,SectionName,TypeName,ItemName" +
                                          ",DateTimeAdded,Brand,Qty,Colour,Condition,Notes,AdditionalComments,RoomLabel)" +
                                          "values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)" +
                                          "", invData.InventoryID, invData.item_id, invData.RoomName, invData.SectionName, invData.TypeName,
                                          invData.ItemName, invData.DateTimeAdded, invData.Brand, invData.Qty, invData.Colour, invData.Condition,
                                          invData.Notes, invData.AdditionalComments,invData.RoomLabel);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }

            return newIdasc > 0;
        }

        /// <summary>
        /// save invphoto data
        /// </summary>
        /// <param name="invPhoto"><see cref="TheInventoryManager.Domain.Local.invphoto"/></param>
        /// <returns><c>true</c> if the invphoto data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInvPhoto(invphoto invPhoto)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into invphoto (InventoryID,item_id,itemPhoto) values (?,?,?)"
                                           + "", invPhoto.InventoryID, invPhoto.item_id, invPhoto.itemPhoto);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save invrooms data
        /// </summary>
        /// <param name="invrooms"><see cref="TheInventoryManager.Domain.Local.invrooms"/></param>
        /// <returns><c>true</c> if the invrooms data is save; otherwise, <c>false</c>.</returns>
        public bool SaveInvRooms(invrooms invrooms)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into invrooms (RoomName,InventoryID,RoomLabel,RoomOrder) values (?,?,?,?)"
                                          + "", invrooms.RoomName, invrooms.InventoryID, invrooms.RoomLabel, invrooms.RoomOrder);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save sectionitems data
        /// </summary>
        /// <param name="sectionItem"><see cref="TheInventoryManager.Domain.Local.sectionitems"/></param>
        /// <returns><c>true</c> if the sectionitems data is save; otherwise, <c>false</c>.</returns>
        public bool SaveSectionItems(sectionitems sectionItem)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into sectionitems (ItemName,RoomName,TypeName,SectionName)" +
                                          " values (?,?,?,?)" +
                                          "", sectionItem.ItemName, sectionItem.RoomName, sectionItem.TypeName, sectionItem.SectionName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save settings data
        /// </summary>
        /// <param name="settings"><see cref="TheInventoryManager.Domain.Local.settings"/></param>
        /// <returns><c>true</c> if the settings data is save; otherwise, <c>false</c>.</returns>
        public bool SaveSettings(settings settings)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into settings (sName,sValue,Setting) values (?,?,?)"
                                          + "", settings.sName, settings.sValue, settings.Setting);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save signatures data
        /// </summary>
        /// <param name="signatures"><see cref="TheInventoryManager.Domain.Local.signatures"/></param>
        /// <returns><c>true</c> if the signatures data is save; otherwise, <c>false</c>.</returns>
        public bool SaveSignature(signatures signatures)
        {
            int newIdasc = 0;
            try
            {
                // Each signature value is bound in the column order listed. Swapping two arguments
                // would store it under the wrong signer without any error.
                newIdasc = dbConn.Execute("insert into signatures (InventoryID,TenantName,TenantSignature,ClerkName,AgentSignature,VerifierName,VerifierSignature)" +
                                          "values (?,?,?,?,?,?,?)" +
                                          "", signatures.InventoryID, signatures.TenantName, signatures.TenantSignature,
                                          signatures.ClerkName, signatures.AgentSignature, signatures.VerifierName, signatures.VerifierSignature);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save socdata data
        /// </summary>
        /// <param name="sOCData"><see cref="TheInventoryManager.Domain.Local.socdata"/></param>
        /// <returns><c>true</c> if the socdata data is save; otherwise, <c>false</c>.</returns>
        public bool SaveSocData(socdata sOCData)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into socdata (ItemPosition,SOCitem,SOCcomment,InventoryID)values (?,?,?,?)"
                                          + "", sOCData.ItemPosition, sOCData.SOCitem, sOCData.SOCcomment, sOCData.InventoryID);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save socitems data
        /// </summary>
        /// <param name="socitems"><see cref="TheInventoryManager.Domain.Local.socitems"/></param>
        /// <returns><c>true</c> if the socitems data is save; otherwise, <c>false</c>.</returns>
        public bool SaveSocItem(socitems socitems)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into socitems (SOCitem,SOCtype)values (?,?)"
                                          + "", socitems.SOCitem, socitems.SOCtype);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// save PropertyInfo data
        /// </summary>
        /// <param name="propertyInfo"><see cref="TheInventoryManager.Domain.Local.propertyinfo"/></param>
        /// <returns><c>true</c> if the PropertyInfo data is save; otherwise, <c>false</c>.</returns>
        public bool SavePropertyInfo(propertyinfo propertyInfo)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into propertyinfo (InventoryID,Furnished,Occupied,GeneralNotes,PropertyType1,PropertyType2,TenantPresent,Recommendations,Landlord) values (?,?,?,?,?,?,?,?,?)" +
                                           "", propertyInfo.InventoryID, propertyInfo.Furnished, propertyInfo.Occupied, propertyInfo.GeneralNotes, propertyInfo.PropertyType1,
                                           propertyInfo.PropertyType2, propertyInfo.TenantPresent, propertyInfo.Recommendations, propertyInfo.Landlord);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }

        /// <summary>
        /// check whether mainTable data is already being saved or not
        /// </summary>
        /// <returns><c>true</c> if exist; otherwise, <c>false</c>.</returns>
        /// <param name="InventoryId">Inventory identifier.</param>
        public bool IsExistPropertyInfo(int InventoryId)
        {
            // Same existence rule as IsExistAddressData: one or more rows for this InventoryID
            // gives true.
            int iCount = dbConn.Query<propertyinfo>("select * from [propertyinfo] where InventoryID=?", InventoryId).ToList().Count();

            return iCount > 0 ? true : false;
        }

        /// <summary>
        /// save notes data
        /// </summary>
        /// <param name="notes"><see cref="TheInventoryManager.Domain.Local.notes"/></param>
        /// <returns><c>true</c> if the notes data is save; otherwise, <c>false</c>.</returns>
        public bool SaveNote(notes notes)
        {
            int newIdasc = 0;
            try
            {
                newIdasc = dbConn.Execute("insert into notes (NoteText) values (?)" +
                                           "", notes.NoteText);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }


            return newIdasc > 0;
        }


        /// <summary>
        /// GetAllAddresses from Present Sqlitdatabase within Present  Project
        /// </summary>
        /// <returns>List of address</returns>
        public List<address> GetAllAddresses()
        {
            // Starts empty so a logged failure returns an empty list rather than null.
            List<address> result = new List<address>();

            try
            {
                result = dbConn.Query<address>("Select * from [address]").ToList();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }

            return result;
        }


        /// <summary>
        /// GetBasicDictionaryCount from Present Sqlitdatabase within Present  Project
        /// </summary>
        /// <returns>Count</returns>
        /// <param name="dictionaryType">Dictionary type.</param>
        public int GetBasicDictionaryCount(int dictionaryType)
        {
            int result = 0;

            try
            {
                // A failed query also returns 0, so callers cannot tell a failure from a
                // dictionary type with no rows.
                result = dbConn.Query<BasicDictionary>("Select * from [BasicDictionary] where DictionaryType = ?", dictionaryType).ToList().Count();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// GetInspItemHeaderCount from Present Sqlitdatabase within Present  Project
        /// </summary>
        /// <returns>Count</returns>
        /// <param name="inventoryId">Inventory identifier.</param>
        public int GetInspItemHeaderCount(int inventoryId)
        {
            int result = 0;

            try
            {
                // Counts only headers whose InspectionCategoryName equals this exact literal.
                // SQLite's default '=' comparison is case-sensitive, so any difference in spelling
                // or case gives 0.
                result = dbConn.Query<InspectionItemHeader>("Select * from [InspectionItemHeader] Where ReportID = ? and InspectionCategoryName = 'Fitness for Human Habitation' " , inventoryId).ToList().Count();

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// GetInspItemCount from Present Sqlitdatabase within Present  Project
        /// </summary>
        /// <returns>List</returns>
        /// <param name="reportId">Report identifier.</param>
        public List<InspectionItem> GetInspItemCount(int reportId)
        {
            // Despite its name, this returns the rows themselves, sorted so the highest ItemID
            // comes first. The count is the list's Count. Errors are not caught.
            List<InspectionItem> objMarray = dbConn.Query<InspectionItem>(
                "Select * from [InspectionItem] where ReportID = ? Order By ItemID desc", reportId).ToList();
            return objMarray;

        }

        /// <summary>
        /// GetInspItemHeader from Present Sqlitdatabase within Present  Project
        /// </summary>
        /// <returns>List</returns>
        /// <param name="inventoryId">Inventory identifier.</param>
        public List<InspectionItemHeader> GetInspItemHeader(int inventoryId)
        {
            // Query already returns a List, so no ToList is needed. Rows come highest ItemID
            // first, and errors reach the caller.
            List<InspectionItemHeader> objMarray = dbConn.Query<InspectionItemHeader>(
                "select * from [InspectionItemHeader] where ReportID = ? Order By ItemID desc", inventoryId); 


            return objMarray;
        }
        /// <summary>
        /// save idtable data
        /// </summary>
        /// <param name="idTable"><see cref="TheInventoryManager.Domain.Local.IdTable"/></param>
        /// <returns><c>true</c> if the idtable data is save; otherwise, <c>false</c>.</returns>
        public bool SaveIdTable(IdTable idTable)
        {
            int newIdasc;

            // A CounterID of 0 marks a row not yet stored, so it is inserted. Any other value
            // updates that row. If no row has that CounterID, the update changes nothing and the
            // method returns false.
            if (idTable.CounterID == 0)
            {
                newIdasc = dbConn.Execute("insert into idtable(CounterNumber) values (?)",
                                           idTable.CounterNumber);
            }
            else // updation
            {
                newIdasc = dbConn.Execute("Update idtable set CounterNumber = ? where CounterID = ? ", idTable.CounterNumber, idTable.CounterID);
            }

            return newIdasc > 0;
        }

        /// <summary>
        /// Releases unused memory
        /// </summary>
        public void Dispose()
        {
            // Forces a full blocking collection of every generation. The shared connections are
            // not touched.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
