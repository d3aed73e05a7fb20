/*
 * Tests WinForms-side helpers against real outside state: four INI files on disk, keys under
 * HKEY_CLASSES_ROOT, and a local HttpListener. The INI and download tests undo their changes in
 * finally blocks. The registry test relies on RemoveFromContextmenue both to clean up and to pass.
 * The DomainCache collection makes xUnit run these tests one at a time alongside the other classes
 * in that collection, not in parallel with them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.winform.component;
using Microsoft.Win32;
using Xunit;

namespace ixvatro.Tests
{
    [Collection("DomainCache")]
    public class WinformTests
    {
        // Writes all four INI files where FormHelper.GetIxvatroRoot points (beside the test assembly),
        // and puts back whatever was there before.
        [Fact]
        public void SettingsAreSavedToTheIniFilesAndLoadedBack()
        {
            string root = FormHelper.GetIxvatroRoot();
            // Keeps everything up to and including the last backslash. For example, C:\t\bin\root
            // becomes C:\t\bin\, the folder that holds three of the four files.
            string parent = root.Substring(0, root.LastIndexOf('\\') + 1);
            string[] files = { root + "\\synclient.ini", parent + "pelrafen.ini", parent + "ClientUser.ini", parent + "ClientSetting.ini" };
            Directory.CreateDirectory(root);
            // Stores each file's bytes, or null for a file that was absent, so the finally block
            // can restore the file exactly or delete the one the test created.
            var before = files.ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            try
            {
                foreach (string f in files)
                    File.WriteAllText(f, "");
                IniHelper.LoadIniData();
                MySetting.SetAutoSync("True");
                MySetting.SetMainAutoStart(true);
                MySetting.SetPassword("pa55word");
                MySetting.SetUploadSeedLimit("512");
                MySetting.Save();
                MySetting.SetAutoSync("False"); // memory only: the load below must bring back the saved value

                IniHelper.LoadIniData();

                Assert.True(MySetting.GetAutoSync());
                Assert.True(MySetting.GetMainAutoStart());
                Assert.Equal(512, MySetting.GetUploadSeedLimit());
                Assert.Equal("pa55word", MySetting.GetPassword());
                // Beyond the round trip, the literal password must not appear anywhere in
                // ClientUser.ini (files[2]).
                Assert.DoesNotContain("pa55word", File.ReadAllText(files[2]));
            }
            finally
            {
                foreach (var f in before)
                {
                    if (f.Value == null)
                        File.Delete(f.Key);
                    else
                        File.WriteAllBytes(f.Key, f.Value);
                }
                // Reloads only when all four files existed before. If any was deleted, the
                // in-memory settings keep this test's values.
                if (before.Values.All(v => v != null))
                    IniHelper.LoadIniData();
            }
        }

        [Fact]
        public void ContextMenuKeyIsAddedFoundAndRemoved()
        {
            // Contextmenue is internal, so it is reached by name.
            Type menu = typeof(MySetting).Assembly.GetType("ixvatro.synclient.winform.component.Contextmenue");
            // Each method is static, so Invoke gets a null target. A rename breaks the test at run
            // time, not at compile time.
            Func<bool> isSet = () => (bool)menu.GetMethod("IsRegistryKeySet").Invoke(null, null);

            menu.GetMethod("AddToConextmenue").Invoke(null, new object[] { "用 synclient 打开", @"C:\Program Files\synclient.exe" });
            Assert.True(isSet());
            using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"*\shell\NewMenuOption\command"))
                Assert.Equal(@"""C:\Program Files\synclient.exe"" ""%1""", command.GetValue(""));

            menu.GetMethod("RemoveFromContextmenue").Invoke(null, null);
            Assert.False(isSet());
            // The whole NewMenuOption key must be gone, not only its command subkey.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(@"*\shell\NewMenuOption"));
        }

        // A server that ignores the Range header sends the whole file again; the partial file is then
        // written from its start, not appended to.
        [Fact]
        public void ResumedDownloadFromAServerThatIgnoresRangeIsWholeOnce()
        {
            int port = DomainTests.FreePort();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // Only one request is answered, because BeginGetContext is not called again. The reply
            // is the whole 11-byte body with no range information.
            server.BeginGetContext(r =>
            {
                var ctx = server.EndGetContext(r);
                var reply = Encoding.UTF8.GetBytes("hello world");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }, null);
            string cache = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cache");
            // Five bytes are already cached against a FileSize of 11. Appending the full reply
            // would give "hellohello world" (16 bytes), so the exact match below shows the file
            // was rewritten.
            File.WriteAllText(cache, "hello");
            try
            {
                HttpDownload.DownloadFile(cache, "http://127.0.0.1:" + port + "/f", new TaskEntity { FileName = "f", FileSize = 11 });
                Assert.Equal("hello world", File.ReadAllText(cache));
            }
            finally
            {
                // Closing here also covers the case where the download threw before the callback
                // ran.
                server.Close();
                File.Delete(cache);
            }
        }

        [Fact]
        public void DtoConverterMapsDtosEntitiesAndTypeNamesBothWays()
        {
            var dto = new FileNewDTO
            {
                fileId = 42, fileName = "a.txt", fileType = "onlinedisk", fileSize = 5, version = 3, MD5 = "0cc175b9c0f1b6a831c399e269772661",
                Path = "/a.txt", createTime = 1600000000000, updateTime = 1600000001000
            };

            // The second argument becomes ParentFolderId, and "onlinedisk" maps to PersonalFile.
            FileEntity entity = DtoConverter.ToFileEntry(dto, 7);
            Assert.Equal(FileEntityType.PersonalFile, entity.FileType);
            Assert.Equal(7, entity.ParentFolderId);
            Assert.Equal(dto.MD5, entity.Md5);

            FileNewDTO back = DtoConverter.ToFileNewDto(entity);
            Assert.Equal("onlinedisk", back.fileType);
            Assert.Equal(42, back.fileId);
            Assert.Equal(dto.updateTime, back.updateTime);

            // Every listed type name must come back unchanged after a round trip through
            // FileEntityType.
            foreach (string type in new[] { "sharedisk", "onlinedisk", "conferenceDoc", "icon", "EntLogo", "sendfile", "sendvoice", "backup_ent_file", "groupfile" })
                Assert.Equal(type, DtoConverter.ToFileType(DtoConverter.ToFileEntryType(type)));
            // A null type name falls back to EnterpriseFile, while ToSyncFolderEntity maps this
            // DTO's type to PersonalFile.
            Assert.Equal(FileEntityType.EnterpriseFile, DtoConverter.ToFileEntryType(null));
            Assert.Equal(FileEntityType.PersonalFile, DtoConverter.ToSyncFolderEntity(dto).fileType);
        }
    }
}
