/*
 * Wraps the row type for T_FMSERVER_CAMERA; Read maps columns to properties case-sensitively, so
 * these names must match the column names exactly, as ChannelID does.
 */
namespace Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel
{
    /// <summary>
    /// 顔認証サーバーのカメラ情報 (T_FMSERVER_CAMERA) です。
    /// </summary>
    public class FMServerCameraInfoModel
    {
        /// <summary>カメラ 1 台分の情報</summary>
        public class FMSERVER_CAMERA_INFO
        {
            public int ChannelID { get; set; }
            public int CameraID { get; set; }
            public string GUID { get; set; }
        }
    }
}
