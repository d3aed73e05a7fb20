/*
 * Carries one file or folder record as exchanged with the server, with folder telling the two
 * apart. createTime and updateTime are Java milliseconds that DateHelper.JavaDateToLocaTime turns
 * into local time.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 文件（文件夹）信息。时间为 Java 毫秒；milliseconds 与 isApeedSeedlimit 只在客户端分块上传时使用。
    /// </summary>
    public class FileNewDTO
    {
        public long fileId { get; set; }
        public string fileName { get; set; }
        public long fileSize { get; set; }
        public string fileType { get; set; }
        /// <summary>
        /// The version goes along with fileId in FileParam, RenameFileParam and MoveFolderParam
        /// requests.
        /// </summary>
        public long version { get; set; }
        public long entId { get; set; }
        public long userId { get; set; }
        public long parentId { get; set; }
        public string fileGuid { get; set; }
        public string thumb { get; set; }
        public string remark { get; set; }
        public string Path { get; set; }
        public string MD5 { get; set; }
        public bool folder { get; set; }
        public bool sysFolder { get; set; }
        public string createrName { get; set; }
        /// <summary>
        /// Java milliseconds since the UTC epoch.
        /// </summary>
        public long createTime { get; set; }
        public string upadteUserName { get; set; }
        public long updateTime { get; set; }
        public long shareId { get; set; }
        public string shareOperation { get; set; }
        /// <summary>
        /// Bytes already uploaded, used together with fileSize.
        /// </summary>
        public long uploadedSize { get; set; }
        public long milliseconds { get; set; }
        public bool isApeedSeedlimit { get; set; }
    }
}
