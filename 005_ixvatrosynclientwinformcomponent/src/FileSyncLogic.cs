/*
 * Reconciles one local sync folder tree with its cloud listing. Server-side renames and new
 * folders are pushed directly; uploads, downloads, deletes and error reports are queued on the
 * shared task queue in MyCache. Sync is the entry point: it pages the server listing for one
 * folder, matches server subfolders to local ones and recurses into each, creates server folders
 * for unmatched local ones, compares server files with local files, and finally queues unmatched
 * local files. Local folders are matched by the id read from their sync marker, and local files by
 * physical id or name, both checked against the personal or enterprise repository chosen by
 * FileEntityType. AddParentTask queues each task and also queues NoChange tasks for recorded
 * ancestor folders that have none, while progress counters and status text in MyCache are updated
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.IO;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.repository;
using ixvatro.synclient.repository.util;
using ixvatro.component;
using ixvatro.synclient.winform;
using NLog;
using System.ComponentModel;

namespace ixvatro.synclient.winform.component
{
    /// <summary>
    /// Instances hold only an operator helper and two settable properties. Everything a pass
    /// produces goes to MyCache counters, the repositories or the task queue, so separate passes
    /// share state only through those.
    /// </summary>
    public class FileSyncLogic
    {
        private const int MaxDepth = 65536;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so one service object is shared by every instance. Every server call here
        /// (listing, rename, new folder) goes through it.
        /// </summary>
        private static readonly FileService _fileService = new FileService();
        /// <summary>
        /// Supplies the name checks IsCheckSystemFile and IsCheckPix, used when counting local
        /// files and when deciding whether a new local file may be uploaded.
        /// </summary>
        private BaseOpreator _Opreator = new BaseOpreator();
        public DateTime StartTime { get; set; }

        public BackgroundWorker Worker { get; set; }

        /// <summary>
        /// folderId is the server id of the folder and folderName its local absolute path. Ids up
        /// to 3 are roots; see GetLocaFolderId. isNewFolder means the folder was just created on
        /// the server, so no listing is requested and all local content is treated as new.
        /// shareOperation is true inside a shared tree, and shareId is passed to every server call
        /// and task made for this folder.
        /// </summary>
        public void Sync(long folderId, string folderName, FileEntityType fileType
            , bool isRoot, bool isNewFolder, bool shareOperation, long shareId)
        {
            // Progress text starts as the bare path; later steps append status text to it or
            // replace it with a file path.
            MyCache.CurrentUpProcessing = folderName;
            FilesDTO svrFileInfo = new FilesDTO();
            // The stream returned by FileHelper.OpenPelrafenLock is held for the whole pass over
            // this folder, subfolder recursion included, and is closed in finally even when the
            // comparison throws.
            FileStream fs = FileHelper.OpenPelrafenLock(folderName);

            try
            {
                // Stays empty when isNewFolder is true. SyncLocalFolders then finds no server
                // match for any local subfolder.
                List<FileNewDTO> svrFolderList = new List<FileNewDTO>();
                if (!isNewFolder)
                {
                    // Shown while the paged listing below is fetched, which can take several
                    // requests for a large folder.
                    MyCache.CurrentUpProcessing = folderName + "-->请求云端目录结构中...";
                    // Counts entries already received and serves as the start index of the next
                    // page request.
                    Int64 offset = 0;

                    FilesDTO curDirFile;
                    do
                    {
                        // Root ids are sent as 0. Pages hold at most 200 entries. Example: 450
                        // entries arrive as pages of 200, 200 and 50; the requests start at 0, 200
                        // and 400, and the loop stops after the 50-entry page because it is below
                        // 200.
                        curDirFile = _fileService.GetFileList(GetLocaFolderId(folderId), DtoConverter.ToFileType(fileType)
                            , FileModeType.METADATA, SearchDocType.all, offset, 200, shareId);
                        if (curDirFile.files.Count > 0)
                        {
                            foreach (FileNewDTO item in curDirFile.files)
                            {
                                if (svrFileInfo.files == null)
                                {
                                    svrFileInfo.files = new List<FileNewDTO>();
                                }
                                svrFileInfo.files.Add(item);
                                // offset grows by one per entry received, not per page, so a short
                                // page ends the loop with offset equal to the total.
                                offset++;
                            }
                        }
                        else
                        {
                            // An empty first page still leaves files as an empty list, so the
                            // Count checks below never see null on this path. When the total is an
                            // exact multiple of 200, for example 400, a third request returns
                            // nothing and ends the loop.
                            if (svrFileInfo.files == null)
                            {
                                svrFileInfo.files = new List<FileNewDTO>();
                            }
                        }
                    } while (curDirFile.files.Count >= 200);
                    MyCache.CurrentUpProcessing = folderName + "-->请求云端目录结果完成...";

                    // Only entries flagged as folders go to the folder pass; files are taken from
                    // the same listing further down.
                    if (svrFileInfo != null && svrFileInfo.files.Count > 0)
                    {
                        svrFolderList = svrFileInfo.files.Where(i => i.folder == true).ToList();
                        if (svrFolderList.Any())
                        {
                            // Keeps entries whose shareOperation is null or equals "all" ignoring
                            // case, then sorts by it. The default string comparer places nulls
                            // first, so own entries come before shared ones. Example: [null,
                            // "ALL", null] is handled in the order null, null, "ALL".
                            svrFolderList = svrFolderList.FindAll(o => o.shareOperation == null || o.shareOperation.ToLower().Equals("all")).OrderBy(o => o.shareOperation).ToList();
                            // Each server folder is handled and then recursed into before the next
                            // one, so the tree is walked depth-first. SyncServerFolders may
                            // rewrite fileName and version in the entries of svrFolderList.
                            SyncServerFolders(svrFolderList, folderName, fileType, folderId, shareOperation, shareId);
                        }
                    }
                }
                // Runs after the server folders, so folders that SyncServerFolders created with
                // CreateSyncFolder(absPath, fileId) can be found in svrFolderList by that id
                // instead of being created on the server again.
                SyncLocalFolders(folderId, folderName, svrFolderList, fileType, isNewFolder, shareOperation, shareId);

                List<FileNewDTO> svrFileList = new List<FileNewDTO>();
                // The isNewFolder test must come first. For a new folder, svrFileInfo.files was
                // never assigned and is still null.
                if (!isNewFolder && svrFileInfo != null && svrFileInfo.files.Count > 0)
                {
                    // Entries with folder == false; the same listing already supplied the folders
                    // above.
                    var svrFileLists = svrFileInfo.files.Where(i => i.folder == false);

                    if (svrFileLists.Any())
                    {
                        // Same share filter and null-first ordering as the folder list.
                        svrFileList = svrFileLists.ToList().FindAll(o => o.shareOperation == null || o.shareOperation.ToLower().Equals("all")).OrderBy(o => o.shareOperation).ToList();
                        SyncServerFiles(svrFileList, folderName, fileType, folderId, shareOperation, shareId);
                    }
                }
                // Also runs when the server has no files. svrFileList is then empty, so no local
                // file finds a server match and each one is checked as either deleted on the
                // server or new.
                SyncLocalFiles(folderId, folderName, svrFileList, fileType, isNewFolder, shareId);
            }
            catch (Exception e)
            {
                // Errors are told apart only by their message text. Any other message is just
                // logged. Because every error is caught here, a failing subfolder returns to its
                // parent's loop and does not stop the parent's other folders or files.
                switch (e.Message)
                {
                    case "errorPersonalDiskDisabled":
                        // Only the flag in DomainCache.UserInfo is changed; no task is queued for
                        // this error.
                        DomainCache.UserInfo.diskEnabled = false;
                        break;
                    case "errorFolderDeleted":
                        {
                            // Only a root folder deleted on the server produces a task. fName is
                            // the part of folderName from its last backslash onward. The delete
                            // task is queued under root id 2 for personal files and 1 otherwise,
                            // the same root ids AddParentTask uses, and is committed at once.
                            if (isRoot)
                            {
                                //根目录被删除 记录待办任务 -- 任务中心提示 
                                string fName = folderName.Substring(folderName.LastIndexOf('\\'));
                                if (fileType == FileEntityType.PersonalFile)
                                {
                                    AddParentTask(2, fileType, folderId, fName,
                                    SyncMode.Delete, SyncChangeType.ServerDelete
                                    , true, 0, folderName, 0, 0, "", shareId);
                                    MyCache.GetTaskQueue().TaskCommit();
                                }
                                else
                                {
                                    AddParentTask(1, fileType, folderId, fName,
                                    SyncMode.Delete, SyncChangeType.ServerDelete
                                    , true, 0, folderName, 0, 0, "", shareId);
                                    MyCache.GetTaskQueue().TaskCommit();
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_Sync",
                   "比对目录信息异常--目录" + folderName + "--ID：" + folderId + e.Message, 3);
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// 获取本地目录ID
        /// </summary>
        /// <param name="folderid"></param>
        /// <returns></returns>
        public long GetLocaFolderId(long folderid)
        {
            // Ids 3 and below stand for root folders and are sent to the server as 0. Example: 2
            // gives 0, 3 gives 0, 57 gives 57. Used for listing requests and as the server parent
            // of new folders.
            if (folderid <= 3)
            {
                return 0;
            }
            else
            {
                return folderid;
            }
        }

        #region 检查本地文件个数

        /// <summary>
        /// 获取本地文件总数、文件夹总数
        /// </summary>
        /// <param name="parentDir"></param>
        public void GetAllFileNum(string parentDir)
        {
            // The count is added to MyCache.taskSumNum and not returned, so it builds on whatever
            // value that field already holds. Sync passes count separately in taskSyncSumNum.
            try
            {
                string[] fileList = Directory.GetFiles(parentDir);//文件列表   
                foreach (string fileName in fileList)
                {
                    FileInfo fi = new FileInfo(fileName);
                    // Only files accepted by IsCheckSystemFile are counted.
                    if (_Opreator.IsCheckSystemFile(fi.Name))
                    {
                        MyCache.taskSumNum++;
                    }
                }
                string[] diskList = Directory.GetDirectories(parentDir);//文件夹列表
                foreach (var item in diskList)
                {

                    // Every subdirectory is counted, but only those whose name is 60 characters or
                    // fewer are descended into. This matches the 60-character limit the sync
                    // passes apply to names. Example: a folder with a 61-character name adds 1 and
                    // none of its contents.
                    if (item.Substring(item.LastIndexOf('\\') + 1).Length <= 60)
                    {
                        GetAllFileNum(item);
                    }
                    MyCache.taskSumNum++;

                }
            }

            catch (Exception ex)
            {
                // Each recursive call has its own catch, so an error ends only the walk of the
                // directory where it happened. Counts already added stay in taskSumNum.
                LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_GetAllFileNum", "获取本地目录下文件文件夹总数异常：" + ex.Message, 3);
            }
        }
        #endregion


        /// <summary>
        /// Removes queued tasks of the given tree whose FileName is not among the server entries'
        /// names. With a null or empty list, every task of that tree is removed. ToDictionary
        /// throws if two server entries share a name. Matching uses the dictionary's default
        /// case-sensitive string comparison.
        /// </summary>
        public void CkeckLocaTask(FileEntityType fileType, List<FileNewDTO> svrFileList)
        {
            Dictionary<string, FileNewDTO> d = new Dictionary<string, FileNewDTO>();
            if (svrFileList != null && svrFileList.Count > 0)
            {
                d = svrFileList.ToDictionary(it => it.fileName);
            }

            TaskEntity[] entyties = fileType == FileEntityType.PersonalFile ? MyCache.GetTaskQueue().GetAllPersonalTask()
                    : MyCache.GetTaskQueue().GetAllEnterpriseTask();
            if (entyties != null)
            {
                foreach (TaskEntity entry in entyties)
                {
                    if (!d.ContainsKey(entry.FileName))
                    {
                        MyCache.GetTaskQueue().DeleteTask(entry.TaskId);
                    }
                }
            }
        }

        /// <summary>
        /// 1、易登录删除空目录
        /// </summary>
        public void DeleteFolderServerDel()
        {
            // Removes folders of the personal tree whose repository rows are marked as deleted on
            // the server, then removes those rows. Each stored path is made relative with
            // CheckRelativePath and resolved against the personal root folder.
            List<FileEntity> nameList = MyCache.GetPersonalRepo().GetAllServerDeleteEntries();
            if (nameList != null && nameList.Count > 0)
            {
                foreach (var fileEntry in nameList)
                {
                    string path = Path.Combine(MyCache.GetPersonalFolder().FullName, FileHelper.CheckRelativePath(fileEntry.Path));
                    // When the folder cannot be deleted, its database entry is kept, so the next pass
                    // still sees the folder as server-deleted and tries again.
                    try
                    {
                        FileHelper.SafeDeleteDirectory(path, true);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    MyCache.GetPersonalRepo().Delete(fileEntry.FileId);
                }
            }
        }

        /// <summary>
        /// 1.4删除空目录
        /// </summary>
        public void DeleteEntFolderServerDel()
        {
            // Enterprise counterpart of DeleteFolderServerDel. Here SafeDeleteDirectory is not
            // wrapped in a catch, so an exception leaves the loop and reaches the caller. The
            // remaining entries and their rows are left as they were.
            List<FileEntity> nameList = MyCache.GetEnterpriseRepo().GetAllServerDeleteEntries();
            if (nameList != null && nameList.Count > 0)
            {
                foreach (var fileEntry in nameList)
                {
                    string path = Path.Combine(MyCache.GetEnterpriseFolder().FullName, FileHelper.CheckRelativePath(fileEntry.Path));
                    FileHelper.SafeDeleteDirectory(path, true);
                    // Runs only after the folder delete returned, so a row is never removed while
                    // its folder is still known to exist.
                    MyCache.GetEnterpriseRepo().Delete(fileEntry.FileId);
                }
            }
        }

        #region 目录信息比较

        /// <summary>
        /// 目录信息比较
        /// </summary>
        /// <param name="svrFolderList"></param>
        /// <param name="folderName"></param>
        /// <param name="parentFolderId"></param>
        /// <param name="fileType"></param>
        private void SyncServerFolders(List<FileNewDTO> svrFolderList, string folderName, FileEntityType fileType, long parentFolderId, bool shareOperation, long inshareId)
        {
            // Local subfolders keyed by the id read from each one's marker. Folders without an id
            // above 0 do not appear here.
            Dictionary<long, DirectoryInfo> localFolderIdDict = GetLocalFolderIdDict(folderName);
            Dictionary<string, DirectoryInfo> localFolderNameDict = GetLocalFolderNameDict(folderName);

            // Each iteration ends by recursing into the folder unless a branch uses continue.
            // Conflicts, long names, failed moves and local deletes use continue, which leaves
            // that subtree alone for this pass.
            for (int i = 0; i < svrFolderList.Count; i++)
            {

                string tmpFileName = String.Empty;
                long fileId = svrFolderList[i].fileId;
                long inshareID_temp = inshareId;
                // Counts every server folder examined, including those skipped later.
                MyCache.taskSyncSumNum++;

                tmpFileName = svrFolderList[i].fileName;

                string absPath = Path.Combine(folderName, FileHelper.CheckRelativePath(tmpFileName));
                bool isShareOper = false;
                //处理分享目录，本地存在同名文件夹问题
                if (!string.IsNullOrEmpty(svrFolderList[i].shareOperation) && !shareOperation)
                {
                    tmpFileName = tmpFileName + fileId;
                    absPath = Path.Combine(folderName, FileHelper.CheckRelativePath(tmpFileName));
                    isShareOper = true;
                    inshareID_temp = svrFolderList[i].shareId;
                }
                
                // Row for this server id. It is null for a folder never recorded in the
                // repository.
                FileEntity dbItem = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetFileById(fileId)
                       : MyCache.GetEnterpriseRepo().GetFileById(fileId);

                // A local folder already carries this server id in its marker.
                if (localFolderIdDict.ContainsKey(fileId))
                {
                    // Tagged but not recorded: CreateSyncFolder is called for the server path with
                    // the id, and a row is written from the server entry.
                    if (dbItem == null)
                    {
                        DirectoryInfo notdbDirectoryInfo = FileHelper.CreateSyncFolder(absPath, fileId);
                        UpdateLocalDb(svrFolderList[i], notdbDirectoryInfo, fileType, parentFolderId);
                    }
                    else
                    {
                        DirectoryInfo localFolder = localFolderIdDict[fileId];
                        // The recorded name differs from the local name, so the folder was renamed
                        // locally since it was recorded.
                        if (!dbItem.FileName.Equals(localFolder.Name))//修改名称
                        {
                            // Renames are pushed only for folders that are neither system folders
                            // nor shared entries.
                            if (!dbItem.IsSystem && !isShareOper)
                            {
                                if (localFolder.Name.Length <= 60)
                                {
                                    // The rename is sent with the server's current version, and
                                    // the row is rewritten from the reply. The list entry takes
                                    // the new version and name. absPath is then pointed at the
                                    // local name, so the recursion below descends into the folder
                                    // that actually exists.
                                    FileNewDTO NewFolderDTO = _fileService.Rename(dbItem.FileId, localFolder.Name, svrFolderList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                    UpdateLocalDb(NewFolderDTO, localFolder, fileType, parentFolderId);
                                    svrFolderList[i].version = NewFolderDTO.version;
                                    svrFolderList[i].fileName = localFolder.Name;
                                    absPath = absPath.Substring(0, absPath.LastIndexOf("\\") + 1) + localFolder.Name;//同步下级
                                }
                                else
                                {
                                    // Names over 60 characters are not sent. A LocalRename task is
                                    // queued instead, which AddParentTask marks as failed, and the
                                    // subtree is skipped.
                                    svrFolderList[i].fileName = localFolder.Name;
                                    AddParentTask(parentFolderId, DtoConverter.ToFileEntryType(svrFolderList[i].fileType), svrFolderList[i].fileId, svrFolderList[i].fileName,
                                        SyncMode.Init, SyncChangeType.LocalRename
                                        , svrFolderList[i].folder, svrFolderList[i].version, "", svrFolderList[i].fileSize, 0, "文件夹名称过长", inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();

                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // System folders and shared entries cannot be renamed, so the
                                    // local folder is moved back to the server's name. If the move
                                    // fails, the subtree is skipped; if it succeeds, the recursion
                                    // below uses absPath.
                                    localFolder.MoveTo(absPath);
                                    LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_SyncServerFolders", "系统文件夹,共享文件夹不能被修改" + dbItem.FileName, 3);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }


                        }
                        else if (!dbItem.FileName.Equals(tmpFileName)) //大小写问题
                        {
                            try
                            {
                                localFolder.MoveTo(absPath);
                                // A fresh DirectoryInfo for the moved path, so the row records the
                                // new location and its current timestamp.
                                localFolder = new DirectoryInfo(absPath);
                                UpdateLocalDb(svrFolderList[i], localFolder, fileType, parentFolderId);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    // No local folder carries this id. doComplement decides whether a folder may
                    // be created, or an existing one taken over, at absPath.
                    bool doComplement = true;
                    svrFolderList[i].fileName = tmpFileName;
                    // A folder with the target name exists but is not tagged with this id.
                    if (Directory.Exists(absPath))
                    {
                        // For a shared entry, such a name clash is not resolved; a failed task
                        // reports it below.
                        if (isShareOper)
                        {
                            doComplement = false;
                        }
                        else
                        {
                            // If the same-named folder is tagged with another id, it is taken over
                            // only when the repository already has a row for this server id;
                            // otherwise it is reported as a clash. An untagged folder of that name
                            // leaves doComplement true and is taken over.
                            foreach (var item in localFolderIdDict)
                            {
                                if (item.Value.Name.Equals(tmpFileName))
                                {
                                    FileHelper.ReadPelrafenSyncFile(tmpFileName);

                                    if ((fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetFileById(fileId)
                                        : MyCache.GetEnterpriseRepo().GetFileById(fileId)) != null)
                                    {
                                        doComplement = true;
                                    }
                                    else
                                    {
                                        doComplement = false;
                                    }

                                    break;
                                }
                            }
                        }

                    }
                    if (doComplement)
                    {
                        // Never recorded: the folder is created or tagged at the server path and
                        // recorded.
                        if (dbItem == null)
                        {
                            DirectoryInfo localFolder = FileHelper.CreateSyncFolder(absPath, svrFolderList[i].fileId);
                            UpdateLocalDb(svrFolderList[i], localFolder, fileType, parentFolderId);
                        }
                        else if (dbItem.ParentFolderId != parentFolderId)
                        {
                            //移动问题
                            long oldFileID = dbItem.FileId;
                            // The old location is queued as a server delete under a fresh id from
                            // TaskIdGen, so the task does not reuse the server folder's id.
                            // DeleteFileList is called for the old id and the entry is stored
                            // again under the new id with Replace. The old path's marker is then
                            // rewritten with that id.
                            dbItem.FileId = TaskIdGen.NextId();
                            AddParentTask(dbItem.ParentFolderId, fileType, dbItem.FileId, dbItem.FileName,
                                       SyncMode.Delete, SyncChangeType.ServerDelete
                                        , dbItem.IsFolder, dbItem.Version, dbItem.Path, dbItem.FileSize, 0, "", inshareID_temp);
                            MyCache.GetTaskQueue().TaskCommit();
                            try
                            {
                                if (dbItem.FileType == FileEntityType.PersonalFile)
                                {
                                    MyCache.GetPersonalRepo().DeleteFileList(true, oldFileID, false);
                                    MyCache.GetPersonalRepo().Replace(dbItem);
                                }
                                else
                                {
                                    MyCache.GetEnterpriseRepo().DeleteFileList(true, oldFileID, false);
                                    MyCache.GetEnterpriseRepo().Replace(dbItem);
                                }
                                // Errors in this re-keying are ignored, so the folder is still
                                // created at its new place just below.
                                FileHelper.CreateSyncFolder(dbItem.Path, dbItem.FileId);
                            }
                            catch (Exception)
                            {
                            }
                            DirectoryInfo localFolder = FileHelper.CreateSyncFolder(absPath, svrFolderList[i].fileId);
                            UpdateLocalDb(svrFolderList[i], localFolder, fileType, parentFolderId);
                        }
                        else
                        {
                            #region old
                            // Same parent and recorded, but the recorded path is gone, so the
                            // folder was deleted locally. A Delete task for the server folder is
                            // queued, nothing is recreated, and this branch makes no TaskCommit
                            // call of its own.
                            if (!Directory.Exists(dbItem.Path))
                            {
                                //本地文件夹被删除
                                AddParentTask(parentFolderId, DtoConverter.ToFileEntryType(svrFolderList[i].fileType), svrFolderList[i].fileId, svrFolderList[i].fileName,
                                    SyncMode.Delete, SyncChangeType.LocalDelete
                                    , svrFolderList[i].folder, svrFolderList[i].version, "", svrFolderList[i].fileSize, 0, "删除云盘目录", inshareID_temp);
                                continue;
                            }
                            else
                            {
                                // Recorded under this parent and still present on disk: the folder
                                // at the server path is created or tagged, and the row is
                                // rewritten.
                                DirectoryInfo localFolder = FileHelper.CreateSyncFolder(absPath, svrFolderList[i].fileId);
                                UpdateLocalDb(svrFolderList[i], localFolder, fileType, parentFolderId);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // The name is taken by an unrelated folder. A LocalRename task, which
                        // AddParentTask marks as failed, reports the clash, and the subtree is
                        // skipped.
                        AddParentTask(parentFolderId, DtoConverter.ToFileEntryType(svrFolderList[i].fileType), svrFolderList[i].fileId, svrFolderList[i].fileName,
                                  SyncMode.Init, SyncChangeType.LocalRename
                                   , svrFolderList[i].folder, svrFolderList[i].version, "", svrFolderList[i].fileSize, 0, "本地存在相同目录", inshareID_temp);
                        MyCache.GetTaskQueue().TaskCommit();
                        LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_SyncServerFolders", "本地存在相同目录", 3);
                        continue;
                    }
                }
                // isRoot is false, so a subfolder deleted on the server never queues a root task.
                // isNewFolder is false, so the subfolder's listing is fetched. isShareOper marks
                // the subtree as shared once a shared entry has been entered.
                Sync(svrFolderList[i].fileId, absPath, fileType, false, false, isShareOper, inshareID_temp);

            }
        }
        #endregion


        #region 文件信息比较

        /// <summary>
        /// Queues one task, then makes sure each recorded ancestor folder has a task as well. The
        /// item's own task is left for the caller's TaskCommit, while ancestor tasks are committed
        /// inside this method. Returns the task built for the given item, not any ancestor task.
        /// </summary>
        public TaskEntity AddParentTask(long parentId, FileEntityType fileType, long fileId, string fileName,
                                      SyncMode syncType, SyncChangeType syncChangeType, bool isFolder,
                                      long version, string path, long fileSize, long conflictFileDownLoadSize, string errInfo, long shareId)
        {
            long folderId = 0;
            string name = string.Empty;
            string fullName = string.Empty;
            // Root id and label for each tree: 2 for personal, 1 for enterprise. name and fullName
            // are used only when the root task itself must be added.
            if (fileType == FileEntityType.PersonalFile)
            {
                folderId = 2;
                name = "个人文件";
                fullName = MyCache.GetPersonalFolder().FullName;
            }
            else
            {
                folderId = 1;
                name = "企业文件";
                fullName = MyCache.GetEnterpriseFolder().FullName;
            }

            TaskEntity parentTask = new TaskEntity();
            parentTask.FileId = fileId;
            parentTask.FileName = fileName;
            parentTask.SyncType = syncType;
            parentTask.ChangeType = syncChangeType;
            parentTask.IsFolder = isFolder;
            parentTask.Version = version;
            parentTask.ParentFolderId = parentId;
            parentTask.FileType = fileType;
            parentTask.Path = path;
            parentTask.ShareId = shareId;
            parentTask.FileSize = fileSize;
            parentTask.ConflictFileDownLoadSize = conflictFileDownLoadSize;
            if (parentTask.ChangeType == SyncChangeType.LocalRename)
            {//同名文件 任务生成后直接为异常任务 不能进行其他操作
                parentTask.TaskStatus = TaskStatus.Failed;
            }
            //上传文档预览不支持 taskStatus修改
            if (parentTask.ChangeType == SyncChangeType.LocalNew && parentTask.SyncType == SyncMode.Init)
            {
                parentTask.TaskStatus = TaskStatus.Ignore;
            }

            parentTask.TaskErrInfo = errInfo;

            // IgnoreSame is set only for LocalModify tasks.
            if (parentTask.ChangeType == SyncChangeType.LocalModify)
            {
                parentTask.IgnoreSame = true;
            }

            MyCache.GetTaskQueue().AddTask(parentTask);
            // Example: a file in folder 57, whose row has parent 40, whose row has parent 2, and
            // root 2 has no row. The call for the file adds its task and, since 57 has no task,
            // calls itself for 57 with parent 40. That call finds no row for 40's parent, so it
            // sets parent 2 in memory and calls itself for 40. The call for 40 finds no row for 2
            // and adds the root task with parent 0, which ends the walk.
            if (parentId > 0)
            {
                FileEntity parentFileEntry = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetFileById(parentId)
                    : MyCache.GetEnterpriseRepo().GetFileById(parentId);
                if (parentFileEntry != null)
                {
                    // An ancestor that already has a task ends the walk, so further files in the
                    // same folder add only their own task.
                    if (MyCache.GetTaskQueue().GetTaskByFileId(parentFileEntry.FileId) == null)
                    {
                        FileEntity grandParentFileEntry = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetFileById(parentFileEntry.ParentFolderId)
                            : MyCache.GetEnterpriseRepo().GetFileById(parentFileEntry.ParentFolderId);
                        if (grandParentFileEntry == null)
                        {
                            // Changes only the in-memory entity, never the repository, so the
                            // parent hangs directly under the root in the queued task.
                            parentFileEntry.ParentFolderId = folderId;
                        }
                        AddParentTask(parentFileEntry.ParentFolderId, fileType, parentFileEntry.FileId, parentFileEntry.FileName,
                               SyncMode.Init, SyncChangeType.NoChange
                               , true, parentFileEntry.Version, parentFileEntry.Path, parentFileEntry.FileSize, 0, "", shareId);
                        MyCache.GetTaskQueue().TaskCommit();
                    }
                }
                else
                {
                    // The parent id has no row, because it is a root id or unknown. The tree's
                    // root task is added once, with parent 0, so the recursion stops there.
                    if (MyCache.GetTaskQueue().GetTaskByFileId(folderId) == null)
                    {
                        AddParentTask(0,
                          fileType,
                          folderId,
                          name,
                          SyncMode.Init, SyncChangeType.NoChange
                          , true, 0, fullName, 0, 0, "", shareId);
                        MyCache.GetTaskQueue().TaskCommit();
                    }
                }
            }
            return parentTask;

        }

        /// <summary>
        /// 文件信息比较
        /// </summary>
        /// <param name="svrFileList"></param>
        /// <param name="folderName"></param>
        /// <param name="fileType"></param>
        /// <param name="parentId"></param>
        private void SyncServerFiles(List<FileNewDTO> svrFileList, string folderName
            , FileEntityType fileType, long parentId, bool shareOperation, long inshareId)
        {
            // Local files of this folder keyed by physical id and by name. Both skip names
            // starting with a dot or ending in .cache. repo is the repository for this tree.
            Dictionary<long, FileInfo> localFileIdDict = GetLocalFileIdDict(folderName);
            Dictionary<string, FileInfo> localFileNameDict = GetLocalFileNameDict(folderName);
            Repository repo = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo() : MyCache.GetEnterpriseRepo();
            // Each server file is matched first by its expected local name, then through its row
            // by physical id or recorded name. Most branches queue a task and commit it at once.
            for (int i = 0; i < svrFileList.Count; i++)
            {
                //基础参数开始
                string fileName = svrFileList[i].fileName;
                long fileId = svrFileList[i].fileId;
                int index = svrFileList[i].fileName.LastIndexOf('.');
                string houzhui = string.Empty;
                bool shareIsmake = false;
                long inshareID_temp = inshareId;
                //分享出来的文件或文件夹区分adAJG.jpg.png
                //且使用则链接，方便后面判断，视为文件包含后缀
                if (index > -1)
                {
                    //处理分享目录，本地存在同名文件夹问题
                    if (!string.IsNullOrEmpty(svrFileList[i].shareOperation) && !shareOperation)
                    {
                        // The id goes before the last extension. Example: "photo.jpg" with id 9
                        // becomes "photo9.jpg", and "a.b.c" becomes "a.b9.c".
                        string p1 = fileName.Substring(0, index);
                        houzhui = fileName.Substring(index);
                        fileName = p1 + fileId + houzhui;
                        shareIsmake = true;
                        inshareID_temp = svrFileList[i].shareId;
                    }
                }
                else //文件夹是APP后缀情况
                {
                    //处理分享目录，本地存在同名文件问题
                    if (!string.IsNullOrEmpty(svrFileList[i].shareOperation) && !shareOperation)
                    {
                        // Without a dot, the id is appended: "README" with id 9 becomes "README9".
                        fileName = fileName + fileId;
                        shareIsmake = true;
                    }
                }
                string filePath = Path.Combine(folderName, FileHelper.CheckRelativePath(fileName));
                //进度条计算
                MyCache.CurrentUpProcessing = filePath;
                //基础参数结束


                if (localFileNameDict.ContainsKey(fileName))
                {
                    FileInfo loaclFile = localFileNameDict[fileName];
                    string localMd5 = string.Empty;

                    FileEntity dbitem = repo.GetFileById(svrFileList[i].fileId);
                    // A shared entry whose expected name is taken but which was never recorded is
                    // skipped without counting or queuing. Own entries are always examined.
                    if ((shareIsmake && dbitem != null)
                        || !shareIsmake)
                    {
                        MyCache.taskSyncSumNum++;
                        // localMd5 is taken from the row when the row exists and the local
                        // timestamp equals the recorded one. With no row, the file is hashed now.
                        // A row with a changed timestamp gives no hash here, and when localMd5
                        // does not match the server hash, the comparison below decides.
                        if (dbitem != null && dbitem.FileId == svrFileList[i].fileId)
                        {
                            if (loaclFile.LastWriteTime == dbitem.LastWriteTime)
                            {
                                localMd5 = dbitem.Md5;
                            }
                        }
                        else
                        {
                            localMd5 = FileHelper.GetMD5(loaclFile.FullName);
                        }
                        // Hashes compared ignoring case. A match means the content is already in
                        // sync, so only the row is refreshed from the server entry with the file's
                        // physical id and path.
                        if (localMd5.Equals(svrFileList[i].MD5, StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateLocalDb(svrFileList[i], loaclFile, fileType, string.Empty, parentId);
                        }
                        else
                        {

                            if (dbitem != null)
                            {
                                if (dbitem.FileId == svrFileList[i].fileId)
                                {
                                    FileEntity mydbitem = repo.GetFileById(svrFileList[i].fileId);
                                    string localMdnewmd5 = string.Empty;
                                    // Decides from the row's timestamp and hashes which side
                                    // changed. NoChange, or any value without a case below, queues
                                    // nothing. Every path through this block ends with continue.
                                    SyncChangeType syncChangeType = CompareServerItemLocalFileContent(svrFileList[i], mydbitem, loaclFile, ref localMdnewmd5);
                                    // 修改上次下载成功后 md5变化
                                    switch (syncChangeType)
                                    {
                                        // Local edit only: upload under the current local name
                                        // (fileName, which carries any share suffix), with the
                                        // local length as size.
                                        case SyncChangeType.LocalModify:
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Upload,
                                                SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, loaclFile.Length, 0, "",
                                                inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                            break;
                                        case SyncChangeType.ServerModify:
                                            //下载更新本地
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Download,
                                                SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + svrFileList[i].fileName, svrFileList[i].fileSize, 0, "",
                                                inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                            break;
                                        // A change on both sides becomes a conflict upload
                                        // carrying the local length as size and the server size as
                                        // ConflictFileDownLoadSize.
                                        case (SyncChangeType.LocalModify | SyncChangeType.ServerModify):
                                            //md5改变 需要创建冲突文件
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Upload,
                                                SyncChangeType.ConflictFile
                                                , false, svrFileList[i].version, folderName + "\\" + svrFileList[i].fileName, loaclFile.Length, svrFileList[i].fileSize, ""
                                                , inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                            break;
                                    }
                                    continue;

                                }
                                else
                                {
                                    // Row under another id: the server entry is treated as changed
                                    // and downloaded.
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Download,
                                                SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + svrFileList[i].fileName, svrFileList[i].fileSize, 0, ""
                                                , inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                }

                            }
                            else
                            {
                                // Same name, different content and no record to tell which side
                                // changed, so a conflict upload is queued carrying both sizes.
                                AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Upload,
                                                SyncChangeType.ConflictFile, false, svrFileList[i].version, folderName + "\\" + svrFileList[i].fileName, loaclFile.Length, svrFileList[i].fileSize, ""
                                                , inshareID_temp);
                                MyCache.GetTaskQueue().TaskCommit();
                            }
                        }
                    }

                }
                else
                {
                    // No local file exists under the expected name; the row decides whether it was
                    // renamed, moved, deleted or never downloaded.
                    FileEntity entry = repo.GetFileById(svrFileList[i].fileId);

                    if (entry != null)
                    {
                        // dbFileName is the recorded name with the share suffix applied. The file
                        // is still found if its physical id is present (renamed in this folder) or
                        // the recorded name still exists.
                        string dbFileName = GetTmpFileName(entry.FileName, entry.FileId, shareIsmake);
                        //判断是物理ID修改还是本地删除
                        if (localFileIdDict.ContainsKey(entry.PhysicalId) || localFileNameDict.ContainsKey(dbFileName))
                        {
                            MyCache.taskSyncSumNum++;
                            string localfileMd5 = string.Empty;
                            FileInfo localFile = null;
                            // The physical id takes precedence over the name, so a file renamed in
                            // place is still paired with its row.
                            if (localFileIdDict.ContainsKey(entry.PhysicalId))
                            {
                                localFile = localFileIdDict[entry.PhysicalId];
                            }
                            else
                            {
                                localFile = localFileNameDict[dbFileName];
                            }

                            // The four-flag result picks one case below, and every case ends with
                            // continue.
                            SyncChangeType syncChangeType = CompareServerItemDbItemLocalFile(svrFileList[i], entry
                                , localFile, shareIsmake, ref localfileMd5);

                            switch (syncChangeType)
                            {
                                case SyncChangeType.LocalRename:
                                    //重命名复原——只复原名称（处理文件夹APP后缀命名问题)
                                    index = localFile.Name.LastIndexOf('.');

                                    // A local rename is pushed to the server only when the name
                                    // contains a dot and the entry is not shared; other renames
                                    // are undone by moving the file back to filePath. Names over
                                    // 60 characters are not sent; an Init LocalNew task carrying
                                    // the error text is queued, and AddParentTask marks it as
                                    // ignored.
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            // The content is unchanged, so the previously stored
                                            // Md5 is kept on the rewritten row. This call uses
                                            // entry.Version; the other rename cases use the server
                                            // entry's version.
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, entry.Version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            UpdateLocalDb(dto, localFile, fileType, entry.Md5, parentId);
                                            svrFileList[i].version = dto.version;
                                        }
                                        else
                                        {
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, localFile.Name,
                                               SyncMode.Init, SyncChangeType.LocalNew
                                                , false, 0, localFile.FullName, localFile.Length, 0, "文件名称过长", inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                        }
                                        // The list entry takes the local name, whether or not the
                                        // rename reached the server.
                                        svrFileList[i].fileName = localFile.Name;
                                        continue;
                                    }
                                    else
                                    {
                                        //移动
                                        localFile.MoveTo(filePath);
                                        // FileInfo.MoveTo points localFile at its new path, so the
                                        // row records the moved location.
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        continue;
                                    }

                                // Local edit without any rename: upload under the expected name.
                                case SyncChangeType.LocalModify:
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                 SyncMode.Upload,
                                                 SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, 0, "",
                                                inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // The server renamed the file: the local file takes the server
                                // name and the row is rewritten.
                                case SyncChangeType.ServerRename:
                                    //文件更改名称
                                    localFile.MoveTo(filePath);
                                    UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    continue;
                                // Server content changed and names agree: download into the
                                // expected name.
                                case SyncChangeType.ServerModify:
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, fileName,
                                           SyncMode.Download,
                                           SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                               inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Local edit plus local rename. With a dot, the rename is pushed
                                // first and the upload goes out under the name and version the
                                // server returned, while shared entries are moved back and then
                                // uploaded. Long names get an ignored LocalNew task and no upload.
                                // Without a dot, the file is moved back, uploaded, and then the
                                // row is rewritten.
                                case (SyncChangeType.LocalModify | SyncChangeType.LocalRename):
                                    index = localFile.Name.LastIndexOf('.');

                                    if (index > -1)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            if (!shareIsmake)
                                            {
                                                FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                                UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                                svrFileList[i].version = dto.version;
                                                AddParentTask(parentId, fileType, dto.fileId, dto.fileName,
                                                    SyncMode.Upload,
                                                    SyncChangeType.LocalModify, false, dto.version, folderName + "\\" + dto.fileName, localFile.Length, 0, "",
                                                    inshareID_temp);
                                            }
                                            else
                                            {
                                                //文件更改名称
                                                localFile.MoveTo(filePath);
                                                AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                    SyncMode.Upload,
                                                    SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, 0, "",
                                                    inshareID_temp);
                                            }
                                            MyCache.GetTaskQueue().TaskCommit();
                                        }
                                        else
                                        {
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, localFile.Name,
                                               SyncMode.Init, SyncChangeType.LocalNew
                                                , false, 0, localFile.FullName, localFile.Length, 0, "文件名称过长", inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                        continue;
                                    }
                                    else
                                    {
                                        //文件更改名称
                                        localFile.MoveTo(filePath);
                                        AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                SyncMode.Upload,
                                                SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, 0, "",
                                                inshareID_temp);
                                        MyCache.GetTaskQueue().TaskCommit();
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        continue;
                                    }
                                // Both sides renamed. The local name wins when it has a dot and
                                // the entry is not shared; otherwise the file is moved to the
                                // server name.
                                case (SyncChangeType.LocalRename | SyncChangeType.ServerRename):
                                    index = localFile.Name.LastIndexOf('.');

                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            UpdateLocalDb(dto, localFile, fileType, entry.Md5, parentId);
                                            svrFileList[i].version = dto.version;
                                        }
                                        else
                                        {
                                            AddParentTask(parentId, fileType, svrFileList[i].fileId, localFile.Name,
                                               SyncMode.Init, SyncChangeType.LocalNew
                                                , false, 0, localFile.FullName, localFile.Length, 0, "文件名称过长", inshareID_temp);
                                            MyCache.GetTaskQueue().TaskCommit();
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                        continue;
                                    }
                                    else
                                    {
                                        //移动
                                        localFile.MoveTo(filePath);
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        continue;
                                    }
                                case (SyncChangeType.LocalRename | SyncChangeType.ServerModify):
                                    //云盘修改名称 md5相同
                                    index = localFile.Name.LastIndexOf('.');
                                    // Any allowed rename is pushed first. The local file is then
                                    // deleted and the server content downloaded under the expected
                                    // name; a failed delete is only logged and the download is
                                    // still queued. The long-name branch commits without adding a
                                    // task of its own.
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                            svrFileList[i].version = dto.version;
                                        }
                                        else
                                        {
                                            MyCache.GetTaskQueue().TaskCommit();
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                    }

                                    //补全上传
                                    try
                                    {
                                        File.Delete(localFile.FullName);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_SyncServerFiles", "文件比对时本地文件名修改没后缀时，"
                                            + "云盘MD5更改时删除本地没有后缀名文件失败:" + ex.Message, 3);
                                    }

                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, fileName,
                                       SyncMode.Download,
                                      SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                          inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Local edit with a server rename: the file takes the server name,
                                // the row is rewritten, then the edited content is uploaded under
                                // that name.
                                case (SyncChangeType.LocalModify | SyncChangeType.ServerRename):
                                    //补全上传
                                    localFile.MoveTo(filePath);
                                    UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                       SyncMode.Upload,
                                        SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, 0, "",
                                           inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // The server changed both name and content, so the local copy is
                                // discarded and the new content downloaded under the expected
                                // name. A failed delete is logged and the download is still
                                // queued.
                                case (SyncChangeType.ServerModify | SyncChangeType.ServerRename):
                                    try
                                    {
                                        File.Delete(localFile.FullName);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_SyncServerFiles", "文件比对时云盘名称修改MD5更改时，删除本地文件失败" + ex.Message, 3);
                                    }
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, fileName,
                                       SyncMode.Download,
                                       SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                           inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Renames are handled as in the other local-rename cases, except
                                // that names over 60 characters are moved back to the server name
                                // instead of being reported. The local edit is then uploaded.
                                case (SyncChangeType.LocalModify | SyncChangeType.ServerRename | SyncChangeType.LocalRename):
                                    index = localFile.Name.LastIndexOf('.');
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            svrFileList[i].version = dto.version;
                                            UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                        }
                                        else
                                        {
                                            localFile.MoveTo(filePath);
                                            UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                    }
                                    else
                                    {
                                        localFile.MoveTo(filePath);
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    }
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                                 SyncMode.Upload,
                                      SyncChangeType.LocalModify, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, 0, "",
                                          inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Same rename handling, then a conflict upload carrying the local
                                // length and the server size, since both contents changed.
                                case (SyncChangeType.LocalModify | SyncChangeType.ServerModify | SyncChangeType.LocalRename):
                                    index = localFile.Name.LastIndexOf('.');
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            svrFileList[i].version = dto.version;
                                            UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                        }
                                        else
                                        {
                                            //移动
                                            localFile.MoveTo(filePath);
                                            UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                    }
                                    else
                                    {
                                        //移动
                                        localFile.MoveTo(filePath);
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    }

                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                      SyncMode.Upload,
                                        SyncChangeType.ConflictFile, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, svrFileList[i].fileSize, "",
                                           inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // The server name wins. The row's Md5 is overwritten with the
                                // previously stored value, and then a conflict upload is queued.
                                case (SyncChangeType.LocalModify | SyncChangeType.ServerModify | SyncChangeType.ServerRename):
                                    localFile.MoveTo(filePath);
                                    UpdateLocalDb(svrFileList[i], localFile, fileType, entry.Md5, parentId);
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                        SyncMode.Upload,
                                        SyncChangeType.ConflictFile, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, svrFileList[i].fileSize, "",
                                            inshareID_temp
                                        );
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Rename handling as above, then the server content is downloaded.
                                // In this case the local file is not deleted beforehand.
                                case (SyncChangeType.LocalRename | SyncChangeType.ServerModify | SyncChangeType.ServerRename):
                                    index = localFile.Name.LastIndexOf('.');
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            svrFileList[i].version = dto.version;
                                            UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                        }
                                        else
                                        {
                                            localFile.MoveTo(filePath);
                                            UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                    }
                                    else
                                    {
                                        localFile.MoveTo(filePath);
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    }
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                        SyncMode.Download,
                                        SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                            inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // All four flags set: rename handling as above, then a conflict
                                // upload carrying both sizes.
                                case (SyncChangeType.LocalModify | SyncChangeType.LocalRename | SyncChangeType.ServerModify | SyncChangeType.ServerRename):
                                    index = localFile.Name.LastIndexOf('.');
                                    if (index > -1 && !shareIsmake)
                                    {
                                        if (localFile.Name.Length <= 60)
                                        {
                                            FileNewDTO dto = _fileService.Rename(entry.FileId, localFile.Name, svrFileList[i].version, DtoConverter.ToFileType(fileType), inshareID_temp);
                                            svrFileList[i].version = dto.version;
                                            UpdateLocalDb(dto, localFile, fileType, string.Empty, parentId);
                                        }
                                        else
                                        {
                                            localFile.MoveTo(filePath);
                                            UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                        }
                                        svrFileList[i].fileName = localFile.Name;
                                    }
                                    else
                                    {
                                        localFile.MoveTo(filePath);
                                        UpdateLocalDb(svrFileList[i], localFile, fileType, string.Empty, parentId);
                                    }
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                        SyncMode.Upload,
                                        SyncChangeType.ConflictFile, false, svrFileList[i].version, folderName + "\\" + fileName, localFile.Length, svrFileList[i].fileSize, "",
                                            inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                    continue;
                                // Any combination not listed, NoChange included, does nothing.
                                default:
                                    continue;
                            }

                        }
                        else
                        {
                            // Recorded, but not found locally by physical id or by name.
                            if (!shareIsmake)
                            {
                                // A missing recorded path means the file was deleted locally, so
                                // the deletion is sent to the server. If the recorded path still
                                // exists outside this folder's lookups, the file is downloaded
                                // here again.
                                if (!File.Exists(entry.Path))
                                {//删除云盘
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                        SyncMode.Delete,
                                        SyncChangeType.LocalDelete, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                            inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                }
                                else
                                {
                                    AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                         SyncMode.Download,
                                         SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                             inshareID_temp);
                                    MyCache.GetTaskQueue().TaskCommit();
                                }
                            }
                            else
                            {
                                // Shared entries are never deleted from here; they are downloaded
                                // again.
                                AddParentTask(parentId, fileType, svrFileList[i].fileId, svrFileList[i].fileName,
                                         SyncMode.Download,
                                         SyncChangeType.ServerModify, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                             inshareID_temp);
                                MyCache.GetTaskQueue().TaskCommit();
                            }
                        }
                    }
                    else
                    {
                        // Never recorded and not present locally: new on the server, so it is
                        // downloaded.
                        AddParentTask(parentId, fileType, svrFileList[i].fileId, fileName,
                            SyncMode.Download,
                            SyncChangeType.ServerNew, false, svrFileList[i].version, folderName + "\\" + fileName, svrFileList[i].fileSize, 0, "",
                                inshareID_temp);
                        MyCache.GetTaskQueue().TaskCommit();
                    }
                }
            }
        }


        #endregion


        #region 生成任务信息

        /// <summary>
        /// Gives the local name under which a file is expected: unchanged for own entries, and for
        /// shared ones with the id inserted before the last extension, or appended when there is
        /// none. This is the same rule SyncServerFiles applies. Example: ("a.txt", 7, true) gives
        /// "a7.txt"; ("a.txt", 7, false) gives "a.txt".
        /// </summary>
        private static string GetTmpFileName(string fileName, long fileId, bool shareOperation)
        {
            if (shareOperation)
            {
                int index = fileName.LastIndexOf('.');
                string houzhui = string.Empty;
                if (index > -1)
                {
                    string p1 = fileName.Substring(0, index);
                    houzhui = fileName.Substring(index);
                    fileName = p1 + fileId + houzhui;
                }
                else
                {
                    fileName = fileName + fileId;
                }
            }

            return fileName;
        }


        /// <summary>
        /// Looks for local subfolders that this folder's server listing lacks. Folders whose marker
        /// id appears in svrFolderList are left alone. With isNewFolder, each local subfolder is
        /// created on the server.
        /// </summary>
        private void SyncLocalFolders(long parentId, string folderName, List<FileNewDTO> svrFolderList, FileEntityType fileType, bool isNewFolder, bool shareOperation, long shareId)
        {
            Dictionary<string, DirectoryInfo> localFolderNameDict = GetLocalFolderNameDict(folderName);
            foreach (KeyValuePair<string, DirectoryInfo> pair in localFolderNameDict)
            {
                DirectoryInfo localFolder = pair.Value;
                if (!isNewFolder)
                {
                    // The marker id is looked up among the server folders of this listing, which
                    // already carry any changes made by SyncServerFolders.
                    long folderId = FileHelper.ReadPelrafenSyncFile(localFolder.FullName);
                    List<FileNewDTO> list = svrFolderList.FindAll((o => o.fileId == folderId));
                    if (list == null || list.Count <= 0)
                    {
                        MyCache.taskSyncSumNum++;
                        // The row is looked up with GetFileByPentIdAndId(folderId, parentId). A
                        // row with no pending task means the folder was deleted on the server; no
                        // row means it is new locally.
                        FileEntity entry = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetFileByPentIdAndId(folderId, parentId)
                            : MyCache.GetEnterpriseRepo().GetFileByPentIdAndId(folderId, parentId);
                        if (entry != null)
                        {
                            if (MyCache.GetTaskQueue().GetTaskByFileId(entry.FileId) == null)
                            {
                                // The server delete is queued under a fresh id, then the row and
                                // the marker at entry.Path are re-keyed to that id, as
                                // SyncServerFolders does for moved folders. The task is committed
                                // before the re-keying, and errors in the re-keying are ignored.
                                long oldFileID = entry.FileId;
                                entry.FileId = TaskIdGen.NextId();
                                AddParentTask(parentId, fileType, entry.FileId, entry.FileName,
                                   SyncMode.Delete, SyncChangeType.ServerDelete
                                    , entry.IsFolder, entry.Version, localFolder.FullName, entry.FileSize, 0, "", shareId);
                                MyCache.GetTaskQueue().TaskCommit();
                                try
                                {
                                    if (entry.FileType == FileEntityType.PersonalFile)
                                    {
                                        MyCache.GetPersonalRepo().DeleteFileList(true, oldFileID, false);
                                        MyCache.GetPersonalRepo().Replace(entry);
                                    }
                                    else
                                    {
                                        MyCache.GetEnterpriseRepo().DeleteFileList(true, oldFileID, false);
                                        MyCache.GetEnterpriseRepo().Replace(entry);
                                    }
                                    FileHelper.CreateSyncFolder(entry.Path, entry.FileId);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            // Created under the server parent as mapped by GetLocaFolderId (roots
                            // become 0), while the row keeps the unmapped parentId.
                            NewFolder(GetLocaFolderId(parentId), localFolder.Name, fileType, localFolder.FullName, shareOperation, shareId, parentId);
                        }
                    }
                }
                else
                {
                    MyCache.taskSyncSumNum++;
                    NewFolder(GetLocaFolderId(parentId), localFolder.Name, fileType, localFolder.FullName, shareOperation, shareId, parentId);
                }
            }
        }

        /// <summary>
        /// Creates a local folder on the server, records it, tags the local folder with the
        /// returned id, then syncs its contents with isNewFolder true. Each of its subfolders is
        /// therefore created the same way and its files are queued as new. parentId is sent to the
        /// server; oldFolderID is stored as the parent in the row and in tasks.
        /// </summary>
        private void NewFolder(long parentId, string newFolderName,
            FileEntityType fileType, string curPath, bool shareOperation, long shareId, long oldFolderID)
        {
            if (newFolderName.Length <= 60)
            {
                FileNewDTO dto = _fileService.NewFolder(parentId, newFolderName
                , DtoConverter.ToFileType(fileType), shareId);
                // The row takes its path from the local folder, not from anything returned by the
                // server.
                FileEntity entry = DtoConverter.ToFileEntry(dto, oldFolderID);
                entry.Path = curPath;
                if (fileType == FileEntityType.PersonalFile)
                {
                    MyCache.GetPersonalRepo().Replace(entry);
                }
                else
                {
                    MyCache.GetEnterpriseRepo().Replace(entry);
                }
                FileHelper.CreateSyncFolder(curPath, dto.fileId);
                // Recursion with isNewFolder true skips the server listing, since the folder was
                // just created and is empty on the server.
                Sync(dto.fileId, curPath, fileType, false, true, shareOperation, shareId);
            }
            else
            {
                // Names over 60 characters are never sent; a failed LocalRename task reports them.
                // There is no server id, so the task id is 0 minus the full path's hash code, the
                // same scheme SyncLocalFiles uses for new files.
                AddParentTask(oldFolderID, fileType, 0 - curPath.GetHashCode(), newFolderName
                   , SyncMode.Init, SyncChangeType.LocalRename
                     , true, 0, curPath, 0, 0, "文件夹名称过长", shareId);
                MyCache.GetTaskQueue().TaskCommit();
            }
        }

        /// <summary>
        /// 比对本地文件信息
        /// </summary>
        /// <param name="parentFolderId"></param>
        /// <param name="folderName"></param>
        /// <param name="svrFileList"></param>
        /// <param name="fileType"></param>
        /// <param name="isNewFolder"></param>
        private void SyncLocalFiles(long parentFolderId, string folderName, List<FileNewDTO> svrFileList, FileEntityType fileType, bool isNewFolder, long shareId)
        {
            // Walks local files keyed by physical id. A file matched to a server entry was already
            // handled by SyncServerFiles and is skipped. Tasks added in the loop are committed
            // once, after it.
            Dictionary<string, FileInfo> localFileNameDict = GetLocalFileNameDict(folderName);
            Dictionary<long, FileInfo> localFileIdDict = GetLocalFileIdDict(folderName);


            foreach (KeyValuePair<long, FileInfo> pair in localFileIdDict)
            {
                bool isNew = true;
                FileInfo localFile = pair.Value;
                if (!isNewFolder)
                {
                    // The row is looked up by physical id first and, when that finds nothing, by
                    // full path.
                    long physicalId = WindowsApi.GetPhysicalId(localFile.FullName);
                    FileEntity locadb = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetPhysicalId(physicalId)
                        : MyCache.GetEnterpriseRepo().GetPhysicalId(physicalId);
                    if (locadb == null)
                    {
                        locadb = fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetPathFullName(localFile.FullName)
                        : MyCache.GetEnterpriseRepo().GetPathFullName(localFile.FullName);
                    }

                    FileNewDTO svrServer = null;

                    if (locadb != null)
                    {
                        // A recorded file is matched by its row's id, an unrecorded one by exact
                        // name.
                        svrServer = svrFileList.Find((o => o.fileId == locadb.FileId));
                    }
                    else
                    {
                        svrServer = svrFileList.Find((o => o.fileName.Equals(localFile.Name)));
                    }
                    if (svrServer != null)
                    {
                        isNew = false;
                        continue;
                    }
                    else
                    {
                        MyCache.taskSyncSumNum++;
                        // A row exists but with another name or parent, so isNew stays true and
                        // the file goes through the new-file checks below.
                        if (locadb != null)
                        {
                            MyCache.CurrentUpProcessing = localFile.FullName;//本地存在当前项   
                            // Tracked here, at this path and under this parent, but missing from
                            // the server, so the file was deleted on the server. A delete-local
                            // task is queued under a fresh id, and the row is re-keyed to it: the
                            // row under the old id is removed, so no row is left whose key and
                            // FileId differ.
                            if (locadb.FileName.Equals(localFile.Name)
                                && locadb.ParentFolderId == parentFolderId)
                            {
                                long oldFileID = locadb.FileId;
                                locadb.FileId = TaskIdGen.NextId();

                                AddParentTask(parentFolderId, fileType, locadb.FileId, locadb.FileName,
                                    SyncMode.Delete, SyncChangeType.ServerDelete
                                     , false, locadb.Version, localFile.FullName, locadb.FileSize, 0, "", shareId);
                                isNew = false;

                                if (locadb.FileType == FileEntityType.PersonalFile)
                                {
                                    MyCache.GetPersonalRepo().DeleteFileList(false, oldFileID, true);
                                    MyCache.GetPersonalRepo().Replace(locadb);
                                }
                                else
                                {
                                    MyCache.GetEnterpriseRepo().DeleteFileList(false, oldFileID, true);
                                    MyCache.GetEnterpriseRepo().Replace(locadb);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In a folder just created on the server, every file is new.
                    MyCache.taskSyncSumNum++;
                }

                if (isNew)
                {
                    // Files rejected by IsCheckPix get an Init LocalNew task with the
                    // unsupported-type text, which AddParentTask marks as ignored. Files failing
                    // IsCheckSystemFile get no task at all.
                    if (_Opreator.IsCheckPix(localFile.Name))
                    {
                        if (_Opreator.IsCheckSystemFile(localFile.Name))
                        {
                            if (localFile.Name.Length <= 60)
                            {
                                // No task if a row already exists for this exact path. The task id
                                // is 0 minus the path's hash code because the file has no server
                                // id yet. Names over 60 characters get an ignored Init task
                                // instead of an upload.
                                if ((fileType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo().GetPathFullName(pair.Value.FullName)
                                    : MyCache.GetEnterpriseRepo().GetPathFullName(pair.Value.FullName)) == null)
                                {
                                    AddParentTask(parentFolderId, fileType, 0 - localFile.FullName.GetHashCode(), localFile.Name,
                                      SyncMode.Upload, SyncChangeType.LocalNew
                                      , false, 0, folderName + "\\" + localFile.Name, localFile.Length, 0, "", shareId);
                                }
                            }
                            else
                            {
                                AddParentTask(parentFolderId, fileType, 0 - localFile.FullName.GetHashCode(), localFile.Name,
                                SyncMode.Init, SyncChangeType.LocalNew
                                , false, 0, localFile.FullName, localFile.Length, 0, "文件名称过长", shareId);
                            }
                        }
                    }
                    else
                    {
                        AddParentTask(parentFolderId, fileType, 0 - localFile.FullName.GetHashCode(), localFile.Name,
                                   SyncMode.Init, SyncChangeType.LocalNew
                                   , false, 0, localFile.FullName, localFile.Length, 0, "该类型文件不支持上传", shareId);
                    }
                }
            }
            // One commit covers every task added in the loop, the server-delete tasks included.
            MyCache.GetTaskQueue().TaskCommit();
        }






        #endregion


        #region 信息比较

        /// <summary>
        /// 本地与服务匹配情况
        /// </summary>
        /// <param name="svrItem"></param>
        /// <param name="dbItem"></param>
        /// <param name="localFile"></param>
        /// <param name="localFileMd5"></param>
        /// <returns></returns>
        private static SyncChangeType CompareServerItemDbItemLocalFile(FileNewDTO svrItem, FileEntity dbItem, FileInfo localFile, bool shareOperation, ref string localFileMd5)
        {
            // Builds a flag set using the row as the base. Example: a.txt was renamed to b.txt
            // locally without edits, while the server changed its content. b.txt differs from
            // a.txt (LocalRename), the hash is unchanged (no LocalModify), the server still says
            // a.txt (no ServerRename), and the hash differs (ServerModify), giving LocalRename |
            // ServerModify.
            SyncChangeType syncChangeType = SyncChangeType.NoChange;

            //本地文件名称不同包括文件夹名称 不相同 修改过
            if (!(GetTmpFileName(dbItem.FileName, dbItem.FileId, shareOperation)).Equals(localFile.Name))
            {
                syncChangeType |= SyncChangeType.LocalRename;
            }
            //本地修改时间不相同 修改过
            if (dbItem.LastWriteTime != localFile.LastWriteTime)
            {
                //计算本地文件Md5
                string tmptLocalFileMd5 = FileHelper.GetMD5(localFile.FullName);
                // The timestamp is only a cheap filter: the file is hashed only when its timestamp
                // differs from the recorded one. Only a hash that differs from the recorded hash
                // counts as a local edit, so a touched but unchanged file gives no flag.
                // localFileMd5 is written only when hashing happened.
                localFileMd5 = tmptLocalFileMd5;
                //Md5不同  修改过  
                if (!dbItem.Md5.Equals(tmptLocalFileMd5, StringComparison.OrdinalIgnoreCase))
                {
                    syncChangeType |= SyncChangeType.LocalModify;
                }

            }

            // The server-side flags compare the row with the server entry and never look at the
            // local file.
            if (!dbItem.FileName.Equals(svrItem.fileName))
            {
                syncChangeType |= SyncChangeType.ServerRename;
            }

            if (!dbItem.Md5.Equals(svrItem.MD5, StringComparison.OrdinalIgnoreCase))
            {
                syncChangeType |= SyncChangeType.ServerModify;
            }

            return syncChangeType;
        }
        /// <summary>
        /// 本地与服务器数据库的值 
        /// </summary>
        /// <param name="svrItem"></param>
        /// <param name="dbItem"></param>
        /// <param name="localFile"></param>
        /// <param name="localFileMd5"></param>
        /// <returns></returns>
        private static SyncChangeType CompareServerItemLocalFileContent(FileNewDTO svrItem, FileEntity dbItem, FileInfo localFile, ref string localFileMd5)
        {
            // Same content checks without the rename flags, used when the local file already has
            // the expected name. Returns NoChange, LocalModify, ServerModify, or both of the
            // latter.
            SyncChangeType syncChangeType = SyncChangeType.NoChange;
            //本地修改时间不相同 修改过
            if (dbItem.LastWriteTime != localFile.LastWriteTime)
            {
                //计算本地文件Md5
                string tmptLocalFileMd5 = FileHelper.GetMD5(localFile.FullName);
                localFileMd5 = tmptLocalFileMd5;
                //Md5不同  修改过  
                if (!dbItem.Md5.Equals(tmptLocalFileMd5, StringComparison.OrdinalIgnoreCase))
                {
                    syncChangeType |= SyncChangeType.LocalModify;
                }

            }

            if (!dbItem.Md5.Equals(svrItem.MD5, StringComparison.OrdinalIgnoreCase))
            {
                syncChangeType |= SyncChangeType.ServerModify;
            }

            return syncChangeType;
        }

        #endregion


        #region 数据库维护

        /// <summary>
        /// Writes a file's row from the server entry via DtoConverter.ToFileEntry with folderId,
        /// adding the file's physical id and current path. A non-empty localMd5 replaces the hash.
        /// Any earlier row with the same physical id is deleted first, so a renamed or moved file
        /// keeps a single row.
        /// </summary>
        public static void UpdateLocalDb(FileNewDTO svrItem, FileInfo localFile, FileEntityType fileEntryType, string localMd5, long folderId)
        {
            FileEntity dbEntry = DtoConverter.ToFileEntry(svrItem, folderId);
            dbEntry.PhysicalId = WindowsApi.GetPhysicalId(localFile.FullName);
            dbEntry.Path = localFile.FullName;
            if (!String.IsNullOrEmpty(localMd5))
            {
                dbEntry.Md5 = localMd5;
            }
            localFile.Refresh();
            Repository repo = fileEntryType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo() : MyCache.GetEnterpriseRepo();
            repo.DeleteByphId(dbEntry.PhysicalId);
            repo.Replace(dbEntry);
        }

        /// <summary>
        /// Folders are keyed by server id: PhysicalId is set to the server fileId, the same id
        /// GetLocalFolderIdDict reads from markers. Refresh runs before LastWriteTime is read, so a
        /// folder that was just moved or created reports its current timestamp instead of a cached
        /// one.
        /// </summary>
        public static void UpdateLocalDb(FileNewDTO svrItem, DirectoryInfo localFolder, FileEntityType fileEntryType, long folderId)
        {
            FileEntity dbEntry = DtoConverter.ToFileEntry(svrItem, folderId);
            dbEntry.PhysicalId = svrItem.fileId;
            dbEntry.Path = localFolder.FullName;
            localFolder.Refresh();
            dbEntry.LastWriteTime = localFolder.LastWriteTime;

            Repository repo = fileEntryType == FileEntityType.PersonalFile ? MyCache.GetPersonalRepo() : MyCache.GetEnterpriseRepo();
            repo.Replace(dbEntry);
        }


        /// <summary>
        /// Builds an upload task from a server entry, but with the local file's name, path and
        /// size, and with the given hash or a freshly computed one. LocalNew tasks get an empty
        /// FileGuid. The task enters the queue through ReplaceTask; with isCommandApp it is then
        /// marked as failed with the unsupported-type message.
        /// </summary>
        private static void CreateUploadTask(FileEntityType fileEntryType, FileInfo localFile
            , FileNewDTO svrItem, SyncChangeType changeType, string localFileMd5, bool ignoreSame, bool isCommandApp)
        {
            TaskEntity task = DtoConverter.ToTaskEntry(svrItem);
            task.SyncType = SyncMode.Upload;
            task.FileName = localFile.Name;
            task.Path = localFile.FullName;
            task.IgnoreSame = ignoreSame;
            if (!String.IsNullOrEmpty(localFileMd5))
            {
                task.FileMd5 = localFileMd5;
            }
            else
            {
                task.FileMd5 = FileHelper.GetMD5(localFile.FullName);
            }
            task.FileSize = localFile.Length;
            task.FileType = fileEntryType;
            task.ChangeType = changeType;
            if (SyncChangeType.LocalNew == changeType)
            {

                task.FileGuid = "";
            }
            MyCache.GetTaskQueue().ReplaceTask(task);
            //上传列表上传控件提示上传失败
            if (isCommandApp)
            {
                task.TaskErrInfo = "上传失败，该类型文件不支持上传";
                MyCache.GetTaskQueue().Failed(task);
            }
        }

        /// <summary>
        /// 获取本地文件本地所有&lt;PhysicalId, FileInfo&gt;
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static Dictionary<long, FileInfo> GetLocalFileIdDict(string folderName)
        {
            // A blank path or a missing folder throws. Inside Sync these exceptions reach its
            // catch and end that folder's pass.
            if (String.IsNullOrWhiteSpace(folderName))
            {
                throw new ArgumentNullException("folderName");
            }

            DirectoryInfo localFolder = new DirectoryInfo(folderName);
            if (!localFolder.Exists)
            {
                throw new DirectoryNotFoundException("The directory does not exist. " + folderName);
            }
            Dictionary<long, FileInfo> fileDict = new Dictionary<long, FileInfo>();

            // Names starting with a dot or ending in .cache are excluded. Add throws if two files
            // report the same physical id, and that exception goes to the caller.
            foreach (FileInfo file in localFolder.GetFiles())
            {
                if (!file.Name.StartsWith(".") && !file.Name.EndsWith(".cache"))
                {
                    long phid = WindowsApi.GetPhysicalId(file.FullName);
                    fileDict.Add(phid, file);
                }
            }

            return fileDict;
        }

        /// <summary>
        /// 获取本地文件本地所有&lt;Name, FileInfo&gt;
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static Dictionary<string, FileInfo> GetLocalFileNameDict(string folderName)
        {
            if (String.IsNullOrWhiteSpace(folderName))
            {
                throw new ArgumentNullException("folderName");
            }

            DirectoryInfo localFolder = new DirectoryInfo(folderName);
            if (!localFolder.Exists)
            {
                throw new DirectoryNotFoundException("The directory does not exist. " + folderName);
            }
            Dictionary<string, FileInfo> fileDict = new Dictionary<string, FileInfo>();

            foreach (FileInfo file in localFolder.GetFiles())
            {
                if (!file.Name.StartsWith(".") && !file.Name.EndsWith(".cache"))
                {
                    // Same exclusions as the id dictionary. Names are unique within one folder, so
                    // Add meets no duplicates here.
                    fileDict.Add(file.Name, file);
                }
            }

            return fileDict;
        }


        public static Dictionary<long, DirectoryInfo> GetLocalFolderIdDict(string folderName)
        {
            if (String.IsNullOrWhiteSpace(folderName))
            {
                throw new ArgumentNullException("folderName");
            }

            DirectoryInfo localFolder = new DirectoryInfo(folderName);
            if (!localFolder.Exists)
            {
                throw new DirectoryNotFoundException("The directory does not exist. " + folderName);
            }
            Dictionary<long, DirectoryInfo> folderDict = new Dictionary<long, DirectoryInfo>();

            foreach (DirectoryInfo folder in localFolder.GetDirectories())
            {
                if (!folder.Name.StartsWith("."))
                {
                    // Folders without a marker id above 0 are left out. When two folders carry the
                    // same id, the first one enumerated keeps the key and later ones are only
                    // logged.
                    long fileId = FileHelper.ReadPelrafenSyncFile(folder.FullName);

                    if (fileId > 0)
                    {
                        try
                        {
                            folderDict.Add(fileId, folder);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_GetLocalFolderIdDict",
                               "本地复制目录.oatos键值对一样:" + e.Message, 3);
                        }
                    }

                }
            }

            return folderDict;
        }


        public static Dictionary<string, DirectoryInfo> GetLocalFolderNameDict(string folderName)
        {
            if (String.IsNullOrWhiteSpace(folderName))
            {
                throw new ArgumentNullException("folderName");
            }

            DirectoryInfo localFolder = new DirectoryInfo(folderName);
            if (!localFolder.Exists)
            {
                throw new DirectoryNotFoundException("The directory does not exist. " + folderName);
            }
            Dictionary<string, DirectoryInfo> folderDict = new Dictionary<string, DirectoryInfo>();

            foreach (DirectoryInfo folder in localFolder.GetDirectories())
            {
                if (!folder.Name.StartsWith("."))
                {
                    try
                    {
                        // Duplicates are logged instead of thrown, so one bad entry does not stop
                        // the listing.
                        folderDict.Add(folder.Name, folder);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriterLog(LogHelper.LogType.Warn, "FileSyncLogic_GetLocalFolderNameDict",
                          "本地复制目录.oatos键值对一样:" + e.Message, 3);
                    }
                }
            }

            return folderDict;
        }

        #endregion
    }
}
