/*
 * Holds one T_CAMERA row; AsDBAccess.Read fills each property from the result column with the same
 * name.
 */
namespace Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel
{
    /// <summary>
    /// カメラ情報 (T_CAMERA) です。
    /// </summary>
    public class CameraModel
    {
        public int CameraId { get; set; }
        public int EquipmentId { get; set; }
        public int ChannelId { get; set; }
        public int EncChannelId { get; set; }
        public string IPAddress { get; set; }
    }
}
