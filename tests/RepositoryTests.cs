/*
 * Tests Repository and TaskQueue, two stores that each persist to a single file. Each test class
 * instance gets a path under a new temporary folder, and Dispose deletes that folder. Most tests
 * write, then Close and reopen the same path through CreateInstance, so the assertions read what
 * was persisted rather than objects still held in memory. The Repository tests cover replacing
 * rows, lookups by id, parent, path and physical id, and the moving of deleted rows into
 * ArchiveTable. The TaskQueue tests cover task states, history, conflicts, resets, sync folders
 * and concurrent use.
 */
using System;
using System.IO;
using System.Linq;
using ixvatro.synclient.repository;
using ixvatro.synclient.repository.model;
using Xunit;

namespace ixvatro.Tests
{
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// Nothing here creates the folder. The tests rely on CreateInstance to make it, and
        /// Dispose deletes it afterwards.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), ".per.db40");

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(_path), true);
        }

        // Opens the file as MyCache.InitRepository does, marking it Hidden|System.
        private Repository Open()
        {
            var repo = Repository.CreateInstance(_path);
            // Reopen goes through this method too, so every reopen meets a file that already
            // carries Hidden and System.
            new FileInfo(_path).Attributes |= FileAttributes.Hidden | FileAttributes.System;
            return repo;
        }

        private Repository Reopen(Repository repo)
        {
            // The store is closed before reopening so that the same file is never held open twice.
            repo.Close();
            return Open();
        }

        private static FileEntity Row(long id, long parent, bool folder, string path, long physicalId)
        {
            // FileName is the last segment of the path, for example "a.txt" for
            // D:\Sync\Docs\a.txt.
            return new FileEntity { FileId = id, ParentFolderId = parent, IsFolder = folder, Path = path, PhysicalId = physicalId, FileName = Path.GetFileName(path) };
        }

        [Fact]
        public void ReplacedRowsAreFoundAfterReopening()
        {
            var repo = Open();
            repo.Replace(Row(10, 2, true, @"D:\Sync\Docs", 500));
            repo.Replace(Row(11, 10, false, @"D:\Sync\Docs\a.txt", 501));
            var changed = Row(11, 10, false, @"D:\Sync\Docs\b.txt", 502);
            changed.LastWriteTime = new DateTime(2020, 1, 2, 3, 4, 5);
            changed.ChangeType = SyncChangeType.ConflictFile;
            // This is the second Replace with FileId 11. It overwrites row 11, changing its path
            // from a.txt to b.txt and its physical id from 501 to 502, and it adds no new row.
            repo.Replace(changed);
            repo = Reopen(repo);

            var found = repo.GetFileById(11);
            Assert.Equal(@"D:\Sync\Docs\b.txt", found.Path);
            Assert.Equal(502, found.PhysicalId);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), found.LastWriteTime);
            Assert.Equal(SyncChangeType.ConflictFile, found.ChangeType);
            // The lookup matches only when the row's parent id is the second argument: (11, 10)
            // finds row 11 and (11, 2) does not.
            Assert.Equal(11, repo.GetFileByPentIdAndId(11, 10).FileId);
            Assert.Null(repo.GetFileByPentIdAndId(11, 2));
            Assert.Equal(10, repo.GetPathFullName(@"D:\Sync\Docs").FileId);
            // Path lookup is case-sensitive, so the lowercase form of a stored path finds nothing.
            Assert.Null(repo.GetPathFullName(@"d:\sync\docs"));
            Assert.Equal(10, repo.GetPhysicalId(500).FileId);
            // Physical id 501 no longer finds anything because row 11 was replaced with 502. The
            // old physical id does not stay reachable.
            Assert.Null(repo.GetPhysicalId(501));
            repo.Close();
        }

        [Fact]
        public void DeletingAFolderMovesItsRowsToTheArchive()
        {
            var repo = Open();
            repo.Replace(Row(10, 2, true, @"D:\Sync\Docs", 500));
            repo.Replace(Row(11, 10, true, @"D:\Sync\Docs\Sub", 501));
            repo.Replace(Row(12, 11, false, @"D:\Sync\Docs\Sub\a.txt", 502));
            repo.Replace(Row(20, 2, false, @"D:\Sync\b.txt", 503));
            // Row 10 itself survives this call, as the check below shows, while its descendants 11
            // and 12 are removed. DeleteByphId then removes row 20 through its physical id 503.
            repo.DeleteFileList(true, 10, false);
            repo.DeleteByphId(503);
            repo = Reopen(repo);

            Assert.NotNull(repo.GetFileById(10));
            Assert.Null(repo.GetFileById(11));
            Assert.Null(repo.GetFileById(12));
            Assert.Null(repo.GetFileById(20));
            // The archive keys come out in ascending order, 11, 12, 20, and row 10 is not among
            // them.
            Assert.Equal(new long[] { 11, 12, 20 }, repo.ArchiveTable.Select(i => i.Key).ToArray());
            // An archived row keeps its full path.
            Assert.Equal(@"D:\Sync\Docs\Sub\a.txt", repo.ArchiveTable.Single(i => i.Key == 12).Value.Path);
            repo.Close();
        }

        // A bare file name has no folder to create: both stores open it in the working folder.
        [Fact]
        public void BareFileNamesOpenInTheWorkingFolder()
        {
            string folder = Directory.CreateDirectory(Path.GetDirectoryName(_path)).FullName;
            string working = Environment.CurrentDirectory;
            // CurrentDirectory is process-wide, so it is restored in finally even if opening a
            // store throws.
            Environment.CurrentDirectory = folder;
            try
            {
                Repository.CreateInstance("per.db40").Close();
                TaskQueue.CreateInstance("TaskQueue.db40").Close();
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }
            Assert.True(File.Exists(Path.Combine(folder, "per.db40")) && File.Exists(Path.Combine(folder, "TaskQueue.db40")));
        }
    }

    public class TaskQueueTests : IDisposable
    {
        /// <summary>
        /// Nothing here creates this folder either; TaskQueue.CreateInstance must make it before
        /// Dispose deletes it.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "TaskQueue.db40");

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(_path), true);
        }

        private TaskQueue Reopen(TaskQueue queue)
        {
            queue.Close();
            return TaskQueue.CreateInstance(_path);
        }

        private static TaskEntity Task(long fileId, SyncMode mode, TaskStatus status)
        {
            // Every task is personal unless a test changes it, and its name is derived from the
            // id, for example "f3".
            return new TaskEntity { FileId = fileId, SyncType = mode, TaskStatus = status, FileName = "f" + fileId, FileType = FileEntityType.PersonalFile };
        }

        [Fact]
        public void CommittedTasksWaitForTheirModeAfterReopening()
        {
            var queue = TaskQueue.CreateInstance(_path);
            var upload = Task(1, SyncMode.Upload, TaskStatus.Wait);
            queue.AddTask(upload);
            queue.AddTask(Task(2, SyncMode.Download, TaskStatus.Wait));
            queue.AddTask(Task(3, SyncMode.Upload, TaskStatus.Processing));
            queue.AddTask(Task(4, SyncMode.Init, TaskStatus.Wait));
            // All four tasks are committed before reopening. Only task 1 is then listed for
            // Upload: task 3 is Processing and task 4 has Init mode.
            queue.TaskCommit();
            queue = Reopen(queue);

            var waiting = queue.GetAllCommandTask(SyncMode.Upload);
            Assert.Equal(1, waiting.Single().FileId);
            // The id and creation time are compared with the original object, so both must come
            // back unchanged after reopening.
            Assert.Equal(upload.TaskId, waiting[0].TaskId);
            Assert.Equal(upload.CreateTime, waiting[0].CreateTime);
            Assert.Equal(2, queue.GetAllCommandTask(SyncMode.Download).Single().FileId);
            // A mode with no waiting tasks returns null, not an empty list.
            Assert.Null(queue.GetAllCommandTask(SyncMode.Delete));
            // The full list counts all four tasks whatever their mode or status.
            Assert.Equal(4, queue.GetAllTaskList().Count);
            queue.Close();
        }

        [Fact]
        public void StartReplaceStopAndWaitAreKept()
        {
            var queue = TaskQueue.CreateInstance(_path);
            var task = Task(1, SyncMode.Download, TaskStatus.Wait);
            queue.AddTask(task);
            queue.Start(task);
            task.Progress = 40;
            var update = Task(1, SyncMode.Download, TaskStatus.Processing);
            update.FileSize = 1000;
            queue.ReplaceTask(update);
            // ReplaceTask with a different object for the same file id leaves the original
            // instance in place, so the queue keeps and updates the object it already holds.
            Assert.Same(task, queue.GetTaskByFileId(1));
            queue = Reopen(queue);

            task = queue.GetTaskByFileId(1);
            // After reopening, the status and FileSize come from the update, Progress 40 comes
            // from the change made directly on the kept object, and Priority reads 1.
            Assert.Equal(TaskStatus.Processing, task.TaskStatus);
            Assert.Equal(1, task.Priority);
            Assert.Equal(1000, task.FileSize);
            Assert.Equal(40, task.Progress);
            queue.Stop(task);
            queue = Reopen(queue);
            task = queue.GetTaskByFileId(1);
            Assert.Equal(TaskStatus.Pause, task.TaskStatus);
            // WaitTask takes the paused task back to waiting, and after reopening it is listed
            // again under Download.
            queue.WaitTask(task);
            queue = Reopen(queue);
            Assert.Equal(1, queue.GetAllCommandTask(SyncMode.Download).Single().FileId);
            queue.Close();
        }

        [Fact]
        public void CancelledAndCompletedTasksMoveToHistory()
        {
            var queue = TaskQueue.CreateInstance(_path);
            var cancelled = Task(1, SyncMode.Upload, TaskStatus.Wait);
            var completed = Task(2, SyncMode.Download, TaskStatus.Processing);
            queue.AddTask(cancelled);
            queue.AddTask(completed);
            queue.AddTask(Task(3, SyncMode.Upload, TaskStatus.Wait));
            queue.Cancel(cancelled);
            // Cancel moves the task into history at once, before any reopen, where it becomes the
            // last history entry.
            Assert.Equal(cancelled.TaskId, queue.GetLastHistory().TaskId);
            queue.Complete(completed);
            queue = Reopen(queue);

            // Only task 3 is left active. Both the cancelled task and the completed task are now
            // in history, with their final statuses.
            Assert.Equal(3, queue.GetAllTaskList().Single().FileId);
            Assert.Equal(TaskStatus.Cancel, queue.GetHistoryTask(cancelled.TaskId).TaskStatus);
            Assert.Equal(TaskStatus.Complete, queue.GetHistoryTask(completed.TaskId).TaskStatus);
            Assert.Equal(2, queue.GetHistoryAll().Length);
            queue.ClearHistory();
            queue.TaskCler();
            queue = Reopen(queue);
            // Once cleared, both the history and the task list read back as null rather than
            // empty.
            Assert.Null(queue.GetHistoryAll());
            Assert.Null(queue.GetAllTaskList());
            queue.Close();
        }

        // A delete notice updates the pending delete of that file, keyed by file id, and queues no task.
        [Fact]
        public void DeleteNoticeUpdatesThePendingDelete()
        {
            var queue = TaskQueue.CreateInstance(_path);
            // The pending delete is placed directly in LocaDeleteTask, keyed by file id 5, without
            // going through AddTask.
            queue.LocaDeleteTask[5] = Task(5, SyncMode.Delete, TaskStatus.Wait);
            queue.ReceDeleteTask(new TaskEntity { FileId = 5, Version = 3 });
            queue = Reopen(queue);

            Assert.Equal(3, queue.GetDeleteTaskInfo(5).Version);
            Assert.Null(queue.GetAllTaskList());
            queue.Close();
        }

        [Fact]
        public void ConflictsAreCountedAndMarkedInPlace()
        {
            var queue = TaskQueue.CreateInstance(_path);
            var conflict = Task(1, SyncMode.Upload, TaskStatus.Wait);
            conflict.ChangeType = SyncChangeType.ConflictFile;
            queue.AddTask(conflict);
            queue.AddTask(Task(2, SyncMode.Upload, TaskStatus.Wait));
            queue.TaskCommit();
            queue = Reopen(queue);

            // One of the two committed tasks has ChangeType ConflictFile, so the count is 1.
            // UpdateTaskAllConflict brings it to 0 and sets IgnoreSame on task 1, which persists
            // across reopening.
            Assert.Equal(1, queue.GetConflictFileNum());
            queue.UpdateTaskAllConflict();
            Assert.Equal(0, queue.GetConflictFileNum());
            queue = Reopen(queue);
            Assert.True(queue.GetTaskByFileId(1).IgnoreSame);
            queue.Close();
        }

        [Fact]
        public void ResetTasksWaitWithoutACommit()
        {
            var queue = TaskQueue.CreateInstance(_path);
            queue.AddTask(Task(1, SyncMode.Upload, TaskStatus.Processing));
            queue.AddTask(Task(2, SyncMode.Init, TaskStatus.Failed));
            queue.AddTask(Task(3, SyncMode.Init, TaskStatus.NewTask));
            // No TaskCommit is made. Task 1 (Processing) and task 2 (Failed) are expected under
            // Upload afterwards, while task 3, already NewTask, keeps that status.
            queue.RestNewTask(TaskStatus.Wait);

            Assert.Equal(new long[] { 1, 2 }, queue.GetAllCommandTask(SyncMode.Upload).Select(t => t.FileId).OrderBy(i => i).ToArray());
            Assert.Equal(TaskStatus.NewTask, queue.GetTaskByFileId(3).TaskStatus);
            queue.Close();
        }

        [Fact]
        public void ClearingPersonalTasksDeletesWhileWalkingTheTable()
        {
            var queue = TaskQueue.CreateInstance(_path);
            for (int i = 0; i < 20; i++)
            {
                var task = Task(i, SyncMode.Upload, TaskStatus.Wait);
                // Even ids are personal and odd ids are enterprise, giving 10 of each.
                // ClearPersonalTask has to remove 10 rows while it walks the table.
                task.FileType = i % 2 == 0 ? FileEntityType.PersonalFile : FileEntityType.EnterpriseFile;
                queue.AddTask(task);
            }
            queue.ClearPersonalTask();
            queue = Reopen(queue);

            Assert.Null(queue.GetAllPersonalTask());
            Assert.Equal(10, queue.GetAllEnterpriseTask().Length);
            queue.Close();
        }

        [Fact]
        public void WorkersAndTheGridShareOneQueue()
        {
            var queue = TaskQueue.CreateInstance(_path);
            // Three workers each replace 100 times on ids w*1000 + i%50. That gives 50 distinct
            // ids per worker, each written twice, for 150 ids in all. The workers also read the
            // whole list while others are writing.
            var workers = Enumerable.Range(0, 3).Select(w => System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 100; i++)
                {
                    queue.ReplaceTask(Task(w * 1000 + i % 50, SyncMode.Download, TaskStatus.Processing));
                    queue.GetAllTaskList();
                }
            })).ToArray();
            System.Threading.Tasks.Task.WaitAll(workers);

            // The count is 150 both in memory and after reopening, so a repeated file id never
            // adds a second row.
            Assert.Equal(150, queue.GetAllTaskList().Count);
            queue = Reopen(queue);
            Assert.Equal(150, queue.GetAllTaskList().Count);
            queue.Close();
        }

        [Fact]
        public void SyncFoldersAreReplacedReadByTypeAndDeleted()
        {
            var queue = TaskQueue.CreateInstance(_path);
            var personal = new SyncFolderEntity { FolderId = 2, FolderName = "个人文件", fileType = FileEntityType.PersonalFile };
            queue.SyncReplace(personal);
            queue.ReplaceSyncFolder(new SyncFolderEntity { FolderId = 7, FolderName = "Team", fileType = FileEntityType.EnterpriseFile, shareId = 70 });
            // Folder 8 is marked IsDelete. The enterprise listing by type below expects only
            // folder 7, and the no-delete listing holds 2 and 7, so folder 8 appears in neither.
            queue.ReplaceSyncFolder(new SyncFolderEntity { FolderId = 8, fileType = FileEntityType.EnterpriseFile, IsDelete = true });
            queue = Reopen(queue);

            var read = queue.GetAllSyncFolderByType(FileEntityType.PersonalFile).Single();
            // SyncReplace keeps the folder's SyncId, and the non-ASCII folder name reads back
            // unchanged.
            Assert.Equal(personal.SyncId, read.SyncId);
            Assert.Equal("个人文件", read.FolderName);
            Assert.Equal(70, queue.GetAllSyncFolderByType(FileEntityType.EnterpriseFile).Single().shareId);
            Assert.Equal(new long[] { 2, 7 }, queue.GetAllSyncFolderNoDelete().Select(f => f.FolderId).ToArray());
            // The folder is deleted by its FolderId. Afterwards the personal listing reads back as
            // null.
            queue.DeleteSyncFolder(2);
            queue = Reopen(queue);
            Assert.Null(queue.GetAllSyncFolderByType(FileEntityType.PersonalFile));
            queue.Close();
        }
    }
}
