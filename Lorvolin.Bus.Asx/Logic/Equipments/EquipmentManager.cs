/*
 * Maps equipment IDs to UTC offsets in minutes and turns equipment-local times into AsDateTime
 * values. Load fills the map from the equipment list and ToAsDateTime reads it, while a separate
 * 101-entry table converts ASR500 setting values into minutes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvolin.Bus.Asx.FW.DateLib;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// 機器ごとのタイムゾーンを扱います。
    /// </summary>
    public static class EquipmentManager
    {
        /// <summary>ASR500 のタイムゾーン設定値 (SyteTix.timeZoneInfos の順) ごとの UTC からの分</summary>
        private static readonly int[] _asr500TimeZones =
        {
            -720, -660, -600, -540, -480, -480, -420, -420, -420, -360, -360, -360, -360, -300, -300, -300,
            -270, -240, -240, -240, -240, -240, -210, -180, -180, -180, -180, -180, -180, -120, -120, -60,
            -60, 0, 0, 0, 0, 60, 60, 60, 60, 60, 60, 120, 120, 120, 120, 120,
            120, 120, 120, 120, 120, 120, 180, 180, 180, 210, 240, 240, 240, 240, 240, 240,
            270, 300, 300, 330, 330, 345, 360, 360, 360, 390, 420, 420, 480, 480, 480, 480,
            480, 480, 480, 540, 540, 570, 570, 600, 600, 600, 600, 600, 660, 660, 720, 720,
            720, 720, 720, 780, 840
        };

        /// <summary>
        /// Load replaces this map as a whole and never changes it in place.
        /// </summary>
        private static Dictionary<int, int> _timeZones = new Dictionary<int, int>();

        /// <summary>全機器のタイムゾーンを読み込みます。</summary>
        public static void Load()
        {
            Dictionary<int, int> timeZones = new Dictionary<int, int>();
            using (EquipmentInfo info = new EquipmentInfo())
            {
                Collection<EquipmentModel> list = null;
                // A non-zero result leaves the new map empty, so every later conversion uses
                // offset 0.
                if (info.GetEquipmentList(ref list) == 0)
                {
                    foreach (EquipmentModel em in list)
                    {
                        timeZones[em.EquipmentId] = em.TimeZone;
                    }
                }
            }
            // The map is built aside and swapped in last, so readers see either the old map or the
            // complete new one.
            _timeZones = timeZones;
        }

        /// <summary>機器のタイムゾーンでのローカル時刻から AsDateTime を作ります (サマータイムなし)。</summary>
        public static AsDateTime ToAsDateTime(int equipmentId, DateTime localTime)
        {
            int timeZone;
            // An unknown ID leaves timeZone at 0, which treats localTime as UTC. For offset 540, a
            // local time of 12:00 is passed on as 03:00.
            _timeZones.TryGetValue(equipmentId, out timeZone);
            return new AsDateTime(localTime.AddMinutes(-timeZone), timeZone, false);
        }

        /// <summary>ASR500 のタイムゾーン設定値を UTC からの分に変換します。</summary>
        public static int GetEquipmentTimeZoneASR500(int timeZone)
        {
            // Valid settings are 0 to 100; any other value throws IndexOutOfRangeException.
            return _asr500TimeZones[timeZone];
        }
    }
}
