/*
 * Contract for the SQLite layer. It opens connections and gives file paths by database name,
 * restores a database from bytes either whole or in chunks from an offset, runs two async inserts
 * on a connection, and empties a database file.
 */
using System.Threading.Tasks;
using SQLite;

namespace TheInventoryManager.SQLiteConnectivity
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection(string dbName);

        string GetDatabasePath(string dbName);

        SQLiteConnection GetConnections(string dbName);
        SQLiteConnection GetConnectionFromFile(string dbName);

        void RestoreConnection(string dbName, byte[] bytes);
        Task<string> RestoreConnection(string dbName, byte[] buffer, int dataStartPosition, int totalDatabaseSize, int bufferSize);

        Task<bool> InsertTimDB(SQLiteConnection sQLiteConnection);
         Task<bool> InserTemplateDb(SQLiteConnection sQLiteConnection);
        void EmptyDbFile(string dbName);

    }
}
