/*
 * Runs the domain services against StandInServer listening on a loopback port. Each test instance
 * starts its own server on a free port with a fresh temporary data folder, points
 * DomainCache.ServerName at it and clears the stored logon. Dispose stops the server and deletes
 * the folder. Tests that need a session call SignIn first, which keeps the logon result and the
 * user info in DomainCache. DomainCache is static, so this class shares the "DomainCache"
 * collection with the other classes that set it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FileServer;
using ixvatro.component;
using ixvatro.component.crypto;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.common;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.service;
using Xunit;

namespace ixvatro.Tests
{
    /// <summary>
    /// The domain services against the stand-in server on 127.0.0.1. DomainCache is process-wide,
    /// so every test class that sets it belongs to this collection.
    /// </summary>
    [Collection("DomainCache")]
    public class DomainTests : IDisposable
    {
        private const string Personal = FileType.PERSONAL_FILE;
        /// <summary>
        /// xunit creates a new instance for every test, so each test gets its own data folder under
        /// the temp path.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly StandInServer server;
        private readonly FileService files = new FileService();

        public DomainTests()
        {
            int port = FreePort();
            server = new StandInServer(port, data);
            server.Start();
            DomainCache.ServerName = "127.0.0.1:" + port;
            // Clearing the logon keeps one test's session from carrying over into the next.
            DomainCache.LogonDTO = null;
        }

        public void Dispose()
        {
            server.Stop();
            DomainCache.LogonDTO = null;
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Binding port 0 lets the OS choose an unused port, which is read back and then released.
        /// Nothing holds the port after that, so it is only likely to still be free when the server
        /// binds it. The tests also use this to get an address with no listener.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static LogonReaultDTO SignIn()
        {
            var users = new UserService();
            // Both the logon result and the current user's info are stored. Service calls made
            // later in the test are given no credentials of their own.
            DomainCache.LogonDTO = users.Logon("alice", "secret", false, "oc1", false);
            DomainCache.UserInfo = users.GetCurrentUserInfo();
            return DomainCache.LogonDTO;
        }

        private FileInfo LocalFile(string name, string text)
        {
            var path = Path.Combine(data, "local", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return new FileInfo(path);
        }

        private FileNewDTO Upload(string name, string text, long folderId, string type)
        {
            var local = LocalFile(name, text);
            // The MD5 sent with the upload is computed from the bytes actually written to disk.
            return files.UploadFile(local, folderId, type, false, Md5Help.GetMD5(File.ReadAllBytes(local.FullName)), 0, name, 0, 0);
        }

        [Fact]
        public void SignInFillsTheSessionAndSignsOut()
        {
            var users = new UserService();
            var logon = users.Logon("alice", "secret", false, "oc1", false);
            Assert.Equal("alice", logon.account);
            Assert.Equal("oc1", logon.ocid);
            Assert.NotEmpty(logon.ut);
            DomainCache.LogonDTO = logon;
            DomainCache.UserInfo = users.GetCurrentUserInfo();
            DomainCache.EnterpriseInfo = users.GetEnterpriseInfo();
            Assert.Equal("alice", DomainCache.UserInfo.userName);
            Assert.Equal(DomainCache.UserInfo.entId, DomainCache.EnterpriseInfo.entId);
            // Signing in again must return a token different from the first one.
            Assert.NotEqual(logon.ut, users.Resingnin("alice").ut);
            Assert.True(users.Logout());
        }

        [Fact]
        public void PublicKeyIsFetched()
        {
            Assert.NotEmpty(new PublicKeyService().PublicKey());
        }

        [Fact]
        public void ProbeGivesUnsupportedTypesOnlyForALiveServer()
        {
            var probe = new ClientSystemService();
            // Spaces around the server name do not change the result. An all-blank name, or a port
            // where nothing listens, yields an empty string rather than an exception.
            Assert.Equal("exe,bat,cmd,vbs", probe.GetService(" " + DomainCache.ServerName + " "));
            Assert.Equal("", probe.GetService("  "));
            Assert.Equal("", probe.GetService("127.0.0.1:" + FreePort()));
        }

        [Fact]
        public void DiskUsageCountsPersonalFiles()
        {
            SignIn();
            Upload("a.txt", "hello", 0, Personal);
            // The used size of 5 is the byte length of "hello", the only personal file uploaded in
            // this test.
            Assert.Equal(5, new DisksiseService().Getdisksise().usedSize);
            Assert.Equal(5, new DisksiseService().GetPerDiskUsed());
        }

        [Fact]
        public void FeedbackIsAccepted()
        {
            SignIn();
            // On success the feedback call returns null.
            Assert.Null(new FeedbackService().InserFeedback("md5 differs"));
        }

        [Fact]
        public void FoldersAreCreatedListedRenamedAndDeleted()
        {
            SignIn();
            var folder = files.NewFolder(0, "docs", Personal, 0);
            files.NewFolder(folder.fileId, "inner", Personal, 0);
            // The rename is given the folder's current version, and the reply carries that version
            // plus one. The delete below must therefore use renamed.version.
            var renamed = files.Rename(folder.fileId, "papers", folder.version, Personal, 0);
            Assert.Equal(folder.version + 1, renamed.version);
            Assert.Equal("papers", files.GetFileInfo(folder.fileId, Personal, 0).fileName);
            // Only the renamed top folder appears at the root; "inner" is listed only under its
            // parent.
            Assert.Equal(new[] { "papers" }, files.GetFileList(0, Personal, FileModeType.All, SearchDocType.all, 0, 200, 0).files.Select(f => f.fileName));
            Assert.Equal("inner", files.GetFolders(folder.fileId, Personal).files.Single().fileName);
            Assert.NotNull(files.GetSyncfolders());
            Assert.True(files.DeleteFile(new List<FileParam> { new FileParam { fileId = folder.fileId, version = renamed.version } }, Personal, 0));
            Assert.Empty(files.GetFileList(0, Personal, FileModeType.All, SearchDocType.all, 0, 200, 0).files);
        }

        [Fact]
        public void FilesAreUploadedWholeAndInSectionsThenDownloaded()
        {
            SignIn();
            var local = LocalFile("a.txt", "hello world");
            var md5 = Md5Help.GetMD5(File.ReadAllBytes(local.FullName));
            // Before any upload, the check reports 0 bytes uploaded. After the whole-file upload
            // it reports fileSize 11, the length of "hello world".
            Assert.Equal(0, files.UploadCheck(local, 0, Personal, md5, false, 0, 0, "a.txt", 0).uploadedSize);
            var single = files.UploadFile(local, 0, Personal, false, md5, 0, "a.txt", 0, 0);
            Assert.Equal(md5, single.MD5);
            Assert.Equal(11, files.UploadCheck(local, 0, Personal, md5, false, 0, 0, "a.txt", 0).fileSize);

            var bytes = Encoding.UTF8.GetBytes("first+second");
            // "first+second" is 12 bytes, sent as two 6-byte blocks. The first block uses
            // startPosition -1. The server answers uploadedSize 6, which becomes the start of the
            // second block. UploadSectionWait then finishes with fileSize 12.
            var section = new UploadSectionParam { type = Personal, name = "b.bin", size = bytes.Length, md5 = Md5Help.GetMD5(bytes), startPosition = -1, blockSize = 6 };
            var first = files.UploadSection(section, bytes.Take(6).ToArray());
            Assert.Equal(6, first.uploadedSize);
            section.startPosition = first.uploadedSize;
            section.blockSize = 6;
            var last = files.UploadSectionWait(section, bytes.Skip(6).ToArray());
            Assert.Equal(bytes.Length, last.fileSize);

            // DownLoadCheck returns a path that is appended to UploadBaseUrl. The bytes fetched
            // from that URL must equal the bytes uploaded.
            var url = files.DownLoadCheck(last.fileId, Personal);
            Assert.Equal(bytes, new WebClient().DownloadData(DomainCache.UploadBaseUrl + url));
        }

        [Fact]
        public void FoldersAndFilesMoveInBothSpaces()
        {
            SignIn();
            // The same steps run once for each space. Personal items move with MovePersonalFolder
            // and MovePersonalFile, enterprise items with MoveEntFolder and MoveEntFile.
            foreach (var type in new[] { Personal, FileType.ENTERPRISE_FILE })
            {
                var target = files.NewFolder(0, "target", type, 0);
                var folder = files.NewFolder(0, "folder", type, 0);
                var file = Upload("m.txt", "move me", 0, type);
                bool personal = type == Personal;
                Assert.True(personal ? files.MovePersonalFolder(folder.fileId, target.fileId, folder.version) : files.MoveEntFolder(folder.fileId, target.fileId, folder.version));
                Assert.True(personal ? files.MovePersonalFile(file.fileId, target.fileId, file.version) : files.MoveEntFile(file.fileId, target.fileId, file.version));
                // The listing is expected to put the moved folder before the moved file.
                Assert.Equal(new[] { "folder", "m.txt" }, files.GetFileList(target.fileId, type, FileModeType.All, SearchDocType.all, 0, 200, 0).files.Select(f => f.fileName));
            }
        }

        [Fact]
        public void ServiceUtilCallsCarryTheToken()
        {
            // ServiceUtil holds its own static token, separate from DomainCache, so it is set from
            // the sign-in result.
            ServiceUtil.Token = SignIn().ut;
            Assert.Contains("\"userName\":\"alice\"", ServiceUtil.getData(DomainCache.AppBaseUrl + "sc/user/current"));
            Assert.Contains("\"statusCode\":\"OK\"", ServiceUtil.UploadFile(DomainCache.UploadBaseUrl + "upload/single", LocalFile("u.txt", "raw").FullName));
            Assert.Contains("u.txt", ServiceUtil.postData(DomainCache.AppBaseUrl + "sc/files", "{\"data\":{\"type\":\"onlinedisk\"}}"));
            var copy = Path.Combine(data, "copy.txt");
            // Single holds because u.txt, uploaded through ServiceUtil just above, is the only
            // personal file in this test's data folder.
            var uploaded = files.GetFileList(0, Personal, FileModeType.All, SearchDocType.all, 0, 200, 0).files.Single();
            ServiceUtil.DownloadFile(DomainCache.UploadBaseUrl + files.DownLoadCheck(uploaded.fileId, Personal), copy);
            Assert.Equal("raw", File.ReadAllText(copy));
        }

        [Fact]
        public void NonOkStatusIsServiceException()
        {
            SignIn();
            // For an id the server does not have, the ServiceException message is exactly the
            // server's statusCode.
            Assert.Equal("errorFileDeleted", Assert.Throws<ServiceException>(() => files.GetFileInfo(999, Personal, 0)).Message);
            Assert.Equal("errorFolderDeleted", Assert.Throws<ServiceException>(() => files.GetFolders(999, Personal)).Message);
        }

        [Fact]
        public void NonOkStatusFromFeedbackAndLogoutIsApplicationException()
        {
            // The stand-in takes all feedback and sign-outs, so a two-reply listener plays a server that
            // refuses them.
            int port = FreePort();
            var refusing = new HttpListener();
            refusing.Prefixes.Add("http://127.0.0.1:" + port + "/");
            refusing.Start();
            AsyncCallback refuse = r =>
            {
                var ctx = refusing.EndGetContext(r);
                var reply = Encoding.UTF8.GetBytes("{\"statusCode\":\"errorNoPermission\",\"error\":\"no\"}");
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            };
            // Each BeginGetContext answers exactly one request, so two registrations cover the
            // feedback call and the logout call. A third request would get no reply.
            refusing.BeginGetContext(refuse, null);
            refusing.BeginGetContext(refuse, null);
            DomainCache.ServerName = "127.0.0.1:" + port;
            Assert.Contains("errorNoPermission", Assert.Throws<ApplicationException>(() => new FeedbackService().InserFeedback("x")).Message);
            // The logout error message names the method "UserService.Logout", while the feedback
            // error message carries the status code.
            Assert.Contains("UserService.Logout", Assert.Throws<ApplicationException>(() => new UserService().Logout()).Message);
            refusing.Close();
        }
    }
}
