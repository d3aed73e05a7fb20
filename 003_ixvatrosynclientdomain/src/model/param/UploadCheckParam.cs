/*
 * Describes a file before upload: size, name, type and MD5, with ignoreSame as a flag sent along
 * with them.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 上传检查参数
    /// </summary>
    public class UploadCheckParam
    {
        public long fileId { get; set; }
        public long folderId { get; set; }
        public long fileSize { get; set; }
        public long size { get; set; }
        public string name { get; set; }
        public string fileType { get; set; }
        public string md5 { get; set; }
        public string type { get; set; }
        public bool ignoreSame { get; set; }
        public long version { get; set; }
        public long shareId { get; set; }
    }
}
