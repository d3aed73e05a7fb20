/*
 * Groups admin endpoint paths in a private nested class for a sealed ServiceBase-derived service.
 */
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.status;
using RestSharp;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 系统服务
    /// </summary>
    public sealed class AdminService : ServiceBase
    {
        /// <summary>
        /// 服务器列表
        /// </summary>
        private class AdminUrl
        { 
            /// <summary>
            /// URL
            /// </summary>
            public static readonly string ServiceInfo = "sc/admin/serviceinfo";

            /// <summary>
            /// Paging values are fixed in the path itself, skip=0 and max=30, rather than taken
            /// from arguments.
            /// </summary>
            public static readonly string SyncFolders = "sc/admin/syncfolders?skip=0&max=30";
        }

        /// <summary>
        /// 获取机构已开启同步的文件夹列表
        /// </summary>
        /// <returns></returns>
        public SyncFoldersDTO GetSyncFolders(long folderId, string fileType)
        {
            SyncFoldersDTO syncFoldersDTO = null;
            return syncFoldersDTO;
        }

    }
}
