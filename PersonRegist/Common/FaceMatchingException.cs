namespace PersonRegist
{
    using System;

    /// <summary>
    /// 顔照合処理の例外(発生した例外を包む)
    /// </summary>
    public class FaceMatchingException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inner">発生した例外</param>
        public FaceMatchingException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }
}
