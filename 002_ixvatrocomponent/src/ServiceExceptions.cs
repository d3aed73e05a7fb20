/*
 * Turns a service status code into either nothing or a logged, thrown ServiceException, so callers
 * can check a reply in one call.
 */
namespace ixvatro.component
{
    /// <summary>
    /// 服务返回结果检查
    /// </summary>
    public static class ServiceExceptions
    {
        /// <summary>
        /// statusCode 不是 "OK" 时记日志并抛出以错误码为消息的 ServiceException
        /// </summary>
        public static void ReDataIsOK(string statusCode, string serviceName)
        {
            // Only the exact, case-sensitive string "OK" passes. A null code or "ok" also logs and
            // throws.
            if ("OK" != statusCode)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, serviceName, "服务返回错误码：" + statusCode);
                throw new ServiceException(statusCode);
            }
        }
    }
}
