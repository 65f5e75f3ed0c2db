/*
 * Wraps a slider used to pick a similarity value, keeping the slider position, a formatted text
 * copy held in a dependency property, and two notification events in step. The ▲ and ▼ buttons
 * move the slider by SliderStepCount within SliderMinValue and SliderMaxValue. A click on the
 * value text rereads that text, reformats it and raises SimilarityChanged. Setting
 * SliderCurrentValue moves the slider and refreshes the text together, and each write of the text
 * also raises PropertyChanged.
 */
namespace PersonRegist {
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// UCSliderbar.xaml の相互作用ロジック
	/// </summary>
	public partial class UCSliderbar : UserControl, INotifyPropertyChanged {
		/// <summary>
		/// ステップ増減時の値
		/// </summary>
		double SliderStepCountProperty = SLIDER_DEFAULT_STEP;
		/// <summary>
		/// スライダー最大値
		/// </summary>
		double SliderMaxValueProperty = SLIDER_DEFAULT_MAX;
		/// <summary>
		/// スライダー最小値
		/// </summary>
		double SliderMinValueProperty = SLIDER_DEFAULT_MIN;
		/// <summary>
		/// ステップ増減時の値
		/// </summary>
		public double SliderStepCount {
			// Only the ▲ and ▼ handlers read this step and the two bounds below; setting them here
			// does not change the range of SimilaritySlider itself.
			get { return SliderStepCountProperty; }
			set { SliderStepCountProperty = value; }
		}
		/// <summary>
		/// スライダー最大値
		/// </summary>
		public double SliderMaxValue {
			get { return SliderMaxValueProperty; }
			set { SliderMaxValueProperty = value; }
		}
		/// <summary>
		/// スライダー最小値
		/// </summary>
		public double SliderMinValue {
			get { return SliderMinValueProperty; }
			set { SliderMinValueProperty = value; }
		}
		/// <summary>
		/// 現在値
		/// </summary>
		public double SliderCurrentValue {
			// Reads the live slider position. The setter writes both the slider and the text so
			// they match afterwards; for example, 0.7 moves the slider and passes "0.7" to
			// SliderSimilarity for formatting.
			get { return SimilaritySlider.Value; }
			set {
				SimilaritySlider.Value = value;
				SliderSimilarity = value.ToString();
			}
		}
		/// <summary>
		/// ラベル1
		/// </summary>
		public string Label1Text {
			get { return (string)label1.Content; }
			set { label1.Content = value; }
		}
		/// <summary>
		/// ダイアログからの値設定発火。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// 発火方法
		/// </summary>
		/// <param name="propertyName">プロパティ名</param>
		protected void FirePropertyChanged(string propertyName) {
			// With no subscribers the event field is null, and this check keeps the call from
			// throwing.
			if (PropertyChanged != null) {
				// プロパティが変化したことをイベント通知する
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public delegate void MySelectedSimilarityChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e);
		/// <summary>クエリ詳細からの値設定発火。</summary>
		public event MySelectedSimilarityChangedHandler SimilarityChanged;
		/// <summary>
		/// 発火方法
		/// </summary>
		/// <param name="e"></param>
		protected void SimilarityChangeThrow(RoutedPropertyChangedEventArgs<object> e) {
			// Any exception thrown by a subscriber is rewrapped as FaceMatchingException, so
			// callers see one exception type; the click handler below catches it.
			try {
				if (SimilarityChanged != null) {
					SimilarityChanged(this, e);
				}
			} catch (System.Exception exp) {
				throw new FaceMatchingException(exp);
			}
		}
		/// <summary>
		/// Holds the displayed similarity text. Its default of "0.00" lasts only until the
		/// constructor replaces it.
		/// </summary>
		public static readonly DependencyProperty SliderSimilarityProperty =
			DependencyProperty.Register("SliderSimilarity", typeof(string), typeof(UCSliderbar), new UIPropertyMetadata("0.00"));
		/// <summary>
		/// 類似度を取得・設定
		/// </summary>
		public string SliderSimilarity {
			get { return (string)GetValue(SliderSimilarityProperty); }
			set {
				// The input goes through CommonUtil.GetSimilarityString before it is stored.
				// Listeners are then notified under the name Similarity, not SliderSimilarity, so
				// they must match that name.
				SetValue(SliderSimilarityProperty, CommonUtil.GetSimilarityString(value));
				FirePropertyChanged("Similarity");
			}
		}


		/// <summary>スライダーデフォルトステップ</summary>
		public const double SLIDER_DEFAULT_STEP = 0.01;
		/// <summary>スライダーデフォルト最大値</summary>
		public const double SLIDER_DEFAULT_MAX = 1.0;
		/// <summary>スライダーデフォルト最小値</summary>
		public const double SLIDER_DEFAULT_MIN = 0.0;
		/// <summary>スライダーデフォルト開始値</summary>
		public const double SLIDER_DEFAULT_START = 0.58;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UCSliderbar() {
			InitializeComponent();
			// The slider and the text are set separately, because assigning the slider alone does
			// not touch the text property.
			SimilaritySlider.Value = SLIDER_DEFAULT_START;
			SliderSimilarity = SLIDER_DEFAULT_START.ToString();
		}

		/// <summary>
		///  ▲ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SimularityText_ValueUp(object sender, RoutedEventArgs e) {
			try {
				// The bound is checked against the value before stepping. For example, at 0.58
				// with the default step of 0.01, the slider moves to 0.59.
				if (SimilaritySlider.Value < this.SliderMaxValueProperty) {
					SimilaritySlider.Value = SimilaritySlider.Value + this.SliderStepCountProperty;
				}
			} catch (System.Exception exp) {
				// Errors go to the shared post-processing, and the routed event is marked handled
				// so it stops bubbling.
				ExceptionAfterProc.AfterProc(exp);
				e.Handled = true;
			}
		}
		/// <summary>
		///  ▼ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SimularityText_ValueDown(object sender, RoutedEventArgs e) {
			try {
				// This mirrors the ▲ case: with the default step, 0.58 becomes 0.57, and nothing
				// moves once the value is at or below the minimum.
				if (SimilaritySlider.Value > this.SliderMinValueProperty) {
					SimilaritySlider.Value = SimilaritySlider.Value - this.SliderStepCountProperty;
				}
			} catch (System.Exception exp) {
				ExceptionAfterProc.AfterProc(exp);
				e.Handled = true;
			}
		}
		/// <summary>
		///  類似度変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SimularityText_ValueChanged(object sender, MouseButtonEventArgs e) {
			try {
				// Rereads the label content and stores it reformatted, then raises
				// SimilarityChanged with the sender as both the old and new value. Subscribers
				// must therefore read the control itself to get the value.
				SliderSimilarity = SimularityText.Content.ToString();
				SimilarityChangeThrow(new RoutedPropertyChangedEventArgs<object>(sender, sender));
			} catch (System.Exception exp) {
				ExceptionAfterProc.AfterProc(exp);
				e.Handled = true;
			}
		}
	}
}
