using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using CFaceDetect;
using Microsoft.Win32;
using PersonRegist.Properties;

namespace PersonRegist
{
    /// <summary>
    /// ユーザーコントロール 顔データ登録
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        #region "イベント処理"

        /// <summary>
        /// ドラッグオーバーイベント(ドロップ可否のカーソル表示)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            // This runs on the tunnelling preview event. Marking it handled, on both the normal
            // and the error path, keeps the TextBox's own drag handling from replacing the Effects
            // chosen here. Any file-drop data shows the copy cursor here, even if Drop will later
            // refuse its extension.
            try
            {
                //ドラッグ中のデータに、ファイルドロップ形式のものが含まれているか確認
                if (e.Data.GetData(System.Windows.DataFormats.FileDrop) != null)
                {
                    //ファイルがドラッグされているとき、マウスカーソルを変更する
                    e.Effects = System.Windows.DragDropEffects.Copy;
                }
                else
                {
                    //ファイルがドラッグされていないとき、禁止カーソルにする
                    e.Effects = System.Windows.DragDropEffects.None;
                }

                //ドロップ時のイベントを処理済みにする
                e.Handled = true;

            }
            catch (Exception ex)
            {
                //例外処理
                ExceptionAfterProc.AfterProc(ex);
                //ドロップ時のイベントを処理済みにする
                e.Handled = true;
            }
        }

        /// <summary>
        /// ドロップ処理イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Only the first dropped file is used; any others are ignored. The extension check
            // ignores case, so "photo.JPG" is taken, but ".jpeg" files are passed over without a
            // message. Non-file data and other extensions also leave the box and picture
            // unchanged. When a file is accepted, the path box is refreshed and s_flg is cleared
            // before the picture is loaded.
            try
            {
                //ドロップされたものがファイルかどうか確認する
                string[] sFileList = e.Data.GetData(DataFormats.FileDrop) as string[];

                //対象ファイルがNull以外の場合
                if (sFileList != null)
                {
                    //jpg、png、bmpのみ
                    if (System.IO.Path.GetExtension(sFileList[0]).ToLower() == ".jpg" || System.IO.Path.GetExtension(sFileList[0]).ToLower() == ".png"
                        || System.IO.Path.GetExtension(sFileList[0]).ToLower() == ".bmp")
                    {
                        //写真側の初期化
                        dialogTB.Clear();
                        //顔写真パスを表示する
                        dialogTB.Text = sFileList[0];
                        //アクセス用フラグをfalse
                        s_flg = false;

                        //画像表示処理
                        setRegistFaceImage(sFileList[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                //例外処理
                ExceptionAfterProc.AfterProc(ex);
                //ドロップ時のイベントを処理済みにする
                e.Handled = true;
            }
        }
        #endregion
    }
}
