/*
 * Reads and writes string values under one subkey of a registry root, and the root defaults to the
 * current-user hive. The subkey path and root are fixed at construction and reused by every call.
 */
using Microsoft.Win32;
using System;

namespace ixvatro.component
{
    /// <summary>
    /// 操作注册表
    /// </summary>
    public sealed class RegistryHelper
    {
        private readonly string softwareKey = String.Empty;
        private readonly RegistryKey rootRegistry = Registry.CurrentUser;


        public RegistryHelper(string softwareKey) : this(softwareKey, Registry.CurrentUser) { }

        public RegistryHelper(string softwareKey, RegistryKey rootRegistry)
        {
            this.softwareKey = softwareKey ;
            this.rootRegistry = rootRegistry;
        }


        public string GetValue(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            String returnValue = String.Empty;
            // Any failure is swallowed and leaves the empty-string result. This includes a missing
            // subkey or value, where OpenSubKey or GetValue yields null.
            try
            {
                using (RegistryKey subKey = rootRegistry.OpenSubKey(softwareKey))
                    returnValue = subKey.GetValue(key).ToString();
            }
            catch { }
            return returnValue;
        }

        public bool SaveValue(string key, string value)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (value == null) throw new ArgumentNullException("value");
            var psKey = rootRegistry.OpenSubKey(softwareKey, true);
            // A missing subkey is created here so the first save can write. Errors from the write
            // propagate as exceptions, so the returned true only signals that none occurred.
            if (psKey == null)
            {
                psKey = rootRegistry.CreateSubKey(softwareKey);
            }
            psKey.SetValue(key, value);
            psKey.Close();
            return true;
        }
    }
}
