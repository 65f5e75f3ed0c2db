/*
 * Decrypts Base64 text whose first 16 bytes are the IV, using AES with the .NET defaults of CBC
 * mode and PKCS7 padding.
 */
namespace PersonRegist
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// AES暗号
    /// </summary>
    public static class CryptgraphyAES
    {
        /// <summary>
        /// 復号する
        /// </summary>
        /// <param name="cipherText">Base64文字列(先頭16バイトがIV、続いてAES-CBC/PKCS7の暗号文)</param>
        /// <param name="key">鍵(UTF-8で16/24/32バイト)</param>
        /// <returns>平文</returns>
        public static string Decrypt(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] iv = new byte[16];
            Array.Copy(data, iv, iv.Length);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), iv))
            {
                // The ciphertext starts after the IV, so 48 decoded bytes leave 32 to decrypt.
                // Input shorter than 16 bytes fails at Array.Copy, and CreateDecryptor rejects a
                // key that is not 16, 24 or 32 UTF-8 bytes long.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
