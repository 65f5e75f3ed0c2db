/*
 * Keeps process-wide configuration in static state: a string table of settings filled lazily with
 * built-in defaults, a table of recognition server entries, and the first server's address, port
 * and key. SetBrokerNode splits comma-separated address, port and key lists into per-index
 * ServerInfo entries. GetAllServer and GetServer read those entries back, and GetBrokerNode reads
 * the index 0 values. GetXmlConfigInfo and SetXmlConfigInfo load the defaults on first use, while
 * the table is empty. XmlWrite saves the current table as XML under the user's local application
 * data folder.
 */
namespace PersonRegist {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// XMLファイルアクセスクラス
	/// </summary>
	public static class XmlConfig {
		/// <summary>
		/// 認識サーバー接続情報構造体
		/// </summary>
		public struct ServerInfo {
			/// <summary>
			/// All fields are strings. The constructor turns the numeric id into text so it can be
			/// matched against the string ids passed to GetServer.
			/// </summary>
			public string IpAddr;		//IPアドレス
			public string Port;			//ポート番号
			public string ServerId;		//サーバーID
			public string EncryptionKey;//生体認証暗号鍵
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="ip">IPアドレス</param>
			/// <param name="port">ポート番号</param>
			/// <param name="svId">サーバーID</param>
			/// <param name="encryptionkey">生体認証暗号鍵</param>
			public ServerInfo(string ip, string port, int svId, string encryptionkey) {
				IpAddr = ip;
				Port = port;
				ServerId = svId.ToString();
				EncryptionKey = encryptionkey;
			}
		}

		#region キー名称

		/// <summary>接続先プロトコル</summary>
		public static readonly string SRV_PROTCOL = "server-protocol";
		/// <summary>IPアドレス</summary>
		public static readonly string SRV_HOST = "server-host";
		/// <summary>接続先ポート</summary>
		public static readonly string SRV_PORT = "server-port";
		/// <summary>認識サーバセッションID取得IF</summary>
		public static readonly string IFURL_SESSIONID = "ifurl-sessionid";
		/// <summary>認識サーバパラメータ取得IF</summary>
		public static readonly string IFURL_PARAMINFO = "ifurl-paraminfo";
		/// <summary>クロスサーチカメラ情報取得IF</summary>
		public static readonly string IFURL_CAMERAINFO = "ifurl-camerainfo";
		/// <summary>ユーザーエージェント</summary>
		public static readonly string REQ_USERAGENT = "request-useragent";
		/// <summary>通信タイムアウト</summary>
		public static readonly string REQ_TIMEOUT = "request-timeout";
		/// <summary>[設定]-[認証]のアラーム自動切換</summary>
		public static readonly string SETTING_ALARMAUTOCHANGE = "facealarm_autochange";
		/// <summary>[設定]-[認証]の類似度表示</summary>
		public static readonly string SETTING_SIMILARITYVISIBLE = "similarity_visible";
		/// <summary>[設定]-[認証]の検索結果一覧表示</summary>
		public static readonly string SETTING_REPORTPAGEVISIBLE = "reportpage_visible";
		/// <summary>[設定]-[認証]の起動時表示ページ</summary>
		public static readonly string SETTING_STARTPAGE = "start_page";

		#endregion
		/// <summary>Xml情報格納ハッシュテーブル</summary>
		private static Hashtable xmlConfig = new Hashtable();
		/// <summary>サーバー情報格納ハッシュテーブル</summary>
		private static Hashtable m_hstServer = new Hashtable();

		/// <summary>
		/// These are the broker node values read by GetBrokerNode. Until SetBrokerNode runs, they
		/// are a null address, port "80" and an empty key.
		/// </summary>
		private static string m_BrokerNodeAddr = null;
		private static string m_BrokerNodePort = "80";
		private static string m_BrokerNodeEncryptKey = string.Empty;

		/// <summary>Xmlファイルパス</summary>
		private static readonly string XML_PATH = "Lorvolin/FaceMatchingConfig.xml";

		/// <summary>
		/// 認証サーバ情報の取得
		/// </summary>
		public static ServerInfo GetBrokerNode() {
			// Builds a new entry on each call from the cached broker fields, so the result
			// reflects the latest SetBrokerNode call.
			ServerInfo stServer = new ServerInfo(m_BrokerNodeAddr, m_BrokerNodePort, 1, m_BrokerNodeEncryptKey);
			return stServer;
		}

