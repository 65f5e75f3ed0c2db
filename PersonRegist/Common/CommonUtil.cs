/*
 * Shared helpers for the registration screens: timestamped Trace logging, similarity formatting,
 * interface URL building, the parameter-info query and error dialogs. GetServerVersion calls
 * GetParamInfo, which builds its URL with GetInterfaceUrl and posts through JsonUtil; the response
 * header decides whether the body is parsed. CategoryList and FMUnitVersion are plain shared state
 * that callers set.
 */
namespace PersonRegist
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using FaceMatchingMain;
    using Lib_SessionStateInfo;

    /// <summary>
    /// 共通処理
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// ログレベル
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// Log writes the member name, so these appear as [Debug] or [Error].
            /// </summary>
            Debug,
            Error
        }

        /// <summary>区分一覧(区分コード, 表示名)。呼び出し元が設定する</summary>
        public static SortedList<int, string> CategoryList { get; set; } = new SortedList<int, string>();

        /// <summary>接続中の認証ユニットのバージョン</summary>
        public static int FMUnitVersion { get; set; }

        /// <summary>
        /// 操作ログを出力する
        /// </summary>
        /// <param name="operation">操作</param>
        /// <param name="formName">画面名</param>
        /// <param name="detail">詳細</param>
        public static void OpLog(string operation, string formName, string detail)
        {
            // The screen name comes before the operation in the output line.
            Trace.WriteLine(string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [OPE] {1} {2} {3}", DateTime.Now, formName, operation, detail));
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="category">出力元</param>
        /// <param name="level">レベル</param>
        /// <param name="message">内容</param>
        public static void Log(string category, Level level, string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, level, category, message));
        }

        /// <summary>
        /// 類似度を小数2桁の文字列("0.58"の形)にする
        /// </summary>
        /// <param name="value">類似度("."区切り、または現在のカルチャの表記)</param>
        /// <returns>類似度の文字列</returns>
        public static string GetSimilarityString(string value)
        {
            double similarity;
            // The invariant culture is tried first so "0.583" always parses. A comma-decimal form
            // such as "0,583" fails there and falls through to the current culture, and both give
            // "0.58". Text that neither culture accepts throws FormatException.
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out similarity))
            {
                similarity = double.Parse(value, NumberStyles.Float, CultureInfo.CurrentCulture);
            }
            return similarity.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// IFのURLを作る
        /// </summary>
        /// <param name="ifPath">IFのパス</param>
        /// <param name="ipAddr">サーバーのIPアドレス</param>
        /// <param name="port">サーバーのポート番号</param>
        /// <returns>URL</returns>
        public static string GetInterfaceUrl(string ifPath, string ipAddr, string port)
        {
            return XmlConfig.GetXmlConfigInfo(XmlConfig.SRV_PROTCOL) + "://" + ipAddr + ":" + port + ifPath;
        }

        /// <summary>
        /// サーバーのバージョンをパラメータ取得IFで問い合わせる
        /// </summary>
        /// <param name="ipAddr">サーバーのIPアドレス</param>
        /// <param name="port">サーバーのポート番号</param>
        /// <returns>バージョン(応答が得られないときは0)</returns>
        public static int GetServerVersion(string ipAddr, string port)
        {
            try
            {
                // A fresh header is used because only the body matters here.
                dynamic data = GetParamInfo(ipAddr, port, new InterfaceHeader());
                // Every failure ends as 0, through either the null check or the catch: no
                // response, NG status, a missing version member, or a value that cannot be
                // converted.
                return data == null ? 0 : Convert.ToInt32(data.version);
            }
            catch (Exception ex)
            {
                Log("CommonUtil", Level.Error, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// サーバーのパラメータをパラメータ取得IFで問い合わせる
        /// </summary>
        /// <param name="ipAddr">サーバーのIPアドレス</param>
        /// <param name="port">サーバーのポート番号</param>
        /// <param name="header">応答ヘッダの格納先</param>
        /// <returns>パラメータ(異常応答のときはnull)</returns>
        public static dynamic GetParamInfo(string ipAddr, string port, InterfaceHeader header)
        {
            JsonUtil json = new JsonUtil();
            // The body is an empty JSON object, and the URL path comes from configuration.
            string ret = json.PostJson(GetInterfaceUrl(XmlConfig.GetXmlConfigInfo(XmlConfig.IFURL_PARAMINFO), ipAddr, port), "{}", header);
            // PostJson starts X-Status at NG and keeps it when the server is unreachable or sends
            // no X-Status, so those cases also return null.
            return header.XStatus[0] == FaceMatchingConst.RES_NG ? null : json.JsonToDynamicData(ret);
        }

        /// <summary>
        /// エラー内容を表示する
        /// </summary>
        /// <param name="err">エラー内容</param>
        /// <param name="owner">親ウィンドウ</param>
        public static void ShowErrorDialog(ErrResult err, Window owner)
        {
            string message;
            if (err.Status == SERVER_STATUS.REGIST_MAX)
            {
                message = Properties.Resources.STR_03_046;
            }
            else if (err.Status == SERVER_STATUS.DISPLAY_MAX)
            {
                message = Properties.Resources.STR_03_047;
            }
            else
            {
                // Any other status, including SERVER_NG, shows the generic message with the error
                // code. That code is empty for an ErrResult built from a status alone.
                message = string.Format(Properties.Resources.STR_03_048, err.ErrorCode);
            }
            MessageBox.Show(owner, message, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
