/*
 * Records an operator action as an operation log entry through the ASDB remote object, after first
 * writing a low-level trace line that names the overload called. The private constructor stops
 * callers creating instances, so only the static Write overloads are used. One overload takes the
 * user from the currently logged-on user's sequence number, and the other forwards a
 * caller-supplied user ID string. Callers pass 0 for equipment or camera IDs that do not apply.
 */
namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    using Lorvolin.Bus.Asx.Logic.ASDBRemoteObject;
    using FW;
    using FW.Account;
    using FW.APLogLib;

    /// <summary>
    /// 操作ログ記録クラスです。
    /// </summary>
    public sealed class OperationLogWriter
    {
        #region コンストラクタ

        /// <summary>
        /// インスタンスを生成しません。
        /// </summary>
        private OperationLogWriter()
        {

        }
        #endregion
        #region staticメソッドの定義
        /// <summary>
        /// 操作ログの記録を行います。
        /// </summary>
        /// <param name="logContents">ログ内容</param>
        /// <param name="logEquipmentId">設備Id(ない場合は0)</param>
        /// <param name="logCameraId">カメラId(ない場合は0)</param>
        /// <param name="screenId">操作を行った画面のID</param>
        public static void Write(string logContents, int logEquipmentId, int logCameraId, string screenId)
        {
            FW.APLogLib.APLog.Print(
                "TRACE",
                FW.APLogLib.APLog.LogLevel.LOW,
                "OperationLogWriter.Write(string logContents, int logEquipmentId, int logCameraId, string screenId)");

            // Stays 0 when no user is logged on, so the entry is still written, with user sequence
            // 0.
            int userSeq = 0;

            if (PermissionController.Instance.LogOnUserInfo != null)
            {
                userSeq = PermissionController.Instance.LogOnUserInfo.UserSeq;
            }

            // The int userSeq selects the integer-user form of AddOperationLog, while the other
            // Write passes a string.
            ASDBRemoteObjectManager.Instance.ASDB.AddOperationLog(logContents, logEquipmentId, logCameraId, userSeq, screenId);
        }
        /// <summary>
        /// 操作ログの記録を行います。
        /// </summary>
        /// <param name="logContents">ログ内容</param>
        /// <param name="logEquipmentId">設備Id(ない場合は0)</param>
        /// <param name="logCameraId">カメラId(ない場合は0)</param>
        /// <param name="screenId">操作を行った画面のID</param>
        /// <param name="userID">ユーザーID</param>
        public static void Write(string logContents, int logEquipmentId, int logCameraId, string screenId, string userID)
        {
            FW.APLogLib.APLog.Print(
                "TRACE",
                FW.APLogLib.APLog.LogLevel.LOW,
                "OperationLogWriter.Write(string logContents, int logEquipmentId, int logCameraId, string screenId, string userID)");

            // No logged-on-user lookup is made here, and userID is forwarded exactly as the caller
            // gave it.
            ASDBRemoteObjectManager.Instance.ASDB.AddOperationLog(logContents, logEquipmentId, logCameraId, userID, screenId);
        }
        #endregion
    }
}
