/*
 * Encrypts and decrypts short strings with AES under one built-in key, storing a fresh IV in front
 * of the ciphertext and wrapping both in Base64. Decrypt reads back exactly the layout Encrypt
 * writes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ixvatro.component.crypto
{
    /// <summary>
    /// 本地保存密码的加密解密（AES，密钥固定；密文为 Base64 的 IV+密文）
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// 加密解密的密钥，与 MyConstants.Key 相同
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY0");

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                // The key length picks the AES key size.
                aes.Key = Key;
                using (MemoryStream stream = new MemoryStream())
                {
                    // Aes.Create makes a new random IV for each call, so the same text encrypts
                    // differently each time. The IV is written first so Decrypt can recover it.
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream flushes the final padded block, so the stream is
                    // read only after this using block ends.
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                // The IV is one block long: BlockSize 128 bits gives 16 bytes.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.Key = Key;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Everything after the first 16 bytes is ciphertext. A wrong key or altered
                    // data normally fails the padding check here with a CryptographicException.
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
