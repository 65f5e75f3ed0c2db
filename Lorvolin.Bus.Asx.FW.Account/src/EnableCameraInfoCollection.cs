/*
 * Holds the cameras allowed within one camera partition and answers whether a given hardware type
 * and ID may be used. Contains rejects IDs of zero or below, then accepts any camera when the
 * parent partition allows all cameras. Otherwise it matches a partly filled search item against
 * each stored item.
 */
using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	public class EnableCameraInfoCollection : AccountInfoCollection<EnableCameraInfo>
	{
		/// <summary>
		/// カメラパーティションシーケンス番号
		/// </summary>
		internal static string COL_NAME_CAMERA_PART_SEQ = "CAMERA_PART_SEQ";

		/// <summary>
		/// 機器種別
		/// </summary>
		internal static string COL_NAME_HW_TYPE = "HW_TYPE";

		/// <summary>
		/// 機器ID
		/// </summary>
		internal static string COL_NAME_HW_ID = "HW_ID";

		/// <summary>
		/// パーティション情報テーブルの元になるデータテーブル（TypedDataTable等）。
		/// </summary>
		/// <param name="sourceTable">パーティション情報テーブルの元になるデータテーブル。</param>
		internal EnableCameraInfoCollection(DataTable sourceTable) : base(sourceTable)
		{
		}

		/// <summary>
		/// コレクション全体の列見出し情報を格納した配列。
		/// </summary>
		private readonly string[] _columnNames = new string[] { COL_NAME_CAMERA_PART_SEQ, COL_NAME_HW_TYPE, COL_NAME_HW_ID };

		/// <summary>
		/// This fixed schema decides which columns the item constructors copy from each row,
		/// whatever LoadSchema read from the table.
		/// </summary>
		public override string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
		}

		/// <summary>
		/// 親となるカメラパーティション情報を取得または設定します。
		/// </summary>
		public CameraPartitionInfo ParentCameraPartition
		{
			get
			{
				return _parentCameraPartition;
			}
			internal set
			{
				_parentCameraPartition = value;
			}
		}
		/// <summary>
		/// 親となるカメラパーティション情報。
		/// </summary>
		private CameraPartitionInfo _parentCameraPartition;

		/// <summary>
		/// このコレクションが保持しているカメラが指定したカメラのIDを含んでいる場合は<see langword="true" />を返します。
		/// </summary>
		/// <param name="hwType">検索目標となるカメラの機器種別。</param>
		/// <param name="hwId">検索目標となるカメラの機器ID。</param>
		public bool Contains(int hwType, int hwId)
		{
			// 未使用時(ゼロ)、使用不能(-1)
			if (hwId <= 0)
			{
				return false;
			}

			// 全てすべて使用可能な場合は、常にtrue
			if (this.ParentCameraPartition.IsAllCameraUsage)
			{
				// Contains relies on ParentCameraPartition, which CameraPartitionInfo assigns
				// right after building this collection.
				return true;
			}

			// ホワイトリストにあるか調べる
			EnableCameraInfo searchCompareItem = new EnableCameraInfo(this);
			// CAMERA_PART_SEQ stays null, which CompareTo treats as a wildcard: searching for type
			// 2, ID 5 matches an item holding sequence 3, type 2, ID 5.
			searchCompareItem.HWType = hwType;
			searchCompareItem.HWId = hwId;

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
