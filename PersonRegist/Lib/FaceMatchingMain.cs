/*
 * Types shared with the authentication server interface. InterfaceHeader receives the X-Status and
 * X-ErrorCode headers from JsonUtil.PostJson, and FaceMatchingConst holds the NG result and the
 * sex codes. DateTimeUtil converts server UTC times, and RegImageCond with its RegFaces list
 * carries one person and their faces into the registration JSON that JsonUtil builds. Header
 * values are arrays, and ErrResult reads the code at a given index.
 */
namespace FaceMatchingMain
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Windows.Media.Imaging;
    using Lib_CFaceDetect;

    /// <summary>
    /// IF応答ヘッダ
    /// </summary>
    public class InterfaceHeader
    {
        /// <summary>処理結果(X-Status)</summary>
        public string[] XStatus;
        /// <summary>エラーコード(X-ErrorCode)</summary>
        public string[] XErrorCode;
    }

    /// <summary>
    /// 顔照合の定数
    /// </summary>
    public static class FaceMatchingConst
    {
        /// <summary>処理結果:異常</summary>
        public const string RES_NG = "NG";
        /// <summary>性別:男性</summary>
        public const string MAN = "0";
        /// <summary>性別:女性</summary>
        public const string WOMAN = "1";
        /// <summary>性別:不明</summary>
        public const string UNKNOWN = "-1";
    }

    /// <summary>
    /// 日時の変換
    /// </summary>
    public static class DateTimeUtil
    {
        /// <summary>
        /// UTCの日時文字列を現地時刻にする
        /// </summary>
        /// <param name="utc">UTCの日時("yyyy-MM-ddTHH:mm:ss"など)</param>
        /// <returns>現地時刻</returns>
        public static DateTime ConvUTCToLocalDateTime(string utc)
        {
            // A string without an offset is taken as UTC and AdjustToUniversal keeps it in UTC, so
            // ToLocalTime applies the machine's zone once; with a zone nine hours ahead,
            // "T00:00:00" becomes 09:00. A string with an explicit offset is converted to UTC
            // first. An unparseable string throws FormatException.
            return DateTime.Parse(utc, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
        }
    }

    /// <summary>
    /// 顔画像登録の条件(人物一人分)
    /// </summary>
    public class RegImageCond
    {
        /// <summary>登録ID</summary>
        public string rtAlearmMatchingInfoId;
        /// <summary>照合リストID</summary>
        public string matching_list_id;
        /// <summary>姓</summary>
        public string lastName;
        /// <summary>名</summary>
        public string firstName;
        /// <summary>年齢</summary>
        public string age;
        /// <summary>性別</summary>
        public string sex;
        /// <summary>備考</summary>
        public string remarks;
        /// <summary>区分</summary>
        public string category;
        /// <summary>表示状態(0:表示、1:非表示)</summary>
        public string display_status;
        /// <summary>類似度(1000倍)</summary>
        public string sensitivity;
        /// <summary>登録状態</summary>
        public string registrationStatus;
        /// <summary>照合状態</summary>
        public string matchingStatus;
        /// <summary>登録画像(追加時はnull)</summary>
        public BitmapImage registeredImgBinary;
        /// <summary>誤登録防止ダイアログ表示済みか</summary>
        public string misinfo_flg;
        /// <summary>顔(RegFaces)の一覧</summary>
        public ArrayList faces;
        /// <summary>有効期限(UTC、yyyy-MM-ddTHH:mm)</summary>
        public string expire_date;
        /// <summary>期限切れ時の処理(2:削除、3:削除しない)</summary>
        public string delete_type_flg;
    }

    /// <summary>
    /// 登録する顔一つ分
    /// </summary>
    public class RegFaces
    {
        /// <summary>画像ID(代表顔は"0")</summary>
        public string imgId;
        /// <summary>顔画像(登録済みの顔はnull)</summary>
        public BitmapImage imgBinary;
        /// <summary>顔の登録ID</summary>
        public string rtAlarmMatchingInfoId;
        /// <summary>目の位置</summary>
        public EyePosition eye = new EyePosition();
    }
}
