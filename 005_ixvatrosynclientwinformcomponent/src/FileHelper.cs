/*
 * Manages the on-disk state of sync folders. Each folder can hold three hidden dot-files: the
 * cloud id, a lock that lasts only while its stream stays open, and a one-byte folder-type marker.
 * WriteHiddenFile writes the id and marker files and sets the Hidden attribute, and the read
 * methods return 0 or NotDefined when a file is absent. The root folder comes from
 * MySetting.GetRoot.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ixvatro.synclient.winform.component
{
    /// <summary>
    /// 同步目录的本地文件操作。目录的云端ID、锁和目录类型存放在目录内以"."开头的文件中，扫描时跳过这些文件。
    /// </summary>
    public static class FileHelper
    {
        private const string SyncFileName = ".pelrafen";
        private const string LockFileName = ".pelrafen.lock";
        private const string BinFileName = ".pelrafen.bin";

        /// <summary>
        /// 独占锁定同步目录，调用方关闭流即解锁，锁文件随之删除
        /// </summary>
        public static FileStream OpenPelrafenLock(string folder)
        {
            // FileShare.None makes a second open of the same lock fail with IOException while the
            // first stream lives, in this or any process. DeleteOnClose removes the file when the
            // stream is disposed.
            return new FileStream(Path.Combine(folder, LockFileName), FileMode.OpenOrCreate, FileAccess.ReadWrite,
                FileShare.None, 1, FileOptions.DeleteOnClose);
        }

        /// <summary>
        /// 检查拼接到本地目录下的相对路径，绝对路径或含".."时抛出IOException
        /// </summary>
        public static string CheckRelativePath(string path)
        {
            // Both separators are split on, so "a/../b" and "a\..\b" both contain ".." and throw,
            // while "a..b" passes. Rooted paths such as "C:\x" or "\x" also throw.
            if (Path.IsPathRooted(path) || Array.IndexOf(path.Split('\\', '/'), "..") >= 0)
            {
                throw new IOException("路径无效：" + path);
            }
            return path;
        }

        /// <summary>
        /// 删除目录，目录不存在时什么也不做
        /// </summary>
        public static void SafeDeleteDirectory(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// 创建同步目录（已存在则沿用），并写入它的云端ID
        /// </summary>
        public static DirectoryInfo CreateSyncFolder(string path, long fileId)
        {
            // CreateDirectory does not fail when the folder exists, and the id file is then
            // overwritten with the new id.
            DirectoryInfo folder = Directory.CreateDirectory(path);
            WriteHiddenFile(Path.Combine(path, SyncFileName), Encoding.UTF8.GetBytes(fileId.ToString()));
            return folder;
        }

        /// <summary>
        /// 读取同步目录的云端ID，没有ID文件时返回0
        /// </summary>
        public static long ReadPelrafenSyncFile(string path)
        {
            string syncFile = Path.Combine(path, SyncFileName);
            if (!File.Exists(syncFile))
            {
                return 0;
            }
            // The id is stored as decimal text. Contents that are not a number make long.Parse
            // throw FormatException.
            return long.Parse(File.ReadAllText(syncFile));
        }

        /// <summary>
        /// 文件的MD5（小写十六进制，与Md5Help相同），读不了时返回空字符串
        /// </summary>
        public static string GetMD5(string filePath)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // BitConverter gives "0A-FF..." style output; removing dashes and lowering
                    // case yields the 32-character form Md5Help produces.
                    return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
                }
            }
            catch (Exception)
            {
                // Any failure, including a missing or locked file, gives "", so callers must test
                // for an empty result.
                return string.Empty;
            }
        }

        /// <summary>
        /// 写入目录类型标记
        /// </summary>
        public static void WriteBinFile(string folder, PelrafenFolderType folderType)
        {
            // The enum value is stored as a single byte.
            WriteHiddenFile(Path.Combine(folder, BinFileName), new byte[] { (byte)folderType });
        }

        /// <summary>
        /// 读取目录类型标记，没有标记时返回NotDefined
        /// </summary>
        public static PelrafenFolderType ReadBinFile(string path)
        {
            string binFile = Path.Combine(path, BinFileName);
            if (!File.Exists(binFile))
            {
                return PelrafenFolderType.NotDefined;
            }
            // Only the first byte is read and cast back to the enum.
            return (PelrafenFolderType)File.ReadAllBytes(binFile)[0];
        }

        /// <summary>
        /// 创建同步根目录（设置中的Root）
        /// </summary>
        public static void InitPelrafenRoot()
        {
            Directory.CreateDirectory(MySetting.GetRoot());
        }

        private static void WriteHiddenFile(string path, byte[] content)
        {
            // OpenOrCreate, because FileMode.Create refuses a hidden file on Windows.
            using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // OpenOrCreate keeps old contents, so truncating first matters: writing id "7"
                // over "12345" would otherwise leave "72345".
                fs.SetLength(0);
                fs.Write(content, 0, content.Length);
            }
            // The Hidden flag is added to the existing attributes rather than replacing them.
            File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
        }
    }
}
