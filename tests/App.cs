using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// One window at a time: WinForms under Mono is driven from the test thread only.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeRix.Tests
{
    /// <summary>
    /// Drives the real MainForm by reflection. test.runsettings gives the test host its own home,
    /// temp folder and machine registry, so the folders here are the ones the program scans and
    /// writes.
    /// </summary>
    internal static class App
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Assembly Program = Assembly.Load("TalbeRix");
        private static readonly Type FormType = Program.GetType("TalbeRix.MainForm");
        public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Opens the window as Main does, in the given UI language, after emptying the home's
        /// scan folders, reports and history.
        /// </summary>
        public static Form Start(string culture = "en-US")
        {
            foreach (string folder in new[] { "Downloads", "Desktop", "Videos", "Pictures", "Documents", "TalbeRix", ".config/TalbeRix" })
            {
                string path = Path.Combine(Home, folder);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            Directory.CreateDirectory(Path.GetTempPath());
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            var form = (Form)Activator.CreateInstance(FormType);
            form.Show();
            return form;
        }

        public static object Call(object form, string method, params object[] args)
        {
            try
            {
                return FormType.GetMethod(method, Members).Invoke(form, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static object Get(object target, string name)
        {
            Type type = target.GetType();
            FieldInfo field = type.GetField(name, Members);
            return field != null ? field.GetValue(target) : type.GetProperty(name, Members).GetValue(target);
        }

        public static string Text(Form form, string control)
        {
            return ((Control)Get(form, control)).Text;
        }

        /// <summary>
        /// Runs an async job of the window and pumps its messages until the job ends.
        /// </summary>
        public static void Run(Form form, string method)
        {
            var task = (Task)Call(form, method);
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Clicks the sidebar or tool menu button of a module, as the user does.
        /// </summary>
        public static void Open(Form form, params string[] modules)
        {
            foreach (string module in modules)
            {
                Button button = All(form).OfType<Button>().First(delegate(Button b) { return module.Equals(b.Tag); });
                button.PerformClick();
            }
        }

        public static DataGridView Grid(Form form)
        {
            return (DataGridView)Get(form, "grid");
        }

        public static List<string[]> Rows(Form form)
        {
            return Grid(form).Rows.Cast<DataGridViewRow>()
                .Select(delegate(DataGridViewRow row) { return row.Cells.Cast<DataGridViewCell>().Select(delegate(DataGridViewCell cell) { return Convert.ToString(cell.Value); }).ToArray(); })
                .ToList();
        }

        public static string MakeFile(string relativePath, long size)
        {
            string path = Path.Combine(Home, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                stream.SetLength(size);
            }
            return path;
        }

        /// <summary>
        /// Makes an instance of one of the program's classes and sets its properties by name.
        /// </summary>
        public static object Make(string typeName, params object[] namesAndValues)
        {
            object item = Activator.CreateInstance(Program.GetType("TalbeRix." + typeName));
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                item.GetType().GetProperty((string)namesAndValues[i]).SetValue(item, namesAndValues[i + 1]);
            }
            return item;
        }

        public static object ListOf(string typeName, int count)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(Program.GetType("TalbeRix." + typeName)));
            for (int i = 0; i < count; i++)
            {
                list.Add(Make(typeName));
            }
            return list;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
