using System;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// 権限情報を読み込むクラスが継承するべきインターフェースです。
	/// </summary>
	public interface IAccountDataProvider : IDisposable
	{
		/// <summary>
		/// <see cref="AccountData"/>に権限情報を読み込みます。
		/// </summary>
		/// <returns></returns>
		bool LoadData();

		/// <summary>
		/// クラス内から接続文字列を参照して、サーバへのDB接続および、<see cref="AccountData"/>に権限情報を読み込みます。
		/// </summary>
		/// <returns>処理が成功した場合は<see langword="true" />、それ以外の場合は<see langword="false" />を返します。</returns>
		bool LoadDataRemote();

		/// <summary>
		/// 読み込んだ権限情報を他のシステムが利用できる形式にして保存します。
		/// </summary>
		/// <returns>処理が成功した場合は<see langword="true" />、それ以外の場合は<see langword="false" />を返します。</returns>
		bool SaveData();

		/// <summary>
		/// 権限情報を読み出すためのテーブルアダプタを提供する<see cref="DataSet"/>オブジェクトを返します。
		/// </summary>
		AccountDataSet AccountData { get; }
	}
}
