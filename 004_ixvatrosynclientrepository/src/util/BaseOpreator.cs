/*
 * Filters local files found in a scan, rejecting system and temporary names and shortcut
 * extensions. Both checks compare in lower case, so "Thumbs.DB" and "LINK.LNK" are caught.
 */
using System;
using System.IO;

namespace ixvatro.synclient.repository.util
{
    /// <summary>
    /// 扫描本地文件时的文件名检查
    /// </summary>
    public class BaseOpreator
    {
        /// <summary>
        /// 不支持上传的后缀：快捷方式只在本机有意义
        /// </summary>
        private static readonly string[] UnsupportedPix = { ".lnk", ".url" };

        /// <summary>
        /// 是否参与同步。系统文件和临时文件（以"."或"~$"开头、.tmp结尾、desktop.ini、thumbs.db）返回false
        /// </summary>
        public bool IsCheckSystemFile(string fileName)
        {
            string name = fileName.ToLowerInvariant();
            // For example, "~$report.docx" and "a.TMP" return false, while "notes.txt" returns
            // true.
            return !(name.StartsWith(".") || name.StartsWith("~$") || name.EndsWith(".tmp")
                || name == "desktop.ini" || name == "thumbs.db");
        }

        /// <summary>
        /// 后缀是否支持上传
        /// </summary>
        public bool IsCheckPix(string fileName)
        {
            // A name with no extension yields "" and passes; "a.URL" yields ".url" and fails.
            return Array.IndexOf(UnsupportedPix, Path.GetExtension(fileName).ToLowerInvariant()) < 0;
        }
    }
}
