/*
 * Appends one timestamped line per call to APLog.log in the application base directory. A static
 * lock serializes the writes, so concurrent callers in this process do not interleave lines.
 */
using System;
using System.IO;

namespace Lorvolin.Bus.Asx.FW.APLogLib
{
    /// <summary>
    /// アプリケーションログ (APLog.log) を出力します。
    /// </summary>
    public static class APLog
    {
        /// <summary>ログレベル</summary>
        public enum LogLevel { Trace, Error, LOW }

        private static readonly object _lock = new object();

        /// <summary>
        /// 1 行のログを APLog.log に追記します。
        /// </summary>
        public static void Print(string category, LogLevel level, string message)
        {
            // Uses local time rather than UTC, and the level is printed by its enum name, for
            // example [Error].
            string line = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2} {3}", DateTime.Now, level, category, message);
            lock (_lock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "APLog.log"), line + Environment.NewLine);
            }
        }
    }
}
