/*
 * Holds the string constants the domain layer shares: URL templates whose {0} is replaced with
 * DomainCache.ServerName, the status marks compared against a response statusCode, and the
 * ServiceErrorMsg format used when a call fails.
 */
namespace ixvatro.synclient.domain
{
    /// <summary>
    /// 常量信息
    /// </summary>
    public static class DomainConst
    {
        /// <summary>
        /// 服务器URL模版
        /// </summary>
        public const string AppServiceUrlTemplate = @"http://{0}/os/java/";

        public const string WebUrlTemplate = @"http://{0}/os/";
        
        public const string UploadUrlTemplate = @"http://{0}/";

        public const string VersionCheckUrlTemplate = @"http://{0}/synclient/";

        public static readonly string WebService = "WebService";
        public static readonly string Key = "dev@host.example";
        public static readonly string UserAgent = "pelrafen-synclient";

        public const string ErrorMark = "error";

        public const string OkMark = "OK";

        public const string FailMark = "fail";

        /// <summary>
        /// Takes three arguments in order: a service label, the returned status code and the error
        /// text.
        /// </summary>
        public const string ServiceErrorMsg = "服务调用返回异常！ 服务名称：{0}， 服务返回错误码： {1}， 错误消息： {2}";
    }
}
