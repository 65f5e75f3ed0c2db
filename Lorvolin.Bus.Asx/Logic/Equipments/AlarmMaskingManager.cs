/*
 * Holds the alarm elements from alarmpopupmasking.xml and answers whether an alarm should pop up:
 * an alarm matched by an entry is masked, so both methods return the negation of
 * AlarmXmlTable.MatchAny.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// ポップアップしないアラームのテーブル (alarmpopupmasking.xml) を扱います。
    /// </summary>
    public class AlarmMaskingManager
    {
        private static readonly AlarmMaskingManager _instance = new AlarmMaskingManager();
        private List<XElement> _alarms = new List<XElement>();

        /// <summary>唯一のインスタンス</summary>
        public static AlarmMaskingManager Instance
        {
            get { return _instance; }
        }

        /// <summary>テーブルを読み込みます。</summary>
        public void Load()
        {
            _alarms = AlarmXmlTable.Load("alarmpopupmasking.xml", "alarm");
        }

        /// <summary>ポップアップするアラームなら true。</summary>
        public bool IsAlarmPopup(int category, int msgId, byte alarmKind, string ipAddress, int cameraNo)
        {
            return !AlarmXmlTable.MatchAny(_alarms, category, msgId, alarmKind, ipAddress, cameraNo);
        }

        /// <summary>拡張メッセージのないアラームをポップアップするなら true。</summary>
        public bool IsAlarmPopupForNoExtMsg(byte alarmKind, string ipAddress, int cameraNo)
        {
            // Category and message ID are passed as null for alarms without an extended message,
            // leaving alarm kind, IP address and camera number for the match.
            return !AlarmXmlTable.MatchAny(_alarms, null, null, alarmKind, ipAddress, cameraNo);
        }
    }
}
