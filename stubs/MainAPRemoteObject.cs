// Stand-in of the main application's remote object: each notification prints one line with its arguments.
using System;
using Lorvolin.Bus.Asx.Logic.Equipments.Common;

namespace Lorvolin.Bus.Asx.Gui.MainAPRemote
{
    /// <summary>
    /// メインアプリケーションのリモートオブジェクト (代替)
    /// </summary>
    public class MainAPRemoteObject : MarshalByRefObject
    {
        /// <summary>リースを無期限にします。</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>アラームを通知します。</summary>
        public void NotifyAlarm(DateTime gmt, int timeZone, bool summertime, int equipmentId, int cameraId, string message,
            bool isWrite, bool isAllSame, bool isPicout, bool isFullSame, FaceMatchingAlarmData fmAlarmData)
        {
            Console.WriteLine("NotifyAlarm gmt={0:yyyy/MM/dd HH:mm:ss} timeZone={1} summertime={2} equipmentId={3} cameraId={4} message={5} isWrite={6} isAllSame={7} isPicout={8} isFullSame={9} fmAlarmData={10}",
                gmt, timeZone, summertime, equipmentId, cameraId, message, isWrite, isAllSame, isPicout, isFullSame, fmAlarmData == null ? "null" : fmAlarmData.Guid);
        }

        /// <summary>ハードウェアエラーを通知します。</summary>
        public void NotifyHardwareError(DateTime gmt, int timeZone, bool summertime, int equipmentId, int cameraId, string message,
            int hardwareErrorCategory, int hardwareErrorId)
        {
            Console.WriteLine("NotifyHardwareError gmt={0:yyyy/MM/dd HH:mm:ss} timeZone={1} summertime={2} equipmentId={3} cameraId={4} message={5} category={6} id={7}",
                gmt, timeZone, summertime, equipmentId, cameraId, message, hardwareErrorCategory, hardwareErrorId);
        }
    }
}
