/*
 * Runs the sync client's background work. A scan worker compares the configured sync folders with
 * the server and the local database and queues tasks. A delete worker and shared upload and
 * download workers then drain the task queue held in MyCache. When a scan ends with auto-sync on
 * or a full sync requested, waiting tasks are reset and deletions run first; the delete worker's
 * completion starts uploads and downloads. The workers coordinate only through MyCache flags
 * (isAnalysis, isUpSync, isDownSync, isDeleteSync and the stop flags), and each queue loop skips
 * paused tasks and writes task state back with ReplaceTask. The personal and enterprise worker
 * properties point at the same two transfer workers, so the per-space start, cancel and busy
 * checks all act on one upload worker and one download worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.repository.model;
using ixvatro.component.crypto;
using ixvatro.synclient.domain.model.param;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using ixvatro.component;

namespace ixvatro.synclient.winform.component
{
  

    public class MainHelper
    {
        readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        //个人工作线程状态        
        public static SyncStatus PerState = SyncStatus.Runing;
        /// <summary>
        /// Instance copy of the personal status; the static PerState above is a mirror that
        /// SetPersonalSyncStatus and SetSyncStaus write together with it, so it can be read without
        /// this instance.
        /// </summary>
        private SyncStatus _perSyncStatus = SyncStatus.Runing;

        //企业工作线程状态
        public static SyncStatus EntState = SyncStatus.Runing;
        /// <summary>
        /// Instance copy of the enterprise status, kept in step with the static EntState by
        /// SetEnterpriseSyncStatus and SetSyncStaus.
        /// </summary>
        private SyncStatus _entSyncStatus = SyncStatus.Runing;

        /// <summary>
        /// Format string for the web home page; {0} is filled with the server name in
        /// BuilderAppUri.
        /// </summary>
        private const string AppHomePage = "http://{0}/os/login.html";

        //分段上传大小  
        private long _uploadBlockLength = 1024 * MySetting.GetDownLoadSpeedLimit();

        /// <summary>
        /// Assigned in InitWorker to the same object as EntDownloadWorker (CommandDownSyncWorker);
        /// the Per/Ent pairs are aliases, not separate threads.
        /// </summary>
        public BackgroundWorker PerDownloadWorker { get; private set; }//个人下载线程

        public BackgroundWorker EntDownloadWorker { get; private set; }//企业下载线程

        public BackgroundWorker PerUploadWorker { get; private set; }//个人上传线程

        public BackgroundWorker EntUploadWorker { get; private set; }//企业上传线程

        public BackgroundWorker SyncScanWorker { get; private set; }//比对线程

        public BackgroundWorker CommandUpSyncWorker { get; private set; }//上传命令队列线程

        public BackgroundWorker CommandDownSyncWorker { get; private set; }//下载命令队列线程

        public BackgroundWorker CommandDeleteSyncWorker { get; private set; }//删除命令队列线程

        /// <summary>
        /// 主窗口对象
        /// </summary>
        public FrmMain MainForm { get; set; }

        /// <summary>
        /// 对象管理服务
        /// </summary>
        public FileService FileSvr { get; set; }

        public FeedbackService FeedSvr { get; set; }

        /// <summary>
        /// Recreated at the start of every scan by SyncScanNow and used by ForeachSyncFolderList to
        /// compare folder contents and queue tasks; the other FileSyncLogic calls in this class are
        /// static calls on the type.
        /// </summary>
        private FileSyncLogic fileSyncLogic { get; set; }

        /// <summary>
        /// 分段上传大小
        /// </summary>
        public long UploadBlockLength
        {
            // The backing value starts at 1024 times the download speed-limit setting.
            // ChunkedUploadStart resets it to 102400 and ChunkedUploadAppend resizes it for every
            // block, so during a chunked upload it holds the size of the latest block.
            get { return _uploadBlockLength; }
            set { _uploadBlockLength = value; }
        }       

        public long TotalBytes { get; set; }

        public long CompleteBytes { get; set; }

        /// <summary>
        /// Workers are wired before FileSvr exists; none runs until StartSyncScan or StartWorker is
        /// called.
        /// </summary>
        public MainHelper()
        {
            //创建工作线程
            InitWorker();
            FileSvr = new FileService();

        }

        /// <summary>
        /// Creates four BackgroundWorker objects: scan, upload queue, download queue and delete
        /// queue. Only the upload and download workers accept CancelAsync; the scan and delete
        /// workers chain through RunWorkerCompleted to start the next stage.
        /// </summary>
        private void InitWorker()
        {
            //同步扫描线程
            SyncScanWorker = new BackgroundWorker();
            SyncScanWorker.DoWork += SyncScanWorker_DoWork;
            SyncScanWorker.RunWorkerCompleted += SyncScanWorker_CompleteWork;

            //上传队列执行线程
            CommandUpSyncWorker = new BackgroundWorker();
            CommandUpSyncWorker.WorkerSupportsCancellation = true;
            CommandUpSyncWorker.DoWork += CommandUpSyncWorker_DoWork;
            // Both upload properties share this worker, so IsBusy, RunWorkerAsync and CancelAsync
            // through either name act on the same queue runner.
            PerUploadWorker = CommandUpSyncWorker;
            EntUploadWorker = CommandUpSyncWorker;

            //下载队列执行线程
            CommandDownSyncWorker = new BackgroundWorker();
            CommandDownSyncWorker.WorkerSupportsCancellation = true;
            CommandDownSyncWorker.DoWork += CommandDownSyncWorker_DoWork;
            // Both download properties share this worker in the same way.
            PerDownloadWorker = CommandDownSyncWorker;
            EntDownloadWorker = CommandDownSyncWorker;

            //删除队列执行线程
            CommandDeleteSyncWorker = new BackgroundWorker();
            CommandDeleteSyncWorker.DoWork += CommandDeleteSyncWorker_DoWork;
            CommandDeleteSyncWorker.RunWorkerCompleted += CommandDeleteSyncWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs after the delete queue finishes, so deletions are done before any transfer starts.
        /// The isUpSync and isDownSync flags keep RunWorkerAsync from being called on a worker that
        /// has flagged itself as running; BackgroundWorker throws InvalidOperationException if
        /// started while busy.
        /// </summary>
        void CommandDeleteSyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_CommandDeleteSyncWorker_RunWorkerCompleted", "删除线程结束");
            if (!MyCache.isUpSync)
            {
                CommandUpSyncWorker.RunWorkerAsync();
            }
            if (!MyCache.isDownSync)
            {
                CommandDownSyncWorker.RunWorkerAsync();
            }
            // isDeleteSync is cleared here rather than in DoWork, so it stays set until the
            // follow-on workers have been launched.
            MyCache.isDeleteSync = false;
        }

        /// <summary>
        /// Drains Delete-mode tasks from the shared queue in list order. It does nothing while a
        /// scan is running (isAnalysis) and stops between tasks once MyCache.isDeleteStop is set.
        /// </summary>
        void CommandDeleteSyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!MyCache.isAnalysis)
                {
                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_CommandDeleteSyncWorker_DoWork", "删除线程开始");
                    MyCache.isDeleteSync = true;
                    List<TaskEntity> cmDList = MyCache.GetTaskQueue().GetAllCommandTask(SyncMode.Delete);
                    if (cmDList != null)
                    {
                        foreach (TaskEntity task in cmDList)
                        {
                            if (MyCache.isDeleteStop)
                            {
                                break;
                            }
                            // Paused tasks are skipped unchanged; every other task is marked
                            // started, run, and written back with ReplaceTask so its new status
                            // reaches the queue.
                            if (task.TaskStatus != TaskStatus.Pause)
                            {
                                MyCache.GetTaskQueue().Start(task);

                                // The upload status text doubles as the progress text for
                                // deletions.
                                MyCache.CurrentUpProcessing = "正在删除" + task.FileName + "...";
                                FileDelete(task);
                                MyCache.CurrentUpProcessing = string.Empty;

                                MyCache.GetTaskQueue().ReplaceTask(task);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception escaping FileDelete ends the whole pass, and the remaining tasks
                // keep their state.
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_CommandDeleteSyncWorker_DoWork", "删除线程异常：" + ex.Message);
            }   
        }

        /// <summary>
        /// Same pattern as the delete worker for Download-mode tasks, stopping on
        /// MyCache.isDownStop. Download catches most of its own errors and sets Failed, Pause or
        /// Complete itself.
        /// </summary>
        void CommandDownSyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!MyCache.isAnalysis)
                {
                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_CommandDownSyncWorker_DoWork", "下载线程开始");
                    MyCache.isDownSync = true;
                    List<TaskEntity> cmDList = MyCache.GetTaskQueue().GetAllCommandTask(SyncMode.Download);
                    if (cmDList != null)
                    {
                        foreach (TaskEntity task in cmDList)
                        {
                            if (MyCache.isDownStop)
                            {
                                break;
                            }
                            if (task.TaskStatus != TaskStatus.Pause)
                            {
                                MyCache.GetTaskQueue().Start(task);

                                MyCache.CurrentDownProcessing = "正在下载" + task.FileName + "...";
                                Download(task);
                                MyCache.CurrentDownProcessing = string.Empty;

                                MyCache.GetTaskQueue().ReplaceTask(task);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_CommandDownSyncWorker_DoWork", "下载线程异常：" + ex.Message);
            }
            finally
            {
                // Setting e.Cancel makes RunWorkerCompletedEventArgs report the run as cancelled
                // even after a normal finish. isDownSync is cleared however the loop ended, so the
                // delete worker's completion can start this worker again.
                e.Cancel = true;
                MyCache.isDownSync = false;
            }
        }

        /// <summary>
        /// isAnalysis is raised first so that delete and transfer workers started in the meantime
        /// do nothing. It is cleared only in SyncScanWorker_CompleteWork, which runs after this
        /// method returns, even when the scan threw.
        /// </summary>
        void SyncScanWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MyCache.isAnalysis = true;
                LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_SyncScanWorker_DoWork", "分析线程开始");
                //对比数据库,以及本地文件夹 是否有不一致返回有不一致的文件列表
                SyncScanNow();
                MyCache.CurrentUpProcessing = string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_SyncScanWorker_DoWork", "分析线程异常：" + ex.Message);
            }          
        }

        /// <summary>
        /// Clears isAnalysis. Then, only when auto-sync is on or a full sync was requested, it
        /// resets new tasks to Wait and starts the delete worker, whose completion starts uploads
        /// and downloads. isAllStarSync is a one-shot request and is cleared once used.
        /// </summary>
        void SyncScanWorker_CompleteWork(object sender, RunWorkerCompletedEventArgs e)
        {
            MyCache.isAnalysis = false;
            if (MySetting.GetAutoSync() || MyCache.isAllStarSync)
            {
                MyCache.GetTaskQueue().RestNewTask(TaskStatus.Wait);       
                CommandDeleteSyncWorker.RunWorkerAsync();
                MyCache.isAllStarSync = false;
            }
            LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_SyncScanWorker_CompleteWork", "分析线程结束");
        }

        /// <summary>
        /// Drains Upload-mode tasks, stopping between tasks on MyCache.isUpStop. Unlike the other
        /// queues, each task has its own try block, so one failing upload marks only that task
        /// Failed and the loop moves on.
        /// </summary>
        void CommandUpSyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!MyCache.isAnalysis)
                {
                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_CommandUpSyncWorker_DoWork", "上传线程开始");
                    MyCache.isUpSync = true;
                    List<TaskEntity> cmUList = MyCache.GetTaskQueue().GetAllCommandTask(SyncMode.Upload);
                    if (cmUList != null)
                    {
                        foreach (TaskEntity task in cmUList)
                        {
                            if (MyCache.isUpStop)
                            {
                                break;
                            }
                            if (task.TaskStatus != TaskStatus.Pause)
                            {
                                try
                                {
                                    //上传刚开始需要更新任务状态，不然会出现正在扫描中的显示
                                    MyCache.GetTaskQueue().Start(task);
                                    //显示当前上传文件名
                                    MyCache.CurrentUpProcessing = "正在上传" + task.FileName + "...";
                                    // FileUpload can block here on a modal rename dialog for a
                                    // conflicting file before anything is sent.
                                    FileUpload(task);
                                    MyCache.CurrentUpProcessing = string.Empty;
                                    MyCache.GetTaskQueue().ReplaceTask(task);
                                }
                                catch (Exception ex)
                                {
                                    task.TaskStatus = TaskStatus.Failed;
                                    LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_CommandUpSyncWorker_DoWork", "文件上传调用接口返回异常：" + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_CommandUpSyncWorker_DoWork", "上传线程异常：" + ex.Message);
            }
            finally
            {
                // As in the download worker, the run is reported cancelled and isUpSync is cleared
                // on every exit path, so the worker can be started again.
                e.Cancel = true;
                MyCache.isUpSync = false;
            }
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="task"></param>
        private void FileUpload(TaskEntity task)
        {
            // Only LocalNew, LocalModify and ConflictFile are acted on; any other change type
            // leaves the task as the worker's Start call set it.
            switch (task.ChangeType)
            {
                case SyncChangeType.LocalNew:
                case SyncChangeType.LocalModify:
                    Upload(task);
                    break;
                case SyncChangeType.ConflictFile:
                    // Without IgnoreSame, the rename dialog is shown modally from the worker
                    // thread with the task. The upload then runs unless the task's status is
                    // Failed after that step.
                    if (!task.IgnoreSame)
                    {
                        FrmRename fun = new FrmRename(task);
                        fun.ShowDialog();
                    }
                    if (task.TaskStatus != TaskStatus.Failed)
                    {
                        Upload(task);
                    }
                    break;
            }
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private bool FileCheckInfo(TaskEntity task)
        {
            // Decides whether a task may be uploaded. On rejection it rewrites the task to an
            // ignored Init/LocalNew task with a reason. result becomes true only when the file
            // exists and is read-only or WindowsApi.GetFileState returns false; the size checks
            // can turn it back to false.
            MyCache.CurrentUpProcessing = task.FileName + "-->正在检测文件";
            bool result = false;

            //文件名长度校验
            if (task.FileName.Length <= 64)
            {
                //文件大小校验
                if (File.Exists(task.Path))
                {
                    FileInfo tFinfo = new FileInfo(task.Path);
                    if (tFinfo.IsReadOnly)
                    {
                        result = true;
                    }
                    else if (!new WindowsApi().GetFileState(task.Path))
                    {
                        result = true;
                    }

                    // This size test uses the recorded task.FileSize, not the file on disk. A size
                    // of zero or less, or at or above 32212254717, is ignored, with a message
                    // built from the same limit.
                    if (task.FileSize >= 32212254717 || task.FileSize <= 0)
                    {
                        result = false;

                        //改同步类型
                        task.SyncType = SyncMode.Init;
                        //改变更类型
                        task.ChangeType = SyncChangeType.LocalNew;
                        //改任务状态
                        task.TaskStatus = TaskStatus.Ignore;
                        //错误或忽略提示
                        task.TaskErrInfo = "文件大小不能大于"+FileSize.Format(32212254717)+"小于1KB";
                    }
                    else if (MyCache.isPublic && !DomainCache.LogonDTO.vip && tFinfo.Length > 104857600)
                    {
                        // This applies only in public mode for non-VIP accounts, and it tests the
                        // actual file length: anything above 104857600 bytes is ignored with the
                        // free-user message.
                        result = false;

                        //改同步类型
                        task.SyncType = SyncMode.Init;
                        //改变更类型
                        task.ChangeType = SyncChangeType.LocalNew;
                        //改任务状态
                        task.TaskStatus = TaskStatus.Ignore;
                        //错误或忽略提示
                        task.TaskErrInfo = "免费用户上传文件不能超过100MB";
                    }

                    // The MD5 is recomputed only when the file's last write time differs from the
                    // one stored on the task; otherwise the stored FileMd5 is reused. An empty
                    // hash fails the task.
                    if (result)
                    {
                        MyCache.CurrentUpProcessing = task.FileName + "-->正在计算文件MD5";
                        if (!task.LastWriteTime.Equals(tFinfo.LastWriteTime))
                        {
                            task.FileMd5 = FileHelper.GetMD5(task.Path);
                            if (string.IsNullOrEmpty(task.FileMd5))
                            {
                                result = false;
                                task.TaskStatus = TaskStatus.Failed;
                                task.TaskErrInfo = "上传失败：计算MD5错误";
                            }
                        }
                    }
                }
                else
                {
                    //改同步类型
                    task.SyncType = SyncMode.Init;
                    //改变更类型
                    task.ChangeType = SyncChangeType.LocalNew;
                    //改任务状态
                    task.TaskStatus = TaskStatus.Ignore;
                    //错误或忽略提示
                    task.TaskErrInfo = "找不到文件";
                }
            }
            else
            {
                //改同步类型
                task.SyncType = SyncMode.Init;
                //改变更类型
                task.ChangeType = SyncChangeType.LocalNew;
                //改任务状态
                task.TaskStatus = TaskStatus.Ignore;
                //错误或忽略提示
                task.TaskErrInfo = "文件名长度大于60字符";
            }

            // A rejection that did not already set Ignore or Failed, such as a writable file for
            // which GetFileState returned true, is forced to Failed. Every false result therefore
            // leaves the task Ignore or Failed.
            if (!result)
            {
                if (task.TaskStatus != TaskStatus.Ignore && task.TaskStatus != TaskStatus.Failed)
                {
                    task.TaskStatus = TaskStatus.Failed;
                }
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_FileCheckInfo", "文件检测失败：" + task.TaskErrInfo);
            }

            return result;
        }



        /// <summary>
        /// Uploads one task once FileCheckInfo passes. The server's UploadCheck reply chooses the
        /// path: no transfer when its fileSize already equals the local length, a chunked resume
        /// from uploadedSize, a single request for files up to 2097152 bytes, or a chunked upload
        /// from zero. Only a reply whose fileSize equals the local length marks the task Complete.
        /// </summary>
        public void Upload(TaskEntity task)
        {
            if (FileCheckInfo(task))
            {
                try
                {
                    FileInfo localFileInfo = new FileInfo(task.Path);
                    // The file is checked again here; if it is missing, the task is ignored rather
                    // than failed.
                    if (!localFileInfo.Exists)
                    {                              
                        task.SyncType = SyncMode.Init;
                        task.ChangeType = SyncChangeType.LocalNew;
                        task.TaskStatus = TaskStatus.Ignore;
                        task.TaskErrInfo = "找不到文件";
                        LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "上传" + task.FileName + "失败：找不到文件");
                    }
                    else
                    {
                        long fileId = 0;
                        long folderId = 0;
                        // Parent ids of 2 or less are sent as folder 0; only larger ids are passed
                        // as the target folder.
                        if (task.ParentFolderId > 2)
                        {
                            folderId = task.ParentFolderId;
                        }

                        // The existing server file id is sent only when IgnoreSame is set;
                        // otherwise it stays 0.
                        if (task.IgnoreSame)
                        {
                             fileId = task.FileId;
                        }
                        FileNewDTO uploadDto = FileSvr.UploadCheck(localFileInfo, folderId, DtoConverter.ToFileType(task.FileType), task.FileMd5, task.IgnoreSame, task.Version, fileId, task.FileName, task.ShareId);
                        
                        // Example: for a 5,000,000-byte file, a reply with fileSize 5,000,000
                        // needs no transfer. A reply with uploadedSize 1,048,576 resumes chunked
                        // from that offset, and uploadedSize 0 goes chunked from zero because the
                        // file exceeds 2097152 bytes.
                        if (uploadDto.fileSize == localFileInfo.Length)
                        {
                            LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Upload", "秒传：" + JsonConvert.SerializeObject(task));
                        }
                        else
                        {
                            if (uploadDto.uploadedSize > 0)
                            {
                                uploadDto = ChunkedUpload(task, localFileInfo, task.IgnoreSame, uploadDto.uploadedSize, fileId, folderId, task.ShareId,task.Version);
                                LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Upload", "大文件断点续传：" + JsonConvert.SerializeObject(task));
                            }
                            else
                            {
                                if (localFileInfo.Length <= 2097152)
                                {
                                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Upload", "单文件上传开始：" + JsonConvert.SerializeObject(task));
                                    uploadDto = UploadSingle(localFileInfo, folderId, task.FileType, task.IgnoreSame, task.FileMd5, fileId, task.FileName, task.ShareId,task.Version);
                                }
                                else
                                {
                                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Upload", "大文件分段上传：" + JsonConvert.SerializeObject(task));
                                    uploadDto = ChunkedUpload(task, localFileInfo, task.IgnoreSame, 0, fileId, folderId, task.ShareId, task.Version);
                                }
                            }
                        }
                        // A pause during the transfer keeps Pause. If the reply is null or its
                        // size differs from the local length, no status is set here.
                        if (task.TaskStatus != TaskStatus.Pause)
                        {
                            if (uploadDto != null && uploadDto.fileSize == localFileInfo.Length)
                            {
                                task.Progress = 100;
                                // The local database row takes the MD5 from the server reply, not
                                // the locally computed one.
                                FileSyncLogic.UpdateLocalDb(uploadDto, localFileInfo, task.FileType, uploadDto.MD5, task.ParentFolderId);
                                task.TaskErrInfo = "上传成功";
                                task.TaskStatus = TaskStatus.Complete;
                            }
                        }
                        else
                        {
                            task.TaskStatus = TaskStatus.Pause;
                        }
                    }
                }
                //后台返回信息
                catch (ServiceException e)
                {
                    // Every service error fails the task. The space and size errors also reset
                    // SyncType to Init with a reason, and errorSameFile is dropped without a log.
                    // Exceptions other than ServiceException propagate to the caller.
                    task.TaskStatus = TaskStatus.Failed;
                    switch (e.Message)
		            {
			            case "errorNoPermission":
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "上传失败，没有该目录上传权限" + JsonConvert.SerializeObject(task));
                            break;
                        case "errorNoSpace":
                        case "errorFolderSpaceOver":
                            task.SyncType = SyncMode.Init;
                            task.TaskErrInfo = "空间不足";
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "上传失败，使用空间不足" + JsonConvert.SerializeObject(task));
                            break;
                        case "errorFileTooLarge":
                            task.SyncType = SyncMode.Init;
                            task.TaskErrInfo = " 文件超过最大限制";
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "上传失败，超过最大限制" + JsonConvert.SerializeObject(task));
                            break;
                        case "errorUnsupportFileType":
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "上传失败，该类型文件不支持上传" + JsonConvert.SerializeObject(task));
                            break;
                        case "errorSameFile":
                            break;                 
                        default:
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Upload", "云端返回错误：" + e.Message + JsonConvert.SerializeObject(task));
                            break;
		            }
                }
            }
        }

        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="task"></param>
        private void FileDelete(TaskEntity task)
        {
            try
            {
                // ServerDelete removes the local file, or the folder with all its contents.
                // LocalDelete asks the server to delete the single file at its recorded version.
                // Any other change type goes straight to the database cleanup.
                switch (task.ChangeType)
                {
                    case SyncChangeType.ServerDelete:
                        LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_FileDelete", "文件本地删除开始:" + JsonConvert.SerializeObject(task));
                        if (!task.IsFolder)
                        {
                            File.Delete(task.Path);
                        }
                        else
                        {
                            Directory.Delete(task.Path,true);
                        }
                        // When the parent id is below 3, the sync-folder record with this FileId
                        // is also removed from the queue store.
                        if (task.ParentFolderId < 3)
                        {
                            MyCache.GetTaskQueue().DeleteSyncFolder(task.FileId);
                        }
                        task.TaskStatus = TaskStatus.Complete;
                        break;
                    case SyncChangeType.LocalDelete:
                        LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_FileDelete", "文件云端删除开始:" + JsonConvert.SerializeObject(task));
                        FileParam fileParam = new FileParam();
                        fileParam.fileId = task.FileId;
                        fileParam.version = task.Version;
                        List<FileParam> fileList = new List<FileParam>();
                        fileList.Add(fileParam);
                        if (FileSvr.DeleteFile(fileList, DtoConverter.ToFileType(task.FileType), task.ShareId))
                        { 
                           task.TaskStatus = TaskStatus.Complete;
                        }
                        else
                        {
                            task.TaskStatus = TaskStatus.Failed;
                        }
                        break;
                }
                // The local database rows are removed whenever no exception occurred, even when
                // the server delete returned false and the task was marked Failed.
                LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_FileDelete", "删除本地数据库记录开始");
                if (task.FileType == FileEntityType.PersonalFile)
                {
                    MyCache.GetPersonalRepo().DeleteFileList(task.IsFolder, task.FileId, true);
                }
                else
                {
                    MyCache.GetEnterpriseRepo().DeleteFileList(task.IsFolder, task.FileId, true);
                }
                LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_FileDelete", "删除本地数据库记录结束");

                LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_FileDelete", "文件删除成功:" + JsonConvert.SerializeObject(task));
            }
            catch (Exception ex)
            {
                // Any exception, for example from Directory.Delete on a missing folder or from a
                // locked file, fails the task and skips the database cleanup.
                task.TaskStatus = TaskStatus.Failed;
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_FileDelete", "删除文件或文件失败" + JsonConvert.SerializeObject(task) + "异常信息：" + ex.Message);
            }
        }

        /// <summary>
        /// 立刻执行同步,扫描云端服务器和本地文件夹
        /// </summary>
        private void SyncScanNow()
        {
            try
            {
                // Resets the task counters and creates a fresh FileSyncLogic for this pass. It
                // then runs a counting pass over every non-deleted sync folder, before comparing
                // the personal folders and then the enterprise folders.
                MyCache.taskSumNum = 0;
                MyCache.taskSyncSumNum = 0;
                fileSyncLogic = new FileSyncLogic();
                List<SyncFolderEntity> syncList = MyCache.GetTaskQueue().GetAllSyncFolderNoDelete();
                if (syncList != null)
                {
                    foreach (SyncFolderEntity syncFolder in syncList)
                    {
                        string rootPath = syncFolder.fileType == FileEntityType.EnterpriseFile ? MyCache.GetEnterpriseFolder().FullName : MyCache.GetPersonalFolder().FullName;
                        // Ids above 3 append the folder name to the space root; ids of 3 or less
                        // use the root itself.
                        if (syncFolder.FolderId > 3)
                        {
                            rootPath = rootPath + "\\" + syncFolder.FolderName;
                        }
                        // Folders missing on disk are skipped only in this counting pass; the
                        // comparison below can create them.
                        if (Directory.Exists(rootPath))
                        {
                            fileSyncLogic.GetAllFileNum(rootPath);
                        }
                    }
                }
               //扫描个人文件            
                List<SyncFolderEntity> syncFolderList = MyCache.GetTaskQueue().GetAllSyncFolderByType(FileEntityType.PersonalFile);
                ForeachSyncFolderList(syncFolderList);

              //扫描企业文件           
                List<SyncFolderEntity> syncEntFolderList = MyCache.GetTaskQueue().GetAllSyncFolderByType(FileEntityType.EnterpriseFile);
                ForeachSyncFolderList(syncEntFolderList);
            }
            catch (Exception ex)
            {
                // An error in the counting pass or in loading folder lists aborts the rest of the
                // scan. Per-folder errors are handled inside ForeachSyncFolderList.
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_SyncScanNow", "比对文件异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 对比各物理硬盘与数据库之间的数据
        /// </summary>
        /// <param name="syncFolderList"></param>
        private void ForeachSyncFolderList(List<SyncFolderEntity> syncFolderList)
        {
            // For each sync folder, this works out the local path, reconciles a rename made on
            // either side, makes sure the folder exists locally and in the database, and then lets
            // fileSyncLogic compare its contents and queue tasks. Each folder has its own try
            // block, so one failure is logged and the next folder is still scanned.
            if (syncFolderList != null)
            {              
                foreach (SyncFolderEntity syncFolder in syncFolderList)
                {              
                    try
                    {
                        string rootPath = string.Empty;
                        string localFolderParh = string.Empty;
                        string syncFolderName = syncFolder.FolderName;
                        bool isShare = false;
                        long shareId = 0;

                        //区分个人与企业根目录
                        if (syncFolder.fileType == FileEntityType.EnterpriseFile)
                        {
                            rootPath = MyCache.GetEnterpriseFolder().FullName;
                            localFolderParh = CombineUnderRoot(MyCache.GetEnterpriseFolder().FullName, syncFolderName);
                        }
                        else
                        {
                            // Personal ids up to 3 map to the personal root. Folders with a
                            // shareOperation get their id appended to the name; for example, share
                            // "Docs" with id 57 maps to the personal root plus "Docs57".
                            if (syncFolder.FolderId <= 3)
                            {//是个人/回收站根目录
                                 localFolderParh = MyCache.GetPersonalFolder().FullName;
                            }
                            else if (!string.IsNullOrEmpty(syncFolder.shareOperation))//是上传操作的共享
                            {
                                isShare = true;
                                shareId = syncFolder.shareId;
                                syncFolderName = syncFolderName + syncFolder.FolderId;
                                localFolderParh = CombineUnderRoot(MyCache.GetPersonalFolder().FullName, syncFolderName);
                            }
                            else//是自己操作的共享
                            {
                                localFolderParh = CombineUnderRoot(MyCache.GetPersonalFolder().FullName, syncFolderName);
                            }
                            //设置个人根目录
                            rootPath = MyCache.GetPersonalFolder().FullName;
                        }

                        // Ids from 3 up are looked up on the server. Id 3 takes this branch even
                        // though its personal path is the root itself.
                        if (syncFolder.FolderId >= 3)
                        {//非回收站/个人网盘根目录
                            try
                            {
                                FileNewDTO folderDto = FileSvr.GetFileInfo(syncFolder.FolderId, DtoConverter.ToFileType(syncFolder.fileType),shareId);
                                if (folderDto != null)
                                {
                                    //云端文件夹有无改名
                                    if (!syncFolder.FolderName.Equals(folderDto.fileName))
                                    {
                                        // When the server name differs from the stored one, the
                                        // server wins: the local directory is moved to the new
                                        // name (with the id suffix for shares) and the stored
                                        // record is updated. MoveTo throws if the old folder is
                                        // missing or the new name already exists, which ends this
                                        // folder's scan.
                                        string oldFolderPath = localFolderParh;
                                        // 文件夹改名在跟目录下面
                                        if (!string.IsNullOrEmpty(syncFolder.shareOperation))
                                        {
                                            localFolderParh = CombineUnderRoot(rootPath, folderDto.fileName + syncFolder.FolderId);
                                        }
                                        else
                                        {
                                            localFolderParh = CombineUnderRoot(rootPath, folderDto.fileName);
                                        }
                                       
                                        DirectoryInfo syncFolderTag = new DirectoryInfo(oldFolderPath);
                                        
                                        syncFolderTag.MoveTo(localFolderParh);

                                        //修改数据库数据
                                        syncFolder.FolderName = folderDto.fileName;
                                        MyCache.GetTaskQueue().SyncReplace(syncFolder);
                                    }
                                    else//看云端云盘文件是否改名
                                    {
                                        // When the server name matches the stored one, the local
                                        // directory found by folder id is checked instead. A
                                        // folder missing from the local repository skips this
                                        // step.
                                        FileEntity fe = null;
                                        if (syncFolder.fileType == FileEntityType.EnterpriseFile)
                                        {
                                            fe = MyCache.GetEnterpriseRepo().GetFileById(syncFolder.FolderId);
                                        }
                                        else
                                        {
                                            fe = MyCache.GetPersonalRepo().GetFileById(syncFolder.FolderId);
                                        }
                                        if (fe != null)
                                        {
                                            // Indexing by FolderId throws KeyNotFoundException
                                            // when the dictionary has no entry for it. The inner
                                            // catch logs that, and this folder's scan continues
                                            // with the creation and Sync steps.
                                            Dictionary<long, DirectoryInfo> localFolderDict = FileSyncLogic.GetLocalFolderIdDict(rootPath);
                                            if (localFolderDict.Count > 0)
                                            {
                                                try
                                                {
                                                    DirectoryInfo dirInfo = localFolderDict[syncFolder.FolderId];
                                                    
                                                    //修改同目录名称
                                                    if (dirInfo.Exists && !dirInfo.Name.Equals(syncFolder.FolderName) && string.IsNullOrEmpty(syncFolder.shareOperation))
                                                    {
                                                        // A local rename of an owned folder is pushed to the
                                                        // server with the folder's current version. Only a
                                                        // non-null reply stores the new name and switches
                                                        // the local path to it.
                                                        FileNewDTO renameResult = FileSvr.Rename(folderDto.fileId, dirInfo.Name, folderDto.version, folderDto.fileType, shareId);
                                                        if (renameResult != null)
                                                        {
                                                            syncFolder.FolderName = dirInfo.Name;
                                                            localFolderParh = rootPath + "\\" + syncFolder.FolderName;
                                                            MyCache.GetTaskQueue().SyncReplace(syncFolder);
                                                        }
                                                    }
                                                    else if (dirInfo.Exists && !dirInfo.Name.Equals(syncFolder.FolderName + syncFolder.FolderId) && !string.IsNullOrEmpty(syncFolder.shareOperation))
                                                    {
                                                        // A shared folder renamed locally is moved back to
                                                        // name plus id instead of being renamed on the
                                                        // server.
                                                        dirInfo.MoveTo(CombineUnderRoot(rootPath, syncFolder.FolderName + syncFolder.FolderId));
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_ForeachSyncFolderList", "根目录扫描异常："+ex.Message);
                                                }
                                            }
                                        }
                                    }
                                    //创建同步文件夹
                                    DirectoryInfo localInfo = FileHelper.CreateSyncFolder(localFolderParh, syncFolder.FolderId);
                                                                       
                                    //更新本地数据库                        
                                    FileSyncLogic.UpdateLocalDb(folderDto, localInfo, syncFolder.fileType, folderDto.parentId);
                                    // By this point CreateSyncFolder has made or tagged the folder
                                    // at its final path and the database row has been refreshed
                                    // from folderDto; Sync compares that path and queues tasks.
                                    fileSyncLogic.Sync(syncFolder.FolderId, localFolderParh, syncFolder.fileType, true, false, isShare, shareId);
                                }
                            }
                            catch (Exception ex)
                            {
                                string errorMsg = ex.Message;
                                // errorFileDeleted queues a ServerDelete task for the local
                                // directory under parent 1 for enterprise or 2 for personal. Any
                                // other error is rethrown with its message only and logged by the
                                // outer catch.
                                if (errorMsg == "errorFileDeleted")
                                {
                                    long folderId = 1;
                                    if (syncFolder.fileType == FileEntityType.PersonalFile)
                                    {
                                        folderId = 2;
                                    }
                                    //本地目录
                                    if (!string.IsNullOrEmpty(syncFolder.shareOperation))
                                    {
                                        localFolderParh = CombineUnderRoot(rootPath, syncFolder.FolderName + syncFolder.FolderId);
                                    }
                                    else
                                    {
                                        localFolderParh = CombineUnderRoot(rootPath, syncFolder.FolderName);
                                    }
                                    DirectoryInfo localInfo = new DirectoryInfo(localFolderParh);
                                    
                                    //创建删除本地目录的任务   
                                    //删除任务将不由分析线程分析，而是在分析结束后删除线程单线程分析，并且执行删除任务
                                    fileSyncLogic.AddParentTask(folderId, syncFolder.fileType, syncFolder.FolderId, syncFolder.FolderName, SyncMode.Delete, SyncChangeType.ServerDelete, true, 0, localFolderParh, 0, 0, "删除本地目录", shareId);
                                }
                                else
                                {
                                    throw new Exception(ex.Message);
                                }
                            }
                        }
                        else
                        {

                            // Ids below 3 are not looked up on the server; the local root is
                            // created if needed and compared directly.
                            if (!Directory.Exists(localFolderParh))
                            {
                                Directory.CreateDirectory(localFolderParh);
                            }
                            fileSyncLogic.Sync(syncFolder.FolderId, localFolderParh, syncFolder.fileType, true, false, isShare, shareId);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_ForeachSyncFolderList", "扫描同步目录异常：" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 拼接根目录下的文件夹路径，并确认其位于根目录之内
        /// </summary>
        private static string CombineUnderRoot(string rootPath, string name)
        {
            // Normalizes both paths and rejects any name that resolves outside the root. For
            // example, root C:\Sync with name ..\Other resolves to C:\Other and throws
            // IOException. The separator appended to the root keeps a sibling such as C:\Sync2
            // from passing; the comparison ignores case, and the unnormalized combined string is
            // returned.
            string fullRoot = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string combined = rootPath + "\\" + name;
            string fullPath = Path.GetFullPath(combined);
            if (!fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("文件夹名称无效：" + name);
            }
            return combined;
        }

        /// <summary>
        /// 文件下載
        /// </summary>
        /// <param name="downloadTask"></param>
        /// <returns></returns>
        public bool Download(TaskEntity downloadTask)
        {
            // Downloads into the target path plus ".cache" and replaces the target only when the
            // cache length equals the expected FileSize. The result is true only then, and the
            // task ends Complete, Pause or Failed to match.
            bool result = false;
            string downloadFile = string.Empty;//缓存文件
            try
            {
                downloadFile = downloadTask.Path + ".cache";

                // With a URL already stored, an existing cache file is left in place. Fetching a
                // new URL first deletes any old cache file.
                if (string.IsNullOrEmpty(downloadTask.DownLoadUrl))
                {
                    LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Download", downloadTask.FileName + "下载check开始");
                    downloadTask.DownLoadUrl = FileSvr.DownLoadCheck(downloadTask.FileId, DtoConverter.ToFileType(downloadTask.FileType));
                    if (File.Exists(downloadFile))
                    {
                        LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Download", downloadTask.FileName + "下载check时检测本地有缓存名字文件执行删除开始");
                        File.Delete(downloadFile);
                        LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Download", downloadTask.FileName + "下载check时检测本地有缓存名字文件执行删除结束");
                    }
                }

                // The task is passed along. A Pause status after the call skips the completion
                // step and keeps the cache file.
                HttpDownload.DownloadFile(downloadFile, DomainCache.UploadBaseUrl + downloadTask.DownLoadUrl, downloadTask);

                if (downloadTask.TaskStatus != TaskStatus.Pause)
                {
                    FileInfo downloadFileInfo = null;
                    downloadFileInfo = new FileInfo(downloadFile);

                    // A length mismatch leaves result false, and the code below then deletes the
                    // cache and fails the task.
                    if (downloadFileInfo.Length == downloadTask.FileSize)
                    {
                        result = true;
                        //删除需要下载的目的文件
                        if (File.Exists(downloadTask.Path))
                        {
                            // The old target is deleted first because FileInfo.MoveTo fails when
                            // the destination already exists.
                            File.Delete(downloadTask.Path);
                        }

                        //改名缓存文件名
                        downloadFileInfo.MoveTo(downloadTask.Path);

                        // After MoveTo the FileInfo points at the target path, so the server's
                        // update time is set on the downloaded file, and the task takes the
                        // server's version.
                        FileNewDTO tmpFileInfoDTO = FileSvr.GetFileInfo(downloadTask.FileId, DtoConverter.ToFileType(downloadTask.FileType),downloadTask.ShareId);
                        downloadFileInfo.LastWriteTime = DateHelper.JavaDateToLocaTime(tmpFileInfoDTO.updateTime);
                        FileSyncLogic.UpdateLocalDb(tmpFileInfoDTO, downloadFileInfo, downloadTask.FileType, "", downloadTask.ParentFolderId);
                        downloadTask.Version = tmpFileInfoDTO.version;
                        LogHelper.WriterLog(LogHelper.LogType.INFO, "MainHelper_Download", downloadTask.FileName + "下载成功");
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                switch (ex.Message)
                {
                    case "errorFileDeleted":
                    case "errorFileNotFound":
                        LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Download", downloadTask.FileName + "下载失败，云盘文件已被删除，错误信息：" + ex.Message);
                        break;
                    // An expired URL deletes the cache, clears the URL and calls Download again,
                    // which fetches a fresh URL; that call's result becomes this one's.
                    case "errorDownloadUrlExpire":
                        LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Download", downloadTask.FileName + "下载地址过期重试下载：" + ex.Message);
                        try
                        {
                            if (File.Exists(downloadFile))
                            {
                                File.Delete(downloadFile);
                            }
                        }
                        catch (Exception)
                        {
                            LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Download", downloadTask.FileName + "下载地址过期重试下载删除缓存文件失败：" + ex.Message);
                        }
                        downloadTask.DownLoadUrl = "";
                        result = Download(downloadTask);
                        break;
                    default:
                        LogHelper.WriterLog(LogHelper.LogType.ERROR, "MainHelper_Download", downloadTask.FileName + "下载错误信息：" + ex.Message);
                        break;
                }
            }

            // A pause keeps the cache file for a later attempt. Any other failure deletes it, so
            // the next attempt starts from zero.
            if (!result)
            {
                if (downloadTask.TaskStatus != TaskStatus.Pause)
                {
                    //解决断开续传userCancel进度满了重新下载
                    if (File.Exists(downloadFile))
                    {
                        File.Delete(downloadFile);
                    }
                    downloadTask.TaskStatus = TaskStatus.Failed;
                }
                else
                {
                    downloadTask.TaskStatus = TaskStatus.Pause;
                }
            }
            else
            {
                downloadTask.TaskStatus = TaskStatus.Complete;
            }
            return result;
        }

        #region 分段上传
        /// <summary>
        /// 文件分段上传
        /// </summary>
        /// <param name="localFileInfo">文件信息</param>
        /// <param name="ignoreSame">是否忽略重名</param>
        /// <param name="offset">偏移值(断点续传)</param>
        /// <returns></returns>
        private FileNewDTO ChunkedUpload(TaskEntity taskEntity, FileInfo localFileInfo, bool ignoreSame, long offset, long fileId, long parentFolderId, long shareId,long version)
        {
            // isWait is handed to every append call as the flag for keeping the block-MD5 record.
            // It is false when resuming without a record or with an empty one, and then no
            // quick-verify code is sent at the end. The emptiness check runs before
            // File.CreateText truncates the record.
            bool isWait = true;
            string tmpPath = Path.Combine(FormHelper.GetIxvatroRoot(), "verify_temp");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            // The per-file block MD5 record is keyed by the whole-file MD5 under verify_temp.
            // A first upload starts a fresh record; a resume appends to the earlier one, so the
            // record still lists every block the server holds.
            string md5Path = Path.Combine(tmpPath, taskEntity.FileMd5 + ".verify");
            if (offset > 0 && !File.Exists(md5Path))
            {
                isWait = false;
            }
            else if (File.Exists(md5Path) && new FileInfo(md5Path).Length == 0)
            {
                isWait = false;
            }
            FileNewDTO uploadDto = null;
            // Both streams are released when the using block ends, including after a pause or a
            // retried upload closed them early.
            using (FileStream localFileStream = localFileInfo.OpenRead())
            using (StreamWriter sw = offset > 0 ? File.AppendText(md5Path) : File.CreateText(md5Path))
            {
                //第一次上传
                if (offset == 0)
                {
                    // Offset 0 sends the first block through ChunkedUploadStart and restarts
                    // Progress, which counts bytes during a chunked upload. A resume instead seeks
                    // the file to the server's offset and seeds Progress with it; for example,
                    // offset 1048576 starts reading at byte 1048576.
                    uploadDto = ChunkedUploadStart(taskEntity, localFileStream, ignoreSame, sw, fileId, parentFolderId, shareId, version);
                    taskEntity.Progress = 0;
                }
                else
                {
                    taskEntity.Progress = offset;
                    //跳到上次上传的位置
                    localFileStream.Seek(offset, SeekOrigin.Begin);
                    uploadDto = new FileNewDTO { uploadedSize = offset };
                }
                if (uploadDto != null)
                {
                    // Seeding 1001 ms puts the first ChunkedUploadAppend call in its middle sizing
                    // band, which grows the block by about 10 percent.
                    uploadDto.milliseconds = 1001;
                    uploadDto.isApeedSeedlimit = true;
                    while (true)
                    {
                        //如果任务已经暂停则终止  
                        if (taskEntity.TaskStatus == TaskStatus.Pause)
                        {
                            // A pause closes both streams and returns null, which Upload treats as
                            // not complete.
                            if (sw != null)
                            {
                                sw.Close();
                            }
                            localFileStream.Close();
                            uploadDto = null;
                            break;
                        }

                        /*localFileStream 读取流路径，offset 读取位置 ignoreSame 是否忽略重名  isWait 是否等待转储*/
                        uploadDto = ChunkedUploadAppend(taskEntity, localFileStream, uploadDto.uploadedSize, ignoreSame, sw, md5Path, fileId, isWait, parentFolderId,uploadDto.milliseconds,shareId , version);
                        // The server reports fileSize only once the whole file is in. Equal to the
                        // expected size ends the loop; larger means a mismatch and the result is
                        // discarded as null. Null means a retried upload already ended the task.
                        if (uploadDto == null)
                        {
                            break;
                        }
                        // A reply with fileSize 0, or below the expected size, continues the loop
                        // with the next block from its uploadedSize.
                        if (uploadDto.fileSize > 0)
                        {
                            if (uploadDto.fileSize == taskEntity.FileSize)
                            {
                                break;
                            }
                            else if (uploadDto.fileSize > taskEntity.FileSize)
                            {
                                uploadDto = null;
                                break;
                            }
                        }
                    }
                }
            }

            return uploadDto;
        }

        /// <summary>
        /// 开始分段上传文件
        /// </summary>
        /// <param name="taskEntity">当前任务信息</param>
        /// <param name="fileStream">本地文件流</param>
        /// <param name="ignoreSame">是否忽略重名</param>
        /// <returns>服务器返回文件基本信息</returns>
        private FileNewDTO ChunkedUploadStart(TaskEntity taskEntity, FileStream fileStream, bool ignoreSame, StreamWriter writer, long fileId, long parentFolderId, long shareId,long version)
        {
            // startPosition -1 is sent for the opening request; later blocks send the server's
            // uploadedSize instead.
            UploadSectionParam param = new UploadSectionParam//上传参数--开始
            {
                fileId = fileId,
                type = DtoConverter.ToFileType(taskEntity.FileType),
                name = taskEntity.FileName,
                md5 = taskEntity.FileMd5,
                size = taskEntity.FileSize,
                folderId = parentFolderId,
                startPosition = -1,
                ignoreSame = ignoreSame, //忽略重名
                quickVerifyCode = "",//秒传校验码
                shareId = shareId,
                version = version
            };
            FileNewDTO uploadDto = null;
            // The first block is fixed at 102400 bytes. This also resets the shared
            // UploadBlockLength that ChunkedUploadAppend scales from.
            UploadBlockLength = 102400;
            byte[] byteArray = new byte[UploadBlockLength];//按上传文件  x  byte来分段数组
            int byteCount = fileStream.Read(byteArray, 0, byteArray.Length); //从文件流中读取指定偏移位置  x  byte数据到byte数组，返回读取的字节数
            // An empty read sends nothing and returns null, so ChunkedUpload skips its loop.
            if (byteCount > 0)
            {
                //分段读取 byteArray里面的数据进行上传 
                if (byteCount == byteArray.Length)
                {
                    param.blockMd5 = Md5Help.GetMD5(byteArray);
                    param.blockSize = byteArray.Length;
                    uploadDto = FileSvr.UploadSection(param, byteArray);
                }
                else
                {
                    // A short read is copied into an exact-size array, so the MD5 and blockSize
                    // cover only the bytes read.
                    byte[] newByte = new byte[byteCount];  
                    Buffer.BlockCopy(byteArray, 0, newByte, 0, byteCount);
                    param.blockMd5 = Md5Help.GetMD5(newByte);
                    param.blockSize = newByte.Length;
                    uploadDto = FileSvr.UploadSection(param, newByte);
                }
                if (uploadDto != null)//保存已上传的MD5信息到临时文件夹，减小断点续传的文件(流)修改产生的开销
                {
                    if (writer != null)
                    {
                        // The block MD5 is recorded only after the server has returned a reply for
                        // the block.
                        writer.Write(param.blockMd5);
                    }
                    MyCache.GetTaskQueue().ReplaceTask(taskEntity);
                }
            }
            return uploadDto;
        }

        /// <summary>
        /// 继续分段上传
        /// </summary>
        /// <param name="taskEntity">任务</param>
        /// <param name="fileStream">文件流</param>
        /// <param name="offset">偏移量</param>
        /// <param name="write">md5文件</param>
        /// <returns>已传文件数据</returns>
        private FileNewDTO ChunkedUploadAppend(TaskEntity taskEntity, FileStream fileStream, long offset, bool ignoreSame, StreamWriter write, string md5Path, long fileId, bool isCommitMd5File, long parentFolderId,long milliseconds, long shareId,long version)
        {
            // Sends one block starting at offset, sizing it from how long the previous block took.
            // It returns the server reply with milliseconds set to this block's measured time, for
            // the next call. It returns null when no bytes remain to read, or when the final block
            // failed and a fresh Upload finished the task.
            FileNewDTO newUploadDto = null;
            Stopwatch sw = new Stopwatch();
            
            long tmpUploadSpeedLimit = MySetting.GetUploadSeedLimit() * 1024;
            // Bytes per second from the setting (the value times 1024). A block may not exceed
            // twice that or 64 MiB; for example, a setting of 512 gives 524288 B/s and a cap of
            // 1048576 bytes.
            long tmpBlockMaxLength = (tmpUploadSpeedLimit * 2 < 64 * 1024 * 1024) ? tmpUploadSpeedLimit * 2 : 64 * 1024 * 1024;//上传块最大限制为上传限速2倍或64M
            // Each band adjusts the size and the result is then doubled. 1200-2200 ms halves then
            // doubles, keeping the size; 500-1199 ms grows about 1.1 times; under 500 ms jumps to
            // twice the limit; over 2200 ms divides by the limit in bytes per millisecond. With
            // limit 524288: 102400 at 1001 ms becomes 112640, and 1048576 at 3000 ms becomes 4000,
            // which the floor raises to 10240.
            if (milliseconds >= 1200 && milliseconds <= 2200)//最近一次上传速度小于块大小，进行块大小减半
            {
                UploadBlockLength = Convert.ToInt64(UploadBlockLength / 2);
            }
            else if (milliseconds > 2200)//最近一次上传耗时过长，按限速缩小块大小
            {
                UploadBlockLength = Convert.ToInt64(UploadBlockLength / (tmpUploadSpeedLimit / 1000.0));
            }
            else if (milliseconds < 500)//速度大于块大小， 第二块大小直接修改为限速大小(非首次)
            {
                UploadBlockLength = tmpUploadSpeedLimit;
            }
            else//强制扩大块大小，避免永远无法达到限速大小
            {
                UploadBlockLength = Convert.ToInt64((UploadBlockLength / 2) * 1.1);
            }
            UploadBlockLength = UploadBlockLength * 2;

            if (UploadBlockLength > tmpBlockMaxLength)//超过最大值则重置
            {
                UploadBlockLength = tmpBlockMaxLength;
            }
            if (UploadBlockLength < 10240)//小于最小值则重置,ODP上传最小1024
            {
                UploadBlockLength = 10240;
            }

            // The buffer matches the block size; the read can return fewer bytes at the end of the
            // file.
            byte[] byteArray = new byte[UploadBlockLength];
            int byteCount = fileStream.Read(byteArray, 0, byteArray.Length);
            if (byteCount > 0)
            {
                UploadSectionParam para = new UploadSectionParam
                {
                    fileId = fileId,
                    name = taskEntity.FileName,
                    md5 = taskEntity.FileMd5,
                    size = taskEntity.FileSize,
                    type = DtoConverter.ToFileType(taskEntity.FileType),
                    folderId = parentFolderId,
                    startPosition = offset,
                    ignoreSame = ignoreSame, //忽略重名
                    quickVerifyCode = "",//秒传校验码
                    shareId = shareId,
                    version = version
                };
                // The stopwatch times only the request. A block is final when offset plus bytes
                // read equals the expected size, for example offset 10,000,000 plus 485,760 read
                // for a 10,485,760-byte file; the final block goes through the waiting upload
                // call.
                sw.Start();
                //上传最后一块数据
                if (offset + byteCount == para.size)
                {
                    try
                    {
                        newUploadDto = ComandUploadSection(newUploadDto, byteArray, byteCount, para, true, write, md5Path, isCommitMd5File);
                    }
                    catch (ApplicationException)
                    {//IO异常，休眠15s后重试
                        // The record is released first, so the new upload below can write it.
                        write.Close();
                        Thread.Sleep(15 * 1000);
                        // Upload restarts the whole task flow, including FileCheckInfo and
                        // UploadCheck. Only a ServiceException leads to another try 5 s later; any
                        // other exception escapes.
                        while (true)
                        {
                            try
                            {
                                Upload(taskEntity);
                                break;
                            }
                            catch (ServiceException)//重试被服务器发现抛出上传重复异常，休眠5s后继续重试                
                            {
                                Thread.Sleep(5 * 1000);//休眠5s上传还是失败，需要继续休眠再重试，不然又会报错
                            }
                        }
                        // The new upload has finished the task and set its status; null ends this one.
                        return null;
                    }

                }
                else
                {

                    // Blocks before the last use the plain section call, which records their MD5
                    // after the reply.
                    newUploadDto = ComandUploadSection(newUploadDto, byteArray, byteCount, para, false, write, md5Path, isCommitMd5File);
                }
                sw.Stop();
                long milseconds = sw.ElapsedMilliseconds;
                long nowSpeed = 0;//计算最近一次实际速度
                // The retry path above has already returned, so newUploadDto holds the server reply.
                newUploadDto.milliseconds = milseconds;
                // A block faster than 2 s is padded with a sleep up to 2 s; the unpadded time has
                // already been stored for the next sizing step.
                if (milseconds < 2000)//上传0-500速度太快，导致下一次块大小超过最大值，所以强制睡眠2秒
                {
                    Thread.Sleep(Convert.ToInt32(2000 - milseconds));
                    milseconds = 2000;
                }

                // The displayed speed divides the block size by whole seconds of the padded time;
                // for example, 112640 bytes over 3500 ms counts as 3 s and gives 37547 B/s, which
                // is then capped at the limit.
                nowSpeed = Convert.ToInt64((double)UploadBlockLength / (milseconds / 1000));//计算最近一次实际速度  
                if (nowSpeed > tmpUploadSpeedLimit)//当前一次实际速度大于限速速度
                {
                    nowSpeed = tmpUploadSpeedLimit;

                }
                // The status text shows progress from before this block is added.
                MyCache.CurrentUpProcessing = taskEntity.FileName + "           已上传：" + FileSize.Format(taskEntity.Progress) + "/" + FileSize.Format(nowSpeed);
                taskEntity.Progress = taskEntity.Progress + byteCount;
                sw.Reset();
            }
            return newUploadDto;
        }

        /// <summary>
        /// Sends one block. isWait marks the final block, which goes through UploadSectionWait;
        /// other blocks use UploadSection. Partial reads are first copied to an exact-size array so
        /// blockMd5 and blockSize describe only the bytes read.
        /// </summary>
        private FileNewDTO ComandUploadSection(FileNewDTO uploadDto, byte[] byteArray, int byteCount, UploadSectionParam param, bool isWait, StreamWriter write, string md5Path, bool isCommitMd5File)
        {
            if (isWait)
            {
                if (byteCount == byteArray.Length)
                {
                    param.blockMd5 = Md5Help.GetMD5(byteArray);
                    param.blockSize = byteArray.Length;

                    // For the final block with the record kept, its MD5 is appended and the record
                    // closed, and the MD5 of the record's whole text (all block hashes written
                    // back to back) is sent as quickVerifyCode.
                    if (write != null & isCommitMd5File)
                    {
                        write.Write(param.blockMd5);
                        write.Close();
                        param.quickVerifyCode = Md5Help.GetMD5(File.ReadAllBytes(md5Path));
                    }

                    uploadDto = FileSvr.UploadSectionWait(param, byteArray);
                    // The record is closed and deleted after the final chunk whether or not a
                    // quick-verify code was sent.
                    write.Close();
                    File.Delete(md5Path);
                }
                else
                {
                    byte[] newByte = new byte[byteCount];
                    Buffer.BlockCopy(byteArray, 0, newByte, 0, byteCount);
                    param.blockMd5 = Md5Help.GetMD5(newByte);
                    param.blockSize = newByte.Length;
                    if (write != null & isCommitMd5File)
                    {
                        write.Write(param.blockMd5);
                        write.Close();
                        param.quickVerifyCode = Md5Help.GetMD5(File.ReadAllBytes(md5Path));
                    }
                    uploadDto = FileSvr.UploadSectionWait(param, newByte);
                    write.Close();
                    File.Delete(md5Path);
                }
            }
            else
            {
                // Intermediate blocks append their MD5 only after UploadSection returns without an
                // exception, and the writer is flushed so the record on disk is current.
                if (byteCount == byteArray.Length)
                {
                    param.blockMd5 = Md5Help.GetMD5(byteArray);
                    param.blockSize = byteArray.Length;
                    uploadDto = FileSvr.UploadSection(param, byteArray);

                    if (write != null & isCommitMd5File)
                    {
                        write.Write(param.blockMd5);
                        write.Flush();
                    }
                }
                else
                {
                    byte[] newByte = new byte[byteCount];
                    Buffer.BlockCopy(byteArray, 0, newByte, 0, byteCount);
                    param.blockMd5 = Md5Help.GetMD5(newByte);
                    param.blockSize = newByte.Length;
                    uploadDto = FileSvr.UploadSection(param, newByte);
                    if (write != null & isCommitMd5File)
                    {
                        write.Write(param.blockMd5);
                        write.Flush();
                    }
                }

            }

            return uploadDto;
        }

        /// <summary>
        /// 文件的单一上传
        /// </summary>
        /// <param name="localFileInfo">上传文件的信息</param>
        /// <returns>上传后服务器返回的文件信息</returns>
        private FileNewDTO UploadSingle(FileInfo localFileInfo, long parentFolderId, FileEntityType fileType, bool ignoreSame, string fileMd5, long fileId, string fileName, long shareId,long version)
        {
            // One request carries the whole file; Upload uses this for files up to 2097152 bytes
            // when the server reports nothing uploaded yet.
            return FileSvr.UploadFile(localFileInfo, parentFolderId, DtoConverter.ToFileType(fileType), ignoreSame, fileMd5, fileId, fileName, shareId,version);
        }
        #endregion

        public StringBuilder BuilderAppUri()
        {
            StringBuilder sb = new StringBuilder();
            // The result is the home-page format filled with the configured server name, followed
            // by a query with the account as userid, from=home, and a #!/ fragment.
            sb.AppendFormat(AppHomePage, MySetting.GetServerName()).AppendFormat("?userid={0}&from=home#!/", DomainCache.LogonDTO.account);
            return sb;
        }

        /// <summary>
        /// 启动同步
        /// </summary>
        public void StartSyncScan()
        {
            // Starts a scan unless transfers are running; a scan already in progress is left
            // alone. If any check throws, the catch still starts the scan when it is idle.
            try
            {
                if (PerUploadWorker != null)
                {
                    // If any transfer worker is running, the start request pauses both spaces
                    // instead of scanning.
                    if (this.PerUploadWorker.IsBusy || this.PerDownloadWorker.IsBusy || this.EntUploadWorker.IsBusy || this.EntDownloadWorker.IsBusy)
                    {
                        SetEnterpriseSyncStatus(SyncStatus.Pause);
                        SetPersonalSyncStatus(SyncStatus.Pause);
                    }
                    else
                    {
                        if (!this.SyncScanWorker.IsBusy)
                        {
                            this.SyncScanWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    if (!this.SyncScanWorker.IsBusy)
                    {
                        this.SyncScanWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception)
            {
                if (!this.SyncScanWorker.IsBusy)
                {
                    this.SyncScanWorker.RunWorkerAsync();
                }
            }
            
        }

        public bool workerRun()
        {
            // True while the scan or any transfer runs; the four transfer properties reduce to the
            // shared upload and download workers. The delete worker is not checked.
            if (this.SyncScanWorker.IsBusy)
            {
                return true;
            }
            else if (this.PerUploadWorker.IsBusy || this.PerDownloadWorker.IsBusy || this.EntUploadWorker.IsBusy || this.EntDownloadWorker.IsBusy)
            {
                return true;
            }
            return false;
        }

        public bool workerRun(int num)
        {
            // num 0 selects personal and any other value enterprise. Because the workers are
            // shared, both branches test the same upload and download objects.
            if (num == 0)
            {
                if (this.SyncScanWorker.IsBusy)
                {
                    return true;
                }
                else if (this.PerUploadWorker.IsBusy || this.PerDownloadWorker.IsBusy)
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (this.SyncScanWorker.IsBusy)
                {
                    return true;
                }
                else if (this.EntUploadWorker.IsBusy || this.EntDownloadWorker.IsBusy)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 中断个人工作线程
        /// </summary>
        public void CancelPerWorker()
        {
            // Cancels the shared download and upload workers, which also carry enterprise tasks.
            // CancelAsync only sets CancellationPending; the queue loops stop on the MyCache stop
            // flags and skip paused tasks.
            if (this.PerDownloadWorker.IsBusy)
            {
                this.PerDownloadWorker.CancelAsync();
            }
            if (this.PerUploadWorker.IsBusy)
            {
                this.PerUploadWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 中断个人上传线程
        /// </summary>
        public void CancelPerUploadWorker()
        {
            // Acts on the shared upload worker, the same object as EntUploadWorker.
            if (this.PerUploadWorker.IsBusy)
            {
                this.PerUploadWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 中断企业工作线程
        /// </summary>
        public void CancelEntWorker()
        {
            if (this.EntDownloadWorker.IsBusy)
            {
                this.EntDownloadWorker.CancelAsync();
            }
            if (this.EntUploadWorker.IsBusy)
            {
                this.EntUploadWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 中断企业上传线程
        /// </summary>
        public void CancelEntUploadWorker()
        {
            if (this.EntUploadWorker.IsBusy)
            {
                this.EntUploadWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 启动文件传输线程
        /// </summary>
        public void StartWorker(FileEntityType fileType)
        {
            // Starting either space starts the shared download and upload workers, whose loops
            // fetch tasks by sync mode. Each worker is started only if idle, because
            // RunWorkerAsync throws on a busy worker.
            if (fileType == FileEntityType.PersonalFile)//个人工作线程
            {
                if (!this.PerDownloadWorker.IsBusy)
                {
                    this.PerDownloadWorker.RunWorkerAsync();
                }
                if (!this.PerUploadWorker.IsBusy)
                {
                    this.PerUploadWorker.RunWorkerAsync();
                }
            }
            else//企业工作线程
            {
                if (!this.EntDownloadWorker.IsBusy)
                {
                    this.EntDownloadWorker.RunWorkerAsync();
                }
                if (!this.EntUploadWorker.IsBusy)
                {
                    this.EntUploadWorker.RunWorkerAsync();
                }
            }
        }

        public SyncStatus GetPersonalSyncStatus()
        {
            // Getters return the instance fields, not the static mirrors.
            return this._perSyncStatus;
        }

        public SyncStatus GetEnterpriseSyncStatus()
        {
            return this._entSyncStatus;
        }

        public void SetPersonalSyncStatus(SyncStatus status)
        {
            // Pause marks personal tasks paused in the queue and cancels the shared workers. Any
            // other status restarts personal tasks and starts the workers if idle. The static
            // PerState is updated alongside.
            _perSyncStatus = status;
            PerState = status;
            if (_perSyncStatus == SyncStatus.Pause)
            {
                MyCache.GetTaskQueue().PausePersonalTask();
                CancelPerWorker();
            }
            else
            {
                MyCache.GetTaskQueue().RestartPersonalTask();
                StartWorker(FileEntityType.PersonalFile);
            }
            
        }

        public void SetSyncStaus(SyncStatus status)
        {
            // Sets both spaces' status fields and static mirrors without touching the queue or the
            // workers.
            _perSyncStatus = status;
            PerState = status;
            _entSyncStatus= status;
            EntState = status;
        }

        public void SetEnterpriseSyncStatus(SyncStatus status)
        {
            // Mirrors SetPersonalSyncStatus for enterprise tasks, acting on the same shared
            // workers.
            _entSyncStatus = status;
            EntState = status;
            if (_entSyncStatus == SyncStatus.Pause)
            {
                MyCache.GetTaskQueue().PauseEnterpriseTask();
                CancelEntWorker();
            }
            else
            {
                MyCache.GetTaskQueue().RestartEnterpriseTask();
                StartWorker(FileEntityType.EnterpriseFile);
            }
           
        }
    }
}
