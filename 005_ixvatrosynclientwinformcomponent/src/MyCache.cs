/*
 * Holds process-wide sync state in public static flags and counters, and lazily creates the local
 * folder layout and databases for each sync area. Folder getters build paths under the account
 * folder beneath MySetting.GetRoot, create missing directories, and tag new ones with a folder
 * type through FileHelper.WriteBinFile. Each repository getter calls its folder getter once, then
 * opens a database file in that folder, marks the file hidden and system, and caches the
 * Repository for later calls. The task queue database sits apart, under roaming application data
 * keyed by server name and account.
 */
using ixvatro.synclient.repository;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ixvatro.synclient.winform.component
{
    public static class MyCache
    {
        /// <summary>
        /// Each cached instance is assigned only when it is still null, so after the first call the
        /// same object is returned even if the root or account later changes.
        /// </summary>
        static Repository _personalRepo = null;
        static Repository _enterpriseRepo = null;
        static Repository _groupRepo = null;
        static TaskQueue _taskQueue = null;

        /// <summary>
        /// Plain public fields that any caller can read or set; nothing in this class changes them.
        /// </summary>
        public static bool isAnalysis = false;
        public static bool isUpSync = false;
        public static bool isDownSync = false;
        public static bool isDeleteSync = false;
        public static bool isAllStarSync = false;
        public static bool isPublic = false;
        public static bool isUpStop = false;
        public static bool isDownStop = false;
        public static bool isDeleteStop = false;
        public static bool isRunUpWork = false;
        public static bool isDownWork = false;
        public static bool isDeleteWork = false;
        public static int taskSumNum = 0;
        public static int taskSyncSumNum = 0;
        public static List<ixvatro.synclient.repository.model.TaskEntity> addTaskList = 
            new List<ixvatro.synclient.repository.model.TaskEntity>();

        public static string CurrentUpProcessing = String.Empty;
        public static string CurrentDownProcessing = String.Empty;
        /// <summary>
        /// FromArgb with three arguments gives a fully opaque colour with red 0, green 150 and blue
        /// 252.
        /// </summary>
        public static Color SystemThemeColor = Color.FromArgb(0, 150, 252);

        private static Repository InitRepository(string folder, string dbName)
        {
            // Only null is rejected. An empty string passes this check and then fails in
            // Directory.CreateDirectory, which throws ArgumentException for an empty path.
            if (folder == null)
                throw new ArgumentNullException("folder");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, dbName);
            // The next lines read the file's attributes, and reading Attributes of a missing file
            // throws, so the file must exist once CreateInstance returns.
            Repository repo = Repository.CreateInstance(path);
            FileInfo indexFile = new FileInfo(path);
            // The bitwise OR adds Hidden and System while keeping any attributes the file already
            // has.
            indexFile.Attributes |= FileAttributes.Hidden | FileAttributes.System;
            return repo;
        }

        private static TaskQueue InitTaskQueue()
        {
            // With server S and account A this gives %APPDATA%\Synclient\S\A, and the queue file
            // is TaskQueue.db40 inside it. Path.Combine throws if either value is null.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Synclient", MySetting.GetServerName(), MySetting.GetAccount());
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return TaskQueue.CreateInstance(Path.Combine(folder, "TaskQueue.db40"));
        }

 
        /// <summary>
        /// 获取企业云帐号目录。
        /// </summary>
        /// <returns></returns>
        public static DirectoryInfo GetAccountFolder()
        {
            // The account folder is marked only when this call creates it. An existing folder
            // keeps whatever marker it has, whereas GetRoot rewrites a marker that does not say
            // Account.
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(GetRootFolder().FullName, MySetting.GetAccount()));
            if (!folder.Exists)
            {
                folder.Create();
                FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Account);
            }
            return folder;
        }

        /// <summary>
        ///  个人云根目录
        /// </summary>
        /// <returns></returns>
        public static System.IO.DirectoryInfo GetRootFolder()
        {
            // The DirectoryInfo is built before InitPelrafenRoot runs, and callers use only its
            // FullName.
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(MySetting.GetRoot());
            if (!folder.Exists)
            {
                FileHelper.InitPelrafenRoot();
            }
            return folder;
        }

        /// <summary>
        /// 变更Oatos根目录
        /// </summary>
        /// <param name="pelrafenRoot"></param>
        public static void ChangePelrafenRoot(string pelrafenRoot)
        {
            if (String.IsNullOrEmpty(pelrafenRoot))
                throw new ArgumentNullException("pelrafenRoot");

            // Settings are persisted first, and only then is the root reinitialised.
            MySetting.Save();
            //修改了个人云目录后，需要重置下，否则显示的同步还是之前已经同步的文件信息
            FileHelper.InitPelrafenRoot();
        }

        public static System.IO.DirectoryInfo GetPersonalFolder()
        {
            string path = Path.Combine(GetAccountFolder().FullName, "个人文件" );
            DirectoryInfo folder = new DirectoryInfo(path);
            if (folder.Exists)
            {
                // An existing personal folder is re-marked whenever its stored type differs. The
                // enterprise and group getters, by contrast, mark their folders only when they
                // create them.
                if (FileHelper.ReadBinFile(path) != PelrafenFolderType.Persional)
                    FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Persional);
            }
            else
            {
                folder.Create();
                FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Persional);
            }
            return folder;
        }
        public static System.IO.DirectoryInfo GetRoot()
        {
            // A single-argument Combine returns the account folder path unchanged, so the account
            // folder itself is kept marked as Account, as GetAccountFolder marks it.
            string path = Path.Combine(GetAccountFolder().FullName);
            DirectoryInfo folder = new DirectoryInfo(path);
            if (folder.Exists) {
                if (FileHelper.ReadBinFile(path) != PelrafenFolderType.Account)
                    FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Account);
            }
            else {
                folder.Create();
                FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Account);
            }
            return folder;
        }
        /// <summary>
        ///企业云目录
        /// </summary>
        /// <returns></returns>
        public static System.IO.DirectoryInfo GetEnterpriseFolder()
        {
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(System.IO.Path.Combine(GetAccountFolder().FullName, "企业文件"));
            if (!folder.Exists)
            {
                folder.Create();
                FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Enterprise);
            }
            return folder;
        }
        /// <summary>
        ///群组目录
        /// </summary>
        /// <returns></returns>
        public static System.IO.DirectoryInfo GetGroupFolder()
        {
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(System.IO.Path.Combine(GetAccountFolder().FullName, "群组文件"));
            if (!folder.Exists)
            {
                folder.Create();
                FileHelper.WriteBinFile(folder.FullName, PelrafenFolderType.Group);
            }
            return folder;
        }


        public static Repository GetPersonalRepo()
        {
            if (_personalRepo == null)
            {
                // The database file .per.db40 lives inside the personal folder itself, and
                // InitRepository hides it there.
                _personalRepo = InitRepository(GetPersonalFolder().FullName, ".per.db40");
            }
            return _personalRepo;
        }
        public static Repository GetEnterpriseRepo()
        {
            if (_enterpriseRepo == null)
            {
                // The enterprise area uses .ent.db40 in its own folder, so the three repositories
                // never share a file.
                _enterpriseRepo = InitRepository(GetEnterpriseFolder().FullName, ".ent.db40");
            }
            return _enterpriseRepo;
        }
        public static Repository GetGroupRepo()
        {
            if (_groupRepo == null)
            {
                _groupRepo = InitRepository(GetGroupFolder().FullName, ".grp.db40");
            }
            return _groupRepo;
        }

        /// <summary>
        /// The folder path is taken from the server name and account current at the first call;
        /// later calls reuse that queue.
        /// </summary>
        public static TaskQueue GetTaskQueue()
        {
            if (_taskQueue == null)
            {
                _taskQueue = InitTaskQueue();
            }
            return _taskQueue;
        }

    }
}
