/*
 * Runs requests built elsewhere, for example by RequestBuilder, against a base URL and returns a
 * typed result, raw content or a boolean. Each method creates its own RestClient, normalizes the
 * base URL with CheckBaseUrl and sets the user agent. It adds the token header from the shared
 * DomainCache.LogonDTO when that is set, plus the API version header. The typed and
 * content-returning methods pass failures to IsReDoByCheckTokenError. That method recognises token
 * errors, sets the shared DomainCache.SysIsOutClose flag and lets the call return instead of
 * throwing. MoveFolderOrFile instead maps known response texts to exceptions.
 */
using System;
using System.Linq;

using ixvatro.synclient.domain.status;
using RestSharp;
using RestSharp.Extensions;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using System.Threading;
using NLog;
using ixvatro.component;
namespace ixvatro.synclient.domain.service
{
      public abstract class ServiceBase
    {
       public readonly Logger Log = LogManager.GetCurrentClassLogger();
       
            #region protected methods

            /// <summary>
            /// The general JSON call used by services such as UserService. It is the only method
            /// that also sends the ocid, account and language headers.
            /// </summary>
            protected T Execute<T>(RestRequest request,string baseUrl) where T : new()
            {
                var client = new RestClient();
               
                client.BaseUrl = CheckBaseUrl(baseUrl);
                // RestSharp takes Timeout in milliseconds, so 300000 allows five minutes per call.
                client.Timeout = 300000;
                client.UserAgent = DomainConst.UserAgent;

                // Before logon, LogonDTO is null and the request goes out without token, ocid or
                // account headers. The version and language headers are still added.
                if (DomainCache.LogonDTO != null)
                {
                    client.AddDefaultHeader(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                    client.AddDefaultHeader(ServiceHelp.ClientOCIDKey, DomainCache.LogonDTO.ocid);
                    client.AddDefaultHeader(ServiceHelp.UserNameKey, DomainCache.LogonDTO.account);
                }
                
                client.AddDefaultHeader(ServiceHelp.ApiVersionKey, ServiceHelp.ApiVersion);
                client.AddDefaultHeader(ServiceHelp.LanguageKey, ServiceHelp.DefaultLanguage);
                 
                string resource = request.Resource;
                var response = client.Execute<T>(request);

                string resou = resource + "," + response.Content;
                // Only ErrorException is checked. A response without one returns response.Data as
                // deserialized, whatever status code the server sent. After a token error, Data is
                // returned too, and may be the type's default value.
                if (response.ErrorException != null)
                {
                    if (!IsReDoByCheckTokenError(response.ErrorMessage))
                    {
                        throw new Exception(response.ErrorMessage);  
                    }
                }
                return response.Data;
            }
            /// <summary>
            /// Returns true only when the error text contains one of the three token error codes.
            /// In that case it also sets the shared SysIsOutClose flag, which other code can read
            /// to end the session. A null error gives false.
            /// </summary>
            private bool IsReDoByCheckTokenError(string error)
            {
                bool flag = false;
                try
                {
                    if (error != null)
                    {
                        if (error.Contains("errorTokenVerified") || error.Contains("errorTokenInvalid") || error.Contains("errorTokenExpired"))
                        {
                            DomainCache.SysIsOutClose = true;
                            flag = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The catch only logs, and flag keeps its value at the point of failure. The
                    // log call itself reads DomainCache.UserInfo.userName.
                    LogHelper.WriterLog(LogHelper.LogType.REQUEST, DomainCache.UserInfo.userName, "ServiceBase", "Token过期-退出系统重新登录：" + ex.Message);
                }
                return flag;
            }
            /// <summary>
            /// 上传专用服务（客户端主动设置超时时间）
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="request"></param>
            /// <param name="baseUrl"></param>
            /// <param name="timeout"></param>
            /// <returns></returns>
            protected T ExecuteUploadTimeout<T>(RestRequest request, string baseUrl,int timeout) where T : new()
            {
                var client = new RestClient();
                client.BaseUrl = CheckBaseUrl(baseUrl);
                // The timeout comes from the caller in milliseconds, for uploads whose time
                // depends on their size. Only the token and version headers are added here.
                client.Timeout = timeout;
                client.UserAgent = DomainConst.UserAgent;
               
                if (DomainCache.LogonDTO != null)
                {
                    client.AddDefaultHeader(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                }
                client.AddDefaultHeader(ServiceHelp.ApiVersionKey, ServiceHelp.ApiVersion);
                string resource = request.Resource;
                var response = client.Execute<T>(request);
                
                // throw exception if occurred
                string resou = resource + "," + response.Content;
                if (response.ErrorException != null)
                {
                    if (!IsReDoByCheckTokenError(response.ErrorMessage))
                    {
                        // Here a non-token failure becomes a ServiceException built from the
                        // response body text. It is logged before it is thrown.
                        ServiceException serExceprion = new ServiceException(response.Content);
                        Log.Error("调用服务出错：" + serExceprion.Message);
                        throw serExceprion;
                    }
                }
                
                return response.Data;
            }

            /// <summary>
            /// To 服务4.0的接口类型
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="request"></param>
            /// <param name="baseUrl"></param>
            /// <returns></returns>
            protected T ExecuteTo40<T>(RestRequest request, string baseUrl) where T : new()
            {
                // Behaves like Execute but sends only the token and API version headers, without
                // ocid, account or language.
                var client = new RestClient();
                client.BaseUrl = CheckBaseUrl(baseUrl);
                client.Timeout = 300000;
                client.UserAgent = DomainConst.UserAgent;
                if (DomainCache.LogonDTO != null)
                {
                    client.AddDefaultHeader(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                }
                client.AddDefaultHeader(ServiceHelp.ApiVersionKey, ServiceHelp.ApiVersion);
                string resource = request.Resource;
                // Errors are checked as in Execute: a token error sets SysIsOutClose and returns
                // response.Data, any other failure throws.
                var response = client.Execute<T>(request);
                if (response.ErrorException != null)
                {
                    if (!IsReDoByCheckTokenError(response.ErrorMessage))
                    {
                        throw new Exception(response.ErrorMessage);
                    }
                }
                return response.Data;
            }

            /// <summary>
            /// 执行带返回数据流的请求服务(用于批量上传)
            /// </summary>
            /// <param name="request"></param>
            /// <param name="baseUrl"></param>
            /// <returns></returns>
            protected string ExecuteReContent(RestRequest request, string baseUrl)
            {
                // Returns the raw response text instead of a deserialized object, and never throws
                // on a failed call.
                var client = new RestClient();
                client.BaseUrl = CheckBaseUrl(baseUrl);
                client.Timeout = 300000;
                client.UserAgent = DomainConst.UserAgent;

                if (DomainCache.LogonDTO != null)
                {
                    client.AddDefaultHeader(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                }
                client.AddDefaultHeader(ServiceHelp.ApiVersionKey, ServiceHelp.ApiVersion);
                string resource = request.Resource;
                var response = client.Execute(request);

                // Called only for its side effect: a token error sets SysIsOutClose, and the
                // true/false result is discarded.
                IsReDoByCheckTokenError(response.ErrorMessage);

                return response.Content;
            }

            /// <summary>
            /// Turns the move response into true or false, or an exception. The body text is
            /// compared exactly against three server codes, each mapped to its own exception.
            /// </summary>
            protected bool MoveFolderOrFile(RestRequest request, string baseUrl)
            {
                var client = new RestClient();
                client.BaseUrl = CheckBaseUrl(baseUrl);
                client.Timeout = 300000;
                client.UserAgent = DomainConst.UserAgent;

                if (DomainCache.LogonDTO != null)
                {
                    client.AddDefaultHeader(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                }
                client.AddDefaultHeader(ServiceHelp.ApiVersionKey, ServiceHelp.ApiVersion);
                string resource = request.Resource;
                var response = client.Execute(request);
                string resou = resource + "," + response.Content;
                if (response.Content.Equals("errorNoPermission"))
                {
                    throw new Exception("同步失败，您没有该操作的权限！");
                }
                if (response.Content.Equals("errorEditSysFolder"))
                {
                    throw new Exception("同步失败，系统文件不能被删除！");
                }
                if (response.Content.Equals("errorVersionConflict"))
                {
                    throw new Exception("errorVersionConflict");
                }
                // A transport error whose message contains the fixed connection-failure text is
                // rethrown with that text, so callers can match on it.
                if (response.ErrorMessage != null && response.ErrorMessage.Contains("无法连接"))
                {
                    throw new Exception("无法连接");
                }
                // Success means "OK" appears anywhere in the body. An empty body, or any other
                // text without "OK", gives false.
                if (!string.IsNullOrEmpty(response.Content) && response.Content.Contains("OK"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Instance copies of RequestBuilder's path helpers: leading '/' and '\' are trimmed
            /// from the resource, and the base URL is given a trailing '/'.
            /// </summary>
            protected string CheckResource(string resource)
            {
                return resource.TrimStart(new[] { '/', '\\' });
            }
            protected Uri CheckBaseUrl(string urlString)
            {
                if(urlString.EndsWith("/"))
                  return new Uri(urlString);
                else
                    return new Uri(urlString + "/");
            }
            #endregion
        }
}
