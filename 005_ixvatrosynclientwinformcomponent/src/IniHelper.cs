/*
 * Loads four INI files into static in-memory models when the class is first used, and serves key
 * reads and edits against them. synclient.ini is read from inside the directory returned by
 * FormHelper.GetIxvatroRoot. pelrafen.ini, ClientUser.ini and ClientSetting.ini are read from that
 * directory's parent path. Setters change only the in-memory models: Save writes all four back to
 * disk, and LoadIniData re-reads all four, dropping any edits made since the last Save.
 */
namespace ixvatro.synclient.winform.component
{
    using System;
    using System.Text;
    using IniParser;
    using IniParser.Model;

    /// <summary>
    /// All state is static, so every caller shares the same four models for the life of the
    /// process.
    /// </summary>
    public static class IniHelper
    {
        private const string ConfigFile = "synclient.ini";
        //pelrafen.ini
        private const string UpdateConfigFile = "pelrafen.ini";

        /// <summary>
        /// Model of synclient.ini, used by both GetValue overloads and both SetValue overloads;
        /// LoadIniData replaces it with a fresh model.
        /// </summary>
        private static IniData IniData;
        private static IniData UpdateIniData;
        private const string ClientUserFile = "ClientUser.ini";
        private static IniData ClientIniData;
        private const string ClientSetting = "ClientSetting.ini";
        private static IniData ClientSettingIniData;

        /// <summary>
        /// A UTF8Encoding built with no arguments emits no byte order mark, so the files Save
        /// writes are UTF-8 without a BOM.
        /// </summary>
        private static readonly System.Text.Encoding Utf8 = new System.Text.UTF8Encoding();

        /// <summary>
        /// Runs once, before the first member access. LoadIniData repeats these loading steps, so
        /// any change to paths or parser settings has to be made in both places.
        /// </summary>
        static IniHelper()
        {
            var parserIni = new FileIniDataParser();
            // Only synclient.ini is parsed with '#' as the comment marker; the other three files
            // are read by a second parser left at its default settings.
            parserIni.Parser.Configuration.CommentString = "#";
            IniData = parserIni.ReadFile(FormHelper.GetIxvatroRoot() + "\\" + ConfigFile, IniHelper.Utf8);

            //读oatos.ini
            var parserUpdateIni = new FileIniDataParser();
            var path = FormHelper.GetIxvatroRoot();
            // Cuts the root path just after its last backslash, giving the parent with a trailing
            // backslash: C:\App\Root becomes C:\App\. A root that already ends in a backslash is
            // kept as it is, and a root with no backslash yields an empty string, so the file
            // names resolve against the working directory.
            path = path.Substring(0, path.LastIndexOf("\\") + 1);
            UpdateIniData = parserUpdateIni.ReadFile(path + UpdateConfigFile, IniHelper.Utf8);

            ClientIniData = parserUpdateIni.ReadFile(path + ClientUserFile, IniHelper.Utf8);

            ClientSettingIniData = parserUpdateIni.ReadFile(path + ClientSetting, IniHelper.Utf8);
        }



        /// <summary>
        /// 获取全局的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValue(string key)
        {
            // Reads from the unnamed global section, which holds the keys that appear before any
            // [section] header.
            return IniData.Global[key];
        }

        /// <summary>
        /// 获取更新配置项
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetUpdateValue(string key)
        {
            return UpdateIniData.Global[key];
        }


        /// <summary>
        /// 获取客户端配置值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetClientUserValue(string key)
        {
            return ClientIniData.Global[key];
        }

        /// <summary>
        /// 设置客户端配置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetClientUserValue(string key, string value)
        {
            // Changes memory only; ClientUser.ini is not touched until Save runs.
            ClientIniData.Global[key] = value;
        }


        /// <summary>
        /// 更新配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetUpdateValue(string key, string value)
        {
            UpdateIniData.Global[key] = value;
        }

        /// <summary>
        /// 重新加载所有配置文件
        /// </summary>
        public static void LoadIniData()
        {
            //重新加载
            var parserIni = new FileIniDataParser();
            // Same steps as the static constructor. Any unsaved edits in all four models are
            // discarded when the new models replace them.
            parserIni.Parser.Configuration.CommentString = "#";
            IniData = parserIni.ReadFile(FormHelper.GetIxvatroRoot() + "\\" + ConfigFile, IniHelper.Utf8);

            //读oatos.ini
            var parserUpdateIni = new FileIniDataParser();
            var path = FormHelper.GetIxvatroRoot();
            path = path.Substring(0, path.LastIndexOf("\\") + 1);
            UpdateIniData = parserUpdateIni.ReadFile(path + UpdateConfigFile, IniHelper.Utf8);

            ClientIniData = parserUpdateIni.ReadFile(path + ClientUserFile, IniHelper.Utf8);

            ClientSettingIniData = parserUpdateIni.ReadFile(path + ClientSetting, IniHelper.Utf8);
        }


        /// <summary>
        /// 获取指定section的值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValue(string section, string key)
        {
            // Looks up the named section first, then the key inside it, unlike the one-argument
            // overload, which reads the global section.
            return IniData[section][key];
        }

        /// <summary>
        /// 设置IniData中全局的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetValue(string key, string value)
        {
            IniData.Global[key] = value;
        }

        /// <summary>
        /// 设置IniData中指定section的值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetValue(string section, string key, string value)
        {
            IniData[section][key] = value;
        }


        /// <summary>
        /// Reads the global section of ClientSetting.ini. Values set through SetClientSettingValue
        /// are visible here at once but persist only after Save.
        /// </summary>
        public static string GetClientSettingValue( string key)
        {
            return ClientSettingIniData.Global[key];
        }
        /// <summary>
        /// 设置客户端设置中全局的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetClientSettingValue(string key, string value)
        {
            ClientSettingIniData.Global[key] = value;
        }



        /// <summary>
        /// 保存更改
        /// </summary>
        public static void Save()
        {
            // Writes every model back whether or not it changed, replacing all four files with the
            // current in-memory content.
            var parserIni = new FileIniDataParser();
            parserIni.Parser.Configuration.CommentString = "#";
            parserIni.WriteFile(FormHelper.GetIxvatroRoot() + "\\" + ConfigFile, IniData, IniHelper.Utf8);



            //pelrafen.ini
            var parserUpdateIni = new FileIniDataParser();
            var path = FormHelper.GetIxvatroRoot();
            // Uses the same parent-path step as the loaders, so while the root is unchanged each
            // file is written back where it was read from.
            path = path.Substring(0, path.LastIndexOf("\\") + 1);
            parserUpdateIni.WriteFile(path + UpdateConfigFile, UpdateIniData, IniHelper.Utf8);

            //客户端配置ini
            parserUpdateIni.WriteFile(path + ClientUserFile, ClientIniData, IniHelper.Utf8);

            parserUpdateIni.WriteFile(path + ClientSetting, ClientSettingIniData, IniHelper.Utf8);
        }


    }
}
