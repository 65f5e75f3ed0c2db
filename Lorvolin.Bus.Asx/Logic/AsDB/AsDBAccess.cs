/*
 * Base for the AsDB table classes: each instance opens one SQLite connection when constructed and
 * closes it in Dispose, so callers wrap it in using. Derived classes build commands through
 * CreateCommand, which binds arguments by position as @p0, @p1 and so on. They then run Execute
 * for writes or Read<T> to copy result rows onto model properties. Failures are logged through
 * Fail, which returns -1, the error code the derived methods pass back to their callers.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Mono.Data.Sqlite;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// AsDB (接続文字列 "AsDB") への接続を作成時に開き、Dispose で閉じる基底クラスです。
    /// </summary>
    public abstract class AsDBAccess : IDisposable
    {
        private readonly SqliteConnection _connection;

        internal AsDBAccess()
        {
            // Throws NullReferenceException if the configuration has no "AsDB" entry; the
            // constructor then throws and no instance is returned.
            _connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["AsDB"].ConnectionString);
            _connection.Open();
        }

        /// <summary>接続を閉じます。</summary>
        public void Dispose()
        {
            _connection.Dispose();
        }

        /// <summary>値を @p0, @p1 ... のパラメータにしたコマンドを作成します。</summary>
        internal SqliteCommand CreateCommand(string sql, params object[] values)
        {
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Names follow argument position, so values[2] becomes @p2 and one value can be
                // referenced twice in the SQL; null is sent as DBNull and stored as NULL.
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>SQL を実行します。成功で 0、失敗で -1 を返します。</summary>
        internal int Execute(string sql, params object[] values)
        {
            try
            {
                using (SqliteCommand command = CreateCommand(sql, values))
                {
                    command.ExecuteNonQuery();
                }
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>結果の列を同名のプロパティに設定したモデルの一覧を返します。</summary>
        internal Collection<T> Read<T>(string sql, params object[] values) where T : new()
        {
            Collection<T> list = new Collection<T>();
            using (SqliteCommand command = CreateCommand(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    T item = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are matched to properties by exact, case-sensitive name; columns
                        // without a property, and NULL values, are skipped, leaving the property
                        // at its default.
                        PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && !reader.IsDBNull(i))
                        {
                            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            // Unwraps nullable types so a long? property receives a long; a stored
                            // value out of range for the target type throws OverflowException,
                            // which Read leaves to its callers' catch blocks.
                            property.SetValue(item, Convert.ChangeType(reader.GetValue(i), type, CultureInfo.InvariantCulture), null);
                        }
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>例外を APLog に出力し、-1 を返します。</summary>
        internal int Fail(Exception ex)
        {
            // Logs under the runtime type's full name, so a failure in Camera is reported as
            // Camera, not AsDBAccess.
            APLog.Print(GetType().FullName, APLog.LogLevel.Error, ex.ToString());
            return -1;
        }
    }
}
