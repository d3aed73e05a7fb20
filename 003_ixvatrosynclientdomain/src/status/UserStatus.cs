namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 用户状态类型
    /// </summary>
    public class UserStatus
    {
        /// <summary>
        /// 在线
        /// </summary>
        public static readonly string Online = "online";
        /// <summary>
        /// 离线
        /// </summary>
        public static readonly string Offline = "offline";
        /// <summary>
        /// 忙碌
        /// </summary>
        public static readonly string Busy = "busy";
        /// <summary>
        /// 请勿打扰
        /// </summary>
        public static readonly string Corbet = "corbet";
        /// <summary>
        /// 离开
        /// </summary>
        public static readonly string Leave = "leave";
        /// <summary>
        /// 退下
        /// </summary>
        public static readonly string Logout = "logout";
    }
}
