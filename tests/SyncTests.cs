using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FileServer;
using ixvatro.component.crypto;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.winform;
using ixvatro.synclient.winform.component;
using Xunit;

// Mono's WinForms keeps one message loop per thread; tests that create controls run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixvatro.Tests
{
    /// <summary>
    /// A full sync through the program's own start (FrmMain.StartClient) against the stand-in server.
    /// </summary>
    [Collection("DomainCache")]
    public class SyncTests
    {
        private const string Personal = "onlinedisk";

        // One pass as the 同步 command runs it: scan, then the delete, upload and download queues. The
        // workers report back through the form's message loop, which is pumped here.
        private static void Pass(FrmMain form)
        {
            form.SyncCommand();
            Until(() => false, form.Helper);
        }

        // Pumps the message loop until done() holds, or the workers have been idle for 1.5 s.
        private static void Until(Func<bool> done, MainHelper helper)
        {
            var idle = Stopwatch.StartNew();
            var limit = Stopwatch.StartNew();
            while (!done() && idle.ElapsedMilliseconds < 1500 && limit.Elapsed < TimeSpan.FromMinutes(2))
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
                if (helper.workerRun() || helper.CommandDeleteSyncWorker.IsBusy)
                    idle.Restart();
            }
        }

        // A new start of the program against a new server: MyCache forgets the stores and stop flags
        // of the one before.
        private static void NewProgram(string temp, int port)
        {
            foreach (string store in new[] { "_personalRepo", "_enterpriseRepo", "_taskQueue" })
                typeof(MyCache).GetField(store, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MyCache.isUpStop = MyCache.isDownStop = MyCache.isDeleteStop = false;
            MySetting.SetServerName("127.0.0.1:" + port);
            MySetting.SetRoot(Path.Combine(temp, "root"));
            MySetting.SetAccount("alice");
        }

        private static List<FileNewDTO> ServerFiles(long folderId)
        {
            return new FileService().GetFileList(folderId, Personal, FileModeType.METADATA, SearchDocType.all, 0, 200, 0).files;
        }

        [Fact]
        public void LocalAndServerChangesAreSyncedBothWays()
        {
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            int port = DomainTests.FreePort();
            using (var server = new StandInServer(port, Path.Combine(temp, "server")))
            {
                server.Start();
                NewProgram(temp, port);
                string local = MyCache.GetPersonalFolder().FullName;
                File.WriteAllText(Path.Combine(local, "small.txt"), "small");
                File.WriteAllText(Path.Combine(local, "hello.txt"), "hello");
                File.WriteAllText(Path.Combine(local, "old.txt"), "old");
                File.WriteAllText(Path.Combine(local, "tool.exe"), "refused");
                Directory.CreateDirectory(Path.Combine(local, "rootdir"));
                Directory.CreateDirectory(Path.Combine(local, "docs", "deep"));
                File.WriteAllText(Path.Combine(local, "docs", "deep", "in.txt"), "in");
                byte[] big = new byte[3 * 1024 * 1024 + 5];
                new Random(1).NextBytes(big);
                File.WriteAllBytes(Path.Combine(local, "docs", "big.bin"), big);

                // As on the program's UI thread, worker completions come back through the WinForms loop.
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                var form = new FrmMain();
                form.StartClient();
                Pass(form);

                var top = ServerFiles(0);
                Assert.Equal(5, top.Single(f => f.fileName == "small.txt").fileSize);
                long docs = top.Single(f => f.fileName == "docs" && f.folder).fileId;
                List<FileNewDTO> inDocs = ServerFiles(docs);
                FileNewDTO bigOnServer = inDocs.Single(f => f.fileName == "big.bin");
                Assert.Equal(big.Length, bigOnServer.fileSize);
                Assert.Equal(Md5Help.GetMD5(big), bigOnServer.MD5);

                // Changes on both sides: a new server file and folder, a local delete, a file renamed and
                // changed on the server, and server deletes of a file in a subfolder, of a file and a folder
                // this client made at the root, and of a subfolder that had tasks in the pass before.
                var files = new FileService();
                FileNewDTO old = top.Single(f => f.fileName == "old.txt");
                var renamed = new FileInfo(Path.Combine(temp, "new.txt"));
                File.WriteAllText(renamed.FullName, "new content");
                long version = files.Rename(old.fileId, renamed.Name, old.version, Personal, 0).version;
                files.UploadFile(renamed, 0, Personal, false, FileHelper.GetMD5(renamed.FullName), old.fileId, renamed.Name, 0, version);
                var fromServer = new FileInfo(Path.Combine(temp, "fromserver.txt"));
                File.WriteAllText(fromServer.FullName, "from server");
                files.UploadFile(fromServer, 0, Personal, false, FileHelper.GetMD5(fromServer.FullName), 0, fromServer.Name, 0, 0);
                files.NewFolder(0, "shared", Personal, 0);
                File.Delete(Path.Combine(local, "small.txt"));
                var serverDeletes = top.Where(f => f.fileName == "hello.txt" || f.fileName == "rootdir").Concat(inDocs);
                files.DeleteFile(serverDeletes.Select(f => new FileParam { fileId = f.fileId, version = f.version }).ToList(), Personal, 0);
                Pass(form);

                Assert.Equal("from server", File.ReadAllText(Path.Combine(local, "fromserver.txt")));
                Assert.Equal("new content", File.ReadAllText(Path.Combine(local, "new.txt")));
                Assert.False(File.Exists(Path.Combine(local, "old.txt")));
                Assert.True(Directory.Exists(Path.Combine(local, "shared")));
                Assert.DoesNotContain(ServerFiles(0), f => f.fileName == "small.txt");
                Assert.True(Directory.Exists(Path.Combine(local, "docs")));
                foreach (string gone in new[] { "docs/big.bin", "hello.txt", "rootdir", "docs/deep" })
                    Assert.False(File.Exists(Path.Combine(local, gone)) || Directory.Exists(Path.Combine(local, gone)), gone);

                // Nothing changed: the next pass queues nothing, creates nothing again, and lists the refused
                // file once.
                Pass(form);
                Assert.DoesNotContain(MyCache.GetTaskQueue().GetAllTaskList(), t => t.SyncType != SyncMode.Init && t.TaskStatus == TaskStatus.Wait);
                Assert.DoesNotContain(ServerFiles(0), f => f.fileName == "rootdir");
                Assert.Single(MyCache.GetTaskQueue().GetAllTaskList(), t => t.FileName == "tool.exe");
            }
        }

        // With AutoSync off, 同步 runs the queue; pressed during a transfer it pauses both spaces, and
        // pressed again it resumes them, the block record going on from where it was. A work flag
        // raised from the task grid starts its worker.
        [Fact]
        public void SyncCommandStartsPausesAndResumes()
        {
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            int port = DomainTests.FreePort();
            bool autoSync = MySetting.GetAutoSync();
            using (var server = new StandInServer(port, Path.Combine(temp, "server")))
            {
                server.Start();
                NewProgram(temp, port);
                MySetting.SetAutoSync("False");
                string local = MyCache.GetPersonalFolder().FullName;
                File.WriteAllText(Path.Combine(local, "small.txt"), "small");
                byte[] big = new byte[8 * 1024 * 1024 + 5];
                new Random(2).NextBytes(big);
                File.WriteAllBytes(Path.Combine(local, "big.bin"), big);

                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                var form = new FrmMain();
                try
                {
                    form.Show();
                    var sync = form.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "同步");
                    Until(() => false, form.Helper);
                    Assert.Empty(ServerFiles(0));

                    sync.PerformClick();
                    Func<TaskEntity> bigTask = () => (MyCache.GetTaskQueue().GetAllTaskList() ?? new List<TaskEntity>()).SingleOrDefault(t => t.FileName == "big.bin");
                    Until(() => bigTask() != null && bigTask().Progress > 0, form.Helper);
                    sync.PerformClick();
                    Until(() => !form.Helper.CommandUpSyncWorker.IsBusy, form.Helper);
                    Assert.Equal(SyncStatus.Pause, form.Helper.GetPersonalSyncStatus());
                    Assert.Equal(TaskStatus.Pause, bigTask().TaskStatus);
                    Assert.DoesNotContain(ServerFiles(0), f => f.fileName == "big.bin");

                    long paused = bigTask().Progress;
                    sync.PerformClick();
                    Until(() => bigTask().Progress > paused, form.Helper);
                    sync.PerformClick();
                    Until(() => !form.Helper.CommandUpSyncWorker.IsBusy, form.Helper);
                    string record = File.ReadAllText(Path.Combine(FormHelper.GetIxvatroRoot(), "verify_temp", bigTask().FileMd5 + ".verify"));
                    Assert.StartsWith(Md5Help.GetMD5(big.Take(102400).ToArray()), record);

                    sync.PerformClick();
                    Until(() => false, form.Helper);
                    Assert.Equal(Md5Help.GetMD5(big), ServerFiles(0).Single(f => f.fileName == "big.bin").MD5);
                    Assert.Equal(5, ServerFiles(0).Single(f => f.fileName == "small.txt").fileSize);

                    bool started = false;
                    form.Helper.CommandUpSyncWorker.DoWork += (s, a) => started = true;
                    MyCache.isRunUpWork = true;
                    Until(() => started, form.Helper);
                    Assert.True(started, "upload worker started");
                    Assert.False(MyCache.isRunUpWork);
                }
                finally
                {
                    MySetting.SetAutoSync(autoSync.ToString());
                    form.Close();
                }
            }
        }
    }
}
