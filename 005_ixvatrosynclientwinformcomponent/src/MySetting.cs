/*
 * Typed get/set accessors over the client's INI settings. Each value is read as a string through
 * IniHelper and converted with Convert.ToBoolean or Convert.ToInt32. Keys are spread over four
 * IniHelper sections: the general section, the per-user client section, the client setting section
 * and the updater section. A getter and its setter must use the same section for a value to
 * round-trip. The password is the one value stored encrypted.
 */
using System;
using ixvatro.component;

using System.Windows.Forms;
using ixvatro.component.crypto;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.repository;
using ixvatro.synclient.repository.model;
using Newtonsoft.Json;

namespace ixvatro.synclient.winform.component
{
    public class MySetting
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 获取软件是否是第一次启动
        /// </summary>
        /// <returns></returns>
        public static string GetInit()
        {
            // Returned as raw text. Callers decide what counts as a first start.
            return IniHelper.GetValue("Init");
        }

        /// <summary>
        /// 设置软件是否是第一次启动
        /// </summary>
        /// <param name="initFlag"></param>
        public static void SetInit(string initFlag)
        {
            IniHelper.SetValue("Init", initFlag);
        }

        /// <summary>
        /// 获取是否自动登录的设置
        /// </summary>
        /// <returns></returns>
        public static bool GetAutoLogin()
        {
            // A missing key gives null, which Convert.ToBoolean reads as false. Text other than
            // "True" or "False" (ignoring case) throws FormatException. The same holds for every
            // boolean getter here.
            bool value = Convert.ToBoolean(IniHelper.GetClientUserValue("AutoLogin"));
            return value;
        }

        /// <summary>
        /// 设置是否自动登陆
        /// </summary>
        /// <param name="setValue"></param>
        public static void SetAutoLogin(bool setValue)
        {
            // bool.ToString writes "True" or "False", which GetAutoLogin parses back.
            IniHelper.SetClientUserValue("AutoLogin", setValue.ToString());
        }

        /// <summary>
        /// 获取是否开启心跳，消息推送
        /// </summary>
        /// <returns></returns>
        public static bool GetNotification()
        {
            bool value = Convert.ToBoolean(IniHelper.GetClientUserValue("Notification"));
            return value;
        }

        /// <summary>
        /// 设置是否开启消息推送
        /// </summary>
        /// <param name="setValue"></param>
        public static void SetNotification(bool setValue)
        {
            IniHelper.SetClientUserValue("Notification", setValue.ToString());
        }


        /// <summary>
        /// 获取企业云盘名
        /// </summary>
        /// <returns></returns>
        public static string GetProductName()
        {
            // There is no matching setter here.
            return IniHelper.GetValue("ProductName");
        }

        /// <summary>
        /// 获取登录密码
        /// </summary>
        /// <returns></returns>
        public static string GetPassword()
        {
            string result = "";
            // An empty or missing value returns "" without calling Decrypt.
            string password = IniHelper.GetClientUserValue("Password");
            if (!string.IsNullOrEmpty(password))
            {
                try
                {
                    result = Crypto.Decrypt(password);
                }
                catch (Exception ex)
                {
                    // A value that fails to decrypt is logged and the method returns "". Callers
                    // cannot tell this apart from having no saved password.
                    string msg = "";
                    Log.Error(msg + LogHelper.Format(ex));
                }
            }
            return result;

        }

        /// <summary>
        /// 设置密码
        /// </summary>
        /// <param name="password"></param>
        public static void SetPassword(string password)
        {
            // Stored encrypted under the same key that GetPassword decrypts. A null or empty
            // password still goes through Encrypt.
            IniHelper.SetClientUserValue("Password", Crypto.Encrypt(password));
        }

        /// <summary>
        /// 获取企业云盘名
        /// </summary>
        /// <returns></returns>
        public static string GetRoot()
        {
            // The summary repeats the one for GetProductName, but this reads "Root" from the
            // client user section.
            return IniHelper.GetClientUserValue("Root");
        }

        /// <summary>
        /// 设置企业云盘名
        /// </summary>
        /// <param name="root"></param>
        public static void SetRoot(string root)
        {
            IniHelper.SetClientUserValue("Root", root);
        }

