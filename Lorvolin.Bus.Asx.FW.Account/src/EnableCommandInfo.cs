using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 使用を許可された操作コマンド情報アイテムを定義します。
	/// </summary>
	public class EnableCommandInfo : AccountInfoCollectionItem
	{
		/// <summary>
		/// 操作レベルを取得します。
		/// </summary>
		public int OperateLevel
		{
			get
			{
				return (int)Columns[EnableCommandInfoCollection.COL_NAME_OPERATE_LEVEL];
			}
		}

		/// <summary>
		/// コマンドグループ名称を取得します。
		/// </summary>
		public string CommandCategoryName
		{
			get
			{
				// The cast assumes a string or null; any other type throws InvalidCastException.
				return (string)Columns[EnableCommandInfoCollection.COL_NAME_COMMAND_CATEGORY_NAME];
			}
			internal set
			{
				// This works only while the item is writable, as the parent-only constructor
				// leaves it.
				this.Columns[EnableCommandInfoCollection.COL_NAME_COMMAND_CATEGORY_NAME] = value;
			}
		}
		/// <summary>
		/// このクラスのデフォルトコンストラクタを除き、明示的に指定を必要とするコンストラクタが定義されているべきことを示します。
		/// </summary>
		[Obsolete("Use the argument.")]
		internal EnableCommandInfo()
		{
		}

		/// <summary>
		/// 親コレクションオブジェクトが有するスキーマ構成を利用したオブジェクトを作成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持する操作コマンド情報コレクションオブジェクト。</param>
		internal EnableCommandInfo(EnableCommandInfoCollection parentCollection) : base(parentCollection)
		{
		}

		/// <summary>
		/// 親コレクションオブジェクト、および<see paramref="enableCommandInfoDataRow" />オブジェクトから必要な権限コマンド情報を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持する操作コマンド情報コレクションオブジェクト。</param>
		/// <param name="enableCommandInfoDataRow">要素にセットするデータを格納している<see cref="DataRow"/>オブジェクト。</param>
		internal EnableCommandInfo(EnableCommandInfoCollection parentCollection, DataRow enableCommandInfoDataRow) : base(parentCollection, enableCommandInfoDataRow)
		{
		}

		/// <summary>
		/// 親コレクションオブジェクト、および<see paramref="values" />から必要な権限コマンド情報を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持する操作コマンド情報コレクションオブジェクト。</param>
		/// <param name="values">要素にセットするデータを格納しているオブジェクト配列。</param>
		internal EnableCommandInfo(EnableCommandInfoCollection parentCollection, object[] values) : base(parentCollection, values)
		{
		}
}
}
