/*
 * Login request body: the account plus the password in several forms, a nonce, a hash key, an
 * agent and a client time as a long.
 */
namespace ixvatro.synclient.domain.parameter
{
    /// <summary>
    /// 登录参数
    /// </summary>
    public class LogonParam
    {
        public string account { get; set; }
        public string agent { get; set; }
        public long clientTime { get; set; }
        public string nonce { get; set; }
        public string hashKey { get; set; }
        public string password { get; set; }
        public string passwordV3 { get; set; }
        public string mode { get; set; }
    }
}
