/*
 * Persists a sync client's work queue in one STSdb4 storage file, with four tables keyed by long:
 * queued transfer tasks, archived finished tasks, sync folder records, and delete tasks kept until
 * they succeed. The private constructor opens the tables once, and most methods then find rows by
 * scanning a table with LINQ and write through Replace, InsertOrIgnore, Delete or the indexer,
 * usually followed by Commit on the shared engine. A task is picked up while NewTask or Wait,
 * Start sets it to Processing, and the stop and restart methods move it between Pause and Wait.
 * Cancel, Complete and Failed store the final status, commit, and then move the row into the
 * history table. Instances come only from CreateInstance, and Close commits before closing and
 * disposing the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STSdb4.Database;
using ixvatro.synclient.repository.model;

namespace ixvatro.synclient.repository
{
    public class TaskQueue
    {
        /// <summary>
        /// One engine backs all four tables, so a Commit issued by any method also writes out
        /// pending inserts that no-commit methods such as AddTask leave behind.
        /// </summary>
        private readonly IStorageEngine _database;

        #region 数据表

        /// <summary>
        /// These are the names the tables are stored under in the database file; renaming one makes
        /// the next start open a table under the new name instead of the existing rows.
        /// </summary>
        private const string TaskTableName = "Task";
        private const string HistoryTableName = "History";
        private const string SyncFolderTableName = "SyncFolder";
        private const string PermissionTableName = "Permission";
        /// <summary>
        /// 本地删除列表(如果上传失败就存储在这 直到上传成功才会删除)
        /// </summary>
        private const string SyncDeleteTask = "DeleteTask";


        /// <summary>
        /// Private, so CreateInstance is the only way to build an instance, and it has already
        /// validated the path and created its folder.
        /// </summary>
        private TaskQueue(string databaseName)
        {
            // The table handles opened below stay in the properties for the life of the object and
            // are shared by every method.
            _database = STSdb.FromFile(databaseName);
            TaskTable = _database.OpenXTable<long, TaskEntity>(TaskTableName);//任务表
            HistoryTable = _database.OpenXTable<long, TaskEntity>(HistoryTableName);//任务历史表
            SyncFolderTable = _database.OpenXTable<long, SyncFolderEntity>(SyncFolderTableName);//新同步文件夹表
            LocaDeleteTask = _database.OpenXTable<long, TaskEntity>(SyncDeleteTask); //等待删除列表
        }

        #endregion       

        #region 静态构造式

        /// <summary>
        /// Checks the path, creates its parent folder if needed, and only then opens the database,
        /// so the file can be created on the first run.
        /// </summary>
        public static TaskQueue CreateInstance(string databaseName)
        {
            // Null, empty and whitespace-only names all fail here, before any folder or file is
            // touched.
            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentNullException("databaseName");
            }
            // GetDirectoryName returns null for a root path and an empty string for a bare file
            // name; neither has a folder to create.
            string dir = Path.GetDirectoryName(databaseName);
            if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
            {
                // CreateDirectory also creates any missing intermediate folders, so for a path
                // like a\b\c.db both a and a\b are created.
                System.IO.Directory.CreateDirectory(dir);
            }
            return new TaskQueue(databaseName); //指定数据库名构建对象
        }

        #endregion

        #region 公开属性

        /// <summary>
        ///任务队列表
        /// </summary>
        public ITable<long, TaskEntity> TaskTable { get; private set; }//存储任务队列
        /// <summary>
        ///任务记录历史表
        /// </summary>
        public ITable<long, TaskEntity> HistoryTable { get; private set; }
        /// <summary>
        ///新加同步文件夹
        /// </summary>
        public ITable<long, SyncFolderEntity> SyncFolderTable { get; private set; }

        /// <summary>
        /// This table is keyed by FileId, unlike TaskTable, which is keyed by TaskId:
        /// ReceDeleteTask, DeDeleteTask and GetDeleteTaskInfo all address it by FileId.
        /// </summary>
        public ITable<long, TaskEntity> LocaDeleteTask { get; private set; }

        #endregion

        #region 文件删除

        /// <summary>
        /// 获取删除列表
        /// </summary>
        /// <returns></returns>
        public List<TaskEntity> GetDeleteTaskList()
        {
            // The query is deferred, so Any runs it once to test for rows and ToList runs it again
            // to build the result.
            var taskList = LocaDeleteTask.Select(i => i.Value);
            // Callers get null rather than an empty list when no delete task is stored.
            return taskList.Any() ? taskList.ToList() : null;
        }

        /// <summary>
        /// 接收到删除的列表和文件ID  根据Fileid 查询本地表中是否有次文件
        /// </summary>
        /// <param name="task"></param>
        public void ReceDeleteTask(TaskEntity task)
        {
            // Only the stored row's Version is taken from the incoming task; if no stored delete
            // task has the same FileId, nothing is inserted.
            TaskEntity newtask = null;
            // The anonymous projection only carries each row through; the match is made by
            // comparing FileId values in a full scan.
            var Localist = from t in LocaDeleteTask
                           select new { Value = t, taskEntry = t.Value } into t
                           where t.taskEntry.FileId == task.FileId
                           select t.taskEntry;
            if (Localist.Any())
            {
                // When several rows share the FileId, only the first in enumeration order is
                // updated.
                newtask = Localist.First();
                newtask.Version = task.Version; //更新版本号
                // The row is written back under FileId, the key the other delete-task methods use.
                LocaDeleteTask.Replace(newtask.FileId, newtask); //替换
            }
            // Commit runs whether or not a match was found.
            _database.Commit();
        }

        /// <summary>  
        /// 替换删除
        /// </summary>
        /// <param name="fileId"></param>
        public void DeDeleteTask(long fileId)
        {
            // Removes the delete task stored under this FileId and commits at once.
            LocaDeleteTask.Delete(fileId);
            _database.Commit();
        }

        public TaskEntity GetDeleteTaskInfo(long fileId)
        {
            // A direct key lookup by FileId, with no scan.
            return LocaDeleteTask[fileId];
        }

        #endregion

        #region 单独任务操作

        /// <summary>
        /// 获取单独任务
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TaskEntity GetTask(long id)
        {
            // A direct key lookup by TaskId; GetTaskByTaskId reaches the same task by scanning the
            // TaskId field instead.
            return TaskTable[id];
        }

        #endregion

        #region 同步文件夹操作

        public bool ContainSyncFolder(long fileId)
        {
            // Exists checks only the key, so a folder flagged IsDelete still counts as present
            // here, while GetSyncFolderByid returns null for it.
            return SyncFolderTable.Exists(fileId);
        }

        /// <summary>
        /// 获取新增同步文件夹
        /// </summary>
        /// <returns></returns>
        public List<SyncFolderEntity> GetAllSyncFolderNoDelete()
        {
            List<SyncFolderEntity> folderList = null;
            // Folders marked as deleted stay in the table with IsDelete set; this keeps only the
            // others and returns null rather than an empty list when none remain.
            var selectSync = from i in SyncFolderTable
                             where !i.Value.IsDelete
                             select i.Value;
            if (selectSync.Any())
            {
                folderList = selectSync.ToList();
            }
            return folderList;
        }

        //获取文件类型的同步文件夹列表，包括个人文件和企业文件
        public List<SyncFolderEntity> GetAllSyncFolderByType(FileEntityType fileType)
        {
            List<SyncFolderEntity> folderList = null;
            // Applies the same IsDelete filter as GetAllSyncFolderNoDelete and also requires the
            // folder's fileType to match; it returns null when nothing matches.
            var selectSync = from i in SyncFolderTable
                             where !i.Value.IsDelete && i.Value.fileType == fileType
                             select i.Value;
            if (selectSync.Any())
            {
                folderList = selectSync.ToList();
            }
            return folderList;
        }

        /// <summary>
        /// 替换同步状态
        /// </summary>
        /// <param name="entity"></param>
        public void SyncReplace(SyncFolderEntity entity)
        {
            // Writes the whole entity under its FolderId, so every stored field is overwritten,
            // not only the sync state, and then commits.
            SyncFolderTable.Replace(entity.FolderId, entity);
            _database.Commit();
        }

        /// <summary>
        /// 获取已删除的列表
        /// </summary>
        /// <returns></returns>
        public List<SyncFolderEntity> GetAllSyncFolderIsDelete()
        {
            List<SyncFolderEntity> folderList = null;
            // The inverse of GetAllSyncFolderNoDelete: only folders flagged IsDelete, or null when
            // there are none.
            var selectSync = from i in SyncFolderTable
                             where i.Value.IsDelete
                             select i.Value;
            if (selectSync.Any())
            {
                folderList = selectSync.ToList();
            }
            return folderList;
        }

        /// <summary>
        /// 通过Id获取新增同步文件中的目录
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public SyncFolderEntity GetSyncFolderByid(long folderId)
        {
            SyncFolderEntity serEntity = null;
            // Scans by the FolderId field even though FolderId is also the table key, and treats a
            // folder flagged IsDelete as absent.
            var selesFolder = from i in SyncFolderTable
                              where (i.Value.FolderId == folderId && !i.Value.IsDelete)
                              select i.Value;
            if (selesFolder.Any())
            {
                serEntity = selesFolder.First();
            }
            return serEntity;
        }

        #endregion

        #region 任务操作

        /// <summary>
        /// 获取所有未完成的任务数量
        /// </summary>
        /// <returns></returns>
        public long Count()
        {
            int taskCount = 0;
            // Counts tasks still in progress. Init tasks and the final states Complete, Failed and
            // Cancel are excluded. For example, upload tasks in NewTask, Wait and Complete plus
            // one Init task give 2.
            IEnumerable<TaskEntity> SelectTask = from i in TaskTable
                                                 select new { Key = i, taskEntity = i.Value } into t
                                                 where
                                                     t.taskEntity.SyncType != SyncMode.Init &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Complete &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Failed &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Cancel
                                                 select t.taskEntity;
            // Any and then Count run the query twice; with no match the result stays 0, held as an
            // int and widened to long on return.
            if (SelectTask.Any())
            {
                taskCount = SelectTask.Count();
            }
            return taskCount;
        }

        /// <summary>
        /// 获取当前所有的任务,不包括导出和导入
        /// </summary>
        /// <returns></returns>
        public int GetAllTaskCount()
        {
            int taskCount = 0;
            // Counts every non-Init task, whatever its status.
            IEnumerable<TaskEntity> SelectTask = from i in TaskTable
                                                 select new { Key = i, taskEntity = i.Value } into t
                                                 where t.taskEntity.SyncType != SyncMode.Init
                                                 select t.taskEntity;
            if (SelectTask.Any())
            {
                taskCount = SelectTask.Count();
            }
            return taskCount;
        }

        /// <summary>
        /// 获取可以执行的任务数
        /// </summary>
        /// <returns></returns>
        public int GetGoCommandTaskCount()
        {
            int taskCount = 0;
            // Counts non-Init tasks whose status is none of NewTask, Processing, Wait or Pause,
            // which is the rest of GetAllTaskCount. For example, upload tasks in NewTask, Wait and
            // Failed give 1.
            IEnumerable<TaskEntity> SelectTask = from i in TaskTable
                                                 select new { Key = i, taskEntity = i.Value } into t
                                                 where
                                                     t.taskEntity.SyncType != SyncMode.Init &&
                                                     t.taskEntity.TaskStatus != TaskStatus.NewTask &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Processing &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Wait &&
                                                     t.taskEntity.TaskStatus != TaskStatus.Pause
                                                 select t.taskEntity;
            if (SelectTask.Any())
            {
                taskCount = SelectTask.Count();
            }
            return taskCount;
        }

        /// <summary>
        /// 获取当前所有的任务,不包括导出和导入
        /// </summary>
        /// <returns></returns>
        public List<TaskEntity> GetAllCommandTask(SyncMode syncModel)
        {
            List<TaskEntity> taskList = null;
            // Returns tasks of the given mode that are in Wait. Passing SyncMode.Init returns
            // null, because the first test excludes Init tasks.
            var selectDownloadTask = from i in TaskTable
                                     where
                                         i.Value.SyncType != SyncMode.Init
                                         && i.Value.TaskStatus == TaskStatus.Wait
                                         && i.Value.SyncType == syncModel
                                     select i.Value;

            // As with the other list queries, null is returned instead of an empty list.
            if (selectDownloadTask.Any())
            {
                taskList = selectDownloadTask.ToList();
            }
            return taskList;
        }

        /// <summary>
        /// 获取所有任务的总文件大小
        /// </summary>
        /// <returns></returns>
        public long GetSumFileSize()
        {
            long fileSize = 0;
            // An empty table returns 0 without running the sum.
            if (TaskTable.Count() > 0)
            {
                // Sums FileSize over every queued task, whatever its mode or status; for example,
                // sizes 100, 250 and 0 give 350.
                var list = from i in TaskTable
                           select new { Key = i, task = i.Value } into i
                           select i.task.FileSize;
                fileSize = list.Sum();
            }
            return fileSize;
        }

        /// <summary>
        /// 获取所有个人任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity[] GetAllPersonalTask()
        {
            TaskEntity[] taskArr = null;


            // Orders by Priority ascending and then by CreateTime, so lower Priority values come
            // first and ties go to the earlier-created task; Start sets Priority to 1.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.FileType == FileEntityType.PersonalFile
                            orderby t.taskEntry.Priority, t.taskEntry.CreateTime
                            select t.taskEntry;

            if (taskQuery.Any())
            {
                taskArr = taskQuery.ToArray();
            }
            return taskArr;
        }

        /// <summary>
        /// 获取所有企业任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity[] GetAllEnterpriseTask()
        {
            TaskEntity[] taskArr = null;


            // Same ordering as GetAllPersonalTask, restricted to enterprise files, and null when
            // there are none.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.FileType == FileEntityType.EnterpriseFile
                            orderby t.taskEntry.Priority, t.taskEntry.CreateTime
                            select t.taskEntry;

            if (taskQuery.Any())
            {
                taskArr = taskQuery.ToArray();
            }
            return taskArr;
        }

        /// <summary>
        /// 获取所有任务task
        /// </summary>
        /// <returns></returns>
        public List<TaskEntity> GetAllTaskList()
        {
            // Returns every row of TaskTable without filtering, or null for an empty table.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            select t.taskEntry;

            if (taskQuery.Any())
            {
                return taskQuery.ToList();
            }
            return null;
        }

        /// <summary>
        /// 重制新任务
        /// </summary>
        /// <returns></returns>
        public void RestNewTask(TaskStatus taskStatus)
        {
            // Because && binds tighter than ||, this selects non-Init tasks that are not Complete,
            // plus every Failed task, Init ones included. For example, an Init task in Failed is
            // selected and switched to Upload below, while an Init task in Wait is not selected.
            var taskArra = from i in TaskTable
                           where
                                i.Value.SyncType != SyncMode.Init && i.Value.TaskStatus != TaskStatus.Complete ||
                                i.Value.TaskStatus == TaskStatus.Failed
                           select i.Value;
            // No Commit is made in this method; a later committing call on the engine, such as
            // TaskCommit, issues it.
            if (taskArra.Any())
            {
                // Any exception while enumerating or assigning ends the loop without being
                // reported, and tasks already visited keep the new status.
                try
                {
                    foreach (var task in taskArra)
                    {
                        // Given the filter above, only a Failed task with SyncType Init can reach
                        // this branch.
                        if (task.SyncType == SyncMode.Init)
                        {
                            task.SyncType = SyncMode.Upload;
                        }
                        task.TaskStatus = taskStatus;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        #region 任务历史操作

        /// <summary>
        /// 根据id获取历史任务
        /// </summary>
        public TaskEntity GetHistoryTask(long taskId)
        {
            // History rows keep the TaskId they had in TaskTable, because ArchiveTask copies each
            // row under the same key.
            return HistoryTable[taskId];
        }

        /// <summary>
        /// 获取所有历史任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity[] GetHistoryAll()
        {
            TaskEntity[] taskArr = null;



            // Newest first by CompleteTime, which Cancel, Complete and Failed set just before
            // archiving.
            var taskQuery = from t in HistoryTable
                            select new { Key = t, taskEntry = t.Value } into t
                            orderby t.taskEntry.CompleteTime descending
                            select t.taskEntry;

            if (taskQuery.Any())
            {
                taskArr = taskQuery.ToArray();
            }
            return taskArr;
        }

        /// <summary>
        /// 分頁获取历史任务
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public TaskEntity[] GetHistoryPage(int pageIndex, int pageSize)
        {
            TaskEntity[] taskArr = null;



            // pageIndex is 1-based: pageIndex 3 with pageSize 20 skips 40 rows and takes rows 41
            // to 60 of the newest-first order. A pageIndex of 0 or less makes the skip negative,
            // which Skip treats as zero, so the first page is returned.
            var taskQuery = (from t in HistoryTable
                             select new { Key = t, taskEntry = t.Value } into t
                             orderby t.taskEntry.CompleteTime descending
                             select t.taskEntry).Skip(pageSize * (pageIndex - 1)).Take(pageSize);

            // Any and ToArray each sort the whole history again, and a page past the end returns
            // null.
            if (taskQuery.Any())
            {
                taskArr = taskQuery.ToArray();
            }
            return taskArr;
        }

        /// <summary>
        /// 获取最后添加历史任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity GetLastHistory()
        {
            // Returns the row with the highest key, not necessarily the latest CompleteTime.
            // Returns null when history is empty.
            if (HistoryTable.Count() > 0)
            {
                return HistoryTable.LastRow.Value;
            }
            return null;
        }

        #endregion

        #region 获取单独同步类型的流程任务


        /// <summary>
        /// 获取下载任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity GetDownloadTask(FileEntityType fileType)
        {
            // Returns the next NewTask download of this file type, or null, using the ordering in
            // GetTaskByType.
            return GetTaskByType(SyncMode.Download, fileType);
        }

        /// <summary>
        /// Shared by GetDownloadTask and GetUploadTask to pick the next new task of one mode and
        /// file type.
        /// </summary>
        private TaskEntity GetTaskByType(SyncMode taskType, FileEntityType fileType)
        {
            // Only NewTask rows qualify. Sorting by Priority and then CreateTime means a Priority
            // 1 task beats two Priority 2 tasks, and between those two the earlier-created wins.
            IEnumerable<TaskEntity> selectTask = from i in TaskTable
                                                 select new { Key = i, taskEntry = i.Value } into t
                                                 where
                                                     t.taskEntry.SyncType == taskType &&
                                                     t.taskEntry.TaskStatus == TaskStatus.NewTask &&
                                                     t.taskEntry.FileType == fileType
                                                 orderby t.taskEntry.Priority, t.taskEntry.CreateTime
                                                 select t.taskEntry;
            // Null is returned when no task qualifies, so callers must check for it.
            if (selectTask.Any())
            {
                return selectTask.First();//获取单个
            }
            return null;
        }
        #endregion

        #region 在conflict中使用的操作
        /// <summary>
        /// 把所有正在传输的任务，进行停止，并重新加入队列中
        /// </summary>
        public void ProcessingAllStop()
        {
            // Sets Pause on each task the query returns in Processing, whatever its mode or file
            // type, then commits even if none matched.
            var selectTask = from i in TaskTable
                             select new { Key = i, taskEntry = i.Value } into t
                             where t.taskEntry.TaskStatus == TaskStatus.Processing
                             select t.taskEntry;

            if (selectTask.Any())
            {
                foreach (TaskEntity task in selectTask)
                {
                    task.TaskStatus = TaskStatus.Pause;
                }
            }
            _database.Commit();
        }
        #endregion

        #region UI中使用的操作

        /// <summary>
        /// 全部停止
        /// </summary>
        public void AllStop()
        {
            // Pauses every non-Init task that is not Complete, whatever its other status,
            // including ones in NewTask or Wait, and then commits.
            var selctTask = (from i in TaskTable
                             select new { Key = i, taskEntry = i.Value } into t
                             where
                                 t.taskEntry.SyncType != SyncMode.Init &&
                                 t.taskEntry.TaskStatus != TaskStatus.Complete
                             select t.taskEntry);

            if (selctTask.Any())
            {
                foreach (TaskEntity task in selctTask)
                {
                    task.TaskStatus = TaskStatus.Pause;
                }
            }
            _database.Commit();
        }

        /// <summary>
        /// 获取上传任务
        /// </summary>
        /// <returns></returns>
        public TaskEntity GetUploadTask(FileEntityType fileType)
        {
            // Returns the next NewTask upload of this file type, or null, using the same ordering
            // as the download lookup.
            return GetTaskByType(SyncMode.Upload, fileType);
        }

        /// <summary>
        /// 归档任务,把任务表的任务移动到历史任务表中
        /// </summary>
        /// <param name="taskId"></param>
        private void ArchiveTask(long taskId)
        {
            // The copy is made before the delete because it reads the row from TaskTable while the
            // row still exists there. Both writes are then covered by this one Commit.
            HistoryTable[taskId] = TaskTable[taskId];
            TaskTable.Delete(taskId);
            _database.Commit();
        }
        /// <summary>
        /// 停止所有个人任务
        /// </summary>
        public void PausePersonalTask()
        {
            // Sets Pause on every personal task, whatever its mode or current status; no Commit is
            // made here.
            var selectTask = from i in TaskTable
                             select new { Key = i, task = i.Value } into i
                             where i.task.FileType == FileEntityType.PersonalFile
                             select i.task;
            if (selectTask.Any())
            {
                foreach (var task in selectTask)
                {
                    task.TaskStatus = TaskStatus.Pause;
                }
            }
        }
        /// <summary>
        /// 停止所有企业任务
        /// </summary>
        public void PauseEnterpriseTask()
        {
            // Sets Pause on every enterprise task, whatever its mode or current status; no Commit
            // is made here.
            var selectTask = from i in TaskTable
                             select new { Key = i, task = i.Value } into i
                             where i.task.FileType == FileEntityType.EnterpriseFile
                             select i.task;
            if (selectTask.Any())
            {
                foreach (var task in selectTask)
                {
                    task.TaskStatus = TaskStatus.Pause;
                }
            }
        }

        /// <summary>
        /// 清除队列表中的内容
        /// </summary>
        public void TaskCler()
        {
            // Removes every queued task of both file types and all modes; history, sync folders
            // and delete tasks are kept.
            TaskTable.Clear();//清除队列表中任务
            _database.Commit();
        }
        /// <summary>
        /// 恢复所有的企业任务
        /// </summary>
        public void RestartEnterpriseTask()
        {
            // Every enterprise task is set back to Wait, which makes it eligible for
            // GetAllCommandTask, and so for the queue workers, again. No commit is made here.
            var selectTask = from i in TaskTable
                             select new { Key = i, task = i.Value } into i
                             where i.task.FileType == FileEntityType.EnterpriseFile
                             select i.task;
            if (selectTask.Any())
            {
                foreach (var task in selectTask)
                {
                    task.TaskStatus = TaskStatus.Wait;
                }
            }
        }
        /// <summary>
        /// 恢复所有的个人任务
        /// </summary>
        public void RestartPersonalTask()
        {
            // Every personal task is set back to Wait, which makes it eligible for
            // GetAllCommandTask, and so for the queue workers, again. No commit is made here.
            var selectTask = from i in TaskTable
                             select new { Key = i, task = i.Value } into i
                             where i.task.FileType == FileEntityType.PersonalFile
                             select i.task;
            if (selectTask.Any())
            {
                foreach (var task in selectTask)
                {
                    task.TaskStatus = TaskStatus.Wait;
                }
            }
        }

        /// <summary>
        /// 替换任务
        /// </summary>
        public void ReplaceTask(TaskEntity task)
        {
            // Matches by FileId, not TaskId. If a task for the same file exists, the fields below
            // are copied onto it and it is rewritten under the stored task's own TaskId, so the
            // incoming TaskId is not used. Otherwise the incoming task is inserted under its own
            // TaskId.
            TaskEntity newTask = null;
            var listtask = from i in TaskTable
                           select new { Key = i, taskEntry = i.Value } into t
                           where t.taskEntry.FileId == task.FileId
                           select t.taskEntry;
            if (listtask.Any())
            {
                // When several tasks share the FileId, only the first in enumeration order is
                // updated.
                newTask = listtask.First();
                // Fields not copied here, such as SyncType, Priority, TaskId, CreateTime,
                // DownLoadUrl, ChangeType and IgnoreSame, keep their stored values.
                newTask.StartTime = task.StartTime;
                newTask.CompleteTime = task.CompleteTime;
                newTask.FileName = task.FileName;
                newTask.ParentFolderId = task.ParentFolderId;
                newTask.FileSize = task.FileSize;
                newTask.Path = task.Path;
                newTask.FileType = task.FileType;
                newTask.Speed = task.Speed;
                newTask.FileMd5 = task.FileMd5;
                newTask.TaskStatus = task.TaskStatus;
                TaskTable.Replace(newTask.TaskId, newTask); //替换
            }
            else
            {
                // InsertOrIgnore leaves any row already under this TaskId untouched, even if it
                // belongs to another file.
                TaskTable.InsertOrIgnore(task.TaskId, task); //Insert不存在时写入
            }
            _database.Commit();
        }

        public void AddTask(TaskEntity task)
        {
            // Inserts only when the TaskId key is free and does not commit, so the row is written
            // out by the next Commit from any method.
            TaskTable.InsertOrIgnore(task.TaskId, task); //Insert不存在时写入
        }

        /// <summary>
        /// 通过FileId 获取任务
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public TaskEntity GetTaskByFileId(long fileId)
        {
            TaskEntity task = null;
            // A full scan that returns the first task with this FileId, or null.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.FileId == fileId
                            select t.taskEntry;
            if (taskQuery.Any())
            {
                task = taskQuery.First();

            }
            return task;
        }

        /// <summary>
        /// 通过taskid 获取任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public TaskEntity GetTaskByTaskId(long taskId)
        {
            TaskEntity task = null;
            // Scans on the TaskId field rather than using the key, and returns null when no task
            // matches.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.TaskId == taskId
                            select t.taskEntry;
            if (taskQuery.Any())
            {
                task = taskQuery.First();

            }
            return task;
        }

        /// <summary>
        /// 任务表提交更新
        /// </summary>
        public void TaskCommit()
        {
            // Commits all pending changes on the shared engine, including inserts left by AddTask.
            _database.Commit();
        }

        /// <summary>
        /// 通过 FilePath 获取任务
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public TaskEntity GetTaskByFilePath(string path)
        {
            TaskEntity task = null;
            // Uses an exact, case-sensitive string comparison on Path, so paths that differ only
            // in case or separators do not match.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.Path == path
                            select t.taskEntry;
            if (taskQuery.Any())
            {
                task = taskQuery.First();

            }
            return task;
        }

        /// <summary>
        /// 通过文件名和同步模式获取任务
        /// </summary>
        /// <param name="name"></param>
        /// <param name="syncmode"></param>
        /// <returns></returns>
        public TaskEntity GetTaskByFileName(string name, SyncMode syncmode)
        {
            TaskEntity task = null;
            // Both the exact FileName and the same SyncType must match; the first match in
            // enumeration order wins.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.FileName == name && t.taskEntry.SyncType == syncmode
                            select t.taskEntry;
            if (taskQuery.Any())
            {
                task = taskQuery.First();

            }
            return task;
        }


        /// <summary>
        ///  通过文件名和folderId获取任务
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public TaskEntity GetTaskByFileId(string fileName, long folderId)
        {
            TaskEntity task = null;
            // This overload shares the FileId lookup's name but matches an exact file name inside
            // one parent folder id.
            var taskQuery = from t in TaskTable
                            select new { Key = t, taskEntry = t.Value } into t
                            where t.taskEntry.FileName.Equals(fileName) && t.taskEntry.ParentFolderId == folderId
                            select t.taskEntry;
            if (taskQuery.Any())
            {
                task = taskQuery.First();

            }
            return task;
        }

        /// <summary>
        /// 更新本地MD5
        /// </summary>
        public void UpTaskMd5(TaskEntity task)
        {
            // Writes the whole entity under its TaskId, not only FileMd5, and commits.
            TaskTable.Replace(task.TaskId, task); //替换
            _database.Commit();
        }

        /// <summary>
        /// Evet消息中任务表的替换 如果没有该文件的操作 就新增
        /// </summary>
        /// <param name="task"></param>
        public void EvetReplaceTask(TaskEntity task)
        {
            // Inserts the task only when no queued task has the same FileId. An existing task for
            // that file is left unchanged, and in that case nothing is committed.
            var selectdtask = from i in TaskTable
                              select new { Key = i, taskEntry = i.Value } into t
                              where t.taskEntry.FileId == task.FileId
                              select t.taskEntry;
            if (!selectdtask.Any())
            {
                TaskTable.InsertOrIgnore(task.TaskId, task); //如果不存在 新增入任务列表
                _database.Commit();
            }
        }

        #endregion


        #region 操作任务

        /// <summary>
        /// 启动指定任务
        /// </summary>
        public void Start(TaskEntity task)
        {
            // Marks the task Processing, stamps StartTime and sets Priority to 1, which sorts it
            // ahead of larger Priority values in the ordered queries. It then stores the task
            // under its TaskId and commits.
            task.TaskStatus = TaskStatus.Processing;
            task.StartTime = DateTime.Now;
            task.DownLoadUrl = task.DownLoadUrl;
            task.Priority = 1;
            TaskTable[task.TaskId] = task;
            _database.Commit();
        }

        /// <summary>
        ///返回
        /// </summary>
        public int GetConflictFileNum()
        {
            int conflictNum = 0;
            // Counts unfinished upload tasks flagged ConflictFile whose IgnoreSame is still false;
            // UpdateTaskAllConflict uses the same filter.
            var selectTask = from i in TaskTable
                             select new { key = i, taskEntity = i.Value } into t
                             where t.taskEntity.SyncType == SyncMode.Upload
                             && t.taskEntity.TaskStatus != TaskStatus.Complete
                             && t.taskEntity.ChangeType == SyncChangeType.ConflictFile
                             && t.taskEntity.IgnoreSame == false
                             select t.taskEntity;
            if (selectTask.Any())
            {
                conflictNum = selectTask.Count();
            }
            return conflictNum;
        }

        /// <summary>
        /// 将上传的相同的任务进行修改
        /// </summary>
        public void UpdateTaskAllConflict()
        {
            // Sets IgnoreSame on each conflict upload the query returns; no Commit is made here.
            var selectTask = from i in TaskTable
                             select new { key = i, taskEntity = i.Value } into t
                             where t.taskEntity.SyncType == SyncMode.Upload
                             && t.taskEntity.TaskStatus != TaskStatus.Complete
                             && t.taskEntity.ChangeType == SyncChangeType.ConflictFile
                             && t.taskEntity.IgnoreSame == false
                             select t.taskEntity;
            if (selectTask.Any() && selectTask.Any())
            {
                foreach (var val in selectTask)
                {
                    val.IgnoreSame = true;
                }
            }

        }

        /// <summary>
        /// 停止下载任务
        /// </summary>
        public void Stop(TaskEntity task)
        {
            // Sets Pause and overwrites StartTime with the current time before storing and
            // committing. The task stays in TaskTable, unlike with Cancel.
            task.TaskStatus = TaskStatus.Pause;
            task.StartTime = DateTime.Now;
            TaskTable[task.TaskId] = task;
            _database.Commit();
        }


        /// <summary>
        /// 等待下载任务
        /// </summary>
        public void WaitTask(TaskEntity task)
        {
            // Wait is the status GetAllCommandTask selects, so this makes the task eligible again
            // for pickup by its mode.
            task.TaskStatus = TaskStatus.Wait;
            TaskTable[task.TaskId] = task;
            _database.Commit();
        }


        /// <summary>
        /// 取消任务
        /// </summary>
        public void Cancel(TaskEntity task)
        {
            // The Cancel status and CompleteTime are first committed in TaskTable, then
            // ArchiveTask moves that row into HistoryTable and commits again.
            task.TaskStatus = TaskStatus.Cancel;
            task.CompleteTime = DateTime.Now;
            TaskTable[task.TaskId] = task;
            _database.Commit();
            ArchiveTask(task.TaskId);
        }

        /// <summary>
        /// 完成任务
        /// </summary>
        public void Complete(TaskEntity task)
        {
            // Follows the same two-step path as Cancel, ending in history with status Complete.
            task.TaskStatus = TaskStatus.Complete;
            task.CompleteTime = DateTime.Now;
            TaskTable[task.TaskId] = task;
            _database.Commit();
            ArchiveTask(task.TaskId);
        }

        /// <summary>
        /// 失败任务
        /// </summary>
        public void Failed(TaskEntity task)
        {
            // Follows the same two-step path as Cancel, ending in history with status Failed.
            task.TaskStatus = TaskStatus.Failed;
            task.CompleteTime = DateTime.Now;
            TaskTable[task.TaskId] = task;
            _database.Commit();
            ArchiveTask(task.TaskId);
        }


        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="taskId"></param>
        public void DeleteTask(long taskId)
        {
            // Removes the task without archiving it, so it never appears in history.
            TaskTable.Delete(taskId);
            _database.Commit();
        }

        /// <summary>
        /// 删除历史任务成功任务
        /// </summary>
        /// <param name="taskId"></param>
        public void DeleteHistory(long taskId)
        {
            // History rows are keyed by the TaskId they had in TaskTable.
            HistoryTable.Delete(taskId);
            _database.Commit();
        }

        /// <summary>
        /// 清空历史信息
        /// </summary>
        public void ClearHistory()
        {
            // Removes all archived rows; queued tasks are not affected.
            HistoryTable.Clear();
            _database.Commit();
        }



        /// <summary>
        /// 清空个人任务
        /// </summary>
        public void ClearPersonalTask()
        {
            // Deletes each personal task by its stored key; enterprise tasks and history are
            // untouched, and one Commit follows the loop.
            var keyList = from t in TaskTable
                          where t.Value.FileType == FileEntityType.PersonalFile
                          select t.Key;
            foreach (var key in keyList)
            {

                TaskTable.Delete(key);
            }

            _database.Commit();
        }

        /// <summary>
        /// 清空企业任务
        /// </summary>
        public void ClearEnterpriseTask()
        {
            // The enterprise counterpart of ClearPersonalTask: personal tasks and history are
            // untouched.
            var keyList = from t in TaskTable
                          where t.Value.FileType == FileEntityType.EnterpriseFile
                          select t.Key;

            foreach (var key in keyList)
            {
                TaskTable.Delete(key);
            }
            _database.Commit();
        }
        #endregion

        #region 同步文件夹操作

        /// <summary>
        /// 替换所有
        /// </summary>
        /// <param name="fileList"></param>
        public void ReplaceAllSyncFolder(List<SyncFolderEntity> fileList)
        {
            // Clears the table first, so any folder missing from fileList is dropped, including
            // those flagged IsDelete.
            SyncFolderTable.Clear();

            // Entries sharing a FolderId keep the last one in the list; one Commit covers the
            // clear and all writes.
            foreach (var locFile in fileList)
            {
                SyncFolderTable[locFile.FolderId] = locFile;
            }

            _database.Commit();
        }

        public void ReplaceSyncFolder(SyncFolderEntity syncFolder)
        {
            // Stores the folder under its FolderId, replacing any existing row, and commits.
            SyncFolderTable[syncFolder.FolderId] = syncFolder;
            _database.Commit();
        }

        public void DeleteSyncFolder(long folderId)
        {
            // Removes the row outright, unlike the IsDelete flag that the soft-delete queries
            // read.
            SyncFolderTable.Delete(folderId);
            _database.Commit();
        }

        public List<SyncFolderEntity> GetSyncFolderByPendId(long PendId)
        {
            // Returns child folders whose ParentId equals the given id, including those flagged
            // IsDelete, or null when there are none.
            var syncFolderQuery = from i in SyncFolderTable
                                  where i.Value.ParentId == PendId
                                  select i.Value;
            if (syncFolderQuery.Any())
            {
                return syncFolderQuery.ToList();
            }
            return null;
        }

        /// <summary>
        /// 清空同步文件夹
        /// </summary>
        public void ClearSyncFolder()
        {
            // Removes every sync folder row, whatever its IsDelete flag, and commits.
            SyncFolderTable.Clear();
            _database.Commit();
        }
        #endregion

        #region 关闭

        /// <summary>
        /// 关闭数据表连接
        /// </summary>
        public void Close()
        {
            // Commits first so pending changes are written. The object should not be used
            // afterwards, because every method goes through this engine.
            _database.Commit();
            _database.Close();
            ((IDisposable)_database).Dispose();
        }

        #endregion
    }
}
