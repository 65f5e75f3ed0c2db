/*
 * Holds one T_EQUIPMENT row, filled by AsDBAccess.Read from same-named columns, plus a camera list
 * that only EquipmentInfo.GetEquipmentList fills; GetEquipmentInfo leaves it null because no
 * column carries that name. The terminal fields come in pairs per terminal, one for cameras 1 to
 * 64 and one for 65 to 128, each a 64-bit value matching its range of 64 cameras.
 */
using System.Collections.ObjectModel;

namespace Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel
{
    /// <summary>
    /// 機器情報 (T_EQUIPMENT) です。
    /// </summary>
    public class EquipmentModel
    {
        /// <summary>
        /// Key used to look up the equipment, its cameras in T_CAMERA and its face-authentication
        /// node rows.
        /// </summary>
        public int EquipmentId { get; set; }
        public string CatalogName { get; set; }
        public int EquipmentType { get; set; }
        /// <summary>
        /// Returned as the server address by GetFMServerNodeList and used by GetFMServerIP when no
        /// node row matches.
        /// </summary>
        public string IPAddress { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// Returned as the server port by GetFMServerNodeList.
        /// </summary>
        public int HttpPortNo { get; set; }
        public string EquipmentLoginId { get; set; }
        public string EquipmentLoginPass { get; set; }
        /// <summary>
        /// A NULL column leaves this at 0, since Read skips NULL values; the same holds for every
        /// non-nullable int here.
        /// </summary>
        public int TimeZone { get; set; }
        public int FourStreamMode { get; set; }

        /// <summary>端子ごとのカメラ (1～64) のビット</summary>
        public long? Terminal1Camera164 { get; set; }
        /// <summary>
        /// Nullable, so a NULL column stays null rather than 0, keeping an unset mask apart from
        /// one with no bits; Read unwraps long? to long before converting.
        /// </summary>
        public long? Terminal2Camera164 { get; set; }
        public long? Terminal3Camera164 { get; set; }
        public long? Terminal4Camera164 { get; set; }
        public long? Terminal5Camera164 { get; set; }
        public long? Terminal6Camera164 { get; set; }
        public long? Terminal7Camera164 { get; set; }
        public long? Terminal8Camera164 { get; set; }
        public long? Terminal9Camera164 { get; set; }
        public long? Terminal10Camera164 { get; set; }
        public long? Terminal11Camera164 { get; set; }
        public long? Terminal12Camera164 { get; set; }
        public long? Terminal13Camera164 { get; set; }
        public long? Terminal14Camera164 { get; set; }
        public long? Terminal15Camera164 { get; set; }
        public long? Terminal16Camera164 { get; set; }
        public long? Terminal17Camera164 { get; set; }
        public long? Terminal18Camera164 { get; set; }
        public long? Terminal19Camera164 { get; set; }
        public long? Terminal20Camera164 { get; set; }
        public long? Terminal21Camera164 { get; set; }
        public long? Terminal22Camera164 { get; set; }
        public long? Terminal23Camera164 { get; set; }
        public long? Terminal24Camera164 { get; set; }
        public long? Terminal25Camera164 { get; set; }
        public long? Terminal26Camera164 { get; set; }
        public long? Terminal27Camera164 { get; set; }
        public long? Terminal28Camera164 { get; set; }
        public long? Terminal29Camera164 { get; set; }
        public long? Terminal30Camera164 { get; set; }
        public long? Terminal31Camera164 { get; set; }
        public long? Terminal32Camera164 { get; set; }

        /// <summary>端子ごとのカメラ (65～128) のビット</summary>
        public long? Terminal1Camera65_128 { get; set; }
        /// <summary>
        /// Second field of each terminal's pair, for cameras 65 to 128; a camera in that range is
        /// looked up here rather than in the 1 to 64 field.
        /// </summary>
        public long? Terminal2Camera65_128 { get; set; }
        public long? Terminal3Camera65_128 { get; set; }
        public long? Terminal4Camera65_128 { get; set; }
        public long? Terminal5Camera65_128 { get; set; }
        public long? Terminal6Camera65_128 { get; set; }
        public long? Terminal7Camera65_128 { get; set; }
        public long? Terminal8Camera65_128 { get; set; }
        public long? Terminal9Camera65_128 { get; set; }
        public long? Terminal10Camera65_128 { get; set; }
        public long? Terminal11Camera65_128 { get; set; }
        public long? Terminal12Camera65_128 { get; set; }
        public long? Terminal13Camera65_128 { get; set; }
        public long? Terminal14Camera65_128 { get; set; }
        public long? Terminal15Camera65_128 { get; set; }
        public long? Terminal16Camera65_128 { get; set; }
        public long? Terminal17Camera65_128 { get; set; }
        public long? Terminal18Camera65_128 { get; set; }
        public long? Terminal19Camera65_128 { get; set; }
        public long? Terminal20Camera65_128 { get; set; }
        public long? Terminal21Camera65_128 { get; set; }
        public long? Terminal22Camera65_128 { get; set; }
        public long? Terminal23Camera65_128 { get; set; }
        public long? Terminal24Camera65_128 { get; set; }
        public long? Terminal25Camera65_128 { get; set; }
        public long? Terminal26Camera65_128 { get; set; }
        public long? Terminal27Camera65_128 { get; set; }
        public long? Terminal28Camera65_128 { get; set; }
        public long? Terminal29Camera65_128 { get; set; }
        public long? Terminal30Camera65_128 { get; set; }
        public long? Terminal31Camera65_128 { get; set; }
        public long? Terminal32Camera65_128 { get; set; }

        /// <summary>機器のカメラ一覧</summary>
        public Collection<CameraModel> CameraList { get; set; }
    }
}
