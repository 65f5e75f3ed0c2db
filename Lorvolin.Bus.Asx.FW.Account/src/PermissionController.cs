/*
 * Holds the single process-wide login state, the UserInfo of the logged-on user, and answers
 * permission queries against it. LoadUserInfo unloads any current user, asks the provider to load
 * remotely, builds a UserInfo from the provider's data set and raises UserInfoLoaded.
 * UnloadUserInfo disposes the user and raises UserInfoUnloaded. QueryCommandCategory checks the
 * user's enabled command groups, while QueryCommand also looks the command up through
 * CommandManager and records the outcome in LastErrorCode. All access goes through Instance, which
 * creates the object lazily under a lock.
 */
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.Commands;

using System;
using System.Linq;

namespace Lorvolin.Bus.Asx.FW.Account
{
    /// <summary>
    /// アプリケーションの権限制御処理を担う静的クラスが継承すべきpublicメンバを定義します。
    /// </summary>
    /// <remarks>
    /// <see cref="LoadUserInfo(IAccountDataProvider)"/>に<see cref="IAccountDataProvider"/>を実装したオブジェクトを渡し、下記のコードでユーザー情報を読み込みます。
    /// <code>
    /// PermissionController.Instance.LoadUserInfo(new DataRemote.UserInfoLoader(new UserLogInInfoDataSet.T_MUSERDataTable(), userInfoTableAdapter));
    /// </code>
    /// クライアントシステムで何かしらの制御を行う際は、上記ユーザー情報読み込み部分に下記のようなコードを追記します。
    /// <code>
    /// PermissionController.Instance.LoadUserInfo(new DataRemote.UserInfoLoader(new UserLogInInfoDataSet.T_MUSERDataTable(), userInfoTableAdapter));
    /// Console.WriteLine("権限情報読み込み完了。現在の操作者は操作{0}番、リストデータの取得を{1}。", PermissionController.Instance.LogOnUserInfo.OperateLevelInfo.OperateLevel, PermissionController.Instance.QueryCommandCategory("M002") ? "許可されています" : "許可されていません");
    /// </code>
    /// <seealso href="..\Specification\権限制御インターフェースについて.XPS"/>
    /// <seealso href="..\Design\プログラムの作り方.XPS~権限制御"/>
    /// <seealso href="..\Specification\運送屋物流用語集_01.001.doc~S8　マスタ登録_S008　職員登録_B.閲覧権無し_用語定義"/>
    /// </remarks>
    public class PermissionController
    {
        public const ulong StatusOk = 0;
        public const ulong StatusUserLogOff = 1;
		public const ulong StatusCommandNotPermitted = 3;
		/// <summary>
		/// StatusCommandNotPermitted is used both for a group the user lacks and for a command that
		/// CommandManager reports as Failed.
		/// </summary>
		public const ulong StatusNotImplemented = 4;

		/// <summary>
		/// 権限情報の読み込みが完了した場合に発生するイベントです。
		/// <seealso cref="Lorvolin.Bus.Asx.FW.Account.PermissionController.LoadUserInfo(Lorvolin.Bus.Asx.FW.Account.IAccountDataProvider)" />
		/// </summary>
		public event EventHandler UserInfoLoaded;

		/// <summary>
		/// 権限情報が消去された場合に発生するイベントです。
		/// </summary>
		public event EventHandler UserInfoUnloaded;

        /// <summary>
        /// シングルトンのため、外部からのインスタンス化を許可しません。
        /// クラスのコンストラクタはprivateで作られているので、
        /// 呼び出しが行われないことを明示する。
        /// </summary>
        private PermissionController()
        {
        }

		/// <summary>
		/// プロセスの異常終了により保存された UserInfo リソースを解放します。
		/// 通常ならばアプリケーションは<see cref="UserInfoUnloaded"/>でリソースを使用後の解法を
		/// 行っているのでほぼ処理は行われません。
		/// </summary>
		~PermissionController()
		{
			if (_logOnUser != null)
			{
				// This disposes a user that was never unloaded. After UnloadUserInfo the reference
				// is null, so nothing happens here.
				_logOnUser.Dispose();
			}
		}

		/// <summary>
		/// <paramref name="userInfoLoader"/>オブジェクトが保持する定義を基にして。サーバから権限情報を読み込みます。
		/// </summary>
		/// <param name="userInfoLoader">権限情報を読み込むオブジェクト。</param>
		/// <returns>読み込みに成功した場合は<see langword="true" />を返します。</returns>
		/// <exception cref="ArgumentNullException"><paramref name="userInfoLoader" />が<see langword="null" />である場合に発生します。</exception>
		public bool LoadUserInfo(IAccountDataProvider userInfoLoader)
		{
			if (userInfoLoader == null)
				throw new ArgumentNullException("userInfoLoader");

			// 権限情報に変更なしで権限情報の読み込み要求（ユーザ変更なしで、パーティションを変更したなど）が
			// あった場合に、以前の権限情報を解放してから読み込む。
			if (IsLogOn)
			{
				// Unloading first makes UserInfoUnloaded fire before the new load, so listeners
				// see a logged-off state even if the new load then throws.
				UnloadUserInfo();
			}

			// A false result becomes an ArgumentException, so this method either returns true or
			// throws.
			if (userInfoLoader.LoadDataRemote())
			{
				// The user is assigned before the event is raised, so handlers already see IsLogOn
				// as true and can query permissions.
				_logOnUser = new UserInfo(userInfoLoader.AccountData);
				if (this.UserInfoLoaded != null)
					this.UserInfoLoaded(this, new EventArgs());
				return true;
			}
			else {
				throw new System.ArgumentException("Incorrect User ID.", "userInfoLoader");
			}
		}

