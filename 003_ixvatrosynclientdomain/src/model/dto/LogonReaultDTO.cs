namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 登录结果：会话令牌 ut、客户端 ocid 和账号
    /// </summary>
    public class LogonReaultDTO
    {
        public string ut { get; set; }
        public string ocid { get; set; }
        public string account { get; set; }
        public bool vip { get; set; }
    }
}
