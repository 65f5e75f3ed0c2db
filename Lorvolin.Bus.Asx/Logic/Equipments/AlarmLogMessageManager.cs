/*
 * Holds the message elements from alarmlogmessage.xml and returns the text of the first one, in
 * file order, that AlarmXmlTable.Match accepts for category, subcategory, reason and reader
 * number.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// アラームログ文字列のテーブル (alarmlogmessage.xml) を扱います。
    /// </summary>
    public class AlarmLogMessageManager
    {
        private static readonly AlarmLogMessageManager _instance = new AlarmLogMessageManager();
        private List<XElement> _messages = new List<XElement>();

        /// <summary>唯一のインスタンス</summary>
        public static AlarmLogMessageManager Instance
        {
            get { return _instance; }
        }

        /// <summary>テーブルを読み込みます。</summary>
        public void Load()
        {
            // Replaces the list in one assignment, so lookups never see a partly loaded table.
            _messages = AlarmXmlTable.Load("alarmlogmessage.xml", "message");
        }

        /// <summary>一致する項目の文字列 (detail があれば空白の後に続けます) を返します。無ければ ""。</summary>
        public string GetMessage(int category, byte subCategory, byte reason, string detail, short readerNo)
        {
            foreach (XElement m in _messages)
            {
                if (AlarmXmlTable.Match(m, "category", category) && AlarmXmlTable.Match(m, "subcategory", subCategory)
                    && AlarmXmlTable.Match(m, "reason", reason) && AlarmXmlTable.Match(m, "readerno", readerNo))
                {
                    string text = (string)m.Attribute("text");
                    // Example: text "Door open" with detail "R2" gives "Door open R2"; a null or
                    // empty detail returns the text alone.
                    return string.IsNullOrEmpty(detail) ? text : text + " " + detail;
                }
            }
            return "";
        }
    }
}
