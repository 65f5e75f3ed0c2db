/*
 * Represents the logged-on user: a user row with sequence number, ID and password, plus
 * access-level, operation-level and camera-partition parts. Each part is built from the first row
 * of its table's default view in one AccountDataSet. PermissionController creates the object after
 * a successful remote load and disposes it on unload. Column values are copied into dictionaries
 * that start read-only, so the getters only read them.
 */
using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 総合権限情報を定義します。
	/// </summary>
	/// <remarks>
	/// 権限未取得時は、それぞれのフィールドに<seealso cref="AccountInfo"/>オブジェクトが格納されており、
	/// 権限取得後はフィールドの<seealso cref="AccountInfo.Readonly"/>を変更することなく<seealso cref="PermissionController.LoadUserInfo(Lorvolin.Bus.Asx.FW.Account.IAccountDataProvider)"/>処理が実行されます。
	/// </remarks>
	public class UserInfo : AccountInfo
	{

		private const string COL_NAME_USER_SEQ = "USER_SEQ";
		private const string COL_NAME_USER_ID = "USER_ID";
		private const string COL_NAME_PASSWORD = "PASSWORD";

		private AccessLevelInfo _accessLevelInfo;
		private OperateLevelInfo _operateLevelInfo;
		private CameraPartitionInfo _cameraPartition;

		/// <summary>
		/// アクセスレベル情報を取得します。
		/// アクセスレベル情報が許可されていない場合は、<see cref="AccountInfo.Readonly"/>を<see langword="true" />、<see cref="AccountInfo.ColumnNames"/>は<see cref="AccessLevelInfo.ColumnNames()"/>を返します。
		/// </summary>
		public AccessLevelInfo AccessLevelInfo
		{
			get
			{
				return _accessLevelInfo;
			}
		}

		/// <summary>
		/// 操作レベル情報を取得します。
		/// 操作レベル情報が許可されていない場合は、<see cref="AccountInfo.Readonly"/>を<see langword="true" />、<see cref="AccountInfo.ColumnNames"/>は<see cref="OperateLevelInfo.ColumnNames()"/>を返します。
		/// </summary>
		public OperateLevelInfo OperateLevelInfo
		{
			get
			{
				return _operateLevelInfo;
			}
		}

		/// <summary>
		/// カメラ選択権限情報を取得します。
		/// カメラ選択権限情報が許可されていない場合は、<see cref="AccountInfo.Readonly"/>を<see langword="true" />、<see cref="AccountInfo.ColumnNames"/>は<see cref="CameraPartitionInfo.ColumnNames()"/>を返します。
		/// </summary>
		public CameraPartitionInfo CameraPartition
		{
			get
			{
				return _cameraPartition;
			}
		}

		/// <summary>
		/// データベースで使用しているユーザー識別シーケンスを取得します。
		/// </summary>
		public int UserSeq
		{
			get
			{
				return (int)Columns[COL_NAME_USER_SEQ];
			}
		}

		/// <summary>
		/// データベースで使用しているユーザー識別名称を取得します。
		/// </summary>
		public string UserId
		{
			get
			{
				return (string)Columns[COL_NAME_USER_ID];
			}
		}

		/// <summary>
		/// ユーザーのパスワード名称を取得します。
		/// </summary>
		public string Password
		{
			get
			{
				return (string)Columns[COL_NAME_PASSWORD];
			}
		}

		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}
		/// <summary>
		/// A field initializer runs before the AccountInfo base constructor, which reads
		/// ColumnNames to copy the user row.
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_USER_SEQ, COL_NAME_USER_ID, COL_NAME_PASSWORD };

		/// <summary>
		/// このクラスのデフォルトコンストラクタを除き、明示的に指定を必要とするコンストラクタが定義されているべきことを示します。
		/// </summary>
		[Obsolete("Use the argument.")]
		internal UserInfo()
		{
			// The parts are empty objects whose values are all null, so their typed getters fail
			// when read.
			_accessLevelInfo = new AccessLevelInfo();
			_operateLevelInfo = new OperateLevelInfo();
			_cameraPartition = new CameraPartitionInfo();
		}

		/// <summary>
		/// 単体の機能でデータベースに接続してユーザー情報を取得する為のコンストラクタ。
		/// 引数に渡す<see cref="DataTable"/>情報は、アプリケーションのユーザー情報取得時に使用するものしか使えません。
		/// </summary>
		internal UserInfo(AccountDataSet accountDataSet) : base(accountDataSet.T_MUSER.DefaultView[0].Row)
		{
			// Each part reads row 0 of its table's default view, so an empty table makes
			// construction throw, and any row filter or sort on the view decides which row is
			// used.
			_accessLevelInfo = new AccessLevelInfo(accountDataSet.T_MEQUIP_ACC_LEVEL.DefaultView[0].Row);
			_operateLevelInfo = new OperateLevelInfo(accountDataSet);
			// CameraPartitionInfo also builds its allowed-camera collection and links it back to
			// itself, which EnableCameraInfoCollection.Contains relies on.
			_cameraPartition = new CameraPartitionInfo(accountDataSet);
		}
	}
}
