/*
 * Tests three parts of the component library: a launcher executable run under mono, the FileSize
 * formatting helpers and RegistryHelper. The launcher tests make a temporary folder, place a shell
 * script there that writes each argument it receives in brackets to args.txt, run the launcher and
 * compare what the script recorded. The FileSize test pins the exact string each formatting method
 * returns. The registry test works under a per-run subkey of the current user and removes that
 * subkey afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ixvatro.component;
using Microsoft.Win32;
using Xunit;

namespace ixvatro.Tests
{
    public class LauncherTests
    {
        // Starts the built launcher under mono in a folder holding a script that records its arguments.
        private static string Launch(string dir, params string[] args)
        {
            var record = Path.Combine(dir, "args.txt");
            var launcher = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JavaLauncher.exe");
            // Each argument is wrapped in double quotes so that a path containing a space, such as
            // "my app.jar", reaches the launcher as one argument.
            var info = new ProcessStartInfo("mono", "\"" + launcher + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = dir
            };
            // MONO_IOMAP=all has mono map Windows-style paths and letter case for the launcher's
            // file access.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(info).WaitForExit();
            // The launcher can exit before the script it started has written anything. This loop
            // polls for up to 100 × 100 ms, which is 10 s, for args.txt to appear.
            for (int i = 0; i < 100 && !File.Exists(record); i++)
                Thread.Sleep(100);
            // The script's redirect creates args.txt before the loop writes any lines. The extra
            // 200 ms lets the writing finish before the file is read.
            Thread.Sleep(200);
            return File.ReadAllText(record);
        }

        private static string Recorder(string dir, string relative)
        {
            var path = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The redirect comes after the loop, so args.txt holds exactly one bracketed line per
            // argument of the last run.
            File.WriteAllText(path, "#!/bin/sh\nfor a in \"$@\"; do echo \"[$a]\"; done > \"" + Path.Combine(dir, "args.txt") + "\"\n");
            // Without the execute bit, the launcher could not start the script.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        [Fact]
        public void StartsJavaWithTheJarKeptWhole()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var java = Recorder(dir, "java");
            // The recorded lines show the script at the first argument receiving "-jar" and then
            // the jar path with its space intact.
            Assert.Equal("[-jar]\n[" + dir + "/my app.jar]\n", Launch(dir, java, dir + "/my app.jar"));
        }

        [Fact]
        public void OneArgumentKeepsTheDefaults()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The recorder is placed at this bundled path instead of being passed in. The expected
            // record shows that, given only one argument, the launcher runs this script with
            // "-jar" and the default jar name.
            Recorder(dir, "jre/bin/pelrafen_client.exe");
            Assert.Equal("[-jar]\n[pelrafen-client.jar]\n", Launch(dir, "/usr/bin/java"));
        }
    }

    public class FileSizeTests
    {
        [Fact]
        public void FormatsAsTheCommentsSay()
        {
            Assert.Equal("1.5KB", FileSize.Format(1536));
            Assert.Equal("1024B", FileSize.Format(1024));
            // Zero formats with a space before the unit, unlike the results above it.
            Assert.Equal("0 KB", FileSize.Format(0));
            Assert.Equal("2KB", FileSize.FormatEx(2048));
            Assert.Equal("1.5KB", FileSize.FormatEx(1536));
            // 1572864 is 1.5 × 1048576, which shows as two decimals with MB. A negative size gives
            // "0 B".
            Assert.Equal("1.50 MB", FileSize.FormatFileSize(1572864));
            Assert.Equal("0 B", FileSize.FormatFileSize(-5));
        }
    }

    public class RegistryHelperTests
    {
        [Fact]
        public void SavedValueIsReadBackAndAbsentGivesEmpty()
        {
            var key = @"Software\ixvatroTests\" + Guid.NewGuid().ToString("N");
            try
            {
                var helper = new RegistryHelper(key);
                Assert.Equal("", helper.GetValue("Root"));
                Assert.True(helper.SaveValue("Root", "/tmp/sync"));
                // A new helper on the same key reads the value back, which shows the save reached
                // the registry and was not only held by the first instance.
                Assert.Equal("/tmp/sync", new RegistryHelper(key).GetValue("Root"));
            }
            finally
            {
                // Passing false means no error is thrown if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
