/*
 * Exception for writes to a read-only dictionary. Its constructors put the rejected position, as
 * an integer index or a string key, into the message.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 読み取り専用の<see cref="ReadOnlyDictionary{T}"/>に書き込もうとした場合に発生する例外です。
	/// </summary>
	public class DictionaryAccessViolationException : InvalidOperationException
	{
		public DictionaryAccessViolationException(int index)
			: base(string.Format("読み取り専用のため、インデックス {0} の要素は変更できません。", index))
		{
		}

		public DictionaryAccessViolationException(string key)
			: base(string.Format("読み取り専用のため、キー {0} の要素は変更できません。", key))
		{
		}
	}
}