        /// <summary>
        /// 获取登录账号
        /// </summary>
        /// <returns></returns>
        public static string GetAccount()
        {
            return IniHelper.GetClientUserValue("UserName");
        }

        /// <summary>
        /// 获取线程池预计最大访问量
        /// </summary>
        /// <returns></returns>
        public static int GetThreadNum()
        {
            // A missing key gives 0, because Convert.ToInt32(null) returns 0. Non-numeric text
            // throws.
            return Convert.ToInt32(IniHelper.GetClientUserValue("ThreadNum"));
        }

        /// <summary>
        /// 设置线程池预计最大并发访问的数量
        /// </summary>
        /// <param name="threadNum"></param>
        public static void SetThreadNum(int threadNum)
        {
            IniHelper.SetClientUserValue("ThreadNum", threadNum.ToString());
        }

        /// <summary>
        /// 设置登录账号
        /// </summary>
        /// <param name="account"></param>
        public static void SetAccount(string account)
        {
            IniHelper.SetClientUserValue("UserName", account);
        }

        /// <summary>
        /// 获取更新器启动目录
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateAppStartRoot()
        {
            // Both updater values are read from the updater section and have no setters here.
            return IniHelper.GetUpdateValue("AppRootPath");
        }

        /// <summary>
        /// 获取更新器下载地址
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateDownloadUrl()
        {
            return IniHelper.GetUpdateValue("UpdateDownloadUrl");
        }


        /// <summary>
        /// 是否保存密码
        /// </summary>
        /// <returns></returns>
        public static bool IsSavePassword()
        {
            bool value = Convert.ToBoolean(IniHelper.GetClientUserValue("SavePassword"));
            return value;
        }

        /// <summary>
        /// 设置是否保存密码
        /// </summary>
        /// <param name="isSavePassword"></param>
        public static void IsSavePassword(bool isSavePassword)
        {
            // This overload shares its name with the getter and only differs in its bool
            // parameter.
            IniHelper.SetClientUserValue("SavePassword", isSavePassword.ToString());
        }

        /// <summary>
        /// 获取服务器IP
        /// </summary>
        /// <returns></returns>
        public static string GetServerName()
        {
            return IniHelper.GetClientUserValue("ServiceIp");
        }

        /// <summary>
        /// 设置服务器IP
        /// </summary>
        /// <param name="serviceIp"></param>
        public static void SetServerName(string serviceIp)
        {
            IniHelper.SetClientUserValue("ServiceIp", serviceIp);
        }

        /// <summary>
        /// 获取主程序是否自动启动更新器
        /// </summary>
        /// <returns></returns>
        public static bool GetMainAutoStart()
        {
            // Read from the updater section, unlike most flags in this class.
            bool value = Convert.ToBoolean(IniHelper.GetUpdateValue("MainAutoStart"));
            return value;
        }

        /// <summary>
        /// 设置主程序是否自动启动更新器
        /// </summary>
        /// <param name="autoStart"></param>
        public static void SetMainAutoStart(bool autoStart)
        {
            IniHelper.SetUpdateValue("MainAutoStart", autoStart.ToString());
        }

        /// <summary>
        /// 获取是否上传本地数据库
        /// </summary>
        /// <returns></returns>
        public static bool GetUpLocaDB()
        {
            bool value = Convert.ToBoolean(IniHelper.GetValue("UpLocaDB"));
            return value;
        }

        /// <summary>
        /// 设置是否上传本地数据库
        /// </summary>
        public static void SetUpLocaDB()
        {
            // This setter takes no argument and always writes "False", so it can only switch the
            // upload off.
            IniHelper.SetValue("UpLocaDB", "False");
        }

        /// <summary>
        /// 获取最大附件值
        /// </summary>
        /// <returns></returns>
        public static string GetMinSize()
        {
            // Returned as raw text under the "MinSize" key. Callers do any numeric conversion.
            return IniHelper.GetValue("MinSize");
        }

        /// <summary>
        /// 设置最大附件值
        /// </summary>
        public static void SetMinSize(string  minSize)
        {
            IniHelper.SetValue("MinSize", minSize);
        }


        /// <summary>
        /// 獲取同步時長
        /// </summary>
        /// <returns></returns>
        public static string GetSyncTime()
        {
            // Raw text with no conversion, unlike GetAutoSyncTime, which reads a different key
            // from another section.
            return IniHelper.GetValue("SyncTime");
        }

