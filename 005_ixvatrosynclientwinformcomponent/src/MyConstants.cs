/*
 * Holds shared constants for the sync client and two enums, with no logic of its own. The
 * constants are URL format templates with a {0} host slot, status marks, user-facing messages,
 * root folder names, keys for cache-file and registry entries, and byte limits for uploads.
 */
namespace ixvatro.synclient.winform.component
{
   public static class MyConstants
    {
        public const string AppServiceUrlTemplate = "http://{0}/os/java";

        public const string WebUrlTemplate = "http://{0}/os";
        /// <summary>
        /// 占位符，表示应用名称
        /// </summary>
        public const string PlaceholderAll = "all";

        public const string ErrorToken = "errorToken";

        /// <summary>
        /// 错误标示
        /// </summary>
        public const string ErrorMark = "error";

        /// <summary>
        /// 成功标示
        /// </summary>
        public const string OkMark = "OK";

        /// <summary>
        /// 失败标示
        /// </summary>
        public const string FailMark = "fail";

        /// <summary>
        /// 加密解密的密钥
        /// </summary>
        public const string Key = "PLACEHOLDER_KEY0";

        public const string SystemErrorMsg = "系统异常！";

        /// <summary>
        /// Takes three format arguments in order: service name, error code, then message;
        /// string.Format with fewer than three arguments throws FormatException.
        /// </summary>
        public const string ServiceErrorMsg = "服务调用返回异常！ 服务名称：{0}， 服务返回错误码： {1}， 错误消息： {2}";

        public const string ProductName = "Synclient";

        public const string PelrafenSysnRoot = "云端同步盘";

        public const string PersonalFolder = "个人文件";

        public const string EnterpriseFolder = "企业文件";

        public const string GroupFolder = "群组文件";

        #region
        //cache file
        public const string KeyServerName = "ServiceIp";

        public const string KeyCompanyName = "CompanyName";

        public const string KeyProductName = "ProductName";

        public const string KeyAccount = "UserName";

        public const string KeyPassword = "Password";

        public const string KeySavePassword = "SavePassword";

        public const string KeyLoginTime = "LoginTime";

        public const string KeyInit = "Init";

        public const string KeyRoot = "Root";

        public const string KeyAutoLogin = "AutoLogin";

        public const string KeyNotification = "Notification";

        public const string KeyAutoUpgrade = "AutoUpgrade";

        public const string KeyMinSize = "MinSize";

        public const string KeySyncTime = "SyncTime";

        public const string KeyQuick = "Quick";

        public const string KeyFileFiltrationCondition = "FileFiltrationCondition";

        public const string KeyUpLocaDB = "UpLocaDB";

        public const string KeySyncFolderShow = "SyncFolderShow";

        #region 注册表项（透明网关）

        /// <summary>
        /// 路径
        /// </summary>
        public const string Clientinstall = @"Software\ixvatro\synclient";

        #endregion

        /// <summary>
        /// The leading dot lets the suffix be appended straight to a full file name, e.g. "a.txt"
        /// becomes "a.txt.cache".
        /// </summary>
        public const string TempFilePostfix = ".cache";

        public const int FolderLength = 60;

        public const int FileLength = 60;

        public const long maxReturn = 200;

        public const int DelayedTime = 2;

        /// <summary>
        /// 64 * 1024 * 1024 = 67,108,864 bytes (64 MiB), which is well inside int range, so int
        /// arithmetic does not overflow.
        /// </summary>
        public const int UploadMaximumBlockByte = 64 * 1024 * 1024;

        /// <summary>
        /// 10 * 1024 = 10,240 bytes, the lower bound paired with the 64 MiB upper bound above.
        /// </summary>
        public const int UploadMinimumBlockByte = 10 * 1024;
        #endregion
        #region  注册表key

        public const string SpeedLimit = "SpeedLimit";

        public const string AutoSync = "AutoSync";

        public const string FileSaveRoot = "FileSaveRoot";

        public const string MainAutoStart = "MainAutoStart";

        public const string AppRootPath = "AppRootPath";

        public const string UpdateDownloadUrl = "UpdateDownloadUrl";

        public const string ThreadNum = "ThreadNum";

        public const string KeyUploadSpeedLimit= "UploadSpeedLimit";

        public const string KeyAutoSyncTime = "AutoSyncTime";
        #endregion

        /// <summary>
        /// The value is past int.MaxValue, so it needs the L suffix and a long field; it is a
        /// little under 30 GiB (32,212,254,720 bytes).
        /// </summary>
        public const long UploadFileSizeLimit=32212254717L;

        /// <summary>
        /// The L on the first operand makes the whole product long: 100 * 1024 * 1024 = 104,857,600
        /// bytes.
        /// </summary>
        public const long ChargeUserUploadMaxiumlenght = 100L * 1024 * 1024;
    }

    /// <summary>
    /// 同步状态
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>
        /// Numbering starts at 1, so default(SyncStatus), which is 0, matches no named member.
        /// </summary>
        Runing = 1,
        Pause = 2,
    }

    /// <summary>
    /// NotDefined = 0 is what an unassigned field of this type holds by default.
    /// </summary>
    public enum PelrafenFolderType
    {
        /// <summary>
        /// 尚未定义
        /// </summary>
        NotDefined = 0,

        /// <summary>
        /// 帐号
        /// </summary>
        Account = 1,

        /// <summary>
        /// 我的文件
        /// </summary>
        Persional = 2,

        /// <summary>
        /// 同事文件夹
        /// </summary>
        Enterprise = 3,

        /// <summary>
        /// 群共享文件夹
        /// </summary>
        Group = 4,

        /// <summary>
        /// 同步文件夹
        /// </summary>
        Sync = 5
    }
}
