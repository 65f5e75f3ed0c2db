/*
 * Listens for IPv4 TCP connections on every local address, keeping one accept pending at a time
 * and wrapping each accepted socket in an AsyncSocketClient. Start, Stop and each accept
 * completion share one lock. This lets a completion from a listener that Stop replaced be
 * recognized and ignored. A counter shared with the clients' close callbacks enforces MaxClient.
 * CompleteAccept fires before the client's first read, so handlers can subscribe before any data
 * arrives.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// 全アドレスで TCP 接続を受け付けるサーバーです。
    /// </summary>
    public class SocketServerComponent : IDisposable
    {
        private readonly object _sync = new object();
        private Socket _listener;
        /// <summary>
        /// The live client count, changed only through Interlocked because accept and close
        /// callbacks run on different threads.
        /// </summary>
        private int _clientCount;

        /// <summary>待ち受けポート</summary>
        public int ListenPort { get; set; }

        /// <summary>同時接続数の上限</summary>
        public int MaxClient { get; set; }

        /// <summary>1 回に受信する最大バイト数</summary>
        public int DefaultMaxReceiveBytes { get; set; }

        /// <summary>待ち受け開始の失敗 (待ち受け中は null)</summary>
        public Exception ListenError { get; private set; }

        /// <summary>クライアントを受け付けたときに発生します。</summary>
        public event EventHandler<CompleteAcceptEventArgs> CompleteAccept;

        /// <summary>待ち受けを開始します。失敗は ListenError に入ります。</summary>
        public void Start()
        {
            lock (_sync)
            {
                // Calling Start again while already listening does nothing.
                if (_listener != null)
                {
                    return;
                }
                Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    listener.Bind(new IPEndPoint(IPAddress.Any, ListenPort));
                    // MaxClient also serves as the backlog of pending connections.
                    listener.Listen(MaxClient);
                    // The field is set before BeginAccept so that an immediate completion matches
                    // _listener. That completion waits on the lock until Start returns.
                    _listener = listener;
                    listener.BeginAccept(OnAccept, listener);
                    ListenError = null;
                }
                catch (Exception ex)
                {
                    _listener = null;
                    listener.Close();
                    ListenError = ex;
                }
            }
        }

        /// <summary>待ち受けを終了し、ポートを解放します。</summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (_listener != null)
                {
                    // Closing the listener ends the pending accept with an exception, which
                    // OnAccept discards because _listener no longer matches. Clients already
                    // accepted stay open.
                    _listener.Close();
                    _listener = null;
                }
            }
        }

        /// <summary>待ち受けを終了します。</summary>
        public void Dispose()
        {
            Stop();
        }

        private void OnAccept(IAsyncResult ar)
        {
            // The listener comes from AsyncState rather than _listener, so it can be compared with
            // the current listener.
            Socket listener = (Socket)ar.AsyncState;
            Socket socket = null;
            Exception error = null;
            try
            {
                socket = listener.EndAccept(ar);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            lock (_sync)
            {
                // Stop 中に閉じた待ち受けの終了は誤りではない
                if (listener != _listener)
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    return;
                }
                // The next accept is posted under the lock before this connection is handled, so a
                // slow handler does not hold up new connections.
                listener.BeginAccept(OnAccept, listener);
            }
            // An EndAccept failure on the live listener is logged, and the next accept is already
            // pending.
            if (error != null)
            {
                APLog.Print("SocketServerComponent", APLog.LogLevel.Error, error.ToString());
                return;
            }
            // Increments first and undoes the change if over the limit. With MaxClient 2 and two
            // clients connected, a third sees 3, decrements back to 2 and is closed.
            if (Interlocked.Increment(ref _clientCount) > MaxClient)
            {
                Interlocked.Decrement(ref _clientCount);
                socket.Close();
                return;
            }
            AsyncSocketClient client;
            try
            {
                // The callback decrements the count when the client later closes, balancing the
                // increment above.
                client = new AsyncSocketClient(socket, DefaultMaxReceiveBytes, () => Interlocked.Decrement(ref _clientCount));
            }
            catch (Exception ex)
            {
                // If the wrapper cannot be built, for example because RemoteEndPoint fails, the
                // slot and socket are released here, since no close callback exists yet.
                Interlocked.Decrement(ref _clientCount);
                socket.Close();
                APLog.Print("SocketServerComponent", APLog.LogLevel.Error, ex.ToString());
                return;
            }
            // Raised before BeginReceive so subscribers are attached before any data can arrive.
            AsyncSocketClient.Invoke(() => { EventHandler<CompleteAcceptEventArgs> h = CompleteAccept; if (h != null) h(this, new CompleteAcceptEventArgs(client)); });
            client.BeginReceive();
        }
    }
}
