/*
 * Renames one file or folder by id and version. The folder, share, enterprise and user fields give
 * its context.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 重命名参数
    /// </summary>
    public class RenameFileParam
    {
        public string name { get; set; }
        public long fileId { get; set; }
        public long version { get; set; }
        public string type { get; set; }
        public long shareId { get; set; }
        public long entId { get; set; }
        public long userId { get; set; }
        public long folderId { get; set; }
    }
}
