/*
 * Keeps a two-level lookup, category ID to message ID to text, loaded from alarmcategory.xml
 * through AlarmXmlTable. Until Load runs the table is empty, so ContainsCategory returns false and
 * GetMessageText returns null.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// アラームのカテゴリとメッセージのテーブル (alarmcategory.xml) を扱います。
    /// </summary>
    public class AlarmCategoryManager
    {
        private static readonly AlarmCategoryManager _instance = new AlarmCategoryManager();
        private Dictionary<int, Dictionary<int, string>> _categories = new Dictionary<int, Dictionary<int, string>>();

        /// <summary>唯一のインスタンス</summary>
        public static AlarmCategoryManager Instance
        {
            get { return _instance; }
        }

        /// <summary>テーブルを読み込みます。</summary>
        public void Load()
        {
            // Built in a local dictionary and swapped in at the end, so readers see either the old
            // table or the complete new one, and a load that throws keeps the old table.
            Dictionary<int, Dictionary<int, string>> categories = new Dictionary<int, Dictionary<int, string>>();
            foreach (XElement c in AlarmXmlTable.Load("alarmcategory.xml", "category"))
            {
                Dictionary<int, string> messages = new Dictionary<int, string>();
                foreach (XElement m in c.Elements("message"))
                {
                    // A repeated id overwrites the earlier entry, so the last one in the file
                    // wins; a missing id attribute throws on the int conversion.
                    messages[(int)m.Attribute("id")] = (string)m.Attribute("text");
                }
                categories[(int)c.Attribute("id")] = messages;
            }
            _categories = categories;
        }

        /// <summary>カテゴリがあれば true。</summary>
        public bool ContainsCategory(int category)
        {
            return _categories.ContainsKey(category);
        }

        /// <summary>メッセージの文字列を返します。無ければ null。</summary>
        public string GetMessageText(int category, int msgId)
        {
            Dictionary<int, string> messages;
            string text;
            return _categories.TryGetValue(category, out messages) && messages.TryGetValue(msgId, out text) ? text : null;
        }
    }
}
