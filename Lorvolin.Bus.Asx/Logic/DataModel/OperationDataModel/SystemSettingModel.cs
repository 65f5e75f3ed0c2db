namespace Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel
{
    /// <summary>
    /// システム設定 (T_SYSTEM_SETTING) です。
    /// </summary>
    public class SystemSettingModel
    {
        /// <summary>独自アラームを受信するか</summary>
        public bool OriginalAlarmReceptionFlag { get; set; }

        /// <summary>独自アラームの受信ポート</summary>
        public int OriginalPortNo { get; set; }
    }
}
