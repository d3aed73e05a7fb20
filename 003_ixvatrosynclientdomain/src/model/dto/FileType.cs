namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 目录类型
    /// </summary>
    public static class FileType
    {

        /// <summary>
        /// 企业文件
        /// </summary>
        public const string ENTERPRISE_FILE = "sharedisk";

        /// <summary>
        /// 个人文件
        /// </summary>
        public const string PERSONAL_FILE = "onlinedisk";

        /// <summary>
        /// 讨论组文件
        /// </summary>
        public const string CONFERENCE_DOC = "conferenceDoc";

        /// <summary>
        /// 用户图标
        /// </summary>
        public const string USER_ICON = "icon";

        /// <summary>
        /// 企业Logo
        /// </summary>
        public const string ENT_LOGO = "EntLogo";

        /// <summary>
        /// 发送文件
        /// </summary>
        public const string SEND_FILE = "sendfile";

        /// <summary>
        /// 发送语音
        /// </summary>
        public const string SEND_VOICE = "sendvoice";

        /// <summary>
        /// 备份文件
        /// </summary>
        public const string BACKUP_ENT_FILE = "backup_ent_file";


        /// <summary>
        /// 群文件夹
        /// </summary>
        public const string GROUP_FILE = "groupfile";


    }
}
