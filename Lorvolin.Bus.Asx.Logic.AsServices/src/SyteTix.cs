/*
 * Receives equipment alarms and records them as alarm-log, hardware-error or system-error entries,
 * notifying the main application through a remote object. TCP senders push binary messages whose
 * bytes are gathered until the connection closes, then parsed against in-memory equipment tables
 * and passed to the first matching alarm processor. Devices whose catalog name equals the ASR500
 * constant are instead polled through NoticeEvAPI instances by a background loop that a short
 * timer starts. Initialize rebuilds the tables under _syncRoot, which parsing also takes, before
 * Execute runs the sockets until Stop. The constructor exposes registry and memory handlers over
 * IPC remoting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.DateLib;
using Lorvolin.Bus.Asx.FW.SocketLib;
using Lorvolin.Bus.Asx.FW.Services;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;
using Lorvolin.Bus.Asx.Gui.MainAPRemote;
using Lorvolin.Bus.Asx.Logic.LicenceRemoteObject;
using Lorvolin.Bus.Asx.FW.Equipments;
using Lorvolin.Bus.Asx.Logic.Equipments;
using Lorvolin.Bus.Asx.Logic.Equipments.AlarmEventArgs;
using Lorvolin.Bus.Asx.Logic.Equipments.Common;
using Lorvolin.Bus.Asx.FW.RemoteObjects;
using Lorvolin.Bus.Asx.FW.APLogLib;
using System.Timers;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// Implements the host's service contract: Initialize prepares everything, Execute blocks its
    /// calling thread until Stop sets the end flag, and InitializeWhileStarting reloads while
    /// running. The EvAPI start-up timer, the loop and reset flags and startTime are static, so
    /// every instance in the process shares them, while the EvAPI lists and the lookup tables
    /// belong to one instance.
    /// </summary>
    public class SyteTix : IServiceExecutor, IDisposable
    {
        // 32bit。64bit に対応するレジストリのパス。
        private const string SOFTWARE_PASS_32BIT = @"SOFTWARE";
        // 64bit パスのWOW6432Nodeを付与して記載を統一しているが操作時は除去している
        private const string SOFTWARE_PASS_64BIT = @"SOFTWARE\WOW6432NODE";
        // マノ専用の暗号化レジストリパス
        private const string PRODUCT_TYPE_PASS_NO = @"\Marno";
        // 日付感応の暗号化レジストリパス
        private const string PRODUCT_TYPE_PASS_DAY = @"\Lorvolin\ClientsInfo";
        // MainAPほか、OCX のそれぞれに記載を持つ定義の共通化
        private const string MAIN_TYPE_NAME = @"MAIN";
        private const string OPTION_TYPE_NAME = @"OPTION";
        private const string OPTION_NUM_NAME = @"NUM";


        /// <summary>製品キー系アクセスに関するプロダクト識別キー。バイナリを対象にしている</summary>
        private const string PRODUCT_VALUE = @"product";

        /// <summary>デフォルト</summary>
        private const string SETUP_DEFAULT_KEY = @"as65";

        /// <summary>
        /// このインスタンスの名前
        /// </summary>
        private string _name;

        /// <summary>
        /// 起動パラメータ
        /// </summary>
        private string[] _executeArgs;

        /// <summary>
        /// SocketServer
        /// </summary>
        private SocketServerComponent _server = null;

        /// <summary>
        /// サーバーソケットオブジェクト(VI用)
        /// </summary>
        private SocketServerComponent _serverVI = null;

        /// <summary>
        /// サービス終了フラグ
        /// </summary>
        private bool _isEnd = false;

        /// <summary>
        /// 直前のアラームから何秒経ったらアラームログに書くかの秒数
        /// </summary>
        int AlarmKeepTime;
        // min
        private const int AlarmKeepTimeMin = 0;
        // max
        private const int AlarmKeepTimeMax = 60;
        // default
        private const int AlarmKeepTimeDefault = 1;

        /// <summary>
        /// 複数回の初期化を防止するためのタイマー
        /// </summary>
        private static System.Timers.Timer _EvApiInitializeTimer = null;

        /// <summary>
        /// アラーム受信時刻
        /// </summary>
        static long startTime = 0;

        /// <summary>
        /// ASR500の型式名
        /// </summary>
        private const string ASR500 = "ASR500";


        /// <summary>
        /// EvAPIインスタンスリスト
        /// </summary>
        ArrayList evApiList;

        /// <summary>
        /// コマンド種類(機器情報取得)
        /// </summary>
        private const string COMMAND_TYPE_EQUIPMENTINFO = "EquipmentInfo";


        /// <summary>
        /// EvApi接続可能フラグ
        /// </summary>
        ArrayList evApiStateList;

        /// <summary>
        /// インターバルタイマー
        /// </summary>
        private static System.Timers.Timer _timer;

        /// <summary>
        /// インターバルタイマーのOn/OffFlag
        /// </summary>
        private static bool IsAlreadyLoop = false;

        /// <summary>
        /// 即Evapi再接続するフラグ
        /// </summary>
        private static bool Reset = false;

        /// <summary>
        /// データベースの再試行間隔[ms]
        /// </summary>
        private const int WAITTIME = 1000;
        /// <summary>
        /// データベースの再試行最大時間[ms]
        /// </summary>
        private const int MAX_WAITTIME = 180 * 1000;

        #region  gui表示
        /// <summary>
        /// Win32 call that returns how many GDI (flag 0) or USER (flag 1) handles a process holds;
        /// here it feeds only the resource trace written after each closed alarm connection.
        /// </summary>
        [DllImport("User32")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);
        #endregion

        #region MARNO暗号化ライブラリ
        /// <summary>
        /// Creates a path in the native hidden-registry store and returns its handle;
        /// WriteRegistryKey falls back to it when RegHideOpen returns IntPtr.Zero.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Fw.RegHide.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr RegHideCreate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pass);

        /// <summary>
        /// Opens an existing hidden-registry path; callers treat IntPtr.Zero as no such key, and
        /// only the write path then tries to create it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Fw.RegHide.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr RegHideOpen([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pass);

        /// <summary>
        /// Stores a string value under a name on an open hidden-registry handle; WriteRegistryKey
        /// ignores the int result and reports success once the call returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Fw.RegHide.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int RegHideSet(System.IntPtr handl,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string Value,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string ValueKey);

        /// <summary>
        /// Copies a named value into the caller's StringBuilder; ReadRegistryKey passes one with
        /// capacity 128 and treats an empty result as no value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Fw.RegHide.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int RegHideQuery(System.IntPtr handl,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string Value,
            System.Text.StringBuilder ValueKey);

        /// <summary>
        /// Removes a named value from an open hidden-registry handle; DeleteRegistryKey ignores the
        /// int result and reports success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Fw.RegHide.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int RegHideDeleteValue(IntPtr handl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string Value);

        #endregion

        //2012/07/30 Frameworkバージョンアップ
        public static object SyncObjectForAddLog = new object();

        #region ロジック本体
        /// <summary>
        /// Guards the equipment tables, the server sockets and the EvAPI list reset. Initialize,
        /// Execute, InitializeServerSocket, the EvAPI alarm handler and the socket close handler
        /// all lock it, so a reload cannot clear the tables in the middle of a locked lookup.
        /// Monitor locks are re-entrant, which lets InitializeWhileStarting call Initialize while
        /// it already holds this lock.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Non-face-server equipment keyed by MAC address, filled by ReadEquipmentInfoFromDb; a MAC
        /// seen twice keeps its first entry. Indexing it directly with an unknown MAC throws
        /// KeyNotFoundException, which the EvAPI alarm handler catches and only traces.
        /// </summary>
        private Dictionary<string, AlarmEquipmentInfo> _equipmentInfoTable = new Dictionary<string, AlarmEquipmentInfo>();

        /// <summary>
        /// Limits listen-failure entries in the system error log to one per Execute run instead of
        /// one every 3 seconds; Execute clears it after the first successful write, and Execute's
        /// exit and InitializeWhileStarting set it back.
        /// </summary>
        private bool _toWriteStartFailedSystemLog = true;

        /// <summary>
        /// IPアドレスキーの2次元辞書
        /// 1次元目をIPアドレス（マルチカメラタイプ機器）
        /// 2次元目をサブチャンネル
        /// 値をカメラ機器情報
        /// </summary>
        private Dictionary<string, Dictionary<int, Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel>> _cameraInfoTable =
            new Dictionary<string, Dictionary<int, Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel>>();

        /// <summary>
        /// IPアドレスキーの辞書
        /// キー：ビューアIPアドレス 値：ビューアID、サーバーポート
        /// ネットワーク構成変更時に更新
        /// </summary>
        private Dictionary<string, AlarmEquipmentInfo> _fmServerInfoTable = new Dictionary<string, AlarmEquipmentInfo>();

        /// <summary>
        /// 顔検知GUID-カメラ情報辞書
        /// キーGUID 値：2レジスト機器ID、1カメラID
        /// </summary>
        private Dictionary<string, int[]> _fmsCamInfoTable = new Dictionary<string, int[]>();

        /// <summary>
        /// 顔検知のカメラIDから機器IDへの変換リスト
        /// </summary>
        private Dictionary<int, int> _cnvCamtoEqID = new Dictionary<int, int>();

        /// <summary>
        /// 機器IDからタイムゾーンへの変換リスト
        /// </summary>
        private Dictionary<int, int> _dicEqTimeZone = new Dictionary<int, int>();

        /// <summary>
        /// 機器IDから型式名への変換リスト
        /// </summary>
        private Dictionary<int, string> _dicEqCatalogName = new Dictionary<int, string>();

        /// <summary>
        /// 機器IDから機器区分への変換リスト
        /// </summary>
        private Dictionary<int, int> _dicEqType = new Dictionary<int, int>();

        #endregion

        /// <summary>
        /// Created with the alarm-program application type and reinitialized at the start of every
        /// equipment reload.
        /// </summary>
        private AsLogicMain _asLogicMain = new AsLogicMain(AsLogicMain.AppType.AS_ALARMROGRAM);

        /// <summary>
        /// Alarmで扱うアラームデータを表す型のリスト。
        /// 各型は IAlarmProcessor を実装している必要がある。
        /// 型は要素の順序にしたがって確認し、最初に適合した型が使われる。
        /// </summary>
        private static Type[] _alarmProcessors = new Type[]
        {
            typeof(DeleteNotificationProcessor),
            typeof(ErrorNotificationProcessor),
            typeof(AlarmNotificationProcessor)
        };

        #region サーバー接続情報
        /// <summary>
        /// Listening settings produced by ReadSettingFromDb: whether to receive at all, the port,
        /// the per-receive byte limit and the client limit. A default instance has DoesReceive
        /// false, so no sockets are created from it.
        /// </summary>
        private class ConnectionInfo
        {
            public bool DoesReceive
            {
                get { return _doesReceive; }
                set { _doesReceive = value; }
            }
            public int Port
            {
                get { return _port; }
                set { _port = value; }
            }
            public int MaxBytes
            {
                get { return _maxBytes; }
                set { _maxBytes = value; }
            }
            public int MaxClient
            {
                get { return _maxClient; }
                set { _maxClient = value; }
            }
            private bool _doesReceive;
            private int _port;
            private int _maxBytes;
            private int _maxClient;
        }
        #endregion

        #region ロジック本体管理用情報

        #region カメラ取得情報
        /// <summary>
        /// Per-device lookup built by ReadEquipmentInfoFromDb: channel number to camera ID, and for
        /// each terminal number 1 to 32 a bit mask of cameras, kept separately for cameras 1-64 and
        /// 65-128. Face-server entries use only the ID, address, port and channel map. Getters
        /// index the dictionaries directly, so callers check the matching Contains method first.
        /// </summary>
        public class AlarmEquipmentInfo
        {
            public int EquipmentId
            {
                get { return _equipmentId; }
                set { _equipmentId = value; }
            }
            public string IPAddress
            {
                get { return _ipAddress; }
                set { _ipAddress = value; }
            }

            /// <summary>
            /// サーバーポート番号
            /// </summary>
            public int srvPort
            {
                get { return _srvPort; }
                set { _srvPort = value; }
            }

            /// <summary>
            /// Throws KeyNotFoundException for an unregistered channel; callers check
            /// ContainsCameraChannel first.
            /// </summary>
            public int GetCameraId(short channel)
            {
                return _cameraIds[channel];
            }


            /// <summary>
            /// Turns the terminal's camera mask into the 1-based position of its lowest set bit;
            /// null and zero come back unchanged, zero meaning no camera is assigned. Example: a
            /// mask of 12 (binary 1100) has bit 2 as its lowest set bit, so the result is 3.
            /// </summary>
            public long? GetTerminalSmallNo(int terminalNo)
            {
                long? smallNo = _cameraTerminals[terminalNo];

                if (smallNo.HasValue)
                {
                    if (smallNo != 0)
                    {
                        // No bound is needed because the mask is non-zero here, so some bit from 0
                        // to 63 is found before the shift count would wrap.
                        for (int i = 0; ; i++)
                        {
                            if (0 != (smallNo.Value & (1L << i)))
                            {
                                smallNo = (i + 1);
                                break;
                            }
                        }
                    }
                }

                return smallNo;
            }

            public int GetTerminalCount()
            {
                return _cameraTerminals.Count;
            }
            public bool ContainsCameraChannel(short channel)
            {
                return _cameraIds.ContainsKey(channel);
            }

            public bool ContainsCameraTerminal(int terminal)
            {
                return _cameraTerminals.ContainsKey(terminal); ;
            }

            /// <summary>
            /// Dictionary.Add throws ArgumentException on a repeated channel, which aborts the
            /// reload in progress.
            /// </summary>
            public void AddCameraId(short channel, int cameraId)
            {
                this._cameraIds.Add(channel, cameraId);
            }

            /// <summary>
            /// The stored mask may be null, meaning no mask is recorded for that terminal.
            /// </summary>
            public void AddTerminalNo(int terminal, long? channel)
            {
                this._cameraTerminals.Add(terminal, channel);
            }
            //CAM65-128
            public long? GetTerminalSmallNoOver64(int terminalNo)
            {
                // Same lowest-bit conversion as GetTerminalSmallNo, applied to the mask for
                // cameras 65 to 128; the caller adds 64. Example: a mask of 1 gives 1, which
                // becomes channel 65.
                long? smallNo = _cameraTerminalsOver64[terminalNo];

                if (smallNo.HasValue)
                {
                    if (smallNo != 0)
                    {
                        for (int i = 0; ; i++)
                        {
                            if (0 != (smallNo.Value & (1L << i)))
                            {
                                smallNo = (i + 1);
                                break;
                            }
                        }
                    }
                }

                return smallNo;
            }

            public int GetTerminalOver64Count()
            {
                return _cameraTerminalsOver64.Count;
            }
            public bool ContainsCameraTerminalOver64(int terminal)
            {
                return _cameraTerminalsOver64.ContainsKey(terminal); ;
            }

            public void AddTerminalNoOver64(int terminal, long? channel)
            {
                this._cameraTerminalsOver64.Add(terminal, channel);
            }
            //CAM65-128
            private int _equipmentId;
            private string _ipAddress;
            private int _srvPort;
            /// <summary>
            /// Channel number to camera ID.
            /// </summary>
            private Dictionary<short, int> _cameraIds = new Dictionary<short, int>();
            /// <summary>
            /// Terminal number to camera mask for cameras 1-64.
            /// </summary>
            private Dictionary<int, long?> _cameraTerminals = new Dictionary<int, long?>();
            /// <summary>
            /// Terminal number to camera mask for cameras 65-128.
            /// </summary>
            private Dictionary<int, long?> _cameraTerminalsOver64 = new Dictionary<int, long?>();
        }
        #endregion

        #region タイムゾーン情報取得用構造体
        /// <summary>
        /// One row of the device time-zone table: the index stored with the equipment, the Windows
        /// time-zone ID handed to TimeZoneInfo.FindSystemTimeZoneById, and a resource key for the
        /// zone's display name.
        /// </summary>
        public struct timeZoneInfoItem
        {
            public timeZoneInfoItem(int registIdx, string timeZoneID, string timeZoneNameResID)
            {
                this.registIdx = registIdx;
                this.timeZoneID = timeZoneID;
                this.timeZoneNameResID = timeZoneNameResID;
            }

            private int registIdx;
            public int RegistIdx
            {
                get { return registIdx; }
            }

            private string timeZoneID;
            public string TimeZoneID
            {
                get { return timeZoneID; }
            }
            private string timeZoneNameResID;
            public string TimeZoneNameResID
            {
                get { return timeZoneNameResID; }
            }
        }
        #endregion

        #endregion

        //-------------------------------
        //---- タイムゾーン対応機器情報一覧
        //-------------------------------
        public timeZoneInfoItem[] timeZoneInfos = {
            // 設定値 値               地域                      メモ
            new timeZoneInfoItem( 0, "Dateline Standard Time", "EQP_CTL_TZ_DATELINE" ),          // -1200     UTC-12           国際日付変更線（西側）
            new timeZoneInfoItem( 1, "UTC-11", "EQP_CTL_TZ_UTC_11" ),                          // -11:00    なし              調整協定時：-11
            new timeZoneInfoItem( 2, "Hawaiian Standard Time", "EQP_CTL_TZ_HAWAIIAN" ),                  // -10:00    中部太平洋地域           ハワイ
            new timeZoneInfoItem( 3, "Alaskan Standard Time", "EQP_CTL_TZ_ALASKAN" ),                  // -09:00    カナダの一部            アラスカ
            new timeZoneInfoItem( 4, "Pacific Standard Time (Mexico)", "EQP_CTL_TZ_PACIFIC_MEXICO" ),        // -08:00    カナダの一部            バハカリフォルニア
            new timeZoneInfoItem( 5, "Pacific Standard Time", "EQP_CTL_TZ_PACIFIC" ),                // -08:00    アメリカ・カナダ          太平洋標準時：西部標準時
            new timeZoneInfoItem( 6, "US Mountain Standard Time", "EQP_CTL_TZ_US_MOUNTAIN" ),            // -07:00    アリゾナ州            アリゾナ･マウンテン
            new timeZoneInfoItem( 7, "Mountain Standard Time (Mexico)", "EQP_CTL_TZ_MOUNTAIN_MEXICO" ),      // -07:00    メキシコアメリカ・カナダ        都レヒティコ
            new timeZoneInfoItem( 8, "Mountain Standard Time", "EQP_CTL_TZ_MOUNTAIN" ),                // -07:00    アメリカ・カナダ          マウンテン
            new timeZoneInfoItem( 9, "Central America Standard Time", "EQP_CTL_TZ_CENTRAL_AMERICA" ),      // -06:00    アメリカ南部中央アメリカ        中央アメリカ
            new timeZoneInfoItem( 10, "Central Standard Time", "EQP_CTL_TZ_CENTRAL" ),                          // -06:00    アメリカ・カナダ中部          セントラル
            new timeZoneInfoItem( 11, "Central Standard Time (Mexico)", "EQP_CTL_TZ_CENTRAL_MEXICO" ),    // -06:00    メキシコ中部          グアダラハラ、メキシコシティ、モンテレイ
            new timeZoneInfoItem( 12, "Canada Central Standard Time", "EQP_CTL_TZ_CANADA_CENTRAL" ),      // -06:00    カナダの一部           サスカトゥンワ
            new timeZoneInfoItem( 13, "SA Pacific Standard Time", "EQP_CTL_TZ_SA_PACIFIC" ),           // -05:00    アメリカ南部中央アメリカ        ボゴタ、リマ、キト
            new timeZoneInfoItem( 14, "Eastern Standard Time", "EQP_CTL_TZ_EASTERN" ),                 // -05:00    アメリカ・カナダ東部      東部標準時
            new timeZoneInfoItem( 15, "US Eastern Standard Time", "EQP_CTL_TZ_US_EASTERN" ),            // -05:00    アメリカ東部            インディアナ（東）
            new timeZoneInfoItem( 16, "Venezuela Standard Time", "EQP_CTL_TZ_VENEZUELA" ),            // -04:30    南アメリカ           カラカス
            new timeZoneInfoItem( 17, "Paraguay Standard Time", "EQP_CTL_TZ_PARAGUAY" ),              // -04:00    南アメリカ           アスンシオン
            new timeZoneInfoItem( 18, "Atlantic Standard Time", "EQP_CTL_TZ_ATLANTIC" ),              // -04:00    カナダ東部のコア地域大西洋岸地方東部       大西洋標準時
            new timeZoneInfoItem( 19, "Central Brazilian Standard Time", "EQP_CTL_TZ_CENTRAL_BRAZILIAN" ),    // -04:00    南アメリカ           クイアバ、マナウス
            new timeZoneInfoItem( 20, "SA Western Standard Time", "EQP_CTL_TZ_SA_WESTERN" ),           // -04:00    アメリカ南部中央アメリカ        ジョージタワン、ラパス、サンティアゴ
            new timeZoneInfoItem( 21, "Pacific SA Standard Time", "EQP_CTL_TZ_PACIFIC_SA" ),           // -04:00    南アメリカ           サンティアゴ
            new timeZoneInfoItem( 22, "Newfoundland Standard Time", "EQP_CTL_TZ_NEWFOUNDLAND" ),         // -03:30    カナダ東部           ニューファンドランド
            new timeZoneInfoItem( 23, "E. South America Standard Time", "EQP_CTL_TZ_E_SOUTH_AMERICA" ),     // -03:00    南アメリカ           ブラジリア
            new timeZoneInfoItem( 24, "Argentina Standard Time", "EQP_CTL_TZ_ARGENTINA" ),              // -03:00    南アメリカ           ブエノスアイレス
            new timeZoneInfoItem( 25, "SA Eastern Standard Time", "EQP_CTL_TZ_SA_EASTERN" ),            // -03:00    アメリカ南部           カイエンヌ
            new timeZoneInfoItem( 26, "Greenland Standard Time", "EQP_CTL_TZ_GREENLAND" ),             // -03:00    その他北米           グリーンランド・ヌーク{ヌク}
            new timeZoneInfoItem( 27, "Montevideo Standard Time", "EQP_CTL_TZ_MONTEVIDEO" ),            // -03:00    南アメリカ           モンテビデオ
            new timeZoneInfoItem( 28, "Bahia Standard Time", "EQP_CTL_TZ_BAHIA" ),                  // -03:00    南アメリカ           サルヴァドール
            new timeZoneInfoItem( 29, "UTC-02", "EQP_CTL_TZ_UTC_02" ),                          // -02:00    なし              調整協定時：-02
            new timeZoneInfoItem( 30, "Mid-Atlantic Standard Time", "EQP_CTL_TZ_MID_ATRANTIC" ),         // -02:00    カナダ東部のコア地域大西洋岸地方東部       大西洋標準時：大西洋標準時
            new timeZoneInfoItem( 31, "Azores Standard Time", "EQP_CTL_TZ_AZORES" ),                 // -01:00    アゾレス諸島           アゾレス
            new timeZoneInfoItem( 32, "Cape Verde Standard Time", "EQP_CTL_TZ_CAPE_VERDE" ),            // -01:00    アフリカ            カーボベルデ
            new timeZoneInfoItem( 33, "Morocco Standard Time", "EQP_CTL_TZ_MOROCCO" ),               // 非サマーグリニッジ標準時:    モロッコ            カサブランカ
            new timeZoneInfoItem( 34, "UTC", "EQP_CTL_TZ_UTC" ),                              // 未設定      なし              調整協定時:現地時間0:00
            new timeZoneInfoItem( 35, "GMT Standard Time", "EQP_CTL_TZ_GMT" ),                   // サマータイム:    欧州            ダブリン、エジンバラ、リスボン、ロンドン
            new timeZoneInfoItem( 36, "Greenwich Standard Time", "EQP_CTL_TZ_GREENWICH" ),            // 非サマーグリニッジ標準時:    西アフリカ          モンロヴィア
            new timeZoneInfoItem( 37, "W. Europe Standard Time", "EQP_CTL_TZ_W_EUROPE" ),             // +1:00     欧州            アムステルダム、ベルリン、ローマ、ストックホルム、ベルン
            new timeZoneInfoItem( 38, "Central Europe Standard Time", "EQP_CTL_TZ_CENTRAL_EUROPE" ),     // +1:00     欧州            ベオグラド、ブラチスラヴァ、ブタペスト、リュブリャナ、プラハ
            new timeZoneInfoItem( 39, "Romance Standard Time", "EQP_CTL_TZ_ROMANCE" ),               // +1:00     欧州            ブリュッセル、コペンハーゲン、マドリード
            new timeZoneInfoItem( 40, "Central European Standard Time", "EQP_CTL_TZ_CENTRAL_EUROPEAN" ),    // +1:00     欧州            ヴォスキ、ユブリアナ、プラハ、ザグレブ
            new timeZoneInfoItem( 41, "W. Central Africa Standard Time", "EQP_CTL_TZ_W_CENTRAL_AFRICA" ),    // +1:00     アフリカ            西部中央アフリカ
            new timeZoneInfoItem( 42, "Namibia Standard Time", "EQP_CTL_TZ_NAMIBIA" ),               // +1:00     アフリカ            ウィントフック
            new timeZoneInfoItem( 43, "Jordan Standard Time", "EQP_CTL_TZ_JORDAN" ),                 // +2:00     欧州            アマン
            new timeZoneInfoItem( 44, "GTB Standard Time", "EQP_CTL_TZ_GTB" ),                    // +2:00     欧州            アテネ
            new timeZoneInfoItem( 45, "Middle East Standard Time", "EQP_CTL_TZ_MIDDLE_EAST" ),            // +2:00     アフリカ            中東
            new timeZoneInfoItem( 46, "Egypt Standard Time", "EQP_CTL_TZ_EGYPT" ),                   // +2:00     アフリカ            カイロ 2007+03:00
            new timeZoneInfoItem( 47, "Syria Standard Time", "EQP_CTL_TZ_SYRIA" ),                   // +2:00     アフリカ             ダマスカス 2007+02:00 
            new timeZoneInfoItem( 48, "E. Europe Standard Time", "EQP_CTL_TZ_E_EUROPE" ),              // +2:00     欧州           東ヨーロッパ
            new timeZoneInfoItem( 49, "South Africa Standard Time", "EQP_CTL_TZ_SOUTH_AFRICA" ),           // +2:00     アフリカ            南アフリカ
            new timeZoneInfoItem( 50, "FLE Standard Time", "EQP_CTL_TZ_FLE" ),                   // +2:00     欧州            ケーニヒスベルグ、モスクワ
            new timeZoneInfoItem( 51, "Turkey Standard Time", "EQP_CTL_TZ_TURKEY" ),                 // +2:00     アフリカ            イスラエル 
            new timeZoneInfoItem( 52, "Israel Standard Time", "EQP_CTL_TZ_ISRAEL" ),                 // +2:00     アフリカ            イスラエル
            new timeZoneInfoItem( 53, "Arabic Standard Time", "EQP_CTL_TZ_ARABIC" ),                 // +2:00     欧州            イスタンブール, ミンスク
            new timeZoneInfoItem( 54, "Kaliningrad Standard Time", "EQP_CTL_TZ_KALININGRAD" ),          // +3:00     欧州           アレッポ
            new timeZoneInfoItem( 55, "Arab Standard Time", "EQP_CTL_TZ_ARAB" ),                    // +3:00     アフリカ           Kaliningrad, バグダッド
            new timeZoneInfoItem( 56, "E. Africa Standard Time", "EQP_CTL_TZ_E_AFRICA" ),             // +3:00     アフリカ           ケニア
            new timeZoneInfoItem( 57, "Iran Standard Time", "EQP_CTL_TZ_IRAN" ),                    // +3:30     アジア           テヘラン
            new timeZoneInfoItem( 58, "Arabian Standard Time", "EQP_CTL_TZ_ARABIAN" ),                // +4:00     アジア           アブダビ、マカスカット
            new timeZoneInfoItem( 59, "Azerbaijan Standard Time", "EQP_CTL_TZ_AZERBAIJAN" ),            // +4:00     アジア           バグダード、バクー、エレバン
            new timeZoneInfoItem( 60, "Russian Standard Time", "EQP_CTL_TZ_RUSSIAN" ),               // +4:00     アフリカ           モスクワ
            new timeZoneInfoItem( 61, "Mauritius Standard Time", "EQP_CTL_TZ_MAURITIUS" ),             // +4:00     アフリカ           毛里塔尼亜          2007+04:00
            new timeZoneInfoItem( 62, "Georgian Standard Time", "EQP_CTL_TZ_GEORGIAN" ),              // +4:00    　アジア            トビリシ
            new timeZoneInfoItem( 63, "Caucasus Standard Time", "EQP_CTL_TZ_CAUCASUS" ),              // +4:00     アジア           イエレバン 2008+04:00開始
            new timeZoneInfoItem( 64, "Afghanistan Standard Time", "EQP_CTL_TZ_AFGHANISTAN" ),           // +4:30     アジア           カブール
            new timeZoneInfoItem( 65, "Pakistan Standard Time", "EQP_CTL_TZ_PAKISTAN" ),             // +5:00     アジア           イスラマバード、カラチ
            new timeZoneInfoItem( 66, "West Asia Standard Time", "EQP_CTL_TZ_WEST_ASIA" ),             // +5:00     アジア          テヘラン？
            new timeZoneInfoItem( 67, "India Standard Time", "EQP_CTL_TZ_INDIA" ),                  // +5:30     アジア           チェンナイ、コルカタ、ムンバイ、ニューデリー
            new timeZoneInfoItem( 68, "Sri Lanka Standard Time", "EQP_CTL_TZ_SRILANKA" ),             // +5:30     アジア           スリジャヤワルダナプラ
            new timeZoneInfoItem( 69, "Nepal Standard Time", "EQP_CTL_TZ_NEPAL" ),                  // +5:45     アジア           カトマンズ
            new timeZoneInfoItem( 70, "Central Asia Standard Time", "EQP_CTL_TZ_CENTRAL_ASIA" ),          // +6:00     アジア          ウラジオストク
            new timeZoneInfoItem( 71, "Bangladesh Standard Time", "EQP_CTL_TZ_BANGLADESH" ),           // +6:00     アジア           ダッカ
            new timeZoneInfoItem( 72, "Ekaterinburg Standard Time", "EQP_CTL_TZ_EKATERINBURG" ),          // +6:00     アジア           エカテリンブルク
            new timeZoneInfoItem( 73, "Myanmar Standard Time", "EQP_CTL_TZ_MYANMAR" ),               // +6:30     インド洋地域          ヤンゴン
            new timeZoneInfoItem( 74, "SE Asia Standard Time", "EQP_CTL_TZ_SE_ASIA" ),               // +7:00     アジア           クラズノヤルスク
            new timeZoneInfoItem( 75, "N. Central Asia Standard Time", "EQP_CTL_TZ_N_CENTRAL_ASIA" ),       // +7:00     アジア           ノヴォシビルスク
            new timeZoneInfoItem( 76, "China Standard Time", "EQP_CTL_TZ_CHINA" ),                  // +8:00     アジア           北京、重慶、香港、ウルムチ
            new timeZoneInfoItem( 77, "North Asia Standard Time", "EQP_CTL_TZ_NORTH_ASIA" ),            // +8:00     アジア           イルクーツク
            new timeZoneInfoItem( 78, "Singapore Standard Time", "EQP_CTL_TZ_SINGAPORE" ),            // +8:00     アジア           クラアラルンプール、シンガポール
            new timeZoneInfoItem( 79, "W. Australia Standard Time", "EQP_CTL_TZ_W_AUSTRALIA" ),            // +8:00     オーストラリア・太平洋       西オーストラリア
            new timeZoneInfoItem( 80, "Taipei Standard Time", "EQP_CTL_TZ_TAIPEI" ),                 // +8:00     アジア           テイペイ
            new timeZoneInfoItem( 81, "Ulaanbaatar Standard Time", "EQP_CTL_TZ_ULAANBAATAR" ),            // +8:00     アジア           ウランバートル
            new timeZoneInfoItem( 82, "North Asia East Standard Time", "EQP_CTL_TZ_NORTH_ASIA_EAST" ),       // +8:00     アジア          イルクーツク
            new timeZoneInfoItem( 83, "Tokyo Standard Time", "EQP_CTL_TZ_TOKYO" ),                  // +9:00     アジア           ソウル、千、大阪のために、札幌、東京 
            new timeZoneInfoItem( 84, "Korea Standard Time", "EQP_CTL_TZ_KOREA" ),                  // +9:00     アジア           ソウル
            new timeZoneInfoItem( 85, "Cen. Australia Standard Time", "EQP_CTL_TZ_CEN_AUSTRALIA" ),        // +9:30     オーストラリア・太平洋       アデレード、ダーウィン
            new timeZoneInfoItem( 86, "AUS Central Standard Time", "EQP_CTL_TZ_AUS_CENTRAL" ),            // +9:30     オーストラリア・太平洋       ダーウィン
            new timeZoneInfoItem( 87, "E. Australia Standard Time", "EQP_CTL_TZ_E_AUSTRALIA" ),           // +10:00     オーストラリア・太平洋       ブリスベン
            new timeZoneInfoItem( 88, "AUS Eastern Standard Time", "EQP_CTL_TZ_AUS_EASTERN" ),           // +10:00     オーストラリア・太平洋       キャンベラ、メルボルン、シドニー
            new timeZoneInfoItem( 89, "West Pacific Standard Time", "EQP_CTL_TZ_WEST_PACIFIC" ),          // +10:00     オーストラリア・太平洋       ポート·モレスビー
            new timeZoneInfoItem( 90, "Tasmania Standard Time", "EQP_CTL_TZ_TASMANIA" ),             // サマータイム:10:00      オーストラリア・太平洋       ホバート
            new timeZoneInfoItem( 91, "Yakutsk Standard Time", "EQP_CTL_TZ_YAKUTSK" ),               // +10:00     アジア           ヤクーツク
            new timeZoneInfoItem( 92, "Central Pacific Standard Time", "EQP_CTL_TZ_CENTRAL_PACIFIC" ),       // +11:00     オーストラリア・太平洋        中央太平洋
            new timeZoneInfoItem( 93, "Vladivostok Standard Time", "EQP_CTL_TZ_VLADIVOSTOK" ),          // +11:00     アジア           ウラジオストク
            new timeZoneInfoItem( 94, "New Zealand Standard Time", "EQP_CTL_TZ_NEW_ZEALAND" ),          // サマータイム:12:00      オーストラリア・太平洋        オークランド、ウェリントン
            new timeZoneInfoItem( 95, "UTC+12", "EQP_CTL_TZ_UTC_12" ),                          // +12:00     なし              調整協定時:+12
            new timeZoneInfoItem( 96, "Fiji Standard Time", "EQP_CTL_TZ_FIJI" ),                   // +12:00     オーストラリア・太平洋        フィジー  ?
            new timeZoneInfoItem( 97, "Magadan Standard Time", "EQP_CTL_TZ_MAGADAN" ),                // +12:00     アジア           マガダン ソロモン諸島
            new timeZoneInfoItem( 98, "Kamchatka Standard Time", "EQP_CTL_TZ_KAMCHATKA" ),            // +12:00     アジア           カムチャツカ
            new timeZoneInfoItem( 99, "Tonga Standard Time", "EQP_CTL_TZ_TONGA" ),                  // +13:00     オーストラリア・太平洋       nukuとアロファ
            new timeZoneInfoItem( 100, "Samoa Standard Time", "EQP_CTL_TZ_SAMOA" )                 // +14:00     オーストラリア・太平洋       サモア
        };
        #region LicenceRemoteObject 外部アクセス用メソッド
        /// <summary>
        /// Both helpers query the current process, GDI objects with flag 0 and USER objects with
        /// flag 1, for the trace written after each closed connection.
        /// </summary>
        private static int GetGuiResourcesGDICount()
        {
            return GetGuiResources(Process.GetCurrentProcess().Handle, 0);
        }
        private static int GetGuiResourcesUserCount()
        {
            return GetGuiResources(Process.GetCurrentProcess().Handle, 1);
        }
        /// <summary>
        /// Remote handler bound in the constructor; it forwards a client's write request to
        /// WriteRegistryKey, which encodes the value when key is non-empty.
        /// </summary>
        private bool msg_licenceReg(string pass, string name, string value, string key, bool selectKey)
        {
            return WriteRegistryKey(pass, name, value, key, selectKey);
        }
        /// <summary>
        /// Remote read handler; resultString is set only when ReadRegistryKey finds a non-empty
        /// value, otherwise the caller's value stays as sent.
        /// </summary>
        private bool msg_licenceRead(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            return ReadRegistryKey(pass, name, key, ref resultString, selectKey);
        }
        /// <summary>
        /// Remote delete handler; key and resultString are passed along, but DeleteRegistryKey does
        /// not use them.
        /// </summary>
        private bool msg_licenceDeleat(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            return DeleteRegistryKey(pass, name, key, ref resultString, selectKey);
        }

        /// <summary>
        /// 使用メモリ量取得
        /// </summary>
        /// <returns></returns>
        private Int64 msg_getTotalMemory()
        {
            // Passing false returns the current managed-heap estimate without forcing a collection
            // first.
            return GC.GetTotalMemory(false);
        }

        /// <summary>
        /// EvAPIに接続できたのか判断
        /// </summary>
        /// <returns></returns>
        private bool msg_isUseASR500()
        {
            // Reports whether any EvAPI instance exists, which happens only for equipment whose
            // catalog name equals the ASR500 constant; it does not check whether a connection is
            // open. Before the first Initialize the list is null and the answer is false.
            if (evApiList == null)
            {
                return false;
            }
            if (evApiList.Count > 0)
            {
                return true;
            }
            return false;

        }
        #endregion

        /// <summary>
        /// SyteTixのコンストラクタ
        /// </summary>
        /// <param name="name">インスタンス名</param>
        public SyteTix(string name)
        {
            // Besides storing the name, the constructor publishes a remote object on a local IPC
            // channel so other processes can reach this instance's registry and memory handlers.
            _name = name;

            // The channel listens on the port name set here; authorizedGroup set to Everyone lets
            // any local account connect to it.
            System.Collections.Hashtable serverSinkProperties = new Hashtable();
            serverSinkProperties["portName"] = "licenceReg";
            serverSinkProperties["authorizedGroup"] = "Everyone";
            BinaryServerFormatterSinkProvider serverSink = new BinaryServerFormatterSinkProvider();
            // Low restricts which types the binary formatter will deserialize from incoming calls
            // to the basic remoting set.
            serverSink.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            // Mono の IPC チャネルは生成時に待受を始め、同じ URI に RegisterWellKnownServiceType と Marshal を併用できないため、ハンドラ付きのオブジェクトを Marshal だけで公開する
            IpcServerChannel IpcCh = new IpcServerChannel(serverSinkProperties, serverSink);
            ChannelServices.RegisterChannel(IpcCh, false);

            // Each of the remote object's five events is wired to one private handler of this
            // instance.
            Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject so = new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject();
            so.licenceReg += new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject.CallHandler(this.msg_licenceReg); //登録したデリゲートに処理を割り付ける
            so.licenceRead += new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject.ReadHandler(this.msg_licenceRead); //登録したデリゲートに処理を割り付ける
            so.licenceDelete += new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject.DeleteHandler(this.msg_licenceDeleat); //登録したデリゲートに処理を割り付ける
            so.getTotalMemory += new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject.GetTotalMemoryHandler(this.msg_getTotalMemory);//登録したデリゲートに処理を割り付ける
            so.isUseASR500 += new Lorvolin.Bus.Asx.Logic.LicenceRemoteObject.LicenceRemoteObject.IsUseASR500Handler(this.msg_isUseASR500);//登録したデリゲートに処理を割り付ける

            // Publishing an existing instance, rather than registering a type, means every client
            // reaches this one object with its handlers already attached.
            RemotingServices.Marshal(so, "message");  //ここでオブジェクトを公開する

        }

        #region インターバルタイマー
        //インターバルタイマー
        private void InitializeEvApi(Object sender, ElapsedEventArgs e)
        {
            // Elapsed handler of the 100 ms start-up timer: it disables the timer, builds an EvAPI
            // connection for every device with the ASR500 catalog name, then enters the monitoring
            // loop, which has no break or return. The timer thread that ran it therefore stays in
            // the loop, and later calls to Initialize reach it only through the static Reset flag.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Start");

            // 初期化タイマーを停止する
            _EvApiInitializeTimer.Enabled = false;

            #region ログイン情報取得
            // A failed equipment read (non-zero result) leaves both lists empty; the loop below
            // then only sleeps until Reset is set.
            Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo _equipmentInfo = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo();
            Collection<Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel> outEquipmentList = null;
            if (_equipmentInfo.GetEquipmentList(ref outEquipmentList) == 0)
            {
                //台数分回す
                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() EquipmentCount=" + outEquipmentList.Count.ToString());
                foreach (Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel em in outEquipmentList)
                {
                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() EquipmentID=" + em.EquipmentId.ToString() + " CatalogName=" + em.CatalogName);
                    try
                    {
                        //ASR500分だけ実施
                        if (em.CatalogName == ASR500)
                        {
                            // Each device gets its own NoticeEvAPI carrying the database login,
                            // HTTP port and MAC, with alarm and error reporting both switched on.
                            NoticeEvAPI evApiControl = new NoticeEvAPI();

                            evApiControl.EquipmentId = em.EquipmentId;
                            if (0 < em.CameraList.Count)
                            {
                                // Only the first registered camera's ID is given to the
                                // connection; a device without cameras keeps the default.
                                evApiControl.CameraId = em.CameraList[0].CameraId;
                            }

                            evApiControl.IPAddr = em.IPAddress;
                            evApiControl.Port = (UInt16)em.HttpPortNo;
                            evApiControl.UserName = em.EquipmentLoginId;
                            evApiControl.Password = em.EquipmentLoginPass;
                            evApiControl.MacAddr = em.MacAddress;
                            evApiControl.AlarmEnable = 1;
                            evApiControl.ErrorEnable = 1;
                            // The same two handlers are detached in the Reset branch, in
                            // Initialize and in the finalizer; each attach here must be matched
                            // there, or events would be delivered more than once.
                            evApiControl.evAlarm += new EventHandler<AlarmType>(this.EvApiControl_AlarmEvent);
                            evApiControl.evError += new EventHandler<ErrorArgs>(this.EvApiControl_ErrorEvent);

                            // evApiList and evApiStateList are parallel: index i in both refers to
                            // one device, with state 0 for closed and 1 for opened. The state is
                            // added as 0 before Open, so a failed or throwing Open still leaves
                            // the pair aligned and the loop retries that device.
                            evApiList.Add(evApiControl);
                            evApiStateList.Add(0);

                            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() ASR500");
                            int result = evApiControl.Open();
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Open=" + result);
                            if (result == 0)
                            {
                                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Adr=" + em.IPAddress);
                                // Count - 1 is the slot just added, so the success flag lands on
                                // this device.
                                evApiStateList[evApiList.Count - 1] = 1;
                            }
                        }
                        else
                        {
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Not ASR500");
                        }
                    }
                    catch (Exception ex)
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Exception=" + ex.ToString());
                    }
                }
            }
            // The loop below does not return, so the database helper is released before entering
            // it.
            _equipmentInfo.Dispose();
            _equipmentInfo = null;
            outEquipmentList = null;

            #region 定期監視
            // Each pass rebuilds everything if Reset is set, reopens closed connections, calls
            // EVAPISelect(10) on opened ones, then sleeps WAITTIME. A pass therefore takes at
            // least one second plus the select time of every opened device.
            while (true)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "Select TimerEvents");
                // Tells Initialize that the loop is running, so later initializations request a
                // rebuild through Reset instead of clearing the lists themselves and re-enabling
                // the timer.
                IsAlreadyLoop = true;//一度ループに入ったか？

                // Reset is set by Initialize when it runs while this loop is active; this branch
                // closes and detaches every connection, empties both lists and repeats the
                // start-up discovery against the current database.
                if (Reset == true)
                {
                    if (evApiList == null) evApiList = new ArrayList();
                    else if (evApiList.Count > 0)
                    {
                        foreach (NoticeEvAPI evApiControl in evApiList)
                        {
                            evApiControl.Close();
                            // Removing with a newly built delegate works because delegate removal
                            // matches on target object and method, not on the delegate instance.
                            evApiControl.evAlarm -= new EventHandler<AlarmType>(this.EvApiControl_AlarmEvent);
                            evApiControl.evError -= new EventHandler<ErrorArgs>(this.EvApiControl_ErrorEvent);
                        }
                    }
                    evApiList.Clear();

                    if (evApiStateList == null) evApiStateList = new ArrayList();
                    evApiStateList.Clear();

                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() ReStart");
                    _equipmentInfo = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo();
                    if (_equipmentInfo.GetEquipmentList(ref outEquipmentList) == 0)
                    {
                        //台数分回す
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() EquipmentCount=" + outEquipmentList.Count.ToString());
                        foreach (Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel em in outEquipmentList)
                        {
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() EquipmentID=" + em.EquipmentId.ToString() + " CatalogName=" + em.CatalogName);
                            try
                            {
                                //ASR500分だけ実施
                                if (em.CatalogName == ASR500)
                                {
                                    NoticeEvAPI evApiControl = new NoticeEvAPI();

                                    evApiControl.EquipmentId = em.EquipmentId;
                                    if (0 < em.CameraList.Count)
                                    {
                                        evApiControl.CameraId = em.CameraList[0].CameraId;
                                    }

                                    evApiControl.IPAddr = em.IPAddress;
                                    evApiControl.Port = (UInt16)em.HttpPortNo;
                                    evApiControl.UserName = em.EquipmentLoginId;
                                    evApiControl.Password = em.EquipmentLoginPass;
                                    evApiControl.MacAddr = em.MacAddress;
                                    evApiControl.AlarmEnable = 1;
                                    evApiControl.ErrorEnable = 1;
                                    evApiControl.evAlarm += new EventHandler<AlarmType>(this.EvApiControl_AlarmEvent);
                                    evApiControl.evError += new EventHandler<ErrorArgs>(this.EvApiControl_ErrorEvent);

                                    evApiList.Add(evApiControl);
                                    evApiStateList.Add(0);

                                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() ASR500");
                                    int result = evApiControl.Open();
                                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Open=" + result);
                                    if (result == 0)
                                    {
                                        APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Adr=" + em.IPAddress);
                                        evApiStateList[evApiList.Count - 1] = 1;
                                    }
                                }
                                else
                                {
                                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Not ASR500");
                                }
                            }
                            catch (Exception ex)
                            {
                                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeEvApi() Exception=" + ex.ToString());
                            }
                        }
                    }
                    // Cleared after the rebuild so the following passes go straight to reopening
                    // and selecting.
                    Reset = false;
                    _equipmentInfo.Dispose();
                    _equipmentInfo = null;
                    outEquipmentList = null;
                }

                // Reopen pass: any slot at 0, never opened or closed by the error handler, gets
                // one Open attempt per pass, so a lost device is retried about once a second.
                for (int i = 0; i < evApiList.Count; i++)
                {
                    if ((int)evApiStateList[i] == 0)
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "Select TimerEvents:ReOpen");
                        if (((NoticeEvAPI)evApiList[i]).Open() == 0) evApiStateList[i] = 1;
                        else evApiStateList[i] = 0;
                    }
                }

                // Only slots marked 1 are polled; a slot set back to 0 by the error handler drops
                // out of this loop and waits for the reopen pass.
                for (int i = 0; i < evApiList.Count; i++)
                {
                    if ((int)evApiStateList[i] == 1)
                    {
                        ((NoticeEvAPI)evApiList[i]).EVAPISelect(10);
                    }
                }

                // WAITTIME, 1000 ms, sets the loop period.
                System.Threading.Thread.Sleep(WAITTIME);
            }
            #endregion 定期監視
            #endregion ログイン情報取得


        }
        #endregion

        #region もともとのロジック

        #region 機器ごとのタイムゾーン情報取得
        /// <summary>
        /// Resolves a device's TimeZoneInfo from the index stored in its database row by scanning
        /// timeZoneInfos for the matching RegistIdx. A missing row or an index with no table entry
        /// returns the server's local zone. Example: index 83 maps to the Tokyo Standard Time ID.
        /// </summary>
        private System.TimeZoneInfo getEquipmentTimeZoneInfo(int equipmentID)
        {
            APLog.Print("TRACE", APLog.LogLevel.Trace, "getEquipmentTimeZoneInfo");

            System.TimeZoneInfo tzi = System.TimeZoneInfo.Local;

            Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo info = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo();
            Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel em = null;
            info.GetEquipmentInfo(equipmentID, ref em);
            info.Dispose();

            // タイムゾーンが接続機器に設定されてるタイムゾーンがあれば取得する
            if (em != null)
            {
                // Linear search over 101 entries indexed 0 to 100; the first match wins.
                for (int i = 0; i < timeZoneInfos.Length; i++)
                {
                    if (timeZoneInfos[i].RegistIdx == em.TimeZone)
                    {
                        // FindSystemTimeZoneById throws TimeZoneNotFoundException when the ID is
                        // not installed on this machine.
                        tzi = System.TimeZoneInfo.FindSystemTimeZoneById(timeZoneInfos[i].TimeZoneID);
                        break;
                    }
                }
            }

            return tzi;
        }
        #endregion

        #region EvApi受信ハンドラ
        /// <summary>
        /// EvAPIのアラーム受信ハンドラ
        /// </summary>
        /// <param name="sender">NoticeEvAPIクラスのインスタンス</param>
        /// <param name="e">アラームの種類</param>
        private void EvApiControl_AlarmEvent(object sender, AlarmType e)
        {

            // Handles an alarm pushed by one EvAPI connection: e.Param is the event code and
            // e.Value its value. The handler maps the first camera index to a camera ID, derives
            // the UTC offset and a summer-time flag from the device's zone, turns the code into a
            // message and a log type, and writes an alarm-log entry (logType 0) or a
            // hardware-error entry (logType 1) before notifying the main application. Codes that
            // return early, or leave logType at -1, write nothing.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "EvApiControl_AlarmEvent(start)");

            int type;
            int value;
            int equipmentId;
            int channelId;
            int cameraId = 0;
            string macAddr = "";
            int videoLostState;
            int connectionState;
            int archiveAlarmState;
            DateTime occurrenceTime;
            System.TimeZoneInfo tzi;
            Int32 occurrenceTimeZone;
            bool occurrenceSummertimeFlag;
            TimeSpan zoneCheckSpan;
            DateTime dtUtc;
            DateTime localTimeFromUtc;
            string message = "";
            bool isAllSame = false;
            bool isFullSame = true;
            bool isWrite = true;
            int equipmentType = 0;
            int hardwareErrorCategory = 0;
            int hardwareErrorID = 0;
            int logType = -1;
            string strOriginalMsg = "";
            int category = 0;
            Byte subCategory = 0;
            Byte reason = 0;
            Int16 readerNo = 0;

            #region Registry
            type = e.Param;
            value = e.Value;
            #endregion

            equipmentId = ((NoticeEvAPI)sender).EquipmentId;
            // CameraIndex is zero-based while database channel IDs start at 1, so index 0 becomes
            // channel 1.
            channelId = e.CameraIndex[0] + 1;

            Lorvolin.Bus.Asx.Logic.AsDB.Camera _camera = new Lorvolin.Bus.Asx.Logic.AsDB.Camera();
            Collection<Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel> _outCameraList = null;
            // The camera ID stays 0 when the list cannot be read or no camera has this channel.
            if (_camera.GetCameraList(equipmentId, ref _outCameraList) == 0)
            {
                foreach (Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel cm in _outCameraList)
                {
                    if (cm.ChannelId == channelId)
                    {
                        cameraId = cm.CameraId;
                        break;
                    }
                }
            }
            _camera.Dispose();
            _camera = null;
            _outCameraList = null;

            // The previous connection and archive states are captured before the switch, because
            // cases 1007 and 1027 overwrite them on the sender and then compare old with new.
            macAddr = ((NoticeEvAPI)sender).MacAddr;
            videoLostState = ((NoticeEvAPI)sender).VideoLossState;
            connectionState = ((NoticeEvAPI)sender).ConnectionState;
            archiveAlarmState = ((NoticeEvAPI)sender).ArchiveAlarmState;

            // The occurrence time is the receive time in UTC; the device's clock is not used.
            occurrenceTime = System.DateTime.UtcNow;
            #region タイムゾーン情報取得
            tzi = getEquipmentTimeZoneInfo(equipmentId);
            // Offset in minutes from the zone's base (standard) offset. Example: UTC+05:30 gives
            // 5*60+30 = 330, and UTC-03:30 gives -3*60-30 = -210, since Hours and Minutes both
            // carry the sign.
            occurrenceTimeZone = tzi.BaseUtcOffset.Hours * 60 + tzi.BaseUtcOffset.Minutes;
            occurrenceSummertimeFlag = false;
            zoneCheckSpan = new TimeSpan(tzi.BaseUtcOffset.Hours, tzi.BaseUtcOffset.Minutes, 0);
            // UTC plus the standard offset is local standard time; it equals ConvertTimeFromUtc's
            // result only when no daylight adjustment applies.
            dtUtc = occurrenceTime + zoneCheckSpan;

            localTimeFromUtc = System.TimeZoneInfo.ConvertTimeFromUtc(occurrenceTime, tzi);

            // A difference means daylight time is in effect. Example: for Pacific Standard Time in
            // July, standard time is UTC-8 while the converted time is UTC-7, so the flag becomes
            // true; zones without daylight time always give false.
            if (dtUtc.CompareTo(localTimeFromUtc) != 0)
            {
                occurrenceSummertimeFlag = true;
            }
            #endregion

            #region ログ情報
            message = "";

            //判定用フラグ
            isWrite = true;//アラームログとして書き込むか
            isAllSame = false;//全ての種類のアラーム連続抑制フラグ
            equipmentType = 0;
            isFullSame = true;

            hardwareErrorCategory = 0;//ハードウェア・エラーの時に使う
            hardwareErrorID = 0;//ハードウェア・エラーの時に使う
            logType = -1;
            strOriginalMsg = "";
            category = 0;
            subCategory = 0;
            reason = 0;
            readerNo = 0;

            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.EvApiControl_AlarmEvent() type=" + type.ToString() + " value=" + value.ToString());
            // Codes not listed fall to default and are dropped. Listed codes either return at
            // once, set a message with logType 1 for the hardware-error log, or build
            // strOriginalMsg with logType 0 for the alarm log, in each case only for the value
            // named in that case.
            switch (type)
            {
                // 1001 sets nothing, so logType stays -1 and no log is written, although the
                // equipment lookup below still runs.
                case 1001:
                    break;
                // Login result: 0 is success and is skipped; any other value is logged as a
                // hardware error.
                case 1002:
                    if (value == 0)
                    {
                        break;//正常時はスルー
                    }
                    logType = 1;
                    message = "LOGIN_ERROR";
                    break;
                // Codes returning here produce no log and no notification.
                case 1003:
                    //ログ出力対象外
                    return;
                case 1004:
                    //ログ出力対象外
                    return;
                case 1005:
                    //ログ出力対象外
                    return;
                // 1006, 1010 and 1011 take their text from the alarm message table keyed by
                // category 0, sub-category 0, a reason bit and reader 0 (0x40 here, 0x08 for the
                // other two); only value 1 turns them into an alarm-log entry.
                case 1006:
                    category = 0;
                    subCategory = 0;
                    reason = 0x40;
                    readerNo = 0;
                    strOriginalMsg = AlarmLogMessageManager.Instance.GetMessage(category, subCategory, reason, null, readerNo);

                    if (value == 1)
                    {
                        logType = 0;
                    }

                    break;
                // Connection change for a camera channel: the new value is stored on the sender
                // first, then compared with the value captured earlier, so only a change 0 to 1
                // (recover) or 1 to 0 (error) is logged and a repeated value logs nothing.
                // Example: stored 1 and value 0 on channel 2 give 'CAM 2 COMMUNICATION ERROR'.
                case 1007:
                    ((NoticeEvAPI)sender).ConnectionState = value;
                    if ((connectionState == 0) && (value == 1))
                    {
                        message = "CAM " + channelId + " COMMUNICATION RECOVER";
                        logType = 1;
                    }

                    if ((connectionState == 1) && (value == 0))
                    {
                        message = "CAM " + channelId + " COMMUNICATION ERROR";
                        logType = 1;
                    }

                    break;
                // 1008 and 1009 share this early return.
                case 1008:
                case 1009:
                    //ログ出力対象外
                    return;
                case 1010:
                    category = 0;
                    subCategory = 0;
                    reason = 0x08;
                    readerNo = 0;
                    strOriginalMsg = AlarmLogMessageManager.Instance.GetMessage(category, subCategory, reason, null, readerNo);

                    if (value == 1)
                    {
                        logType = 0;
                    }

                    break;
                case 1011:
                    category = 0;
                    subCategory = 0;
                    reason = 0x08;
                    readerNo = 0;
                    strOriginalMsg = AlarmLogMessageManager.Instance.GetMessage(category, subCategory, reason, null, readerNo);

                    if (value == 1)
                    {
                        logType = 0;
                    }

                    break;
                case 1012:
                    //ログ出力対象外
                    return;
                case 1013:
                    //ログ出力対象外
                    return;
                // Among codes 1014 to 1022, those that log use a fixed hardware-error text and
                // only when the value is 1; cleared values write nothing.
                case 1014:
                    if (value == 1)
                    {
                        message = "MAIN THERMAL ERROR";
                        logType = 1;
                    }
                    break;
                case 1015:
                    //ログ出力対象外
                    return;
                case 1016:
                    if (value == 1)
                    {
                        message = "Not Support Error 02";
                        logType = 1;
                    }
                    break;
                case 1017:
                    if (value == 1)
                    {
                        message = "HDD CAPACITY WARN";
                        logType = 1;
                    }
                    break;
                case 1018:
                    if (value == 1)
                    {
                        message = "Not Support Error 03";
                        logType = 1;
                    }
                    break;
                case 1019:
                    //ログ出力対象外
                    return;
                case 1020:
                    if (value == 1)
                    {
                        message = "Not Support Error 04";
                        logType = 1;
                    }
                    break;
                case 1021:
                    if (value == 1)
                    {
                        message = "Not Support Error 05";
                        logType = 1;
                    }
                    break;
                case 1022:
                    if (value == 1)
                    {
                        message = "STORAGE DEVICE ERROR";
                        logType = 1;
                    }
                    break;
                // Update result: only negative values are errors, logged with the value in the
                // text. Example: -3 gives 'UpdateError:(-3)'.
                case 1023:
                    if (value < 0)
                    {
                        message = "UpdateError:(" + value.ToString() + ")";
                        logType = 1;
                    }
                    break;
                case 1024:
                    //ログ出力対象外
                    return;
                case 1025:
                    //ログ出力対象外
                    return;
                case 1026:
                    //ログ出力対象外
                    return;
                // Archive link state uses -1 for error and 0 for normal. As with 1007, the new
                // value is stored first and only a change logs: -1 to 0 is recovery, 0 to -1 is an
                // error.
                case 1027:
                    ((NoticeEvAPI)sender).ArchiveAlarmState = value;
                    if ((archiveAlarmState == -1) && (value == 0))
                    {
                        message = "ASR500_ARCHIVE_COM_RECOVER";
                        logType = 1;
                    }

                    if ((archiveAlarmState == 0) && (value == -1))
                    {
                        message = "ASR500_ARCHIVE_COM_ERROR";
                        logType = 1;
                    }
                    break;
                // Unknown codes are dropped without any log.
                default:
                    return;
            }

            // 履歴ログの値からメッセージを取得する
            if (strOriginalMsg != "")
            {
                // A message-table text is formatted with the event value in place of {0}, and it
                // replaces any message set in the switch.
                message = string.Format(strOriginalMsg, value);
            }

            //アラームが出てからの秒数
            long elapsedTime = System.DateTime.Now.Ticks;
            // Time-based grouping flag shared with the TCP path through the static startTime:
            // isAllSame becomes true, and the clock restarts, only when more than AlarmKeepTime
            // seconds have passed since the last alarm that set it. Example: with AlarmKeepTime 1
            // the window is 10,000,000 ticks, so alarms 0.4 s after the first one get false.
            if (elapsedTime - startTime > AlarmKeepTime * TimeSpan.TicksPerSecond)
            {
                isAllSame = true;
                startTime = elapsedTime;
            }

            // The equipment lookup, log writes and notifications share one try, so a missing MAC,
            // a database failure or a notification failure is only traced and nothing further is
            // written for this event.
            try
            {
                Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo info = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo();
                Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel em = null;
                // 再初期化中の機器テーブルは読まない
                lock (_syncRoot)
                {
                    // macAddr comes from the sender, so an EvAPI device must also be in
                    // _equipmentInfoTable; an absent MAC throws KeyNotFoundException into the
                    // catch below. The lock covers only this lookup, so it waits for, or holds
                    // off, a concurrent reload.
                    info.GetEquipmentInfo(_equipmentInfoTable[macAddr].EquipmentId, ref em);
                }

                // Equipment types 1 and 2 are flagged; the flag goes negated to AddAlarmLog and as
                // is to the similar-alarm update and the notification.
                if (em.EquipmentType == 1 || em.EquipmentType == 2)
                {
                    equipmentType = 1;
                }

                info.Dispose();

            #endregion

                APLog.Print("TRACE", APLog.LogLevel.Trace, "EvApiControl_AlarmEvent" + occurrenceTime.ToString() + " " + occurrenceTimeZone.ToString() + " " + occurrenceSummertimeFlag.ToString() + " " + equipmentId.ToString() + " " + cameraId.ToString());

                //ログ情報を追加
                if (logType == 0)
                {
                    // Every log write in the class holds the static SyncObjectForAddLog, so writes
                    // from the socket, Execute and EvAPI threads are serialized.
                    using (LogInfo logInfo = new LogInfo())
                    {
                        //2012/07/30 Frameworkバージョンアップ
                        lock (SyncObjectForAddLog)
                        {
                            //オプション：類似アラームをまとめる
                            if (ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.OriginalAlarmReceive) ||
                                ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.FourStreamMonitor))
                            {
                                // With either grouping option licensed, a similar existing entry
                                // is updated first, and a new entry is added only when that call
                                // leaves uiUniqueID at 0.
                                int uiUniqueID = 0;
                                logInfo.UpdateSimilarAlarmLog(occurrenceTime, occurrenceTime, occurrenceSummertimeFlag, occurrenceTimeZone, message, category, equipmentId, cameraId, (equipmentType != 0), ref uiUniqueID);
                                if (uiUniqueID == 0)
                                {
                                    logInfo.AddAlarmLog(occurrenceTime, message,
                                        equipmentId, cameraId, occurrenceSummertimeFlag, occurrenceTimeZone, subCategory, category, (equipmentType == 0), occurrenceTime);
                                }
                            }
                            else
                            {
                                logInfo.AddAlarmLog(occurrenceTime, message,
                                       equipmentId, cameraId, occurrenceSummertimeFlag, occurrenceTimeZone, subCategory, category, occurrenceTime);
                            }

                        }
                    }

                    #region サービスステータスでアラームログ通知を発出する
                    // The main application is notified only when its remote client is registered;
                    // isWrite and isFullSame are true on every call from this handler.
                    if (RemoteObjectManager.Instance.CheckRemoteObjectClient("MainAPRemoteObject"))
                    {
                        ((MainAPRemoteObject)RemoteObjectManager.Instance.GetRemoteObjectClient("MainAPRemoteObject")).NotifyAlarm(
                            occurrenceTime, occurrenceTimeZone,
                            occurrenceSummertimeFlag, equipmentId, cameraId, message, isWrite,
                            isAllSame, (equipmentType == 1), isFullSame, null);
                    }
                    #endregion
                }
                else if (logType == 1)
                {
                    //追加先が変わる以外はアラームログと同じ
                    // システムエラーログに書く
                    using (LogInfo logInfo = new LogInfo())
                    {
                        //2012/07/30 Frameworkバージョンアップ
                        lock (SyncObjectForAddLog)
                        {
                            // Hardware errors go to their own log; the error category and ID sent
                            // to the main application are both 0 on this path.
                            logInfo.AddHardwareErrorLog(occurrenceTime, message,
                                equipmentId, cameraId, occurrenceSummertimeFlag, occurrenceTimeZone, subCategory, category);
                        }
                    }
                    // MainAPにハードウェアエラー通知を行う
                    if (RemoteObjectManager.Instance.CheckRemoteObjectClient("MainAPRemoteObject"))
                    {
                        ((MainAPRemoteObject)RemoteObjectManager.Instance.GetRemoteObjectClient("MainAPRemoteObject")).
                            NotifyHardwareError(occurrenceTime, occurrenceTimeZone, occurrenceSummertimeFlag, equipmentId, cameraId, message,
                            hardwareErrorCategory, hardwareErrorID);
                    }
                }

            }
            catch (Exception exc)
            {
                // Failures are only traced; the EvAPI event is not retried.
                APLog.Print("SyteTix.EvApiControl_AlarmEvent", APLog.LogLevel.Trace, exc.ToString());
            }
        }
        #endregion

        #region EvApi切断ハンドラ
        /// <summary>
        /// EvAPIエラー受信ハンドラ
        /// </summary>
        /// <param name="sender">NoticeEvAPIクラスのインスタンス</param>
        /// <param name="e">エラーの種類</param>
        private void EvApiControl_ErrorEvent(object sender, ErrorArgs e)
        {
            // Handles EvAPI errors: codes -8 and -6 mark the sender's slot closed and close it,
            // leaving the monitoring loop to reopen it on a later pass; other codes are only
            // traced. Slots are matched by equipment ID, and only the first match is changed.
            int i;

            APLog.Print("TRACE", APLog.LogLevel.Trace, "EvApiControl_ErrorEvent ErrorCode=" + e.ErrorCode.ToString());

            // 切断系のエラーの時は接続状態を落として閉じる
            if (e.ErrorCode == -8 || e.ErrorCode == -6)
            {
                for (i = 0; i < evApiList.Count; i++)
                {
                    if (((NoticeEvAPI)evApiList[i]).EquipmentId == ((NoticeEvAPI)sender).EquipmentId)
                    {
                        evApiStateList[i] = 0;
                        ((NoticeEvAPI)evApiList[i]).Close();
                        break;
                    }
                }
            }
        }
        #endregion ここまで

        #region EvApi定期切断ハンドラ
        /// <summary>
        /// EvAPIのSelect定期タイマー
        /// </summary>
        private void EvApiSelectTimer(Object sender, ElapsedEventArgs e)
        {

            // Performs one reopen-then-select pass over the EvAPI slots, the same work as the
            // monitoring loop body without the Reset handling or the sleep.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "Select TimerEvents");

            for (int i = 0; i < evApiList.Count; i++)
            {
                if ((int)evApiStateList[i] == 0)
                {
                    if (((NoticeEvAPI)evApiList[i]).Open() == 0) evApiStateList[i] = 1;
                    else evApiStateList[i] = 0;
                }
            }

            for (int i = 0; i < evApiList.Count; i++)
            {
                if ((int)evApiStateList[i] == 1)
                {
                    ((NoticeEvAPI)evApiList[i]).EVAPISelect(10);
                }
            }

        }
        #endregion ここまで

        #region Registryアクセス

        /// <summary>
        /// Registryの読み込み処理
        /// </summary>
        /// <param name="pass">読み込み先のパス</param>
        /// <param name="name">読み込み対象のキー名</param>
        /// <param name="key">暗号化キー。暗号化していない値なら空にする。</param>
        /// <param name="resultString">読み込んだ値</param>
        /// <param name="selectKey">サーバー側のHKEY名[true:LocalMachineKeyName false:CurrentUserKeyName]</param>
        /// <returns>[true:成功 false:失敗]</returns>
        /// <remarks>指定のレジストリから、指定の値を読み込んで暗号化から戻す</remarks>
        private bool ReadRegistryKey(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            // Reads a value from HKLM or HKCU, or from the native hidden store for HKLM paths
            // containing either marker substring, and decodes it with TdesConverter when key is
            // non-empty. Returns true only when a non-empty value was found; a missing key or
            // value, or any exception, returns false and leaves resultString untouched.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() pass=" + pass + ", name=" + name);

            bool result = false;
            Microsoft.Win32.RegistryKey yourKey = null;
            System.IntPtr MarnoKey = System.IntPtr.Zero;

            try
            {
                if (selectKey == true)
                {
                    // 暗号化レジストリの対象はMARNOから取得
                    if (pass.Contains("Marnosys") || pass.Contains("ClientsInfo"))
                    {
                        // The hidden store takes paths without the registry root prefixes.
                        // Example: SOFTWARE\Wow6432Node\Vendor\Keys becomes Vendor\Keys. Replace
                        // is case-sensitive, so only these exact spellings are removed.
                        pass = pass.Replace("SOFTWARE\\", "");
                        pass = pass.Replace("Wow6432Node\\", "");
                        MarnoKey = RegHideOpen(pass);
                    }
                    else
                    {
                        // Unlike the write and delete paths, this plain HKLM read opens the path
                        // exactly as given, read-only.
                        yourKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pass);
                    }
                }
                else
                {
                    // With selectKey false the path is read from HKCU and the hidden store is not
                    // consulted.
                    yourKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(pass);
                }

                // キーが存在した場合は、読み込み処理
                if (yourKey != null)
                {
                    // レジストリに書き込まれた値を取得する
                    string value = yourKey.GetValue(name).ToString();

                    // An empty string counts as no value and gives false.
                    if (value != null && value != "")
                    {
                        // 復号化キーが空の場合は
                        // キーの値を復号にかけずに返す
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Any exception from TdesConverter.Decode lands in the catch below and
                            // makes the result false.
                            resultString = TdesConverter.Decode(key, value);
                            result = true;

                            APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 復号化成功(通常)");
                        }
                        else
                        {
                            resultString = value;
                            result = true;

                            APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 成功(通常)");
                        }

                    }
                    else
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 値なし(通常)");
                    }
                }
                else
                {
                    // Reached when no plain key was opened: either the hidden-store handle is
                    // valid, or the path was found in neither place.
                    if (MarnoKey != System.IntPtr.Zero)
                    {
                        // A fixed 128-character buffer; RegHideQuery's return value is ignored and
                        // an empty buffer means no value.
                        System.Text.StringBuilder ret = new System.Text.StringBuilder(128);
                        RegHideQuery(MarnoKey, name, ret);

                        string value = ret.ToString(); ;

                        if (value.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                resultString = TdesConverter.Decode(key, value);
                                result = true;

                                APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 復号化成功(RegHide)");
                            }
                            else
                            {
                                resultString = value;
                                result = true;
                                APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 成功(RegHide)");
                            }
                        }
                        else
                        {
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 値なし(RegHide)");
                        }
                    }
                    else
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() キーなし");
                    }

                }
            }
            catch (Exception ex)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "ReadRegistryKey() 失敗 ex=" + ex.ToString());
                result = false;
            }
            finally
            {
                // Only the managed RegistryKey is closed; the hidden-store handle is left as it
                // is.
                if (yourKey != null)
                {
                    yourKey.Close();
                }
                // C++側のリソース解放はしなくても良い
            }
            return result;

        }


        /// <summary>
        /// Registryの書き込み処理
        /// </summary>
        /// <param name="pass">書き込み先のパス</param>
        /// <param name="name">書き込み対象のキー名</param>
        /// <param name="value">暗号化していない対象の文字列</param>
        /// <param name="key">暗号化キー。暗号化しない場合は空にする。</param>
        /// <param name="selectKey">サーバー側のHKEY名[true:LocalMachineKeyName false:CurrentUserKeyName]</param>
        /// <returns>[true:成功 false:失敗]</returns>
        /// <remarks>指定の値を、指定のレジストリに、暗号化して書き込む。</remarks>
        private bool WriteRegistryKey(string pass, string name, string value, string key, bool selectKey)
        {
            // Writes value, encoded with TdesConverter when key is non-empty, to HKLM, HKCU or the
            // hidden store, creating the key when it is missing. Returns true once the write call
            // returns; any exception returns false.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() pass=" + pass + ", name=" + name);

            bool result = false;
            Microsoft.Win32.RegistryKey yourKey = null;
            System.IntPtr MarnoKey = System.IntPtr.Zero;

            try
            {
                if (selectKey == true)
                {
                    if (pass.Contains("Marnosys") || pass.Contains("ClientsInfo"))
                    {
                        // Prefixes are stripped as in ReadRegistryKey, and a hidden path that
                        // cannot be opened is created instead.
                        pass = pass.Replace("SOFTWARE\\", "");
                        pass = pass.Replace("Wow6432Node\\", "");
                        MarnoKey = RegHideOpen(pass);
                        if (MarnoKey == System.IntPtr.Zero)
                        {
                            MarnoKey = RegHideCreate(pass);
                        }
                    }
                    else
                    {
                        // Plain paths lose only the Wow6432Node segment. Example:
                        // SOFTWARE\Wow6432Node\App becomes SOFTWARE\App, opened writable and
                        // created if absent; HKCU writes below follow the same rule.
                        pass = pass.Replace("Wow6432Node\\", "");
                        yourKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pass, true);
                        if (yourKey == null)
                        {
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() キー新規作成");
                            yourKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(pass);
                        }
                    }
                }
                else
                {
                    pass = pass.Replace("Wow6432Node\\", "");
                    yourKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(pass, true);
                    if (yourKey == null)
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() キー新規作成");
                        yourKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(pass);
                    }
                }

                // キーが存在した場合は、書き込み処理を行う
                if (yourKey != null)
                {
                    // Values are stored as plain strings, in encoded form when a key is given.
                    if (!string.IsNullOrEmpty(key))
                    {
                        // 暗号化して書き込み
                        yourKey.SetValue(name, TdesConverter.Encode(key, value), Microsoft.Win32.RegistryValueKind.String);

                        result = true;
                    }
                    else
                    {
                        yourKey.SetValue(name, value, Microsoft.Win32.RegistryValueKind.String);

                        result = true;
                    }
                    APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() 成功(通常)");
                }
                else
                {
                    // No plain key means the hidden-store branch ran; its handle is zero only if
                    // both RegHideOpen and RegHideCreate returned zero, and then the result is
                    // false.
                    if (MarnoKey != System.IntPtr.Zero)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            RegHideSet(MarnoKey, name, TdesConverter.Encode(key, value));
                            result = true;
                        }
                        else
                        {
                            RegHideSet(MarnoKey, name, value);
                            result = true;
                        }
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() 成功(RegHide)");
                    }
                    else
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() キーなし");
                    }
                }
            }
            catch (Exception ex)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "WriteRegistryKey() 失敗 ex=" + ex.ToString());
                result = false;
            }
            finally
            {
                if (yourKey != null)
                {
                    yourKey.Close();
                }
                // C++側のリソース解放はしなくても良い
            }
            return result;
        }

        /// <summary>
        /// Registryの削除処理
        /// </summary>
        /// <param name="pass">削除対象のパス</param>
        /// <param name="name">削除対象のキー名</param>
        /// <param name="key">暗号化キー</param>
        /// <param name="resultString">未使用</param>
        /// <param name="selectKey">サーバー側のHKEY名[true:LocalMachineKeyName false:CurrentUserKeyName]</param>
        /// <returns>[true:成功 false:失敗]</returns>
        /// <remarks>指定のレジストリから、指定の値を削除する。</remarks>
        private bool DeleteRegistryKey(string pass, string name, string key, ref string resultString, bool selectKey)
        {
            // Deletes one named value, not the key, from HKLM, HKCU or the hidden store, rewriting
            // paths as WriteRegistryKey does but creating nothing. key and resultString are not
            // used. DeleteValue throws when the value is missing, which the catch turns into
            // false.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "DeleteRegistryKey() pass=" + pass + ", name=" + name);

            bool result = false;
            Microsoft.Win32.RegistryKey yourKey = null;
            System.IntPtr MarnoKey = System.IntPtr.Zero;
            try
            {
                if (selectKey == true)
                {
                    if (pass.Contains("Marnosys") || pass.Contains("ClientsInfo"))
                    {
                        pass = pass.Replace("SOFTWARE\\", "");
                        pass = pass.Replace("Wow6432Node\\", "");
                        MarnoKey = RegHideOpen(pass);
                    }
                    else
                    {
                        pass = pass.Replace("Wow6432Node\\", "");
                        yourKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pass, true);
                    }
                }
                else
                {
                    pass = pass.Replace("Wow6432Node\\", "");
                    yourKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(pass, true);
                }

                // キーが存在した場合は、削除処理を行う
                if (yourKey != null)
                {
                    yourKey.DeleteValue(name);

                    result = true;
                }
                else
                {
                    if (MarnoKey != System.IntPtr.Zero)
                    {
                        // The native delete result is ignored, so a missing hidden value still
                        // reports true.
                        RegHideDeleteValue(MarnoKey, name);

                        result = true;
                    }
                    else
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Trace, "DeleteRegistryKey() キーなし");
                    }
                }
            }
            catch (Exception ex)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "DeleteRegistryKey() 失敗 ex=" + ex.ToString());
                result = false;
            }
            finally
            {
                if (yourKey != null)
                {
                    yourKey.Close();
                }
                // C++側のリソース解放はしなくても良い
            }
            return result;
        }

        #endregion

        #region ロギング
        /// <summary>
        /// Writes to the Windows event log under the source 'SyteTix', registering the source on
        /// first use; creating a source needs administrative rights, and any failure here is only
        /// traced.
        /// </summary>
        private void writeEventLog(string details, EventLogEntryType type)
        {
            string sSource;
            string sLog;
            string sEvent;

            sSource = "SyteTix";
            sLog = "";

            try
            {
                sEvent = details;

                if (!EventLog.SourceExists(sSource))
                    EventLog.CreateEventSource(sSource, sLog);

                EventLog.WriteEntry(sSource, sEvent, type);
            }
            catch (System.Exception ex)
            {
                APLog.Print("TimeLineServerService", APLog.LogLevel.Trace, "writeEventLog() ex.Message=" + ex.Message.ToString() + " ex.StackTrace=" + ex.StackTrace.ToString() + " ex.Source=" + ex.Source.ToString());
            }

        }


        #endregion

        #region IServiceExecutor メンバ

        /// <summary>
        /// アラームレシーバを初期化する。
        /// </summary>
        /// <param name="executeArgs">起動パラメータ</param>
        public void Initialize(string[] executeArgs)
        {
            // Prepares the receiver and is called again by InitializeWhileStarting. Order: licence
            // check, then under _syncRoot the EvAPI reset (or a Reset request when the loop runs),
            // equipment tables, socket settings, option licences, server sockets, message and
            // filter tables, the AlarmKeepTime setting and the EvAPI start-up timer. A failure
            // inside the lock goes to the event log and skips the rest of the sequence.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.Initialize()");

            try
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "License Backup Start");
                // A normal licence is backed up and a broken one is restored; other states and any
                // exception only trace and do not stop initialization.
                switch (LicenceKeyManage.Instance.CheckLicense())
                {
                    case LicenceKeyManage.LicenseStatus.Normal:
                        LicenceKeyManage.Instance.WriteBackupLicenseInfo();
                        break;
                    case LicenceKeyManage.LicenseStatus.Broken:
                        LicenceKeyManage.Instance.TryRecoverLicense();
                        break;
                }
                APLog.Print("TRACE", APLog.LogLevel.Trace, "License Backup End");
            }
            catch (Exception ex)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, ex.ToString());
            }

            // Holding _syncRoot keeps the socket close handler and the EvAPI alarm lookup from
            // reading the tables while they are cleared and refilled.
            lock (_syncRoot)
            {
                // The instance is discarded at once, so only whatever its constructor does takes
                // effect.
                new Lorvolin.Bus.Asx.Logic.AsDB.RecoveryInfo();

                try
                {
                    ConnectionInfo info;
                    // Before the monitoring loop has started the lists are emptied here, with
                    // handlers detached first so a reused list does not keep delivering events to
                    // this instance. Once the loop runs it owns the lists, so it is asked to
                    // rebuild them itself through Reset.
                    if (!IsAlreadyLoop)
                    {
                        if (evApiList == null) evApiList = new ArrayList();
                        else if (evApiList.Count > 0)
                        {
                            foreach (NoticeEvAPI evApiControl in evApiList)
                            {
                                evApiControl.evAlarm -= new EventHandler<AlarmType>(this.EvApiControl_AlarmEvent);
                                evApiControl.evError -= new EventHandler<ErrorArgs>(this.EvApiControl_ErrorEvent);
                            }
                        }
                        evApiList.Clear();

                        if (evApiStateList == null) evApiStateList = new ArrayList();
                        evApiStateList.Clear();
                    }
                    else
                    {
                        // 定期監視ループ中なので再接続を依頼する
                        Reset = true;
                    }

                    // A null argument, as InitializeWhileStarting passes, keeps the previous start
                    // parameters.
                    if (executeArgs != null)
                    {
                        _executeArgs = executeArgs;
                    }
                    _isEnd = false;

                    // ReadOptionLicence must run before InitializeServerSocket, which checks the
                    // option list to decide on the VI receive port.
                    ReadEquipmentInfoFromDb();
                    info = ReadSettingFromDb();
                    ReadOptionLicence();
                    InitializeServerSocket(info);

                    AlarmLogMessageManager.Instance.Load();
                    AlarmCategoryManager.Instance.Load();
                    AlarmNopManager.Instance.Load();
                    AlarmMaskingManager.Instance.Load();

                    // Allowed range is 0 to 60 seconds; anything outside falls back to 1. Example:
                    // 90 becomes 1, while 0 makes almost every alarm set the grouping flag, since
                    // any later tick exceeds the window.
                    AlarmKeepTime = ConstantManager.Instance.GetAsInt("AlarmKeepTime");
                    if (AlarmKeepTime < AlarmKeepTimeMin || AlarmKeepTimeMax < AlarmKeepTime)
                    {
                        AlarmKeepTime = AlarmKeepTimeDefault;
                    }

                    // The start-up timer is static and created once per process; later first-time
                    // initializations only re-enable it. Its 100 ms interval makes InitializeEvApi
                    // run on a timer thread shortly after Initialize returns.
                    if (!IsAlreadyLoop)
                    {
                        if (_EvApiInitializeTimer == null)
                        {
                            _EvApiInitializeTimer = new System.Timers.Timer();
                            _EvApiInitializeTimer.Elapsed += new ElapsedEventHandler(this.InitializeEvApi);
                            _EvApiInitializeTimer.Interval = 100;
                        }
                        _EvApiInitializeTimer.Enabled = true;
                    }
                }
                catch (Exception ex)
                {
                    writeEventLog(ex.ToString(), EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// アラームレシーバを開始する。lock(this)して複数スレッドで干渉しないように実行すること。
        /// </summary>
        public void Execute()
        {
            // Blocks the calling thread until Stop: starts the configured servers, then every 3
            // seconds checks each for a listen error, logs the first one to the system error log
            // and restarts the failing server; on exit it stops and disposes both. If Initialize
            // created no server, it returns immediately without waiting for Stop.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.Execute()");

            if (_server != null || _serverVI != null)
            {
                lock (_syncRoot)
                {
                    if (_server != null) _server.Start();
                    if (_serverVI != null) _serverVI.Start();
                }

                // Stop ends this loop; since the check follows a 3-second sleep, shutdown can take
                // up to about 3 seconds.
                while (_isEnd == false)
                {
                    lock (_syncRoot)
                    {
                        if (_server != null || _serverVI != null)
                        {
                            // リスンエラー検出
                            if (_server != null && _server.ListenError != null)
                            {
                                APLog.Print("SyteTix.Execute()", APLog.LogLevel.Error, _server.ListenError.ToString());
                                // The system log entry is written once per run and the flag is
                                // then cleared; a write that throws leaves the flag set, so the
                                // next pass tries again.
                                if (_toWriteStartFailedSystemLog == true)
                                {
                                    try
                                    {
                                        using (LogInfo log = new LogInfo())
                                        {
                                            //2012/07/30 Frameworkバージョンアップ
                                            lock (SyncObjectForAddLog)
                                            {
                                                log.AddSystemErrorLog(@"SYS_LOG_ALARMSTARTFAILED", 0, 0, 0);
                                            }
                                        }
                                        _toWriteStartFailedSystemLog = false;
                                    }
                                    catch (Exception ex)
                                    {
                                        APLog.Print("SyteTix.Execute()", APLog.LogLevel.Error, ex.ToString());
                                    }
                                }

                                // 再スタート
                                _server.Start();
                            }

                            // リスンエラー検出
                            if (_serverVI != null && _serverVI.ListenError != null)
                            {
                                APLog.Print("SyteTix.Execute()[VI用]", APLog.LogLevel.Error, _serverVI.ListenError.ToString());
                                if (_toWriteStartFailedSystemLog == true)
                                {
                                    try
                                    {
                                        using (LogInfo log = new LogInfo())
                                        {
                                            //2012/07/30 Frameworkバージョンアップ
                                            lock (SyncObjectForAddLog)
                                            {
                                                log.AddSystemErrorLog(@"SYS_LOG_ALARMSTARTFAILED", 0, 0, 0);
                                            }
                                        }
                                        _toWriteStartFailedSystemLog = false;
                                    }
                                    catch (Exception ex)
                                    {
                                        APLog.Print("SyteTix.Execute()[VI用]", APLog.LogLevel.Error, ex.ToString());
                                    }
                                }
                                // 再スタート
                                _serverVI.Start();
                            }
                        }

                    }
                    // 約3秒間隔でポーリングする
                    System.Threading.Thread.Sleep(3000);
                }

                // Re-arms the one-time listen-failure log for the next Execute run.
                _toWriteStartFailedSystemLog = true;

                // Servers are taken down under the lock so a concurrent reinitialization does not
                // start or replace them while they are being disposed.
                lock (_syncRoot)
                {
                    if (_server != null)
                    {
                        _server.Stop();
                        _server.Dispose();
                        _server = null;
                    }
                    if (_serverVI != null)
                    {
                        _serverVI.Stop();
                        _serverVI.Dispose();
                        _serverVI = null;
                    }

                }
            }

            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.Execute() end");
        }

        /// <summary>
        /// アラーム受信を終了する。
        /// </summary>
        public void Stop()
        {
            // Only sets the end flag; Execute notices it after its current sleep and does the
            // cleanup, and the EvAPI monitoring loop is not affected.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.Stop()");
            _isEnd = true;
        }

        /// <summary>
        /// アラーム受信が終了した(or 失敗した)ことを調べる
        /// </summary>
        /// <returns>受信が終了した場合、true</returns>
        public bool IsEnd()
        {
            // Reports the flag set by Stop; Initialize sets it back to false.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.IsEnd()");
            return _isEnd;
        }

        #endregion

        /// <summary>
        /// アラームレシーバのクリーナアップを行う。処理の最後に呼ばれる。
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the two server sockets, and SuppressFinalize keeps the
            // finalizer from running afterwards.
            this.Dispose(true);
            GC.SuppressFinalize(this); // GC対象から外す
        }

        /// <summary>
        /// サービスが稼働中の状態で、サービスを再初期化する。
        /// このインスタンスの Stop や Dispose メソッドが呼ばれている状態では呼ばれることはありません。
        /// </summary>
        public void InitializeWhileStarting()
        {
            // Reinitializes a running service: Initialize(null) rebuilds the tables and replaces
            // the servers with new, unstarted ones, so they are started here, and Execute's loop
            // then polls the new instances. Monitor locks are re-entrant, so Initialize can take
            // _syncRoot again on this thread.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeWhileStarting()");

            lock (_syncRoot)
            {
                this.Initialize(null);
                if (_server != null || _serverVI != null)
                {
                    if (_server != null) _server.Start();
                    if (_serverVI != null) _serverVI.Start();
                }
                _toWriteStartFailedSystemLog = true;
            }

        }

        #region destructor
        /// <summary>
        /// Finalizer: disables the static interval timer if one exists, closes every EvAPI
        /// connection and detaches its handlers, then runs Dispose(false), which releases nothing.
        /// </summary>
        ~SyteTix()
        {

            if (_timer != null)
            {
                _timer.Enabled = false;
            }
            if (evApiList != null)
            {
                for (int i = 0; i < evApiList.Count; i++)
                {
                    ((NoticeEvAPI)evApiList[i]).Close();
                    ((NoticeEvAPI)evApiList[i]).evAlarm -= new EventHandler<AlarmType>(this.EvApiControl_AlarmEvent);
                    ((NoticeEvAPI)evApiList[i]).evError -= new EventHandler<ErrorArgs>(this.EvApiControl_ErrorEvent);
                }
                evApiList.Clear();
            }
            Dispose(false);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// セットされているものを全部解放する
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the server sockets are released, and only when called from Dispose(); the
            // finalizer path does nothing here.
            if (disposing)
            {
                if (_server != null)
                {
                    _server.Dispose();
                    _server = null;
                }
                if (_serverVI != null)
                {
                    _serverVI.Dispose();
                    _serverVI = null;
                }

            }
        }
        #endregion

        #region properties
        /// <summary>
        /// インスタンス名
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        #endregion

        #region ロジック本体

        #region サーバー接続情報取得
        /// <summary>
        /// サーバー接続情報取得
        /// </summary>
        /// <returns>接続情報</returns>
        private static ConnectionInfo ReadSettingFromDb()
        {
            // Reads the listening settings: the client limit (64) and per-receive byte limit
            // (1024) are fixed, while the receive flag and port come from the system settings.
            // When the read fails, the result keeps its defaults, including DoesReceive false, so
            // no server is created.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadSettingFromDb()");
            // 接続数と受信バイト数は固定値にしておく
            ConnectionInfo result = new ConnectionInfo();
            SystemSetting systemSetting = new SystemSetting();
            SystemSettingModel systemSetteingModel;
            if (systemSetting.GetSystemSetting(out systemSetteingModel, null) == 0)
            {
                result.MaxClient = 64;
                result.MaxBytes = 1024;
                result.DoesReceive = systemSetteingModel.OriginalAlarmReceptionFlag;
                result.Port = systemSetteingModel.OriginalPortNo;
            }
            systemSetting.Dispose();

            return result;
        }
        #endregion

        #region カメラ情報取得
        private void ReadEquipmentInfoFromDb()
        {
            // Rebuilds every lookup table from the equipment list. Face-matching servers go into
            // _fmServerInfoTable, keyed by IP including their management-node IPs, and into the
            // per-GUID camera table; other equipment goes into _equipmentInfoTable by MAC, with
            // terminal masks, channel-to-camera IDs, a per-IP camera table and per-device catalog
            // name, time zone and type. A failed read leaves the tables empty and logs to the
            // event log.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadEquipmentInfoFromDb()");

            // Tables are cleared first, so entries for deleted equipment disappear and a failed
            // read leaves nothing stale.
            _equipmentInfoTable.Clear();
            _cameraInfoTable.Clear();
            _fmServerInfoTable.Clear();
            _fmsCamInfoTable.Clear();
            _cnvCamtoEqID.Clear();
            _dicEqCatalogName.Clear();
            _dicEqTimeZone.Clear();
            _dicEqType.Clear();

            _asLogicMain.Initialize();

            Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo equipment = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo();
            Collection<Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel> outEquipmentList = null;
            int result = equipment.GetEquipmentList(ref outEquipmentList);

            List<string> fedServerNodeIP = null;
            int fedServerNodePort = 0;
            string fedServerAdminAccount = null;

            // 読み込み成功
            if (result == 0)
            {
                for (int i = 0; i < outEquipmentList.Count; i++)
                {
                    Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel em = outEquipmentList[i];
                    string macAddress = em.MacAddress;

                    // 顔認証対応
                    if (em.EquipmentType == (int)EquipmentType.FMServer)
                    {
                        #region 顔認証サーバー情報取得
                        // The first server registered for an IP wins; later rows with that IP are
                        // skipped entirely.
                        if (!_fmServerInfoTable.ContainsKey(em.IPAddress))
                        {
                            AlarmEquipmentInfo eqInfo = new AlarmEquipmentInfo();
                            eqInfo.EquipmentId = em.EquipmentId;
                            eqInfo.IPAddress = em.IPAddress;
                            eqInfo.srvPort = em.HttpPortNo;

                            // 複数マルチカメラモニタレジスト対応
                            Lorvolin.Bus.Asx.Logic.AsDB.FMServerCameraInfo fmCamInfo = new Lorvolin.Bus.Asx.Logic.AsDB.FMServerCameraInfo();
                            Collection<FMServerCameraInfoModel.FMSERVER_CAMERA_INFO> faceCameraInfo = null;
                            // Each face-detection GUID maps to { equipment ID, camera ID } for
                            // CheckFMServerAlarm. Dictionary.Add throws on a GUID already present,
                            // which aborts the reload into Initialize's catch.
                            if (fmCamInfo.GetFMServerCameraList(em.EquipmentId, ref faceCameraInfo) == 0)
                            {
                                for (int j = 0; j < faceCameraInfo.Count; j++)
                                {
                                    int[] ids = new int[2];
                                    short channelId = System.Convert.ToInt16(faceCameraInfo[j].ChannelID);
                                    int cameraId = faceCameraInfo[j].CameraID;
                                    eqInfo.AddCameraId(channelId, cameraId);
                                    ids[0] = em.EquipmentId;
                                    ids[1] = faceCameraInfo[j].CameraID;
                                    _fmsCamInfoTable.Add(faceCameraInfo[j].GUID, ids);
                                }
                            }

                            _fmServerInfoTable.Add(em.IPAddress, eqInfo);

                            // フェデレーションサーバーの管理ノード情報を取得
                            int srvPort = 0;
                            string srvIP = String.Empty;
                            // Fills the management-node IPs for this server; each IP not yet in
                            // the table is mapped to the same entry, so alarms sent from those
                            // nodes resolve to this server.
                            equipment.GetFMServerNodeList(em.EquipmentId, ref fedServerNodeIP, ref fedServerNodePort, ref fedServerAdminAccount, ref srvPort, ref srvIP);

                            //管理ノード分もIPアドレスが表示されるようにする
                            foreach (string fedIP in fedServerNodeIP)
                            {
                                if (_fmServerInfoTable.ContainsKey(fedIP) == false)
                                {
                                    _fmServerInfoTable.Add(fedIP, eqInfo);
                                }
                            }
                        }

                        #endregion 顔認証サーバー情報取得
                    }
                    else
                    {
                        // Only the first row per MAC is used; other rows with the same MAC are
                        // ignored.
                        if (!_equipmentInfoTable.ContainsKey(macAddress))
                        {
                            // 送信側機器TerminalNoから登録機器Cameraインデックスを取得するテーブル
                            AlarmEquipmentInfo eqInfo = new AlarmEquipmentInfo();
                            eqInfo.EquipmentId = em.EquipmentId;
                            eqInfo.IPAddress = em.IPAddress;
                            // Terminals 1 to 32 each get their camera mask for cameras 1-64 and,
                            // below, for cameras 65-128; MakeReceivedDataInfo turns these into
                            // channels for terminal alarms.
                            eqInfo.AddTerminalNo(1, em.Terminal1Camera164);
                            eqInfo.AddTerminalNo(2, em.Terminal2Camera164);
                            eqInfo.AddTerminalNo(3, em.Terminal3Camera164);
                            eqInfo.AddTerminalNo(4, em.Terminal4Camera164);
                            eqInfo.AddTerminalNo(5, em.Terminal5Camera164);
                            eqInfo.AddTerminalNo(6, em.Terminal6Camera164);
                            eqInfo.AddTerminalNo(7, em.Terminal7Camera164);
                            eqInfo.AddTerminalNo(8, em.Terminal8Camera164);
                            eqInfo.AddTerminalNo(9, em.Terminal9Camera164);
                            eqInfo.AddTerminalNo(10, em.Terminal10Camera164);
                            eqInfo.AddTerminalNo(11, em.Terminal11Camera164);
                            eqInfo.AddTerminalNo(12, em.Terminal12Camera164);
                            eqInfo.AddTerminalNo(13, em.Terminal13Camera164);
                            eqInfo.AddTerminalNo(14, em.Terminal14Camera164);
                            eqInfo.AddTerminalNo(15, em.Terminal15Camera164);
                            eqInfo.AddTerminalNo(16, em.Terminal16Camera164);
                            eqInfo.AddTerminalNo(17, em.Terminal17Camera164);
                            eqInfo.AddTerminalNo(18, em.Terminal18Camera164);
                            eqInfo.AddTerminalNo(19, em.Terminal19Camera164);
                            eqInfo.AddTerminalNo(20, em.Terminal20Camera164);
                            eqInfo.AddTerminalNo(21, em.Terminal21Camera164);
                            eqInfo.AddTerminalNo(22, em.Terminal22Camera164);
                            eqInfo.AddTerminalNo(23, em.Terminal23Camera164);
                            eqInfo.AddTerminalNo(24, em.Terminal24Camera164);
                            eqInfo.AddTerminalNo(25, em.Terminal25Camera164);
                            eqInfo.AddTerminalNo(26, em.Terminal26Camera164);
                            eqInfo.AddTerminalNo(27, em.Terminal27Camera164);
                            eqInfo.AddTerminalNo(28, em.Terminal28Camera164);
                            eqInfo.AddTerminalNo(29, em.Terminal29Camera164);
                            eqInfo.AddTerminalNo(30, em.Terminal30Camera164);
                            eqInfo.AddTerminalNo(31, em.Terminal31Camera164);
                            eqInfo.AddTerminalNo(32, em.Terminal32Camera164);

                            eqInfo.AddTerminalNoOver64(1, em.Terminal1Camera65_128);
                            eqInfo.AddTerminalNoOver64(2, em.Terminal2Camera65_128);
                            eqInfo.AddTerminalNoOver64(3, em.Terminal3Camera65_128);
                            eqInfo.AddTerminalNoOver64(4, em.Terminal4Camera65_128);
                            eqInfo.AddTerminalNoOver64(5, em.Terminal5Camera65_128);
                            eqInfo.AddTerminalNoOver64(6, em.Terminal6Camera65_128);
                            eqInfo.AddTerminalNoOver64(7, em.Terminal7Camera65_128);
                            eqInfo.AddTerminalNoOver64(8, em.Terminal8Camera65_128);
                            eqInfo.AddTerminalNoOver64(9, em.Terminal9Camera65_128);
                            eqInfo.AddTerminalNoOver64(10, em.Terminal10Camera65_128);
                            eqInfo.AddTerminalNoOver64(11, em.Terminal11Camera65_128);
                            eqInfo.AddTerminalNoOver64(12, em.Terminal12Camera65_128);
                            eqInfo.AddTerminalNoOver64(13, em.Terminal13Camera65_128);
                            eqInfo.AddTerminalNoOver64(14, em.Terminal14Camera65_128);
                            eqInfo.AddTerminalNoOver64(15, em.Terminal15Camera65_128);
                            eqInfo.AddTerminalNoOver64(16, em.Terminal16Camera65_128);
                            eqInfo.AddTerminalNoOver64(17, em.Terminal17Camera65_128);
                            eqInfo.AddTerminalNoOver64(18, em.Terminal18Camera65_128);
                            eqInfo.AddTerminalNoOver64(19, em.Terminal19Camera65_128);
                            eqInfo.AddTerminalNoOver64(20, em.Terminal20Camera65_128);
                            eqInfo.AddTerminalNoOver64(21, em.Terminal21Camera65_128);
                            eqInfo.AddTerminalNoOver64(22, em.Terminal22Camera65_128);
                            eqInfo.AddTerminalNoOver64(23, em.Terminal23Camera65_128);
                            eqInfo.AddTerminalNoOver64(24, em.Terminal24Camera65_128);
                            eqInfo.AddTerminalNoOver64(25, em.Terminal25Camera65_128);
                            eqInfo.AddTerminalNoOver64(26, em.Terminal26Camera65_128);
                            eqInfo.AddTerminalNoOver64(27, em.Terminal27Camera65_128);
                            eqInfo.AddTerminalNoOver64(28, em.Terminal28Camera65_128);
                            eqInfo.AddTerminalNoOver64(29, em.Terminal29Camera65_128);
                            eqInfo.AddTerminalNoOver64(30, em.Terminal30Camera65_128);
                            eqInfo.AddTerminalNoOver64(31, em.Terminal31Camera65_128);
                            eqInfo.AddTerminalNoOver64(32, em.Terminal32Camera65_128);

                            Lorvolin.Bus.Asx.Logic.AsDB.Camera camera = new Lorvolin.Bus.Asx.Logic.AsDB.Camera();
                            Collection<Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel> cameraList = null;
                            // A failed camera read leaves this device without a channel map, but
                            // it is still registered.
                            if (camera.GetCameraList(em.EquipmentId, ref cameraList) == 0)
                            {
                                for (int j = 0; j < cameraList.Count; j++)
                                {
                                    short channelId = Convert.ToInt16(cameraList[j].ChannelId);
                                    int cameraId = cameraList[j].CameraId;
                                    eqInfo.AddCameraId(channelId, cameraId);

                                    // An encoder channel of 0 is stored as sub-channel 1. Within
                                    // one IP, the first camera listed for a sub-channel wins.
                                    int subChannelId = (cameraList[j].EncChannelId == 0 ? 1 : cameraList[j].EncChannelId);
                                    if (!_cameraInfoTable.ContainsKey(cameraList[j].IPAddress))
                                    {
                                        _cameraInfoTable.Add(cameraList[j].IPAddress,
                                            new Dictionary<int, Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.CameraModel>());
                                    }
                                    if (!_cameraInfoTable[cameraList[j].IPAddress].ContainsKey(subChannelId))
                                    {
                                        _cameraInfoTable[cameraList[j].IPAddress].Add(subChannelId, cameraList[j]);
                                    }

                                    //顔検知カメラID-機器ID
                                    if (!_cnvCamtoEqID.ContainsKey(cameraId))
                                    {
                                        // Each camera ID maps to the first equipment listing it;
                                        // SetASF900AlarmTimeZone uses this to find a camera's
                                        // device.
                                        _cnvCamtoEqID.Add(cameraId, em.EquipmentId);
                                    }

                                }
                            }
                            camera.Dispose();
                            camera = null;

                            _equipmentInfoTable.Add(macAddress, eqInfo);

                            // Catalog name, time zone and type per equipment ID feed
                            // SetASF900AlarmTimeZone.
                            if (!_dicEqCatalogName.ContainsKey(em.EquipmentId))
                            {
                                _dicEqCatalogName.Add(em.EquipmentId, em.CatalogName);
                            }
                            if (!_dicEqTimeZone.ContainsKey(em.EquipmentId))
                            {
                                _dicEqTimeZone.Add(em.EquipmentId, em.TimeZone);
                            }
                            if (!_dicEqType.ContainsKey(em.EquipmentId))
                            {
                                _dicEqType.Add(em.EquipmentId, em.EquipmentType);
                            }
                        }
                    }
                }
            }
            else
            {
                writeEventLog("ReadEquipmentInfoFromDB_Err: " + result.ToString(), EventLogEntryType.Error);
            }

            equipment.Dispose();
            equipment = null;
        }

        private void ReadOptionLicence()
        {
            // Builds the licensed option list: product entries are always included, demo entries
            // only while CheckRegistKeyPeriod accepts their registration date and the current time
            // is past the licence start date. ConstantManager.OptionList is replaced only when the
            // new list is non-empty, so an empty result keeps the previous list, and the alarm-log
            // limit is recomputed either way.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadOptionLicence()");

            LicenceKeyManage.Instance.GetRegistryDirect(false);

            List<RegistKeyInfoOption> checkedRegist;
            checkedRegist = LicenceKeyManage.Instance.RegistKeyInfoOption;

            List<LicenceKeyManage.OptionFunction> optionFunction = new List<LicenceKeyManage.OptionFunction>();

            for (int i = 0; i < checkedRegist.Count; i++)
            {
                if (checkedRegist[i].Category == (int)LicenceKeyManage.LicenceMode.Product)
                {
                    optionFunction.Add((LicenceKeyManage.OptionFunction)checkedRegist[i].Function);
                    APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadOptionLicence() 製品版 " + (LicenceKeyManage.OptionFunction)checkedRegist[i].Function);

                }
                else if (checkedRegist[i].Category == (int)LicenceKeyManage.LicenceMode.Demo)
                {
                    int remaining = 0;
                    // remaining is filled by the period check but not used here.
                    if (LicenceKeyManage.Instance.CheckRegistKeyPeriod(checkedRegist[i].RegistrationDate, ref remaining))
                    {
                        if (DateTime.Now > LicenceKeyManage.Instance.StartDate)
                        {
                            optionFunction.Add((LicenceKeyManage.OptionFunction)checkedRegist[i].Function);
                            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadOptionLicence() デモ版 " + (LicenceKeyManage.OptionFunction)checkedRegist[i].Function);
                        }
                    }
                }
            }

            if (optionFunction.Count != 0)
            {
                ConstantManager.OptionList = optionFunction;
            }

            ConstantManager.Instance.ChangeMaxAlarmLog();

            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadOptionLicence() OptionList Num=" + ConstantManager.OptionList.Count.ToString());
            foreach (LicenceKeyManage.OptionFunction ot in ConstantManager.OptionList)
            {
                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.ReadOptionLicence() Option  " + ot.ToString());
            }
        }
        #endregion

        #region サーバーソケット初期化
        /// <summary>
        /// サーバーソケットの初期化（インスタンス生成：接続条件を構成に合わせて設定：セッションを開始するときイベントを捉える）
        /// </summary>
        /// <param name="info"></param>
        private void InitializeServerSocket(ConnectionInfo info)
        {
            // Discards any existing servers and, when receiving is enabled, creates the main
            // server on the configured port and, with the VI alarm option, a second one on the
            // VIAlarmPort setting; both share one accept handler. Servers are only configured
            // here; Execute or InitializeWhileStarting starts them.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.InitializeServerSocket()");
            // ソケット受付タスクの生成
            lock (_syncRoot)
            {
                if (_server != null)
                {
                    _server.Dispose();
                    _server = null;
                }
                if (_serverVI != null)
                {
                    _serverVI.Dispose();
                    _serverVI = null;
                }
                // With receiving disabled neither server exists, and Execute returns at once.
                if (info.DoesReceive)
                {
                    _server = new SocketServerComponent();
                    _server.DefaultMaxReceiveBytes = info.MaxBytes;
                    _server.ListenPort = info.Port;
                    _server.MaxClient = info.MaxClient;
                    _server.CompleteAccept += new EventHandler<CompleteAcceptEventArgs>(this.Server_CompleteAccept);

                    // VIアラーム受信オプション時はVI用の受信ポートも開く
                    if (ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.VIAlarmReceive) == true)
                    {
                        _serverVI = new SocketServerComponent();
                        _serverVI.DefaultMaxReceiveBytes = info.MaxBytes;
                        _serverVI.ListenPort = ConstantManager.Instance.GetAsInt("VIAlarmPort");
                        _serverVI.MaxClient = info.MaxClient;
                        _serverVI.CompleteAccept += new EventHandler<CompleteAcceptEventArgs>(this.Server_CompleteAccept);
                    }
                }
                else
                {
                    writeEventLog("SyteTix.InitializeServerSocket() Server_CompleteAccept NotSet", EventLogEntryType.Information);
                }
            }
        }
        #endregion

        #region サーバーソケット受付処理
        /// <summary>
        /// クライアント接続時処理（受信待機を待機：セッション切断を通知）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Server_CompleteAccept(object sender, CompleteAcceptEventArgs e)
        {
            // Runs for each accepted client: received chunks are accumulated, and the full message
            // is parsed only when that client's socket closes.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.Server_CompleteAccept()");
            e.SocketClient.CompleteReceive += new EventHandler(this.SocketClient_CompleteReceive);
            e.SocketClient.SocketClosed += new AsyncCompletedEventHandler(this.SocketClient_SocketClosed);
        }
        #endregion

        #region クライアントソケット受付処理
        /// <summary>
        /// クライアント受付完了（TAGに受け取ったデータをリスト化して格納）
        /// </summary>
        /// <param name="sender">クライアントソケットのインスタンス</param>
        /// <param name="e">アラーム送信元の情報と受け取ったバイナリデータ</param>
        private void SocketClient_CompleteReceive(object sender, EventArgs e)
        {
            // Appends each received chunk to a byte list kept in the client's Tag, so a message
            // split across several reads is rebuilt in order. Example: chunks of 600 and 200 bytes
            // leave an 800-byte list.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SocketClient_CompleteReceive() [TickCount:" + System.Environment.TickCount + "]");
            AsyncSocketClient so = (AsyncSocketClient)sender;
            List<byte> receivedData;
            if (so.Tag == null)
            {
                receivedData = new List<byte>();
            }
            else
            {
                receivedData = (List<byte>)so.Tag;
            }
            receivedData.AddRange(so.ReceiveData);
            so.Tag = receivedData;
        }
        #endregion

        #region アラーム通知発出関連処理
        /// <summary>
        /// 受信したバイトデータを解析してアラーム通知用の情報を作る。
        /// </summary>
        /// <param name="receivedData">受信したバイトデータ</param>
        /// <returns>受信データ情報</returns>
        private ReceivedDataInfo MakeReceivedDataInfo(byte[] receivedData)
        {
            // Parses one complete message and resolves its equipment and camera IDs. Senders known
            // by MAC take the main path; unknown MACs are tried as a face-matching server, then,
            // with an original-receive or four-stream option, as a camera looked up by IP and
            // camera number. Unresolvable senders, mismatched times and NOP alarms raise
            // InvalidReceivedDataException. Must run under _syncRoot because it reads the
            // equipment tables.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.MakeReceivedDataInfo()");
            ReceivedDataInfo rdi = new ReceivedDataInfo();

            bool isLorvolinIflsoLivegate = false;

            // アラーム情報を作る
            rdi.AlarmData = new PanapAlarmData(receivedData, _equipmentInfoTable);
            // Picout becomes true only for resolved camera-type equipment.
            rdi.Picout = false;
            string macAddress = rdi.AlarmData.SenderInfo.MacAddress;

            // 起動アラーム情報から機器・カメラIDを解決する
            string ipAddress = rdi.AlarmData.BaseMsg.IPAddress;
            int cameraNo = rdi.AlarmData.SenderInfo.CameraNo;
            if (_equipmentInfoTable.ContainsKey(macAddress) == false)
            {
                // 顔検知サーバーの時はここを通る
                if (CheckFMServerAlarm(ref rdi, ipAddress))
                {
                    rdi.Picout = false;             // 静止画取得はFSから行わないので常時FALSE
                    rdi.IsFourStreamMatch = true;   // FSへはアラーム送信のみを行うので常時TRUE
                }
                else if (ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.OriginalAlarmReceive) == true ||
                    ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.FourStreamMonitor) == true)
                {
                    if (_cameraInfoTable.ContainsKey(ipAddress))
                    {
                        // The message's own time must equal the sender-info time converted to
                        // local time; a mismatch is treated as an unknown sender.
                        if (rdi.AlarmData.BaseMsg.Gmt != new AsDateTime(rdi.AlarmData.SenderInfo.Gmt, rdi.AlarmData.SenderInfo.TimeZone, rdi.AlarmData.SenderInfo.Summertime).LocalTime)
                        {
                            throw new InvalidReceivedDataException("MACADDRESS:" + macAddress, InvalidReceivedDataReason.NoMatchEquipment, 0, 0);
                        }

                        // A non-zero camera number in the base message overrides the sender-info
                        // one.
                        if (rdi.AlarmData.BaseMsg.CameraNo != 0)
                        {
                            cameraNo = rdi.AlarmData.BaseMsg.CameraNo;
                        }

                        Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel equipmentInfo = null;
                        using (Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo equipment = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo())
                        {
                            // Indexing with an unregistered camera number throws
                            // KeyNotFoundException, which the close handler logs as a general
                            // alarm error.
                            equipment.GetEquipmentInfo(_cameraInfoTable[ipAddress][cameraNo].EquipmentId, ref equipmentInfo);
                        }
                        // Only camera-type equipment is accepted; its registered MAC replaces the
                        // sender's for the table lookups that follow.
                        if (equipmentInfo.EquipmentType == (int)EquipmentType.Camera)
                        {
                            macAddress = equipmentInfo.MacAddress;
                            rdi.AddCameraId(_cameraInfoTable[ipAddress][cameraNo].CameraId);
                            rdi.Picout = true;
                        }
                        else
                        {
                            throw new InvalidReceivedDataException("MACADDRESS:" + macAddress, InvalidReceivedDataReason.NoMatchEquipment, 0, 0);
                        }
                    }
                    else
                    {
                        throw new InvalidReceivedDataException("MACADDRESS:" + macAddress, InvalidReceivedDataReason.NoMatchEquipment, 0, 0);
                    }
                }
                else
                {
                    throw new InvalidReceivedDataException("MACADDRESS:" + macAddress, InvalidReceivedDataReason.NoMatchEquipment, 0, 0);
                }

            }
            else
            {
                // 顔認証対応以外
                Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel eqInfo = null;
                using (Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo equipment = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo())
                {
                    equipment.GetEquipmentInfo(_equipmentInfoTable[macAddress].EquipmentId, ref eqInfo);
                }
                // Equipment types 1 and 2 request a still picture; among them, four-stream mode 1
                // marks a multi-camera device whose base-message camera number picks the camera
                // below.
                if (eqInfo.EquipmentType == 1 || eqInfo.EquipmentType == 2)
                {
                    rdi.Picout = true;
                    // マルチカメラタイプ対応
                    if (eqInfo.FourStreamMode == 1)
                    {
                        isLorvolinIflsoLivegate = true;
                    }
                }
            }

            // アラーム通知が不要か判定する
            // nopalarm.xml, alarmpopupmasking.xml は共にツールで生成するテーブルなので、カメラ機器であれば機器IDは必須。
            bool doesNop;
            // With an extended message, filtering and popup masking are keyed by its category and
            // message ID; without one, by the alarm type alone. The alarm type is shifted right by
            // 5 to keep its upper bits. Example: 0xA3 >> 5 = 5.
            if (rdi.AlarmData.ExtMsg.Size > 0)
            {
                doesNop = AlarmNopManager.Instance.IsNopAlarm(rdi.AlarmData.ExtMsg.Category, rdi.AlarmData.ExtMsg.MsgId, (byte)(rdi.AlarmData.BaseMsg.AlarmType >> 5), rdi.AlarmData.BaseMsg.IPAddress, rdi.AlarmData.SenderInfo.CameraNo);
                rdi.Popup = AlarmMaskingManager.Instance.IsAlarmPopup(rdi.AlarmData.ExtMsg.Category, rdi.AlarmData.ExtMsg.MsgId, (byte)(rdi.AlarmData.BaseMsg.AlarmType >> 5), rdi.AlarmData.BaseMsg.IPAddress, rdi.AlarmData.SenderInfo.CameraNo);

                // 4ストリームの設定に基づいて、ログに保存するかを判定
                if (_equipmentInfoTable.ContainsKey(macAddress))
                {
                    // Runs only when the MAC, possibly replaced by the camera's, is in the table;
                    // otherwise the value set earlier stays.
                    rdi.IsFourStreamMatch = IsFourStreamMatch(_equipmentInfoTable[macAddress].EquipmentId, rdi.AlarmData.AlarmReason);
                }
            }
            else
            {
                doesNop = AlarmNopManager.Instance.IsNopAlarmForNoExtMsg((byte)(rdi.AlarmData.BaseMsg.AlarmType >> 5), rdi.AlarmData.BaseMsg.IPAddress, rdi.AlarmData.SenderInfo.CameraNo);
                rdi.Popup = AlarmMaskingManager.Instance.IsAlarmPopupForNoExtMsg((byte)(rdi.AlarmData.BaseMsg.AlarmType >> 5), rdi.AlarmData.BaseMsg.IPAddress, rdi.AlarmData.SenderInfo.CameraNo);
                // 4ストリームの設定に基づいて、ログに保存するかを判定
                if (_equipmentInfoTable.ContainsKey(macAddress))
                {
                    rdi.IsFourStreamMatch = IsFourStreamMatch(_equipmentInfoTable[macAddress].EquipmentId, rdi.AlarmData.AlarmReason);
                }
            }
            // A NOP alarm ends processing here; the close handler recognizes this reason and
            // writes no system log entry.
            if (doesNop)
            {
                throw new InvalidReceivedDataException("<<NOPALARM>>", InvalidReceivedDataReason.NopAlarm, 0, 0);
            }


            // 顔検知アラームはここまで
            if (rdi.AlarmData.Category == (Byte)PanasOriginalAlarmCategory.FMAlarmCategory)
            {
                // Face-matching alarms already carry their equipment and camera IDs from
                // CheckFMServerAlarm, so they skip the MAC-based resolution below.
                return rdi;
            }


            // IDフィールドを登録機器定義に沿ったものに差し替え
            AlarmEquipmentInfo eqInfo2 = _equipmentInfoTable[macAddress];
            // On the main path the MAC was found above; a replaced camera MAC missing from the
            // table throws KeyNotFoundException here.
            rdi.EquipmentId = eqInfo2.EquipmentId;

            // カメラIDが解決済みの場合はここまで
            if (rdi.CameraIdList.Count != 0)
            {
                // IP-resolved camera alarms already added their camera ID and stop here.
                return rdi;
            }

            // Each channel in the message adds exactly one entry to CameraIdList, with 0 for a
            // channel that maps to no camera, so the list stays aligned with Channels.
            for (int i = 0; i < rdi.AlarmData.Channels.Count; i++)
            {
                short ch = rdi.AlarmData.Channels[i];
                // 端子番号からカメラ番号へ変換
                if (rdi.AlarmData.Category == 0x02 && rdi.AlarmData.MsgId == 0x01)
                {
                    // Only category 0x02 with message ID 0x01 carries terminal numbers, converted
                    // here to camera channels through the stored masks. Example: terminal 3 with a
                    // 1-64 mask of 0 and a 65-128 mask of 4 (bit 2) gives 3 + 64 = channel 67.
                    if (eqInfo2.ContainsCameraTerminal(ch) == true)
                    {
                        long? temp = eqInfo2.GetTerminalSmallNo(ch);
                        if (temp.HasValue)
                        {
                            // A zero 1-64 mask sends the lookup to the 65-128 mask; when that is
                            // zero or absent the channel becomes -1, giving camera ID 0 unless the
                            // channel map has a -1 entry. A null mask leaves the terminal number
                            // as the channel.
                            if (temp.Value == 0)
                            {
                                //CAM65-128
                                if (eqInfo2.ContainsCameraTerminalOver64(ch) == true)
                                {
                                    temp = eqInfo2.GetTerminalSmallNoOver64(ch);
                                    if (temp.HasValue)
                                    {
                                        if (temp.Value == 0)
                                        {
                                            ch = (-1);
                                        }
                                        else
                                        {
                                            ch = (short)(temp + 64);
                                        }
                                    }
                                }
                                else
                                {
                                    ch = (-1);
                                }
                            }
                            else
                            {
                                ch = (short)temp;
                            }
                        }
                        //CAM65-128
                    }
                }

                int id = 0;
                // For multi-camera devices with a non-zero base-message camera number, that number
                // picks the camera instead of the channel, with 0 when it is not registered; the
                // channel itself must still be registered for either lookup.
                if (eqInfo2.ContainsCameraChannel(ch))
                {
                    // マルチカメラタイプ対応
                    if (isLorvolinIflsoLivegate == true && rdi.AlarmData.BaseMsg.CameraNo != 0)
                    {
                        if (eqInfo2.ContainsCameraChannel(rdi.AlarmData.BaseMsg.CameraNo))
                        {
                            id = eqInfo2.GetCameraId(rdi.AlarmData.BaseMsg.CameraNo);
                        }
                    }
                    else
                    {
                        id = eqInfo2.GetCameraId(ch);
                    }
                }


                rdi.AddCameraId(id);

            }
            return rdi;
        }
        #endregion

        #region データダンプ
        /// <summary>
        /// 受信データのダンプ／アラーム解析に用いる
        /// </summary>
        /// <param name="arr">16バイトずつの改行を入れてダンプ</param> 
        /// <returns>改行付き16進数文字列</returns>
        private static string GetDumpByteArrayString(byte[] arr)
        {
            // Formats bytes as two-digit uppercase hex, 16 per line, followed by the whole array
            // decoded as ASCII. Example: 20 bytes give a line of 16 values, a line of 4, then the
            // text line. An empty array gives one empty line and an empty text line.
            StringBuilder sb = new StringBuilder();
            int c = 0;


            do
            {
                int n;
                if (arr.Length <= c + 16)
                {
                    n = arr.Length - c;
                }
                else
                {
                    n = 16;
                }
                for (int i = 0; i < n; i++)
                {
                    sb.Append(string.Format("{0:X2} ", arr[c + i]));
                    // 二桁固定、不足時は0を付与する
                }
                sb.Append("\r\n");
                c += 16;
            } while (arr.Length > c);

            // The ASCII decoder turns bytes above 0x7F into '?', and control bytes pass through as
            // they are.
            sb.Append(System.Text.Encoding.ASCII.GetString(arr));
            sb.Append("\r\n");
            return sb.ToString();
        }
        #endregion

        #region 4ストリームマッチング判定
        /// <summary>
        /// アラーム理由と4ストリーム設定の整合をチェック
        /// </summary>
        /// <param name="equipmentID">機器ID</param>
        /// <param name="alarmReason">アラーム理由（0なら4streamアラームを意味する）</param> 
        /// <returns></returns>
        private static bool IsFourStreamMatch(int equipmentID, byte alarmReason)
        {
            // Decides from the device's four-stream mode whether the alarm reason fits: mode 0
            // accepts every alarm, mode 1 only reason 0, mode 2 only non-zero reasons, and any
            // other mode none. Example: mode 2 with reason 0 gives false.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.IsFourStreamMatch() EquipmentID = " + equipmentID.ToString());

            bool isMatch = false;
            Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel.EquipmentModel eqModel = null;
            using (Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo equipment = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo())
            {
                equipment.GetEquipmentInfo(equipmentID, ref eqModel);
            }

            switch (eqModel.FourStreamMode)
            {
                case 1:
                    // SADP契約用のためアラーム通知時のアラーム理由は存在しない 
                    if (alarmReason == 0)
                    {
                        isMatch = true;
                    }
                    else
                    {
                        isMatch = false;
                    }
                    break;

                case 2:
                    if (alarmReason == 0)
                    {
                        isMatch = false;
                    }
                    else
                    {
                        isMatch = true;
                    }
                    break;

                case 0:
                    // FSの保存設定の停止時は全アラームOK
                    isMatch = true;
                    break;

                default:
                    break;
            }
            return isMatch;
        }
        #endregion

        #region 顔認証サーバーアラームリスト取得
        /// <summary>
        /// 顔検知アラームを適合か判定
        /// </summary>
        /// <param name="rdi">アラーム情報</param>
        /// <param name="ipAddress">送信元IPアドレス</param> 
        /// <returns></returns>
        private bool CheckFMServerAlarm(ref ReceivedDataInfo rdi, string ipAddress)
        {
            // Handles alarms from face-matching servers, only when the face-matching option is
            // licensed and the category is the face-matching category. Message 1 is a match result
            // resolved through its GUID; messages 2 and 3 are errors resolved through the sender
            // IP. Returns true when rdi was filled in; false lets MakeReceivedDataInfo try its
            // other routes.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.CheckFMServerAlarm() IPAddress = " + ipAddress);

            if ((ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.FaceMatchingFunctionOption)
                && rdi.AlarmData.Category == (Byte)PanasOriginalAlarmCategory.FMAlarmCategory))
            {
                // メッセージIDで処理を振り分ける
                // 1:検索結果 2:サーバー通信エラー 3:サーバー情報なし
                if (rdi.AlarmData.ExtMsg.MsgId == 0x01)
                {
                    // The data is space-separated KEY=VALUE tokens; a token is recognized by
                    // containing the key name, and its value is the text between the first and
                    // second '='. Example: 'SCORE=87.5' sets score 87.5, parsed with the invariant
                    // culture. Keys that are absent keep their defaults.
                    string[] dats = rdi.AlarmData.ExtMsg.MsgData.Split(' ');
                    string guid = "";
                    int category = 0;
                    double score = 0;
                    int id = 0;
                    string regPath = "";
                    string dctPath = "";
                    foreach (string dat in dats)
                    {
                        if (dat.Contains("GUID"))
                        {
                            guid = dat.Split('=')[1];
                        }
                        if (dat.Contains("CATEGORY"))
                        {
                            category = int.Parse(dat.Split('=')[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (dat.Contains("SCORE"))
                        {
                            score = double.Parse(dat.Split('=')[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (dat.Contains("SVID"))
                        {
                            id = int.Parse(dat.Split('=')[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (dat.Contains("DCTPATH"))
                        {
                            dctPath = dat.Split('=')[1];
                        }
                        if (dat.Contains("REGPATH"))
                        {
                            regPath = dat.Split('=')[1];
                        }

                    }


                    FaceMatchingAlarmData data = new FaceMatchingAlarmData();
                    data.Guid = guid;
                    data.Category = category;
                    data.Score = score;
                    data.SvID = id;
                    data.DctPath = dctPath;
                    data.RegPath = regPath;
                    rdi.FMAlarmData = data;

                    int[] Ids = null;
                    string szFserverIp = "";
                    // An unknown GUID returns false without setting the equipment or camera IDs.
                    if (_fmsCamInfoTable.TryGetValue(guid, out Ids))
                    {
                        rdi.EquipmentId = Ids[0];

                        // 顔検知サーバーのIPアドレスを取得して画像のURLを作成する
                        using (Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo equipment = new Lorvolin.Bus.Asx.Logic.AsDB.EquipmentInfo())
                        {
                            equipment.GetFMServerIP(rdi.EquipmentId, id, ref szFserverIp);
                        }
                        data.DctPath = @"http://" + szFserverIp + dctPath;
                        data.RegPath = @"http://" + szFserverIp + regPath;

                        int srvPort = 80;
                        AlarmEquipmentInfo fmInfo = new AlarmEquipmentInfo();
                        if (_fmServerInfoTable.TryGetValue(szFserverIp, out fmInfo))
                        {
                            srvPort = fmInfo.srvPort;
                        }
                        // HTTPSポートの場合はURLを作り直す
                        if (srvPort == 443)
                        {
                            data.DctPath = @"https://" + szFserverIp + ":" + srvPort + dctPath;
                            data.RegPath = @"https://" + szFserverIp + ":" + srvPort + regPath;
                        }


                        // 複数マルチカメラモニタレジスト対応
                        if (Ids[1] != 0)
                        {
                            // The message text is replaced by the configured search-alarm text,
                            // then ',category,score' is appended below. Example: category 2 and
                            // score 87.5 add ',2,87.5'. A stored camera ID of 0 adds camera 0 and
                            // uses the PC time zone.
                            rdi.AlarmData.ExtMsg.MsgData = FMServerDataManager.Instance.FaceSeachAlarmMsg;
                            rdi.CameraIdList.Add(Ids[1]);
                            SetASF900AlarmTimeZone(ref rdi, Ids[1]);
                        }
                        else
                        {
                            rdi.AlarmData.ExtMsg.MsgData = FMServerDataManager.Instance.FaceSeachAlarmMsg;
                            rdi.CameraIdList.Add(0);
                            SetASF900AlarmTimeZone(ref rdi, 0);
                        }

                        //ログのメインにカテゴリとスコアを追加
                        rdi.AlarmData.ExtMsg.MsgData += "," + category.ToString();
                        rdi.AlarmData.ExtMsg.MsgData += "," + score.ToString();

                        return true;
                    }
                }
                else if (rdi.AlarmData.ExtMsg.MsgId == 0x02)
                {
                    // 顔認証サーバー通信エラー
                    AlarmEquipmentInfo fmInfo = new AlarmEquipmentInfo();
                    // Server communication error: the sender IP must be in the face-server table;
                    // the error text is converted to an error ID and the alarm gets camera 0.
                    if (_fmServerInfoTable.TryGetValue(ipAddress, out fmInfo))
                    {
                        rdi.EquipmentId = fmInfo.EquipmentId;
                        rdi.AlarmData.ExtMsg.MsgData = FMServerDataManager.Instance.ConvertFMServerErrorMessageToErrorID(rdi.AlarmData.ExtMsg.MsgData);

                        rdi.CameraIdList.Add(0);
                        SetASF900AlarmTimeZone(ref rdi, 0);
                        return true;
                    }
                }
                else if (rdi.AlarmData.ExtMsg.MsgId == 0x03)
                {
                    // 顔ビューアにGUIDを発行しているサーバー情報がない
                    AlarmEquipmentInfo fmInfo = new AlarmEquipmentInfo();
                    // Missing server information: resolved like message 2, but the text is kept as
                    // received.
                    if (_fmServerInfoTable.TryGetValue(ipAddress, out fmInfo))
                    {
                        rdi.EquipmentId = fmInfo.EquipmentId;
                        rdi.CameraIdList.Add(0);
                        SetASF900AlarmTimeZone(ref rdi, 0);
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion 顔認証サーバーアラームリスト取得

        #region ASF900/ASF930タイムゾーン設定
        /// <summary>
        /// ASF900/ASF930タイムゾーン設定
        /// </summary>
        /// <param name="rdi">アラーム情報</param>
        /// <param name="cameraID">カメラID</param>
        private void SetASF900AlarmTimeZone(ref ReceivedDataInfo rdi, int cameraID)
        {
            // Sets a face-matching alarm's time zone and summer-time flag. When the camera ID is
            // non-zero, belongs to known equipment and that equipment is not a plain camera, the
            // equipment's stored zone is used (converted first for the ASR500 catalog name) and
            // summer time is recomputed for that device; otherwise the PC's current zone and
            // summer time are used. SetNewGMTForASF900 then gets the zone plus 60 when summer time
            // applies.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() cameraID = " + cameraID.ToString());

            int equipmentID;
            int eqType;
            bool existedEqID_CamID = false;
            bool existedEqType = false;

            //機器IDの取得
            if (_cnvCamtoEqID.TryGetValue(cameraID, out equipmentID))
            {
                //機器IDが存在する
                existedEqID_CamID = true;
            }

            // On a camera-ID miss equipmentID is 0, so this lookup runs with key 0;
            // existedEqID_CamID still keeps the device branch from being taken.
            if (_dicEqType.TryGetValue(equipmentID, out eqType))
            {
                if ((EquipmentType)eqType != EquipmentType.Camera)
                {
                    //設定可能機器の時
                    existedEqType = true;
                }
            }

            //カメラID、機器の存在と設定可能機器かチェック
            if (cameraID != 0 && existedEqID_CamID == true && existedEqType == true)
            {
                //カメラが決まっている時
                int timeZone = _dicEqTimeZone[equipmentID];

                //タイムゾーンからレジスト情報のタイムゾーンに変換
                if (_dicEqCatalogName[equipmentID] == ASR500)
                {
                    timeZone = EquipmentManager.GetEquipmentTimeZoneASR500(timeZone);
                }

                rdi.TimeZone = timeZone;

                // The UTC time is converted with the device zone and summer time off, and that
                // local time is then used to ask the device's rules whether summer time applies.
                AsDateTime tmptime = new AsDateTime(rdi.Gmt, rdi.TimeZone, false);

                AsDateTime datetime = EquipmentManager.ToAsDateTime(_cnvCamtoEqID[cameraID], tmptime.LocalTime);
                rdi.Summertime = datetime.Summertime;

                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() Set Camera TimeZone");
            }
            else
            {
                //カメラが決まっていない時
                AsDateTime datetime = new AsDateTime(System.DateTime.Now);
                rdi.TimeZone = datetime.TimeZone;
                rdi.Summertime = datetime.Summertime;

                APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() Set PC TimeZone");
            }

            //サマータイムアジャスト値の算出
            int summertime = 0;
            if (rdi.Summertime)
            {
                summertime = (60 * 1);
            }
            // Example: zone 540 with summer time gives 600; without it, 540.
            rdi.SetNewGMTForASF900 = rdi.TimeZone + summertime;

            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() UTC時刻=" + rdi.Gmt.ToString());
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() タイムゾーン=" + rdi.TimeZone.ToString());
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SetASF900AlarmTimeZone() サマータイム=" + rdi.Summertime.ToString());
        }
        #endregion ASF900/ASF930タイムゾーン設定

        #region リソース表示（.Net Frameworkバージョンアップに伴うガベージ対応）
        /// <summary>
        /// クライアントソケット切断処理
        /// </summary>
        /// <param name="sender">クライアントソケットのインスタンス</param>
        /// <param name="e">切断時の状態</param>
        private void SocketClient_SocketClosed(object sender, AsyncCompletedEventArgs e)
        {
            // Runs when a client connection ends. A cancelled close with an error writes a
            // receive-error system log; a normal close parses the accumulated bytes, lets the
            // first processor in _alarmProcessors that accepts them handle the alarm, and maps
            // InvalidReceivedDataException reasons to system log messages. Every call ends with a
            // forced garbage collection and a trace of memory and GDI/USER handle counts.
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SocketClient_SocketClosed() [TickCount:" + System.Environment.TickCount + "]");

            if (e.Cancelled == true)
            {
                Exception ex = e.Error;
                if (ex != null)
                {
                    using (LogInfo log = new LogInfo())
                    {
                        //2012/07/30 Frameworkバージョンアップ
                        lock (SyncObjectForAddLog)
                        {
                            log.AddSystemErrorLog("SYS_LOG_ALARMRECEIVEERROROCCURRED", 0, 0, 0);
                        }
                    }

                    APLog.Print("SyteTix.SocketClient_SocketClosed() error", APLog.LogLevel.Error, ex.ToString());

                }
                else
                {
                    APLog.Print("SyteTix.SocketClient_SocketClosed()", APLog.LogLevel.Error, "例外がnull");
                }
            }
            else
            {
                AsyncSocketClient so = (AsyncSocketClient)sender;
                // Tag is null when the client sent nothing, and then nothing is processed.
                List<byte> receivedData = (List<byte>)so.Tag;
                if (receivedData != null)
                {
                    APLog.Print("★" + so.ClientIpAddress + "からアラーム受信", APLog.LogLevel.Trace, "");
                    APLog.Print("** 受信データ Dump ** ", APLog.LogLevel.Trace, "\r\n" + GetDumpByteArrayString(receivedData.ToArray()));
                    try
                    {

                        ReceivedDataInfo rdi;
                        // 再初期化中の機器テーブルは読まない
                        lock (_syncRoot)
                        {
                            // Parsing runs under _syncRoot so a concurrent Initialize cannot clear
                            // the tables midway; the processors then run without the lock.
                            rdi = MakeReceivedDataInfo(receivedData.ToArray());
                        }
                        APLog.Print("** 受信 ** ", APLog.LogLevel.Trace, "\r\n" + rdi.ToString());
                        bool done = false;
                        for (int i = 0; i < _alarmProcessors.Length; i++)
                        {
                            // A fresh processor is created for every message through its
                            // parameterless constructor, and list order decides which of several
                            // accepting processors wins.
                            IAlarmProcessor proc = (IAlarmProcessor)_alarmProcessors[i].GetConstructor(Type.EmptyTypes).Invoke(new Object[] { });
                            if (proc.CanProcess(rdi))
                            {
                                //2013/01/25 時系列情報変更対応
                                bool isAllSame = false;//全ての種類のアラーム連続抑制フラグ
                                //アラームが出てからの秒数
                                long elapsedTime = System.DateTime.Now.Ticks;
                                // Same grouping window as the EvAPI handler, sharing startTime, so
                                // alarms from both sources fall into one window; the flag is
                                // computed only after a processor accepts.
                                if (elapsedTime - startTime > AlarmKeepTime * TimeSpan.TicksPerSecond)
                                {
                                    isAllSame = true;
                                    startTime = elapsedTime;
                                }
                                proc.Process(rdi, isAllSame);
                                done = true;
                                break;
                            }
                        }
                        // When no processor accepts the data it is reported as a bad format,
                        // carrying the resolved equipment ID.
                        if (!done)
                        {
                            throw new InvalidReceivedDataException("cannot process", InvalidReceivedDataReason.BadFormat, rdi.EquipmentId, 0);
                        }
                    }
                    catch (InvalidReceivedDataException ex)
                    {
                        // NOP alarms are expected filtering and write no system log; every other
                        // reason maps to a message key, with unlisted reasons treated as bad
                        // format.
                        if (ex.Reason != InvalidReceivedDataReason.NopAlarm)
                        {
                            // システムログには Nop 以外を記録
                            string msg;
                            switch (ex.Reason)
                            {
                                case InvalidReceivedDataReason.NoMatchEquipment:
                                    msg = "SYS_LOG_ALARMNOMATCHEQUIPMENT";
                                    break;
                                case InvalidReceivedDataReason.BadCategory:
                                    msg = "SYS_LOG_ALARMBADCATEGORY";
                                    break;
                                case InvalidReceivedDataReason.BadMessageId:
                                    msg = "SYS_LOG_ALARMBADMESSAGEID";
                                    break;
                                case InvalidReceivedDataReason.BadFormat:
                                default:
                                    msg = "SYS_LOG_ALARMBADFORMAT";
                                    break;
                            }
                            using (LogInfo log = new LogInfo())
                            {
                                //2012/07/30 Frameworkバージョンアップ
                                lock (SyncObjectForAddLog)
                                {
                                    log.AddSystemErrorLog(msg, ex.EquipmentId, ex.CameraId, 0);
                                }
                            }
                        }
                        APLog.Print("SyteTix.SocketClient_SocketClosed()", APLog.LogLevel.Error, ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as a missing table key, writes a general
                        // alarm-error entry.
                        using (LogInfo log = new LogInfo())
                        {
                            //2012/07/30 Frameworkバージョンアップ
                            lock (SyncObjectForAddLog)
                            {
                                log.AddSystemErrorLog("SYS_LOG_ALARMERROROCCURRED", 0, 0, 0);
                            }
                        }

                        APLog.Print("SyteTix.SocketClient_SocketClosed()", APLog.LogLevel.Error, ex.ToString());
                    }
                }
            }

            APLog.Print("MEMORY", APLog.LogLevel.Trace, "★ReleaseMemory Before= " + GC.GetTotalMemory(false));
            // Forces a full collection after every connection and traces the heap size before and
            // after, together with the handle counts below.
            GC.Collect();
            APLog.Print("MEMORY", APLog.LogLevel.Trace, "☆ReleaseMemory After= " + GC.GetTotalMemory(false));
            int resultGDI = GetGuiResourcesGDICount();
            int resultUser = GetGuiResourcesUserCount();
            APLog.Print("SyteTixResource", APLog.LogLevel.Trace,
                "■GDI Resource:" + resultGDI + " ■USER Resource:" + resultUser);
            APLog.Print("TRACE", APLog.LogLevel.Trace, "SyteTix.SocketClient_SocketClosed() end [TickCount:" + System.Environment.TickCount + "]");
        }
        #endregion リソース表示（.Net Frameworkバージョンアップに伴うガベージ対応）

        #endregion

        #endregion
    }
}
