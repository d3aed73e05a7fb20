/*
 * Exception type thrown when a service call does not report success, carrying the returned status
 * code as its message.
 */
using System;

namespace ixvatro.component
{
    /// <summary>
    /// 服务调用异常，消息为服务返回的错误码
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }
}
