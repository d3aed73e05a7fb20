namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 文件操作模式
    /// </summary>
    public enum FileModeType
    {
        /// <summary>
        /// 创建/更新/删除所有类型
        /// </summary>
        All = 0,

        /// <summary>
        /// 创建/更新/删除 文件
        /// </summary>
        Only,

        /// <summary>
        /// 外链
        /// </summary>
        Link,

        /// <summary>
        /// 上传提醒
        /// </summary>
        Remind,

        /// <summary>
        /// 单文件夹分享
        /// </summary>
        Share,

        /// <summary>
        /// 被分享的文件夹
        /// </summary>
        ShareToMe,

        /// <summary>
        /// 单文件夹 创建/更新/删除 文件夹
        /// </summary>
        Folders,

        /// <summary>
        /// 单文件夹 创建/更新/删除 文件夹及管理
        /// </summary>
        ManagerFolders,

        /// <summary>
        /// 单文件夹 创建/更新/删除 管理
        /// </summary>
        Manager,

        /// <summary>
        /// 双向同步创建/更新/删除文件夹
        /// </summary>
        SyncFolders,

        /// <summary>
        /// 双向同步 创建/更新/删除 文件夹及文件
        /// </summary>
        Sync,

        /// <summary>
        /// 元数据：列出文件夹下的文件及文件夹
        /// </summary>
        METADATA,

    };
}
