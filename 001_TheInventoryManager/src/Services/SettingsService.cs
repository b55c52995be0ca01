/*
 * Keeps name/value rows in the settings table of the shared SQLite connection, found either by
 * exact sName or by a substring match. The exact-name methods touch only rows whose sName equals
 * the argument. The LIKE-based methods wrap the argument in % and so reach any sName that contains
 * it. Writes return whether any row was affected, and a caught exception counts as no row after
 * being logged through FileManager.SaveLog. GetSettings has no catch, so its errors reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Services
{
    public class SettingsService : IDisposable
    {
        SQLite.SQLiteConnection dbConn;
        public SettingsService()
        {
            dbConn = App.dbConn;
        }

        //insert the settings
        public bool InsertSettings(settings settings)
        {
            var result = 0;
            try
            {
                // Nothing here checks for an existing sName, so a repeated name becomes a second
                // row unless the table itself rejects it.
                result = dbConn.Execute("insert into settings (sName,sValue,Setting) values (?,?,?)", settings.sName, settings.sValue, settings.Setting);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public bool UpdateSettings(settings settings)
        {
            var result = 0;
            try
            {
                // Rewrites only sValue on every row with this sName; when the name is absent, 0
                // rows change and the result is false, the same as a logged error.
                result = dbConn.Execute("Update settings set sValue = ? Where sName = ? ", settings.sValue, settings.sName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
            }
            return result > 0;
        }

        public List<TheInventoryManager.Domain.Local.settings> GetSettings()
        {
            return dbConn.Query<TheInventoryManager.Domain.Local.settings>(@"select * from [settings] ").ToList();
        }

        public bool deleteSettingByName(string settingName)
        {
            try
            {
                return dbConn.Execute(@"delete from [settings] where sName = ? ", settingName) > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return false;
            }
        }

        public bool deleteLoginDetailsByName(string settingName)
        {
            try
            {
                // Without this guard the pattern would be "%%", which matches every non-null sName
                // and would delete all of them.
                if (string.IsNullOrWhiteSpace(settingName))
                    return false;

                // A % on both sides matches anywhere in the name, so "user" removes "user",
                // "username" and "lastuser" alike, ignoring ASCII case; a % or _ inside
                // settingName also acts as a wildcard.
                return dbConn.Execute(@"delete from [settings] where sName like ? ", "%" + settingName + "%") > 0;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return false;
            }
        }

        public TheInventoryManager.Domain.Local.settings GetSettingByName(string settingName)
        {
            try
            {
                TheInventoryManager.Domain.Local.settings result = new TheInventoryManager.Domain.Local.settings();
                // FirstOrDefault returns null when no row has the name and replaces the object
                // created above; the check below returns that same value either way.
                result = dbConn.Query<TheInventoryManager.Domain.Local.settings>(@"select * from [settings] where sName = ? ", settingName).FirstOrDefault();
                if (result != null)
                    return result;
                return null;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return null;
            }
        }

        public TheInventoryManager.Domain.Local.settings GetLoginDetailsByName(string settingName)
        {
            try
            {
                TheInventoryManager.Domain.Local.settings result = new TheInventoryManager.Domain.Local.settings();
                // There is no blank check here: a null or empty name yields "%%", so the first row
                // with a non-null sName is returned. With several matches and no ORDER BY, the row
                // is whichever one SQLite yields first.
                return result = dbConn.Query<TheInventoryManager.Domain.Local.settings>(@"Select * from [settings] where sName Like ? ", "%" + settingName + "%").FirstOrDefault();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var msgEx = ex.Message;
                return null;
            }
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
