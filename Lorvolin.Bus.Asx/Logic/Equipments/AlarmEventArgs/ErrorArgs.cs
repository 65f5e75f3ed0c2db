using System;

namespace Lorvolin.Bus.Asx.Logic.Equipments.AlarmEventArgs
{
    /// <summary>
    /// レコーダーのイベント API のエラーイベントデータ
    /// </summary>
    public class ErrorArgs : EventArgs
    {
        /// <summary>エラーコード (-8: 切断)</summary>
        public int ErrorCode { get; set; }
    }
}
