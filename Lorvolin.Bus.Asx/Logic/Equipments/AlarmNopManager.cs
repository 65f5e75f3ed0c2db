/*
 * Holds the alarm elements from nopalarm.xml and reports an alarm as needing no notification when
 * AlarmXmlTable.MatchAny finds an entry for it; unlike AlarmMaskingManager the result is not
 * negated.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// 通知不要アラームのテーブル (nopalarm.xml) を扱います。
    /// </summary>
    public class AlarmNopManager
    {
        private static readonly AlarmNopManager _instance = new AlarmNopManager();
        private List<XElement> _alarms = new List<XElement>();

        /// <summary>唯一のインスタンス</summary>
        public static AlarmNopManager Instance
        {
            get { return _instance; }
        }

        /// <summary>テーブルを読み込みます。</summary>
        public void Load()
        {
            // Replaces the whole list at once; calls made before Load use an empty list.
            _alarms = AlarmXmlTable.Load("nopalarm.xml", "alarm");
        }

        /// <summary>通知不要のアラームなら true。</summary>
        public bool IsNopAlarm(int category, int msgId, byte alarmKind, string ipAddress, int cameraNo)
        {
            return AlarmXmlTable.MatchAny(_alarms, category, msgId, alarmKind, ipAddress, cameraNo);
        }

        /// <summary>拡張メッセージのないアラームが通知不要なら true。</summary>
        public bool IsNopAlarmForNoExtMsg(byte alarmKind, string ipAddress, int cameraNo)
        {
            // Category and message ID are passed as null because these alarms have none, so only
            // kind, address and camera take part.
            return AlarmXmlTable.MatchAny(_alarms, null, null, alarmKind, ipAddress, cameraNo);
        }
    }
}
