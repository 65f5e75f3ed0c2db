/*
 * Logs an exception and tells the user about it: the log gets the full text with the stack trace,
 * while the message box, which has no owner, shows only the message.
 */
namespace PersonRegist
{
    using System;
    using System.Windows;

    /// <summary>
    /// 例外発生後の共通処理
    /// </summary>
    public static class ExceptionAfterProc
    {
        /// <summary>
        /// 例外をログに残し、メッセージを表示する
        /// </summary>
        /// <param name="ex">発生した例外</param>
        public static void AfterProc(Exception ex)
        {
            CommonUtil.Log("ExceptionAfterProc", CommonUtil.Level.Error, ex.ToString());
            MessageBox.Show(ex.Message, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
