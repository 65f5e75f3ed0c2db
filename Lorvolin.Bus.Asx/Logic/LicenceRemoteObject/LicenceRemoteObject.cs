/*
 * Exposes licence registry reads, writes and deletes, memory usage and an EvAPI flag to other
 * processes through .NET Remoting. Each public method forwards to the handler subscribed to its
 * matching event, so the hosting program must attach handlers before callers arrive; without one,
 * the method returns false or 0.
 */
using System;

namespace Lorvolin.Bus.Asx.Logic.LicenceRemoteObject
{
    /// <summary>
    /// 他プログラムから IPC (ipc://licenceReg/message) で呼ばれ、登録されたハンドラへ処理を渡すリモートオブジェクトです。
    /// </summary>
    public class LicenceRemoteObject : MarshalByRefObject
    {
        /// <summary>レジストリ書き込み</summary>
        public delegate bool CallHandler(string pass, string name, string value, string key, bool selectKey);

        /// <summary>レジストリ読み込み</summary>
        public delegate bool ReadHandler(string pass, string name, string key, ref string resultString, bool selectKey);

        /// <summary>レジストリ削除</summary>
        public delegate bool DeleteHandler(string pass, string name, string key, ref string resultString, bool selectKey);

        /// <summary>使用メモリ量取得</summary>
        public delegate long GetTotalMemoryHandler();

        /// <summary>EvAPI 使用有無取得</summary>
        public delegate bool IsUseASR500Handler();

        /// <summary>LicenceReg で発生します。</summary>
        public event CallHandler licenceReg;

        /// <summary>LicenceRead で発生します。</summary>
        public event ReadHandler licenceRead;

        /// <summary>LicenceDelete で発生します。</summary>
        public event DeleteHandler licenceDelete;

        /// <summary>GetTotalMemory で発生します。</summary>
        public event GetTotalMemoryHandler getTotalMemory;

        /// <summary>IsUseASR500 で発生します。</summary>
        public event IsUseASR500Handler isUseASR500;

        /// <summary>リースを無期限にします。</summary>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps the object alive for as long as the host domain runs, instead of
            // disconnecting it when its remoting lease runs out.
            return null;
        }

        /// <summary>レジストリに書き込みます。</summary>
        public bool LicenceReg(string pass, string name, string value, string key, bool selectKey)
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException. With several handlers attached, the last
            // handler's return value is returned.
            CallHandler h = licenceReg;
            return h != null && h(pass, name, value, key, selectKey);
        }

        /// <summary>レジストリから読み込みます。</summary>
        public bool LicenceRead(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            ReadHandler h = licenceRead;
            // resultString reaches the caller only as the handlers leave it; with no handler it
            // stays unchanged.
            return h != null && h(pass, name, key, ref resultString, selectKey);
        }

        /// <summary>レジストリから削除します。</summary>
        public bool LicenceDelete(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            DeleteHandler h = licenceDelete;
            return h != null && h(pass, name, key, ref resultString, selectKey);
        }

        /// <summary>使用メモリ量を返します。</summary>
        public long GetTotalMemory()
        {
            GetTotalMemoryHandler h = getTotalMemory;
            // Zero here means no handler, not zero memory.
            return h != null ? h() : 0;
        }

        /// <summary>EvAPI を使用しているかを返します。</summary>
        public bool IsUseASR500()
        {
            IsUseASR500Handler h = isUseASR500;
            return h != null && h();
        }
    }
}
