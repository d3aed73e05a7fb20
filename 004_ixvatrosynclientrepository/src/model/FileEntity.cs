using System;

namespace ixvatro.synclient.repository.model
{
    /// <summary>
    /// Row for one synced file or folder, shared by enterprise, personal and other file kinds.
    /// Several members start at sentinel values rather than the type defaults, so a freshly built
    /// entity can be told apart from one loaded from the server.
    /// </summary>
    public class FileEntity
    {
        public FileEntity()
        {
        }
        
        #region property
        /// <summary>
        /// Defaults to EnterpriseFile, the first member of FileEntityType, when never set.
        /// </summary>
        private FileEntityType _fileType;
        /// <summary>
        /// 文件类型
        /// </summary>
        /// <value> 0：企业文件，1：个人文件 </value>
        /// <returns>0：企业文件，1：个人文件 </returns>
        public FileEntityType FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        /// <summary>
        /// -1 marks a file with no server-side id yet. Code that tests for "not on the server" must
        /// compare against -1, not 0.
        /// </summary>
        private long _fileId=-1;
        /// <summary>
        /// 文件版本号，服务器的，用于判断是否最新文件
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long FileId
        {
            get { return _fileId; }
            set { _fileId = value; }
        }

        /// <summary>
        /// 租户ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long EntId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long UserId { get; set; }

        /// <summary>
        /// 父目录ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long ParentFolderId { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string FileName { get; set; }

        /// <summary>
        /// 文件ID，由服务端生成
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string FileGuid { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long FileSize { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string Thumb { get; set; }

        /// <summary>
        /// 扩展信息JSON串
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string Remark { get; set; }

        /// <summary>
        /// 文件相对目录
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string Path { get; set; }

        /// <summary>
        /// 文件Md5
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string Md5 { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long Version { get; set; }

        /// <summary>
        /// 是否是文件夹
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool IsFolder { get; set; }

        /// <summary>
        /// 是否系统文件
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool IsSystem { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string CreaterName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 更新人姓名
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string UpadteUserName { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 服务器路径
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string ServicePath { get; set; }

        /// <summary>
        /// 是否时间升级，修改变量时间，算出版本号导致
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool EventUpdate { get; set; }

        /// <summary>
        /// -1 means no node id has been assigned. As with FileId, 0 is not the empty marker.
        /// </summary>
        private long _physicalId = -1;
        /// <summary>
        /// 文件结点ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long PhysicalId
        {
            get { return _physicalId; }
            set { _physicalId = value; }
        }

        /// <summary>
        /// MinValue means the local write time was never recorded, so any real timestamp compares
        /// as newer than it.
        /// </summary>
        private DateTime _lastWriteTime = DateTime.MinValue;
        /// <summary>
        /// 本地上次修改时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime LastWriteTime
        {
            get { return _lastWriteTime; }
            set { _lastWriteTime = value; }
        }

        /// <summary>
        /// Set to the moment of construction, not to MinValue. A new entity therefore already looks
        /// synced "now" unless a caller overwrites the value.
        /// </summary>
        private DateTime _syncTime = DateTime.Now;
        /// <summary>
        /// 上次同步时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime SyncTime
        {
            get { return _syncTime; }
            set { _syncTime = value; }
        }

        /// <summary>
        /// A flags value. It can hold several changes at once, such as LocalModify | ServerModify,
        /// so test it with bitwise checks rather than equality.
        /// </summary>
        private SyncChangeType _changeType;
        /// <summary>
        /// 同步类型：none：没修改；newfile：新建文件；rename：重命名；update：内容修改；del：删除
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public SyncChangeType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }
        #endregion
    }
    
    /// <summary>
    /// The ordinal values are implicit, 0 to 8. Only the first two match the 0/1 documented on
    /// FileType, so new members must go at the end to keep stored values stable.
    /// </summary>
    public enum FileEntityType
    {
        /// <summary>
        /// 企业文件
        /// </summary>
        EnterpriseFile,
        
        /// <summary>
        /// 个人文件
        /// </summary>
        PersonalFile,
        
        /// <summary>
        /// 会议文档
        /// </summary>
        ConferenceDoc,
        
        /// <summary>
        /// 用户头像
        /// </summary>
        UserIcon,
        
        /// <summary>
        /// 企业LOGO
        /// </summary>
        EnterpriseLogo,
        
        /// <summary>
        /// 发送文件的文件保存位置
        /// </summary>
        SendFile,
        
        /// <summary>
        /// 会话语音保存位置，可以默认为 PublicDir/SendVoice
        /// </summary>
        SendVoice,
        
        /// <summary>
        /// 个人备份文件
        /// </summary>
        BackupEntFile,
        
        /// <summary>
        /// 群文件
        /// </summary>
        GroupFile
    }
    
    /// <summary>
    /// 文件变化的类型，可以多个变化合并在一起，比如 LocalModify | ServerModify
    /// </summary>
    [Flags]
    public enum SyncChangeType
    {
        /// <summary>
        /// 没有变化
        /// </summary>
        NoChange = 0x0,
        
        /// <summary>
        /// 新建
        /// </summary>
        ServerNew = 0x1,
        
        /// <summary>
        /// 重命名
        /// </summary>
        ServerRename = 0x2,
        
        /// <summary>
        /// 修改
        /// </summary>
        ServerModify = 0x4,
         
        /// <summary>
        /// 删除
        /// </summary>
        ServerDelete = 0x8,
        
        /// <summary>
        /// 本地新建
        /// </summary>
        LocalNew = 0x10,
        
        /// <summary>
        /// 本地重命名
        /// </summary>
        LocalRename = 0x20,
        
        /// <summary>
        /// 本地修改
        /// </summary>
        LocalModify = 0x40,
        
        /// <summary>
        /// 冲突文件
        /// </summary>
        ConflictFile = ServerRename | ServerModify | LocalModify,
        
        /// <summary>
        /// 本地删除
        /// </summary>
        LocalDelete = 0x80,
    }
}
