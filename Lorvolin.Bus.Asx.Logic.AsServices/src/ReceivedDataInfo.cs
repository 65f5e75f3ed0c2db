/*
 * Collects what the alarm processors need for one received alarm. That is the parsed packet, the
 * time fields copied from its sender section, the display and match flags, the equipment ID and
 * the camera IDs to notify. The time fields remain settable on their own after AlarmData is
 * assigned.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.Asx.Logic.Equipments.Common;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// 受信したアラームの通知用情報
    /// </summary>
    public class ReceivedDataInfo
    {
        private PanapAlarmData _alarmData;
        private List<int> _cameraIdList = new List<int>();

        public ReceivedDataInfo()
        {
            // Defaults to true, so alarm logs are written unless a caller clears the flag.
            IsFourStreamMatch = true;
        }

        /// <summary>アラーム情報。設定時に送信元の時刻情報を取り込む</summary>
        public PanapAlarmData AlarmData
        {
            get { return _alarmData; }
            set
            {
                // The field is replaced first, so a null value is stored before reading SenderInfo
                // throws.
                _alarmData = value;
                Gmt = value.SenderInfo.Gmt;
                TimeZone = value.SenderInfo.TimeZone;
                Summertime = value.SenderInfo.Summertime;
            }
        }

        public DateTime Gmt { get; set; }
        public int TimeZone { get; set; }
        public bool Summertime { get; set; }
        public bool Picout { get; set; }
        public bool Popup { get; set; }
        public bool IsFourStreamMatch { get; set; }
        public int EquipmentId { get; set; }
        public FaceMatchingAlarmData FMAlarmData { get; set; }

        public List<int> CameraIdList
        {
            get { return _cameraIdList; }
        }

        public void AddCameraId(int cameraId)
        {
            _cameraIdList.Add(cameraId);
        }

        /// <summary>GMTを指定の分だけ戻す(ASF900)</summary>
        public int SetNewGMTForASF900
        {
            // Write-only: assigning 540 moves Gmt back by nine hours. Each assignment subtracts
            // again, so setting it twice doubles the shift.
            set { Gmt = Gmt.AddMinutes(-value); }
        }
    }
}
