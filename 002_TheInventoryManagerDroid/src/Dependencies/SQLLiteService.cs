/*
 * Android storage for the app's SQLite databases, resolved through DependencyService. Most paths
 * resolve to a databases folder beside the Personal folder. GetConnection seeds a missing file
 * from the app's bundled assets before opening it, and records the main TIMDATA.db path in
 * App.DataBasePath. A restore either overwrites the whole file at once or writes it chunk by
 * chunk, with each chunk's return string telling the caller how the write went. Errors are logged
 * and mostly swallowed, leaving a null connection or a message string.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Java.Lang;
using SQLite;
using SQLite.Net.Platform.XamarinAndroid;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLLiteService))]
namespace TheInventoryManager.Droid.Dependencies
{
    /// <summary>
    /// SQL Lite Service
    /// </summary>
    public class SQLLiteService : ISQLite
    {

        public SQLLiteService() { }

        /// <summary>
        /// Gets the connections.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        public SQLiteConnection GetConnections(string dbName)
        {
            return null;
        }
        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        SQLiteConnection ISQLite.GetConnection(string dbName)
        {
            // Stays null if any step fails, so callers must check the result.
            SQLiteConnection connection = null;
            try
            {
                var fileName = dbName;

                var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Goes up from the Personal folder into a sibling databases folder, which is
                // created on first use.
                var path = global::System.IO.Path.Combine(externalStoragePath, "..", "databases");

                if (!global::System.IO.Directory.Exists(path))
                {
                    global::System.IO.Directory.CreateDirectory(path);
                }

                var dbPath = global::System.IO.Path.Combine(path, fileName);

                // Seeds the file only when it is missing; an existing database is opened as it is.
                CopyDatabaseIfNotExists(dbPath, dbName);

                var platform = new SQLitePlatformAndroidN();

                connection = new SQLiteConnection(dbPath);

                // Only the main database's path is published to App.DataBasePath; other names
                // leave it unchanged.
                if (dbName == "TIMDATA.db")
                {
                    App.DataBasePath = dbPath;
                }

            }
            catch (System.Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string strErrorMessage = ex.Message;
            }

            return connection;
        }


        /// <summary>
        /// Gets the connection from file.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        public SQLiteConnection GetConnectionFromFile(string dbName)
        {
            SQLiteConnection connection = null;
            try
            {
                var fileName = dbName;

                var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Unlike GetConnection, the file sits directly in the Personal folder and no
                // directory is created.
                var dbPath = System.IO.Path.Combine(externalStoragePath, fileName);

                CopyDatabaseIfNotExists(dbPath, dbName);

                var platform = new SQLitePlatformAndroidN();

                connection = new SQLiteConnection(dbPath);

            }
            catch (System.Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string strErrorMessage = ex.Message;
            }

            return connection;
        }

        /// <summary>
        /// Copies the database if not exists.
        /// </summary>
        /// <param name="dbPath">The database path.</param>
        private static void CopyDatabaseIfNotExists(string dbPath, string filename)
        {
            try
            {
                if (!File.Exists(dbPath))
                {
                    // OriginTIMDATA.db has no asset of its own and is seeded from the TIMDATA.db
                    // asset.
                    if (filename.Equals("OriginTIMDATA.db"))
                    {
                        filename = "TIMDATA.db";
                    }

                    // The asset is opened before the target file is created, so a missing asset
                    // throws, is logged, and leaves no file at dbPath.
                    using (BinaryReader reader = new BinaryReader(global::Android.App.Application.Context.Assets.Open(filename)))
                    {
                        using (BinaryWriter writer = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                        {
                            byte[] buffer = new byte[2048];
                            int length = 0;
                            // Copies in 2048-byte blocks until Read returns 0, and each write
                            // covers only the bytes actually read. Example: a 5000-byte asset
                            // copies as 2048, 2048 and 904 bytes.
                            while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                writer.Write(buffer, 0, length);
                            }
                           
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string strErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Gets the database path.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        public string GetDatabasePath(string dbName)
        {
            // Computes the same path as GetConnection but creates nothing and copies nothing.
            var fileName = dbName;

            var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var path = global::System.IO.Path.Combine(externalStoragePath, "..", "databases");

            var dbPath = global::System.IO.Path.Combine(path, fileName);

            return dbPath;
        }

        public Task<bool> InsertTimDB(SQLiteConnection sQLiteConnection)
        {
            return null;
        }

        public Task<bool> InserTemplateDb(SQLiteConnection sQLiteConnection)
        {
            return null;
        }

        /// <summary>
        /// Restore SQLite
        /// </summary>
        void ISQLite.RestoreConnection(string dbName,byte[] bytes)
        {
            SQLiteConnection connection = null;
            try
            {
                var fileName = dbName;

                var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                var path = global::System.IO.Path.Combine(externalStoragePath, "..", "databases");

                var dbPath = global::System.IO.Path.Combine(path, fileName);

                // A whole-file restore is written whether or not the database already exists.
                {
                    // Create makes the file or empties an existing one first, so the new bytes
                    // fully replace the old database.
                    using (BinaryWriter writer = new BinaryWriter(new FileStream(dbPath, FileMode.Create, FileAccess.ReadWrite)))
                    {
                        writer.Seek(0, SeekOrigin.Begin);
                        writer.Write(bytes);
                        writer.Close();
                    }
                }

                var platform = new SQLitePlatformAndroidN();

                // The connection opened here is not returned; for TIMDATA.db the path is again
                // published to App.DataBasePath.
                connection = new SQLiteConnection(dbPath);

                if (dbName == "TIMDATA.db")
                {
                    App.DataBasePath = dbPath;
                }

            }
            catch (System.Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string strErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Restore Database
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="dataStartPosition">The data start position.</param>
        /// <param name="totalDatabaseSize">Total size of the database.</param>
        /// <param name="bufferSize">Size of the buffer.</param>
        /// <returns></returns>
        async Task<string> ISQLite.RestoreConnection(string dbName, byte[] buffer, int dataStartPosition, int totalDatabaseSize, int bufferSize)
        {
            // Has no await, so it runs synchronously; the string it returns reports the result of
            // this chunk to the caller.
            string retVal = string.Empty;
            
            try
            {
                var fileName = dbName;

                var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                var path = global::System.IO.Path.Combine(externalStoragePath, "..", "databases");

                var dbPath = global::System.IO.Path.Combine(path, fileName);

                System.IO.FileInfo file = new System.IO.FileInfo(dbPath);

                System.IO.FileStream fileSaveStream = null;

                // OpenOrCreate keeps earlier chunks, so each call writes its bytes at
                // dataStartPosition without truncating the file.
                fileSaveStream = file.Open(System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                fileSaveStream.Seek(dataStartPosition, SeekOrigin.Begin);

                // Writes only the first bufferSize bytes of buffer, so the last chunk can pass a
                // full-size array with a smaller count.
                fileSaveStream.Write(buffer, 0, bufferSize);

                fileSaveStream.Dispose();

                fileSaveStream.Close();

                // Refresh is needed because FileInfo caches Length from when it was created.
                file.Refresh();

                var len = file.Length;

                // Example with totalDatabaseSize 5000 and 2048-byte chunks: starts 0 and 2048
                // expect file lengths 2048 and 4096 and return ChunkSaved. Start 4096 with size
                // 904 reaches 5000 and returns FileSaved. A length mismatch on a middle chunk
                // returns ErrorSave followed by the actual length.
                if (dataStartPosition + bufferSize != totalDatabaseSize)
                {
                    if (len == ((dataStartPosition + bufferSize)))
                    {
                        retVal = "ChunkSaved";
                    }
                    else
                    {
                        retVal = "ErrorSave " + len.ToString();
                    }
                }
                else
                {
                    // A final chunk whose file length differs from the total leaves retVal empty.
                    if (len == totalDatabaseSize)
                    {
                        retVal = "FileSaved";
                    }
                }

                return retVal;

            }
            catch (System.Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // The exception message becomes the return value, so the caller sees neither
                // ChunkSaved nor FileSaved.
                return retVal = ex.Message;
            }
        }

        /// <summary>
        /// GC Collect
        /// </summary>
        public void Dispose()
        {
            // Forces a full collection of every generation; nothing specific to this instance is
            // released.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Empties the database file.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        public void EmptyDbFile(string dbName)
        {
            try
            {
                var fileName = dbName;

                var externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                var path = global::System.IO.Path.Combine(externalStoragePath, "..", "databases");

                var dbPath = global::System.IO.Path.Combine(path, fileName);

                // A missing file is skipped; the next GetConnection for this name seeds it again
                // from the assets.
                if (File.Exists(dbPath))
                {
                    File.Delete(dbPath);
                }
            }
            catch (System.Exception ex)
            {
                string strErrorMessage = ex.Message;
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
    }
}
