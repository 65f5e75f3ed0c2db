using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 使用を許可されたカメラ情報アイテムを定義します。
	/// </summary>
	public class EnableCameraInfo : AccountInfoCollectionItem
	{
		/// <summary>
		/// カメラパーティションシーケンス番号
		/// </summary>
		public int CameraPartSeq
		{
			get
			{
				// The column names come from the collection class, so item and collection must
				// agree on them.
				return (int)Columns[EnableCameraInfoCollection.COL_NAME_CAMERA_PART_SEQ];
			}
		}

		/// <summary>
		/// 機器種別
		/// </summary>
		public int HWType
		{
			get 
			{
				return (int)Columns[EnableCameraInfoCollection.COL_NAME_HW_TYPE];
			}
			internal set
			{
				// The setter writes through the column dictionary and throws if the item is still
				// read-only, so it works only on items built from the parent-only constructor.
				this.Columns[EnableCameraInfoCollection.COL_NAME_HW_TYPE] = value;
			}
		}

		/// <summary>
		/// 機器ID
		/// </summary>
		public int HWId
		{
			get
			{
				return (int)Columns[EnableCameraInfoCollection.COL_NAME_HW_ID];
			}
			internal set
			{
				this.Columns[EnableCameraInfoCollection.COL_NAME_HW_ID] = value;
			}
		}

		/// <summary>
		/// このクラスのデフォルトコンストラクタを除き、明示的に指定を必要とするコンストラクタが定義されているべきことを示します。
		/// </summary>
		[Obsolete("Use the argument.")]
		internal EnableCameraInfo()
		{
		}

		/// <summary>
		/// 親コレクションオブジェクトが有するスキーマ構成を利用したオブジェクトを作成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持するカメラ情報コレクションオブジェクト。</param>
		internal EnableCameraInfo(EnableCameraInfoCollection parentCollection) : base(parentCollection)
		{
		}

		/// <summary>
		/// 親コレクションオブジェクト、および<see paramref="enableCameraInfoDataRow" />オブジェクトから必要な権限カメラ情報を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持するカメラ情報コレクションオブジェクト。</param>
		/// <param name="enableCameraInfoDataRow">要素にセットするデータを格納している<see cref="DataRow"/>オブジェクト。</param>
		internal EnableCameraInfo(EnableCameraInfoCollection parentCollection, DataRow enableCameraInfoDataRow) : base(parentCollection, enableCameraInfoDataRow)
		{
		}

		/// <summary>
		/// 親コレクションオブジェクト、および<see paramref="values" />から必要な権限カメラ情報を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクション、すなわち<see cref="UserInfo"/>が保持するカメラ情報コレクションオブジェクト。</param>
		/// <param name="values">要素にセットするデータを格納しているオブジェクト配列。</param>
		internal EnableCameraInfo(EnableCameraInfoCollection parentCollection, object[] values) : base(parentCollection, values)
		{
		}
	}
}
