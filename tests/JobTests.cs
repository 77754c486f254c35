/*
 * Each test opens a fresh window through App.Start, which first empties the home's scan folders,
 * reports and history, so any file a test plants must be made after Start. A test then runs
 * RunScanAsync to completion, clicks through to a module with App.Open and checks the grid rows,
 * card labels and files the window leaves behind. Registry keys, the WMI_REPOSITORY variable and
 * PATH are process-wide, so each test that changes them puts them back in a finally block. Tests
 * run one at a time, so none sees another's changes while it runs. Wmi, CardValue and ParseSize
 * are the local helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TalbeRix.Tests
{
    /// <summary>
    /// One test a job of the window, from its start, on files and registry keys made here.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// One mebibyte, 1,048,576 bytes. Sizes built from it, such as 120 * MiB = 125,829,120, are
        /// long.
        /// </summary>
        private const long MiB = 1024 * 1024;
        /// <summary>
        /// Start deletes .config/TalbeRix, so each test begins with no history file.
        /// </summary>
        private static readonly string HistoryFile = Path.Combine(App.Home, ".config", "TalbeRix", "history.tsv");

        /// <summary>
        /// A German UI culture is expected to bring up the Spanish labels. Before any scan, the
        /// score card shows "--" and the summary's first row says no scan has run.
        /// </summary>
        [Fact]
        public void StartOpensScanPageInDetectedLanguage()
        {
            using (Form form = App.Start("fr-FR"))
            {
                Assert.Equal("Analyser le PC", App.Text(form, "scanButton"));
                Assert.Equal(new[] { "Scan", "Pas encore analysé", "Clique sur Analyser le PC" }, App.Rows(form)[0]);
            }
            using (Form form = App.Start("de-DE"))
            {
                Assert.Equal("Analizar el PC", App.Text(form, "scanButton"));
            }
            using (Form form = App.Start("en-US"))
            {
                Assert.Equal("TalbeRix", App.Text(form, "titleLabel"));
                Assert.Equal("Not analyzed yet", App.Rows(form)[0][1]);
                Assert.Equal("--", ((Label)App.Get(App.Get(form, "scoreCard"), "Value")).Text);
            }
        }

        [Fact]
        public void AnalyzePcFillsCardsSummaryReportAndHistory()
        {
            using (Form form = App.Start())
            {
                // Made after Start, because Start deletes Documents.
                App.MakeFile("Documents/big.iso", 120 * MiB);
                // Run pumps window messages until the scan task finishes, then rethrows any
                // exception the task ended with.
                App.Run(form, "RunScanAsync");

                object scan = App.Get(form, "lastScan");
                int score = (int)App.Get(scan, "Score");
                Assert.Equal(score.ToString(), CardValue(form, "scoreCard"));
                // The disk card is expected to total the temp bytes and the large files: with 0
                // temp bytes it equals FormatBytes(125,829,120). The cast unboxes TempBytes so the
                // sum is a long.
                Assert.Equal(App.Call(form, "FormatBytes", (long)App.Get(scan, "TempBytes") + 120 * MiB), CardValue(form, "diskCard"));
                // No Run values are planted here, so the startup card is expected to read 0.
                Assert.Equal("0", CardValue(form, "startupCard"));
                Assert.Matches(@"^\d{1,3}%$", CardValue(form, "memoryCard"));
                List<string[]> rows = App.Rows(form);
                Assert.Equal(7, rows.Count);
                Assert.Equal(score + "/100", rows[0][1]);
                Assert.Equal(new[] { "Large files", "1 found", "Review" }, rows[2]);

                // Single fails unless the scan left exactly one report in the home's TalbeRix
                // folder, which Start emptied.
                string report = Directory.GetFiles(Path.Combine(App.Home, "TalbeRix"), "TalbeRix-Report-*.html").Single();
                Assert.Contains("big.iso", File.ReadAllText(report));
                // History lines are date, action and result, tab-separated. Only the ends are
                // compared because the date differs each run, and the scan line is expected before
                // the report line.
                string[] history = File.ReadAllLines(HistoryFile);
                Assert.EndsWith("\tScan\tPC score " + score, history[0]);
                Assert.EndsWith("\tReport exported\t" + report, history[1]);
            }
        }

        [Fact]
        public void TechnicalSummaryShowsOverview()
        {
            using (Form form = App.Start())
            {
                App.MakeFile("Documents/film.mkv", 150 * MiB);
                App.Run(form, "RunScanAsync");
                // Clicks the tools button, then the overview entry, in the order a user would.
                App.Open(form, "tools", "overview");

                List<string[]> rows = App.Rows(form);
                Assert.Equal(9, rows.Count);
                // Row 1 counts the one 150 MiB file planted above.
                Assert.Equal("1 found", rows[1][1]);
                Assert.Equal("10 items", rows[7][1]);
                Assert.StartsWith("TalbeRix diagnostic summary", App.Text(form, "recommendationBox"));
            }
        }

        [Fact]
        public void MemoryListsLargestProcessesFirst()
        {
            using (Form form = App.Start())
            {
                App.Run(form, "RunScanAsync");
                App.Open(form, "tools", "memory");

                List<string[]> rows = App.Rows(form);
                // The grid is expected to hold at least one process and no more than 45.
                Assert.InRange(rows.Count, 1, 45);
                // Sizes are turned back into bytes because the text does not sort by value: "900.0
                // Mo" must come after "1.2 Go".
                List<double> sizes = rows.Select(delegate(string[] row) { return ParseSize(row[2]); }).ToList();
                Assert.Equal(sizes.OrderByDescending(delegate(double size) { return size; }), sizes);
            }
        }

        [Fact]
        public void LargeFilesListsFilesFrom100MiB()
        {
            using (Form form = App.Start())
            {
                // A file of exactly 100 MiB is expected to be listed and one of a byte less not.
                // The listed file sits in a subfolder, so the scan has to walk folders.
                string big = App.MakeFile("Documents/old/backup.zip", 100 * MiB);
                App.MakeFile("Documents/small.zip", 100 * MiB - 1);
                App.Run(form, "RunScanAsync");
                App.Open(form, "tools", "files");

                Assert.Equal(new[] { "backup.zip", "100.0 Mo", big }, App.Rows(form).Single());
                // The row's Tag holds the full path as well, beside the path shown in the third
                // cell.
                Assert.Equal(big, App.Grid(form).Rows[0].Tag);
            }
        }

        [Fact]
        public void ProgramsListsUninstallEntriesOncePerName()
        {
            // The same DisplayName is planted in HKCU and HKLM, plus an HKCU entry with no values
            // at all. The test expects one row carrying the HKCU publisher and size, and expects
            // the HKLM entry's non-numeric EstimatedSize not to stop the scan.
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TalbeRixTest";
            try
            {
                using (RegistryKey app = Registry.CurrentUser.CreateSubKey(key))
                {
                    app.SetValue("DisplayName", "Test Editor");
                    app.SetValue("Publisher", "Test Publisher");
                    // EstimatedSize is in kilobytes: 2048 KB is 2 MiB, shown as "2.0 Mo".
                    app.SetValue("EstimatedSize", 2048);
                }
                using (RegistryKey app = Registry.LocalMachine.CreateSubKey(key))
                {
                    app.SetValue("DisplayName", "Test Editor");
                    app.SetValue("EstimatedSize", "not a number");
                }
                Registry.CurrentUser.CreateSubKey(key + "Unnamed").Close();
                using (Form form = App.Start())
                {
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "apps");

                    Assert.Equal(new[] { "Test Editor", "2.0 Mo", "Test Publisher" }, App.Rows(form).Single());
                }
            }
            finally
            {
                // Passing false makes a missing key no error, so cleanup also works when setup
                // stopped part way.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                Registry.CurrentUser.DeleteSubKeyTree(key + "Unnamed", false);
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void StartupListsRunValues()
        {
            // One Run value goes in each hive, and the startup card is expected to count both.
            const string run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(run))
                {
                    key.SetValue("Sync", "/opt/sync --tray");
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(run))
                {
                    key.SetValue("Agent", "/opt/agent");
                }
                using (Form form = App.Start())
                {
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "startup");

                    List<string[]> rows = App.Rows(form);
                    Assert.Equal(new[] { "Agent", "HKLM Run", "/opt/agent" }, rows[0]);
                    Assert.Equal(new[] { "Sync", "HKCU Run", "/opt/sync --tray" }, rows[1]);
                    Assert.Equal("2", CardValue(form, "startupCard"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(run, false);
                Registry.LocalMachine.DeleteSubKeyTree(run, false);
            }
        }

        [Fact]
        public void SecurityListsProductsAndDefenderFromWmi()
        {
            // Two WMI tables. The first has four antivirus lines, the last without a display name.
            // The second has two services, with the Defender service named in lower case.
            string repository = Wmi(
                "root/SecurityCenter2/AntiVirusProduct.tsv", "displayName\tproductState\nShield Pro\t397568\nOld Guard\t0\nPaused Guard\t393472\n\t266240",
                "root/cimv2/Win32_Service.tsv", "Name\tState\nSpooler\tStopped\nwindefend\tRunning");
            try
            {
                using (Form form = App.Start())
                {
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "security");

                    List<string[]> rows = App.Rows(form);
                    // Only Shield Pro's productState is expected to read as Enabled. The other two
                    // states read as Detected.
                    Assert.Equal(new[] { "Shield Pro", "Enabled", "Protection detected. Check updates." }, rows[0]);
                    Assert.Equal(new[] { "Old Guard", "Detected", "Protection detected, status needs checking." }, rows[1]);
                    Assert.Equal(new[] { "Paused Guard", "Detected", "Protection detected, status needs checking." }, rows[2]);
                    // The Defender row is expected from the running windefend service. The
                    // nameless product is expected to add no row, leaving four.
                    Assert.Equal(new[] { "Windows Defender", "Running", "Windows Defender is running." }, rows[3]);
                    Assert.Equal(4, rows.Count);
                    // With both an antivirus and a running Defender present, the conflict advice
                    // is expected to end the recommendation box.
                    Assert.EndsWith("An antivirus and Windows Defender were detected. Check that real-time protections do not conflict.", App.Text(form, "recommendationBox"));
                }
            }
            finally
            {
                // WMI_REPOSITORY is read on every query, so clearing it sends later tests back to
                // the default repository under the home.
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
                Directory.Delete(repository, true);
            }
        }

        [Fact]
        public void RestorePointIsAddedToSystemRestore()
        {
            // Only the root/default folder is needed, since SystemRestore.tsv is appended there.
            // The empty .keep file is how Wmi gets that folder made.
            string repository = Wmi("root/default/.keep", "");
            try
            {
                // TryCreateRestorePoint is static, so it is invoked with a null target and no
                // window is opened.
                Assert.True((bool)App.Call(null, "TryCreateRestorePoint"));
                string[] lines = File.ReadAllLines(Path.Combine(repository, "root/default/SystemRestore.tsv"));
                // The header comes first because the file did not exist before this call.
                Assert.Equal("Description\tRestorePointType\tEventType\tCreationTime", lines[0]);
                // The description, type 0 and event type 100 are the values the program passes.
                // The time stamp in the "s" format starts with today's date.
                Assert.StartsWith("TalbeRix\t0\t100\t" + DateTime.Now.ToString("yyyy-MM-dd"), lines[1]);

                // Without the namespace folder the append throws, and the method is expected to
                // report false rather than let the exception out.
                Directory.Delete(Path.Combine(repository, "root/default"), true);
                Assert.False((bool)App.Call(null, "TryCreateRestorePoint"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
                Directory.Delete(repository, true);
            }
        }

        [Fact]
        public void DuplicatesListsTheSecondCopy()
        {
            using (Form form = App.Start())
            {
                // Two 60 MiB files whose names differ only in case, in different folders. Both are
                // below the 100 MiB large-file size yet are still checked for duplicates, and only
                // the copy in sub is expected as a row.
                App.MakeFile("Documents/movie.mkv", 60 * MiB);
                string copy = App.MakeFile("Documents/sub/Movie.MKV", 60 * MiB);
                App.Run(form, "RunScanAsync");
                App.Open(form, "tools", "duplicates");

                Assert.Equal(new[] { "Movie.MKV", "60.0 Mo", copy }, App.Rows(form).Single());
            }
        }

        [Fact]
        public void UpdatesShowsPendingRestart()
        {
            const string pending = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";
            try
            {
                using (Form form = App.Start())
                {
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "updates");
                    // Before the RebootRequired key exists, the Restart row says No.
                    Assert.Equal(new[] { "Restart", "No", "No required restart detected." }, App.Rows(form)[1]);

                    // The key is created empty, so its presence alone is expected to turn Restart
                    // to Yes once the scan runs again.
                    Registry.LocalMachine.CreateSubKey(pending).Close();
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "updates");
                    List<string[]> rows = App.Rows(form);
                    // The Windows Update row is expected to report its check as unavailable on
                    // this host.
                    Assert.Equal(new[] { "Windows Update", "Check unavailable", "Check manually in Windows settings." }, rows[0]);
                    Assert.Equal(new[] { "Restart", "Yes", "Restart Windows to finish pending operations." }, rows[1]);
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(pending, false);
            }
        }

        [Fact]
        public void RecommendationsShowChecklistWithoutScan()
        {
            using (Form form = App.Start())
            {
                // No scan runs here: the ten checklist rows are expected without one.
                App.Open(form, "tools", "recommendations");

                List<string[]> rows = App.Rows(form);
                Assert.Equal(10, rows.Count);
                Assert.Equal(new[] { "Restore point", "Create a point before changing or cleaning many items.", "Use the Restore point button." }, rows[5]);
            }
        }

        [Fact]
        public void SafeCleanupDeletesTempFilesOlderThan24Hours()
        {
            string temp = Path.Combine(Path.GetTempPath(), "cleanup-test");
            string old = Path.Combine(temp, "cache", "old.tmp");
            string recent = Path.Combine(temp, "recent.tmp");
            string oldInKeptFolder = Path.Combine(temp, "keep", "old.log");
            string recentInKeptFolder = Path.Combine(temp, "keep", "new.log");
            foreach (string file in new[] { old, recent, oldInKeptFolder, recentInKeptFolder })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "12345");
            }
            // With a cutoff one day back, old.tmp (25 hours) and keep/old.log (3 days) are older
            // and go: 2 files of 5 bytes each, 10 bytes in all. recent.tmp (23 hours) and
            // keep/new.log (just written) stay.
            File.SetLastWriteTime(old, DateTime.Now.AddHours(-25));
            File.SetLastWriteTime(oldInKeptFolder, DateTime.Now.AddDays(-3));
            File.SetLastWriteTime(recent, DateTime.Now.AddHours(-23));
            // The read-only attribute is expected not to stop the delete.
            File.SetAttributes(oldInKeptFolder, FileAttributes.ReadOnly);

            // Static and called without a window; it returns a CleanResult.
            object result = App.Call(null, "CleanDirectory", temp, DateTime.Now.AddDays(-1));

            Assert.Equal(2, App.Get(result, "FilesDeleted"));
            Assert.Equal(10L, App.Get(result, "BytesFreed"));
            // cache is expected to be removed once emptied, while keep remains because new.log is
            // still in it.
            Assert.False(Directory.Exists(Path.Combine(temp, "cache")));
            Assert.False(File.Exists(oldInKeptFolder));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(recentInKeptFolder));
            Directory.Delete(temp, true);
        }

        [Fact]
        public void HistoryShowsNewest100AndSkipsShortLines()
        {
            using (Form form = App.Start())
            {
                // 120 entries numbered 1 to 120, then a line with only two fields inserted at
                // index 115, making 121 lines in all.
                var lines = Enumerable.Range(1, 120).Select(delegate(int i) { return "2026-01-01T00:00:" + i + "\tScan\tPC score " + i; }).ToList();
                lines.Insert(115, "broken\tline");
                Directory.CreateDirectory(Path.GetDirectoryName(HistoryFile));
                File.WriteAllLines(HistoryFile, lines);
                App.Open(form, "tools", "history");

                List<string[]> rows = App.Rows(form);
                // The newest 100 lines are taken first: entries 22 to 120 plus the short line.
                // Dropping the short line leaves 99 rows, newest first, so row 0 is entry 120 and
                // row 98 is entry 22.
                Assert.Equal(99, rows.Count);
                Assert.Equal(new[] { "2026-01-01T00:00:120", "Scan", "PC score 120" }, rows[0]);
                Assert.Equal("PC score 22", rows[98][2]);
            }
        }

        [Fact]
        public void DeleteSelectedTakesSelectedRowsThatStillExist()
        {
            using (Form form = App.Start())
            {
                // Three large files; rows 0 and 1 are expected to hold first.iso and second.iso.
                string first = App.MakeFile("Documents/first.iso", 200 * MiB);
                string second = App.MakeFile("Documents/second.iso", 150 * MiB);
                App.MakeFile("Documents/third.iso", 120 * MiB);
                App.Run(form, "RunScanAsync");
                App.Open(form, "tools", "files");
                DataGridView grid = App.Grid(form);
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                grid.Rows[1].Selected = true;
                // second.iso is deleted after it is selected, so SelectedFilePaths is expected to
                // leave it out and still allow acting on first.iso.
                File.Delete(second);

                Assert.Equal(new List<string> { first }, App.Call(form, "SelectedFilePaths"));
                Assert.True((bool)App.Call(form, "CanActOnSelectedFiles"));
            }
        }

        [Fact]
        public void OpenFolderHandsTheFilesFolderToXdgOpen()
        {
            // A fake xdg-open writes its arguments one per line to opened.txt.part, then renames
            // that file, so the test never reads a half-written file.
            string recorder = Path.Combine(Path.GetTempPath(), "recorder");
            string opened = Path.Combine(recorder, "opened.txt");
            Directory.CreateDirectory(recorder);
            // Removes output left by an earlier run; File.Delete does nothing when the file is
            // absent.
            File.Delete(opened);
            File.WriteAllText(Path.Combine(recorder, "xdg-open"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + opened + ".part\" && mv \"" + opened + ".part\" \"" + opened + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(recorder, "xdg-open") + "\"").WaitForExit();
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
            string path = Environment.GetEnvironmentVariable("PATH");
            // The recorder folder goes ahead of stubs/bin and the old PATH, so its xdg-open is
            // found first.
            Environment.SetEnvironmentVariable("PATH", recorder + ":" + stubs + ":" + path);
            try
            {
                using (Form form = App.Start())
                {
                    // The folder name holds a comma and spaces. A single line in opened.txt shows
                    // the folder reached xdg-open as one argument.
                    string file = App.MakeFile("Documents/my, old files/setup.iso", 100 * MiB);
                    App.Run(form, "RunScanAsync");
                    App.Open(form, "tools", "files");
                    App.Grid(form).Rows[0].Selected = true;
                    ((Button)App.Get(form, "openFolderButton")).PerformClick();

                    // Waits up to 400 × 25 ms, about 10 seconds, pumping messages, for the script
                    // to run.
                    for (int i = 0; i < 400 && !File.Exists(opened); i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(25);
                    }
                    Assert.Equal(Path.GetDirectoryName(file), File.ReadAllText(opened).TrimEnd('\n'));
                    // The window is expected to stay open after handing the folder over.
                    Assert.True(form.Visible);
                }
            }
            finally
            {
                // PATH is process-wide, so the old value is put back.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ExportReportWritesEscapedHtmlAndHistory()
        {
            using (Form form = App.Start())
            {
                // The name holds each character the report must escape: &, <, > and ".
                App.MakeFile("Documents/a&b <c> \"d\".iso", 100 * MiB);
                App.Run(form, "RunScanAsync");

                // SaveReport returns the path it wrote.
                string path = (string)App.Call(form, "SaveReport", false);

                Assert.StartsWith(Path.Combine(App.Home, "TalbeRix", "TalbeRix-Report-"), path);
                string html = File.ReadAllText(path);
                Assert.Contains("<td>a&amp;b &lt;c&gt; &quot;d&quot;.iso</td>", html);
                Assert.DoesNotContain("<c>", html);
                Assert.EndsWith("\tReport exported\t" + path, File.ReadAllLines(HistoryFile).Last());
            }
        }

        [Fact]
        public void RemoteSupportPageOffersHelp()
        {
            using (Form form = App.Start())
            {
                App.Open(form, "support");

                Assert.Equal("TalbeRix - Remote support", App.Text(form, "titleLabel"));
                Assert.Equal(new[] { "Report", "Not analyzed yet", "Export the report before the session." }, App.Rows(form)[1]);
                // The support button is expected to be enabled even before any scan.
                Assert.True(((Button)App.Get(form, "supportButton")).Enabled);
            }
        }

        [Fact]
        public void OptionsSwitchEveryLabel()
        {
            using (Form form = App.Start())
            {
                // Switching to French is expected to relabel the button, title, cards and grid at
                // once. Switching to Spanish then carries over to the tools page opened
                // afterwards.
                App.Open(form, "options");
                ((Button)App.Get(form, "languageFrButton")).PerformClick();

                Assert.Equal("Analyser le PC", App.Text(form, "scanButton"));
                Assert.Equal("TalbeRix - Options", App.Text(form, "titleLabel"));
                Assert.Equal("Mémoire", ((Label)App.Get(App.Get(form, "memoryCard"), "Title")).Text);
                Assert.Equal(new[] { "Français", "Langue actuelle", "Choisir avec les boutons en bas" }, App.Rows(form)[1]);

                ((Button)App.Get(form, "languageEsButton")).PerformClick();
                App.Open(form, "tools");
                Assert.Equal("TalbeRix - Herramientas", App.Text(form, "titleLabel"));
            }
        }

        /// <summary>
        /// A WMI repository for the stand-in, made of the given files and their contents.
        /// </summary>
        private static string Wmi(params string[] filesAndContents)
        {
            // A fixed folder under temp. Each pair is a path inside it and that file's text, with
            // folders made as needed. WMI_REPOSITORY is set last, and the caller must clear it and
            // delete the folder.
            string repository = Path.Combine(Path.GetTempPath(), "wmi");
            for (int i = 0; i < filesAndContents.Length; i += 2)
            {
                string file = Path.Combine(repository, filesAndContents[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, filesAndContents[i + 1]);
            }
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);
            return repository;
        }

        private static string CardValue(Form form, string card)
        {
            // Reads the card's Value label, the middle one of its three.
            return ((Label)App.Get(App.Get(form, card), "Value")).Text;
        }

        private static double ParseSize(string text)
        {
            // Parses sizes such as "1.5 Go". The unit's index is the power of 1024, so 1.5 × 1024³
            // = 1,610,612,736 bytes. Start sets the invariant culture, so the number has a dot.
            string[] parts = text.Split(' ');
            int power = Array.IndexOf(new[] { "o", "Ko", "Mo", "Go", "To" }, parts[1]);
            return double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture) * Math.Pow(1024, power);
        }
    }
}
