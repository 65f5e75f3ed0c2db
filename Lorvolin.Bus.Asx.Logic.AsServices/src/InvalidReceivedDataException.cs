/*
 * Carries why received alarm data was rejected, together with the equipment and camera IDs known
 * at that point. A handler can therefore log or count rejections by reason. The IDs are set once
 * in the constructor and exposed read-only, and PanapAlarmData passes 0 for any ID it does not
 * know.
 */
using System;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// 受信データが不正な理由
    /// </summary>
    public enum InvalidReceivedDataReason
    {
        NoMatchEquipment,
        BadCategory,
        BadMessageId,
        BadFormat,
        NopAlarm
    }

    /// <summary>
    /// 受信データを処理できないときの例外
    /// </summary>
    public class InvalidReceivedDataException : Exception
    {
        private InvalidReceivedDataReason _reason;
        private int _equipmentId;
        private int _cameraId;

        /// <summary>
        /// PanapAlarmData builds the message from a tag and the offending value, such as
        /// "LENGTH:20" for a 20-byte packet.
        /// </summary>
        public InvalidReceivedDataException(string message, InvalidReceivedDataReason reason, int equipmentId, int cameraId)
            : base(message)
        {
            _reason = reason;
            _equipmentId = equipmentId;
            _cameraId = cameraId;
        }

        /// <summary>不正な理由</summary>
        public InvalidReceivedDataReason Reason
        {
            get { return _reason; }
        }

        /// <summary>機器ID</summary>
        public int EquipmentId
        {
            get { return _equipmentId; }
        }

        /// <summary>カメラID</summary>
        public int CameraId
        {
            get { return _cameraId; }
        }
    }
}
