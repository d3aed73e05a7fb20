/*
 * Wraps the user endpoints: logon, auto re-sign-in, logout, and reading enterprise and
 * current-user information. Each method builds its request with RequestBuilder and runs it through
 * ServiceBase.Execute. It then checks the statusCode of the BaseDTO envelope before returning the
 * data. Logon goes to DomainCache.WebBaseUrl, and every other call goes to DomainCache.AppBaseUrl.
 */
using System;
using ixvatro.synclient.domain.parameter;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.status;
using ixvatro.synclient.domain.common;
using RestSharp;
using ixvatro.component;
namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public class UserService:ServiceBase
    {
        #region api url

        /// <summary>
        /// Relative resource paths for the user calls. Logon uses Login, while the pub/user/logon
        /// path is not used here. The leading '/' in GetEnterpriseInfo is trimmed by CheckResource.
        /// </summary>
        class UserUrl
        {
            //登录
            public static readonly string Logon = "pub/user/logon";

            //登录
            public static readonly string Login = "login";

            //再次登录
            public static readonly string Relogon = "pub/user/relogon";

            //自动登录
            public static readonly string Resingnin = "pub/user/resignin";

            //退出
            public static readonly string Logout = "sc/user/logout";

            //状态模块
            public static readonly string ModulesStatus = "pub/modulestatus";

            //验证
            public static readonly string Validation = "pub/validation?key={key}&type={type}&code={code}";

            //获取账户信息
            public static readonly string GetUserInfo = "sc/user/getUserInfo";

            //企业注册
            public static readonly string Register = "pub/ent/register";

            //是否是个人登录获取用户公共信息
            public static readonly string GetCurrentUserInfo = "sc/user/current";

            //获取当前登录企业信息
            public static readonly string GetEnterpriseInfo = "/sc/entinfo";

        }

        #endregion

        /// <summary>
        /// 用户登录服务
        /// </summary>
        public LogonReaultDTO Logon(string userName, string password,bool isQuick,string ocid,bool isPublic)
        {
            // The current local time is passed through DateHelper.LocaTimeTojavaDate and sent as
            // clientTime in the logon body.
            long clientTime = DateHelper.LocaTimeTojavaDate(DateTime.Now);
            var request =RequestBuilder.CreateLogonRequest(UserUrl.Login, userName, password, isQuick, clientTime, ocid,isPublic);
            // The statusCode and a call label go to ServiceExceptions.ReDataIsOK, and data is
            // returned after that call.
            BaseDTO<LogonReaultDTO> response = Execute<BaseDTO<LogonReaultDTO>>(request, DomainCache.WebBaseUrl);
            ServiceExceptions.ReDataIsOK(response.statusCode, "UserService_Logon");
            return response.data;
        }


        public LogonReaultDTO Resingnin(string userName)
        {
            long clientTime = DateHelper.LocaTimeTojavaDate(DateTime.Now);
            var request = RequestBuilder.CreateRequest(UserUrl.Resingnin, userName,clientTime);
            // Unlike the other calls, the response is deserialized directly as LogonReaultDTO
            // without the BaseDTO envelope. No status check is made.
            var response = Execute<LogonReaultDTO>(request, DomainCache.AppBaseUrl);
            return response;
        }
        /// <summary>
        /// 退出
        /// </summary>
        public bool Logout()
        {
            var request = RequestBuilder.CreatePostRequest(UserUrl.Logout);
            var response = Execute<BaseDTO<string>>(request, DomainCache.AppBaseUrl);
            // Logout succeeds only when statusCode is exactly "OK". Any other code is logged with
            // the error text and thrown as ApplicationException.
            if ("OK" == response.statusCode)
            {
                return true;
            }
            string errorMessage = string.Format("服务调用返回异常！ 服务名称：{0}， 服务返回错误码： {1}， 错误消息： {2}"
                , "UserService.Logout", response.statusCode, response.error);
            Log.Error(errorMessage);
            throw new ApplicationException(errorMessage);
        }

        /// <summary>
        /// 获取企业信息(new api)
        /// </summary>
        public SimpleEntDTO GetEnterpriseInfo()
        {
            // A plain GET. The enterprise details come back in the BaseDTO data field after the
            // status check.
            var request = RequestBuilder.CreateGetRequest(UserUrl.GetEnterpriseInfo);
            var response = Execute<BaseDTO<SimpleEntDTO>>(request, DomainCache.AppBaseUrl);
            ServiceExceptions.ReDataIsOK(response.statusCode, "UserService_GetEnterpriseInfo");
            return response.data;
        }




        /// <summary>
        /// 获取当前账户信息
        /// </summary>
        /// <returns></returns>
        public UserNewDTO GetCurrentUserInfo()
        {

            var request = RequestBuilder.CreateGetRequest(UserUrl.GetCurrentUserInfo);
            var response = Execute<BaseDTO<UserNewDTO>>(request, DomainCache.AppBaseUrl);
            
            ServiceExceptions.ReDataIsOK(response.statusCode, "UserService_GetCurrentUserInfo");
            return response.data;
        }

    }
}
