/*
 * Creates six empty permission tables with fixed column names and types when the set is
 * constructed. Each table is kept in its own property so callers reach it without a name lookup.
 * Every table is built by AddTable, which reads its column list as name/type pairs.
 */
using System;
using System.Data;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 権限情報を保持するデータセットです。<see cref="IAccountDataProvider"/>が各テーブルに権限情報を読み込みます。
	/// </summary>
	public class AccountDataSet : DataSet
	{
		public AccountDataSet()
		{
			// Each call passes alternating column names and CLR types. The returned table is
			// stored in the matching property, so the property and Tables[name] refer to the same
			// object.
			T_MUSER = AddTable("T_MUSER", "USER_SEQ", typeof(int), "USER_ID", typeof(string), "PASSWORD", typeof(string));
			T_MEQUIP_ACC_LEVEL = AddTable("T_MEQUIP_ACC_LEVEL", "ACCESS_LEVEL", typeof(int), "EQUIPMENT_LOG_ID", typeof(string), "EQUIPMENT_LOG_PASS", typeof(string));
			T_MOPERATE_LEVEL = AddTable("T_MOPERATE_LEVEL", "OPERATE_LEVEL", typeof(int));
			T_MENABLE_COMMAND_INFO = AddTable("T_MENABLE_COMMAND_INFO", "OPERATE_LEVEL", typeof(int), "COMMAND_CATEGORY_NAME", typeof(string));
			T_MCAMERA_PART = AddTable("T_MCAMERA_PART", "CAMERA_PART_SEQ", typeof(int), "CAMERA_PART_NAME", typeof(string), "ALL_ENABLED_FLG", typeof(bool), "DELETE_ENABLE_FLG", typeof(bool));
			T_MENABLE_HW_INFO = AddTable("T_MENABLE_HW_INFO", "CAMERA_PART_SEQ", typeof(int), "HW_TYPE", typeof(int), "HW_ID", typeof(int));
		}

		/// <summary>ユーザー情報</summary>
		public DataTable T_MUSER { get; private set; }
		/// <summary>機器アクセスレベル情報</summary>
		public DataTable T_MEQUIP_ACC_LEVEL { get; private set; }
		/// <summary>操作レベル情報</summary>
		public DataTable T_MOPERATE_LEVEL { get; private set; }
		/// <summary>許可された操作コマンド情報</summary>
		public DataTable T_MENABLE_COMMAND_INFO { get; private set; }
		/// <summary>カメラパーティション情報</summary>
		public DataTable T_MCAMERA_PART { get; private set; }
		/// <summary>許可されたカメラ情報</summary>
		public DataTable T_MENABLE_HW_INFO { get; private set; }

		/// <summary>
		/// 列名と型を交互に並べた<paramref name="columns"/>からテーブルを作成して追加します。
		/// </summary>
		private DataTable AddTable(string name, params object[] columns)
		{
			DataTable table = Tables.Add(name);
			// Stepping by two walks the name/type pairs, so callers must pass complete pairs. With
			// an odd-length array, the last i + 1 index would fall outside the array.
			for (int i = 0; i < columns.Length; i += 2)
			{
				// The casts throw InvalidCastException if a name and type are swapped, for example
				// (typeof(int), "X").
				table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
			}
			return table;
		}
	}
}
