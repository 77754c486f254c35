using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalbeRix
{
    /// <summary>
    /// Everything one scan found. ScanComputer fills every field.
    /// </summary>
    internal sealed class ScanResult
    {
        public MemoryInfo Memory { get; set; }
        public List<ProcessInfo> Processes { get; set; }
        public List<DriveInfoItem> Drives { get; set; }
        public long TempBytes { get; set; }
        public List<FileItem> LargeFiles { get; set; }
        public List<FileItem> Duplicates { get; set; }
        public List<AppInfo> Apps { get; set; }
        public List<StartupInfo> StartupItems { get; set; }
        public SecurityInfo Security { get; set; }
        public UpdateInfo Updates { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// A new instance has both sizes at 0, which the UI shows as unknown.
    /// </summary>
    internal sealed class MemoryInfo
    {
        public long TotalBytes { get; set; }
        public long FreeBytes { get; set; }

        /// <summary>
        /// The whole percentage of TotalBytes in use, truncated. 0 when TotalBytes is 0.
        /// </summary>
        public int UsedPercent
        {
            get { return TotalBytes == 0 ? 0 : (int)((TotalBytes - FreeBytes) * 100 / TotalBytes); }
        }
    }

    internal sealed class ProcessInfo
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public long MemoryBytes { get; set; }
    }

    internal sealed class DriveInfoItem
    {
        public string Name { get; set; }
        public long TotalBytes { get; set; }
        public long FreeBytes { get; set; }
    }

    internal sealed class FileItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public long Size { get; set; }
    }

    internal sealed class AppInfo
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public long SizeKb { get; set; }
    }

    internal sealed class StartupInfo
    {
        public string Name { get; set; }
        public string Source { get; set; }
        public string Command { get; set; }
    }

    internal sealed class AntivirusProduct
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string Recommendation { get; set; }
    }

    /// <summary>
    /// Products starts empty: ReadSecurityInfo adds to it and every view counts it.
    /// </summary>
    internal sealed class SecurityInfo
    {
        private readonly List<AntivirusProduct> products = new List<AntivirusProduct>();

        public List<AntivirusProduct> Products
        {
            get { return products; }
        }

        public bool DefenderInstalled { get; set; }
        public bool DefenderRunning { get; set; }
        public string DefenderRecommendation { get; set; }
    }

    internal sealed class UpdateInfo
    {
        public bool RebootPending { get; set; }
        public int PendingCount { get; set; }
        public string Status { get; set; }
        public string Recommendation { get; set; }
    }

    internal sealed class HistoryItem
    {
        public string Date { get; set; }
        public string Action { get; set; }
        public string Result { get; set; }
    }

    internal sealed class CleanResult
    {
        public int FilesDeleted { get; set; }
        public long BytesFreed { get; set; }
    }

    /// <summary>
    /// An entry of the language and tool combo boxes. The boxes show the label.
    /// </summary>
    internal sealed class LanguageItem
    {
        private readonly string label;

        public LanguageItem(string code, string label)
        {
            Code = code;
            this.label = label;
        }

        public string Code { get; private set; }

        public override string ToString()
        {
            return label;
        }
    }

    /// <summary>
    /// The three labels of a summary card, as AddMetric builds them.
    /// </summary>
    internal sealed class MetricCard
    {
        public MetricCard(Label title, Label value, Label subtitle)
        {
            Title = title;
            Value = value;
            Subtitle = subtitle;
        }

        public Label Title { get; private set; }
        public Label Value { get; private set; }
        public Label Subtitle { get; private set; }
    }
}
