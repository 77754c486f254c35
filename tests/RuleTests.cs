/*
 * Checks the app's scoring, byte formatting, duplicate detection and folder scan through the App
 * helper, which reaches members by name and builds objects from name-value pairs. Score and Format
 * wrap the static CalculateScore and FormatBytes so each assertion reads as inputs and expected
 * result. The duplicate test calls ReadPotentialDuplicates on files made under App.Home, while the
 * scan test runs a full scan on a started form and reads the rows it shows.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalbeRix.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the score, the size text and the duplicate rule.
    /// </summary>
    public class RuleTests
    {
        private const long GiB = 1024L * 1024 * 1024;

        [Fact]
        public void ScoreSubtractsBandPenaltiesAndStopsAt35()
        {
            // The example of CalculateScore: 90% memory, 4 GiB of temp files, 10 startup items.
            Assert.Equal(70, Score(90, 4 * GiB, 10, 0, 0, 0, false, true));
            // Each value on the upper edge of its lower band.
            Assert.Equal(80, Score(85, 10 * GiB, 15, 30, 15, 0, false, true));
            // Memory at 70%, 3 GiB of temp files and 8 startup items cost nothing, so the score
            // stays at 100.
            Assert.Equal(100, Score(70, 3 * GiB, 8, 0, 0, 0, false, true));
            // With memory, temp and startup clear, 31 large files, 16 duplicates and one pending
            // update together cost 19 points.
            Assert.Equal(81, Score(0, 0, 0, 31, 16, 1, false, true));
            // No protection at all costs 18; every penalty together hits the floor.
            Assert.Equal(77, Score(0, 0, 0, 0, 0, 0, true, false));
            Assert.Equal(35, Score(90, 11 * GiB, 16, 31, 16, 2, true, false));
        }

        [Fact]
        public void FormatBytesUsesFrenchUnitsUpToTo()
        {
            Assert.Equal("0 o", Format(0));
            // Below 1024 bytes the count shows whole, with no decimal.
            Assert.Equal("1023 o", Format(1023));
            Assert.Equal("1.5 Ko", Format(1536));
            Assert.Equal("1.0 Go", Format(GiB));
            // To is the last unit, so 2048 To stays in To rather than moving up.
            Assert.Equal("2048.0 To", Format(2048 * 1024 * GiB));
        }

        [Fact]
        public void DuplicatesMatchNameIgnoringCaseAndExactSize()
        {
            const long MiB = 1024 * 1024;
            // Only static members are called afterwards, so the started form is disposed at once.
            App.Start().Dispose();
            App.MakeFile("Documents/a/disk.iso", 50 * MiB);
            App.MakeFile("Documents/b/DISK.iso", 50 * MiB);
            App.MakeFile("Documents/c/disk.iso", 50 * MiB);
            App.MakeFile("Documents/a/video.mp4", 80 * MiB);
            // One byte of difference keeps the two videos from matching.
            App.MakeFile("Documents/b/video.mp4", 80 * MiB + 1);
            // small.bin is one byte under the 50 MiB minimum passed below, so its pair is left
            // out.
            App.MakeFile("Documents/a/small.bin", 50 * MiB - 1);
            App.MakeFile("Documents/b/small.bin", 50 * MiB - 1);

            var duplicates = ((IEnumerable)App.Call(null, "ReadPotentialDuplicates", 50 * MiB)).Cast<object>()
                .Select(delegate(object file) { return (string)App.Get(file, "Path"); }).OrderBy(delegate(string path) { return path; });

            // One of the three disk.iso copies, here in folder a, is not listed and the other two
            // are, whatever their name case; paths are sorted because this test does not rely on
            // result order.
            Assert.Equal(new[] { App.Home + "/Documents/b/DISK.iso", App.Home + "/Documents/c/disk.iso" }, duplicates);
        }

        [Fact]
        public void ScanWalksNestedFoldersOnce()
        {
            const long MiB = 1024 * 1024;
            using (Form form = App.Start())
            {
                // Documents is the home itself here, so it holds the other scan folders.
                string big = App.MakeFile("Downloads/big.iso", 120 * MiB);
                App.MakeFile("Pictures/a.iso", 60 * MiB);
                string copy = App.MakeFile("Pictures/sub/a.iso", 60 * MiB);
                App.Run(form, "RunScanAsync");

                App.Open(form, "tools", "files");
                // Column 2 holds the path; only the 120 MiB file counts as large, not the 60 MiB
                // ones.
                Assert.Equal(big, App.Rows(form).Single()[2]);
                App.Open(form, "tools", "duplicates");
                // A single duplicate row shows Pictures is walked once, even though it sits inside
                // Documents.
                Assert.Equal(copy, App.Rows(form).Single()[2]);
            }
        }

        private static int Score(int memoryPercent, long tempBytes, int startup, int largeFiles, int duplicates, int pendingUpdates, bool rebootPending, bool defenderRunning)
        {
            object security = App.Make("SecurityInfo", "DefenderRunning", defenderRunning);
            // Total 100 and free 100 minus the percent make used memory equal memoryPercent, so 90
            // gives 10 free.
            object scan = App.Make("ScanResult",
                "Memory", App.Make("MemoryInfo", "TotalBytes", 100L, "FreeBytes", 100L - memoryPercent),
                "TempBytes", tempBytes,
                "StartupItems", App.ListOf("StartupInfo", startup),
                "LargeFiles", App.ListOf("FileItem", largeFiles),
                "Duplicates", App.ListOf("FileItem", duplicates),
                "Updates", App.Make("UpdateInfo", "PendingCount", pendingUpdates, "RebootPending", rebootPending),
                "Security", security);
            // A null target calls CalculateScore as a static method.
            return (int)App.Call(null, "CalculateScore", scan);
        }

        private static string Format(long bytes)
        {
            return (string)App.Call(null, "FormatBytes", bytes);
        }
    }
}
