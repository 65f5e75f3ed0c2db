using System;
using System.Collections;
using System.Collections.Generic;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// <see cref="System.Collections.Generic.Dictionary"/>の方言で、取り扱うべきキー名称や要素数に制限が設けられているディクショナリオブジェクトを定義します。
	/// </summary>
	/// <remarks>
	/// 方言とは、主に下記の点です。
	/// <list type="bullet">
	/// <item>コンストラクタで要素数を指定しなければならない</item>
	/// <item>要素数を増やすことを許容しない</item>
	/// <item>定義していないキーやインデックスに対する要素アクセスは例外処理が行われる</item>
	/// </list>
	/// </remarks>
	/// <typeparam name="T">このオブジェクトが参照先の値の型。</typeparam>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ReadOnlyDictionary<T> : IEnumerable<T>
	{
		/// <summary>
		/// キー名称を格納する配列を作成する空のオブジェクトを作成するデフォルトコンストラクタ
		/// </summary>
		public ReadOnlyDictionary() : this(new string[0])
		{
		}

		/// <summary>
		/// 取り扱うべきキー名称を格納したオブジェクトを作成するコンストラクタ。名辞群によって要素数は決定されます。
		/// </summary>
		/// <param name="keys">キー名称が格納されている配列。</param>
		public ReadOnlyDictionary(string[] keys) : this(keys, new T[keys.Length])
		{
		}

		/// <summary>
		/// 取り扱うべきキー名称、値が格納された配列を使用するオブジェクトを作成するコンストラクタ。
		/// </summary>
		/// <param name="keys">キー名称が格納されている配列。</param>
		/// <param name="values">値が格納されている配列。</param>
		public ReadOnlyDictionary(string[] keys, T[] values)
		{
			// 値の部分の要素数は不変
			_keyArray = (string[])keys.Clone();
			// Both arrays are copied, so later changes by the caller do not reach this dictionary,
			// and the value count is fixed from here on.
			_valueArray = (T[])values.Clone();
		}

		/// <summary>
		/// キー名称を格納する配列を取得します。
		/// </summary>
		public string[] Keys
		{
			get
			{
				// 内部の配列を外部から変更されないよう、複製を返している
				return (string[])_keyArray.Clone();
			}
		}
		/// <summary>
		/// キー名称を格納する配列。
		/// </summary>
		private string[] _keyArray;

		/// <summary>
		/// 値を格納する配列を取得します。
		/// </summary>
		public T[] Values
		{
			get
			{
				// 内部の配列を外部から変更されないよう、複製を返している
				return (T[])_valueArray.Clone();
			}
		}
		/// <summary>
		/// 値を格納する配列。
		/// </summary>
		private T[] _valueArray;

		/// <summary>
		/// 指定したキーがこのディクショナリ内に存在する場合に <see langword="true"/> を返します。
		/// </summary>
		/// <param name="key">探索するキー名称。</param>
		/// <returns></returns>
		public bool ContainsKey(string key)
		{
			// Keys are matched exactly, and a duplicate key resolves to its first position.
			return Array.IndexOf(this._keyArray, key) >= 0;
		}

		/// <summary>
		/// 格納している取り扱うべきキー名称の数を取得します。
		/// </summary>
		public int Count
		{
			get { return this._keyArray.Length; }
		}

		/// <summary>
		/// インデックス演算による取得が可能な場合に値読み出しを試みます。
		/// </summary>
		/// <param name="index">任意の値を取得するためのインデックス。</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/>が配列の範囲外であるとき。 
		/// </exception>
		/// <returns></returns>
		public T this[int index]
		{
			get
			{
				if (index >= 0 && index < this._valueArray.Length)
				{
					// The index getter throws ArgumentOutOfRangeException, while a string key that
					// is not present throws ArgumentException from indexOfKey.
					return this._valueArray[index];
				}
				else
				{
					throw new ArgumentOutOfRangeException("index", index, "indexの内容が配列の範囲外です。-> ");
				}
			}
			set {
				// The read-only check runs before the range check, so writing to a read-only
				// dictionary throws even for an out-of-range index.
				if (this._readOnly)
					throw new DictionaryAccessViolationException(index);
				if (index >= 0 && index < this._valueArray.Length)
				{
					this._valueArray[index] = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("index", index, "indexの内容が配列の範囲外です。-> ");
				}

			}
		}

		/// <summary>
		/// キー名称を指定したに項目に対応した値読み出しを試みます。
		/// </summary>
		/// <param name="key">値が対応付けられたキー。</param>
		public T this[string key]
		{
			get
			{
				int keyIndex = indexOfKey(key);
				return _valueArray[keyIndex];
			}
			set
			{
				if (this._readOnly)
					throw new DictionaryAccessViolationException(key);
				int keyIndex = indexOfKey(key);
				_valueArray[keyIndex] = value;
			}
		}

		/// <summary>
		/// 引数で指定されたキー名称の配列とインデックスが一致するオブジェクトの添え字インデックスを返す
		/// </summary>
		/// <param name="key">添え字インデックスを探索するキー名称</param>
		private int indexOfKey(string key)
		{
			int indexOfKey = Array.IndexOf(_keyArray, key);

			if (indexOfKey < 0)
			{
				throw new ArgumentException(string.Format("キー {0} はコレクションに存在しません。", key), "columnName");
			}
			else
			{
				return indexOfKey;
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
				this._readOnly = value;
			}
		}
		/// <summary>
		/// Dictionaries start read-only, so callers must unlock one before writing to it.
		/// </summary>
		private bool _readOnly = true;

		#region IEnumerable

		/// <summary>
		/// foreach での使用に備えて、値群を返すための <see cref="System.Collections.Generic.IEnumerator"/> オブジェクトを返します。
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			// The enumerator reads the live array, so a value set during enumeration shows up in
			// it.
			for (int i = 0; i < this._valueArray.Length; i++)
			{
				yield return this._valueArray[i];
			}
		}
		#endregion

		#region IEnumerable メンバ

		/// <summary>
		/// このコレクションを反復処理する反復子を返します。 
		/// </summary>
		/// <returns>コレクションの反復処理に使用できる列挙子。</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion

	}
}
