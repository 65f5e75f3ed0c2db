namespace PersonRegist
{
    using System.Windows;

    /// <summary>
    /// 日時入力を持つウィンドウの基底
    /// </summary>
    public class ucDateTimeContainWindow : Window
    {
        /// <summary>操作結果(1:登録した、0:登録せずに閉じた)</summary>
        public int resOpe;
    }
}
