/*
 * The dialog registers a face picture for a person in one of several registration modes. The
 * constructor stores the mode, the person and the matching list ID, clears the inputs, and
 * prepares the face slots. In the add modes the person's existing face goes first. In DISP_NEW the
 * given picture is loaded at once. Each picture load, from the constructor or the browse button,
 * reads the file and runs the face detector. On success it shows the picture with the eyes marked
 * and puts it in the slot after the registered faces. registFaces is the shared index into
 * registListImages and eye. s_flg tells whether a usable picture is loaded. The remaining helpers
 * check the server's count limits, write a temporary JPEG and format dates.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Imaging;
using CFaceDetect;
using FaceMatchingMain;
using Lib_CFaceDetect;
using Lib_SessionStateInfo;

namespace PersonRegist
{
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>登録種別</summary>
        private REGIST_CLASS screenClass;
        /// <summary>人物データ(resOpe = 1 で閉じたときは登録した人物)</summary>
        public PersonData personData;
        /// <summary>照合リストID</summary>
        private string matchingListId;
        /// <summary>新しく登録する顔のID</summary>
        public string newRtAlarmMatchingInfoId;
        /// <summary>登録できる顔画像を読み込んだか</summary>
        private bool s_flg;
        /// <summary>登録済みの顔の数</summary>
        private int registFaces;
        /// <summary>新しい顔を加えるか</summary>
        private bool isNewFaceAdd;
        /// <summary>代表顔の位置</summary>
        private int mainFaceIndex;
        /// <summary>顔ごとの登録ID(新しい顔はnull)</summary>
        private string[] rtAlarmMatchingInfoId = new string[2];
        /// <summary>顔ごとの目の位置</summary>
        private EyePosition[] eye = new EyePosition[2];
        /// <summary>顔ごとの画像(登録済みの顔、新しい顔の順)</summary>
        private System.Windows.Controls.Image[] registListImages;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="screenClass">登録種別</param>
        /// <param name="person">追加時は登録済みの人物、画面からの新規登録時は画面の顔(faceImagePath)、ファイルからの新規登録時はnull</param>
        /// <param name="listId">照合リストID</param>
        public UCRegistFaceImage(REGIST_CLASS screenClass, PersonData person, string listId)
        {
            // This must run first, because every following step uses controls declared in the XAML
            // (registImage0, ComboCategory, dialogTB and others).
            InitializeComponent();
            this.screenClass = screenClass;
            personData = person;
            matchingListId = listId;
            // Slot order matches the two-element arrays rtAlarmMatchingInfoId and eye: index 0
            // holds the first face and index 1 the face added after a registered one.
            registListImages = new System.Windows.Controls.Image[] { registImage0, registImage1 };
            ComboCategory.ItemsSource = CommonUtil.CategoryList.Values;
            // Both initializers run after personData, matchingListId and registListImages are set.
            // initializesStatus reads all three in the add modes.
            initializesValues();
            initializesStatus(screenClass);
            // The picture comes from the screen here, so browsing and dropping are turned off.
            // person must not be null in this mode, or reading faceImagePath throws
            // NullReferenceException.
            if (screenClass == REGIST_CLASS.DISP_NEW)
            {
                dialogButton.IsEnabled = false;
                dialogTB.AllowDrop = false;
                dialogTB.Text = person.faceImagePath;
                setRegistFaceImage(person.faceImagePath);
            }
        }

        /// <summary>
        /// 参照ボタン(顔写真ファイルの選択)
        /// </summary>
        private void dialogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "Image (*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp";
                if (dialog.ShowDialog(this) == true)
                {
                    dialogTB.Text = dialog.FileName;
                    // Clearing the flag first means a picture that fails detection leaves s_flg
                    // false, even if an earlier picture had succeeded.
                    s_flg = false;
                    setRegistFaceImage(dialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // setRegistFaceImage has no catch of its own, so file read and decode errors also
                // end here.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 顔写真を読み込んで顔を検出し、新しい顔として登録済みの顔の後ろに置く
        /// </summary>
        /// <param name="file">顔写真ファイル</param>
        private void setRegistFaceImage(string file)
        {
            // The bytes are read once and decoded twice: as a WPF BitmapImage for display and as a
            // GDI+ Bitmap for detection and drawing.
            byte[] data = File.ReadAllBytes(file);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image no longer depends on
            // the MemoryStream after this.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            System.Drawing.Bitmap bmp;
            // GDI+ needs the source stream for the lifetime of an Image made by FromStream.
            // Copying into a new Bitmap lets the source be disposed at once.
            using (System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(data)))
            {
                bmp = new System.Drawing.Bitmap(src);
            }
            System.Drawing.Point right, left;
            // On failure only the new bitmap is released. The preview, the slots and eye keep
            // their earlier contents.
            if (!FaceDetector.Detect(bmp, out right, out left))
            {
                bmp.Dispose();
                MessageBox.Show(this, Properties.Resources.STR_03_045, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // 検出した目の位置を印す
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                // Each circle is 10 by 10 and centred on the eye, so an eye at (90,120) gives a
                // rectangle starting at (85,115). The marks go onto bmp only, so they show in
                // picBox but not in previewImage or the slots.
                g.DrawEllipse(System.Drawing.Pens.Red, right.X - 5, right.Y - 5, 10, 10);
                g.DrawEllipse(System.Drawing.Pens.Red, left.X - 5, left.Y - 5, 10, 10);
            }
            // The bitmap being replaced is disposed here so its GDI+ resources are freed.
            if (picBox.Image != null)
            {
                picBox.Image.Dispose();
            }
            picBox.Image = bmp;
            previewImage.Source = image;
            // registFaces is 0 in the new modes and 1 in the add modes, so the new face fills slot
            // 0 or 1. Picking another picture overwrites the same slot.
            registListImages[registFaces].Source = image;
            eye[registFaces] = new EyePosition { Right = right, Left = left };
            isNewFaceAdd = true;
            s_flg = true;
        }

        /// <summary>
        /// 稼働中のネットワークアダプタのMACアドレスを取得する
        /// </summary>
        /// <returns>MACアドレス(区切りなし)。無いときは空文字</returns>
        private string GetMacAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // The first interface that is up and not loopback wins, in the order
                // GetAllNetworkInterfaces returns them. PhysicalAddress.ToString gives hex digits
                // with no separators.
                if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return nic.GetPhysicalAddress().ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 認証サーバに接続し、登録できるかを確かめる
        /// </summary>
        /// <param name="header">応答ヘッダの格納先</param>
        /// <returns>サーバー状態</returns>
        private SERVER_STATUS CheckConnectionServer(InterfaceHeader header)
        {
            // GetParamInfo returns dynamic, so regist_num and the other members are bound at run
            // time. A missing member throws RuntimeBinderException rather than failing to compile.
            XmlConfig.ServerInfo server = XmlConfig.GetBrokerNode();
            dynamic data = CommonUtil.GetParamInfo(server.IpAddr, server.Port, header);
            if (data == null)
            {
                return SERVER_STATUS.SERVER_NG;
            }
            // 新しい人物は登録人数、表示する人物は表示人数の上限を確かめる
            if (screenClass != REGIST_CLASS.FILE_ADD && screenClass != REGIST_CLASS.DISP_ADD && data.regist_num >= data.regist_max)
            {
                // With regist_num 100 and regist_max 100 a new registration stops here. Because
                // this check comes first, REGIST_MAX is reported when both limits are full.
                return SERVER_STATUS.REGIST_MAX;
            }
            // The display limit is checked in every mode, but only when the person is to be
            // displayed.
            if (chk_Disp.IsChecked == true && data.display_num >= data.display_max)
            {
                return SERVER_STATUS.DISPLAY_MAX;
            }
            return SERVER_STATUS.SERVER_OK;
        }

        /// <summary>
        /// 画像を一時フォルダにJPEGで保存する
        /// </summary>
        /// <param name="image">画像</param>
        /// <returns>保存したファイル</returns>
        private string SaveAsTempJpeg(BitmapImage image)
        {
            // The "N" format gives 32 hex digits without hyphens. The file is not deleted here, so
            // the caller owns it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, JsonUtil.ToJpeg(image));
            return path;
        }

        /// <summary>
        /// 日時を表示用の文字列にする
        /// </summary>
        /// <param name="date">日時</param>
        /// <param name="type">0:日付と時刻、それ以外:日付のみ</param>
        /// <returns>表示用の文字列</returns>
        private string GetFormatedDate(DateTime date, int type)
        {
            // InvariantCulture keeps '/' and ':' literal. Under the current culture they would
            // become its date and time separators.
            return date.ToString(type == 0 ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 入力欄を初期値に戻す
        /// </summary>
        private void initializesValues()
        {
            dialogTB.Clear();
            previewImage.Source = null;
            picBox.Image = null;
            lastNameTB.Clear();
            firstNameTB.Clear();
            ageTB.Clear();
            genderRB1.IsChecked = false;
            genderRB2.IsChecked = false;
            remarksTB.Clear();
            ComboCategory.SelectedIndex = -1;
            chk_Disp.IsChecked = true;
            uc_Sliderbar.SliderCurrentValue = UCSliderbar.SLIDER_DEFAULT_START;
            checkboxExpireDate.IsChecked = false;
            radioDeleteTypeDelete.IsChecked = true;
        }

        /// <summary>
        /// 登録種別に応じて顔の状態を初期化する(追加時は登録済みの顔を先頭に置き、追加する顔のIDを採番する)
        /// </summary>
        /// <param name="screenClass">登録種別</param>
        private void initializesStatus(REGIST_CLASS screenClass)
        {
            // All face state is reset before the mode-specific setup below, so nothing from a
            // previous state survives.
            s_flg = false;
            isNewFaceAdd = false;
            mainFaceIndex = 0;
            registFaces = 0;
            Array.Clear(rtAlarmMatchingInfoId, 0, rtAlarmMatchingInfoId.Length);
            foreach (System.Windows.Controls.Image registImage in registListImages)
            {
                registImage.Source = null;
            }
            if (screenClass == REGIST_CLASS.FILE_ADD || screenClass == REGIST_CLASS.DISP_ADD)
            {
                // The registered face keeps its stored ID and gets an empty EyePosition, since no
                // detection is run for it here. personData must not be null in these modes.
                rtAlarmMatchingInfoId[0] = personData.rt_alarm_matching_info_id;
                eye[0] = new EyePosition();
                registListImages[0].Source = personData.faceImage;
                registFaces = 1;
                // With list ID "L5" and one registered face this gives "L5:1".
                newRtAlarmMatchingInfoId = matchingListId + ":" + registFaces;
            }
        }
    }
}
