/*
 * Registers the remoting entries from the application configuration file once, when the singleton
 * is created. It then finds well-known client types by the simple name of their object type.
 * Callers check with CheckRemoteObjectClient before calling GetRemoteObjectClient, which creates a
 * proxy for the configured URL.
 */
using System;
using System.Runtime.Remoting;

namespace Lorvolin.Bus.Asx.FW.RemoteObjects
{
    /// <summary>
    /// 構成ファイルに定義されたリモートオブジェクトのクライアントを管理します。
    /// </summary>
    public class RemoteObjectManager
    {
        private static readonly RemoteObjectManager _instance = new RemoteObjectManager();

        /// <summary>唯一のインスタンス</summary>
        public static RemoteObjectManager Instance
        {
            get { return _instance; }
        }

        private RemoteObjectManager()
        {
            // Runs in the private constructor, so the configuration is applied once, when Instance
            // is first used.
            RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
        }

        /// <summary>指定クラス名のクライアントが構成されているかを返します。</summary>
        public bool CheckRemoteObjectClient(string name)
        {
            return Find(name) != null;
        }

        /// <summary>指定クラス名のリモートオブジェクトのプロキシを返します。</summary>
        public object GetRemoteObjectClient(string name)
        {
            WellKnownClientTypeEntry entry = Find(name);
            // For an unconfigured name, entry is null and this line throws NullReferenceException.
            // Activator.GetObject only creates a proxy; nothing is contacted until a member is
            // called on it.
            return Activator.GetObject(entry.ObjectType, entry.ObjectUrl);
        }

        private static WellKnownClientTypeEntry Find(string name)
        {
            foreach (WellKnownClientTypeEntry entry in RemotingConfiguration.GetRegisteredWellKnownClientTypes())
            {
                // Matches on Type.Name without the namespace, and the first registered entry with
                // that name is returned.
                if (entry.ObjectType.Name == name)
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
