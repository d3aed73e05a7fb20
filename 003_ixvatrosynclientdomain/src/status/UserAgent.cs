namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 用户使用终端（应用）列表
    /// </summary>
    public class UserAgent
    {
        /// <summary>
        /// 网页版
        /// </summary>
        public static readonly string web = "web";
        /// <summary>
        /// 桌面版
        /// </summary>
        public static readonly string desktop = "pelrafen_sync";
        /// <summary>
        /// 安卓版
        /// </summary>
        public static readonly string android = "android";
        /// <summary>
        /// iPhone
        /// </summary>
        public static readonly string iPhone = "iPhone";
        /// <summary>
        /// iPad
        /// </summary>
        public static readonly string iPad = "iPad";
    }
}
