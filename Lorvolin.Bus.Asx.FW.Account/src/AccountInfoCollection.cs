using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 権限情報要素コレクションを定義します。
	/// </summary>
	/// <remarks>
	/// このクラスを継承する場合は、コレクションで保持する要素を表す権限情報要素（<see cref="AccountInfoCollectionItem" />クラスを参照）を継承したクラスを定義し、ことのクラスと対でサブクラスを定義しなければなりません。
	/// </remarks>
	/// <typeparam name="T"><see cref="AccountInfoCollectionItem" />クラスを継承した権限情報要素を格納するデータ型を指定します。</typeparam>
	public class AccountInfoCollection<T> : System.Collections.ObjectModel.Collection<AccountInfoCollectionItem>, IAccountInfoCollection where T : AccountInfoCollectionItem
	{
		/// <summary>
		/// 権限情報アイテムのデフォルトコンストラクタを表すリフレクションオブジェクト。
		/// </summary>
		private ConstructorInfo itemConstructorInfo;
		/// <summary>
		/// 権限情報アイテムを<see cref="DataRow" />オブジェクトから直接作成するコンストラクタを表すリフレクションオブジェクト。
		/// </summary>
		private ConstructorInfo itemConstructorInfoFromDataRow;
		/// <summary>
		/// 権限情報アイテムを任意の個数の<see cref="object" /> 配列から直接作成するコンストラクタを表すリフレクションオブジェクト。
		/// </summary>
		private ConstructorInfo itemConstructorInfoFromObjectArray;
		/// <summary>
		/// コレクションのデフォルトコンストラクタ。
		/// このコンストラクタで生成したアイテムは後から任意の値を設定できます。
		/// </summary>
		public AccountInfoCollection()
		{
			// アイテムのコンストラクタ情報取得
			getItemConstructorInfo();

			// Parameterless construction has no schema, so items created from this collection
			// start with zero columns until a table is loaded.
			_columnNames = new string[0];
		}

		/// <summary>
		/// 権限情報テーブルを基にして自身のコレクションを生成するコンストラクタ。
		/// </summary>
		/// <param name="sourceTable">自身が保持する情報を表す<see cref="DataTable" />オブジェクト。</param>
		public AccountInfoCollection(DataTable sourceTable)
		{
			// アイテムのコンストラクタ情報取得
			getItemConstructorInfo();

			// The column names must be captured before any row is loaded, because each item
			// constructor reads ColumnNames from this collection.
			LoadSchema(sourceTable);
			// Iterating DefaultView rather than Rows means the view's current sort and row filter
			// decide which rows become items and in what order.
			foreach (DataRowView sourceRow in sourceTable.DefaultView)
			{
				LoadItem(sourceRow.Row);
			}
		}

		/// <summary>
		/// 権限情報行列の配列を基にして自身のコレクションを生成するコンストラクタ。
		/// </summary>
		/// <param name="sourceRows">自身が保持する情報を表す<see cref="DataRow" />オブジェクトの配列。</param>
		public AccountInfoCollection(DataRow[] sourceRows)
		{
			// アイテムのコンストラクタ情報取得
			getItemConstructorInfo();

			// The schema comes from the first row's table, and all rows are assumed to share that
			// table. An empty array has no table, so it gives an empty collection with no columns,
			// as the parameterless constructor does.
			_columnNames = new string[0];
			if (sourceRows.Length > 0)
			{
				LoadSchema(sourceRows[0].Table);
			}
			foreach (DataRow sourceRow in sourceRows)
			{
				LoadItem(sourceRow);
			}
		}

		/// <summary>
		/// インデックスが<see paramref="index" />である要素を置換します。
		/// </summary>
		/// <param name="index">置換対象の要素が格納されているコレクションのインデックス。</param>
		/// <param name="item">置換で設定する要素。</param>
		/// <exception cref="ArgumentOutOfRangeException"><see cref="Collection.SetItem(Int)"> Item "/>が失敗ました。</exception>
		protected override void SetItem(int index, AccountInfoCollectionItem item)
		{
			// The old item's parent link is cleared only for an in-range index; an out-of-range
			// index is left for base.SetItem to reject.
			if (index >= 0 && index < this.Items.Count)
			{
				this.Items[index].ParentCollection = null;
			}

			base.SetItem (index, item);

			// 呼び出し元のコレクションオブジェクトを格納
			item.ParentCollection = this;
		}

		/// <summary>
		/// コレクションから <paramref name="index" /> によって指定された要素を削除します。
		/// </summary>
		/// <param name="index">削除する要素のインデックス。</param>
		/// <exception cref="ArgumentOutOfRangeException"><see cref="Collection.RemoveItem(Int)">Item "/>が失敗ました。</exception>
		protected override void RemoveItem(int index)
		{
			if (index >= 0 && index < this.Items.Count)
			{
				this.Items[index].ParentCollection = null;
			}

			base.RemoveItem(index);
		}

		/// <summary>
		/// 指定した位置のコレクション内に要素を挿入します。
		/// </summary>
		/// <param name="index">新しい要素の挿入位置のインデックス。</param>
		/// <param name="item">挿入するオブジェクト。</param>
		protected override void InsertItem(int index, AccountInfoCollectionItem item)
		{
			// An item that already belongs to a collection is silently ignored rather than
			// inserted, so one item can never sit in two collections.
			if (item.ParentCollection == null)
			{
				// リストに要素を挿入
				base.InsertItem(index, item);

				// 呼び出し元のコレクションオブジェクトを格納
				item.ParentCollection = this;
			}
		}

		/// <summary>
		/// コレクションからすべての要素を削除します。
		/// </summary>
		protected override void ClearItems()
		{
			// Parent links are cleared before the list is emptied, because after base.ClearItems
			// the items can no longer be reached.
			foreach (AccountInfoCollectionItem item in this.Items)
			{
				item.ParentCollection = null;
			}

			base.ClearItems();
		}

		/// <summary>
		/// 指定された要素が含まれている場合は、<see cref="AccountInfoCollectionItem.CompareTo(IAccountInfo)" />で<B>ゼロ</B>を返すアイテムを返します。
		/// </summary>
		/// <param name="other">このコレクションで検索するアイテムが持つべき情報を表す<see cref="IAccountInfo" />オブジェクト。</param>
		/// <returns>このインデックスに関連づけられている要素。条件を満たすアイテムが存在しなかった場合は<see langword="null" />を返します。</returns>
		public T this[IAccountInfo other]
		{
			get
			{
				foreach (var item in this.Items) {
					// The cast assumes every stored item is a T; an item of another
					// AccountInfoCollectionItem subtype throws InvalidCastException.
					T collectionItem = (T)item;
					if (collectionItem.CompareTo(other) == 0)
					{
						return collectionItem;
					}
				}
				return null;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			internal set
			{
				_readOnly = value;
			}
		}
		private bool _readOnly = true;

		/// <summary>
		/// <paramref name="sourceTable" />を基にしてコレクション全体が持つべき列見出し情報を生成します。
		/// </summary>
		/// <param name="sourceTable">コレクションの元になった権限情報を格納する<see cref="DataTable" />。</param>
		protected virtual void LoadSchema(DataTable sourceTable)
		{
			// Column order follows the source table, and subclasses that override ColumnNames
			// ignore this array.
			_columnNames = new string[sourceTable.Columns.Count];
			for (int i = 0; i < sourceTable.Columns.Count; i++)
			{
				_columnNames[i] = sourceTable.Columns[i].ColumnName;
			}
		}

		/// <summary>
		/// 権限情報を格納する<see cref="DataRow"/>を基にしてアイテムを生成し、コレクションに追加します。
		/// </summary>
		/// <param name="sourceRow">権限情報を格納する<see cref="DataRow"/>。</param>
		protected virtual void LoadItem(DataRow sourceRow)
		{
			// The collection passes itself as the first argument, so the item reads the column
			// list from this collection during construction.
			T newItem = (T)this.itemConstructorInfoFromDataRow.Invoke(new object[] {this, sourceRow});
			this.Add(newItem);
		}

		/// <summary>
		/// 引数として渡されたオブジェクトを基にした新しい要素をコレクションに追加し、作成した要素のインスタンスを返します。
		/// </summary>
		/// <param name="values">新しい要素が格納しているべきデータ。</param>
		/// <returns>要素が作成された<typeparamref name="T"/>のインスタンス。</returns>
		internal T AddNewItem(object[] values)
		{
			// NewItem() と同様にアイテム生成しコレクションに追加します。
			// このときはconstructorのシグネチャが異なるので
			// itemConstructorInfoFromObjectArrayを使用する
			T newItem = (T)this.itemConstructorInfoFromObjectArray.Invoke(new object[] {this, values});
			this.Add(newItem);
			return newItem;
		}

		/// <summary>
		/// 引数を取らないコンストラクタを基にしたコレクションアイテムを作成し、そのインスタンスを返します。
		/// </summary>
		/// <returns>要素が作成された<typeparamref name="T"/>のインスタンス。</returns>
		internal T NewItem()
		{
			// The item is created but not added; the caller must add it if it belongs in the
			// collection.
			T newItem = (T)this.itemConstructorInfo.Invoke(new object[] {this});
			return newItem;
		}

		/// <summary>
		/// コレクションアイテムの作成に必要なコンストラクタを内部変数に格納します。
		/// </summary>
		private void getItemConstructorInfo()
		{
			// Only non-public instance constructors are searched, so public constructors on T are
			// never picked up.
			ConstructorInfo[] constructors = typeof(T).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (ConstructorInfo item in constructors)
			{
				ParameterInfo[] parameterInfos = item.GetParameters();

				// The first parameter must be a type implementing IAccountInfoCollection;
				// constructors whose first parameter is not such a type are skipped.
				if (parameterInfos.Length >= 1 && parameterInfos[0].ParameterType.GetInterface(typeof(IAccountInfoCollection).FullName) != null) // 第一引数はIAccountInfoCollectionの子クラスでないといけない
				{
					if (parameterInfos.Length == 1)
					{
						this.itemConstructorInfo = item;
					}
					else if (parameterInfos.Length == 2 && parameterInfos[1].ParameterType.Equals(typeof(DataRow)))
					{
                        this.itemConstructorInfoFromDataRow = item;

                    }
					else if (parameterInfos.Length == 2 && parameterInfos[1].ParameterType.Equals(typeof(object[])))
					{
						this.itemConstructorInfoFromObjectArray = item;
					}
				}
			}

			// 何か取り損ねたら
			if (this.itemConstructorInfo == null || this.itemConstructorInfoFromDataRow == null || this.itemConstructorInfoFromObjectArray == null)
			{
				// All three constructor shapes are required, even if this collection only ever
				// uses one of them.
				throw new System.FormatException(string.Format("コレクションアイテム {0} には、AccountInfoCollection で使用するために必要なコンストラクタが定義されていません。", typeof(T).FullName));
			}
		}

		/// <summary>
		/// コレクション全体の列見出し情報を格納した配列。
		/// </summary>
		private string[] _columnNames;

		/// <summary>
		/// コレクション全体の列見出し情報を取得します。
		/// </summary>
		public virtual string[] ColumnNames
		{
			get { return _columnNames; }
		}
	}
}
