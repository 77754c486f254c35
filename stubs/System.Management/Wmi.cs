// Stand-in for Windows' WMI when TalbeRix is built off Windows. Only the members TalbeRix calls.
// Win32_OperatingSystem reads this machine's /proc/meminfo. Any other class reads its instances
// from <namespace>/<Class>.tsv (first line: the property names; then one instance a line) under
// the folder named by WMI_REPOSITORY, else ~/.wmi. A namespace is a folder of that repository.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // An unknown property name gives null here, where System.Management throws a
            // ManagementException.
            get { return properties.ContainsKey(propertyName) ? properties[propertyName] : null; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    /// <summary>
    /// Answers "SELECT ... FROM Class [WHERE Prop='value']" in root\cimv2 unless a scope is given.
    /// WHERE compares case-insensitively, as WQL does.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string scope;
        private readonly string query;

        public ManagementObjectSearcher(string query) : this(@"root\cimv2", query)
        {
        }

        public ManagementObjectSearcher(string scope, string query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            // Only the FROM class and one Prop='value' condition are read. The select list, any
            // other WHERE form and anything else are ignored, where WMI runs the whole WQL query.
            Match match = Regex.Match(query, @"\bFROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'([^']*)')?", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query: " + query);
            }
            string className = match.Groups[1].Value;
            List<ManagementObject> items = className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase)
                ? new List<ManagementObject> { OperatingSystem() }
                : Repository.Read(scope, className);
            if (match.Groups[2].Success)
            {
                items = items.Where(delegate(ManagementObject item)
                {
                    return String.Equals(Convert.ToString(item[match.Groups[2].Value]), match.Groups[3].Value, StringComparison.OrdinalIgnoreCase);
                }).ToList();
            }
            return new ManagementObjectCollection(items);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// MemTotal and MemAvailable of /proc/meminfo, in kilobytes as WMI gives them.
        /// </summary>
        private static ManagementObject OperatingSystem()
        {
            var os = new ManagementObject();
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "MemTotal")
                {
                    os["TotalVisibleMemorySize"] = UInt64.Parse(parts[1]);
                }
                else if (parts[0] == "MemAvailable")
                {
                    os["FreePhysicalMemory"] = UInt64.Parse(parts[1]);
                }
            }
            return os;
        }
    }

    /// <summary>
    /// Only SystemRestore.CreateRestorePoint: the restore point becomes a line of
    /// root/default/SystemRestore.tsv. Writing there fails, and so does the call, when the
    /// namespace folder is missing or cannot be written.
    /// </summary>
    public class ManagementClass : IDisposable
    {
        private readonly string scope;
        private readonly string path;

        public ManagementClass(string scope, string path, ObjectGetOptions options)
        {
            this.scope = scope;
            this.path = path;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // Any method name gives an empty object that accepts any property, unlike WMI, which
            // gives the method's declared input parameters.
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            if (!path.Equals("SystemRestore", StringComparison.OrdinalIgnoreCase) || methodName != "CreateRestorePoint")
            {
                throw new NotSupportedException(path + "." + methodName);
            }
            string file = Repository.PathOf(scope, path);
            string line = inParameters["Description"] + "\t" + inParameters["RestorePointType"] + "\t" + inParameters["EventType"] + "\t" + DateTime.Now.ToString("s") + Environment.NewLine;
            if (!File.Exists(file))
            {
                line = "Description\tRestorePointType\tEventType\tCreationTime" + Environment.NewLine + line;
            }
            File.AppendAllText(file, line);
            var output = new ManagementBaseObject();
            // ReturnValue is fixed at 0, whereas the real method reports its own result code.
            output["ReturnValue"] = 0u;
            return output;
        }

        public void Dispose()
        {
        }
    }

    internal static class Repository
    {
        public static string PathOf(string scope, string className)
        {
            string root = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (String.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wmi");
            }
            return Path.Combine(root, scope.Replace('\\', '/'), className + ".tsv");
        }

        /// <summary>
        /// No file means no instance.
        /// </summary>
        public static List<ManagementObject> Read(string scope, string className)
        {
            var items = new List<ManagementObject>();
            string file = PathOf(scope, className);
            if (!File.Exists(file))
            {
                return items;
            }
            string[] lines = File.ReadAllLines(file);
            string[] names = lines.Length > 0 ? lines[0].Split('\t') : new string[0];
            foreach (string line in lines.Skip(1).Where(delegate(string l) { return l.Trim().Length > 0; }))
            {
                var item = new ManagementObject();
                string[] values = line.Split('\t');
                for (int i = 0; i < names.Length && i < values.Length; i++)
                {
                    // Every value is kept as a string, where WMI gives typed values such as
                    // integers.
                    item[names[i]] = values[i];
                }
                items.Add(item);
            }
            return items;
        }
    }
}
