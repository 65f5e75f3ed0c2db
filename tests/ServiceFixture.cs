using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Lorvolin.Bus.Asx.Logic.AsServices;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The alarm service as Program starts it (its standard input fed by the test), on a new AsDB.db
    /// whose system setting makes it listen on <see cref="AlarmPort"/>, with the stand-in MainAP
    /// started beside it. One per test run: the service's IPC channel can be opened once per process.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const int AlarmPort = 30101;

        private readonly LineFeed _input = new LineFeed();
        private readonly Thread _main;
        private readonly Process _mainAP;
        private readonly BlockingCollection<string> _notifications = new BlockingCollection<string>();

        public ServiceFixture()
        {
            File.Delete("AsDB.db");
            new RecoveryInfo();
            Database.Execute("INSERT INTO T_SYSTEM_SETTING (OriginalAlarmReceptionFlag, OriginalPortNo) VALUES (1, @p0)", AlarmPort);

            _mainAP = Process.Start(new ProcessStartInfo("mono", "MainAP.exe") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            _mainAP.OutputDataReceived += (sender, e) => { if (e.Data != null) _notifications.Add(e.Data); };
            _mainAP.BeginOutputReadLine();
            Assert.StartsWith("MainAP ready", NextNotification());

            Console.SetIn(_input);
            _main = new Thread(() => Program.Main(new string[0]));
            _main.Start();
            _input.WaitForRead();
            Assert.True(WaitFor(() => IsListening(AlarmPort)), "the service does not listen on " + AlarmPort);
        }

        /// <summary>A line of input: the service rereads the database. Returns once it is done.</summary>
        public void Reread()
        {
            _input.Send("");
            _input.WaitForRead();
        }

        /// <summary>The next line MainAP prints, or null when none comes within five seconds.</summary>
        public string NextNotification()
        {
            string line;
            return _notifications.TryTake(out line, 5000) ? line : null;
        }

        /// <summary>Drops the notifications not read yet.</summary>
        public void ClearNotifications()
        {
            string line;
            while (_notifications.TryTake(out line, 300))
            {
            }
        }

        /// <summary>Sends one alarm message as one TCP connection, as a camera or recorder does.</summary>
        public static void Send(byte[] message)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", AlarmPort))
            {
                client.GetStream().Write(message, 0, message.Length);
            }
        }

        /// <summary>True when a TCP connection to <paramref name="port"/> on this machine is accepted.</summary>
        public static bool IsListening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Polls <paramref name="condition"/> for up to ten seconds.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            _input.End();
            _main.Join();
            _mainAP.StandardInput.Close();
            _mainAP.WaitForExit(5000);
        }

        /// <summary>Standard input of the service, line by line as the test sends them.</summary>
        private sealed class LineFeed : TextReader
        {
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
            private readonly SemaphoreSlim _reading = new SemaphoreSlim(0);

            public void Send(string line) { _lines.Add(line); }

            public void End() { _lines.CompleteAdding(); }

            /// <summary>Waits until the program asks for its next line.</summary>
            public void WaitForRead() { _reading.Wait(); }

            public override string ReadLine()
            {
                _reading.Release();
                string line;
                return _lines.TryTake(out line, Timeout.Infinite) ? line : null;
            }
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
