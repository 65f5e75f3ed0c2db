/*
 * Builds the face-registration request JSON and exchanges JSON with the authentication server over
 * HTTP. The three CreateJsonForRegistImg methods share one builder, whose format number adds
 * fields for newer servers, and images are encoded as Base64 JPEG along the way. PostJson posts a
 * body and fills an InterfaceHeader, and JsonToDynamicData turns the reply into dynamic objects,
 * as CommonUtil.GetParamInfo uses them.
 */
namespace FaceMatchingMain
{
    using System;
    using System.Collections;
    using System.Dynamic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Windows.Media.Imaging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using PersonRegist;

    /// <summary>
    /// 認証サーバとのJSON送受信
    /// </summary>
    public class JsonUtil
    {
        /// <summary>
        /// 顔画像登録の要求(バージョン400未満の形式)
        /// </summary>
        /// <param name="registNum">顔の数</param>
        /// <param name="regImageCond">登録条件(RegImageCond)の一覧</param>
        /// <returns>JSON文字列</returns>
        public string CreateJsonForRegistImg2(string registNum, ArrayList regImageCond)
        {
            return CreateJsonForRegistImg(registNum, regImageCond, 2);
        }

        /// <summary>
        /// 顔画像登録の要求(バージョン400以上の形式、表示状態と誤登録防止フラグを加える)
        /// </summary>
        public string CreateJsonForRegistImg4(string registNum, ArrayList regImageCond)
        {
            return CreateJsonForRegistImg(registNum, regImageCond, 4);
        }

        /// <summary>
        /// 顔画像登録の要求(バージョン500以上の形式、さらに有効期限と期限切れ時の処理を加える)
        /// </summary>
        public string CreateJsonForRegistImg5(string registNum, ArrayList regImageCond)
        {
            return CreateJsonForRegistImg(registNum, regImageCond, 5);
        }

        /// <summary>
        /// Each element of regImageCond must be a RegImageCond, and each faces list must be
        /// non-null and hold RegFaces, or the loops throw.
        /// </summary>
        private string CreateJsonForRegistImg(string registNum, ArrayList regImageCond, int format)
        {
            JArray info = new JArray();
            foreach (RegImageCond cond in regImageCond)
            {
                JArray faces = new JArray();
                foreach (RegFaces face in cond.faces)
                {
                    // A face without an image sends "img" as null; eye coordinates go out as
                    // integer pixels.
                    faces.Add(new JObject
                    {
                        { "img_id", face.imgId },
                        { "rt_alarm_matching_info_id", face.rtAlarmMatchingInfoId },
                        { "img", ToBase64Jpeg(face.imgBinary) },
                        { "right_eye_x", face.eye.Right.X },
                        { "right_eye_y", face.eye.Right.Y },
                        { "left_eye_x", face.eye.Left.X },
                        { "left_eye_y", face.eye.Left.Y }
                    });
                }
                JObject item = new JObject
                {
                    { "rt_alarm_matching_info_id", cond.rtAlearmMatchingInfoId },
                    { "matching_list_id", cond.matching_list_id },
                    { "last_name", cond.lastName },
                    { "first_name", cond.firstName },
                    { "age", cond.age },
                    { "sex", cond.sex },
                    { "remarks", cond.remarks },
                    { "category", cond.category },
                    { "sensitivity", cond.sensitivity },
                    { "registration_status", cond.registrationStatus },
                    { "matching_status", cond.matchingStatus },
                    { "registered_img", ToBase64Jpeg(cond.registeredImgBinary) },
                    { "faces", faces }
                };
                // Fields are cumulative: format 2 sends only the base set, and 4 adds
                // display_status and misinfo_flg. Format 5 passes both checks and also adds
                // expire_date and delete_type_flg.
                if (format >= 4)
                {
                    item.Add("display_status", cond.display_status);
                    item.Add("misinfo_flg", cond.misinfo_flg);
                }
                if (format >= 5)
                {
                    item.Add("expire_date", cond.expire_date);
                    item.Add("delete_type_flg", cond.delete_type_flg);
                }
                info.Add(item);
            }
            // registNum is sent as given, as a string, and the output has no whitespace.
            return new JObject { { "regist_num", registNum }, { "regist_info", info } }.ToString(Formatting.None);
        }

        private static string ToBase64Jpeg(BitmapImage image)
        {
            // A null image becomes JSON null rather than an empty string.
            return image == null ? null : Convert.ToBase64String(ToJpeg(image));
        }

        /// <summary>
        /// 画像をJPEGにする
        /// </summary>
        /// <param name="image">画像</param>
        /// <returns>JPEGのバイト列</returns>
        public static byte[] ToJpeg(BitmapImage image)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            // The JPEG encoder uses its default quality, and the result is a complete JPEG file
            // held in memory.
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// JSONをPOSTし、応答を返す
        /// </summary>
        /// <param name="url">送り先</param>
        /// <param name="json">送るJSON</param>
        /// <param name="header">応答ヘッダ(X-Status、X-ErrorCode)の格納先。届かないときはX-StatusがNG</param>
        /// <returns>応答本文(届かないときは空文字)</returns>
        public string PostJson(string url, string json, InterfaceHeader header)
        {
            // The failure state is set first, so every early return leaves X-Status as NG and
            // callers can check it without a separate flag.
            header.XStatus = new string[] { FaceMatchingConst.RES_NG };
            header.XErrorCode = new string[] { "" };
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.UserAgent = XmlConfig.GetXmlConfigInfo(XmlConfig.REQ_USERAGENT);
            // Timeout is in milliseconds; a missing or non-numeric setting throws here, outside
            // the try.
            request.Timeout = int.Parse(XmlConfig.GetXmlConfigInfo(XmlConfig.REQ_TIMEOUT));
            HttpWebResponse response;
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(json);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // An HTTP error status still carries a response, which is read below so that its
                // headers and body reach the caller.
                response = (HttpWebResponse)ex.Response;
                if (response == null)
                {
                    CommonUtil.Log("JsonUtil", CommonUtil.Level.Error, url + " " + ex.Message);
                    // With no response at all, such as a timeout or a refused connection, the
                    // WebExceptionStatus name becomes the error code and the body is empty.
                    header.XErrorCode = new string[] { ex.Status.ToString() };
                    return "";
                }
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // GetValues returns null for an absent header, so the earlier default stays in
                // place.
                header.XStatus = response.Headers.GetValues("X-Status") ?? header.XStatus;
                header.XErrorCode = response.Headers.GetValues("X-ErrorCode") ?? header.XErrorCode;
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// JSONを動的オブジェクトにする(配列はリスト、日時は文字列のまま)
        /// </summary>
        /// <param name="json">JSON文字列</param>
        /// <returns>動的オブジェクト</returns>
        public dynamic JsonToDynamicData(string json)
        {
            // Dates stay as strings instead of becoming DateTime, nested objects become
            // ExpandoObject and arrays become lists, so members are read as data.version and so
            // on.
            JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            settings.Converters.Add(new ExpandoObjectConverter());
            return JsonConvert.DeserializeObject<ExpandoObject>(json, settings);
        }
    }
}
