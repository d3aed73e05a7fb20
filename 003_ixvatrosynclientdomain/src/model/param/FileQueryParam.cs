/*
 * Query for a file listing. max and skip bound how many records come back and from where.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 文件列表查询参数
    /// </summary>
    public class FileQueryParam
    {
        public long folderId { get; set; }
        public long fileId { get; set; }
        public string type { get; set; }
        public string docType { get; set; }
        public string mode { get; set; }
        public long max { get; set; }
        public long skip { get; set; }
        public long shareId { get; set; }
        public string lang { get; set; }
    }
}
