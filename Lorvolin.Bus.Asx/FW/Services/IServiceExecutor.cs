using System;

namespace Lorvolin.Bus.Asx.FW.Services
{
    /// <summary>
    /// サービスとして実行される処理のインタフェースです。
    /// </summary>
    public interface IServiceExecutor : IDisposable
    {
        /// <summary>初期化します。</summary>
        void Initialize(string[] executeArgs);

        /// <summary>処理を実行します (Stop まで戻りません)。</summary>
        void Execute();

        /// <summary>処理の終了を依頼します。</summary>
        void Stop();

        /// <summary>処理が終了したかを返します。</summary>
        bool IsEnd();

        /// <summary>稼働中に再初期化します。</summary>
        void InitializeWhileStarting();

        /// <summary>インスタンス名</summary>
        string Name { get; }
    }
}
