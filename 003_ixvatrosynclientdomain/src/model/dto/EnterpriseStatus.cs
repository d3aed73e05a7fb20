/*
 * String codes for enterprise account states; no code "2" is defined here.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 企业状态
    /// </summary>
    public static class EnterpriseStatus
    {
        public const string Suspended = "0";

        public const string Free = "1";

        public const string Pay = "3";
    };
}
