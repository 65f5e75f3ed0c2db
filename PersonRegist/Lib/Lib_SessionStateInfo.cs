/*
 * Session types for registration: the registration kind and the server state, plus ErrResult and
 * PersonData. ErrResult carries a state and an error code into CommonUtil.ShowErrorDialog and is
 * built either from a state alone or from a response header and an index. PersonData holds one
 * person as the list screen keeps them and can be copied field by field through its copy
 * constructor.
 */
namespace Lib_SessionStateInfo
{
    using System;
    using System.Windows.Media.Imaging;
    using FaceMatchingMain;

    /// <summary>
    /// 登録種別
    /// </summary>
    public enum REGIST_CLASS
    {
        /// <summary>ファイルから新規登録</summary>
        FILE_NEW,
        /// <summary>ファイルから登録済みの人物へ顔を追加</summary>
        FILE_ADD,
        /// <summary>画面の顔を新規登録</summary>
        DISP_NEW,
        /// <summary>画面の人物へ顔を追加</summary>
        DISP_ADD
    }

    /// <summary>
    /// サーバー状態
    /// </summary>
    public enum SERVER_STATUS
    {
        /// <summary>登録できる</summary>
        SERVER_OK,
        /// <summary>接続できない、または異常応答</summary>
        SERVER_NG,
        /// <summary>登録人数が上限</summary>
        REGIST_MAX,
        /// <summary>表示人数が上限</summary>
        DISPLAY_MAX
    }

    /// <summary>
    /// エラー内容
    /// </summary>
    public class ErrResult
    {
        /// <summary>サーバー状態</summary>
        public SERVER_STATUS Status;
        /// <summary>エラーコード</summary>
        public string ErrorCode = "";

        /// <summary>
        /// サーバー状態によるエラー
        /// </summary>
        /// <param name="status">サーバー状態</param>
        public ErrResult(SERVER_STATUS status)
        {
            // ErrorCode stays "", so a SERVER_NG result built here shows a blank code in the
            // dialog.
            Status = status;
        }

        /// <summary>
        /// 応答ヘッダによるエラー
        /// </summary>
        /// <param name="index">ヘッダ値の位置</param>
        /// <param name="header">応答ヘッダ</param>
        public ErrResult(int index, InterfaceHeader header)
        {
            // This constructor always reports SERVER_NG; the limit states come only from the other
            // constructor.
            Status = SERVER_STATUS.SERVER_NG;
            // A null array, or an index past the end of the array, leaves ErrorCode as "". With
            // XErrorCode {"E1","E2"}, index 1 gives "E2" and index 2 gives "".
            if (header.XErrorCode != null && header.XErrorCode.Length > index)
            {
                ErrorCode = header.XErrorCode[index];
            }
        }
    }

    /// <summary>
    /// 人物データ
    /// </summary>
    public class PersonData
    {
        /// <summary>登録ID</summary>
        public string rt_alarm_matching_info_id;
        /// <summary>代表顔画像</summary>
        public BitmapImage faceImage;
        /// <summary>代表顔画像のファイル</summary>
        public string faceImagePath;
        /// <summary>登録日時(表示用)</summary>
        public string registrationDateText;
        /// <summary>登録日時</summary>
        public DateTime registrationDate;
        /// <summary>氏名(名 姓)</summary>
        public string name;
        /// <summary>区分</summary>
        public string category;
        /// <summary>表示状態</summary>
        public string display_status;
        /// <summary>登録済みか</summary>
        public bool registered;
        /// <summary>一覧で選択中か</summary>
        public bool selected;
        /// <summary>類似度(1000倍)</summary>
        public string sensitivity;
        /// <summary>照合状態</summary>
        public string matchingStatus;
        /// <summary>年齢</summary>
        public string age;
        /// <summary>性別(表示名)</summary>
        public string sex;
        /// <summary>備考</summary>
        public string remarks;
        /// <summary>有効期限</summary>
        public string expireDate;
        /// <summary>期限切れ時の処理</summary>
        public string deleteType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PersonData(string rt_alarm_matching_info_id, BitmapImage faceImage, string faceImagePath, string registrationDateText,
                          DateTime registrationDate, string name, string category, string display_status, bool registered, bool selected, string sensitivity)
        {
            // Six fields (matchingStatus, age, sex, remarks, expireDate, deleteType) are not set
            // here and stay null until assigned.
            this.rt_alarm_matching_info_id = rt_alarm_matching_info_id;
            this.faceImage = faceImage;
            this.faceImagePath = faceImagePath;
            this.registrationDateText = registrationDateText;
            this.registrationDate = registrationDate;
            this.name = name;
            this.category = category;
            this.display_status = display_status;
            this.registered = registered;
            this.selected = selected;
            this.sensitivity = sensitivity;
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="src">写す元</param>
        public PersonData(PersonData src)
            : this(src.rt_alarm_matching_info_id, src.faceImage, src.faceImagePath, src.registrationDateText, src.registrationDate,
                   src.name, src.category, src.display_status, src.registered, src.selected, src.sensitivity)
        {
            // These are the fields that the main constructor leaves out; a new field must be
            // copied here as well, or copies lose it. The image is shared, not duplicated, because
            // BitmapImage is a reference type.
            matchingStatus = src.matchingStatus;
            age = src.age;
            sex = src.sex;
            remarks = src.remarks;
            expireDate = src.expireDate;
            deleteType = src.deleteType;
        }
    }
}
