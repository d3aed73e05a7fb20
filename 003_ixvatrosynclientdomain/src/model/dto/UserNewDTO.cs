/*
 * Identifies the signed-in user and enterprise, and whether the disk is enabled.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 当前账户信息
    /// </summary>
    public class UserNewDTO
    {
        public long userId { get; set; }
        public long entId { get; set; }
        public string userName { get; set; }
        public bool diskEnabled { get; set; }
    }
}
