/*
 * Asks whether one file may be downloaded.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 下载检查参数
    /// </summary>
    public class DownloadCheck
    {
        public long fileId { get; set; }
        public string type { get; set; }
    }
}
