using System.Configuration;
using Mono.Data.Sqlite;

namespace Tests
{
    /// <summary>
    /// Reads and writes the program's SQLite database (the connection string AsDB of the service's App.config).
    /// </summary>
    internal static class Database
    {
        /// <summary>The first column of the first row, the values as @p0, @p1 ...</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["AsDB"].ConnectionString))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static void Execute(string sql, params object[] values)
        {
            Scalar(sql, values);
        }
    }
}
