using System;
using System.Data;
using System.Collections.ObjectModel;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 一件の権限情報を定義します。
	/// <see cref="AccountInfoCollectionItem"/>クラスと用途は類似していますが、こちらは任意のクラスに属さないものの集計単位として用います。
	/// </summary>
	public class AccountInfo : IAccountInfo, IComparable<IAccountInfo>, IDisposable
	{
		private const int COMPARE_OBJECT_MATCH = 0;
		private const int COMPARE_OBJECT_UNMATCH = -1;

		/// <summary>
		/// 空のオブジェクトを作成するためのコンストラクタ。
		/// </summary>
		internal AccountInfo()
		{
			// A virtual call in the base constructor: subclasses return their field array, which
			// is still null at this point, and ReadOnlyDictionary then throws on keys.Length.
			_columns = new ReadOnlyDictionary<object>(this.ColumnNames);
		}

		/// <summary>
		/// 任意の値を基にすべてのデータを<see cref="object" />ベースで生成するコンストラクタ。
		/// </summary>
		/// <param name="values">要素の作成に使用する<see cref="object" />の配列。</param>
		internal AccountInfo(object[] values)
		{
			// The number of values is not checked against the number of column names.
			_columns = new ReadOnlyDictionary<object>(this.ColumnNames, values);
		}

		/// <summary>
		/// <see cref="DataRow" />で構成された権限情報アイテムからすべてのデータを<see cref="object" />ベースで要素単位で取り出して生成するコンストラクタ。
		/// </summary>
		/// <param name="accountDataRow">要素の作成に使用する<see cref="DataRow" />。</param>
		internal AccountInfo(DataRow accountDataRow)
		{
			int colCount = ColumnNames.Length;
			object[] dcValues = new object[colCount];
			for (int i = 0; i < colCount; i++)
			{
				// The row must contain every name in ColumnNames, otherwise the DataRow indexer
				// throws.
				dcValues[i] = accountDataRow[this.ColumnNames[i]];
			}

			_columns = new ReadOnlyDictionary<object>(this.ColumnNames, dcValues);
		}


		#region System.IDisposable メンバ

		/// <summary>
		/// このクラスが保持するアンマネージ リソースを解放します。
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// アンマネージ リソースの解放を行います。
		/// </summary>
		/// <param name="disposing">
		/// メソッドが<see cref="IDisposable.Dispose">『`IDisposable.Dispose』メソッド</see>から呼ばれた場合は<see langword="true"/>、それ以外は<see langword="false"/>。
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion


		
		public bool Readonly {
			get
			{
				return _columns.ReadOnly;
			}
			internal set
			{
				_columns.ReadOnly = value;
			}
		}

		/// <summary>
		/// 親コレクションオブジェクトが持つべき値群の実体を格納します。
		/// </summary>
		private ReadOnlyDictionary<object> _columns;

		#region IAccountInfo メンバ

		public ReadOnlyDictionary<object> Columns
		{
			get { return _columns; }
		}

		public virtual string[] ColumnNames
		{
			// The base class has no columns, so CompareTo on a plain AccountInfo always returns a
			// match.
			get { return new string[0]; }
		}

		#endregion



		#region IComparable メンバ

		/// <summary>
		/// 自身と<paramref name="other"/>のそれぞれが保持する権限情報を比較します。
		/// </summary>
		/// <param name="other">自身がハッシュキーとして保持しているデータ、あるいはそれを判定するべきデータを格納するコレクションアイテム。</param>
		/// <returns>
		/// 一致していた場合は0を、そうでない場合は-1を返します。
		/// <see paramref="other">otherコレクションアイテム</see> によって検索されるカラムの値が<see langword="null" />の場合はそのカラムを判定せず、それ以外は自身が保持しているカラムの値のみ判定します。
		/// </returns>
		public int CompareTo(IAccountInfo other)
		{
			// 何れかのパラメータが不一致の場合は
			foreach (string columnName in this.ColumnNames)
			{
				// Uses the same wildcard rule as the collection item: a null on the other side
				// matches anything, and a null on this item matches only that.
				if (! object.Equals(this.Columns[columnName], other.Columns[columnName]) && other.Columns[columnName] != null)
				{
					return COMPARE_OBJECT_UNMATCH;
				}
			}
			return COMPARE_OBJECT_MATCH;
		}
		#endregion
	}
}
