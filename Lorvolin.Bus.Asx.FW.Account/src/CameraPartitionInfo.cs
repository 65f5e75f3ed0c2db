namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// カメラパーティション情報アイテムを定義します。
	/// </summary>
	/// <remarks>
	/// このクラスは単体で使用されることはなく、総合権限情報クラスである<see cref="UserInfo" />で使用されます。
	/// そのため、コンストラクターはすべてinternalで定義しています。
	/// </remarks>
	public class CameraPartitionInfo : AccountInfo
	{
		private const string COL_NAME_CAMERA_PART_SEQ = "CAMERA_PART_SEQ";
		private const string COL_NAME_CAMERA_PART_NAME = "CAMERA_PART_NAME";
		private const string COL_NAME_ALL_ENABLED_FLG = "ALL_ENABLED_FLG";
		private const string COL_NAME_DELETE_ENABLE_FLG = "DELETE_ENABLE_FLG";

		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}
		/// <summary>
		/// This field is assigned after the base constructor has already run, so a base constructor
		/// that reads ColumnNames sees null.
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_CAMERA_PART_SEQ, COL_NAME_CAMERA_PART_NAME, COL_NAME_ALL_ENABLED_FLG, COL_NAME_DELETE_ENABLE_FLG };

		/// <summary>
		/// カメラパーティションシーケンス番号
		/// </summary>
		public int CameraPartitionSeq
		{
			get
			{
				// These casts assume the data source returns int, string and bool; a DBNull value
				// throws InvalidCastException.
				return (int)Columns[COL_NAME_CAMERA_PART_SEQ];
			}
		}

		/// <summary>
		/// カメラパーティション名称
		/// </summary>
		public string CameraPartitionName
		{
			get
			{
				return (string)Columns[COL_NAME_CAMERA_PART_NAME];
			}
		}
		/// <summary>
		/// <seealso cref="EnableCameraInfo"/> コレクションに登録されていないカメラも含めて、システムにあるすべてのカメラを使用できるならば<see langword="true" />を返します。
		/// </summary>
		public bool IsAllCameraUsage
		{
			get
			{
				return (bool)Columns[COL_NAME_ALL_ENABLED_FLG];
			}
		}

		/// <summary>
		/// カメラパーティションの削除が可能ならならば<see langword="true" />を返します。
		/// </summary>
		public bool AllowDelete
		{
			get
			{
				return (bool)Columns[COL_NAME_DELETE_ENABLE_FLG];
			}
		}
		/// <summary>
		/// 許可されたカメラの情報要素を格納するコレクションを返します。
		/// <see cref="IsAllCameraUsage">IsAllCamera</see> プロパティが<see langword="true" />の場合は、使用可能なカメラを格納していないかもしれません。
		/// </summary>
		public EnableCameraInfoCollection EnableCameras
		{
			get
			{
				return _enableCameras;
			}
		}
		private EnableCameraInfoCollection _enableCameras;

		/// <summary>
		/// 任意の値を基にすべてのデータを<see cref="object" />ベースで生成するコンストラクタ。
		/// </summary>
		/// <param name="values">要素の作成に使用する<see cref="object" />の配列。</param>
		internal CameraPartitionInfo(object[] values) : base(values)
		{
		}

		/// <summary>
		/// 権限情報データセットからカメラパーティション情報と使用を許可されたカメラのコレクションを生成します。
		/// </summary>
		/// <param name="accountDataSet">データ元データセットオブジェクト。</param>
		internal CameraPartitionInfo(AccountDataSet accountDataSet) : base(accountDataSet.T_MCAMERA_PART.DefaultView[0].Row)
		{
			// The camera list is built from the whole table view, with no filter by partition
			// number.
			_enableCameras = new EnableCameraInfoCollection(accountDataSet.T_MENABLE_HW_INFO);
			// The back link must be set before Contains is called, because Contains reads
			// IsAllCameraUsage through it.
			_enableCameras.ParentCameraPartition = this;
		}
		/// <summary>
		/// 空のオブジェクトを作成するデフォルトコンストラクタ。
		/// </summary>
		internal CameraPartitionInfo()
		{
		}
	}
}
