namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// 独自アラームのカテゴリ
    /// </summary>
    public enum PanasOriginalAlarmCategory : byte
    {
        /// <summary>顔検知アラーム</summary>
        FMAlarmCategory = 253
    }
}
