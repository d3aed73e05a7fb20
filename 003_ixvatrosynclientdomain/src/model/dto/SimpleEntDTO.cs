/*
 * Holds the enterprise id of the current session.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 当前企业信息
    /// </summary>
    public class SimpleEntDTO
    {
        public long entId { get; set; }
    }
}
