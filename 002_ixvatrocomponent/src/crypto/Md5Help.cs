/*
 * Hashes a byte array with MD5 and spells the 16-byte digest as text.
 */
using System.Security.Cryptography;
using System.Text;

namespace ixvatro.component.crypto
{
    /// <summary>
    /// MD5 帮助
    /// </summary>
    public static class Md5Help
    {
        /// <summary>
        /// 数据块的 MD5，32 位小写十六进制
        /// </summary>
        public static string GetMD5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(data))
                {
                    // The "x2" format gives two lowercase hex digits per byte, so 0x0A becomes
                    // "0a" and the digest is 32 characters.
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
