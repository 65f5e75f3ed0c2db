/*
 * Three IAlarmProcessor implementations each pick their work from the alarm kind, which is the top
 * three bits of the base message's alarm type. A shared helper class supplies that kind, the log
 * text and the MainAP remote proxy. Kind 1 writes alarm logs and notifies MainAP only on popup,
 * kind 2 writes hardware error logs and notifies, and kind 3 only notifies. Each processor repeats
 * its work once per camera ID, and all log writes are serialized through a lock on
 * SyteTix.SyncObjectForAddLog.
 */
using Lorvolin.Bus.Asx.FW.RemoteObjects;
using Lorvolin.Bus.Asx.Gui.MainAPRemote;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Lorvolin.Bus.Asx.Logic.Equipments;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// プロセッサ共通の処理
    /// </summary>
    internal static class AlarmProcessorCommon
    {
        /// <summary>
        /// Compared with the Type.Name of configured well-known client entries, so it must equal
        /// the remote class's simple name.
        /// </summary>
        private const string MAINAP = "MainAPRemoteObject";

        /// <summary>アラーム種別(基本メッセージのアラームタイプ上位3ビット)</summary>
        public static int GetKind(ReceivedDataInfo rdi)
        {
            // AlarmType is a byte, so shifting by 5 leaves 0-7. For example, 0x25 gives kind 1 and
            // 0x60 gives kind 3.
            return rdi.AlarmData.BaseMsg.AlarmType >> 5;
        }

        /// <summary>ログ文言: 拡張メッセージの文字列、なければカテゴリの文言</summary>
        public static string GetMessage(ReceivedDataInfo rdi)
        {
            // Non-empty extension text wins. Otherwise the text is looked up by category and
            // message ID, which are both 0 when the packet had no extension.
            if (!string.IsNullOrEmpty(rdi.AlarmData.ExtMsg.MsgData))
            {
                return rdi.AlarmData.ExtMsg.MsgData;
            }
            return AlarmCategoryManager.Instance.GetMessageText(rdi.AlarmData.Category, rdi.AlarmData.MsgId);
        }

        /// <summary>MainAPのリモートオブジェクト。未設定ならnull</summary>
        public static MainAPRemoteObject GetMainAP()
        {
            // Returns null here so that GetRemoteObjectClient is never called for a name with no
            // configured entry.
            if (!RemoteObjectManager.Instance.CheckRemoteObjectClient(MAINAP))
            {
                return null;
            }
            return (MainAPRemoteObject)RemoteObjectManager.Instance.GetRemoteObjectClient(MAINAP);
        }
    }

    /// <summary>
    /// アラーム通知(種別1)
    /// </summary>
    public class AlarmNotificationProcessor : IAlarmProcessor
    {
        public bool CanProcess(ReceivedDataInfo rdi)
        {
            return AlarmProcessorCommon.GetKind(rdi) == 1;
        }

        public void Process(ReceivedDataInfo rdi, bool isAllSame)
        {
            string message = AlarmProcessorCommon.GetMessage(rdi);
            // The proxy is fetched only when Popup is set, so without Popup a kind 1 alarm is
            // logged but not sent to MainAP.
            MainAPRemoteObject mainAP = rdi.Popup ? AlarmProcessorCommon.GetMainAP() : null;
            foreach (int cameraId in rdi.CameraIdList)
            {
                // When IsFourStreamMatch is false, the alarm log is skipped but MainAP is still
                // notified, with the flag passed through.
                if (rdi.IsFourStreamMatch)
                {
                    using (LogInfo logInfo = new LogInfo())
                    {
                        // The lock serializes log writes with every other holder of the same sync
                        // object. Each camera opens and disposes its own LogInfo.
                        lock (SyteTix.SyncObjectForAddLog)
                        {
                            logInfo.AddAlarmLog(rdi.Gmt, message, rdi.EquipmentId, cameraId, rdi.Summertime, rdi.TimeZone,
                                (byte)rdi.AlarmData.MsgId, rdi.AlarmData.Category, rdi.Gmt);
                        }
                    }
                }
                if (mainAP != null)
                {
                    mainAP.NotifyAlarm(rdi.Gmt, rdi.TimeZone, rdi.Summertime, rdi.EquipmentId, cameraId, message,
                        rdi.IsFourStreamMatch, isAllSame, rdi.Picout, true, rdi.FMAlarmData);
                }
            }
        }
    }

    /// <summary>
    /// エラー通知(種別2): ハードウェアエラーログに書く
    /// </summary>
    public class ErrorNotificationProcessor : IAlarmProcessor
    {
        public bool CanProcess(ReceivedDataInfo rdi)
        {
            return AlarmProcessorCommon.GetKind(rdi) == 2;
        }

        public void Process(ReceivedDataInfo rdi, bool isAllSame)
        {
            string message = AlarmProcessorCommon.GetMessage(rdi);
            // Unlike kind 1, the proxy is fetched regardless of Popup.
            MainAPRemoteObject mainAP = AlarmProcessorCommon.GetMainAP();
            foreach (int cameraId in rdi.CameraIdList)
            {
                using (LogInfo logInfo = new LogInfo())
                {
                    lock (SyteTix.SyncObjectForAddLog)
                    {
                        logInfo.AddHardwareErrorLog(rdi.Gmt, message, rdi.EquipmentId, cameraId, rdi.Summertime, rdi.TimeZone,
                            (byte)rdi.AlarmData.MsgId, rdi.AlarmData.Category);
                    }
                }
                if (mainAP != null)
                {
                    mainAP.NotifyHardwareError(rdi.Gmt, rdi.TimeZone, rdi.Summertime, rdi.EquipmentId, cameraId, message,
                        rdi.AlarmData.Category, rdi.AlarmData.MsgId);
                }
            }
        }
    }

    /// <summary>
    /// 削除通知(種別3): 書き込まずにMainAPへ通知する
    /// </summary>
    public class DeleteNotificationProcessor : IAlarmProcessor
    {
        public bool CanProcess(ReceivedDataInfo rdi)
        {
            return AlarmProcessorCommon.GetKind(rdi) == 3;
        }

        public void Process(ReceivedDataInfo rdi, bool isAllSame)
        {
            // Kind 3 writes no log, so when no MainAP client is configured the notification is
            // simply dropped.
            MainAPRemoteObject mainAP = AlarmProcessorCommon.GetMainAP();
            if (mainAP == null)
            {
                return;
            }
            string message = AlarmProcessorCommon.GetMessage(rdi);
            foreach (int cameraId in rdi.CameraIdList)
            {
                // The match flag is passed as false here, even though ReceivedDataInfo defaults it
                // to true.
                mainAP.NotifyAlarm(rdi.Gmt, rdi.TimeZone, rdi.Summertime, rdi.EquipmentId, cameraId, message,
                    false, isAllSame, rdi.Picout, true, rdi.FMAlarmData);
            }
        }
    }
}
