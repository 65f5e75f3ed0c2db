/*
 * Reads the system-setting row from T_SYSTEM_SETTING into a SystemSettingModel, copying only the
 * columns whose names match the model's properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// システム設定 (T_SYSTEM_SETTING) を読み込みます。
    /// </summary>
    public class SystemSetting : AsDBAccess
    {
        /// <summary>システム設定 (1 行) を取得します。行が無ければ -1 を返します。</summary>
        /// <param name="model">システム設定</param>
        /// <param name="transaction">使用しません (呼び出し側は null)</param>
        public int GetSystemSetting(out SystemSettingModel model, IDbTransaction transaction)
        {
            // model is set to null first, so every failure path, including an empty table, hands
            // back null; LIMIT 1 means any extra rows are ignored.
            model = null;
            try
            {
                Collection<SystemSettingModel> list = Read<SystemSettingModel>("SELECT * FROM T_SYSTEM_SETTING LIMIT 1");
                if (list.Count == 0)
                {
                    return -1;
                }
                model = list[0];
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }
    }
}
