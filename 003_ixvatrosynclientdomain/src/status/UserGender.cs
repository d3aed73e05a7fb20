namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 用户性别状态
    /// </summary>
    public class UserGender
    {
        /// <summary>
        /// 未知
        /// </summary>
        public static readonly string Unkown = "-";
        /// <summary>
        /// 男
        /// </summary>
        public static readonly string Male = "m";
        /// <summary>
        /// 女
        /// </summary>
        public static readonly string Female = "f";
    }
}