		/// <summary>
		/// ロードしたユーザー情報を開放して<see cref="PermissionController.IsLogOn"/>プロパティを<see langword="false" />にします。
		/// </summary>
		public void UnloadUserInfo()
		{
				if (_logOnUser != null) {
				_logOnUser.Dispose ();
				// The reference is cleared before UserInfoUnloaded is raised, so handlers see
				// IsLogOn as false and every permission query returns false. With no user loaded,
				// the call does nothing and raises no event.
				_logOnUser = null;
					if (this.UserInfoUnloaded != null)
						this.UserInfoUnloaded (this, new EventArgs ());
			}
		}

		/// <summary>
		/// シングルトンオブジェクトを取得します。
		/// </summary>
		public static PermissionController Instance
		{
			get
			{
				// ダブルチェックの原則に基づいた実装
				if (_permissionController == null)
				{
					// Creation is double-checked: the outer test skips the lock once the instance
					// exists, and the inner test stops a second thread that passed the outer test
					// from creating another.
					lock (_syncRoot)
					{
						if (_permissionController == null)
							_permissionController = new PermissionController();
					}
				}
				return _permissionController;
			}
		}		private static PermissionController _permissionController;

		/// <summary>
		/// ユーザーのIDおよびパスワードがサーバの権限情報と一致しているならば <see langword="true" />を返します。
		/// </summary>
		public bool IsLogOn
        {
            get
            {
                return this._logOnUser != null;
            }
        }

        /// <summary>
        /// 現在ログオンしているユーザーの権限情報オブジェクトを取得します。
        /// </summary>
        public UserInfo LogOnUserInfo
        {
            get
            {
                return this._logOnUser;
            }
        }
        private UserInfo _logOnUser;

        /// <summary>
        /// 最後に行った処理でエラーが発生した場合に発生したエラーステータスのエラーコードを返します。
        /// </summary>
        /// <returns>処理が成功している場合は<see cref="StatusOk"/>が返ります。それ以外の場合は何かしらの処理が失敗していることを示します。</returns>
        public ulong LastErrorCode
        {
            get
            {
                return _lastErrorCode;
            }
        }
        /// <summary>
        /// Only QueryCommand sets this field; it starts at zero, which equals StatusOk.
        /// </summary>
        private ulong _lastErrorCode;

        /// <summary>
        /// 指定したコマンドのグループに対して、現在ログオン中のユーザーがコマンドグループ要求を許可されているかどうかを調べます。
        /// </summary>
        /// <param name="commandCategoryName">コマンド実行の権限を担うコマンドのグループ名。</param>
        /// <returns>指定されたユーザーでは指定されたコマンドの実行を許可されているならば <see langword="true"/> を返します。</returns>
        public bool QueryCommandCategory(string commandCategoryName)
        {
            if (IsLogOn == false)
            {
                return false;
            }

            // This delegates to EnableCommandInfoCollection.Contains, an exact, case-sensitive
            // match on the group name.
            return this._logOnUser.OperateLevelInfo.EnableCommands.Contains(commandCategoryName);
        }

		/// <summary>
		/// 任意のコマンド内容の実施が、接続済みのDBサーバ内のテーブル情報と整合性が取れていることと、
		/// 現在のログオン中操作者が、そのコマンド実行の権限を有しているかどうかを判定します。
		/// </summary>
		/// <param name="commandName">問い合わせ処理を行うべきコマンドキー名称。</param>
		/// <param name="queryCommandParameter">コマンド実行に必要な情報を格納したコレクション。</param>
		/// <param name="comInfo">コマンドが指定する引数情報。</param>
		/// <returns>問い合わせを含めたクエリの実行が可能ならばtrueを返す。
		/// </returns>
		public bool QueryCommand(string commandName, QueryCommandParameter queryCommandParameter, out CommandInfo comInfo)
        {
            comInfo = null;
			if (IsLogOn)
			{
				// The group is checked first, so CommandManager.QueryCommand is never called for a
				// command whose group the user lacks, and comInfo then stays null.
				string categoryName = CommandManager.Instance.GetCategoryName(commandName);
				if (QueryCommandCategory(categoryName))
				{
					comInfo = CommandManager.Instance.QueryCommand(commandName, queryCommandParameter);
					switch (comInfo.CommandStatus)
					{
						case CommandStatus.Failed:
							_lastErrorCode = StatusCommandNotPermitted;
							return false;
						case CommandStatus.Nothing:
							_lastErrorCode = StatusNotImplemented;
							return false;
						case CommandStatus.Ok:
							_lastErrorCode = StatusOk;
							return true;
						// Any other status returns false without touching LastErrorCode, so it
						// still holds the code from the previous query.
						default:
							return false;
					}
				}
				else {
					_lastErrorCode = StatusCommandNotPermitted;
					return false;
				}
			}
			else
			{
				// When no user is logged on, comInfo stays null and StatusUserLogOff is recorded.
				_lastErrorCode = StatusUserLogOff;
				return false;
			}
        }

		private static object _syncRoot = new object();
	}
}
