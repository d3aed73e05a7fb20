using System;
using ixvatro.component;

namespace ixvatro.synclient.repository.model
{
    /// <summary>
    /// One upload, download or delete job. The constructor sets every sentinel, so a job starts as
    /// a new, top-priority task whose timings have not begun.
    /// </summary>
    public class TaskEntity
    {
        public TaskEntity()
        {
            // The id is random. Anything that restores a task from storage must assign TaskId
            // after construction.
            _taskId = TaskIdGen.NextId();
            // New tasks start at the maximum priority that the Priority setter allows.
            _priority = 100;
            _syncType = SyncMode.Init;
            _changeType = SyncChangeType.NoChange;
            _status = TaskStatus.NewTask;
            // MinValue stands for "no server file id". It differs from FileEntity, which uses -1
            // for the same purpose.
            _fileId = long.MinValue;
            _createTime = DateTime.Now;
            // MinValue marks "not started" and "not finished" until the worker stamps these
            // fields.
            _startTime = DateTime.MinValue;
            _completeTime = DateTime.MinValue;
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long FileSize { get; set; }

        /// <summary>
        /// 显示时的文件大小(参考 【计算机名】***，同步文件啦，从10MB下载到5G了。)
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string ShowFileSize
        {
            get
            {
                // Zero or negative sizes, folders among them, show as blank rather than "0 B".
                if (FileSize <= 0) return string.Empty;

                return ixvatro.component.FileSize.Format(FileSize);
            }
        }

        /// <summary>
        /// 共享文件夹ID
        /// 一个任务记录，需要记录属于哪个共享文件夹，可能共享过程中，把共享文件夹删除了，还在下任务表里的记录
        /// 根据任务表里的共享ID做路径拼接的时候，本地删掉了，就抛异常
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        private long _shareId;
        /// <summary>
        /// Kept on the task because the shared folder may be deleted while the job is still queued.
        /// Building a path from this id then throws once the local folder is gone.
        /// </summary>
        public long ShareId
        {
            get { return _shareId; }
            set { _shareId = value; }
        }

        private long _taskId;
        /// <summary>
        /// 任务ID，client端生成
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        /// <summary>
        /// 忽略目标端文件大小相同
        /// </summary>
        private bool _ignoreSame;
        public bool IgnoreSame
        {
            get { return _ignoreSame; }
            set { _ignoreSame = value; }
        }

        /// <summary>
        /// 任务错误原因 主要是上传过程中，文件新增、重命名 导致上传失败，界面同步时提示给用户
        /// </summary>
        private string _taskErrInfo;
        public string TaskErrInfo
        {
            get { return _taskErrInfo; }
            set { _taskErrInfo = value; }
        }

        private int _priority;
        /// <summary>
        /// 任务优先级，值越大，优先级越高
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public int Priority
        {
            get { return _priority; }
            // Values are clamped to 0..100 instead of being rejected. For example, 150 is stored
            // as 100 and -5 as 0.
            set
            {
                if (value > 100)
                {
                    _priority = 100;
                    return;
                }

                if (value < 0)
                {
                    _priority = 0;
                    return;
                }
                _priority = value;
            }
        }

        private string _localRoot;
        /// <summary>
        /// 本地保存位置
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string LocalRoot
        {
            get { return _localRoot; }
            set { _localRoot = value; }
        }

        private SyncMode _syncType;
        /// <summary>
        /// 任务类型
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public SyncMode SyncType
        {
            get { return _syncType; }
            set { _syncType = value; }
        }

        private SyncChangeType _changeType;
        /// <summary>
        /// 变化类型
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public SyncChangeType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        public string GetSyncType
        {
            get
            {
                // Matches on enum names through ToString(). Renaming a SyncMode or SyncChangeType
                // member silently changes the label. A combined flags value, such as LocalModify |
                // LocalDelete, never equals "LocalDelete".
                return GetStateName(SyncType.ToString(), ChangeType.ToString());
            }
        }

        /// <summary>
        /// 根据任务类型，生成任务描述
        /// </summary>
        /// <param name="stateType">任务类型</param>
        /// <param name="changeType">变化类型</param>
        /// <returns></returns>
        private string GetStateName(string stateType, string changeType)
        {
            string dealStateName = string.Empty;

            switch (stateType)
            {
                // The case strings must equal the SyncMode member names exactly.
                case "Download":
                    dealStateName = "下载到本地";
                    break;
                case "Upload":
                    dealStateName = "上传到云端";
                    break;
                case "Delete":
                    // A delete caused by a local deletion removes the cloud copy. Any other change
                    // kind on a Delete task is shown as a local removal.
                    if (changeType.Equals("LocalDelete"))
                    {
                        dealStateName = "删除云端";
                    }
                    else
                    {
                        dealStateName = "删除本地";
                    }
                    break;
                //为提示用户同步文件名重复、文件修改使用
                case "Init":
                    // Init tasks carry no action label. They show the stored error text, such as a
                    // duplicate name or a changed file. For other change kinds the label stays
                    // empty.
                    if (changeType.Equals("LocalRename") || changeType.Equals("LocalNew"))
                        dealStateName = TaskErrInfo;
                    break;
                default:
                    // Unknown modes fall back to the raw enum name.
                    dealStateName = stateType;
                    break;
            }

            return dealStateName;
        }

        private DateTime _createTime;
        /// <summary>
        /// 任务添加时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        private DateTime _startTime;
        /// <summary>
        /// 任务开始执行时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private DateTime _completeTime;
        /// <summary>
        /// 任务完成时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime CompleteTime
        {
            get { return _completeTime; }
            set { _completeTime = value; }
        }

        private long _fileId;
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
        /// 文件ID，响应服务端的ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long EnterpriseId { get; set; }

        /// <summary>
        /// 父目录ID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long ParentFolderId { get; set; }

        /// <summary>
        /// 同步文件本地路径，包含文件名
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string Path { get; set; }

        /// <summary>
        /// 文件ID，由服务端生成
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string FileGuid { get; set; }

        /// <summary>
        /// 文件md5
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string FileMd5 { get; set; }

        /// <summary>
        /// 本地上次修改时间
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public FileEntityType FileType { get; set; }

        /// <summary>
        ///屏蔽task计算 md5值操作
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool isGetMd5 { get; set; }

        /// <summary>
        /// 文件版本号
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long Version { get; set; }

        /// <summary>
        /// 进度(FileSize*Progress/100 = 已经处理的数值)
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long Progress { get; set; }

        /// <summary>
        /// 上传文件时传走了多大
        /// 如果重试，此部分大小加上从服务器返回的已经上传过的大小 用于在服务器计算md5的时候显示 MD5计算中...
        /// 总大小减去此部分大小 用于下次重传的时候告诉服务器是从什么位置开始
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public long Speed { get; set; }

        /// <summary>
        /// 文件夹或小文件不走进度
        /// </summary>
        private bool _isFolder;
        public bool IsFolder
        {
            get { return _isFolder; }
            set { _isFolder = value; }
        }

        /// <summary>
        /// 任务状态
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        private TaskStatus _status;
        public TaskStatus TaskStatus
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// 当前任务对应的状态图片 
        /// 由于需求是个固定值，所以定义在任务实体中 暂时没有考虑 过多的降低与界面的耦合
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string StatusIma { get; set; }


        /// <summary>
        /// 下载下来的各种覆盖类型的文件 现在下载下来的文件
        /// 考虑到了 下载过程 但是没有考虑续传用到了每次下载其中整个task对象的情况
        /// </summary>
        private string _downLoadUrl;
        public string DownLoadUrl
        {
            get { return _downLoadUrl; }
            set { _downLoadUrl = value; }
        }

        /// <summary>
        /// 作为冲突时需要下载的文件大小
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        private long _conflictFileDownLoadSize;
        public long ConflictFileDownLoadSize
        {
            get { return _conflictFileDownLoadSize; }
            set { _conflictFileDownLoadSize = value; }
        }
    }

    public enum SyncMode
    {
        /// <summary>
        /// 初始状态
        /// </summary>
        Init,

        /// <summary>
        /// 下载
        /// </summary>
        Download,

        /// <summary>
        /// 上传
        /// </summary>
        Upload,

        /// <summary>
        /// 从本地或服务器删除
        /// </summary>
        Delete
    }
    
    /// <summary>
    /// Numbering starts at 1, so a default(TaskStatus) of 0 matches no member. The constructor sets
    /// NewTask explicitly for that reason.
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 新消息
        /// </summary>
        NewTask = 1,
        
        /// <summary>
        /// 处理等待
        /// </summary>
        Wait,
        
        /// <summary>
        /// 正在处理
        /// </summary>
        Processing,
        
        /// <summary>
        /// 处理结束
        /// </summary>
        Complete,
         
        /// <summary>
        /// 任务取消
        /// </summary>
        Cancel,
        
        /// <summary>
        /// 暂停传输
        /// </summary>
        Pause,
        
        /// <summary>
        /// 任务失败
        /// </summary>
        Failed,
        
        /// <summary>
        /// 忽略，不执行（文件不支持上传、名称过长等）
        /// </summary>
        Ignore
    }
    
}
