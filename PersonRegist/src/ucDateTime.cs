/*
 * A user control that pairs a DatePicker with an HH:mm text box, starting at tomorrow 00:00.
 * GetDateTime combines the two into one local DateTime.
 */
namespace PersonRegist
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;

    /// <summary>
    /// 日付と時刻(HH:mm)の入力
    /// </summary>
    public class ucDateTime : UserControl
    {
        private DatePicker datePicker = new DatePicker();
        private TextBox timeTB = new TextBox();

        /// <summary>
        /// コンストラクタ(初期値は翌日 00:00)
        /// </summary>
        public ucDateTime()
        {
            datePicker.SelectedDate = DateTime.Today.AddDays(1);
            timeTB.Text = "00:00";
            timeTB.Width = 50;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(datePicker);
            panel.Children.Add(timeTB);
            Content = panel;
        }

        /// <summary>
        /// 入力された日時を取得する
        /// </summary>
        /// <returns>日時(現地時刻)</returns>
        public DateTime GetDateTime()
        {
            // No selected date falls back to today. Text "09:30" adds 9 h 30 min, a bare "7"
            // parses as seven days, and unparsable text throws FormatException.
            return datePicker.SelectedDate.GetValueOrDefault(DateTime.Today).Date + TimeSpan.Parse(timeTB.Text, CultureInfo.InvariantCulture);
        }
    }
}
