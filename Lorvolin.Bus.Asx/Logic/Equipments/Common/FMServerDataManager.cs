/*
 * Holds one shared instance that supplies the face-search alarm log text and pulls the error ID
 * out of a server error message.
 */
namespace Lorvolin.Bus.Asx.Logic.Equipments.Common
{
    /// <summary>
    /// 顔認証サーバーのデータを扱います。
    /// </summary>
    public class FMServerDataManager
    {
        private static readonly FMServerDataManager _instance = new FMServerDataManager();

        /// <summary>唯一のインスタンス</summary>
        public static FMServerDataManager Instance
        {
            get { return _instance; }
        }

        /// <summary>顔検索ヒットのアラームログ文字列</summary>
        public string FaceSeachAlarmMsg
        {
            get { return "FACE SEARCH ALARM"; }
        }

        /// <summary>"KEY=VALUE" の並びから ERRORID の値を返します。無ければ msg をそのまま返します。</summary>
        public string ConvertFMServerErrorMessageToErrorID(string msg)
        {
            // Tokens are split on single spaces and the first one starting with ERRORID= wins, so
            // "STATUS=NG ERRORID=E12 X=1" gives "E12"; without such a token the whole message
            // comes back.
            foreach (string item in msg.Split(' '))
            {
                if (item.StartsWith("ERRORID="))
                {
                    return item.Substring("ERRORID=".Length);
                }
            }
            return msg;
        }
    }
}
