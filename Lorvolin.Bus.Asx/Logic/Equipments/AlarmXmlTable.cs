/*
 * Reads alarm-rule XML files that sit beside the executable and tests whether any rule element
 * fits an alarm. Load returns the elements, and MatchAny checks each one with Match, where an
 * absent attribute acts as a wildcard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// アラーム関連の XML テーブル (実行ディレクトリ) を読む共通処理です。
    /// </summary>
    internal static class AlarmXmlTable
    {
        /// <summary>ファイル中の要素の一覧を返します。ファイルが無ければ空です。</summary>
        internal static List<XElement> Load(string fileName, string elementName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            // A missing file yields an empty list, so MatchAny then returns false; the file is
            // read again on every call.
            return File.Exists(path) ? XDocument.Load(path).Descendants(elementName).ToList() : new List<XElement>();
        }

        /// <summary>属性が省略されているか、値と一致すれば true。</summary>
        internal static bool Match(XElement element, string attribute, object value)
        {
            XAttribute a = element.Attribute(attribute);
            // An attribute that is present never matches a null value; otherwise its text is
            // compared exactly, so alarmKind 3 matches only alarmtype="3".
            return a == null || (value != null && a.Value == value.ToString());
        }

        /// <summary>alarm 要素のいずれかが一致すれば true (category, msgId が null なら拡張メッセージなし)。</summary>
        internal static bool MatchAny(List<XElement> alarms, object category, object msgId, byte alarmKind, string ipAddress, int cameraNo)
        {
            return alarms.Any(e => Match(e, "category", category) && Match(e, "msgid", msgId) && Match(e, "alarmtype", alarmKind)
                && Match(e, "ipaddress", ipAddress) && Match(e, "camerano", cameraNo));
        }
    }
}
