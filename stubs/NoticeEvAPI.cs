// Stand-in for the recorder's event API (a device): any TCP peer at IPAddr:Port plays the recorder and
// sends lines "param value camera", each raised as evAlarm; a lost connection raises evError (-8).
using System;
using System.Net.Sockets;
using System.Text;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.Logic.Equipments.AlarmEventArgs;

namespace Lorvolin.Bus.Asx.Logic.Equipments
{
    /// <summary>
    /// レコーダーのイベント API (TCP の行プロトコルによる代替)
    /// </summary>
    public class NoticeEvAPI
    {
        private TcpClient _client;
        private readonly StringBuilder _received = new StringBuilder();

        /// <summary>作成します (接続状態 1)。</summary>
        public NoticeEvAPI()
        {
            ConnectionState = 1;
        }

        /// <summary>機器 ID</summary>
        public int EquipmentId { get; set; }

        /// <summary>カメラ ID</summary>
        public int CameraId { get; set; }

        /// <summary>接続先 IP アドレス</summary>
        public string IPAddr { get; set; }

        /// <summary>接続先ポート</summary>
        public ushort Port { get; set; }

        /// <summary>ログイン ID</summary>
        public string UserName { get; set; }

        /// <summary>ログインパスワード</summary>
        public string Password { get; set; }

        /// <summary>MAC アドレス</summary>
        public string MacAddr { get; set; }

        /// <summary>アラーム通知の有効</summary>
        public int AlarmEnable { get; set; }

        /// <summary>エラー通知の有効</summary>
        public int ErrorEnable { get; set; }

        /// <summary>接続状態 (初期値 1)</summary>
        public int ConnectionState { get; set; }

        /// <summary>アーカイブアラーム状態</summary>
        public int ArchiveAlarmState { get; set; }

        /// <summary>映像ロス状態</summary>
        public int VideoLossState { get; set; }

        /// <summary>アラームを受けたときに発生します。</summary>
        public event EventHandler<AlarmType> evAlarm;

        /// <summary>エラー (切断は -8) のときに発生します。</summary>
        public event EventHandler<ErrorArgs> evError;

        /// <summary>接続します。成功で 0、失敗で -1。</summary>
        public int Open()
        {
            Close();
            try
            {
                _client = new TcpClient(IPAddr, Port);
                return 0;
            }
            catch (Exception ex)
            {
                APLog.Print("NoticeEvAPI", APLog.LogLevel.Trace, ex.Message);
                _client = null;
                return -1;
            }
        }

        /// <summary>届いた行を読み、行ごとに evAlarm を発生させます。切断は evError (-8)。</summary>
        public int EVAPISelect(int timeoutMs)
        {
            try
            {
                Socket socket = _client.Client;
                if (!socket.Poll(timeoutMs * 1000, SelectMode.SelectRead))
                {
                    return 0;
                }
                byte[] buffer = new byte[4096];
                int length = socket.Receive(buffer);
                if (length == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                _received.Append(Encoding.ASCII.GetString(buffer, 0, length));
            }
            catch (Exception ex)
            {
                APLog.Print("NoticeEvAPI", APLog.LogLevel.Trace, ex.Message);
                EventHandler<ErrorArgs> h = evError;
                Raise(() => { if (h != null) h(this, new ErrorArgs { ErrorCode = -8 }); });
                return -8;
            }
            string text = _received.ToString();
            int end = text.LastIndexOf('\n');
            _received.Remove(0, end + 1);
            foreach (string line in text.Substring(0, end + 1).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] items = line.Trim().Split(' ');
                int param, value, camera;
                if (items.Length == 3 && int.TryParse(items[0], out param) && int.TryParse(items[1], out value) && int.TryParse(items[2], out camera))
                {
                    EventHandler<AlarmType> h = evAlarm;
                    Raise(() => { if (h != null) h(this, new AlarmType { Param = param, Value = value, CameraIndex = new[] { camera } }); });
                }
            }
            return 0;
        }

        /// <summary>切断します。</summary>
        public void Close()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        private static void Raise(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                APLog.Print("NoticeEvAPI", APLog.LogLevel.Error, ex.ToString());
            }
        }
    }
}
