namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// 機器区分
    /// </summary>
    public enum EquipmentType
    {
        /// <summary>カメラ</summary>
        Camera = 0,
        /// <summary>顔認証サーバー</summary>
        FMServer = 3
    }
}
