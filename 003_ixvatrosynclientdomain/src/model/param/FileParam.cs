/*
 * Pairs a file id with its version.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 文件编号和版本
    /// </summary>
    public class FileParam
    {
        public long fileId { get; set; }
        public long version { get; set; }
    }
}
