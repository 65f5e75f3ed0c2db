/*
 * Writes rows to the four log tables on the connection opened by the base class, each method
 * returning 0 on success and -1 on failure. Alarm inserts also trim T_ALARM_LOG to the configured
 * maximum in the same command. UpdateSimilarAlarmLog lets a caller fold a repeated alarm into its
 * latest matching row instead of inserting a new one. Operation and system-error rows take their
 * time from DateTime.UtcNow; the other tables store the times passed in.
 */
using System;
using Lorvolin.Bus.Asx.FW.Common;
using Mono.Data.Sqlite;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// アラーム、ハードウェアエラー、システムエラー、操作の各ログを書き込みます。
    /// </summary>
    public class LogInfo : AsDBAccess
    {
        private const string InsertAlarmLog = "INSERT INTO T_ALARM_LOG (OccurrenceTime, Message, EquipmentId, CameraId, Summertime, TimeZone, SubCategory, Category, IsCamera, LastTime, AlarmCount) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, 1);" +
            " DELETE FROM T_ALARM_LOG WHERE AlarmLogId NOT IN (SELECT AlarmLogId FROM T_ALARM_LOG ORDER BY AlarmLogId DESC LIMIT @p10)";

        /// <summary>アラームログを追加し、上限件数を超えた古いログを削除します。</summary>
        public int AddAlarmLog(DateTime occurrenceTime, string message, int equipmentId, int cameraId, bool summertime, int timeZone, byte subCategory, int category, DateTime lastTime)
        {
            // IsCamera is passed as null, so this overload stores NULL in that column.
            return Execute(InsertAlarmLog, occurrenceTime, message, equipmentId, cameraId, summertime, timeZone, subCategory, category, null, lastTime, ConstantManager.Instance.MaxAlarmLogCount);
        }

        /// <summary>アラームログを追加し、上限件数を超えた古いログを削除します。</summary>
        /// <param name="isCamera">カメラ機器からのアラームか</param>
        public int AddAlarmLog(DateTime occurrenceTime, string message, int equipmentId, int cameraId, bool summertime, int timeZone, byte subCategory, int category, bool isCamera, DateTime lastTime)
        {
            return Execute(InsertAlarmLog, occurrenceTime, message, equipmentId, cameraId, summertime, timeZone, subCategory, category, isCamera, lastTime, ConstantManager.Instance.MaxAlarmLogCount);
        }

        /// <summary>
        /// メッセージ、カテゴリ、機器、カメラが同じ最新のアラームログの最終時刻を更新し、件数を 1 増やします。
        /// 更新したログの ID を uniqueId に返します (無ければ 0)。
        /// </summary>
        /// <param name="occurrenceTime">発生時刻 (使用しません)</param>
        /// <param name="lastTime">最終時刻</param>
        /// <param name="summertime">サマータイム (使用しません)</param>
        /// <param name="timeZone">タイムゾーン (使用しません)</param>
        /// <param name="isRecorder">レコーダーからのアラームか (使用しません)</param>
        public int UpdateSimilarAlarmLog(DateTime occurrenceTime, DateTime lastTime, bool summertime, int timeZone, string message, int category, int equipmentId, int cameraId, bool isRecorder, ref int uniqueId)
        {
            uniqueId = 0;
            try
            {
                object id;
                // Only the newest matching row by AlarmLogId is chosen; the time, summer-time,
                // time-zone and recorder arguments play no part in the match.
                using (SqliteCommand command = CreateCommand("SELECT AlarmLogId FROM T_ALARM_LOG WHERE Message = @p0 AND Category = @p1 AND EquipmentId = @p2 AND CameraId = @p3 ORDER BY AlarmLogId DESC LIMIT 1", message, category, equipmentId, cameraId))
                {
                    id = command.ExecuteScalar();
                }
                // No matching row returns 0 with uniqueId still 0, so a 0 result with uniqueId 0
                // means nothing was updated.
                if (id == null)
                {
                    return 0;
                }
                // Execute catches its own errors, so a failed update returns -1 already logged and
                // uniqueId stays 0.
                int result = Execute("UPDATE T_ALARM_LOG SET LastTime = @p0, AlarmCount = AlarmCount + 1 WHERE AlarmLogId = @p1", lastTime, id);
                if (result == 0)
                {
                    // Convert handles the boxed integer type returned by ExecuteScalar; this is
                    // the ID of the row just updated.
                    uniqueId = Convert.ToInt32(id);
                }
                return result;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>ハードウェアエラーログを追加します。</summary>
        public int AddHardwareErrorLog(DateTime occurrenceTime, string message, int equipmentId, int cameraId, bool summertime, int timeZone, byte subCategory, int category)
        {
            return Execute("INSERT INTO T_HARDWARE_ERROR_LOG (OccurrenceTime, Message, EquipmentId, CameraId, Summertime, TimeZone, SubCategory, Category) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                occurrenceTime, message, equipmentId, cameraId, summertime, timeZone, subCategory, category);
        }

        /// <summary>システムエラーログを現在時刻 (UTC) で追加します。</summary>
        public int AddSystemErrorLog(string messageKey, int equipmentId, int cameraId, int detail)
        {
            // Unlike the hardware log, the time comes from the clock here, not from the caller.
            return Execute("INSERT INTO T_SYSTEM_ERROR_LOG (OccurrenceTime, MessageKey, EquipmentId, CameraId, Detail) VALUES (@p0, @p1, @p2, @p3, @p4)",
                DateTime.UtcNow, messageKey, equipmentId, cameraId, detail);
        }

        /// <summary>操作ログを現在時刻 (UTC) で追加します。</summary>
        public int AddOperationLog(string contents, int equipmentId, int cameraId, int userSeq, string screenId)
        {
            return WriteOperationLog(contents, equipmentId, cameraId, userSeq, null, screenId);
        }

        /// <summary>操作ログを現在時刻 (UTC) で追加します。</summary>
        public int AddOperationLog(string contents, int equipmentId, int cameraId, string userId, string screenId)
        {
            return WriteOperationLog(contents, equipmentId, cameraId, null, userId, screenId);
        }

        /// <summary>
        /// The identifier not supplied is passed as null and stored as NULL, so a row carries
        /// either UserSeq or UserId.
        /// </summary>
        private int WriteOperationLog(string contents, int equipmentId, int cameraId, int? userSeq, string userId, string screenId)
        {
            // A null int? boxes to null, which CreateCommand turns into DBNull.
            return Execute("INSERT INTO T_OPERATION_LOG (OccurrenceTime, Contents, EquipmentId, CameraId, UserSeq, UserId, ScreenId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                DateTime.UtcNow, contents, equipmentId, cameraId, userSeq, userId, screenId);
        }
    }
}
