using System;

namespace ixvatro.synclient.winform.component
{
    public static class FormHelper
    {
        /// <summary>
        /// 程序目录下的ixvatro文件夹，存放synclient.ini；pelrafen.ini、ClientUser.ini、ClientSetting.ini在它的上一级，即程序目录
        /// </summary>
        public static string GetIxvatroRoot()
        {
            // Backslashes as the callers use them; under Mono, MONO_IOMAP=all maps them.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + "\\ixvatro";
        }
    }
}
