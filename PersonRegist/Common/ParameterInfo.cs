namespace PersonRegist
{
    /// <summary>
    /// 認証サーバのIF
    /// </summary>
    public static class ParameterInfo
    {
        /// <summary>顔画像登録IF</summary>
        public const string KEY2_REGISTER_IMG2 = "/ffss/srh/ctl_if0201/register_img2";
    }
}
