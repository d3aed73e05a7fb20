namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 同步类型 
    /// twinSync 0:双向同步 
    /// singleSync 1:单向 
    /// twinSyncDel 2:双向同步，删除文件 
    /// </summary>
    public static class SyncType
    {
        /// <summary>
        /// Integer codes 0 to 2 correspond to the sync modes listed in the summary above.
        /// </summary>
        public const int twinSync = 0;

        public const int singleSync = 1;

        public const int twinSyncDel = 2;
    }
}