		/// <summary>
		/// 認証サーバ情報の設定
		/// </summary>
		/// <param name="addr">認証サーバアドレス(カンマ区切り)</param>
		/// <param name="port">認証サーバポート(カンマ区切り)</param>
		/// <param name="encryptionkey">暗号化された生体認証暗号鍵(カンマ区切り)</param>
		public static void SetBrokerNode(string addr, string port, string encryptionkey) {
			string[] arrSvHost = addr.Split(',');
			string[] arrSvPort = null;
			// An empty or null port list leaves arrSvPort null, so every host below gets port
			// "80".
			if (!string.IsNullOrEmpty(port)) arrSvPort = port.Split(',');
			string[] arrEncrypt = null;
			//生体認証暗号鍵をdecryptする
			if (!string.IsNullOrEmpty(encryptionkey)) {
				// Each comma-separated key is decrypted on its own, so the key list keeps the same
				// index order as the hosts.
				arrEncrypt = encryptionkey.Split(',');
				for (int i=0; i < arrEncrypt.Length; i++) {
					arrEncrypt[i] = CryptgraphyAES.Decrypt(arrEncrypt[i], "REPLACE_WITH_32_CHAR_AES_KEY_000");
				}
			}

			// sPort and sEncryption carry over between iterations, so when fewer ports or keys
			// than hosts are given, later hosts reuse the last one. For example, hosts "a,b,c"
			// with ports "81,82" give a:81, b:82 and c:82, with ids 0, 1 and 2.
			int idx = 0;
			string sPort = "80";
			string sEncryption = string.Empty;
			foreach (string host in arrSvHost) {
				if (arrSvPort != null && arrSvPort.Length > idx) sPort = arrSvPort[idx];
				if (arrEncrypt != null && arrEncrypt.Length > idx) sEncryption = arrEncrypt[idx];
				ServerInfo stSv = new ServerInfo(host, sPort, idx, sEncryption);
				// The index string serves as both the table key and the ServerId.
				m_hstServer.Add(idx.ToString(), stSv);
				idx++;
			}
			m_BrokerNodeAddr = arrSvHost[0];
			// The index 0 host and port become the broker node. When no keys are given, the
			// previous broker key is kept.
			if (string.IsNullOrEmpty(port)) m_BrokerNodePort = "80";
			else m_BrokerNodePort = arrSvPort[0];
			if (arrEncrypt != null && arrEncrypt.Length > 0) {
				m_BrokerNodeEncryptKey = arrEncrypt[0];
			}
		}

		/// <summary>
		/// 全サーバー情報の取得
		/// </summary>
		public static List<ServerInfo> GetAllServer() {
			List<ServerInfo> ret = new List<ServerInfo>();
			try {
				// Hashtable does not keep insertion order, so the list may not follow server id
				// order. On any error, the entries gathered so far are returned.
				foreach (ServerInfo row in m_hstServer.Values) {
					ret.Add(row);
				}
			} catch {
			}
			return ret;
		}

		/// <summary>
		/// サーバー情報の取得
		/// </summary>
		/// <param name="svId">ダウンロード先サーバーID</param>
		public static ServerInfo? GetServer(string svId) {
			ServerInfo? ret = null;
			try {
				// Scans every entry with no early exit, so if several entries share an id the last
				// one visited wins. The result is null when nothing matches.
				foreach (ServerInfo row in m_hstServer.Values) {
					if (row.ServerId == svId) {
						ret = row;
					}
				}
			} catch {
			}
			return ret;
		}

		/// <summary>
		/// Xml情報格納変数から指定キー対応要素を取得
		/// 本IFの呼び出し元で、引数の値が存在するかを判定してください。
		/// </summary>
		/// <param name="target">キー</param>
		/// <returns>キー対応要素</returns>
		public static string GetXmlConfigInfo(string target) {
			try {
				// An empty table is taken as not yet loaded and triggers Initialize. A key absent
				// after loading returns an empty string; for example, start_page has no default
				// and returns "" until it is set.
				string ret = "";

				//既に、Xml情報が記録されている場合、その値をそのまま返す
				if ((xmlConfig != null) && (xmlConfig.Count != 0)) {
					if (xmlConfig.ContainsKey(target)) {
						ret = (string)xmlConfig[target];
					}
				}
				//Xml情報が記録されていない場合、Xml情報の初期化の後、返す
				else {
					Initialize();
					if ((xmlConfig != null) && (xmlConfig.Count != 0)) {
						if (xmlConfig.ContainsKey(target)) {
							ret = (string)xmlConfig[target];
						}
					}
				}
				return ret;
			} catch (System.Exception exp) {
				throw new FaceMatchingException(exp);
			}
		}

