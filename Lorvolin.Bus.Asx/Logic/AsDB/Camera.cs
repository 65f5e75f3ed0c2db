/*
 * Reads one equipment's camera rows from T_CAMERA, ordered by channel, into CameraModel objects;
 * the SQL is a shared constant so EquipmentInfo loads each equipment's cameras the same way.
 */
using System;
using System.Collections.ObjectModel;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// カメラ情報 (T_CAMERA) を読み込みます。
    /// </summary>
    public class Camera : AsDBAccess
    {
        /// <summary>機器のカメラ一覧 (チャンネル順) を読む SQL</summary>
        internal const string SelectCameraList = "SELECT * FROM T_CAMERA WHERE EquipmentId = @p0 ORDER BY ChannelId";

        /// <summary>機器のカメラ一覧をチャンネル順に取得します。</summary>
        public int GetCameraList(int equipmentId, ref Collection<CameraModel> cameraList)
        {
            try
            {
                // The caller's collection is replaced only when Read returns; on failure it keeps
                // what it held and -1 is returned.
                cameraList = Read<CameraModel>(SelectCameraList, equipmentId);
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }
    }
}
