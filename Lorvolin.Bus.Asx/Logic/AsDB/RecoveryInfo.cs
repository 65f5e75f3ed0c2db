/*
 * Runs the SQL script embedded as the AsDB.sql resource when constructed, then closes the
 * connection before the constructor returns, so the instance serves only this side effect.
 */
using System;
using System.IO;
using System.Reflection;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// AsDB.sql を実行し、新規または不完全なデータベースにテーブルを作成します。
    /// </summary>
    public class RecoveryInfo : AsDBAccess
    {
        public RecoveryInfo()
        {
            try
            {
                // A missing resource yields a null stream and StreamReader throws, which is caught
                // and logged; Execute logs SQL errors itself.
                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("AsDB.sql")))
                {
                    Execute(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            finally
            {
                Dispose();
            }
        }
    }
}
