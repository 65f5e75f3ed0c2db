using System;

namespace Lorvolin.Bus.Asx.Logic.Equipments.AlarmEventArgs
{
    /// <summary>
    /// レコーダーのイベント API のアラームイベントデータ
    /// </summary>
    public class AlarmType : EventArgs
    {
        /// <summary>イベント種別</summary>
        public int Param { get; set; }

        /// <summary>値</summary>
        public int Value { get; set; }

        /// <summary>カメラインデックス (0 始まり)</summary>
        public int[] CameraIndex { get; set; }
    }
}
