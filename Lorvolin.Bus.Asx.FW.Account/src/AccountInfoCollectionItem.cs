using System;
using System.Data;
using System.Collections.ObjectModel;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 複数の権限情報を保持する<see cref="AccountInfoCollection" />コレクションの
	/// 要素を定義します。
	/// </summary>
	public abstract class AccountInfoCollectionItem : IAccountInfo, IComparable<IAccountInfo>
	{
		private const int COMPARE_OBJECT_MATCH = 0;
		private const int COMPARE_OBJECT_UNMATCH = -1;
		private const string EXCEPTION_MSG_ITEM_RANGE_FAILED = "要素数に誤りがあります（列数 {0} に対して {1} 個の要素が指定されました）。";

		/// <summary>
		/// このクラスのデフォルトコンストラクタを除き、明示的に指定を必要とするコンストラクタが定義されているべきことを示します。
		/// </summary>
		[Obsolete("Use the argument.")]
		internal AccountInfoCollectionItem()
		{
		}

		/// <summary>
		/// 親コレクションのスキーマを基にしてアイテムをデフォルト値で生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクションオブジェクト。</param>
		internal AccountInfoCollectionItem(IAccountInfoCollection parentCollection)
		{
			// The item starts writable with one null value per column, so the caller can fill in
			// search fields before comparing.
			_columns = new ReadOnlyDictionary<object>(parentCollection.ColumnNames);
			_columns.ReadOnly = false;
		}

		/// <summary>
		/// 親コレクションオブジェクトとコレクションアイテムが保持するべき権限情報を含んだ<see cref="DataRow" />オブジェクトからベースデータを持った要素を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクションオブジェクト。</param>
		/// <param name="accountDataRow">アイテムが保持すべき権限情報を格納する<see cref="DataRow" />オブジェクト。</param>
		internal AccountInfoCollectionItem(IAccountInfoCollection parentCollection, DataRow accountDataRow)
		{
			int colCount = parentCollection.ColumnNames.Length;

			object[] dcValues = new object[colCount];
			for (int i = 0; i < colCount; i++)
			{
				// Values are read by column name, so the row must contain every name in
				// ColumnNames or the DataRow indexer throws.
				dcValues[i] = accountDataRow[parentCollection.ColumnNames[i]];
			}

			// Items built from data rows keep the default read-only state, so their column values
			// cannot be overwritten.
			_columns = new ReadOnlyDictionary<object>(parentCollection.ColumnNames, dcValues);
		}

		/// <summary>
		/// 親コレクションオブジェクトとコレクションアイテムが保持すべき権限情報を含んだ配列からベースデータを持った要素を生成します。
		/// </summary>
		/// <param name="parentCollection">親コレクションオブジェクト。</param>
		/// <param name="values">アイテムが保持すべき権限情報を格納した配列。</param>
		/// <remarks>
		/// ディクショナリオブジェクトのキーとなる文字列の配列が提供されていない理由は、親コレクション<paramref name="parentCollection" />
		/// がそのプロパティ<seealso cref="IAccountInfoCollection.ColumnNames" />として提供しているキーとなる文字列が指定されるべきだからです。
		/// </remarks>
		internal AccountInfoCollectionItem(IAccountInfoCollection parentCollection, object[] values)
		{
			if (parentCollection.ColumnNames.Length != values.Length)
			{
				// The value count must equal the column count, for example three columns with two
				// values throws here.
				throw new ArgumentException(string.Format(EXCEPTION_MSG_ITEM_RANGE_FAILED, parentCollection.ColumnNames.Length, values.Length), "values");
			}

			// Values map to columns by position, so values[i] belongs to ColumnNames[i].
			_columns = new ReadOnlyDictionary<object>(parentCollection.ColumnNames, values);
		}

		#region IAccountInfoコレクション

		/// <summary>
		/// このアイテムが格納されている<see cref="AccountInfoCollection"/>オブジェクトを取得します。
		/// </summary>
		public IAccountInfoCollection ParentCollection
		{
			get
			{
				return _parentCollection;
			}
			internal set
			{
				// 格納先の変更
				this._parentCollection = value;
			}
		}
		private IAccountInfoCollection _parentCollection;

		public bool ReadOnly {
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

		#endregion

		#region IAccountInfoメンバ

		public ReadOnlyDictionary<object> Columns
		{
			get { return _columns; }
		}

		public virtual string[] ColumnNames
		{
			get { return _columns.Keys; }
		}

		#endregion


		/// <summary>
		/// すべての値が<see langword="null" />でない場合は<see langword="true" />を返します。
		/// </summary>
		internal bool HasAllValues
		{
			get
			{
				// Values returns a copy, so walking it does not touch the stored array.
				foreach (var item in _columns.Values)
				{
					if (item == null)
					{
						// One null value returns false, so this is true only when every value is
						// non-null.
						return false;
					}
				}

				return true;
			}
		}

		#region IComparable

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
				// A null value on the other side is a wildcard, so a search item with only some
				// fields set matches on those fields alone. A null value on this item matches only
				// that wildcard. Boxed values compare by type as well as value, so a boxed int and a
				// boxed long never match.
				if (!object.Equals(this.Columns[columnName], other.Columns[columnName]) && other.Columns[columnName] != null)
				{
					return COMPARE_OBJECT_UNMATCH;
				}
			}
			return COMPARE_OBJECT_MATCH;
		}

		#endregion
	}
}
