/*
 * Holds one process-wide instance, created during type initialization and reachable only through
 * Instance, which hands out a single shared ASDBRemoteObject; that object has no fields, so
 * sharing it carries no per-call state.
 */
namespace Lorvolin.Bus.Asx.Logic.ASDBRemoteObject
{
    /// <summary>
    /// ASDBRemoteObject を保持します。
    /// </summary>
    public class ASDBRemoteObjectManager
    {
        private static readonly ASDBRemoteObjectManager _instance = new ASDBRemoteObjectManager();
        private readonly ASDBRemoteObject _asdb = new ASDBRemoteObject();

        private ASDBRemoteObjectManager()
        {
        }

        /// <summary>唯一のインスタンス</summary>
        public static ASDBRemoteObjectManager Instance
        {
            get { return _instance; }
        }

        /// <summary>AsDB のログ書き込み</summary>
        public ASDBRemoteObject ASDB
        {
            get { return _asdb; }
        }
    }
}
