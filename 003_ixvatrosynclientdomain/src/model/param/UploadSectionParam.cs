/*
 * Carries one upload request. For block uploads, startPosition gives the offset, blockSize and
 * blockMd5 describe the block, and md5 and size describe the whole file.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 上传参数（整文件和分块）。startPosition 为 -1 表示第一块。
    /// </summary>
    public class UploadSectionParam
    {
        public long fileId { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public long folderId { get; set; }
        public long size { get; set; }
        public bool ignoreSame { get; set; }
        public string md5 { get; set; }
        public long shareId { get; set; }
        public long version { get; set; }
        public long startPosition { get; set; }
        public string quickVerifyCode { get; set; }
        /// <summary>
        /// Each block carries its own digest alongside the whole-file md5.
        /// </summary>
        public string blockMd5 { get; set; }
        public int blockSize { get; set; }
    }
}
