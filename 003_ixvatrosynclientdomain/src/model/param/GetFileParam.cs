/*
 * Identifies one file by enterprise, user, id and type.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 获取文件参数
    /// </summary>
    public class GetFileParam
    {
        public long entId { get; set; }
        public long fileId { get; set; }
        public string fileType { get; set; }
        public long userId { get; set; }
    }
}
