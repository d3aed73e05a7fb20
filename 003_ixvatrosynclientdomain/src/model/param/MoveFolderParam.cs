/*
 * Moves one file or folder into toFolderId. entID differs in case from the entId used elsewhere.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 移动文件（夹）参数
    /// </summary>
    public class MoveFolderParam
    {
        public long entID { get; set; }
        public long userId { get; set; }
        public long toFolderId { get; set; }
        public long fileId { get; set; }
        public long version { get; set; }
        public long folderId { get; set; }
    }
}
