namespace PersonRegist
{
    using System.Windows;

    /// <summary>
    /// ダイアログ
    /// </summary>
    public class UCDialog : Window
    {
    }
}
