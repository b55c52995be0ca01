/*
 * Builds and seeds the app's SQLite databases and its default settings. IntegrityCheck opens its
 * own connection to a database file and notes whether the file has any table yet. It then creates
 * every table type in Tables and, only for a file that had none, runs the data or template seed
 * script from the assembly's embedded resources. UpdateTabelWithNewAdded works on App.dbConn, and
 * UpdateDictionary works on a connection the caller passes in. SetImageQuality reads the
 * CompressPhotos row that AddSettingData inserts, and keeps the current quality when that row is
 * absent.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Database = TheInventoryManager.Domain.Database;

namespace TheInventoryManager.SQLiteConnectivity
{
    /// <summary>
    /// Makes the schema of TIMDATA.db and TIMTEMPLATEDATA.db from the table classes, fills an empty
    /// database from its seed file (Seed.sql, TemplateSeed.sql, shipped in the assembly) and adds the
    /// default settings.
    /// </summary>
    public class DBIntegrityHelper
    {
        /// <summary>
        /// Table types created in both the data and the template database on each IntegrityCheck; a
        /// table that already exists is kept with its rows.
        /// </summary>
        static readonly Type[] Tables =
        {
            typeof(address), typeof(propertyinfo), typeof(invrooms), typeof(invdata), typeof(invphoto), typeof(socdata),
            typeof(InspectionItemHeader), typeof(InspectionItem), typeof(rooms), typeof(colour), typeof(conditions),
            typeof(extent), typeof(notes), typeof(socitems), typeof(sectionitems), typeof(settings), typeof(signatures),
            typeof(IdTable), typeof(InspectionTypeDictionary), typeof(InspectionItemDictionary), typeof(InspectionNotesDictionary),
            typeof(BasicDictionary)
        };

        /// <summary>Tables that later versions of the app added to the data database.</summary>
        static readonly Type[] NewTables =
        {
            typeof(Actions), typeof(IssueDraft), typeof(IssueDraftMedia), typeof(Database.InvAdditionalQuestions),
            typeof(Database.TenantApprovalAdditionalComment), typeof(Database.TenantApprovalTenantComments),
            typeof(Database.TenantApprovalTenantCommentsPhotos), typeof(Database.UserOptions)
        };

        public void IntegrityCheck(string dbPath, bool isTemplateData)
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                // Counted before the tables are created, because afterwards the count would never
                // be zero and a fresh file would not be seeded.
                bool isNew = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'") == 0;
                foreach (var table in Tables)
                    conn.CreateTable(table);
                // Seeding only a file that had no tables keeps a later run from inserting the seed
                // rows a second time.
                if (isNew)
                    RunScript(conn, isTemplateData ? "TemplateSeed.sql" : "Seed.sql");
            }
        }

        /// <summary>
        /// Only the data database is checked here, so the template flag is always false.
        /// </summary>
        public void iOSIntegrityCheck(string dbPath) => IntegrityCheck(dbPath, false);

        /// <summary>
        /// Needs App.dbConn to be open; these tables are created on that connection, not by
        /// IntegrityCheck.
        /// </summary>
        public void UpdateTabelWithNewAdded()
        {
            foreach (var table in NewTables)
                App.dbConn.CreateTable(table);
        }

        /// <summary>Adds each setting the app reads, with its default value, where it isn't stored yet.</summary>
        public void AddSettingData()
        {
            var settingsService = new SettingsService();
            foreach (var name in new[] { Utility.Settings.CompressPhotos, Utility.Settings.AppendReplace, Utility.Settings.StorePhotos,
                Utility.Settings.QuickCapture, Utility.Settings.AppendTextItem, Utility.Settings.AppendTextColour,
                Utility.Settings.AppendTextCondition, Utility.Settings.AppendTextExtent, Utility.Settings.UseCustomCamera })
            {
                // Rows are added only where missing, so calling this on every start neither
                // duplicates a setting nor resets a value the user changed. CompressPhotos starts
                // at "1" (Normal) and every other setting at "0".
                if (settingsService.GetSettingByName(name.ToString()) == null)
                    settingsService.InsertSettings(new settings { sName = name.ToString(), sValue = name == Utility.Settings.CompressPhotos ? "1" : "0" });
            }
        }

        /// <summary>CompressPhotos "0", "1", "2" give Low, Normal, High.</summary>
        public void SetImageQuality()
        {
            var setting = new SettingsService().GetSettingByName(Utility.Settings.CompressPhotos.ToString());
            // A missing row, a non-number or a number outside the enum leaves Common.ImageQuality
            // as it is. The value "2" gives High, and Common then resizes photos to 1600 pixels on
            // the longer side.
            if (setting != null && int.TryParse(setting.sValue, out int quality) && Enum.IsDefined(typeof(ImageQuality), quality))
                Common.ImageQuality = (ImageQuality)quality;
        }

        /// <summary>Fills the dictionaries that are empty from the seed file.</summary>
        public void UpdateDictionary(SQLiteConnection conn)
        {
            // Only the colour table is tested; when it is empty, the whole data seed script runs,
            // not just its dictionary rows.
            if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM colour") == 0)
                RunScript(conn, "Seed.sql");
        }

        static void RunScript(SQLiteConnection conn, string name)
        {
            var assembly = typeof(DBIntegrityHelper).Assembly;
            // Embedded resource names carry a namespace prefix, so the match is on the ending,
            // such as a name ending in ".Seed.sql"; with no such resource, nothing runs.
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name));
            if (resource == null) return;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
            {
                conn.RunInTransaction(() =>
                {
                    // Whole lines that start with "--" are dropped; a "--" after code on the same
                    // line is kept.
                    var lines = reader.ReadToEnd().Split('\n').Where(line => !line.TrimStart().StartsWith("--"));
                    // A statement ends only at a semicolon that closes its line, so a semicolon
                    // inside a line does not split it. Lines still carry their "\r" after the
                    // split on '\n', hence the ";\r\n" separator. All statements run in one
                    // transaction, so a failing statement undoes the whole script.
                    foreach (var statement in string.Join("\n", lines).Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                        if (!string.IsNullOrWhiteSpace(statement))
                            conn.Execute(statement);
                });
            }
        }
    }
}
