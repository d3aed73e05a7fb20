/*
 * Builds login helpers: random alphanumeric strings, SHA-256 and HMAC-SHA256 digests, and a
 * password form for the server. Digests are returned as lowercase hex through
 * ByteStringToHexString, or as raw bytes from CodeDecode.
 */
using System.Security.Cryptography;
using System.Text;
using ixvatro.component.crypto;

namespace ixvatro.synclient.domain.common
{
    /// <summary>
    /// 登录用的随机串、摘要和密码处理。十六进制一律小写。
    /// </summary>
    public class Security
    {
        /// <summary>
        /// 62 symbols: 26 upper-case letters, 26 lower-case letters and 10 digits.
        /// </summary>
        private const string RandomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// 由字母和数字组成的随机串
        /// </summary>
        public static string RandomCharString(int length)
        {
            // Length 0 gives an empty string, and each random byte becomes one character.
            byte[] bytes = new byte[length];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            StringBuilder result = new StringBuilder();
            foreach (byte b in bytes)
            {
                // A byte is mapped by remainder, for example 65 % 62 = 3, which picks 'D'.
                result.Append(RandomChars[b % RandomChars.Length]);
            }
            return result.ToString();
        }

        /// <summary>
        /// UTF-8 文本的 SHA-256 摘要
        /// </summary>
        public static string SHA256(string text)
        {
            using (SHA256Managed sha = new SHA256Managed())
            {
                // The text is encoded as UTF-8 before hashing, and the 32-byte digest becomes 64
                // hex characters.
                return ByteStringToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// isHash 为 true 时给出密码的 SHA-256 摘要；为 false（Ldap 方式，服务器要取回密码）时给出 Crypto 加密的密码
        /// </summary>
        public static string EncryptPassword(string password, bool isHash)
        {
            // The false branch is reversible through Crypto.Decrypt; the true branch is not.
            return isHash ? SHA256(password) : Crypto.Encrypt(password);
        }

        /// <summary>
        /// 以随机串为密钥的密码 HMAC-SHA256
        /// </summary>
        public byte[] CodeDecode(string nonce, string password)
        {
            // The nonce is the HMAC key and the password is the message, so the same password
            // yields a different 32-byte result for each nonce.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(nonce)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(password));
            }
        }

        public static string ByteStringToHexString(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in bytes)
            {
                // Same lowercase two-digit form as Md5Help, so 0xFF becomes "ff".
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
