/*
 * Reads integer settings from appSettings through a singleton and holds the alarm log limit. The
 * limit stays -1 until ChangeMaxAlarmLog picks a settings key based on the process-wide option
 * list. OptionList is static and can be replaced, so it must be assigned before ChangeMaxAlarmLog
 * for the choice to reflect the enabled options.
 */
using System.Collections.Generic;
using System.Configuration;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// アプリケーション設定 (appSettings) の定数を管理します。
    /// </summary>
    public class ConstantManager
    {
        private static readonly ConstantManager _instance = new ConstantManager();
        private static List<LicenceKeyManage.OptionFunction> _optionList = new List<LicenceKeyManage.OptionFunction>();

        private ConstantManager()
        {
            MaxAlarmLogCount = -1;
        }

        /// <summary>唯一のインスタンス</summary>
        public static ConstantManager Instance
        {
            get { return _instance; }
        }

        /// <summary>有効なオプション機能の一覧</summary>
        public static List<LicenceKeyManage.OptionFunction> OptionList
        {
            get { return _optionList; }
            set { _optionList = value; }
        }

        /// <summary>アラームログの上限件数 (-1: 未設定、上限なし)</summary>
        internal int MaxAlarmLogCount { get; private set; }

        /// <summary>appSettings の値を int で返します。</summary>
        public int GetAsInt(string name)
        {
            // int.Parse throws ArgumentNullException for a missing key and FormatException for
            // text that is not a number.
            return int.Parse(ConfigurationManager.AppSettings[name]);
        }

        /// <summary>オプションに応じてアラームログの上限件数を切り替えます。</summary>
        public void ChangeMaxAlarmLog()
        {
            // Either of the two options selects MaxAlarmLogOption; otherwise MaxAlarmLog is read.
            bool option = OptionList.Contains(LicenceKeyManage.OptionFunction.OriginalAlarmReceive) ||
                OptionList.Contains(LicenceKeyManage.OptionFunction.FourStreamMonitor);
            MaxAlarmLogCount = GetAsInt(option ? "MaxAlarmLogOption" : "MaxAlarmLog");
        }
    }
}
