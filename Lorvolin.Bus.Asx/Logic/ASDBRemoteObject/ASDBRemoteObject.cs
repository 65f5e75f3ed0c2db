/*
 * Exposes operation-log writes in two forms, one identifying the user by sequence number and one
 * by ID string. Each call forwards to LogInfo and returns its result: 0 on success, -1 on failure.
 */
using Lorvolin.Bus.Asx.Logic.AsDB;

namespace Lorvolin.Bus.Asx.Logic.ASDBRemoteObject
{
    /// <summary>
    /// AsDB へのログ書き込みを提供します。
    /// </summary>
    public class ASDBRemoteObject
    {
        /// <summary>操作ログを追加します。</summary>
        public int AddOperationLog(string contents, int equipmentId, int cameraId, int userSeq, string screenId)
        {
            // A new LogInfo opens its own connection in its constructor, and the using block
            // closes it after the insert, so no connection is held between calls.
            using (LogInfo logInfo = new LogInfo())
            {
                return logInfo.AddOperationLog(contents, equipmentId, cameraId, userSeq, screenId);
            }
        }

        /// <summary>操作ログを追加します。</summary>
        public int AddOperationLog(string contents, int equipmentId, int cameraId, string userId, string screenId)
        {
            using (LogInfo logInfo = new LogInfo())
            {
                return logInfo.AddOperationLog(contents, equipmentId, cameraId, userId, screenId);
            }
        }
    }
}
