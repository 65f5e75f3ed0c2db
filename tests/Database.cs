using System.Configuration;
using Mono.Data.Sqlite;

namespace Tests
{
    /// <summary>
    /// Reads and writes the program's SQLite database (the connection string AsDB of the service's App.config).
    /// </summary>
    internal static class Database
    {
        public static object Scalar(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["AsDB"].ConnectionString))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