        /// <summary>
        /// 获取是否继续下载
        /// </summary>
        /// <returns></returns>
        public static bool GetQuick()
        {
            bool value = Convert.ToBoolean(IniHelper.GetValue("Quick"));
            return value;
        }

        /// <summary>
        /// 获取是否显示同步文件夹
        /// </summary>
        /// <returns></returns>
        public static bool GetSyncFolderShow()
        {
            // Read from the general section, not the per-user one.
            bool value = Convert.ToBoolean(IniHelper.GetValue("SyncFolderShow"));
            return value;
         }

        /// <summary>
        /// 设置是否显示同步文件夹
        /// </summary>
        public static void SetSyncFolderShow(bool  isSync)
        {
            IniHelper.SetValue("SyncFolderShow", isSync.ToString());
        }

        /// <summary>
        /// 设置是否自动同步
        /// </summary>
        public static void SetAutoSync(string sutoKey)
        {
            // Written as the caller's text, but GetAutoSync parses it with Convert.ToBoolean. Only
            // "True" or "False" (ignoring case) can be read back without an exception.
            IniHelper.SetValue("AutoSync", sutoKey);
        }

        /// <summary>
        /// 获取是否自动同步
        /// </summary>
        /// <returns></returns>
        public static bool GetAutoSync()
        {
            bool value = Convert.ToBoolean(IniHelper.GetValue("AutoSync"));
            return value;
        }

        /// <summary>
        /// 获取文件过滤条件
        /// </summary>
        /// <returns></returns>
        public static string GetFileFiltrationCondition()
        {
            // Returned as stored; any parsing of the condition is left to the caller.
            return IniHelper.GetValue("FileFiltrationCondition");
        }

        /// <summary>
        /// 设置文件过滤条件
        /// </summary>
        public static void SetFileFiltrationCondition(string  str)
        {
            IniHelper.SetValue("FileFiltrationCondition", str);
        }


        /// <summary>
        /// 获取下载限速
        /// </summary>
        /// <returns></returns>
        public static int GetDownLoadSpeedLimit()
        {
            int limitSize = 0;
            try
            {
                // HttpDownload multiplies this by 1024 to cap its chunk size. A missing key yields
                // 0, since Convert.ToInt32(null) is 0. Only unparsable text falls back to 64.
                limitSize=Convert.ToInt32(IniHelper.GetClientUserValue("SpeedLimit"));
            }
            catch(Exception)
            {
                limitSize = 64;
            }
            
            return limitSize;
        }

        public static void SetUploadSeedLimit(string limitSize)
        {
            // Unlike the download limit, which lives in the client user section, the upload limit
            // is stored in the client setting section.
            IniHelper.SetClientSettingValue("UploadSpeedLimit", limitSize);
        }

        public static int  GetUploadSeedLimit()
        {
            int limitSize = 0;
            try
            {
                // Uses the same fallback as the download limit: missing gives 0, and unparsable
                // text gives 64.
                limitSize = Convert.ToInt32(IniHelper.GetClientSettingValue("UploadSpeedLimit"));
            }
            catch (Exception)
            {
                limitSize = 64;
            }
            return limitSize;
        }

        public static void SetAutoSyncTime(string autoSyncTime)
        {
            IniHelper.SetClientSettingValue("AutoSyncTime", autoSyncTime);
        }

        public static int GetAutoSyncTime()
        {
            // There is no fallback here. A missing key gives 0 and unparsable text throws.
            return Convert.ToInt32 (IniHelper.GetClientSettingValue("AutoSyncTime"));
        }


        /// <summary>
        /// 设置速度限制
        /// </summary>
        /// <param name="limitSize"></param>
        public static void SetSpeedLimit(string limitSize)
        {
            // This writes the "SpeedLimit" key read by GetDownLoadSpeedLimit. The text is stored
            // without validation, so a bad value later becomes 64.
            IniHelper.SetClientUserValue("SpeedLimit", limitSize);
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static void Save()
        {
            // Forwards to IniHelper.Save. The setters above only call IniHelper and do not call it
            // themselves.
            IniHelper.Save();
        }
    }
}
