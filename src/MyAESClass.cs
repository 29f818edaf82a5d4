/*
 * Encrypts a string with AES-CBC and PKCS7 padding, taking key and IV as UTF-8 text and returning
 * the ciphertext as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SYDARIX
{
    /// <summary>
    /// AES加密
    /// </summary>
    public class MyAESClass
    {
        /// <summary>
        /// AES-CBC加密（PKCS7），返回Base64
        /// </summary>
        public static string AESEncrypt(string text, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                // The UTF-8 byte length of key must be 16, 24 or 32 and that of iv 16, or the
                // setters throw; a 16-character ASCII key gives AES-128.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] data = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
                }
            }
        }
    }
}
