/*
 * Reads the face-authentication server's camera rows for one equipment, ordered by channel, from
 * T_FMSERVER_CAMERA. The caller's collection is replaced only on success, and any exception is
 * logged and returned as -1.
 */
using System;
using System.Collections.ObjectModel;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// 顔認証サーバーのカメラ情報 (T_FMSERVER_CAMERA) を読み込みます。
    /// </summary>
    public class FMServerCameraInfo : AsDBAccess
    {
        /// <summary>顔認証サーバーのカメラ一覧を取得します。</summary>
        public int GetFMServerCameraList(int equipmentId, ref Collection<FMServerCameraInfoModel.FMSERVER_CAMERA_INFO> cameraList)
        {
            try
            {
                cameraList = Read<FMServerCameraInfoModel.FMSERVER_CAMERA_INFO>("SELECT * FROM T_FMSERVER_CAMERA WHERE EquipmentId = @p0 ORDER BY ChannelID", equipmentId);
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }
    }
}
