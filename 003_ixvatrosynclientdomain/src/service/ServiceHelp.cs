/*
 * Holds the shared names and values used on the wire: header keys and their default values, the
 * {name} placeholders used by AddUrlSegment, and the multipart part names. RequestBuilder and
 * ServiceBase read these names, so changing one changes what the server receives.
 */
namespace ixvatro.synclient.domain.service
{
    public class ServiceHelp
    {
        public static readonly string ParameterSeparator = ":";
        public static readonly string UserTokenKey = "ut";
        public static readonly string ClientOCIDKey = "ocid";
        public static readonly string LanguageKey = "lang";
        public static readonly string DefaultLanguage = "zh";
        /// <summary>
        /// Being const, ApiVersion is copied into the compiled code of every caller, whereas the
        /// static readonly fields are read when the program runs.
        /// </summary>
        public const string ApiVersion = "pelrafen.v4";
        public static readonly string ApiVersionKey = "X-PELRAFEN-API-VER";

        public static readonly string UserAgentKey = "User-Agent";

        /// <summary>
        /// 用户代理：标识来自于哪种类型的平台
        /// </summary>
        public static readonly string UserAgentValue = "sync";

        public static readonly string UserNameKey = "ua";

        public static readonly string UserIdKey = "ui";

        public static readonly string EnterpriseId = "ei";

        /// <summary>
        /// FileId, FileType, ShareId, FileVersion and LinkId must match the {fileid}, {type},
        /// {shareId}, {v} and {linkid} placeholders in the request URLs.
        /// </summary>
        public static readonly string FileId = "fileid";

        public static readonly string FileType = "type";

        public static readonly string ShareId = "shareId";

        public static readonly string FileVersion = "v";

        public static readonly string LinkId = "linkid";

        public static readonly string FolderId = "folderid";

      
        public static readonly string FalseText = "false";

        public static readonly string ReceiverId = "ri";

        /// <summary>
        /// Part names for the multipart uploads: "param" carries the serialized upload parameters
        /// and "file" carries the bytes.
        /// </summary>
        public static readonly string UploadParam = "param";

        public static readonly string UploadFile = "file";




    }
}
