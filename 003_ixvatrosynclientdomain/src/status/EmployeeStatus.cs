namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 员工状态
    /// </summary>
    public class EmployeeStatus
    {
        /// <summary>
        /// 已注册
        /// </summary>
        public static readonly string Register = "REG";

        /// <summary>
        /// 已激活
        /// </summary>
        public static readonly string Active = "ACT";
    }
}
