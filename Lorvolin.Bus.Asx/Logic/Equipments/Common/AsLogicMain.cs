/*
 * Reloads shared equipment data: Initialize rebuilds the time-zone map in EquipmentManager, and
 * the constructor ignores its application type.
 */
namespace Lorvolin.Bus.Asx.Logic.Equipments.Common
{
    /// <summary>
    /// ロジック共通の初期化を行います。
    /// </summary>
    public class AsLogicMain
    {
        /// <summary>アプリケーション種別</summary>
        public enum AppType
        {
            /// <summary>アラームプログラム</summary>
            AS_ALARMROGRAM
        }

        /// <summary>作成します。</summary>
        /// <param name="type">アプリケーション種別</param>
        public AsLogicMain(AppType type)
        {
        }

        /// <summary>機器情報を読み直します。</summary>
        public void Initialize()
        {
            // Call this again after equipment settings change, since ToAsDateTime reads only the
            // last loaded map.
            EquipmentManager.Load();
        }
    }
}
