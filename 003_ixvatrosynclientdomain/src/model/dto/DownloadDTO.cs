namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 下载检查结果：url 相对于服务器根路径
    /// </summary>
    public class DownloadDTO
    {
        public string url { get; set; }
    }
}
