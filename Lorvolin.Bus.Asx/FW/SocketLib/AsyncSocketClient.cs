/*
 * Wraps an accepted socket in a receive loop. Each completed read copies the bytes into
 * ReceiveData, raises CompleteReceive and then posts the next read. A zero-length read or a
 * receive error closes the socket, runs the owner's closed callback and raises SocketClosed with
 * the error, if any. Invoke catches and logs handler exceptions so they cannot end the loop.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// 受け付けたクライアントソケット。相手が閉じるまで非同期に受信します。
    /// </summary>
    public class AsyncSocketClient
    {
        private readonly Socket _socket;
        private readonly byte[] _buffer;
        private readonly Action _closed;

        internal AsyncSocketClient(Socket socket, int maxReceiveBytes, Action closed)
        {
            _socket = socket;
            // Sets the largest chunk one read can deliver, so a longer message arrives over
            // several CompleteReceive events.
            _buffer = new byte[maxReceiveBytes];
            _closed = closed;
            // Read once here because RemoteEndPoint cannot be read after the socket is closed.
            ClientIpAddress = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        /// <summary>利用者が自由に使えるデータ</summary>
        public object Tag { get; set; }

        /// <summary>直前に受信したデータ</summary>
        public byte[] ReceiveData { get; private set; }

        /// <summary>接続元の IP アドレス</summary>
        public string ClientIpAddress { get; private set; }

        /// <summary>データを受信したときに発生します。</summary>
        public event EventHandler CompleteReceive;

        /// <summary>ソケットが閉じたときに発生します (エラー時は Cancelled = true)。</summary>
        public event AsyncCompletedEventHandler SocketClosed;

        internal void BeginReceive()
        {
            try
            {
                _socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnReceive, null);
            }
            catch (Exception ex)
            {
                Close(ex);
            }
        }

        private void OnReceive(IAsyncResult ar)
        {
            int length;
            try
            {
                length = _socket.EndReceive(ar);
            }
            catch (Exception ex)
            {
                Close(ex);
                return;
            }
            // Zero bytes means the peer closed the connection, which is reported with a null
            // error.
            if (length == 0)
            {
                Close(null);
                return;
            }
            // A fresh array is made for each read, so ReceiveData keeps its contents when the next
            // read overwrites _buffer.
            byte[] data = new byte[length];
            Array.Copy(_buffer, data, length);
            ReceiveData = data;
            // The handler runs on the receive callback thread, and the next read is posted only
            // after it returns, so reads on one client never overlap.
            Invoke(() => { EventHandler h = CompleteReceive; if (h != null) h(this, EventArgs.Empty); });
            BeginReceive();
        }

        private void Close(Exception error)
        {
            _socket.Close();
            // Releases the server's client slot before SocketClosed is raised.
            _closed();
            // Cancelled is true only when an exception caused the close.
            Invoke(() => { AsyncCompletedEventHandler h = SocketClosed; if (h != null) h(this, new AsyncCompletedEventArgs(error, error != null, null)); });
        }

        /// <summary>イベントハンドラを実行し、例外は APLog に書きます。</summary>
        internal static void Invoke(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                APLog.Print("SocketLib", APLog.LogLevel.Error, ex.ToString());
            }
        }
    }
}
