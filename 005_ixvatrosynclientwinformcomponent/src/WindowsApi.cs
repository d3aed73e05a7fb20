/*
 * Answers two questions about a file on disk: whether another handle has it open, and which index
 * number identifies it across renames and moves. GetFileState checks this by trying to open the
 * file for exclusive reading. GetPhysicalId reads the inode through Mono.Posix on Unix. Elsewhere
 * it opens a query-only handle with CreateFile and reads the file index from
 * GetFileInformationByHandle.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ixvatro.synclient.winform.component
{
    /// <summary>
    /// 文件系统的系统调用
    /// </summary>
    public class WindowsApi
    {
        /// <summary>
        /// 文件是否被占用：不能独占打开时返回true
        /// </summary>
        public bool GetFileState(string path)
        {
            try
            {
                // FileShare.None makes the open fail while any other handle is open. A missing
                // file or folder also throws a subclass of IOException, so it reports true as
                // well. Other exceptions, such as access denial, propagate to the caller.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// 文件的物理ID，改名、移动后不变：Windows下为NTFS文件索引，Mono下为inode
        /// </summary>
        public static long GetPhysicalId(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return GetInode(path);
            }
            // Desired access 0 asks for no read or write rights, which is enough to query file
            // information. The broad sharing mode lets the open succeed while other handles hold
            // the file.
            using (SafeFileHandle handle = CreateFile(path, 0, FileShare.ReadWrite | FileShare.Delete, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero))
            {
                ByHandleFileInformation info;
                if (handle.IsInvalid || !GetFileInformationByHandle(handle, out info))
                {
                    throw new Win32Exception();
                }
                // For example, FileIndexHigh 1 and FileIndexLow 5 give 4294967301.
                return ((long)info.FileIndexHigh << 32) | info.FileIndexLow;
            }
        }

        // Kept apart so that Mono.Posix is only loaded under Mono.
        private static long GetInode(string path)
        {
            return (long)new Mono.Unix.UnixFileInfo(path).Inode;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct ByHandleFileInformation
        {
            public uint FileAttributes;
            public long CreationTime;
            public long LastAccessTime;
            public long LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, FileShare shareMode,
            IntPtr securityAttributes, FileMode creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(SafeFileHandle file, out ByHandleFileInformation info);
    }
}
