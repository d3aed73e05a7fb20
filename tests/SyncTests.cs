using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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

        // One pass as the timer runs it: scan, then the delete, upload and download queues. The workers
        // report back through the form's message loop, which is pumped here.
        private static void Pass(MainHelper helper)
        {
            helper.StartSyncScan();
            var idle = Stopwatch.StartNew();
            var limit = Stopwatch.StartNew();
            while (idle.ElapsedMilliseconds < 1500 && limit.Elapsed < TimeSpan.FromMinutes(2))
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
                if (helper.workerRun() || helper.CommandDeleteSyncWorker.IsBusy)
                    idle.Restart();
            }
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
                MySetting.SetServerName("127.0.0.1:" + port);
                MySetting.SetRoot(Path.Combine(temp, "root"));
                MySetting.SetAccount("alice");
                string local = MyCache.GetPersonalFolder().FullName;
                File.WriteAllText(Path.Combine(local, "small.txt"), "small");
                byte[] big = new byte[3 * 1024 * 1024 + 5];
                new Random(1).NextBytes(big);
                Directory.CreateDirectory(Path.Combine(local, "docs"));
                File.WriteAllBytes(Path.Combine(local, "docs", "big.bin"), big);

                // As on the program's UI thread, worker completions come back through the WinForms loop.
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                var form = new FrmMain();
                form.StartClient();
                Pass(form.Helper);

                var top = ServerFiles(0);
                Assert.Equal(5, top.Single(f => f.fileName == "small.txt").fileSize);
                long docs = top.Single(f => f.fileName == "docs" && f.folder).fileId;
                FileNewDTO bigOnServer = ServerFiles(docs).Single();
                Assert.Equal(big.Length, bigOnServer.fileSize);
                Assert.Equal(Md5Help.GetMD5(big), bigOnServer.MD5);

                // Changes on both sides: a new server file and folder, a local delete, a server delete.
                var files = new FileService();
                var fromServer = new FileInfo(Path.Combine(temp, "fromserver.txt"));
                File.WriteAllText(fromServer.FullName, "from server");
                files.UploadFile(fromServer, 0, Personal, false, FileHelper.GetMD5(fromServer.FullName), 0, fromServer.Name, 0, 0);
                files.NewFolder(0, "shared", Personal, 0);
                File.Delete(Path.Combine(local, "small.txt"));
                files.DeleteFile(new List<FileParam> { new FileParam { fileId = bigOnServer.fileId, version = bigOnServer.version } }, Personal, 0);
                Pass(form.Helper);

                Assert.Equal("from server", File.ReadAllText(Path.Combine(local, "fromserver.txt")));
                Assert.True(Directory.Exists(Path.Combine(local, "shared")));
                Assert.False(File.Exists(Path.Combine(local, "docs", "big.bin")));
                Assert.DoesNotContain(ServerFiles(0), f => f.fileName == "small.txt");

                // Nothing changed: the next pass queues nothing.
                int tasks = MyCache.GetTaskQueue().GetAllTaskList().Count;
                Pass(form.Helper);
                Assert.Equal(tasks, MyCache.GetTaskQueue().GetAllTaskList().Count);
                Assert.DoesNotContain(MyCache.GetTaskQueue().GetAllTaskList(), t => t.SyncType != SyncMode.Init && t.TaskStatus == TaskStatus.Wait);
            }
        }
    }
}
