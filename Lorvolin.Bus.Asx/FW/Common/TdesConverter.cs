/*
 * Encode and Decode are inverse transforms. UTF-8 text is encrypted with a Triple DES key derived
 * from the MD5 hash of the key string, and the result is carried as Base64. Both directions build
 * their transform through CreateProvider, so the same key string must be used for each.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// TripleDES による文字列の暗号化・復号を行います (キーは MD5、ECB、PKCS7、Base64 テキスト)。
    /// </summary>
    public static class TdesConverter
    {
        /// <summary>value を key で暗号化した Base64 文字列を返します。</summary>
        public static string Encode(string key, string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            using (ICryptoTransform transform = CreateProvider(key).CreateEncryptor())
            {
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Encode で作った Base64 文字列を key で復号します。</summary>
        public static string Decode(string key, string value)
        {
            // Input that is not valid Base64 throws FormatException. A wrong key usually throws
            // CryptographicException when the PKCS7 padding check fails.
            byte[] data = Convert.FromBase64String(value);
            using (ICryptoTransform transform = CreateProvider(key).CreateDecryptor())
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static TripleDESCryptoServiceProvider CreateProvider(string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The 16-byte MD5 digest is used directly as the Triple DES key. ECB takes no IV,
                // so the same key and value always produce the same output.
                return new TripleDESCryptoServiceProvider
                {
                    Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key)),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
            }
        }
    }
}
