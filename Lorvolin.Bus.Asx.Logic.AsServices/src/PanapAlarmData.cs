/*
 * Parses a big-endian alarm packet at fixed offsets. The sender's MAC, camera number and time sit
 * in bytes 0-13, the base message in 14-24, a 64-bit channel mask in 25-32 and the extension
 * length in 33-34. An optional extension of category, message ID and ASCII text follows. The
 * sender's MAC is looked up in the caller's equipment table so any rejection can carry an
 * equipment ID. Validation failures throw InvalidReceivedDataException, and the mask is expanded
 * into 1-based channel numbers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Lorvolin.Bus.Asx.Logic.Equipments;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// 受信したアラームメッセージ(ビッグエンディアン)の解析結果
    /// </summary>
    public class PanapAlarmData
    {
        /// <summary>拡張メッセージを除くヘッダの長さ</summary>
        private const int HEADER_SIZE = 35;

        /// <summary>送信元情報</summary>
        public class SenderData
        {
            public string MacAddress { get; set; }
            public int CameraNo { get; set; }
            public DateTime Gmt { get; set; }
            public int TimeZone { get; set; }
            public bool Summertime { get; set; }
        }

        /// <summary>基本メッセージ</summary>
        public class BaseMessage
        {
            public string IPAddress { get; set; }
            public DateTime Gmt { get; set; }
            public short CameraNo { get; set; }
            public byte AlarmType { get; set; }
        }

        /// <summary>拡張メッセージ</summary>
        public class ExtMessage
        {
            public int Size { get; set; }
            public int Category { get; set; }
            public int MsgId { get; set; }
            public string MsgData { get; set; }
        }

        public SenderData SenderInfo { get; private set; }
        public BaseMessage BaseMsg { get; private set; }
        public ExtMessage ExtMsg { get; private set; }
        public int Category { get; private set; }
        public int MsgId { get; private set; }
        public List<short> Channels { get; private set; }
        public byte AlarmReason { get; private set; }

        /// <summary>
        /// 受信データを解析する
        /// </summary>
        /// <param name="data">受信データ</param>
        /// <param name="equipmentInfoTable">MACアドレスキーの登録機器情報</param>
        public PanapAlarmData(byte[] data, Dictionary<string, SyteTix.AlarmEquipmentInfo> equipmentInfoTable)
        {
            // 35 bytes cover every fixed field up to the two-byte extension length at 33-34.
            // Shorter input throws before any offset is read, with both IDs 0 because the sender
            // is not yet known.
            if (data.Length < HEADER_SIZE)
            {
                throw new InvalidReceivedDataException("LENGTH:" + data.Length, InvalidReceivedDataReason.BadFormat, 0, 0);
            }
            SenderInfo = new SenderData();
            // BitConverter writes the six bytes as upper-case hex pairs joined by hyphens, and
            // that exact form must match the keys of equipmentInfoTable.
            SenderInfo.MacAddress = BitConverter.ToString(data, 0, 6);
            SenderInfo.CameraNo = data[6];
            SenderInfo.Gmt = ToDateTime(data, 7);
            // The short cast reads the two bytes as signed, so 0xFFC4 becomes -60 rather than
            // 65476.
            SenderInfo.TimeZone = (short)ReadUInt(data, 11, 2);
            SenderInfo.Summertime = data[13] != 0;

            BaseMsg = new BaseMessage();
            // The four bytes are taken in network order, so data[14] is the first octet of the
            // dotted address.
            BaseMsg.IPAddress = new IPAddress(new byte[] { data[14], data[15], data[16], data[17] }).ToString();
            BaseMsg.Gmt = ToDateTime(data, 18);
            BaseMsg.CameraNo = data[22];
            BaseMsg.AlarmType = data[23];
            AlarmReason = data[24];

            SyteTix.AlarmEquipmentInfo sender;
            // An unregistered MAC leaves sender null. Parsing continues, and equipmentId falls
            // back to 0.
            equipmentInfoTable.TryGetValue(SenderInfo.MacAddress, out sender);
            int equipmentId = (sender == null) ? 0 : sender.EquipmentId;

            ExtMsg = new ExtMessage();
            // Size counts the category and message ID bytes plus the text, so a nonzero size below
            // 2 is rejected and the text length is Size - 2. For example, Size 10 needs at least
            // 45 bytes and yields 8 text bytes starting at offset 37.
            ExtMsg.Size = (int)ReadUInt(data, 33, 2);
            if (ExtMsg.Size > 0)
            {
                if (ExtMsg.Size < 2 || data.Length < HEADER_SIZE + ExtMsg.Size)
                {
                    throw new InvalidReceivedDataException("EXTSIZE:" + ExtMsg.Size, InvalidReceivedDataReason.BadFormat, equipmentId, 0);
                }
                ExtMsg.Category = data[35];
                ExtMsg.MsgId = data[36];
                // Trailing NUL padding is stripped from the fixed-length text field.
                ExtMsg.MsgData = Encoding.ASCII.GetString(data, 37, ExtMsg.Size - 2).TrimEnd('\0');
                // Category and message ID are checked against AlarmCategoryManager. The message ID
                // check treats a null message text as an unknown ID.
                if (!AlarmCategoryManager.Instance.ContainsCategory(ExtMsg.Category))
                {
                    throw new InvalidReceivedDataException("CATEGORY:" + ExtMsg.Category, InvalidReceivedDataReason.BadCategory, equipmentId, 0);
                }
                if (AlarmCategoryManager.Instance.GetMessageText(ExtMsg.Category, ExtMsg.MsgId) == null)
                {
                    throw new InvalidReceivedDataException("MSGID:" + ExtMsg.MsgId, InvalidReceivedDataReason.BadMessageId, equipmentId, 0);
                }
                // Category and MsgId stay 0 when there is no extension, which also keeps the
                // terminal-count limit below from applying.
                Category = ExtMsg.Category;
                MsgId = ExtMsg.MsgId;
            }

            // ビットnがチャンネル(端子)n+1、端子アラームは送信元機器の端子数まで
            ulong bits = ReadUInt(data, 25, 8);
            // By default all 64 mask bits are examined.
            int count = 64;
            // For category 2 with message 1 and a known sender, only bits below the device's
            // terminal count are used. For example, with 4 terminals and mask 0x31 (bits 0, 4 and
            // 5), only channel 1 is kept.
            if (Category == 0x02 && MsgId == 0x01 && sender != null)
            {
                count = Math.Min(count, sender.GetTerminalCount());
            }
            Channels = new List<short>();
            for (int i = 0; i < count; i++)
            {
                if ((bits & (1UL << i)) != 0)
                {
                    Channels.Add((short)(i + 1));
                }
            }
            // An all-zero mask falls back to the sender's camera number as the only channel. A
            // nonzero mask whose bits all lie at or above the terminal count leaves Channels
            // empty.
            if (bits == 0)
            {
                Channels.Add((short)SenderInfo.CameraNo);
            }
        }

        /// <summary>
        /// Accumulates bytes most significant first, so 0x01 0x2C gives 0x012C = 300. A length of
        /// up to 8 still fits in a ulong.
        /// </summary>
        private static ulong ReadUInt(byte[] data, int offset, int length)
        {
            ulong value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        private static DateTime ToDateTime(byte[] data, int offset)
        {
            // Reads four bytes as seconds since the Unix epoch and returns a UTC-kind DateTime.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ReadUInt(data, offset, 4));
        }
    }
}
