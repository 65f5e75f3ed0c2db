/*
 * Event data for an accepted connection. It carries the new client, so a handler can subscribe to
 * its receive and close events before the first read is posted.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// クライアント接続受付完了イベントのデータ
    /// </summary>
    public class CompleteAcceptEventArgs : EventArgs
    {
        /// <summary>作成します。</summary>
        public CompleteAcceptEventArgs(AsyncSocketClient socketClient)
        {
            SocketClient = socketClient;
        }

        /// <summary>接続したクライアント</summary>
        public AsyncSocketClient SocketClient { get; private set; }
    }
}
