/*
 * Sends hand-built binary alarm messages to the running service, one TCP connection each, then
 * polls the database until the expected row appears and reads the notification lines the helper
 * process prints. Equipment and camera rows are inserted straight into the database and followed
 * by a reread through the service's standard input, so a test must add its equipment before it
 * sends. All tests share one service, so tests that change the listening port or the XML tables
 * put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Alarms received over TCP by the running service: alarm log rows, system error keys and MainAP's lines.
    /// Equipment N has the MAC 00-80-45-00-00-0N and cameras N*10+channel; equipment 9 is never registered.
    /// </summary>
    [Collection("Service")]
    public class AlarmReceptionTests
    {
        private readonly ServiceFixture _service;

        public AlarmReceptionTests(ServiceFixture service)
        {
            _service = service;
            // Drains the shared queue so lines left by earlier tests are not read as this test's
            // notifications.
            _service.ClearNotifications();
        }

        /// <summary>Registers a camera equipment with a camera per channel, then a line of input rereads it.</summary>
        private void AddEquipment(int id, long? terminal1, params int[] channels)
        {
            // The MAC is the fixed prefix plus the id, so only single-digit ids give six groups;
            // id 2 gives 00-80-45-00-00-02, which matches the bytes Message writes. A null
            // terminal1 is stored as NULL.
            Database.Execute("INSERT INTO T_EQUIPMENT (EquipmentId, CatalogName, EquipmentType, IPAddress, MacAddress, HttpPortNo, TimeZone, FourStreamMode, Terminal1Camera164)" +
                " VALUES (@p0, 'CAM', 0, '10.0.0.1', @p1, 80, 540, 0, @p2)", id, "00-80-45-00-00-0" + id, terminal1);
            foreach (int channel in channels)
            {
                // Camera ids follow id * 10 + channel, so equipment 2 on channel 2 is camera 22.
                Database.Execute("INSERT INTO T_CAMERA (CameraId, EquipmentId, ChannelId, EncChannelId, IPAddress) VALUES (@p0, @p1, @p2, 0, '10.0.0.1')", id * 10 + channel, id, channel);
            }
            // Without the reread the service would not see the new rows, and messages from this
            // equipment would be rejected as unmatched.
            _service.Reread();
        }

        /// <summary>An alarm message in the format the README gives; category &lt; 0: no extension.</summary>
        private static byte[] Message(int equipment, int kind, ulong channels, int category = -1, int msgId = 0, string text = "", int cameraNo = 1)
        {
            // Whole seconds since the Unix epoch; only the low 32 bits are written, as four
            // big-endian bytes.
            ulong now = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            // The first six bytes repeat the MAC that AddEquipment stores; the seventh is the
            // camera number.
            List<byte> m = new List<byte> { 0x00, 0x80, 0x45, 0x00, 0x00, (byte)equipment, (byte)cameraNo };
            m.AddRange(BigEndian(now, 4));
            m.AddRange(BigEndian(540, 2));
            m.Add(0);
            m.AddRange(IPAddress.Parse("10.0.0." + equipment).GetAddressBytes());
            m.AddRange(BigEndian(now, 4));
            // Kind goes into the top three bits of the middle byte: kind 1 gives 0x20 and kind 4
            // gives 0x80.
            m.AddRange(new byte[] { 0, (byte)(kind << 5), 0 });
            // Eight-byte channel bitmask: 1 is bit 0 (channel 1), and 3 is bits 0 and 1 (channels
            // 1 and 2).
            m.AddRange(BigEndian(channels, 8));
            // The extension length counts the category and message-id bytes plus the text, so
            // "GATE 1" gives 8; it is 0 when there is no extension.
            m.AddRange(BigEndian(category < 0 ? 0 : (ulong)text.Length + 2, 2));
            if (category >= 0)
            {
                m.Add((byte)category);
                m.Add((byte)msgId);
                m.AddRange(Encoding.ASCII.GetBytes(text));
            }
            // Without an extension the message is 7+4+2+1+4+4+3+8+2 = 35 bytes, so the 34 zero
            // bytes in the rejection test are one byte short.
            return m.ToArray();
        }

        /// <summary>
        /// Yields the most significant byte first; each shift and cast keeps one byte, so 540
        /// (0x21C) gives 0x02, 0x1C.
        /// </summary>
        private static IEnumerable<byte> BigEndian(ulong value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                yield return (byte)(value >> (8 * i));
            }
        }

        private static long Count(string tableAndWhere, params object[] values)
        {
            // The table and WHERE clause are concatenated as given, and the values are bound as
            // @p0, @p1, and so on.
            return (long)Database.Scalar("SELECT COUNT(*) FROM " + tableAndWhere, values);
        }

        private static long LastErrorId()
        {
            // IFNULL gives 0 on an empty table, so a later "> @p0" filter counts every row.
            return (long)Database.Scalar("SELECT IFNULL(MAX(SystemErrorLogId), 0) FROM T_SYSTEM_ERROR_LOG");
        }

        private static void AssertRow(string tableAndWhere, params object[] values)
        {
            // Exactly one row must appear within ten seconds, so a duplicate fails as well; the
            // query text is the failure message.
            Assert.True(ServiceFixture.WaitFor(() => Count(tableAndWhere, values) == 1), tableAndWhere);
        }

        /// <summary>The next MainAP line for the equipment (lines of other senders on the shared IPC socket are skipped).</summary>
        private void AssertNotification(int equipmentId, params string[] parts)
        {
            string line;
            do
            {
                line = _service.NextNotification();
                Assert.NotNull(line);
            }
            while (!line.Contains(" equipmentId=" + equipmentId + " "));
            foreach (string part in parts)
            {
                // The parts are checked only against the first line for the equipment, not against
                // any later one.
                Assert.Contains(part, line);
            }
        }

        [Fact]
        public void PlainAlarmIsLoggedAndNotified()
        {
            AddEquipment(1, null, 1);
            ServiceFixture.Send(Message(1, 1, 1));
            AssertRow("T_ALARM_LOG WHERE EquipmentId = 1 AND CameraId = 11 AND Message = 'ALARM'");
            AssertNotification(1, "NotifyAlarm", "cameraId=11 message=ALARM isWrite=True");
        }

        [Fact]
        public void ChannelsAndTerminalsMapToCameras()
        {
            // terminal 1 goes to camera number 2 (bit 1)
            AddEquipment(2, 2, 1, 2);
            // Mask 3 sets channels 1 and 2, so cameras 21 and 22 each get a row and a
            // notification.
            ServiceFixture.Send(Message(2, 1, 3));
            AssertRow("T_ALARM_LOG WHERE EquipmentId = 2 AND CameraId = 21");
            AssertRow("T_ALARM_LOG WHERE EquipmentId = 2 AND CameraId = 22");
            AssertNotification(2, "cameraId=21");
            AssertNotification(2, "cameraId=22");

            // This message carries only the channel-1 bit, but its row is expected on camera 22
            // with category 2 and the extension text.
            ServiceFixture.Send(Message(2, 1, 1, 2, 1, "GATE 1"));
            AssertRow("T_ALARM_LOG WHERE EquipmentId = 2 AND CameraId = 22 AND Message = 'GATE 1' AND Category = 2");
            // Two rows come from the first message and one from the second, so the second writes
            // nothing for camera 21.
            Assert.Equal(3, Count("T_ALARM_LOG WHERE EquipmentId = 2"));
        }

        [Fact]
        public void ProcessorIsChosenByAlarmKind()
        {
            AddEquipment(3, null, 1);
            // Kind 2 goes to the hardware error log and notifies NotifyHardwareError.
            ServiceFixture.Send(Message(3, 2, 1, 0, 0, "FAN STOPPED"));
            AssertRow("T_HARDWARE_ERROR_LOG WHERE EquipmentId = 3 AND CameraId = 31 AND Message = 'FAN STOPPED'");
            AssertNotification(3, "NotifyHardwareError", "cameraId=31 message=FAN STOPPED");

            ServiceFixture.Send(Message(3, 3, 1));
            // Kind 3 notifies with isWrite=False; the count at the end shows it adds no alarm log
            // row.
            AssertNotification(3, "NotifyAlarm", "cameraId=31", "isWrite=False");

            ServiceFixture.Send(Message(3, 4, 1));
            // Kind 4 is rejected with the bad-format key.
            AssertRow("T_SYSTEM_ERROR_LOG WHERE EquipmentId = 3 AND MessageKey = 'SYS_LOG_ALARMBADFORMAT'");
            Assert.Equal(0, Count("T_ALARM_LOG WHERE EquipmentId = 3"));
        }

        [Fact]
        public void NopAlarmsAreDroppedAndMaskedAlarmsNotShown()
        {
            AddEquipment(4, null, 1);
            try
            {
                WriteTable("nopalarm", "<alarm alarmtype=\"1\" ipaddress=\"10.0.0.4\" camerano=\"5\" />");
                // Matches category 0, message id 0 on camera number 6: the MASKED row is still
                // written.
                WriteTable("alarmpopupmasking", "<alarm category=\"0\" msgid=\"0\" ipaddress=\"10.0.0.4\" camerano=\"6\" />");
                _service.Reread();
                ServiceFixture.Send(Message(4, 1, 1, 0, 0, "DROPPED", 5));
                ServiceFixture.Send(Message(4, 1, 1, 0, 0, "MASKED", 6));
                AssertRow("T_ALARM_LOG WHERE EquipmentId = 4 AND Message = 'MASKED'");
                ServiceFixture.Send(Message(4, 1, 1, 0, 0, "SHOWN"));
                AssertRow("T_ALARM_LOG WHERE EquipmentId = 4 AND Message = 'SHOWN'");
                // The first equipment-4 line must be the SHOWN one, so neither DROPPED nor MASKED
                // produced a notification.
                AssertNotification(4, "message=SHOWN");
                // The two rows are MASKED and SHOWN; DROPPED wrote none.
                Assert.Equal(2, Count("T_ALARM_LOG WHERE EquipmentId = 4"));
            }
            finally
            {
                // Empty tables and a reread restore the behaviour the other tests expect.
                WriteTable("nopalarm", "");
                WriteTable("alarmpopupmasking", "");
                _service.Reread();
            }
        }

        private static void WriteTable(string name, string alarms)
        {
            // The file goes in the test's base directory; an empty alarms string gives a root
            // element with no children.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<" + name + ">\n" + (alarms == "" ? "" : "  " + alarms + "\n") + "</" + name + ">\n");
        }

        [Fact]
        public void RejectedMessagesAreLoggedWithTheirKey()
        {
            AddEquipment(5, null, 1);
            // Only error rows after this id count, so rows from earlier tests cannot satisfy the
            // checks.
            long last = LastErrorId();
            object[][] cases =
            {
                new object[] { Message(9, 1, 1), "SYS_LOG_ALARMNOMATCHEQUIPMENT", 0 },
                new object[] { new byte[34], "SYS_LOG_ALARMBADFORMAT", 0 },
                new object[] { Message(5, 1, 1, 7, 0), "SYS_LOG_ALARMBADCATEGORY", 5 },
                new object[] { Message(5, 1, 1, 0, 9), "SYS_LOG_ALARMBADMESSAGEID", 5 },
            };
            foreach (object[] c in cases)
            {
                ServiceFixture.Send((byte[])c[0]);
                // Unknown equipment 9 is logged with EquipmentId 0, while the bad category (7) and
                // bad message id (9) are logged against equipment 5.
                AssertRow("T_SYSTEM_ERROR_LOG WHERE SystemErrorLogId > @p0 AND MessageKey = @p1 AND EquipmentId = @p2", last, c[1], c[2]);
            }
            Assert.Equal(0, Count("T_ALARM_LOG WHERE EquipmentId = 5"));
        }

        [Fact]
        public void TakenPortIsLoggedAndListenedOnceFree()
        {
            const int port = ServiceFixture.AlarmPort + 10;
            // Holding the port first makes the service's start on it fail.
            TcpListener other = new TcpListener(IPAddress.Any, port);
            other.Start();
            long last = LastErrorId();
            try
            {
                Database.Execute("UPDATE T_SYSTEM_SETTING SET OriginalPortNo = @p0", port);
                _service.Reread();
                AssertRow("T_SYSTEM_ERROR_LOG WHERE SystemErrorLogId > @p0 AND MessageKey = 'SYS_LOG_ALARMSTARTFAILED'", last);
                other.Stop();
                // No reread follows the release, so the service itself must retry until it
                // listens.
                Assert.True(ServiceFixture.WaitFor(() => ServiceFixture.IsListening(port)));
            }
            finally
            {
                other.Stop();
                // The setting and listener are put back even if an assertion failed.
                Database.Execute("UPDATE T_SYSTEM_SETTING SET OriginalPortNo = @p0", ServiceFixture.AlarmPort);
                _service.Reread();
                Assert.True(ServiceFixture.WaitFor(() => ServiceFixture.IsListening(ServiceFixture.AlarmPort)));
            }
        }
    }
}
