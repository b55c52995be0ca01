/*
 * Finds, checks and deletes saved reports, using the address table as the list of reports, through
 * the SQLite connection shared as App.dbConn. Searches load every address row, sort by InventoryID
 * descending in memory, then filter by the chosen field. Deleting a report one id at a time
 * removes its rows from each related table. The bulk delete removes only address rows. Errors are
 * logged with FileManager.SaveLog, and on delete or lookup they are also shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class SearchReportService : IDisposable
    {
        SQLiteConnection dbConn;

        public SearchReportService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>
        /// Read  from Database
        /// </summary>
        public List<Domain.Local.address> GetAllSearchReports()
        {
            // Rows with InventoryID 0 are left out, and the newest ids come first.
            return dbConn.Query<Domain.Local.address>("select * from [address] where InventoryID != 0 order by InventoryID desc").ToList();
        }

        public List<Domain.Local.address> GetSearchReportsByOption(string searchType,string searchText=null)
        {
            List<Domain.Local.address> searchReports = new List<Domain.Local.address>();
            try
            {
                // All filtering below runs in memory on this full list, so newest reports stay
                // first in every result.
                searchReports = dbConn.Query<Domain.Local.address>("select * from [Address]").OrderByDescending(x => x.InventoryID).ToList();

                // With a null or empty searchText, every report is returned, with no 100-row
                // limit.
                if (!string.IsNullOrEmpty(searchText))
                {
                    if (searchType == "Address")
                    {
                        // The match is a case-insensitive substring check with both sides trimmed;
                        // a row whose field is empty (null) does not match.
                        searchReports = searchReports.Where(x => x.Addr1?.Trim().ToLower().Contains(searchText.Trim().ToLower()) == true).ToList();
                    }
                    else if(searchType == "TownCity")
                    {
                        searchReports = searchReports.Where(x => x.TownCity?.Trim().ToLower().Contains(searchText.Trim().ToLower()) == true).ToList();
                    }
                    else if(searchType == "County")
                    {
                        searchReports = searchReports.Where(x => x.County?.Trim().ToLower().Contains(searchText.Trim().ToLower()) == true).ToList();
                    }
                    else if(searchType == "Postcode")
                    {
                        searchReports = searchReports.Where(x => x.Postcode?.Trim().ToLower().Contains(searchText.Trim().ToLower()) == true).ToList();
                    }
                    else if (searchType == "ReportNumber")
                    {
                        int inventoryID = 0;
                        // If the text does not parse, inventoryID stays 0, so only address rows
                        // with InventoryID 0 match.
                        int.TryParse(searchText, out inventoryID);
                        searchReports = searchReports.Where(x => x.InventoryID.Equals(inventoryID)).ToList();
                    }
                    else
                    {
                        // An unknown searchType with text returns the 100 highest ids, unfiltered.
                        searchReports = searchReports.Take(100).ToList();
                    }                   
                }
            }
            catch(Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
            // If the query throws, the empty list created above is returned.
            return searchReports;
        }

        public bool DeleteSearchReports(List<int> ids,List<string> jobTypes)
        {
            int deleteCount = 0;
            foreach(var id in ids)
            {
                // Only the address row is deleted; unlike DeleteReportById, no related table is
                // touched.
                if (dbConn.Execute("delete from [Address] where InventoryId = ?", id) > 0)
                {
                    deleteCount++;
                }
            }
            // True only if each id removed at least one row. An empty list gives true, and a
            // repeated id gives false because its second delete finds nothing.
            return ids.Count() == deleteCount;
        }

        public async Task<bool> DeleteReportById(int inventoryId)
        {
            bool isDeleted = false;
            try
            {
                // Read before the address row is deleted below, since it is the only source of
                // origCheckinID.
                var address = dbConn.Query<Domain.Local.address>("select * from [address] where InventoryID =?", inventoryId).FirstOrDefault();
                if(address != null && address.origCheckinID > 0)
                {
                    // Photos stored under the original check-in's id are removed along with this
                    // report.
                    dbConn.Execute("delete from [invphoto] where InventoryID = ?", address.origCheckinID);
                }

                // The deletes run one by one with no transaction, so if one throws, the earlier
                // ones stay applied and false is returned.
                dbConn.Execute("delete from [address] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [invdata] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [invphoto] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [propertyinfo] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [invrooms] where InventoryID =  ?", inventoryId);
                dbConn.Execute("delete from  [socdata] where InventoryID = ?", inventoryId);
                // The inspection and tenant approval tables key the report by ReportID or
                // ReportNumber rather than InventoryID.
                dbConn.Execute("delete from [InspectionItemHeader] where ReportID = ?", inventoryId);
                dbConn.Execute("delete from [InspectionItem] where ReportID = ?", inventoryId);
                dbConn.Execute("delete from [Actions] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [signatures] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [IssueDraft] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [IssueDraftMedia] where InventoryID = ?", inventoryId);
                dbConn.Execute("delete from [TenantApprovalTenantComments] where ReportNumber = ?", inventoryId);
                dbConn.Execute("delete from [TenantApprovalTenantCommentsPhotos] where ReportNumber = ?", inventoryId);
                dbConn.Execute("delete from [TenantApprovalAdditionalComment] where ReportNumber = ?", inventoryId);

                isDeleted = true;
                return isDeleted;
            }
            catch(Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }            
        }

        public bool isExistReport(int inventoryId)
        {
            try
            {
                // Loads all matching address rows only to test that at least one exists.
                return dbConn.Query<Domain.Local.address>("select * from [address] where InventoryID =?", inventoryId).Count() > 0;
            }
            catch(Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        public void Dispose()
        {
            // Forces a full garbage collection. It does not close dbConn, which stays shared
            // through App.dbConn.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
