/*
 * Poses as a recorder: each Recorder helper adds equipment whose port is a free loopback port,
 * rereads, accepts the connection the service then opens, writes event lines to it and polls the
 * log tables for that equipment's camera. The licence tests call the service's licence object over
 * IPC to write, read and delete values under a test registry path. A Recorder must be disposed so
 * its rows are deleted and the service rereads again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.RemoteObjects;
using Lorvolin.Bus.Asx.Logic.LicenceRemoteObject;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Recorder monitoring (ASR500 equipment opened through the event API, a local TCP peer as the recorder)
    /// and the licence object over IPC. EquipmentId 50+, CameraId 500+.
    /// </summary>
    [Collection("Service")]
    public class RecorderAndLicenceTests
    {
        private const string RegistryPath = @"SOFTWARE\Lorvolin\Tests";

        private readonly ServiceFixture _service;

        public RecorderAndLicenceTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void RecorderAlarmIsLoggedAndNotified()
        {
            // Equipment 50 with camera 500; disposal removes both rows.
            using (Recorder recorder = new Recorder(_service, 50))
            {
                Assert.True(Licence().IsUseASR500());
                recorder.Send("1010 1 0");
                // Count matches this equipment and camera only, and exactly one row must appear.
                Assert.True(ServiceFixture.WaitFor(() => recorder.Count("T_ALARM_LOG", "MOTION ALARM 1") == 1));
                Assert.Contains("message=MOTION ALARM 1", recorder.Notification("NotifyAlarm"));
            }
        }

        [Fact]
        public void RecorderEventsLogOnlyTheirCases()
        {
            using (Recorder recorder = new Recorder(_service, 51))
            {
                // Two event lines in one write; Send appends the final newline.
                recorder.Send("1003 1 0\n1014 1 0");
                Assert.True(ServiceFixture.WaitFor(() => recorder.Count("T_HARDWARE_ERROR_LOG", "MAIN THERMAL ERROR") == 1));
                Assert.Contains("message=MAIN THERMAL ERROR", recorder.Notification("NotifyHardwareError"));
                // The "%" pattern matches any message, so exactly one hardware row means the other
                // line logged nothing.
                Assert.Equal(1L, recorder.Count("T_HARDWARE_ERROR_LOG", "%"));
                Assert.Equal(0L, recorder.Count("T_ALARM_LOG", "%"));
            }
        }

        [Fact]
        public void RecorderConnectionErrorRecoverAndReopen()
        {
            using (Recorder recorder = new Recorder(_service, 52))
            {
                recorder.Send("1007 0 0");
                // The same event with status 0 and then 1 must give an error row and then a
                // recover row.
                Assert.True(ServiceFixture.WaitFor(() => recorder.Count("T_HARDWARE_ERROR_LOG", "CAM 1 COMMUNICATION ERROR") == 1));
                recorder.Send("1007 1 0");
                Assert.True(ServiceFixture.WaitFor(() => recorder.Count("T_HARDWARE_ERROR_LOG", "CAM 1 COMMUNICATION RECOVER") == 1));

                recorder.Close();
                // After the recorder goes away the service must reconnect by itself; Listen waits
                // up to ten seconds for it.
                Thread.Sleep(1500);
                recorder.Listen();
                recorder.Send("1014 1 0");
                // Only a row from the new connection proves the reopen worked.
                Assert.True(ServiceFixture.WaitFor(() => recorder.Count("T_HARDWARE_ERROR_LOG", "MAIN THERMAL ERROR") == 1));
            }
        }

        [Fact]
        public void LicenceValueIsWrittenReadAndDeleted()
        {
            LicenceRemoteObject licence = Licence();
            string read = null;
            // An empty key stores the value as plain text.
            Assert.True(licence.LicenceReg(RegistryPath, "Plain", "value 1", "", false));
            Assert.True(licence.LicenceRead(RegistryPath, "Plain", "", ref read, false));
            Assert.Equal("value 1", read);
            Assert.True(licence.LicenceDelete(RegistryPath, "Plain", "", ref read, false));
            // After deletion a read returns false.
            Assert.False(licence.LicenceRead(RegistryPath, "Plain", "", ref read, false));
            Assert.True(licence.GetTotalMemory() > 0);
        }

        [Fact]
        public void LicenceValueWithKeyIsStoredEncrypted()
        {
            LicenceRemoteObject licence = Licence();
            string stored = null, read = null;
            // With a key, the stored form differs from the value.
            Assert.True(licence.LicenceReg(RegistryPath, "Encrypted", "value 2", "key", false));
            // Read without the key returns the stored form, which the later assertion compares
            // with the plain value.
            Assert.True(licence.LicenceRead(RegistryPath, "Encrypted", "", ref stored, false));
            Assert.True(licence.LicenceRead(RegistryPath, "Encrypted", "key", ref read, false));
            // Deleting before the asserts removes the value even when one fails.
            licence.LicenceDelete(RegistryPath, "Encrypted", "", ref read, false);
            Assert.NotEqual("value 2", stored);
            Assert.Equal("value 2", read);
        }

        [Fact]
        public void LicenceCheckLeavesNoOption()
        {
            _service.Reread();
            Assert.Empty(ConstantManager.OptionList);
        }

        /// <summary>
        /// The service's licence object. Mono: beside the service's IPC server channel a client needs a named
        /// channel (else "Channel unix already registered"); the program's configuration registers it.
        /// </summary>
        private static LicenceRemoteObject Licence()
        {
            // Registers the client channel before the proxy is made (see the summary).
            RemoteObjectManager.Instance.CheckRemoteObjectClient("MainAPRemoteObject");
            // A proxy to the object the service publishes at this IPC URL.
            return (LicenceRemoteObject)Activator.GetObject(typeof(LicenceRemoteObject), "ipc://licenceReg/message");
        }

        /// <summary>
        /// ASR500 equipment (UTC, camera on channel 1) whose recorder is a listener on a free local port;
        /// made once the service has opened its connection. Dispose removes the equipment.
        /// </summary>
        private sealed class Recorder : IDisposable
        {
            private readonly ServiceFixture _service;
            private readonly int _equipmentId;
            private readonly int _port;
            private TcpListener _listener;
            private TcpClient _client;

            public Recorder(ServiceFixture service, int equipmentId)
            {
                _service = service;
                _equipmentId = equipmentId;
                // Port 0 lets the system choose a free port; the listener is stopped at once so
                // the service can be pointed at that port.
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                _port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                // With two-digit ids the MAC reads 00-80-45-00-00-50 for equipment 50.
                Database.Execute("INSERT INTO T_EQUIPMENT (EquipmentId, CatalogName, EquipmentType, IPAddress, MacAddress, HttpPortNo, TimeZone, FourStreamMode) VALUES (@p0, 'ASR500', 1, '127.0.0.1', @p1, @p2, 34, 0)",
                    equipmentId, "00-80-45-00-00-" + equipmentId, _port);
                // Camera id is equipmentId * 10, which Count and Notification also use.
                Database.Execute("INSERT INTO T_CAMERA (CameraId, EquipmentId, ChannelId, EncChannelId, IPAddress) VALUES (@p0, @p1, 1, 0, '127.0.0.1')", equipmentId * 10, equipmentId);
                _service.ClearNotifications();
                _service.Reread();
                // listening only now, the connection taken is the one this reread opens, not one an earlier reread opened
                Listen();
            }

            public void Send(string lines)
            {
                byte[] data = Encoding.ASCII.GetBytes(lines + "\n");
                // Needs the client accepted in Listen; Close disposes it, and Listen replaces it.
                _client.GetStream().Write(data, 0, data.Length);
            }

            /// <summary>Rows of this equipment and its camera in <paramref name="table"/> whose message is like <paramref name="message"/>.</summary>
            public long Count(string table, string message)
            {
                // LIKE lets callers pass "%" to count every message.
                return (long)Database.Scalar("SELECT COUNT(*) FROM " + table + " WHERE EquipmentId = @p0 AND CameraId = @p1 AND Message LIKE @p2",
                    _equipmentId, _equipmentId * 10, message);
            }

            /// <summary>The next MainAP line of <paramref name="kind"/> for this equipment, or null.</summary>
            public string Notification(string kind)
            {
                // Lines for other equipment or kinds are read and dropped; a five-second gap
                // returns null.
                for (string line = _service.NextNotification(); line != null; line = _service.NextNotification())
                {
                    // The kind must start the line, and both the equipment and camera ids must
                    // match.
                    if (line.StartsWith(kind) && line.Contains(" equipmentId=" + _equipmentId + " cameraId=" + (_equipmentId * 10) + " "))
                    {
                        return line;
                    }
                }
                return null;
            }

            /// <summary>The recorder goes away: its connection and listener close.</summary>
            public void Close()
            {
                _client.Close();
                _listener.Stop();
            }

            /// <summary>The recorder listens (again) on its port; returns once the service has connected.</summary>
            public void Listen()
            {
                _listener = new TcpListener(IPAddress.Loopback, _port);
                // ReuseAddress lets the same port be bound again right after Close while the old
                // socket may still linger.
                _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _listener.Start();
                Task<TcpClient> accept = _listener.AcceptTcpClientAsync();
                // Fails if the service does not connect within ten seconds.
                Assert.True(accept.Wait(10000), "the service does not connect to the recorder");
                _client = accept.Result;
            }

            public void Dispose()
            {
                // Frees the port first, then removes the rows and rereads so later tests see no
                // recorder.
                Close();
                Database.Execute("DELETE FROM T_CAMERA WHERE EquipmentId = @p0", _equipmentId);
                Database.Execute("DELETE FROM T_EQUIPMENT WHERE EquipmentId = @p0", _equipmentId);
                _service.Reread();
            }
        }
    }
}
