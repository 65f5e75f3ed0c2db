namespace Lib_CFaceDetect
{
    using System.Drawing;

    /// <summary>
    /// 顔検出で得た両目の位置(画像の画素座標)
    /// </summary>
    public class EyePosition
    {
        /// <summary>右目</summary>
        public Point Right;
        /// <summary>左目</summary>
        public Point Left;

        /// <summary>
        /// 別の位置を写す
        /// </summary>
        /// <param name="src">写す元</param>
        public void Copy(EyePosition src)
        {
            Right = src.Right;
            Left = src.Left;
        }
    }
}
