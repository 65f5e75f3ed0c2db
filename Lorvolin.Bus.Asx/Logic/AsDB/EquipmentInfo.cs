/*
 * Reads equipment rows and the face-authentication server data tied to an equipment ID, returning
 * 0 or -1 and handing results back through ref parameters. GetEquipmentList loads every equipment
 * and then each one's cameras on the same connection. GetFMServerNodeList combines the node rows
 * with the equipment's own port and address by calling GetEquipmentInfo. GetFMServerIP resolves an
 * address in one query, falling back to the equipment's address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;
using Mono.Data.Sqlite;

namespace Lorvolin.Bus.Asx.Logic.AsDB
{
    /// <summary>
    /// 機器情報 (T_EQUIPMENT, T_FMSERVER_NODE) を読み込みます。
    /// </summary>
    public class EquipmentInfo : AsDBAccess
    {
        /// <summary>全機器を、それぞれのカメラ一覧付きで取得します。</summary>
        public int GetEquipmentList(ref Collection<EquipmentModel> equipmentList)
        {
            try
            {
                equipmentList = Read<EquipmentModel>("SELECT * FROM T_EQUIPMENT ORDER BY EquipmentId");
                foreach (EquipmentModel em in equipmentList)
                {
                    // One query per equipment, so three equipments make four SELECTs in all; an
                    // exception part-way leaves the caller's list already replaced and partly
                    // filled.
                    em.CameraList = Read<CameraModel>(Camera.SelectCameraList, em.EquipmentId);
                }
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>機器を取得します。無ければ null で -1 を返します。</summary>
        public int GetEquipmentInfo(int equipmentId, ref EquipmentModel equipment)
        {
            equipment = null;
            try
            {
                Collection<EquipmentModel> list = Read<EquipmentModel>("SELECT * FROM T_EQUIPMENT WHERE EquipmentId = @p0", equipmentId);
                if (list.Count == 0)
                {
                    // A missing row returns -1 without going through Fail, so nothing is logged.
                    return -1;
                }
                equipment = list[0];
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>
        /// 顔認証サーバーの管理ノードの IP 一覧、先頭ノードのポートと管理アカウント、サーバー自身のポートと IP を取得します。
        /// </summary>
        public int GetFMServerNodeList(int equipmentId, ref List<string> nodeIPs, ref int nodePort, ref string adminAccount, ref int srvPort, ref string srvIP)
        {
            nodeIPs = new List<string>();
            try
            {
                using (SqliteCommand command = CreateCommand("SELECT IPAddress, Port, AdminAccount FROM T_FMSERVER_NODE WHERE EquipmentId = @p0 ORDER BY SvId", equipmentId))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only the first row in SvId order supplies the port and admin account;
                        // with no rows both keep the caller's values and nodeIPs stays empty.
                        if (nodeIPs.Count == 0)
                        {
                            nodePort = Convert.ToInt32(reader["Port"]);
                            adminAccount = reader["AdminAccount"] as string;
                        }
                        nodeIPs.Add(reader["IPAddress"] as string);
                    }
                }
                EquipmentModel em = null;
                // If the equipment row is missing this returns -1 with nodeIPs and the node port
                // already filled but srvPort and srvIP untouched.
                if (GetEquipmentInfo(equipmentId, ref em) != 0)
                {
                    return -1;
                }
                srvPort = em.HttpPortNo;
                srvIP = em.IPAddress;
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>顔認証サーバーのサーバー ID の IP を取得します (ノードが無ければ機器自身の IP)。</summary>
        public int GetFMServerIP(int equipmentId, int svId, ref string ipAddress)
        {
            try
            {
                // @p0 is used twice. Example: for SvId 2 with a node row, that node's IPAddress is
                // returned; with no such node, COALESCE yields T_EQUIPMENT.IPAddress; with no
                // equipment row, ExecuteScalar returns null.
                using (SqliteCommand command = CreateCommand("SELECT COALESCE((SELECT IPAddress FROM T_FMSERVER_NODE WHERE EquipmentId = @p0 AND SvId = @p1), IPAddress) FROM T_EQUIPMENT WHERE EquipmentId = @p0", equipmentId, svId))
                {
                    object ip = command.ExecuteScalar();
                    // DBNull arises when the chosen address column is NULL; both cases return -1
                    // without logging.
                    if (ip == null || ip is DBNull)
                    {
                        return -1;
                    }
                    ipAddress = (string)ip;
                }
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }
    }
}
