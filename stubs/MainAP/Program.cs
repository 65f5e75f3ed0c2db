// Stand-in of the main application: hosts MainAPRemoteObject on ipc://MainAP/MainAPRemoteObject until standard input ends.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Lorvolin.Bus.Asx.Gui.MainAPRemote
{
    internal static class Program
    {
        private static void Main()
        {
            // Mono: 登録は false で、同じ URI に RegisterWellKnownServiceType はしない
            IpcServerChannel channel = new IpcServerChannel("MainAP");
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new MainAPRemoteObject(), "MainAPRemoteObject");
            Console.WriteLine("MainAP ready: ipc://MainAP/MainAPRemoteObject");
            while (Console.ReadLine() != null)
            {
            }
            ChannelServices.UnregisterChannel(channel);
        }
    }
}
