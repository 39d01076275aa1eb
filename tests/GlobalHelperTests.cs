/*
 * Exercises the helpers the updater relies on: gzip round trips and their errors, folder copying
 * with backup and exclusions, script splitting, hashing and hex, string conversion, process lookup
 * and killing, time-based names, and logging. File tests each work in a new temp folder from
 * TestFolder. Error cases read the log through TestFolder.LogOf.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Melrovik.Client.AutoUpdater.Tests
{
    public class GlobalHelperTests
    {
        [Fact]
        public void CompressFileAndDecompressFileRestoreTheBytes()
        {
            string dir = TestFolder.New();
            string source = Path.Combine(dir, "a.txt"), zipped = Path.Combine(dir, "a.gz"), restored = Path.Combine(dir, "b.txt");
            // 2000 repeats of a seven-character word give 14,000 characters that gzip shrinks
            // well, so the size check below holds.
            File.WriteAllText(source, string.Concat(Enumerable.Repeat("update ", 2000)));

            GlobalHelper.CompressFile(source, zipped);
            GlobalHelper.DecompressFile(zipped, restored);

            Assert.True(new FileInfo(zipped).Length < new FileInfo(source).Length);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(restored));
        }

        [Fact]
        public void GzipErrorsAreLoggedAndThrownAndACorruptArchiveKeepsTheDestination()
        {
            string dir = TestFolder.New();
            string corrupt = Path.Combine(dir, "bad.gz"), dest = Path.Combine(dir, "dest.txt");
            File.WriteAllText(corrupt, "not gzip at all");
            File.WriteAllText(dest, "old");

            // LogOf returns only what was appended during this call, so an "[Error]" found there
            // comes from this decompress and not from an earlier test.
            string log = TestFolder.LogOf(() => Assert.ThrowsAny<Exception>(() => GlobalHelper.DecompressFile(corrupt, dest)));

            // dest still reading "old" shows that the failed decompress left the existing file
            // untouched.
            Assert.Equal("old", File.ReadAllText(dest));
            Assert.Contains("[Error]", log);
            // A missing source and a target inside a missing folder reach the caller as
            // FileNotFoundException and DirectoryNotFoundException.
            Assert.Throws<FileNotFoundException>(() => GlobalHelper.CompressFile(Path.Combine(dir, "none"), dest));
            Assert.Throws<DirectoryNotFoundException>(() => GlobalHelper.CompressFile(dest, Path.Combine(dir, "none", "dest.gz")));
        }

        [Fact]
        public void CopyFolderCopiesSubFoldersAndBacksUpWhatItOverwrites()
        {
            string dir = TestFolder.New();
            string src = Path.Combine(dir, "src"), dest = Path.Combine(dir, "dest"), bak = Path.Combine(dir, "bak");
            Directory.CreateDirectory(Path.Combine(src, "lib"));
            Directory.CreateDirectory(Path.Combine(dest, "lib"));
            File.WriteAllText(Path.Combine(src, "lib", "a.dll"), "new");
            File.WriteAllText(Path.Combine(dest, "lib", "a.dll"), "old");

            // null means no exclusions; bak does not exist beforehand, so CopyFolder must create
            // bak/lib itself to keep the replaced file there.
            GlobalHelper.CopyFolder(src, dest, bak, null);

            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "lib", "a.dll")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(bak, "lib", "a.dll")));
        }

        [Fact]
        public void CopyFolderLeavesOutTheExcludedExtensionAndFileNames()
        {
            string dir = TestFolder.New();
            string src = Path.Combine(dir, "src"), dest = Path.Combine(dir, "dest");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            foreach (string name in new[] { "app.exe", "app.PDB", "sub/settings.ini", "sub/keep.txt" })
                File.WriteAllText(Path.Combine(src, name), name);

            // Exclusions match without regard to case and also apply in subfolders: ".pdb" drops
            // app.PDB and "SETTINGS.INI" drops sub/settings.ini.
            GlobalHelper.CopyFolder(src, dest, "", ".pdb", "SETTINGS.INI");

            Assert.True(File.Exists(Path.Combine(dest, "app.exe")));
            Assert.True(File.Exists(Path.Combine(dest, "sub", "keep.txt")));
            Assert.False(File.Exists(Path.Combine(dest, "app.PDB")));
            Assert.False(File.Exists(Path.Combine(dest, "sub", "settings.ini")));
        }

        [Fact]
        public void SplitByBatchIndecatorSplitsOnlyOnALineHoldingTheSeparatorAlone()
        {
            // The line "  go  " splits despite its spaces and lower case. The "-- GO" at a line's
            // end does not split. The final "GO" line ends the second batch and leaves an empty
            // third batch, so three items result without their line breaks.
            string script = "create table going(id int)\r\n  go  \r\ninsert into going values(1) -- GO\r\nGO\r\n";

            Assert.Equal(new[] { "create table going(id int)", "insert into going values(1) -- GO", "" },
                GlobalHelper.SplitByBatchIndecator(script, "GO").ToArray());
        }

        [Fact]
        public void MD5FileGivesUpperCaseHexOrEmptyForNoFile()
        {
            string file = Path.Combine(TestFolder.New(), "abc.txt");
            File.WriteAllText(file, "abc");

            // The first value is the MD5 of the bytes of "abc" in upper-case hex; a missing file
            // yields the empty string instead of an exception.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", GlobalHelper.MD5File(file));
            Assert.Equal("", GlobalHelper.MD5File(file + ".none"));
        }

        [Fact]
        public void HexStringRoundTripsAndIgnoresAnOddLastDigit()
        {
            byte[] bytes = { 0x00, 0x0A, 0x10, 0xFF };

            Assert.Equal("000A10FF", GlobalHelper.ToHexString(bytes));
            Assert.Equal(bytes, GlobalHelper.FromHexString("000A10FF"));
            // "ABC" has an odd length, so only the pair AB is read and the trailing C is dropped,
            // giving one byte.
            Assert.Equal(new byte[] { 0xAB }, GlobalHelper.FromHexString("ABC"));
        }

        [Fact]
        public void ConvertToReadsNumbersBoolsAndTimeSpans()
        {
            Assert.Equal(42L, GlobalHelper.ConvertTo<long>("42"));
            // "1" reads as true, so bool conversion accepts a digit, while "yes" is refused with a
            // FormatException in the next test.
            Assert.True(GlobalHelper.ConvertTo<bool>("1"));
            Assert.Equal(TimeSpan.FromMinutes(90), GlobalHelper.ConvertTo<TimeSpan>("01:30:00"));
            Assert.Throws<FormatException>(() => GlobalHelper.ConvertTo<int>("forty"));
        }

        [Fact]
        public void ConvertToReadsEnumsFromHexAndNameAndRefusesBadBools()
        {
            // "0x6" is read as hex and gives the member with value 6; "sucess" matches Sucess
            // without regard to case.
            Assert.Equal(UpdateStatus.Installing, GlobalHelper.ConvertTo<UpdateStatus>("0x6"));
            Assert.Equal(UpdateStatus.Sucess, GlobalHelper.ConvertTo<UpdateStatus>("sucess"));
            Assert.Throws<FormatException>(() => GlobalHelper.ConvertTo<bool>("yes"));
        }

        [Fact]
        public void KillProcessesStopsOnlyTheClientInTheInstallFolder()
        {
            // A random eight-digit hex name keeps the lookup from matching any other process on
            // the machine.
            string name = "upd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string install = TestFolder.New(), other = TestFolder.New();
            // Both processes run the same program under the same name, one in the install folder
            // and one elsewhere, so only the folder tells them apart.
            Process client = StartSleep(install, name), stranger = StartSleep(other, name);
            try
            {
                // This sets the shared UpdaterContext singleton that GetNeedKillProcess reads, so
                // these Args stay in place for any later test.
                UpdaterContext.Instance.Args = new StartupArgs { ApplicationPath = install, ProcessName = name };

                Assert.Equal(new[] { client.Id }, GlobalHelper.GetNeedKillProcess().Select(p => p.Id).ToArray());
                GlobalHelper.KillProcesses(name, UpdaterContext.Instance.ApplicationPath);

                Assert.True(client.WaitForExit(10000));
                Assert.False(stranger.HasExited);
            }
            finally
            {
                // Runs even after a failed assert, so neither sleeping process outlives the test.
                if (!client.HasExited) client.Kill();
                stranger.Kill();
            }
        }

        static Process StartSleep(string folder, string name)
        {
            string file = Path.Combine(folder, name);
            // Copying the system sleep binary under the test name makes the process name equal
            // that file name; the test needs /bin/sleep to exist.
            File.Copy("/bin/sleep", file);
            return Process.Start(new ProcessStartInfo(file, "300") { UseShellExecute = false });
        }

        [Fact]
        public void UpdateNameAndVersionComeFromTheTime()
        {
            DateTime time = new DateTime(2026, 12, 13, 18, 5, 9);

            // Both values are the time's year, month, day, hour, minute and second, each
            // zero-padded, written once as a string and once as a long.
            Assert.Equal("20261213180509", GlobalHelper.GetUserUpdateName(time));
            Assert.Equal(20261213180509L, GlobalHelper.ConvertUpdateVersion(time));
        }

        [Fact]
        public void TraceManagerLogsEachCallWithItsLevel()
        {
            Process process = null;
            string dir = TestFolder.New();

            string log = TestFolder.LogOf(() =>
            {
                // int.MaxValue is an id that no running process has; GetProcessById is expected to
                // log an error and return null instead of throwing.
                process = GlobalHelper.GetProcessById(int.MaxValue);
                // The source folder does not exist, yet CopyFolder returns without throwing and
                // still logs its call at Info level.
                GlobalHelper.CopyFolder(Path.Combine(dir, "src"), Path.Combine(dir, "dest"), null, null);
            });

            Assert.Null(process);
            Assert.Contains("[Error] GlobalHelper.GetProcessById", log);
            Assert.Contains("[Info] GlobalHelper.CopyFolder(", log);
        }
    }
}
