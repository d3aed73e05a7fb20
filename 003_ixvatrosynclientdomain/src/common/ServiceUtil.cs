/*
 * Static helpers that send HTTP GET, POST, file download and file upload requests to a remote
 * service and return the response as UTF-8 text. Each call builds a fresh MyWebClient and sends
 * the shared static Token under the "UT" header, so Token must be set before any request that
 * needs it. Each call times itself with a Stopwatch and logs the URL and elapsed milliseconds on
 * success. On failure, each call throws a new Exception whose message starts with "请求的服务无效！".
 */
using FenbeVel.ServerComponent;
using NLog;
using System;
using System.Text;

namespace ixvatro.synclient.domain.common
{
    public static class ServiceUtil
    {
        /// <summary>
        /// One logger shared by all four request methods.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 错误Token
        /// </summary>
        public static readonly string ErrorToken = "errorToken";

        /// <summary>
        /// 参数分隔符
        /// </summary>
        public static readonly string ParameterSeparator = ":";


        /// <summary>
        /// 用户认证Token
        /// </summary>
        public static readonly string UserTokenkey = "UT";

        /// <summary>
        /// 远程调用日志模板
        /// </summary>
        private static readonly string MessageTemplate = "远程服务调用： 方法名：{0}, 参数：{1}, 耗费时间：{2} \n 返回值：{3}, ";

        /// <summary>
        /// 服务器端请求的token
        /// </summary>
        public static string Token=null;

        /// <summary>
        /// http的Get方法
        /// </summary>
        /// <param name="urlString">请求地址</param>
        /// <returns>返回值字符串</returns>
        public static string getData(string urlString)
        {
            // The timing log is written only on success, because an exception skips both Stop and
            // the log call.
            System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
            time.Start();
            MyWebClient httpclient = new MyWebClient();
            httpclient.Encoding = Encoding.UTF8;
            // Token is read at call time, so a later change to it affects only requests made after
            // that change.
            httpclient.Headers.Add(UserTokenkey, Token);
            string result = "";

            try
            {
                // A relative or malformed string throws here, and the catch below wraps it like a
                // network failure.
                Uri url = new Uri(urlString, UriKind.Absolute);
                byte[] buffer = httpclient.DownloadData(url);
                // The body is always decoded as UTF-8, whatever charset the server reports.
                result = Encoding.UTF8.GetString(buffer);
            }
            catch (Exception e)
            {
                logger.Error(e.StackTrace);
                throw new Exception("请求的服务无效！", e);
            }

            time.Stop();
            // The logged method name is the fixed text "getJsonData", not "getData".
            logger.Trace(string.Format( MessageTemplate,"getJsonData", urlString, time.ElapsedMilliseconds.ToString(), result));
            return result;
        }

        /// <summary>
        /// http的Post方法
        /// </summary>
        /// <param name="urlString">请求地址</param>
        /// <param name="postJson">上传的json</param>
        /// <returns>返回值字符串</returns>
        public static string postData(string urlString, string postJson)
        {
            System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
            time.Start();
            string method = "POST";
            MyWebClient httpclient = new MyWebClient();
            // The body is always sent as JSON, so postJson should already be serialized JSON text.
            httpclient.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            httpclient.Encoding = Encoding.UTF8;
            httpclient.Headers.Add(UserTokenkey, Token);
            string result = "";

            try
            {
                Uri url = new Uri(urlString, UriKind.Absolute);
                // A null postJson makes GetBytes throw, and the catch below reports it as a
                // service failure.
                byte[] buffer = Encoding.UTF8.GetBytes(postJson);
                var buffer2 = httpclient.UploadData(url, method, buffer);
                result = Encoding.UTF8.GetString(buffer2);
                // A body exactly equal to "errorToken" counts as an authentication failure, even
                // though the HTTP call itself succeeded.
                if (result.Equals(ErrorToken))
                {
                    logger.Error("用户认证错误");
                    // This throw is caught by the catch just below, so the caller sees
                    // "请求的服务无效！用户认证无效！".
                    throw new Exception("用户认证无效！");
                }
            }
            catch (Exception e)
            {
                logger.Error("请求服务错误，错误信息："+e.Message);
                // Unlike the other methods, this rethrow keeps only the message text and attaches
                // no inner exception.
                throw new Exception("请求的服务无效！"+e.Message);
            }

            time.Stop();
            // The response body is left out of this log, unlike the Trace logs in the other
            // methods.
            logger.Debug("请求远程服务，参数： " + urlString + ",, 耗费时间： " + time.ElapsedMilliseconds);
            return result;
        }

        public static void DownloadFile(string urlString,string filename) 
        {
            System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
            time.Start();
            MyWebClient httpclient = new MyWebClient();
            httpclient.Encoding = Encoding.UTF8;
            httpclient.Headers.Add(UserTokenkey, Token);

            try
            {
                Uri url = new Uri(urlString, UriKind.Absolute);
                // The file at filename is written by the client, and no error is logged before the
                // exception is wrapped.
                httpclient.DownloadFile(url, filename);
            }
            catch (Exception e)
            {
                throw new Exception("请求的服务无效！", e);
            }

            time.Stop();
            logger.Trace(string.Format(MessageTemplate, "DownloadFile", "urlString=" + urlString + ",filename=" + filename, time.ElapsedMilliseconds.ToString(), "void"));
        }

        public static string UploadFile(string urlString, string filename) 
        {
            System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
            time.Start();
            MyWebClient httpclient = new MyWebClient();
            httpclient.Encoding = Encoding.UTF8;
            httpclient.Headers.Add(UserTokenkey, Token);

            string result = "";

            try
            {
                Uri url = new Uri(urlString, UriKind.Absolute);
                // The string urlString is passed here, so the parsed Uri above only checks that
                // the URL is absolute.
                var buffer = httpclient.UploadFile(urlString, filename);
                result = Encoding.UTF8.GetString(buffer);
            }
            catch (Exception e)
            {
                logger.Error(e.StackTrace);
                throw new Exception("请求的服务无效！", e);
            }

            time.Stop();
            logger.Trace(string.Format(MessageTemplate, "UploadFile", "urlString=" + urlString + ",filename=" + filename, time.ElapsedMilliseconds.ToString(), result));
            return result;
        }
    }
}
