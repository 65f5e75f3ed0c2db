/*
 * Runs the service's Execute loop on a worker thread. Meanwhile the main thread re-initializes the
 * service once for every line read from standard input. End of input stops the service, waits for
 * the worker to finish and then disposes the service.
 */
using System;
using System.Threading;

namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// アラームサービスの起動。標準入力の1行ごとに再初期化し、入力の終わりで停止する。
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (SyteTix service = new SyteTix("SyteTix"))
            {
                service.Initialize(args);
                Thread thread = new Thread(service.Execute);
                thread.Start();
                while (Console.In.ReadLine() != null)
                {
                    service.InitializeWhileStarting();
                }
                service.Stop();
                thread.Join();
            }
        }
    }
}
