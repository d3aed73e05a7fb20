/*
 * Keeps process-wide session state in static fields: the server name, enterprise and user records,
 * logon result, public key and a kicked-out flag. The base URL properties are worked out on each
 * read by formatting DomainConst templates with ServerName. ServerName must therefore be set
 * before any service reads AppBaseUrl, WebBaseUrl, UploadBaseUrl or VersionCheckUrl; until then,
 * like EnterpriseInfo and UserInfo, they throw ApplicationException. Setting SysIsOutClose
 * notifies subscribers of pelrafenDomainEvent.
 */
using System;
using System.Collections.Generic;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model;

namespace ixvatro.synclient.domain
{
    /// <summary>
    /// 域的内存缓存
    /// </summary>
   public static class DomainCache
    {
        /// <summary>
        /// 服务器名称
        /// </summary>
        private static string _serverName;

        /// <summary>
        /// Null until assigned; the EnterpriseInfo getter throws while it is null, and assigning
        /// null puts it back in that state.
        /// </summary>
        private static SimpleEntDTO _enterpriseInfo;
        private static UserNewDTO _userInfo;
        private static LogonReaultDTO _logonDto;
        private static string _publicKey;
        private static bool _sysIsOutClose;
        
        /// <summary>
        /// One message shared by every guarding getter below, so all uninitialised reads report the
        /// same text.
        /// </summary>
        private static string NotInitDomainCache = "Domain Cache 没有初始化";

        #region Property List
        
        /// <summary>
        /// No guard here: reading before assignment returns null, and only the URL getters treat
        /// null as uninitialised; an empty string passes their check.
        /// </summary>
        public static string ServerName
        {
            get
            {
                return DomainCache._serverName;
            }
            set
            {
                DomainCache._serverName = value;
            }
        }

        public static SimpleEntDTO EnterpriseInfo
        {
            get
            {
                if (_enterpriseInfo == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }
                return _enterpriseInfo;
            }
            set
            {
                _enterpriseInfo = value;
            }
        }

        public static UserNewDTO UserInfo
        {
            get
            {
                if (_userInfo == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }
                return _userInfo;
            }
            set
            {
                _userInfo = value;
            }
        }
        /// <summary>
        /// Unlike EnterpriseInfo and UserInfo, this getter returns null instead of throwing when
        /// nothing has been stored.
        /// </summary>
        public static LogonReaultDTO LogonDTO
        {
            get
            {
                return _logonDto;
            }
            set
            {
                _logonDto = value;
            }
        }



        public static string AppBaseUrl
        {
            get
            {
                if (ServerName == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }
                return string.Format(DomainConst.AppServiceUrlTemplate,ServerName);
            }
        }

        public static string WebBaseUrl
        {
            get
            {
                if (ServerName == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }

                return string.Format(DomainConst.WebUrlTemplate, ServerName);
            }
        }

        public static string UploadBaseUrl
        {
            get
            {
                if (ServerName == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }
             
                return string.Format(DomainConst.UploadUrlTemplate, ServerName);
            }
        }

        /// <summary>
        /// 公钥
        /// </summary>
        public static string PublicKey
        {
            // Unguarded, unlike the URL properties: returns null until something is stored.
            get
            {
                return _publicKey;
            }
            set
            {
                _publicKey = value;
            }
        }

        public static string VersionCheckUrl {
            get
            {
                if (ServerName == null)
                {
                    throw new ApplicationException(NotInitDomainCache);
                }

                return string.Format(DomainConst.VersionCheckUrlTemplate, ServerName);
            }
        }

        /// <summary>
        /// 记录系统是否踢出状态
        /// </summary>
        public static bool SysIsOutClose
        {
            get{
                return _sysIsOutClose;
            }
            set{
                _sysIsOutClose = value;
                // Fires on every assignment, even when the value is unchanged; Invoke is called on
                // the event field directly, so a handler must be subscribed before the first set
                // or the call throws NullReferenceException.
                pelrafenDomainEvent.Invoke();// 状态变化时触发事件,由调用者处理
            }
        }
        #endregion

        /// <summary>
        /// Carries no arguments, so subscribers learn the new state only by reading SysIsOutClose.
        /// </summary>
        public static event PelrafenDomainDelegate.pelrafenDomainHandler pelrafenDomainEvent;
    }
}
