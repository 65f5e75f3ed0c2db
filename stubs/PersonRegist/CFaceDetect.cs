// Stand-in for the face detector engine CFaceDetect (outside code that finds the eyes in a picture; not available here).
// It takes the whole picture as the face and places the two eyes from the picture's size.
namespace CFaceDetect
{
    using System.Drawing;

    /// <summary>
    /// 顔検出
    /// </summary>
    public static class FaceDetector
    {
        /// <summary>
        /// 画像から顔を検出し、両目の位置を返す
        /// </summary>
        /// <param name="image">画像</param>
        /// <param name="rightEye">右目(画像の左側)</param>
        /// <param name="leftEye">左目(画像の右側)</param>
        /// <returns>顔を検出できたか</returns>
        public static bool Detect(Bitmap image, out Point rightEye, out Point leftEye)
        {
            rightEye = new Point(image.Width * 3 / 10, image.Height * 2 / 5);
            leftEye = new Point(image.Width * 7 / 10, image.Height * 2 / 5);
            return image.Width > 0 && image.Height > 0;
        }
    }
}
