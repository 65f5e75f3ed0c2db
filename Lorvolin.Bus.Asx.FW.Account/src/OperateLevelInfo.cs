namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// すべての操作可能なコマンド情報アイテムを定義します。
	/// </summary>
	/// <remarks>
	/// <para>
	/// このクラスは単体で使用されることはなく、総合権限情報クラスである<see cref="UserInfo" />で使用されます。
	/// そのため、コンストラクターはすべてinternalで定義しています。
	/// </para>
	/// <para>
	/// コレクション情報格納先の<see cref="OperateLevelInfo"/>オブジェクトから直接要素にアクセスすることはありません。
	/// 玄関となる役割は、<seealso cref="EnableCommandInfoCollection"/>コレクションで担う必要があります。
	/// </para>
	/// </remarks>
	public class OperateLevelInfo : AccountInfo
	{
		/// <summary>
		/// This must equal the column name in the operate level table, because the DataRow
		/// constructor reads by this name.
		/// </summary>
		private const string COL_NAME_OPERATE_LEVEL = "OPERATE_LEVEL";

		/// <summary>
		/// 許可された操作コマンドの情報要素を格納するコレクションを返します。
		/// </summary>
		public EnableCommandInfoCollection EnableCommands
		{
			get
			{
				return _enableCommands;
			}
		}
		private EnableCommandInfoCollection _enableCommands;

		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}
		/// <summary>
		/// The base constructor reads ColumnNames before this field is assigned.
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_OPERATE_LEVEL };

		/// <summary>
		/// 操作レベルを取得します。
		/// </summary>
		public int OperateLevel
		{
			get
			{
				return (int)Columns[COL_NAME_OPERATE_LEVEL];
			}
		}

		/// <summary>
		/// 空のオブジェクトを作成するデフォルトコンストラクタ。
		/// </summary>
		internal OperateLevelInfo()
		{
		}

		/// <summary>
		/// DatasetからDatarowを作成するコンストラクタ。
		/// </summary>
		/// <param name="accountDataSet">データ元データセットオブジェクト。</param>
		internal OperateLevelInfo(AccountDataSet accountDataSet) : base(accountDataSet.T_MOPERATE_LEVEL.DefaultView[0].Row)
		{
			// The command table is taken whole, with no filtering by level here.
			_enableCommands = new EnableCommandInfoCollection(accountDataSet.T_MENABLE_COMMAND_INFO);
		}
	}
}