		/// <summary>
		/// Xmlデータの初期化
		/// 既定の設定値をXml情報格納変数へ格納
		/// </summary>
		private static void Initialize() {
			// Uses Add, which throws on a key already present, so it runs only while the table is
			// empty. Eight keys get defaults; server host and port, report page visibility and
			// start page are left unset.
			XmlReader reader = null;
			try {
				//接続先サーバー構成
				xmlConfig.Add(SRV_PROTCOL, "http");
				//認識サーバセッションID取得IF
				xmlConfig.Add(IFURL_SESSIONID, @"/ffss/srh/ctl_if0201/get_session_id");
				//認識サーバパラメータ取得IF
				xmlConfig.Add(IFURL_PARAMINFO, @"/ffss/srh/ctl_if0201/get_parameter");
				//認識検索ブローカーカメラ情報取得IF
				xmlConfig.Add(IFURL_CAMERAINFO, @"/ffss/brk/ctl_if0310/get_camera_info_cross_search");
				//ユーザーエージェント
				xmlConfig.Add(REQ_USERAGENT, "Lorvolin Facial Features Search System Client");
				//通信タイムアウト
				xmlConfig.Add(REQ_TIMEOUT, "30000");
				//[設定]-[認証]のアラーム自動切換
				xmlConfig.Add(SETTING_ALARMAUTOCHANGE, true.ToString());
				//[設定]-[認証]の類似度表示
				xmlConfig.Add(SETTING_SIMILARITYVISIBLE, false.ToString());
			} catch (Exception exp) {
				// Failures are rewrapped as FaceMatchingException, like the other public entry
				// points in this class.
				throw new FaceMatchingException(exp);
			} finally {
				if (reader != null) {
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Xml情報格納変数への格納
		/// 本IFの呼び出し元で、引数の値が正しいかを判定し、段階処理によって値を格納してください。
		/// </summary>
		/// <param name="target">設定対象キー</param>
		/// <param name="new_config">設定する要素値</param>
		public static void SetXmlConfigInfo(string target, string new_config) {
			try {
				//既に、Xml情報が記録されている場合
				if ((xmlConfig != null) && (xmlConfig.Count != 0)) {
					//指定キーが存在していたら
					if (xmlConfig.ContainsKey(target)) {
						// An existing key is overwritten and a new one is added, so after the call
						// the key holds the given value either way.
						xmlConfig[target] = new_config;
					}
					//指定キーが存在していなかったら、指定キーを作成して値を代入する
					else {
						xmlConfig.Add(target, new_config);
					}
				}
				//Xml情報が記録されていない場合、Xml情報を初期化した上で値を設定する。
				else {
					// Loading the defaults first matters. If the value were added to an empty
					// table, the table would no longer be empty, and later reads would never load
					// the defaults.
					Initialize();
					//指定キーが存在していたら
					if ((xmlConfig != null) && (xmlConfig.Count != 0)) {
						if (xmlConfig.ContainsKey(target)) {
							xmlConfig[target] = new_config;
						}
						//指定キーが存在していなかったら、指定キーを作成して値を代入する
						else {
							xmlConfig.Add(target, new_config);
						}
					}
				}
			} catch (Exception exp) {
				throw new FaceMatchingException(exp);
			}
		}

		/// <summary>
		/// Xml情報格納変数の内容をXmlファイルへ書き出す
		/// </summary>
		public static void XmlWrite() {
			try {
				// The file goes to a fixed relative path under the current user's local
				// application data folder.
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), XML_PATH);

				//XmlDocumentオブジェクトを作成
				XmlDocument xmlDoc = new XmlDocument();
				//宣言部、ルートを作成して追加
				XmlDeclaration xmlDecl = (XmlDeclaration)xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", null);
				xmlDecl.Encoding = "utf-8";
				xmlDoc.AppendChild(xmlDecl);
				XmlElement root = xmlDoc.CreateElement("config");
				// Each key becomes one child element named after the key, with the value as its
				// text, so keys must be valid XML element names. An empty table produces only an
				// empty config root.
				foreach (string key in xmlConfig.Keys) {
					string value = (string)xmlConfig[key];
					XmlElement normal = xmlDoc.CreateElement(key);
					normal.InnerText = value;
					root.AppendChild(normal);
				}
				//要素を追加
				xmlDoc.AppendChild(root);
				//XMLファイルに保存
				xmlDoc.Save(path);
			} catch (Exception exp) {
				// Save errors, such as a missing folder, surface as FaceMatchingException.
				throw new FaceMatchingException(exp);
			}
		}
	}
}
