/*
 * Exposes one device access-level row as typed properties over the columns ACCESS_LEVEL,
 * EQUIPMENT_LOG_ID and EQUIPMENT_LOG_PASS. The DataRow constructor passes the row to the
 * AccountInfo base, which copies exactly these columns by reading the ColumnNames override. Every
 * property then reads or writes that copied dictionary.
 */
using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 使用を許可された機器のアクセスレベルに関する情報アイテムを定義します。
	/// </summary>
	/// <remarks>
	/// このクラスは単体で使用されることはなく、総合権限情報クラスである<see cref="UserInfo"/>で使用されます。
	/// そのため、コンストラクターはすべてinternalで定義しています。
	/// </remarks>
	public class AccessLevelInfo : AccountInfo
	{

		/// <summary>
		/// 機器のアクセスレベル
		/// </summary>
		private const string COL_NAME_ACCESS_LEVEL = "ACCESS_LEVEL";

		/// <summary>
		/// 機器ログインID
		/// </summary>
		private const string COL_NAME_EQUIPMENT_LOG_ID = "EQUIPMENT_LOG_ID";

		/// <summary>
		/// 機器ログインパスワード
		/// </summary>
		private const string COL_NAME_EQUIPMENT_LOG_PASS = "EQUIPMENT_LOG_PASS";

		/// <summary>
		/// AccessLevelInfoクラスで取り扱うキー名の配列を取得します。
		/// </summary>
		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}
		/// <summary>
		/// A field initializer runs before the AccountInfo base constructor, so the base already
		/// sees these three names when it calls the virtual ColumnNames.
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_ACCESS_LEVEL, COL_NAME_EQUIPMENT_LOG_ID, COL_NAME_EQUIPMENT_LOG_PASS };

		/// <summary>
		/// The constant is a short while AccessLevel is an int, so it widens implicitly when
		/// assigned.
		/// </summary>
		public const short DefaultAccessLevel = 1;


		/// <summary>
		/// 機器のアクセスレベルを取得または設定します。
		/// </summary>
		public int AccessLevel
		{
			get
			{
				// The cast unboxes the stored value, so it fails when the row held a database null
				// or a type other than int.
				return (int)Columns[AccessLevelInfo.COL_NAME_ACCESS_LEVEL];
			}
			set
			{
				// The dictionary starts read-only, so this throws unless Readonly has been set to
				// false first.
				Columns[AccessLevelInfo.COL_NAME_ACCESS_LEVEL] = value;
			}
		}

		/// <summary>
		/// 機器ログインIDを取得または設定します。
		/// </summary>
		public string EquipmentLogId
		{
			get
			{
				return (string)Columns[AccessLevelInfo.COL_NAME_EQUIPMENT_LOG_ID];
			}
			set
			{
				Columns[AccessLevelInfo.COL_NAME_EQUIPMENT_LOG_ID] = value;
			}
		}

		/// <summary>
		/// 機器ログインパスワードを取得または設定します。
		/// </summary>
		public string EquipmentLogPass
		{
			get
			{
				return (string)Columns[AccessLevelInfo.COL_NAME_EQUIPMENT_LOG_PASS];
			}
			set
			{
				Columns[AccessLevelInfo.COL_NAME_EQUIPMENT_LOG_PASS] = value;
			}
		}

		/// <summary>
		/// このクラスのデフォルトコンストラクタを除き、明示的に指定を必要とするコンストラクタが定義されているべきことを示します。
		/// </summary>
		[Obsolete("Use the argument.")]
		internal AccessLevelInfo()
		{
		}

		/// <summary>
		/// DataRowからオブジェクトを構築するコンストラクタ
		/// </summary>
		/// <param name="accountDataRow">アクセスレベル情報を格納する<see cref="DataRow"/>。</param>
		internal AccessLevelInfo(DataRow accountDataRow) : base(accountDataRow)
		{
		}
	}
}
