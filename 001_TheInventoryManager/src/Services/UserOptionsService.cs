using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    /// <summary>The options that the server holds for the account, kept in the UserOptions table.</summary>
    public class UserOptionsService
    {
        SQLite.SQLiteConnection dbConn;
        public UserOptionsService()
        {
            dbConn = App.dbConn;
        }

        /// <summary>Replaces the stored options of the account with the given ones.</summary>
        public void UpdateUserOptions(int accountNumber, List<UserOptions> userOptions)
        {
            try
            {
                dbConn.RunInTransaction(() =>
                {
                    dbConn.Execute("delete from UserOptions where AccountNumber = ?", accountNumber);
                    foreach (var option in userOptions)
                        dbConn.Execute("insert into UserOptions (AccountNumber,OptionName,OptionValue) values (?,?,?)", accountNumber, option.OptionName, option.OptionValue);
                });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
    }

    /// <summary>The signed-in account's options for this session.</summary>
    public static class UserSettingService
    {
        public static List<UserOptions> mUserOptions { get; set; }
    }
}
