namespace Lorvolin.Bus.Asx.Logic.AsServices
{
    /// <summary>
    /// 受信したアラームデータを処理する
    /// </summary>
    public interface IAlarmProcessor
    {
        /// <summary>このプロセッサで処理できるか</summary>
        bool CanProcess(ReceivedDataInfo rdi);

        /// <summary>ログ書き込みとMainAPへの通知を行う</summary>
        void Process(ReceivedDataInfo rdi, bool isAllSame);
    }
}
