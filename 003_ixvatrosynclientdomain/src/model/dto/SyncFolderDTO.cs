/*
 * Describes one synchronized folder and where it sits. createrTime is in Java milliseconds, like
 * the other times in these types.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 同步文件夹
    /// </summary>
    public class SyncFolderDTO
    {
        public long syncId { get; set; }
        public long folderId { get; set; }
        public string folderName { get; set; }
        public string folderPath { get; set; }
        public string createrName { get; set; }
        /// <summary>
        /// Java milliseconds, convertible with DateHelper.JavaDateToLocaTime.
        /// </summary>
        public long createrTime { get; set; }
        public long parentId { get; set; }
        public long downOnly { get; set; }
        public int syncType { get; set; }
    }
}
