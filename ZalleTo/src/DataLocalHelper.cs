using SQLite;

namespace ZalleTo
{
    /// <summary>
    /// The one local database connection, opened at the platform's DB path with every local table
    /// created. A new path (another ISettings) opens a new connection.
    /// </summary>
    public static class DataLocalHelper
    {
        private static SQLiteConnection connection;
        private static readonly object connectionLock = new object();

        public static SQLiteConnection GetConnection()
        {
            string path = Settings.GetDBPath();
            lock (connectionLock)
            {
                if (connection == null || connection.DatabasePath != path)
                {
                    var conn = new SQLiteConnection(path);
                    conn.CreateTable<ConfigLocal>();
                    conn.CreateTable<UserStateLocal>();
                    conn.CreateTable<SyvilinSolutionsLocal>();
                    conn.CreateTable<SyvilinUserLocal>();
                    connection = conn;
                }
                return connection;
            }
        }
    }
}
