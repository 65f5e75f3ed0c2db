/*
 * Holds the command groups the user's operation level may use. Contains answers whether a named
 * group is among them by an exact, case-sensitive match on COMMAND_CATEGORY_NAME.
 */
using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 使用を許可された操作コマンド情報アイテムのコレクションを定義します。
	/// </summary>
	public class EnableCommandInfoCollection : AccountInfoCollection<EnableCommandInfo>
	{
		/// <summary>
		/// 操作レベル
		/// </summary>
		internal static string COL_NAME_OPERATE_LEVEL = "OPERATE_LEVEL";

		/// <summary>
		/// コマンドグループ名称
		/// </summary>
		internal static string COL_NAME_COMMAND_CATEGORY_NAME = "COMMAND_CATEGORY_NAME";

		/// <summary>
		/// 操作コマンド情報テーブルを基にしてコレクションを生成します。
		/// </summary>
		/// <param name="sourceTable">操作コマンド情報テーブルの元になるデータテーブル。</param>
		internal EnableCommandInfoCollection(DataTable sourceTable) : base(sourceTable)
		{
		}

		/// <summary>
		/// コレクション全体の列見出し情報を格納した配列。
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_OPERATE_LEVEL, COL_NAME_COMMAND_CATEGORY_NAME };

		/// <summary>
		/// These two names are the fixed schema that item constructors copy from each row,
		/// overriding whatever LoadSchema read.
		/// </summary>
		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}

		/// <summary>
		/// このコレクションが指定したコマンドグループを含んでいる場合は<see langword="true" />を返します。
		/// </summary>
		/// <param name="commandCategoryName">検索目標となるコマンドグループ名称。</param>
		public bool Contains(string commandCategoryName)
		{
			EnableCommandInfo searchCompareItem = new EnableCommandInfo(this);
			// OPERATE_LEVEL stays null as a wildcard, so only the name is compared. A null name
			// leaves both fields null, so it matches any stored item.
			searchCompareItem.CommandCategoryName = commandCategoryName;

			foreach (AccountInfoCollectionItem item in this.Items)
			{
				if (item.CompareTo(searchCompareItem) == 0)
				{
					return true;
				}
			}

			return false;
		}
	}
}
