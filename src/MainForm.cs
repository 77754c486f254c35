/*
 * Builds a WinForms window that inspects a Windows PC on request, shows the findings in a grid
 * with an advice pane and summary cards, and runs a few actions after the user confirms them. A
 * scan runs ScanComputer on a worker thread. It reads memory, processes, drives, temp size, large
 * and same-name files, installed programs, startup entries, antivirus and update state, then
 * scores them into lastScan. RenderModule rebuilds the grid from currentModule, currentToolModule
 * and lastScan after each change. Translated text comes from T using currentLang, so a language
 * switch needs ApplyLanguage and then RenderModule. Scans, reports and restore points are logged
 * to a tab-separated history file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows.Forms;

namespace TalbeRix
{
    /// <summary>
    /// MainForm owns all UI state and the last scan result. Its event handlers run on the UI
    /// thread. Scans, deletions and restore points are pushed to Task.Run and awaited without
    /// ConfigureAwait, so the code after each await resumes on the UI context and can touch
    /// controls directly.
    /// </summary>
    internal sealed class MainForm : Form
    {
        /// <summary>
        /// Palette shared by the builders: navy fills the sidebar and idle nav buttons, navySoft
        /// the secondary buttons and grid headers, and blue marks the active nav button, tool tab
        /// and language button.
        /// </summary>
        private readonly Color navy = Color.FromArgb(6, 24, 59);
        private readonly Color navySoft = Color.FromArgb(12, 42, 92);
        private readonly Color blue = Color.FromArgb(36, 107, 254);
        /// <summary>
        /// Green colours the temp deletion button and red the file deletion button; soft is the
        /// background of the form and of the main panel.
        /// </summary>
        private readonly Color green = Color.FromArgb(32, 191, 107);
        private readonly Color red = Color.FromArgb(215, 65, 65);
        private readonly Color soft = Color.FromArgb(245, 248, 252);

        /// <summary>
        /// Path of the report saved silently after the last scan. RunScanAsync sets it from
        /// SaveReport, which returns null when no scan exists.
        /// </summary>
        private String lastReportPath;
        /// <summary>
        /// Two-letter code "fr", "es" or "en". DetectLanguage sets it first and the language
        /// controls change it later; T picks its string table from it.
        /// </summary>
        private string currentLang;
        /// <summary>
        /// Result of the last finished scan, or null before the first one. The summary cards, most
        /// views, the export and the action buttons test it before reading its parts.
        /// </summary>
        private ScanResult lastScan;
        /// <summary>
        /// Sidebar page code: "scan", "support", "tools" or "options", matching the Tag of the nav
        /// buttons.
        /// </summary>
        private String currentModule = "scan";
        /// <summary>
        /// Sub-page used while currentModule is "tools". It keeps its value when the user visits
        /// another page, so coming back to the tools page shows the same tool.
        /// </summary>
        private string currentToolModule = "overview";
        private FlowLayoutPanel navPanel;
        private Label appTitleLabel;
        private Label appSubtitleLabel;
        private Label sidebarNoteLabel;
        private Label titleLabel;
        private ComboBox languageBox;
        private ComboBox toolBox;
        private Button scanButton;
        private Button supportButton;
        private Button cleanButton;
        private Button deleteFilesButton;
        private Button openFolderButton;
        private Button uninstallButton;
        private Button exportButton;
        private Button restoreButton;
        private Button languageFrButton;
        private Button languageEsButton;
        private Button languageEnButton;
        private FlowLayoutPanel actionsPanel;
        private FlowLayoutPanel toolMenuPanel;
        private Label statusLabel;
        private ProgressBar progressBar;
        private DataGridView grid;
        private RichTextBox recommendationBox;
        /// <summary>
        /// The four summary cards built by AddMetric. ApplyLanguage sets their titles and
        /// UpdateSummaryCards sets their values.
        /// </summary>
        private MetricCard scoreCard;
        private MetricCard memoryCard;
        private MetricCard diskCard;
        private MetricCard startupCard;
        /// <summary>
        /// True while ApplyLanguage refills the tool combo box, so that combo's
        /// SelectedIndexChanged handler ignores the events raised by Items.Clear and the re-adds.
        /// </summary>
        private bool updatingLanguage;

        /// <summary>
        /// The order of steps matters. The language is detected before BuildLayout, because
        /// ApplyLanguage runs at its end and reads currentLang. RenderModule runs last, because it
        /// needs the grid and buttons that BuildLayout creates. No scan starts here.
        /// </summary>
        public MainForm()
        {
            currentLang = DetectLanguage();
            Text = "TalbeRix";
            MinimumSize = new Size(1080, 700);
            Size = new Size(1220, 780);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = soft;
            Icon = CreateAppIcon();
            // Creates every control and fills its text. RenderModule then shows the starting
            // "scan" page, which without a scan result contains only the prompt rows.
            BuildLayout();
            RenderModule();

        }

        /// <summary>
        /// Frees the native icon handle that Bitmap.GetHicon creates in CreateAppIcon. The garbage
        /// collector does not release that handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Returns the title-bar icon. It first tries the icon embedded in the running executable.
        /// If that throws or yields null, it draws a 64x64 mark with brushes and converts the
        /// bitmap into an icon.
        /// </summary>
        private static Icon CreateAppIcon()
        {
            try
            {
                // Any exception here is swallowed, so the drawn fallback below is used instead.
                var extracted = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                if (extracted != null)
                {
                    // The clone gives the form its own Icon instance, separate from the extracted
                    // one.
                    return (Icon)extracted.Clone();
                }
            }
            catch
            {
            }

            using (var bitmap = new Bitmap(64, 64))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var background = new SolidBrush(Color.FromArgb(6, 24, 59)))
                using (var cyan = new SolidBrush(Color.FromArgb(36, 199, 244)))
                using (var blue = new SolidBrush(Color.FromArgb(36, 107, 254)))
                {
                    // Anti-aliasing smooths the circle and polygon edges. Clearing to transparent
                    // keeps the corners outside the circle see-through in the final icon.
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.Clear(Color.Transparent);
                    graphics.FillEllipse(background, 0, 0, 63, 63);
                    graphics.FillRectangle(cyan, 15, 13, 11, 39);
                    graphics.FillPolygon(blue, new[] { new Point(30, 13), new Point(48, 13), new Point(29, 33), new Point(49, 53), new Point(34, 53), new Point(22, 36) });
                    graphics.FillPolygon(cyan, new[] { new Point(48, 23), new Point(58, 23), new Point(45, 36), new Point(37, 30) });
                }
                // GetHicon returns a new native handle, and the caller must destroy it.
                IntPtr iconHandle = bitmap.GetHicon();
                try
                {
                    // Icon.FromHandle does not take ownership of the handle, so the Icon is cloned
                    // first. The finally can then destroy the handle without breaking the returned
                    // clone.
                    return (Icon)Icon.FromHandle(iconHandle).Clone();
                }
                finally
                {
                    DestroyIcon(iconHandle);
                }
            }
        }

        /// <summary>
        /// Maps the UI culture to a supported code. "es" and "en" pass through and "fr" maps to
        /// "fr". Any other language, for example German "de", falls back to "es". T falls back to
        /// French for an unknown code, but this method only returns one of the three codes.
        /// </summary>
        private static string DetectLanguage()
        {
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            if (language == "es" || language == "en")
            {
                return language;
            }
            if (language == "fr")
            {
                return "fr";
            }
            return "es";
        }

        /// <summary>
        /// Rebuilds the whole window as a two-column table: a fixed 258-pixel sidebar and a main
        /// area that takes the rest of the width. ApplyLanguage runs last because it writes text
        /// into labels and buttons that the two builders have just created.
        /// </summary>
        private void BuildLayout()
        {
            // Clearing first means a rebuild does not stack a second copy of the layout on top of
            // the first.
            Controls.Clear();
            var root = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 258));
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(root);

            root.Controls.Add(BuildSidebar(), 0, 0);
            root.Controls.Add(BuildMainPanel(), 1, 0);
            ApplyLanguage();
        }

        /// <summary>
        /// Lays the sidebar out in three rows: a 112-pixel brand block, a scrolling nav list that
        /// takes the free height, and a 74-pixel note at the bottom.
        /// </summary>
        private Control BuildSidebar()
        {
            var panel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                BackColor = navy,
                Padding = new Padding(20, 24, 20, 20),
                RowCount = 3
            };
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 112));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 74));

            var brand = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(brand, 0, 0);

            // Sits at the left of the brand block; the title label starts at x=48, just to the
            // right of its 38-pixel width.
            var mark = new KMarkControl { Location = new Point(0, 1), Size = new Size(38, 42) };
            brand.Controls.Add(mark);

            appTitleLabel = new Label
            {
                Location = new Point(48, 2),
                Size = new Size(150, 32),
                Text = "TalbeRix",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 16, FontStyle.Bold)
            };
            brand.Controls.Add(appTitleLabel);

            // The subtitle text is filled later by ApplyLanguage, not here.
            appSubtitleLabel = new Label
            {
                Location = new Point(0, 52),
                Size = new Size(190, 26),
                ForeColor = Color.FromArgb(172, 214, 236),
                Font = new Font("Segoe UI", 9)
            };
            brand.Controls.Add(appSubtitleLabel);

            // TopDown flow with WrapContents off keeps the nav buttons in one column and scrolls
            // them when the window is too short.
            navPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(0, 8, 0, 0)
            };
            panel.Controls.Add(navPanel, 0, 1);

            // Each string is a module code. It becomes the button's Tag, is compared with
            // currentModule, and is turned into a label through the "nav_" keys.
            AddNavButton("scan");
            AddNavButton("support");
            AddNavButton("tools");
            AddNavButton("options");

            // Text is filled by ApplyLanguage from the "safetyNote" key.
            sidebarNoteLabel = new Label
            {
                Dock = DockStyle.Fill,
                ForeColor = Color.FromArgb(170, 210, 230),
                Font = new Font("Segoe UI", 8),
                TextAlign = ContentAlignment.BottomLeft
            };
            panel.Controls.Add(sidebarNoteLabel, 0, 2);

            return panel;
        }

        /// <summary>
        /// Lays the main area out in five rows: a 72-pixel header, 112-pixel metric cards, a
        /// 64-pixel status line, the grid and advice pane filling the rest, and a 116-pixel action
        /// bar. Every button and combo-box event is wired here, so the handlers exist before the
        /// first render.
        /// </summary>
        private Control BuildMainPanel()
        {
            var panel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                BackColor = soft,
                Padding = new Padding(28),
                RowCount = 5
            };
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 72));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 112));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 116));

            // Header columns: the title takes the free width, 24 pixels hold the combo boxes, and
            // two 190-pixel columns hold the support and scan buttons.
            var top = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 4
            };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
            panel.Controls.Add(top, 0, 0);

            titleLabel = new Label
            {
                Text = "TalbeRix",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 24, FontStyle.Bold),
                ForeColor = Color.FromArgb(16, 24, 40)
            };
            top.Controls.Add(titleLabel, 0, 0);

            languageBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 10)
            };
            // Each item pairs a code with a display name; the handler below compares the code with
            // currentLang.
            languageBox.Items.Add(new LanguageItem("fr", "Français"));
            languageBox.Items.Add(new LanguageItem("es", "Español"));
            languageBox.Items.Add(new LanguageItem("en", "English"));
            // The comparison with currentLang stops a loop. ApplyLanguage sets SelectedItem to the
            // current language, which raises this event, but the codes then match and nothing is
            // redone.
            languageBox.SelectedIndexChanged += delegate
            {
                var item = languageBox.SelectedItem as LanguageItem;
                if (item != null && item.Code != currentLang)
                {
                    // A real change needs both calls. ApplyLanguage relabels the fixed controls,
                    // and RenderModule rebuilds the grid rows, whose text is translated at the
                    // moment they are added.
                    currentLang = item.Code;
                    ApplyLanguage();
                    RenderModule();
                }
            };
            // The language box and the tool box both go into column 1. UpdateHeaderControls hides
            // both; the option buttons and the tool tab strip are the visible controls for these
            // choices.
            top.Controls.Add(languageBox, 1, 0);

            toolBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 10)
            };
            // Fires during ApplyLanguage's Items.Clear and re-adds. The updatingLanguage check
            // returns early so the grid is not re-rendered in the middle of that rebuild.
            toolBox.SelectedIndexChanged += delegate
            {
                if (updatingLanguage)
                {
                    return;
                }
                var item = toolBox.SelectedItem as LanguageItem;
                if (item != null)
                {
                    currentToolModule = item.Code;
                    RenderModule();
                }
            };
            top.Controls.Add(toolBox, 1, 0);

            supportButton = CreateActionButton(navySoft);
            // Opens a fixed web address through the shell. The handler method shows the address in
            // a message box if it cannot be opened.
            supportButton.Click += delegate { OpenLannoroSite(); };
            top.Controls.Add(supportButton, 2, 0);

            scanButton = CreateActionButton(Color.FromArgb(36, 107, 254));
            // The async delegate becomes an async void handler. RunScanAsync catches exceptions
            // from the scan and from the report save itself and shows them in a warning box.
            scanButton.Click += async delegate { await RunScanAsync(); };
            top.Controls.Add(scanButton, 3, 0);

            // Four equal 25% columns hold the score, memory, space and startup cards, in that
            // order.
            var metrics = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 4
            };
            metrics.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            metrics.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            metrics.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            metrics.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            panel.Controls.Add(metrics, 0, 1);

            scoreCard = AddMetric(metrics, 0);
            memoryCard = AddMetric(metrics, 1);
            diskCard = AddMetric(metrics, 2);
            startupCard = AddMetric(metrics, 3);

            // The status row stacks three controls in one panel. The status label and the tool
            // menu share the fill area, and UpdateHeaderControls shows one of them. The thin
            // progress bar is docked to the bottom edge.
            var statusPanel = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(statusPanel, 0, 2);

            statusLabel = new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9),
                ForeColor = Color.FromArgb(80, 92, 110)
            };
            statusPanel.Controls.Add(statusLabel);

            // Starts hidden; UpdateHeaderControls shows it only when the "tools" page is selected.
            toolMenuPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true,
                AutoScroll = true,
                Visible = false
            };
            statusPanel.Controls.Add(toolMenuPanel);
            // These codes match the tool combo items and the RenderModule branches. The button
            // text comes from the "tool_" keys in UpdateToolMenuState.
            AddToolMenuButton("overview");
            AddToolMenuButton("memory");
            AddToolMenuButton("files");
            AddToolMenuButton("apps");
            AddToolMenuButton("startup");
            AddToolMenuButton("security");
            AddToolMenuButton("duplicates");
            AddToolMenuButton("updates");
            AddToolMenuButton("recommendations");
            AddToolMenuButton("cleanup");
            AddToolMenuButton("history");

            // ToggleBusy switches the bar to marquee while work runs. Afterwards it shows a full
            // or empty continuous bar, depending on whether a scan result exists.
            progressBar = new ProgressBar
            {
                Dock = DockStyle.Bottom,
                Height = 7,
                Style = ProgressBarStyle.Continuous
            };
            statusPanel.Controls.Add(progressBar);

            var contentPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2
            };
            // The grid takes the free width; the advice pane is fixed at 305 pixels on the right.
            contentPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            contentPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 305));
            panel.Controls.Add(contentPanel, 0, 3);

            // Read-only grid whose columns and rows are replaced on every RenderModule call.
            // Full-row multi-selection lets the delete action take several files at once. The file
            // paths travel in each row's Tag, not in the cells.
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                MultiSelect = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                GridColor = Color.FromArgb(224, 231, 241),
                RowHeadersVisible = false,
                EnableHeadersVisualStyles = false,
                ColumnHeadersHeight = 42,
                RowTemplate = { Height = 38, MinimumHeight = 38 }
            };
            grid.ColumnHeadersDefaultCellStyle.BackColor = navySoft;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9, FontStyle.Bold);
            grid.ColumnHeadersDefaultCellStyle.Padding = new Padding(8, 0, 8, 0);
            grid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            grid.DefaultCellStyle.BackColor = Color.White;
            grid.DefaultCellStyle.ForeColor = Color.FromArgb(19, 31, 50);
            grid.DefaultCellStyle.Font = new Font("Segoe UI", 9);
            grid.DefaultCellStyle.Padding = new Padding(8, 6, 8, 6);
            grid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            grid.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(248, 251, 255);
            grid.DefaultCellStyle.SelectionBackColor = Color.FromArgb(8, 126, 210);
            grid.DefaultCellStyle.SelectionForeColor = Color.White;
            // Whether the delete button is enabled depends on the selection, so button state is
            // refreshed on every selection change, including those caused by clearing and
            // refilling the rows.
            grid.SelectionChanged += delegate
            {
                UpdateActionButtons();
            };
            contentPanel.Controls.Add(grid, 0, 0);

            var recommendationPanel = new Panel
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(16, 0, 0, 0),
                Padding = new Padding(18),
                BackColor = Color.White
            };
            contentPanel.Controls.Add(recommendationPanel, 1, 0);

            // Each RenderModule branch overwrites this box with the advice for the current view.
            recommendationBox = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                BackColor = Color.White,
                Font = new Font("Segoe UI", 10),
                ForeColor = Color.FromArgb(44, 54, 70)
            };
            recommendationPanel.Controls.Add(recommendationBox);

            // A wrapping row of action buttons; UpdateHeaderControls decides which of them are
            // visible on each page.
            actionsPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true,
                AutoScroll = true
            };
            panel.Controls.Add(actionsPanel, 0, 4);

            cleanButton = CreateActionButton(green);
            cleanButton.Width = 190;
            // Deletes day-old files under the user temp folder after a confirmation, then rescans.
            cleanButton.Click += async delegate { await CleanUserTempAsync(); };
            actionsPanel.Controls.Add(cleanButton);

            deleteFilesButton = CreateActionButton(red);
            deleteFilesButton.Width = 185;
            // Sends the files in the selected rows to the recycle bin after a confirmation, then
            // rescans.
            deleteFilesButton.Click += async delegate { await DeleteSelectedLargeFilesAsync(); };
            actionsPanel.Controls.Add(deleteFilesButton);

            openFolderButton = CreateActionButton(navySoft);
            openFolderButton.Width = 145;
            openFolderButton.Click += delegate { OpenSelectedFolder(); };
            actionsPanel.Controls.Add(openFolderButton);

            uninstallButton = CreateActionButton(navySoft);
            uninstallButton.Width = 165;
            // Opens the Windows installed-apps settings, with a Control Panel fallback. Nothing is
            // uninstalled by this code itself.
            uninstallButton.Click += delegate { OpenProgramsAndFeatures(); };
            actionsPanel.Controls.Add(uninstallButton);

            exportButton = CreateActionButton(Color.FromArgb(36, 107, 254));
            exportButton.Width = 150;
            // Saves a report like the silent save after each scan, but adds a confirmation box and
            // tries to open the file.
            exportButton.Click += delegate { ExportReport(); };
            actionsPanel.Controls.Add(exportButton);

            restoreButton = CreateActionButton(navySoft);
            restoreButton.Width = 170;
            // Asks Windows to create a system restore point through WMI, on a worker thread.
            restoreButton.Click += async delegate { await CreateRestorePointAsync(); };
            actionsPanel.Controls.Add(restoreButton);

            languageFrButton = CreateActionButton(navySoft);
            languageFrButton.Width = 150;
            // The three language buttons share ChangeLanguage, which ignores a click on the
            // language already in use.
            languageFrButton.Click += delegate { ChangeLanguage("fr"); };
            actionsPanel.Controls.Add(languageFrButton);

            languageEsButton = CreateActionButton(navySoft);
            languageEsButton.Width = 150;
            languageEsButton.Click += delegate { ChangeLanguage("es"); };
            actionsPanel.Controls.Add(languageEsButton);

            languageEnButton = CreateActionButton(navySoft);
            languageEnButton.Width = 150;
            languageEnButton.Click += delegate { ChangeLanguage("en"); };
            actionsPanel.Controls.Add(languageEnButton);

            return panel;
        }

        /// <summary>
        /// Gives action buttons a common look: flat, no border, bold white text, 46 pixels high and
        /// 170 wide unless the caller changes Width. Hover moves the colour 12% toward white and
        /// pressing moves it 8% toward black. For navySoft (12, 42, 92) the hover colour works out
        /// to (41, 67, 111).
        /// </summary>
        private Button CreateActionButton(Color backColor)
        {
            return new Button
            {
                Height = 46,
                Width = 170,
                Margin = new Padding(8, 8, 0, 0),
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0, MouseOverBackColor = Blend(backColor, Color.White, 0.12), MouseDownBackColor = Blend(backColor, Color.Black, 0.08) },
                BackColor = backColor,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Adds one sidebar button for a module code. The click handler captures the code, stores
        /// it in currentModule, recolours the nav and header through UpdateNavState, and redraws
        /// the content with RenderModule. The colour set here reflects only the state at creation;
        /// later changes go through UpdateNavState. The text is left empty for ApplyLanguage to
        /// fill from "nav_" plus the Tag.
        /// </summary>
        private void AddNavButton(String module)
        {
            var button = new Button
            {
                Tag = module,
                Width = 206,
                Height = 48,
                Margin = new Padding(0, 0, 0, 10),
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0, MouseOverBackColor = navySoft },
                BackColor = module == currentModule ? blue : navy,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(18, 0, 0, 0),
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            button.Click += delegate
            {
                currentModule = module;
                UpdateNavState();
                RenderModule();
            };
            navPanel.Controls.Add(button);
        }

        /// <summary>
        /// Adds one tool tab. Width is 128 pixels, except "recommendations", which gets 150 for its
        /// longer label. No text is set here: UpdateToolMenuState writes it from the "tool_" key,
        /// so a new tab also needs matching keys in the string tables.
        /// </summary>
        private void AddToolMenuButton(String module)
        {
            var button = new Button
            {
                Tag = module,
                Width = module == "recommendations" ? 150 : 128,
                Height = 34,
                Margin = new Padding(0, 0, 8, 8),
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 },
                BackColor = module == currentToolModule ? blue : Color.White,
                ForeColor = module == currentToolModule ? Color.White : Color.FromArgb(16, 34, 64),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            // Recolours the tabs before RenderModule. RenderModule then updates the action buttons
            // and their visibility for the new tool.
            button.Click += delegate
            {
                currentToolModule = module;
                UpdateToolMenuState();
                RenderModule();
            };
            toolMenuPanel.Controls.Add(button);
        }

        /// <summary>
        /// Relabels and recolours the tool tabs from currentToolModule. The active tab is blue with
        /// white text and the others are white with dark text. Returns without work if the panel
        /// has not been created yet.
        /// </summary>
        private void UpdateToolMenuState()
        {
            if (toolMenuPanel == null)
            {
                return;
            }
            foreach (Control control in toolMenuPanel.Controls)
            {
                var button = control as Button;
                if (button == null)
                {
                    continue;
                }
                // Tag holds the module code given to AddToolMenuButton; it is the key for both the
                // label and the active test.
                var module = (string)button.Tag;
                button.Text = T("tool_" + module);
                var active = module == currentToolModule;
                button.BackColor = active ? blue : Color.White;
                button.ForeColor = active ? Color.White : Color.FromArgb(16, 34, 64);
            }
        }

        /// <summary>
        /// Mixes two colours linearly per channel, with amount clamped to 0..1. Each channel is
        /// first + (second - first) * amount, truncated toward zero. The three-argument FromArgb
        /// makes the result fully opaque.
        /// </summary>
        private static Color Blend(Color first, Color second, double amount)
        {
            // Clamping keeps every channel between its two inputs and so inside 0..255.
            // Color.FromArgb therefore gets a valid value even for an amount such as 1.5 or -0.2.
            amount = Math.Max(0, Math.Min(1, amount));
            var red = (int)(first.R + ((second.R - first.R) * amount));
            var green = (int)(first.G + ((second.G - first.G) * amount));
            var blue = (int)(first.B + ((second.B - first.B) * amount));
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Builds one summary card in the given column of the metrics row and returns its labels
        /// bundled as a MetricCard, so later code can set the texts without searching the control
        /// tree. The card is a white panel with a 26-pixel title row above a large value label.
        /// </summary>
        private MetricCard AddMetric(TableLayoutPanel parent, int column)
        {
            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(column == 0 ? 0 : 10, 0, 0, 16),
                Padding = new Padding(16, 10, 16, 10),
                BackColor = Color.White
            };
            parent.Controls.Add(panel, column, 0);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2, ColumnCount = 1 };
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 26));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            panel.Controls.Add(layout);

            var title = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9),
                ForeColor = Color.FromArgb(88, 102, 122)
            };
            layout.Controls.Add(title, 0, 0);

            var value = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 22, FontStyle.Bold),
                ForeColor = column == 0 ? blue : Color.FromArgb(16, 24, 40)
            };
            layout.Controls.Add(value, 0, 1);

            var subtitle = new Label
            {
                Visible = false,
                Font = new Font("Segoe UI", 8),
                ForeColor = Color.FromArgb(105, 116, 132)
            };
            return new MetricCard(title, value, subtitle);
        }

        /// <summary>
        /// Pushes currentLang into every fixed text: buttons, card titles, the status line, combo
        /// items, nav labels, tool tabs and the page title. It then refreshes visibility. Grid rows
        /// are not touched here, so callers that change the language also call RenderModule.
        /// </summary>
        private void ApplyLanguage()
        {
            // The flag stays raised for the whole method, so the tool box handler ignores the
            // selection events caused by clearing and refilling its items.
            updatingLanguage = true;
            Text = "TalbeRix";
            appSubtitleLabel.Text = T("subtitle");
            sidebarNoteLabel.Text = T("safetyNote");
            scanButton.Text = T("scanButton");
            supportButton.Text = T("requestSupport");
            cleanButton.Text = T("cleanTemp");
            deleteFilesButton.Text = T("deleteSelected");
            openFolderButton.Text = T("openFolder");
            uninstallButton.Text = T("openUninstall");
            exportButton.Text = T("exportReport");
            restoreButton.Text = T("restorePoint");
            // The language names stay in their own language, whatever the current UI language is.
            languageFrButton.Text = "Français";
            languageEsButton.Text = "Español";
            languageEnButton.Text = "English";
            scoreCard.Title.Text = T("score");
            memoryCard.Title.Text = T("memory");
            diskCard.Title.Text = T("space");
            startupCard.Title.Text = T("startup");
            scoreCard.Subtitle.Text = T("scoreSub");
            memoryCard.Subtitle.Text = T("memorySub");
            diskCard.Subtitle.Text = T("spaceSub");
            startupCard.Subtitle.Text = T("startupSub");
            // Chooses between "ready" and "scanDone" so that a language switch also re-translates
            // the resting status message.
            statusLabel.Text = lastScan == null ? T("ready") : T("scanDone");

            // Selecting the matching item raises the language box handler, which sees the same
            // code and does nothing.
            foreach (LanguageItem item in languageBox.Items)
            {
                if (item.Code == currentLang)
                {
                    languageBox.SelectedItem = item;
                    break;
                }
            }

            // The code is saved before Items.Clear, which drops the selection. The loop below
            // reselects the item with the same code, now carrying the new language's label.
            var selectedToolModule = currentToolModule;
            toolBox.Items.Clear();
            toolBox.Items.Add(new LanguageItem("overview", T("tool_overview")));
            toolBox.Items.Add(new LanguageItem("memory", T("tool_memory")));
            toolBox.Items.Add(new LanguageItem("files", T("tool_files")));
            toolBox.Items.Add(new LanguageItem("apps", T("tool_apps")));
            toolBox.Items.Add(new LanguageItem("startup", T("tool_startup")));
            toolBox.Items.Add(new LanguageItem("security", T("tool_security")));
            toolBox.Items.Add(new LanguageItem("duplicates", T("tool_duplicates")));
            toolBox.Items.Add(new LanguageItem("updates", T("tool_updates")));
            toolBox.Items.Add(new LanguageItem("recommendations", T("tool_recommendations")));
            toolBox.Items.Add(new LanguageItem("cleanup", T("tool_cleanup")));
            toolBox.Items.Add(new LanguageItem("history", T("tool_history")));
            foreach (LanguageItem item in toolBox.Items)
            {
                if (item.Code == selectedToolModule)
                {
                    toolBox.SelectedItem = item;
                    break;
                }
            }

            // Nav labels come from "nav_" plus the module code in each button's Tag.
            foreach (Control control in navPanel.Controls)
            {
                var button = control as Button;
                if (button != null)
                {
                    button.Text = T("nav_" + (string)button.Tag);
                }
            }
            // Cards and tabs are refreshed first. UpdateNavState then recolours the sidebar and
            // also refreshes the header controls and the title.
            UpdateSummaryCards();
            UpdateToolMenuState();
            UpdateNavState();
            UpdatePageTitle();
            UpdateHeaderControls();
            updatingLanguage = false;
        }

        /// <summary>
        /// Handles the option buttons with the same steps as the combo-box handler. The current
        /// code is ignored; any other code re-applies the texts and rebuilds the grid, so the
        /// options rows show the new current language.
        /// </summary>
        private void ChangeLanguage(string code)
        {
            if (currentLang == code)
            {
                return;
            }
            currentLang = code;
            ApplyLanguage();
            RenderModule();
        }

        /// <summary>
        /// Sets which header and action controls are visible on the current page. On "tools" the
        /// tab strip replaces the status label, and the action bar shows only on "tools" and
        /// "options". Within tools, the file buttons appear for "files" and "duplicates", the temp
        /// button for "cleanup", uninstall for "apps", and export and restore for every tool. The
        /// three language buttons appear on "options", with the current one in blue. For example,
        /// tools plus files shows delete, open folder, export and restore.
        /// </summary>
        private void UpdateHeaderControls()
        {
            if (languageBox == null || toolBox == null)
            {
                return;
            }
            // Both combo boxes are hidden on every page; the tool tab strip and the language
            // buttons take their place.
            languageBox.Visible = false;
            toolBox.Visible = false;
            if (toolMenuPanel != null)
            {
                toolMenuPanel.Visible = currentModule == "tools";
                if (toolMenuPanel.Visible)
                {
                    // BringToFront puts the visible control above the other one docked in the same
                    // status panel.
                    toolMenuPanel.BringToFront();
                }
            }
            statusLabel.Visible = currentModule != "tools";
            if (statusLabel.Visible)
            {
                statusLabel.BringToFront();
            }
            if (actionsPanel != null)
            {
                actionsPanel.Visible = currentModule == "tools" || currentModule == "options";
            }
            var tools = currentModule == "tools";
            var options = currentModule == "options";
            // Each tool test below also requires tools to be true, so none of the tool-specific
            // buttons show outside the tools page.
            var toolModule = tools ? currentToolModule : currentModule;
            cleanButton.Visible = tools && toolModule == "cleanup";
            deleteFilesButton.Visible = tools && (toolModule == "files" || toolModule == "duplicates");
            openFolderButton.Visible = tools && (toolModule == "files" || toolModule == "duplicates");
            uninstallButton.Visible = tools && toolModule == "apps";
            exportButton.Visible = tools;
            restoreButton.Visible = tools;
            languageFrButton.Visible = options;
            languageEsButton.Visible = options;
            languageEnButton.Visible = options;
            languageFrButton.BackColor = currentLang == "fr" ? blue : navySoft;
            languageEsButton.BackColor = currentLang == "es" ? blue : navySoft;
            languageEnButton.BackColor = currentLang == "en" ? blue : navySoft;
        }

        /// <summary>
        /// Recolours the sidebar so that only the button whose Tag equals currentModule is blue. It
        /// then refreshes the header controls and the title, which also depend on the page.
        /// </summary>
        private void UpdateNavState()
        {
            foreach (Control control in navPanel.Controls)
            {
                var button = control as Button;
                if (button != null)
                {
                    button.BackColor = ((string)button.Tag) == currentModule ? blue : navy;
                }
            }
            UpdateHeaderControls();
            UpdatePageTitle();
        }

        /// <summary>
        /// On the scan page the title is just the app name. Elsewhere it adds " - " and the
        /// translated nav label; on the tools page in English it ends in " - Tools".
        /// </summary>
        private void UpdatePageTitle()
        {
            if (titleLabel == null)
            {
                return;
            }
            titleLabel.Text = currentModule == "scan" ? "TalbeRix" : "TalbeRix - " + T("nav_" + currentModule);
        }

        /// <summary>
        /// Runs a full scan without freezing the window. ScanComputer executes on a thread-pool
        /// thread, and the code after the await resumes on the UI thread to store the result, log
        /// it, save a report silently and switch to the scan page. Any exception from these steps
        /// ends in a warning box and an "interrupted" status, including one from writing the report
        /// after lastScan has already been set. The finally re-enables the controls and keeps
        /// whatever status text was set.
        /// </summary>
        private async Task RunScanAsync()
        {
            ToggleBusy(true, T("scanRunning"));
            try
            {
                // ScanComputer is an instance method because its security and update readers
                // translate their texts through T, so those strings use the language active when
                // the scan runs.
                ScanResult result = await Task.Run<ScanResult>(ScanComputer);
                lastScan = result;
                // The history entry stores the score label in the current language followed by the
                // number, for example "PC score 82" in English.
                AddHistory(T("historyScan"), T("score") + " " + lastScan.Score);
                // Each successful scan writes an HTML report to Documents without showing a
                // dialog; the path is kept in lastReportPath.
                lastReportPath = SaveReport(false);
                statusLabel.Text = T("scanDone");
                // After a successful scan the view jumps to the scan summary page, whichever page
                // started the scan.
                currentModule = "scan";
                UpdateSummaryCards();
                UpdateNavState();
                RenderModule();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, T("scanErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                statusLabel.Text = T("scanInterrupted");
            }
            finally
            {
                // Passing the current status text keeps "scanDone" or "scanInterrupted" instead of
                // overwriting it.
                ToggleBusy(false, statusLabel.Text);
            }
        }

        /// <summary>
        /// Enables or disables controls around long work. While busy, every button that starts work
        /// is disabled; afterwards each returns to a state that depends on the scan result and the
        /// selection. It also sets the progress bar to marquee while busy, or to 100 or 0
        /// afterwards, and writes the given status text.
        /// </summary>
        private void ToggleBusy(Boolean busy, string message)
        {
            scanButton.Enabled = !busy;
            supportButton.Enabled = !busy;
            // Unlike UpdateActionButtons, this test ignores the page; outside the cleanup tool the
            // button is hidden anyway.
            cleanButton.Enabled = !busy && lastScan != null;
            deleteFilesButton.Enabled = !busy && CanActOnSelectedFiles();
            openFolderButton.Enabled = !busy && CanActOnSelectedFiles();
            var toolModule = currentModule == "tools" ? currentToolModule : currentModule;
            uninstallButton.Enabled = !busy && toolModule == "apps" && lastScan != null;
            exportButton.Enabled = !busy && lastScan != null;
            restoreButton.Enabled = !busy;
            // Value matters only for the continuous style. 100 after a scan draws a full bar; 0
            // before any scan draws an empty one.
            progressBar.Style = busy ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            progressBar.Value = busy ? 0 : (lastScan == null ? 0 : 100);
            statusLabel.Text = message;
        }

        /// <summary>
        /// Fills the four card values from lastScan, or "--" for each before any scan. The memory
        /// card also shows "--" when TotalBytes is not above zero. The space card adds the temp
        /// folder size to the sizes of the listed large files, so it counts only the up to 80 large
        /// files the scan kept.
        /// </summary>
        private void UpdateSummaryCards()
        {
            if (lastScan == null)
            {
                scoreCard.Value.Text = "--";
                memoryCard.Value.Text = "--";
                diskCard.Value.Text = "--";
                startupCard.Value.Text = "--";
                return;
            }
            scoreCard.Value.Text = lastScan.Score.ToString();
            // The percentage is shown with a percent sign, for example "63%".
            memoryCard.Value.Text = lastScan.Memory.TotalBytes > 0 ? lastScan.Memory.UsedPercent + "%" : "--";
            diskCard.Value.Text = FormatBytes(lastScan.TempBytes + lastScan.LargeFiles.Sum(delegate(FileItem file) { return file.Size; }));
            // Counts every startup entry found, from both Run keys and both Startup folders.
            startupCard.Value.Text = lastScan.StartupItems.Count.ToString();
        }

        /// <summary>
        /// Rebuilds the grid and the advice pane for the current page and tool. Columns and rows
        /// are cleared first, then the first matching branch wins, in this order: options, history,
        /// support, recommendations, scan before any scan, other pages before a scan, scan summary,
        /// then one view per tool, with the technical overview as the fallback. This order lets
        /// options, history, support and recommendations show without a scan, while the per-tool
        /// views read lastScan without null checks.
        /// </summary>
        private void RenderModule()
        {
            // Columns are cleared as well because each view has its own headers.
            grid.Columns.Clear();
            grid.Rows.Clear();
            // Outside the tools page this holds the page code itself, so the tests against tool
            // codes such as "history" match only on the tools page.
            var toolModule = currentModule == "tools" ? currentToolModule : currentModule;

            if (currentModule == "options")
            {
                recommendationBox.Text = T("recOptions");
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                // One row describes the language setting, then one row per language marks which
                // one is current.
                grid.Rows.Add(T("language"), CurrentLanguageLabel(), T("languageAdvice"));
                grid.Rows.Add("Français", currentLang == "fr" ? T("currentLanguage") : T("available"), T("chooseLanguageBelow"));
                grid.Rows.Add("Español", currentLang == "es" ? T("currentLanguage") : T("available"), T("chooseLanguageBelow"));
                grid.Rows.Add("English", currentLang == "en" ? T("currentLanguage") : T("available"), T("chooseLanguageBelow"));
                UpdateActionButtons();
                UpdateHeaderControls();
                return;
            }

            if (toolModule == "history")
            {
                recommendationBox.Text = T("recHistory");
                AddColumns(T("colDate"), T("colAction"), T("colResult"));
                // ReadHistory returns the newest entries first, up to 100.
                foreach (var item in ReadHistory())
                {
                    grid.Rows.Add(item.Date, item.Action, item.Result);
                }
                UpdateActionButtons();
                return;
            }

            if (currentModule == "support")
            {
                recommendationBox.Text = T("recSupport");
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                grid.Rows.Add(T("remoteSupport"), T("selectedRemoteTool"), T("remoteSupportAdvice"));
                // The report row says "available" once a scan exists, because every successful
                // scan saves a report.
                grid.Rows.Add(T("report"), lastScan != null ? T("available") : T("notScanned"), T("exportBeforeSupport"));
                UpdateActionButtons();
                return;
            }

            if (toolModule == "recommendations")
            {
                recommendationBox.Text = T("recRecommendations");
                AddColumns(T("colZone"), T("colAdvice"), T("colAction"));
                // The ten fixed advice rows, which do not depend on the scan result.
                foreach (var item in BuildGeneralRecommendations())
                {
                    grid.Rows.Add(item[0], item[1], item[2]);
                }
                UpdateActionButtons();
                return;
            }

            // Before the first scan, the scan page shows a welcome text and prompt rows instead of
            // the summary.
            if (currentModule == "scan" && lastScan == null)
            {
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                grid.Rows.Add(T("scan"), T("notScanned"), T("clickScan"));
                grid.Rows.Add(T("remoteSupport"), T("available"), T("alwaysAskTechnician"));
                recommendationBox.Text = T("scanWelcome");
                UpdateActionButtons();
                return;
            }

            // Reached on the tools page before any scan, for every tool except history and
            // recommendations.
            if (lastScan == null)
            {
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                grid.Rows.Add("TalbeRix", T("notScanned"), T("clickScan"));
                recommendationBox.Text = T("initialRecommendation");
                UpdateActionButtons();
                return;
            }

            if (currentModule == "scan")
            {
                // After a scan, the scan page shows the short summary built by
                // BuildClientSummaryRows.
                recommendationBox.Text = BuildClientScanText();
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                foreach (var item in BuildClientSummaryRows())
                {
                    grid.Rows.Add(item[0], item[1], item[2]);
                }
                UpdateActionButtons();
                return;
            }

            if (toolModule == "memory")
            {
                recommendationBox.Text = T("recMemory");
                AddColumns(T("colProcess"), "PID", T("memory"));
                // Up to 45 processes, already sorted by working set with the largest first.
                foreach (ProcessInfo item in lastScan.Processes)
                {
                    grid.Rows.Add(item.Name, item.Id, FormatBytes(item.MemoryBytes));
                }
            }
            else if (toolModule == "files")
            {
                recommendationBox.Text = T("recFiles");
                AddColumns(T("colFile"), T("colSize"), T("colLocation"));
                foreach (FileItem file in lastScan.LargeFiles)
                {
                    // Rows.Add returns the new row's index. The path goes into that row's Tag so
                    // the delete and open-folder actions can find the file without reading the
                    // Location cell.
                    var row = grid.Rows.Add(file.Name, FormatBytes(file.Size), file.Path);
                    grid.Rows[row].Tag = file.Path;
                }
            }
            else if (toolModule == "apps")
            {
                recommendationBox.Text = T("recApps");
                AddColumns(T("colProgram"), T("colSize"), T("colPublisher"));
                foreach (AppInfo app in lastScan.Apps)
                {
                    // Registry size estimates are in kilobytes and are multiplied by 1024 before
                    // formatting. A size of 0 means no estimate was recorded or parsed.
                    grid.Rows.Add(app.Name, app.SizeKb > 0 ? FormatBytes(app.SizeKb * 1024) : T("unknown"), app.Publisher);
                }
            }
            else if (toolModule == "startup")
            {
                recommendationBox.Text = T("recStartup");
                AddColumns(T("colName"), T("colSource"), T("colCommand"));
                foreach (StartupInfo item in lastScan.StartupItems)
                {
                    grid.Rows.Add(item.Name, item.Source, item.Command);
                }
            }
            else if (toolModule == "security")
            {
                recommendationBox.Text = BuildSecurityRecommendation();
                AddColumns(T("colProtection"), T("colStatus"), T("colAdvice"));
                foreach (AntivirusProduct product in lastScan.Security.Products)
                {
                    // A product shows "enabled" when its real-time flag was read as set, otherwise
                    // "detected".
                    grid.Rows.Add(product.Name, product.Enabled ? T("enabled") : T("detected"), product.Recommendation);
                }
                // Defender always gets its own row, even when no other product is listed. It shows
                // one of three states: running, stopped, or not found as a service.
                grid.Rows.Add("Windows Defender", lastScan.Security.DefenderInstalled ? (lastScan.Security.DefenderRunning ? T("running") : T("stopped")) : T("notDetected"), lastScan.Security.DefenderRecommendation);
            }
            else if (toolModule == "duplicates")
            {
                recommendationBox.Text = T("recDuplicates");
                AddColumns(T("colFile"), T("colSize"), T("colLocation"));
                foreach (FileItem file in lastScan.Duplicates)
                {
                    // Uses the same Tag mechanism as the large-files view, so the same delete and
                    // open-folder buttons work on duplicate rows.
                    var row = grid.Rows.Add(file.Name, FormatBytes(file.Size), file.Path);
                    grid.Rows[row].Tag = file.Path;
                }
            }
            else if (toolModule == "updates")
            {
                recommendationBox.Text = T("recUpdates");
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                grid.Rows.Add("Windows Update", lastScan.Updates.Status, lastScan.Updates.Recommendation);
                // The restart row reads only RebootPending. Pending updates show in the status
                // text of the row above.
                grid.Rows.Add(T("restart"), lastScan.Updates.RebootPending ? T("yes") : T("no"), lastScan.Updates.RebootPending ? T("restartAdvice") : T("restartOk"));
            }
            else if (toolModule == "cleanup")
            {
                recommendationBox.Text = T("recCleanup");
                AddColumns(T("colZone"), T("colEstimatedSize"), T("colAction"));
                // The estimate is the size of the whole temp folder, while the deletion removes
                // only files older than a day, so the space freed can be smaller.
                grid.Rows.Add(T("userTemp"), FormatBytes(lastScan.TempBytes), T("cleanAfterConfirm"));
            }
            else
            {
                // Fallback for "overview" and for any other tool code: one row per area, plus the
                // overview text in the side pane.
                recommendationBox.Text = BuildOverviewText();
                AddColumns(T("colZone"), T("colResult"), T("colAdvice"));
                grid.Rows.Add(T("memory"), lastScan.Memory.TotalBytes > 0 ? lastScan.Memory.UsedPercent + "%" : T("unknown"), T("overviewMemoryAdvice"));
                grid.Rows.Add(T("largeFiles"), lastScan.LargeFiles.Count + " " + T("found"), T("overviewFilesAdvice"));
                // Counts programs with a known size, not every program found.
                grid.Rows.Add(T("apps"), lastScan.Apps.Count(delegate(AppInfo app) { return app.SizeKb > 0; }) + " " + T("knownSizes"), T("overviewAppsAdvice"));
                grid.Rows.Add(T("startup"), lastScan.StartupItems.Count + " " + T("items"), T("overviewStartupAdvice"));
                grid.Rows.Add(T("security"), lastScan.Security.Products.Count + " " + T("protections"), lastScan.Security.DefenderRecommendation);
                grid.Rows.Add(T("duplicates"), lastScan.Duplicates.Count + " " + T("found"), T("overviewDuplicatesAdvice"));
                grid.Rows.Add("Windows Update", lastScan.Updates.Status, lastScan.Updates.Recommendation);
                // The count is the length of the fixed recommendation list, ten items.
                grid.Rows.Add(T("nav_recommendations"), BuildGeneralRecommendations().Count + " " + T("items"), T("overviewRecommendationsAdvice"));
                grid.Rows.Add(T("temporary"), FormatBytes(lastScan.TempBytes), T("overviewTempAdvice"));
            }
            UpdateActionButtons();
        }

        /// <summary>
        /// Returns the ten fixed maintenance tips as zone, advice and action triples, translated
        /// through T. They do not read lastScan, so the recommendations view can show them before
        /// any scan.
        /// </summary>
        private List<String[]> BuildGeneralRecommendations()
        {
            return new List<String[]>
            {
                new[] { T("recommendationUpdateTitle"), T("recommendationUpdateAdvice"), T("recommendationUpdateAction") },
                new[] { T("recommendationStorageTitle"), T("recommendationStorageAdvice"), T("recommendationStorageAction") },
                new[] { T("recommendationAntivirusTitle"), T("recommendationAntivirusAdvice"), T("recommendationAntivirusAction") },
                new[] { T("recommendationChkdskTitle"), T("recommendationChkdskAdvice"), T("recommendationChkdskAction") },
                new[] { T("recommendationSfcTitle"), T("recommendationSfcAdvice"), T("recommendationSfcAction") },
                new[] { T("recommendationRestoreTitle"), T("recommendationRestoreAdvice"), T("recommendationRestoreAction") },
                new[] { T("recommendationStartupTitle"), T("recommendationStartupAdvice"), T("recommendationStartupAction") },
                new[] { T("recommendationDriversTitle"), T("recommendationDriversAdvice"), T("recommendationDriversAction") },
                new[] { T("recommendationRestartTitle"), T("recommendationRestartAdvice"), T("recommendationRestartAction") },
                new[] { T("recommendationRemoteTitle"), T("recommendationRemoteAdvice"), T("recommendationRemoteAction") }
            };
        }

        /// <summary>
        /// Builds the seven rows of the scan summary page, each with a value and a status word.
        /// Memory at 85% or more, no running protection, or a pending reboot give "action
        /// recommended". Large files found, temp above 1 GiB, or a nonzero pending update count
        /// give "review". A count of -1 from a failed update check is nonzero, so it also gives
        /// "review". CalculateScore penalises memory only above 85, so exactly 85% shows "action
        /// recommended" without the score deduction.
        /// </summary>
        private List<String[]> BuildClientSummaryRows()
        {
            return new List<String[]>
            {
                new[] { T("score"), lastScan.Score + "/100", ScoreAdvice() },
                new[] { T("memory"), lastScan.Memory.TotalBytes > 0 ? lastScan.Memory.UsedPercent + "%" : T("unknown"), lastScan.Memory.UsedPercent >= 85 ? T("statusRecommended") : T("statusOk") },
                new[] { T("largeFiles"), lastScan.LargeFiles.Count + " " + T("found"), lastScan.LargeFiles.Count > 0 ? T("statusReview") : T("statusOk") },
                new[] { T("temporary"), FormatBytes(lastScan.TempBytes), lastScan.TempBytes > 1024L * 1024L * 1024L ? T("statusReview") : T("statusOk") },
                new[] { T("security"), BuildSecurityShortText(), lastScan.Security.Products.Count == 0 && !lastScan.Security.DefenderRunning ? T("statusRecommended") : T("statusOk") },
                new[] { "Windows Update", lastScan.Updates.Status, lastScan.Updates.RebootPending ? T("statusRecommended") : lastScan.Updates.PendingCount != 0 ? T("statusReview") : T("statusOk") },
                new[] { T("remoteSupport"), T("recommended"), T("technicianShortAdvice") }
            };
        }

        /// <summary>
        /// Joins the message parts with Environment.NewLine; the empty parts produce blank lines
        /// between paragraphs in the advice pane.
        /// </summary>
        private string BuildClientScanText()
        {
            var parts = new List<string>();
            parts.Add(T("clientScanDone"));
            parts.Add("");
            parts.Add(ScoreAdvice());
            parts.Add("");
            parts.Add(T("autoReportReady"));
            parts.Add("");
            parts.Add(T("alwaysAskTechnician"));
            return String.Join(Environment.NewLine, parts);
        }

        /// <summary>
        /// Splits the score into three bands: 80 and above is good, 60 to 79 asks for a review, and
        /// below 60 points to a technician. For example, a score of 60 gets the review text and 59
        /// gets the technician text.
        /// </summary>
        private string ScoreAdvice()
        {
            if (lastScan == null)
            {
                return T("notScanned");
            }
            if (lastScan.Score >= 80)
            {
                return T("scoreGoodAdvice");
            }
            if (lastScan.Score >= 60)
            {
                return T("scoreReviewAdvice");
            }
            return T("scoreTechAdvice");
        }

        /// <summary>
        /// Returns the current language's name in that language. Any code other than "fr" and "en"
        /// shows as Spanish.
        /// </summary>
        private string CurrentLanguageLabel()
        {
            if (currentLang == "fr")
            {
                return "Français";
            }
            if (currentLang == "en")
            {
                return "English";
            }
            return "Español";
        }

        /// <summary>
        /// Adds one text column per header, using the translated header as both the column name and
        /// the header text, with wrapping on. ApplyColumnWeights then sets the widths, so every
        /// three-column view shares the same proportions.
        /// </summary>
        private void AddColumns(params string[] names)
        {
            foreach (string name in names)
            {
                var index = grid.Columns.Add(name, name);
                grid.Columns[index].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            }
            ApplyColumnWeights();
        }

        /// <summary>
        /// With Fill sizing, FillWeight values are relative. For three columns, 28, 24 and 48 give
        /// about 28%, 24% and 48% of the grid width. Two columns get 40 and 60; any other count
        /// keeps the default weights.
        /// </summary>
        private void ApplyColumnWeights()
        {
            if (grid.Columns.Count == 3)
            {
                grid.Columns[0].FillWeight = 28;
                grid.Columns[1].FillWeight = 24;
                grid.Columns[2].FillWeight = 48;
                return;
            }
            if (grid.Columns.Count == 2)
            {
                grid.Columns[0].FillWeight = 40;
                grid.Columns[1].FillWeight = 60;
            }
        }

        /// <summary>
        /// Refreshes enabled states after a render or a selection change. Temp deletion, open
        /// folder and uninstall each need a scan and their tool. Delete also needs a selected row,
        /// export needs a scan, and restore is always allowed. It ends by refreshing visibility
        /// through UpdateHeaderControls.
        /// </summary>
        private void UpdateActionButtons()
        {
            var toolModule = currentModule == "tools" ? currentToolModule : currentModule;
            cleanButton.Enabled = lastScan != null && toolModule == "cleanup";
            deleteFilesButton.Enabled = CanActOnSelectedFiles();
            openFolderButton.Enabled = lastScan != null && (toolModule == "files" || toolModule == "duplicates");
            uninstallButton.Enabled = lastScan != null && toolModule == "apps";
            exportButton.Enabled = lastScan != null;
            restoreButton.Enabled = true;
            UpdateHeaderControls();
        }

        /// <summary>
        /// True only on the files or duplicates tool, with a scan result and at least one selected
        /// row. It does not look at the row Tags; SelectedFilePaths filters those later.
        /// </summary>
        private bool CanActOnSelectedFiles()
        {
            var toolModule = currentModule == "tools" ? currentToolModule : currentModule;
            return lastScan != null && (toolModule == "files" || toolModule == "duplicates") && grid.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Deletes user temp files older than one day. The user confirms with the temp path shown,
        /// the deletion runs on a worker thread, and a summary box reports the file count and bytes
        /// freed. A rescan then updates the sizes and the score. Nothing happens without a scan
        /// result or without a Yes.
        /// </summary>
        private async Task CleanUserTempAsync()
        {
            if (lastScan == null)
            {
                return;
            }

            string tempPath = Path.GetTempPath();
            DialogResult confirmation = MessageBox.Show(
                this,
                T("confirmTemp") + Environment.NewLine + Environment.NewLine + tempPath,
                T("confirmTitle"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (confirmation != DialogResult.Yes)
            {
                return;
            }

            ToggleBusy(true, T("cleaning"));
            try
            {
                // CleanDirectory swallows its own errors, so the worker returns partial counts
                // rather than throwing.
                CleanResult result = await Task.Run<CleanResult>(delegate
                {
                    // The cutoff is 24 hours before the click. A file last written 30 hours ago is
                    // deleted; one written 2 hours ago is kept.
                    return CleanDirectory(tempPath, DateTime.Now.AddDays(-1));
                });

                MessageBox.Show(
                    this,
                    T("cleanDone") + Environment.NewLine + T("deletedFiles") + " " + result.FilesDeleted + Environment.NewLine + T("freedSpace") + " " + FormatBytes(result.BytesFreed),
                    "TalbeRix",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                // The rescan refreshes the temp size and the score. It runs its own busy toggle,
                // and this finally keeps the status it set.
                await RunScanAsync();
            }
            finally
            {
                ToggleBusy(false, statusLabel.Text);
            }
        }

        /// <summary>
        /// Sends the selected files to the recycle bin. SelectedFilePaths drops rows whose file no
        /// longer exists. The confirmation shows the file count and total size, and the deletion
        /// runs on a worker thread that counts failures per file. A summary box follows, then a
        /// rescan refreshes the lists, which would otherwise still show the deleted files.
        /// </summary>
        private async Task DeleteSelectedLargeFilesAsync()
        {
            List<string> paths = SelectedFilePaths();
            if (paths.Count == 0)
            {
                return;
            }

            // Sizes are read again from disk rather than taken from the scan; a file that cannot
            // be read counts as 0 bytes.
            long totalSize = paths.Sum(delegate(string path) { try { return new FileInfo(path).Length; } catch { return 0L; } });
            DialogResult confirmation = MessageBox.Show(
                this,
                T("confirmDeleteFiles") + Environment.NewLine + paths.Count + " " + T("files") + " - " + FormatBytes(totalSize),
                T("confirmTitle"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);
            if (confirmation != DialogResult.Yes)
            {
                return;
            }

            ToggleBusy(true, T("deleting"));
            int deleted = 0;
            int failed = 0;
            // deleted and failed are written on the worker thread and read only after the await
            // has completed.
            await Task.Run(delegate
            {
                foreach (string path in paths)
                {
                    try
                    {
                        // A file that vanished after the selection is skipped and counted as
                        // neither deleted nor failed.
                        if (File.Exists(path))
                        {
                            // The Visual Basic FileSystem call goes through the shell, which makes
                            // the recycle bin option possible. OnlyErrorDialogs shows shell
                            // dialogs only when a problem occurs. Any exception from this call is
                            // counted as a failure.
                            FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                            deleted++;
                        }
                    }
                    catch
                    {
                        failed++;
                    }
                }
            });

            MessageBox.Show(
                this,
                T("deleteDone") + Environment.NewLine + T("deletedFiles") + " " + deleted + Environment.NewLine + T("failedFiles") + " " + failed,
                "TalbeRix",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            // The rescan runs its own ToggleBusy pair, which re-enables the buttons disabled
            // above.
            await RunScanAsync();
        }

        /// <summary>
        /// Collects the file paths stored in the Tags of the selected rows. Rows without a path and
        /// paths whose file no longer exists are skipped. Rows from other views have no Tag and
        /// yield nothing.
        /// </summary>
        private List<String> SelectedFilePaths()
        {
            var paths = new List<String>();
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                string path = row.Tag as string;
                if (!String.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    paths.Add(path);
                }
            }
            // Duplicates are removed ignoring case, matching how Windows compares paths, so
            // "C:\A.iso" and "c:\a.ISO" are sent once.
            return paths.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Opens Explorer with the first usable selected file highlighted, or asks for a selection
        /// when there is none.
        /// </summary>
        private void OpenSelectedFolder()
        {
            string path = SelectedFilePaths().FirstOrDefault();
            if (String.IsNullOrWhiteSpace(path))
            {
                MessageBox.Show(this, T("selectFileFirst"), "TalbeRix", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The /select, switch opens the parent folder with the file selected. The path is
            // wrapped in quotes so that spaces do not split the argument.
            Process.Start(new ProcessStartInfo("explorer.exe", "/select,\"" + path + "\"") { UseShellExecute = false });
        }

        /// <summary>
        /// Tries the Settings page for installed apps through its ms-settings URI, then the classic
        /// Programs and Features applet. If both fail, it tells the user. Shell execution lets
        /// Windows resolve the URI and the .cpl name.
        /// </summary>
        private void OpenProgramsAndFeatures()
        {
            try
            {
                Process.Start(new ProcessStartInfo("ms-settings:appsfeatures") { UseShellExecute = true });
            }
            catch
            {
                try
                {
                    Process.Start(new ProcessStartInfo("appwiz.cpl") { UseShellExecute = true });
                }
                catch
                {
                    MessageBox.Show(this, T("cannotOpenSettings"), "TalbeRix", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Opens the support web address with the default handler through the shell. If that fails,
        /// the address is shown in a message box so it can be typed by hand.
        /// </summary>
        private void OpenLannoroSite()
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://lannoro.example") { UseShellExecute = true });
            }
            catch
            {
                MessageBox.Show(this, "https://lannoro.example", "TalbeRix", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The same save as after a scan, but with the confirmation box and an attempt to open the
        /// file.
        /// </summary>
        private void ExportReport()
        {
            SaveReport(true);
        }

        /// <summary>
        /// Reports go to Documents\TalbeRix with a name stamped to the second. Two saves in the
        /// same second write to the same file.
        /// </summary>
        private String SaveReport(bool showConfirmation)
        {
            // Without a scan there is nothing to report, and callers get null.
            if (lastScan == null)
            {
                return null;
            }

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TalbeRix");
            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // save costs nothing.
            Directory.CreateDirectory(folder);
            string reportPath = Path.Combine(folder, "TalbeRix-Report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".html");
            // The content is written as UTF-8, matching the charset declared in the page head.
            File.WriteAllText(reportPath, BuildReportHtml(), Encoding.UTF8);
            // Both the automatic and the manual saves are logged, with the full path as the
            // result.
            AddHistory(T("historyReport"), reportPath);

            if (showConfirmation)
            {
                MessageBox.Show(this, T("reportCreated") + Environment.NewLine + reportPath, "TalbeRix", MessageBoxButtons.OK, MessageBoxIcon.Information);
                try
                {
                    Process.Start(reportPath);
                }
                catch
                {
                    // The report is saved even if no browser is associated with .html files.
                }
            }
            return reportPath;
        }

        /// <summary>
        /// Builds a self-contained HTML page from lastScan. It contains an inline style sheet, the
        /// score badge, a summary table, up to 20 rows each of large files, duplicates and
        /// programs, the ten recommendations and a support note. Text values pass through Html for
        /// escaping; numbers are written as they are. lastScan is read without a null check, so
        /// callers must make sure a scan exists, as SaveReport does.
        /// </summary>
        private string BuildReportHtml()
        {
            var html = new StringBuilder();
            html.AppendLine("<!doctype html><html><head><meta charset=\"utf-8\"><title>TalbeRix Report</title>");
            html.AppendLine("<style>body{font-family:Segoe UI,Arial,sans-serif;margin:32px;color:#101828}h1{color:#06183b}table{border-collapse:collapse;width:100%;margin:18px 0}th{background:#06183b;color:white;text-align:left}td,th{padding:9px;border:1px solid #d8e0eb}.muted{color:#667085}.pill{display:inline-block;padding:5px 9px;background:#edf3ff;color:#246bfe;border-radius:8px;font-weight:700}</style>");
            html.AppendLine("</head><body>");
            html.AppendLine("<h1>TalbeRix</h1>");
            // The "F" format gives the full date and long time in the current culture, so its
            // wording follows the system settings rather than currentLang.
            html.AppendLine("<p class=\"muted\">" + Html(T("reportGenerated")) + " " + Html(DateTime.Now.ToString("F")) + "</p>");
            html.AppendLine("<p><span class=\"pill\">" + Html(T("score")) + ": " + lastScan.Score + "/100</span></p>");
            html.AppendLine("<h2>" + Html(T("overviewTitle")) + "</h2><table><tr><th>" + Html(T("colZone")) + "</th><th>" + Html(T("colResult")) + "</th></tr>");
            html.AppendLine("<tr><td>" + Html(T("memory")) + "</td><td>" + (lastScan.Memory.TotalBytes > 0 ? lastScan.Memory.UsedPercent + "%" : Html(T("unknown"))) + "</td></tr>");
            html.AppendLine("<tr><td>" + Html(T("largeFiles")) + "</td><td>" + lastScan.LargeFiles.Count + "</td></tr>");
            html.AppendLine("<tr><td>" + Html(T("duplicates")) + "</td><td>" + lastScan.Duplicates.Count + "</td></tr>");
            html.AppendLine("<tr><td>" + Html(T("startup")) + "</td><td>" + lastScan.StartupItems.Count + "</td></tr>");
            html.AppendLine("<tr><td>" + Html(T("security")) + "</td><td>" + Html(BuildSecurityShortText()) + "</td></tr>");
            html.AppendLine("<tr><td>Windows Update</td><td>" + Html(lastScan.Updates.Status) + "</td></tr>");
            html.AppendLine("</table>");
            // Take(20) keeps each detail table to its first 20 entries. These are the largest,
            // because the scan lists are sorted by size in descending order.
            AppendReportTable(html, T("largeFiles"), new[] { T("colFile"), T("colSize"), T("colLocation") }, lastScan.LargeFiles.Take(20).Select(delegate(FileItem file) { return new[] { file.Name, FormatBytes(file.Size), file.Path }; }));
            AppendReportTable(html, T("duplicates"), new[] { T("colFile"), T("colSize"), T("colLocation") }, lastScan.Duplicates.Take(20).Select(delegate(FileItem file) { return new[] { file.Name, FormatBytes(file.Size), file.Path }; }));
            AppendReportTable(html, T("apps"), new[] { T("colProgram"), T("colSize"), T("colPublisher") }, lastScan.Apps.Take(20).Select(delegate(AppInfo app) { return new[] { app.Name, app.SizeKb > 0 ? FormatBytes(app.SizeKb * 1024) : T("unknown"), app.Publisher }; }));
            AppendReportTable(html, T("nav_recommendations"), new[] { T("colZone"), T("colAdvice"), T("colAction") }, BuildGeneralRecommendations());
            html.AppendLine("<h2>" + Html(T("remoteSupport")) + "</h2><p>" + Html(T("remoteSupportReportText")) + "</p>");
            html.AppendLine("</body></html>");
            return html.ToString();
        }

        /// <summary>
        /// Writes an h2 title and a table with one header row and one row per string array,
        /// escaping each cell. Rows may have any length, and an empty sequence still produces the
        /// header row.
        /// </summary>
        private static void AppendReportTable(StringBuilder html, string title, string[] headers, IEnumerable<string[]> rows)
        {
            html.AppendLine("<h2>" + Html(title) + "</h2><table><tr>");
            foreach (string header in headers)
            {
                html.AppendLine("<th>" + Html(header) + "</th>");
            }
            html.AppendLine("</tr>");
            foreach (string[] row in rows)
            {
                html.AppendLine("<tr>");
                foreach (string cell in row)
                {
                    html.AppendLine("<td>" + Html(cell) + "</td>");
                }
                html.AppendLine("</tr>");
            }
            html.AppendLine("</table>");
        }

        /// <summary>
        /// Escapes the four characters that matter in element text and double-quoted attribute
        /// values. The ampersand is replaced first; otherwise the "&amp;" inside "&amp;lt;" would
        /// be escaped a second time. For example, "A&lt;B &amp; C" becomes "A&amp;lt;B &amp;amp;
        /// C". Null becomes an empty string.
        /// </summary>
        private static string Html(string text)
        {
            if (text == null)
            {
                return "";
            }
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// Asks first, then creates a restore point on a worker thread, logs the outcome to history
        /// and reports it in a message box.
        /// </summary>
        private async Task CreateRestorePointAsync()
        {
            DialogResult confirmation = MessageBox.Show(this, T("restoreConfirm"), T("confirmTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirmation != DialogResult.Yes)
            {
                return;
            }

            ToggleBusy(true, T("restoreCreating"));
            try
            {
                // TryCreateRestorePoint catches its own exceptions, so the worker returns false
                // instead of faulting the task.
                bool created = await Task.Run<bool>(delegate { return TryCreateRestorePoint(); });
                AddHistory(T("historyRestore"), created ? T("success") : T("failed"));
                MessageBox.Show(
                    this,
                    created ? T("restoreCreated") : T("restoreFailed"),
                    "TalbeRix",
                    MessageBoxButtons.OK,
                    created ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
            finally
            {
                // The status is chosen again here instead of reusing statusLabel.Text, which would
                // keep the "creating" message.
                ToggleBusy(false, lastScan == null ? T("ready") : T("scanDone"));
            }
        }

        /// <summary>
        /// Calls the CreateRestorePoint method of the SystemRestore WMI class in root\default, with
        /// a fixed description and the type and event codes shown. It returns true only when the
        /// call reports a ReturnValue of 0; any exception gives false.
        /// </summary>
        private static bool TryCreateRestorePoint()
        {
            try
            {
                using (var manager = new ManagementClass(@"root\default", "SystemRestore", null))
                {
                    ManagementBaseObject inParams = manager.GetMethodParameters("CreateRestorePoint");
                    inParams["Description"] = "TalbeRix";
                    inParams["RestorePointType"] = 0;
                    inParams["EventType"] = 100;
                    ManagementBaseObject output = manager.InvokeMethod("CreateRestorePoint", inParams, null);
                    // A null output and a nonzero ReturnValue both count as failure.
                    return output != null && Convert.ToInt32(output["ReturnValue"]) == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Points to history.tsv in an app folder under the roaming application data folder. The
        /// folder is created on every call, so callers can write to the path straight away.
        /// </summary>
        private static string HistoryPath()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalbeRix");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "history.tsv");
        }

        /// <summary>
        /// Appends one line: a sortable local timestamp in the "s" format, a tab, the action, a tab
        /// and the result. Tabs inside the result become spaces so the line still splits into three
        /// fields. Every exception is swallowed, so a failed write does not interrupt the action
        /// that logged it.
        /// </summary>
        private static void AddHistory(string action, string result)
        {
            try
            {
                File.AppendAllText(HistoryPath(), DateTime.Now.ToString("s") + "\t" + action + "\t" + result.Replace("\t", " ") + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns up to 100 entries, newest first: the whole file is read, reversed and cut to 100
        /// lines. Lines with fewer than three tab-separated fields are skipped and extra fields are
        /// ignored. A read error gives an empty list.
        /// </summary>
        private static List<HistoryItem> ReadHistory()
        {
            var items = new List<HistoryItem>();
            try
            {
                string path = HistoryPath();
                if (!File.Exists(path))
                {
                    return items;
                }
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8).Reverse().Take(100))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length >= 3)
                    {
                        items.Add(new HistoryItem { Date = parts[0], Action = parts[1], Result = parts[2] });
                    }
                }
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Builds the overview pane text: the title, the score out of 100, memory, temp size, the
        /// counts of large files and startup items, the protection summary, and a closing principle
        /// line.
        /// </summary>
        private string BuildOverviewText()
        {
            var parts = new List<string>();
            parts.Add(T("overviewTitle"));
            parts.Add("");
            parts.Add(T("score") + ": " + lastScan.Score + "/100");
            parts.Add(T("memory") + ": " + (lastScan.Memory.TotalBytes > 0 ? lastScan.Memory.UsedPercent + "%" : T("unknown")));
            parts.Add(T("temporary") + ": " + FormatBytes(lastScan.TempBytes));
            parts.Add(T("largeFiles") + ": " + lastScan.LargeFiles.Count);
            parts.Add(T("startup") + ": " + lastScan.StartupItems.Count);
            parts.Add(T("security") + ": " + BuildSecurityShortText());
            parts.Add("");
            parts.Add(T("overviewPrinciple"));
            return String.Join(Environment.NewLine, parts.ToArray());
        }

        /// <summary>
        /// Returns a one-line protection status with a fixed precedence. A count of products comes
        /// first if any were found; otherwise "Windows Defender" plus the lowercased running label
        /// when the service runs; otherwise the attention text. For example, one product plus a
        /// running Defender gives "1 protection(s)" in English.
        /// </summary>
        private string BuildSecurityShortText()
        {
            if (lastScan.Security.Products.Count > 0)
            {
                return lastScan.Security.Products.Count + " " + T("protections");
            }
            if (lastScan.Security.DefenderRunning)
            {
                return "Windows Defender " + T("running").ToLowerInvariant();
            }
            return T("securityAttention");
        }

        /// <summary>
        /// Picks one of four messages from two facts, the product count and whether Defender runs:
        /// neither, both, Defender only, or other products only.
        /// </summary>
        private string BuildSecurityRecommendation()
        {
            var parts = new List<string>();
            parts.Add(T("securityTitle"));
            parts.Add("");
            if (lastScan.Security.Products.Count == 0 && !lastScan.Security.DefenderRunning)
            {
                parts.Add(T("securityNoAv"));
            }
            else if (lastScan.Security.Products.Count > 0 && lastScan.Security.DefenderRunning)
            {
                parts.Add(T("securityBoth"));
            }
            else if (lastScan.Security.DefenderRunning)
            {
                parts.Add(T("securityDefenderOk"));
            }
            else
            {
                parts.Add(T("securityThirdParty"));
            }
            return String.Join(Environment.NewLine, parts.ToArray());
        }

        /// <summary>
        /// Reads total and free physical memory from Win32_OperatingSystem. WMI reports both in
        /// kilobytes, so each is multiplied by 1024. Only the first returned object is used. If the
        /// query fails or returns nothing, a new MemoryInfo is returned, and the views show memory
        /// as unknown whenever its TotalBytes is not above zero.
        /// </summary>
        private static MemoryInfo ReadMemoryInfo()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        long totalKb = Convert.ToInt64(item["TotalVisibleMemorySize"]);
                        long freeKb = Convert.ToInt64(item["FreePhysicalMemory"]);
                        return new MemoryInfo { TotalBytes = totalKb * 1024, FreeBytes = freeKb * 1024 };
                    }
                }
            }
            catch
            {
            }
            return new MemoryInfo();
        }

        /// <summary>
        /// Lists running processes with their working set and keeps the 45 largest. Reading a
        /// process's name or memory can throw, for example after the process has exited; such
        /// processes are left out.
        /// </summary>
        private static List<ProcessInfo> ReadTopProcesses()
        {
            var list = new List<ProcessInfo>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    list.Add(new ProcessInfo { Name = process.ProcessName, Id = process.Id, MemoryBytes = process.WorkingSet64 });
                }
                catch
                {
                }
            }
            return list.Where(delegate(ProcessInfo item) { return item != null; }).OrderByDescending(delegate(ProcessInfo item) { return item.MemoryBytes; }).Take(45).ToList();
        }

        /// <summary>
        /// Collects fixed drives that are ready, with their total size and the free space available
        /// to the current user.
        /// </summary>
        private static List<DriveInfoItem> ReadDrives()
        {
            var drives = new List<DriveInfoItem>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady || drive.DriveType != DriveType.Fixed)
                {
                    continue;
                }
                drives.Add(new DriveInfoItem { Name = drive.Name, TotalBytes = drive.TotalSize, FreeBytes = drive.AvailableFreeSpace });
            }
            return drives;
        }

        /// <summary>
        /// Walks the user folders for files of at least minimumSize bytes and keeps the 80 largest.
        /// The scan passes 100 MiB, so a 99 MiB video is not listed.
        /// </summary>
        private static List<FileItem> ReadLargeFiles(long minimumSize)
        {
            var results = new List<FileItem>();
            foreach (string folder in UserScanFolders())
            {
                EnumerateLargeFiles(folder, results, minimumSize);
            }
            return results.OrderByDescending(delegate(FileItem file) { return file.Size; }).Take(80).ToList();
        }

        /// <summary>
        /// Finds files of at least minimumSize that share a name (ignoring case) and a size. Within
        /// each group the paths are sorted and the first one is treated as the original, so only
        /// the extra copies are listed: three copies of a file yield two rows. The 80 largest
        /// copies are kept. Contents are not compared, so different files with the same name and
        /// size also match.
        /// </summary>
        private static List<FileItem> ReadPotentialDuplicates(long minimumSize)
        {
            var candidates = new List<FileItem>();
            foreach (string folder in UserScanFolders())
            {
                EnumerateLargeFiles(folder, candidates, minimumSize);
            }

            // The key joins the lowercased name and the size with "|", for example
            // "setup.exe|73400320", so equal names with different sizes fall into different
            // groups.
            return candidates
                .GroupBy(delegate(FileItem file) { return file.Name.ToLowerInvariant() + "|" + file.Size; })
                .Where(delegate(IGrouping<string, FileItem> group) { return group.Count() > 1; })
                .SelectMany(delegate(IGrouping<string, FileItem> group) { return group.OrderBy(delegate(FileItem file) { return file.Path; }).Skip(1); })
                .OrderByDescending(delegate(FileItem file) { return file.Size; })
                .Take(80)
                .ToList();
        }

        /// <summary>
        /// Distinct removes entries that point to the same folder, and a folder that lies inside
        /// another folder of the list is left out, for example when Pictures is inside Documents,
        /// so every file is walked once.
        /// </summary>
        private static IEnumerable<string> UserScanFolders()
        {
            // Environment.SpecialFolder has no entry for Downloads, so that path is built from the
            // profile folder; the other four are known folders.
            string[] folders = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads",
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
            };
            // Folders that do not exist are dropped, and entries that resolve to the same path are
            // merged ignoring case.
            var existing = folders.Where(Directory.Exists).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            return existing.Where(delegate(string folder)
            {
                return !existing.Any(delegate(string other) { return folder.Length > other.Length && folder.StartsWith(other, StringComparison.OrdinalIgnoreCase) && (folder[other.Length] == '\\' || folder[other.Length] == '/'); });
            });
        }

        /// <summary>
        /// Recursively adds every file of at least minimumSize under folder to results. Each file
        /// is read in its own try, so one locked or vanished file does not stop the others. An
        /// error while listing a folder, such as denied access, silently skips the rest of that
        /// folder and its subfolders.
        /// </summary>
        private static void EnumerateLargeFiles(string folder, List<FileItem> results, long minimumSize)
        {
            try
            {
                foreach (string path in Directory.EnumerateFiles(folder))
                {
                    try
                    {
                        var info = new FileInfo(path);
                        if (info.Length >= minimumSize)
                        {
                            results.Add(new FileItem { Name = info.Name, Path = info.FullName, Size = info.Length });
                        }
                    }
                    catch
                    {
                    }
                }
                // The files of this folder are handled before recursing into its subfolders.
                foreach (string child in Directory.EnumerateDirectories(folder))
                {
                    EnumerateLargeFiles(child, results, minimumSize);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists installed programs from three Uninstall registry keys: the machine key, the
        /// machine key's WOW6432Node view for 32-bit programs, and the per-user key. Entries with
        /// the same display name are merged, keeping the one with the largest estimated size. The
        /// result is sorted by size, then by name, and cut to 90.
        /// </summary>
        private static List<AppInfo> ReadInstalledApps()
        {
            var apps = new List<AppInfo>();
            ReadAppsFromRegistry(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", apps);
            ReadAppsFromRegistry(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", apps);
            ReadAppsFromRegistry(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", apps);
            return apps.Where(delegate(AppInfo app) { return !String.IsNullOrWhiteSpace(app.Name); })
                .GroupBy(delegate(AppInfo app) { return app.Name; })
                .Select(delegate(IGrouping<string, AppInfo> group) { return group.OrderByDescending(delegate(AppInfo app) { return app.SizeKb; }).First(); })
                .OrderByDescending(delegate(AppInfo app) { return app.SizeKb; })
                .ThenBy(delegate(AppInfo app) { return app.Name; })
                .Take(90)
                .ToList();
        }

        /// <summary>
        /// Reads the DisplayName, Publisher and EstimatedSize of each subkey into apps, skipping
        /// subkeys without a display name. A missing key returns quietly. Any other error stops
        /// reading this key but keeps what was already added.
        /// </summary>
        private static void ReadAppsFromRegistry(RegistryKey root, string path, List<AppInfo> apps)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    if (key == null)
                    {
                        return;
                    }
                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                        {
                            if (subKey == null)
                            {
                                continue;
                            }
                            string name = Convert.ToString(subKey.GetValue("DisplayName"));
                            if (String.IsNullOrWhiteSpace(name))
                            {
                                continue;
                            }
                            long sizeKb = 0;
                            object size = subKey.GetValue("EstimatedSize");
                            if (size != null)
                            {
                                // TryParse sets sizeKb to 0 when the value is not a number, and
                                // that later shows as an unknown size.
                                Int64.TryParse(size.ToString(), out sizeKb);
                            }
                            apps.Add(new AppInfo
                            {
                                Name = name,
                                Publisher = Convert.ToString(subKey.GetValue("Publisher")),
                                SizeKb = sizeKb
                            });
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gathers startup entries from the user and machine Run keys and from the user and common
        /// Startup folders, then sorts them by name. The source labels are fixed English strings
        /// and are not translated.
        /// </summary>
        private static List<StartupInfo> ReadStartupItems()
        {
            var items = new List<StartupInfo>();
            ReadStartupRegistry(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "HKCU Run", items);
            ReadStartupRegistry(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "HKLM Run", items);
            string[] folders = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup)
            };
            foreach (string folder in folders.Where(Directory.Exists))
            {
                try
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        items.Add(new StartupInfo { Name = Path.GetFileName(file), Source = "Startup folder", Command = file });
                    }
                }
                catch
                {
                }
            }
            return items.OrderBy(delegate(StartupInfo item) { return item.Name; }).ToList();
        }

        /// <summary>
        /// Adds one entry per value under the Run key, with the value name as Name and its data as
        /// Command. Errors are swallowed, so an unreadable key adds nothing.
        /// </summary>
        private static void ReadStartupRegistry(RegistryKey root, string path, string source, List<StartupInfo> items)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    if (key == null)
                    {
                        return;
                    }
                    foreach (string name in key.GetValueNames())
                    {
                        items.Add(new StartupInfo { Name = name, Source = source, Command = Convert.ToString(key.GetValue(name)) });
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the protection picture from two independent WMI reads: the antivirus products
        /// registered in root\SecurityCenter2, then the state of the WinDefend service. Each read
        /// has its own try, so a failure in the first still lets Defender be checked. The
        /// recommendation texts are translated here, at scan time.
        /// </summary>
        private SecurityInfo ReadSecurityInfo()
        {
            var info = new SecurityInfo();
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\SecurityCenter2", "SELECT displayName, productState FROM AntiVirusProduct"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        string name = Convert.ToString(item["displayName"]);
                        // Products without a display name are left out.
                        if (String.IsNullOrWhiteSpace(name))
                        {
                            continue;
                        }
                        // A product whose state cannot be read is still listed as enabled. Else
                        // the real-time protection bit 0x1000 of productState says whether it is on.
                        bool enabled = true;
                        try
                        {
                            int state = Convert.ToInt32(item["productState"]);
                            enabled = (state & 0x1000) != 0;
                        }
                        catch
                        {
                        }
                        info.Products.Add(new AntivirusProduct
                        {
                            Name = name,
                            Enabled = enabled,
                            Recommendation = enabled ? T("avOk") : T("avCheck")
                        });
                    }
                }
            }
            catch
            {
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name, State FROM Win32_Service WHERE Name='WinDefend'"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        // Finding the service marks Defender as installed. It counts as running
                        // only when its state is "Running", compared ignoring case. With no
                        // matching service neither flag is set here.
                        info.DefenderInstalled = true;
                        info.DefenderRunning = String.Equals(Convert.ToString(item["State"]), "Running", StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch
            {
            }
            // Three outcomes: running, installed but stopped, or not found.
            info.DefenderRecommendation = info.DefenderInstalled
                ? (info.DefenderRunning ? T("defenderOk") : T("defenderStoppedAdvice"))
                : T("defenderMissingAdvice");
            return info;
        }

        /// <summary>
        /// Counts pending software updates through the Windows Update Agent COM API, created
        /// late-bound from its ProgID so that no interop assembly is needed. The reboot flag is
        /// read first, outside the try, so it is kept even when the update search fails.
        /// </summary>
        private UpdateInfo ReadWindowsUpdateInfo()
        {
            var info = new UpdateInfo();
            info.RebootPending = IsRebootPending();
            try
            {
                var updateSessionType = Type.GetTypeFromProgID("Microsoft.Update.Session");
                if (updateSessionType == null)
                {
                    // Throwing here sends a missing COM registration to the same catch as any
                    // later failure.
                    throw new InvalidOperationException();
                }
                object session = Activator.CreateInstance(updateSessionType);
                object searcher = updateSessionType.InvokeMember("CreateUpdateSearcher", System.Reflection.BindingFlags.InvokeMethod, null, session, null);
                // The search criteria ask for software updates that are not yet installed.
                object result = searcher.GetType().InvokeMember("Search", System.Reflection.BindingFlags.InvokeMethod, null, searcher, new object[] { "IsInstalled=0 and Type='Software'" });
                object updates = result.GetType().InvokeMember("Updates", System.Reflection.BindingFlags.GetProperty, null, result, null);
                int count = Convert.ToInt32(updates.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, updates, null));
                info.PendingCount = count;
                // For example, 3 pending updates give "3 update(s) available" in English.
                info.Status = count == 0 ? T("updatesOk") : count + " " + T("updatesPending");
                info.Recommendation = count == 0 ? T("updatesOkAdvice") : T("updatesAdvice");
            }
            catch
            {
                // -1 keeps an unavailable check apart from a PC with no pending update.
                info.PendingCount = -1;
                info.Status = T("updatesUnavailable");
                info.Recommendation = T("updatesUnavailableAdvice");
            }
            return info;
        }

        /// <summary>
        /// Reports a pending restart when either of two servicing registry keys exists; only their
        /// presence is checked, not their values. Any error is treated as no restart pending.
        /// </summary>
        private static bool IsRebootPending()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Sums the sizes of all files under path, recursively. An unreadable file counts as 0, and
        /// an unreadable folder contributes only what was summed before the error. The total can
        /// therefore fall short of the real size, but no error escapes the call.
        /// </summary>
        private static long DirectorySizeSafe(string path)
        {
            long size = 0;
            try
            {
                foreach (string file in Directory.EnumerateFiles(path))
                {
                    try
                    {
                        size += new FileInfo(file).Length;
                    }
                    catch
                    {
                    }
                }
                foreach (string child in Directory.EnumerateDirectories(path))
                {
                    size += DirectorySizeSafe(child);
                }
            }
            catch
            {
            }
            return size;
        }

        /// <summary>
        /// Deletes files under path whose last write time is at or before olderThan, recursing into
        /// subfolders and adding their counts and bytes to the result. A subfolder is removed once
        /// it is empty after processing. The root folder itself is kept.
        /// </summary>
        private static CleanResult CleanDirectory(string path, DateTime olderThan)
        {
            var result = new CleanResult();
            try
            {
                foreach (string file in Directory.EnumerateFiles(path))
                {
                    try
                    {
                        var info = new FileInfo(file);
                        // Newer files are skipped; a file written exactly at the cutoff is
                        // deleted.
                        if (info.LastWriteTime > olderThan)
                        {
                            continue;
                        }
                        // The size is captured before the delete, because afterwards FileInfo
                        // cannot report it.
                        long size = info.Length;
                        // Resetting the attributes clears read-only, which would otherwise make
                        // Delete throw.
                        info.Attributes = FileAttributes.Normal;
                        info.Delete();
                        result.FilesDeleted++;
                        result.BytesFreed += size;
                    }
                    catch
                    {
                    }
                }
                foreach (string child in Directory.EnumerateDirectories(path))
                {
                    var childResult = CleanDirectory(child, olderThan);
                    result.FilesDeleted += childResult.FilesDeleted;
                    result.BytesFreed += childResult.BytesFreed;
                    try
                    {
                        // The non-recursive delete runs only on a folder found empty. If an entry
                        // appears in between, Delete throws and the catch keeps the folder.
                        if (!Directory.EnumerateFileSystemEntries(child).Any())
                        {
                            Directory.Delete(child, false);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Runs the readers one after another on the calling thread and fills a new ScanResult;
        /// RunScanAsync calls it through Task.Run. The score is computed last because it reads the
        /// other parts. The two file walks cover the same folders separately, with 100 MiB as the
        /// threshold for large files and 50 MiB for duplicate candidates.
        /// </summary>
        private ScanResult ScanComputer()
        {
            var result = new ScanResult();
            result.Memory = ReadMemoryInfo();
            result.Processes = ReadTopProcesses();
            result.Drives = ReadDrives();
            result.TempBytes = DirectorySizeSafe(Path.GetTempPath());
            // 100L * 1024 * 1024 is 104,857,600 bytes. The L suffix keeps the multiplication in
            // long arithmetic.
            result.LargeFiles = ReadLargeFiles(100L * 1024 * 1024);
            result.Duplicates = ReadPotentialDuplicates(50L * 1024 * 1024);
            result.Apps = ReadInstalledApps();
            result.StartupItems = ReadStartupItems();
            result.Security = ReadSecurityInfo();
            result.Updates = ReadWindowsUpdateInfo();
            result.Score = CalculateScore(result);
            return result;
        }

        /// <summary>
        /// Starts at 100 and subtracts penalties: memory above 85% (18) or above 70% (8); temp
        /// above 10 GiB (12) or 3 GiB (6); more than 15 (12) or more than 8 (6) startup items; more
        /// than 30 large files (8); more than 15 duplicates (5); pending updates (6); pending
        /// reboot (5); and no product with Defender stopped (18). The result is clamped to 35..100.
        /// Example: 90% memory, 4 GiB temp and 10 startup items give 100 - 18 - 6 - 6 = 70. All
        /// penalties together subtract 84, so the floor of 35 applies.
        /// </summary>
        private static int CalculateScore(ScanResult result)
        {
            int score = 100;
            if (result.Memory.UsedPercent > 85) score -= 18;
            else if (result.Memory.UsedPercent > 70) score -= 8;
            if (result.TempBytes > 10L * 1024 * 1024 * 1024) score -= 12;
            else if (result.TempBytes > 3L * 1024 * 1024 * 1024) score -= 6;
            if (result.StartupItems.Count > 15) score -= 12;
            else if (result.StartupItems.Count > 8) score -= 6;
            if (result.LargeFiles.Count > 30) score -= 8;
            if (result.Duplicates.Count > 15) score -= 5;
            // A failed update check sets PendingCount to -1, which this test does not penalise.
            if (result.Updates.PendingCount > 0) score -= 6;
            if (result.Updates.RebootPending) score -= 5;
            if (result.Security.Products.Count == 0 && !result.Security.DefenderRunning) score -= 18;
            return Math.Max(35, Math.Min(100, score));
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the largest unit is reached. Bytes are
        /// printed with no decimals and larger units with one. The unit names are the French ones,
        /// whatever the language. Example: 1536 gives "1.5 Ko" and 1023 gives "1023 o". The decimal
        /// separator follows the current culture.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            string[] suffixes = { "o", "Ko", "Mo", "Go", "To" };
            double value = bytes;
            int suffixIndex = 0;
            // The index check stops at the last unit, so 2048 binary terabytes print as "2048.0
            // To".
            while (value >= 1024 && suffixIndex < suffixes.Length - 1)
            {
                value /= 1024;
                suffixIndex++;
            }
            return value.ToString(suffixIndex == 0 ? "0" : "0.0") + " " + suffixes[suffixIndex];
        }

        /// <summary>
        /// Looks up a translation using currentLang: "es" and "en" use their own tables and any
        /// other code uses French. TextEs and TextEn fall back to TextFr for keys they lack, and
        /// TextFr returns the key itself, so a key missing everywhere, such as "foo", shows as
        /// "foo".
        /// </summary>
        private string T(string key)
        {
            if (currentLang == "es")
            {
                return TextEs(key);
            }
            if (currentLang == "en")
            {
                return TextEn(key);
            }
            return TextFr(key);
        }

        /// <summary>
        /// The French table is the base: the other tables fall back to it, and its default returns
        /// the key unchanged so that a missing text stays visible.
        /// </summary>
        private static string TextFr(string key)
        {
            switch (key)
            {
                case "subtitle": return "Assistant Windows";
                case "safetyNote": return "Les suppressions demandent confirmation. Les gros fichiers vont dans la corbeille.";
                case "scanButton": return "Analyser le PC";
                case "requestSupport": return "Demander assistance";
                case "cleanTemp": return "Nettoyer les temporaires";
                case "deleteSelected": return "Supprimer la sélection";
                case "openFolder": return "Ouvrir dossier";
                case "openUninstall": return "Désinstaller...";
                case "exportReport": return "Exporter rapport";
                case "restorePoint": return "Point restauration";
                case "score": return "Score PC";
                case "memory": return "Mémoire";
                case "space": return "Espace";
                case "startup": return "Démarrage";
                case "security": return "Sécurité";
                case "apps": return "Programmes";
                case "largeFiles": return "Fichiers volumineux";
                case "temporary": return "Temporaires";
                case "scoreSub": return "état général";
                case "memorySub": return "RAM utilisée";
                case "spaceSub": return "à vérifier";
                case "startupSub": return "éléments actifs";
                // The "nav_" keys are looked up by joining the prefix with a module code, so a new
                // page code needs a key here.
                case "nav_overview": return "Vue d'ensemble";
                case "nav_scan": return "Scan";
                case "nav_tools": return "Outils";
                case "nav_options": return "Options";
                case "nav_memory": return "Mémoire";
                case "nav_files": return "Gros fichiers";
                case "nav_apps": return "Programmes";
                case "nav_startup": return "Démarrage";
                case "nav_security": return "Sécurité";
                case "nav_duplicates": return "Doublons";
                case "nav_updates": return "Mises à jour";
                case "nav_recommendations": return "Recommandations";
                case "nav_cleanup": return "Nettoyage sûr";
                case "nav_history": return "Historique";
                case "nav_support": return "Assistance à distance";
                // The "tool_" keys are built the same way from tool codes, by UpdateToolMenuState
                // and ApplyLanguage.
                case "tool_overview": return "Résumé technique";
                case "tool_memory": return "Mémoire";
                case "tool_files": return "Gros fichiers";
                case "tool_apps": return "Programmes";
                case "tool_startup": return "Démarrage";
                case "tool_security": return "Sécurité";
                case "tool_duplicates": return "Doublons";
                case "tool_updates": return "Mises à jour";
                case "tool_recommendations": return "Recommandations";
                case "tool_cleanup": return "Nettoyage sûr";
                case "tool_history": return "Historique";
                // "ready" and "scanDone" double as status texts that ApplyLanguage chooses again
                // on every language switch.
                case "ready": return "Prêt. Clique sur Analyser le PC pour commencer.";
                case "scanRunning": return "Analyse en cours...";
                case "scanDone": return "Analyse terminée";
                case "scanErrorTitle": return "Analyse impossible";
                case "scanInterrupted": return "Analyse interrompue";
                case "notScanned": return "Pas encore analysé";
                case "clickScan": return "Clique sur Analyser le PC";
                case "initialRecommendation": return "TalbeRix ne lance plus d'analyse automatiquement.\n\nClique sur Analyser le PC pour obtenir un diagnostic local : mémoire, fichiers lourds, programmes, démarrage et sécurité.";
                case "scanWelcome": return "Bienvenue dans TalbeRix.\n\nTu peux lancer un scan simple du PC ou demander directement l'assistance de Lannoro. Le scan prépare un résumé clair et crée un rapport technique automatiquement en arrière-plan.";
                case "clientScanDone": return "Scan terminé. Voici le résumé simple du PC.";
                case "autoReportReady": return "Un rapport technique a été créé automatiquement pour Lannoro. Tu n'as rien à faire avec ce fichier.";
                case "alwaysAskTechnician": return "Recommandé : demander l'aide d'un technicien Lannoro pour interpréter le résultat et éviter les mauvaises manipulations.";
                case "technicianShortAdvice": return "Contrôle conseillé";
                case "recOptions": return "Options simples de l'application.\n\nPour le moment, seul le changement de langue est disponible.";
                case "recMemory": return "Processus classés par mémoire utilisée.\n\nConseil : ferme d'abord les applications normalement avant de forcer quoi que ce soit.";
                case "recFiles": return "Fichiers volumineux trouvés dans les dossiers utilisateur.\n\nTu peux sélectionner un ou plusieurs fichiers et les envoyer à la corbeille depuis le logiciel.";
                case "recApps": return "Programmes installés classés par taille estimée.\n\nLe bouton Désinstaller ouvre l'outil Windows officiel.";
                case "recStartup": return "Éléments lancés au démarrage.\n\nDésactive seulement ce que tu reconnais.";
                case "recCleanup": return "Nettoyage sûr : fichiers temporaires du compte utilisateur plus vieux de 24 heures.";
                case "recDuplicates": return "Doublons potentiels : mêmes noms et mêmes tailles.\n\nVérifie toujours avant suppression, puis envoie à la corbeille seulement les copies inutiles.";
                case "recUpdates": return "Windows Update peut influencer la stabilité et la sécurité.\n\nSi une mise à jour ou un redémarrage est en attente, termine-le avant une optimisation importante.";
                case "recRecommendations": return "Checklist d'entretien Windows à faire de temps en temps.\n\nLannoro Tools affiche les bonnes actions, mais ne lance pas automatiquement les commandes système sensibles.";
                case "recHistory": return "Historique local des analyses, rapports et nettoyages effectués avec TalbeRix.";
                case "recSupport": return "Pour l'assistance à distance, exporte un rapport afin de préparer le diagnostic.\n\nLa connexion ne se fait jamais sans ton autorisation.";
                case "colZone": return "Zone";
                case "colResult": return "Résultat";
                case "colAdvice": return "Conseil";
                case "colProcess": return "Processus";
                case "colFile": return "Fichier";
                case "colSize": return "Taille";
                case "colLocation": return "Emplacement";
                case "colProgram": return "Programme";
                case "colPublisher": return "Éditeur";
                case "colName": return "Nom";
                case "colSource": return "Source";
                case "colCommand": return "Commande";
                case "colProtection": return "Protection";
                case "colStatus": return "Statut";
                case "colEstimatedSize": return "Taille estimée";
                case "colAction": return "Action";
                case "colDate": return "Date";
                case "unknown": return "inconnue";
                case "found": return "trouvés";
                case "knownSizes": return "avec taille connue";
                case "items": return "éléments";
                case "protections": return "protection(s)";
                case "duplicates": return "Doublons";
                case "restart": return "Redémarrage";
                case "yes": return "Oui";
                case "no": return "Non";
                case "report": return "Rapport";
                case "scan": return "Scan";
                case "language": return "Langue";
                case "languageAdvice": return "Changer la langue avec les boutons en bas.";
                case "currentLanguage": return "Langue actuelle";
                case "chooseLanguageBelow": return "Choisir avec les boutons en bas";
                case "selectFileFirst": return "Sélectionne d'abord un fichier dans la liste.";
                case "recommended": return "Recommandé";
                case "statusOk": return "OK";
                case "statusReview": return "À vérifier";
                case "statusRecommended": return "Action recommandée";
                case "scoreGoodAdvice": return "Le PC semble globalement correct, mais un contrôle humain reste utile si tu ressens des lenteurs.";
                case "scoreReviewAdvice": return "Quelques éléments méritent une vérification avant nettoyage.";
                case "scoreTechAdvice": return "Plusieurs signaux méritent l'avis d'un technicien.";
                case "available": return "Disponible";
                case "enabled": return "Activé";
                case "detected": return "Détecté";
                case "running": return "Actif";
                case "stopped": return "Arrêté";
                case "notDetected": return "Non détecté";
                case "userTemp": return "Temp utilisateur";
                case "cleanAfterConfirm": return "Nettoyage après confirmation";
                case "overviewTitle": return "Résumé du diagnostic TalbeRix";
                case "overviewPrinciple": return "Principe : l'application analyse et explique. Les suppressions importantes demandent confirmation.";
                case "overviewMemoryAdvice": return "Fermer les applications lourdes si le PC ralentit";
                case "overviewFilesAdvice": return "Vérifier avant suppression";
                case "overviewAppsAdvice": return "Désinstaller via Windows";
                case "overviewStartupAdvice": return "Réduire les lancements inutiles";
                case "overviewTempAdvice": return "Nettoyage prudent possible";
                case "overviewDuplicatesAdvice": return "Vérifier les copies avant suppression";
                case "overviewRecommendationsAdvice": return "Suivre les bonnes pratiques Windows régulièrement";
                case "confirmTitle": return "Confirmer l'action";
                case "confirmTemp": return "Supprimer les fichiers temporaires utilisateur plus vieux de 24 heures ?";
                case "cleaning": return "Nettoyage en cours...";
                case "cleanDone": return "Nettoyage terminé.";
                case "deletedFiles": return "Fichiers supprimés :";
                case "freedSpace": return "Espace libéré :";
                case "confirmDeleteFiles": return "Envoyer les fichiers sélectionnés dans la corbeille ?";
                case "files": return "fichier(s)";
                case "deleting": return "Suppression en cours...";
                case "deleteDone": return "Suppression terminée.";
                case "failedFiles": return "Échecs :";
                case "cannotOpenSettings": return "Impossible d'ouvrir les paramètres Windows.";
                case "reportGenerated": return "Rapport généré le";
                case "reportCreated": return "Rapport créé :";
                case "remoteSupportReportText": return "Ce rapport peut être envoyé à Lannoro avant une session de support remoto pour préparer l'assistance à distance.";
                case "restoreConfirm": return "Créer un point de restauration Windows avant de continuer ? Cette action peut demander des droits administrateur.";
                case "restoreCreating": return "Création du point de restauration...";
                case "restoreCreated": return "Point de restauration créé.";
                case "restoreFailed": return "Impossible de créer le point de restauration. Lance l'application en administrateur ou vérifie que la protection système est activée.";
                case "historyScan": return "Analyse";
                case "historyReport": return "Rapport exporté";
                case "historyRestore": return "Point de restauration";
                case "success": return "Succès";
                case "failed": return "Échec";
                case "updatesOk": return "Aucune mise à jour détectée";
                case "updatesPending": return "mise(s) à jour disponible(s)";
                case "updatesOkAdvice": return "Continuer à garder Windows à jour.";
                case "updatesAdvice": return "Ouvrir Windows Update et installer les mises à jour.";
                case "updatesUnavailable": return "Vérification indisponible";
                case "updatesUnavailableAdvice": return "Vérifier manuellement dans les paramètres Windows.";
                case "restartAdvice": return "Redémarrer Windows pour terminer les opérations en attente.";
                case "restartOk": return "Aucun redémarrage obligatoire détecté.";
                case "selectedRemoteTool": return "Solution choisie";
                case "remoteSupport": return "Support remoto";
                case "remoteSupportAdvice": return "Préparer une session de support remoto si une aide humaine est nécessaire.";
                case "exportBeforeSupport": return "Exporter le rapport avant la session.";
                case "recommendationUpdateTitle": return "Windows Update";
                case "recommendationUpdateAdvice": return "Installer les mises à jour de sécurité et de fiabilité.";
                case "recommendationUpdateAction": return "Ouvrir Paramètres > Windows Update.";
                case "recommendationStorageTitle": return "Stockage";
                case "recommendationStorageAdvice": return "Utiliser l'assistant de stockage et revoir les fichiers volumineux.";
                case "recommendationStorageAction": return "Nettoyer les temporaires puis vérifier avant suppression.";
                case "recommendationAntivirusTitle": return "Antivirus";
                case "recommendationAntivirusAdvice": return "Lancer une analyse si le PC ralentit ou si l'espace disparaît anormalement.";
                case "recommendationAntivirusAction": return "Ouvrir Sécurité Windows ou l'antivirus installé.";
                case "recommendationChkdskTitle": return "Disque CHKDSK";
                case "recommendationChkdskAdvice": return "Contrôler le disque en cas d'erreurs, crashs ou fichiers corrompus.";
                case "recommendationChkdskAction": return "À lancer seulement depuis un terminal administrateur si nécessaire.";
                case "recommendationSfcTitle": return "Fichiers système SFC";
                case "recommendationSfcAdvice": return "Réparer Windows si des erreurs système persistent.";
                case "recommendationSfcAction": return "Utiliser SFC/DISM depuis un terminal administrateur.";
                case "recommendationRestoreTitle": return "Point de restauration";
                case "recommendationRestoreAdvice": return "Créer un point avant de modifier ou nettoyer beaucoup d'éléments.";
                case "recommendationRestoreAction": return "Utiliser le bouton Point restauration.";
                case "recommendationStartupTitle": return "Démarrage";
                case "recommendationStartupAdvice": return "Limiter les applications qui se lancent seules.";
                case "recommendationStartupAction": return "Consulter l'onglet Démarrage et désactiver seulement le connu.";
                case "recommendationDriversTitle": return "Pilotes";
                case "recommendationDriversAdvice": return "Garder les pilotes à jour via Windows ou le fabricant.";
                case "recommendationDriversAction": return "Éviter les optimiseurs de pilotes inconnus.";
                case "recommendationRestartTitle": return "Redémarrage";
                case "recommendationRestartAdvice": return "Redémarrer après les mises à jour ou installations importantes.";
                case "recommendationRestartAction": return "Vérifier les redémarrages en attente.";
                case "recommendationRemoteTitle": return "Support remoto";
                case "recommendationRemoteAdvice": return "Préparer un rapport avant une aide à distance.";
                case "recommendationRemoteAction": return "Exporter le rapport TalbeRix.";
                case "securityTitle": return "Recommandations de sécurité";
                case "securityNoAv": return "Aucun antivirus actif n'a été détecté. Active Windows Defender ou installe une protection fiable.";
                case "securityBoth": return "Un antivirus et Windows Defender sont détectés. Vérifie que les protections temps réel ne se gênent pas.";
                case "securityDefenderOk": return "Windows Defender est actif. Garde Windows Update à jour.";
                case "securityThirdParty": return "Un antivirus tiers est détecté. Vérifie qu'il est à jour.";
                case "securityAttention": return "attention recommandée";
                case "avOk": return "Protection détectée. Vérifier les mises à jour.";
                case "avCheck": return "Protection détectée mais état à vérifier.";
                case "defenderOk": return "Windows Defender est actif.";
                case "defenderStoppedAdvice": return "Windows Defender est installé mais arrêté. Vérifie la protection en temps réel.";
                case "defenderMissingAdvice": return "Windows Defender n'a pas été détecté.";
                default: return key;
            }
        }

        /// <summary>
        /// Spanish table; keys it lacks go on to the French table.
        /// </summary>
        private static string TextEs(string key)
        {
            switch (key)
            {
                case "subtitle": return "Asistente Windows";
                case "safetyNote": return "Las eliminaciones piden confirmación. Los archivos grandes van a la papelera.";
                case "scanButton": return "Analizar el PC";
                case "requestSupport": return "Pedir asistencia";
                case "cleanTemp": return "Limpiar temporales";
                case "deleteSelected": return "Eliminar selección";
                case "openFolder": return "Abrir carpeta";
                case "openUninstall": return "Desinstalar...";
                case "exportReport": return "Exportar informe";
                case "restorePoint": return "Punto restauración";
                case "score": return "Estado PC";
                case "memory": return "Memoria";
                case "space": return "Espacio";
                case "startup": return "Inicio";
                case "security": return "Seguridad";
                case "apps": return "Programas";
                case "largeFiles": return "Archivos grandes";
                case "temporary": return "Temporales";
                case "scoreSub": return "estado general";
                case "memorySub": return "RAM usada";
                case "spaceSub": return "a revisar";
                case "startupSub": return "elementos activos";
                case "nav_overview": return "Vista general";
                case "nav_scan": return "Scan";
                case "nav_tools": return "Herramientas";
                case "nav_options": return "Opciones";
                case "nav_memory": return "Memoria";
                case "nav_files": return "Archivos grandes";
                case "nav_apps": return "Programas";
                case "nav_startup": return "Inicio";
                case "nav_security": return "Seguridad";
                case "nav_duplicates": return "Duplicados";
                case "nav_updates": return "Actualizaciones";
                case "nav_recommendations": return "Recomendaciones";
                case "nav_cleanup": return "Limpieza segura";
                case "nav_history": return "Historial";
                case "nav_support": return "Soporte remoto";
                case "tool_overview": return "Resumen técnico";
                case "tool_memory": return "Memoria";
                case "tool_files": return "Archivos grandes";
                case "tool_apps": return "Programas";
                case "tool_startup": return "Inicio";
                case "tool_security": return "Seguridad";
                case "tool_duplicates": return "Duplicados";
                case "tool_updates": return "Actualizaciones";
                case "tool_recommendations": return "Recomendaciones";
                case "tool_cleanup": return "Limpieza segura";
                case "tool_history": return "Historial";
                case "ready": return "Listo. Haz clic en Analizar el PC para empezar.";
                case "scanRunning": return "Análisis en curso...";
                case "scanDone": return "Análisis terminado";
                case "scanErrorTitle": return "No se pudo analizar";
                case "scanInterrupted": return "Análisis interrumpido";
                case "notScanned": return "Aún no analizado";
                case "clickScan": return "Haz clic en Analizar el PC";
                case "initialRecommendation": return "TalbeRix ya no analiza automáticamente.\n\nHaz clic en Analizar el PC para obtener un diagnóstico local: memoria, archivos grandes, programas, inicio y seguridad.";
                case "scanWelcome": return "Bienvenido a TalbeRix.\n\nPuedes lanzar un scan simple del PC o pedir directamente asistencia de Lannoro. El scan prepara un resumen claro y crea un informe técnico automáticamente en segundo plano.";
                case "clientScanDone": return "Scan terminado. Aquí tienes el resumen simple del PC.";
                case "autoReportReady": return "Se ha creado automáticamente un informe técnico para Lannoro. No tienes que hacer nada con este archivo.";
                case "alwaysAskTechnician": return "Recomendado: pedir ayuda a un técnico de Lannoro para interpretar el resultado y evitar malas manipulaciones.";
                case "technicianShortAdvice": return "Revisión aconsejada";
                case "recOptions": return "Opciones simples de la aplicación.\n\nPor ahora, solo está disponible el cambio de idioma.";
                case "recMemory": return "Procesos ordenados por memoria usada.\n\nConsejo: cierra primero las aplicaciones de forma normal.";
                case "recFiles": return "Archivos grandes encontrados en carpetas del usuario.\n\nPuedes seleccionar uno o varios archivos y enviarlos a la papelera desde el programa.";
                case "recApps": return "Programas instalados ordenados por tamaño estimado.\n\nEl botón Desinstalar abre la herramienta oficial de Windows.";
                case "recStartup": return "Elementos que se abren al iniciar Windows.\n\nDesactiva solo lo que reconozcas.";
                case "recCleanup": return "Limpieza segura: archivos temporales del usuario con más de 24 horas.";
                case "recDuplicates": return "Duplicados potenciales: mismos nombres y mismos tamaños.\n\nRevisa siempre antes de eliminar y envía a la papelera solo las copias inútiles.";
                case "recUpdates": return "Windows Update puede afectar a la estabilidad y seguridad.\n\nSi hay una actualización o reinicio pendiente, termínalo antes de una optimización importante.";
                case "recRecommendations": return "Checklist de mantenimiento de Windows para revisar de vez en cuando.\n\nLannoro Tools muestra las acciones correctas, pero no ejecuta automáticamente comandos sensibles del sistema.";
                case "recHistory": return "Historial local de análisis, informes y limpiezas hechas con TalbeRix.";
                case "recSupport": return "Para la asistencia remota, exporta un informe para preparar el diagnóstico.\n\nLa conexión nunca se hace sin tu autorización.";
                case "colZone": return "Zona";
                case "colResult": return "Resultado";
                case "colAdvice": return "Consejo";
                case "colProcess": return "Proceso";
                case "colFile": return "Archivo";
                case "colSize": return "Tamaño";
                case "colLocation": return "Ubicación";
                case "colProgram": return "Programa";
                case "colPublisher": return "Editor";
                case "colName": return "Nombre";
                case "colSource": return "Origen";
                case "colCommand": return "Comando";
                case "colProtection": return "Protección";
                case "colStatus": return "Estado";
                case "colEstimatedSize": return "Tamaño estimado";
                case "colAction": return "Acción";
                case "colDate": return "Fecha";
                case "unknown": return "desconocido";
                case "found": return "encontrados";
                case "knownSizes": return "con tamaño conocido";
                case "items": return "elementos";
                case "protections": return "protección(es)";
                case "duplicates": return "Duplicados";
                case "restart": return "Reinicio";
                case "yes": return "Sí";
                case "no": return "No";
                case "report": return "Informe";
                case "scan": return "Scan";
                case "language": return "Idioma";
                case "languageAdvice": return "Cambia el idioma con los botones de abajo.";
                case "currentLanguage": return "Idioma actual";
                case "chooseLanguageBelow": return "Elige con los botones de abajo";
                case "selectFileFirst": return "Selecciona primero un archivo en la lista.";
                case "recommended": return "Recomendado";
                case "statusOk": return "OK";
                case "statusReview": return "A revisar";
                case "statusRecommended": return "Acción recomendada";
                case "scoreGoodAdvice": return "El PC parece correcto en general, pero una revisión humana sigue siendo útil si notas lentitud.";
                case "scoreReviewAdvice": return "Algunos elementos merecen una revisión antes de limpiar.";
                case "scoreTechAdvice": return "Varias señales merecen la opinión de un técnico.";
                case "available": return "Disponible";
                case "enabled": return "Activado";
                case "detected": return "Detectado";
                case "running": return "Activo";
                case "stopped": return "Detenido";
                case "notDetected": return "No detectado";
                case "userTemp": return "Temporales de usuario";
                case "cleanAfterConfirm": return "Limpieza con confirmación";
                case "overviewTitle": return "Resumen del diagnóstico TalbeRix";
                case "overviewPrinciple": return "Principio: la aplicación analiza y explica. Las eliminaciones importantes piden confirmación.";
                case "overviewMemoryAdvice": return "Cerrar apps pesadas si el PC va lento";
                case "overviewFilesAdvice": return "Revisar antes de eliminar";
                case "overviewAppsAdvice": return "Desinstalar desde Windows";
                case "overviewStartupAdvice": return "Reducir inicios innecesarios";
                case "overviewTempAdvice": return "Limpieza prudente posible";
                case "overviewDuplicatesAdvice": return "Revisar copias antes de eliminar";
                case "overviewRecommendationsAdvice": return "Seguir buenas prácticas de Windows con regularidad";
                case "confirmTitle": return "Confirmar acción";
                case "confirmTemp": return "¿Eliminar archivos temporales del usuario con más de 24 horas?";
                case "cleaning": return "Limpiando...";
                case "cleanDone": return "Limpieza terminada.";
                case "deletedFiles": return "Archivos eliminados:";
                case "freedSpace": return "Espacio liberado:";
                case "confirmDeleteFiles": return "¿Enviar los archivos seleccionados a la papelera?";
                case "files": return "archivo(s)";
                case "deleting": return "Eliminando...";
                case "deleteDone": return "Eliminación terminada.";
                case "failedFiles": return "Errores:";
                case "cannotOpenSettings": return "No se pudieron abrir los ajustes de Windows.";
                case "reportGenerated": return "Informe generado el";
                case "reportCreated": return "Informe creado:";
                case "remoteSupportReportText": return "Este informe se puede enviar a Lannoro antes de una sesión de soporte remoto para preparar la asistencia.";
                case "restoreConfirm": return "¿Crear un punto de restauración de Windows antes de continuar? Puede requerir permisos de administrador.";
                case "restoreCreating": return "Creando punto de restauración...";
                case "restoreCreated": return "Punto de restauración creado.";
                case "restoreFailed": return "No se pudo crear el punto de restauración. Ejecuta la app como administrador o activa la protección del sistema.";
                case "historyScan": return "Análisis";
                case "historyReport": return "Informe exportado";
                case "historyRestore": return "Punto de restauración";
                case "success": return "Correcto";
                case "failed": return "Error";
                case "updatesOk": return "No se detectaron actualizaciones";
                case "updatesPending": return "actualización(es) disponible(s)";
                case "updatesOkAdvice": return "Mantén Windows actualizado.";
                case "updatesAdvice": return "Abre Windows Update e instala las actualizaciones.";
                case "updatesUnavailable": return "Comprobación no disponible";
                case "updatesUnavailableAdvice": return "Compruébalo manualmente en los ajustes de Windows.";
                case "restartAdvice": return "Reinicia Windows para terminar operaciones pendientes.";
                case "restartOk": return "No se detectó reinicio obligatorio.";
                case "selectedRemoteTool": return "Solución elegida";
                case "remoteSupport": return "Soporte remoto";
                case "remoteSupportAdvice": return "Preparar una sesión de soporte remoto si hace falta ayuda humana.";
                case "exportBeforeSupport": return "Exportar el informe antes de la sesión.";
                case "recommendationUpdateTitle": return "Windows Update";
                case "recommendationUpdateAdvice": return "Instalar actualizaciones de seguridad y fiabilidad.";
                case "recommendationUpdateAction": return "Abrir Configuración > Windows Update.";
                case "recommendationStorageTitle": return "Almacenamiento";
                case "recommendationStorageAdvice": return "Usar Sensor de almacenamiento y revisar archivos grandes.";
                case "recommendationStorageAction": return "Limpiar temporales y revisar antes de eliminar.";
                case "recommendationAntivirusTitle": return "Antivirus";
                case "recommendationAntivirusAdvice": return "Ejecutar un análisis si el PC va lento o el espacio desaparece de forma anormal.";
                case "recommendationAntivirusAction": return "Abrir Seguridad de Windows o el antivirus instalado.";
                case "recommendationChkdskTitle": return "Disco CHKDSK";
                case "recommendationChkdskAdvice": return "Comprobar el disco si hay errores, bloqueos o archivos dañados.";
                case "recommendationChkdskAction": return "Ejecutarlo solo desde una terminal de administrador si hace falta.";
                case "recommendationSfcTitle": return "Archivos del sistema SFC";
                case "recommendationSfcAdvice": return "Reparar Windows si persisten errores del sistema.";
                case "recommendationSfcAction": return "Usar SFC/DISM desde una terminal de administrador.";
                case "recommendationRestoreTitle": return "Punto de restauración";
                case "recommendationRestoreAdvice": return "Crear un punto antes de modificar o limpiar muchos elementos.";
                case "recommendationRestoreAction": return "Usar el botón Punto restauración.";
                case "recommendationStartupTitle": return "Inicio";
                case "recommendationStartupAdvice": return "Limitar las apps que se abren solas.";
                case "recommendationStartupAction": return "Revisar la pestaña Inicio y desactivar solo lo conocido.";
                case "recommendationDriversTitle": return "Controladores";
                case "recommendationDriversAdvice": return "Mantener controladores actualizados desde Windows o el fabricante.";
                case "recommendationDriversAction": return "Evitar optimizadores de controladores desconocidos.";
                case "recommendationRestartTitle": return "Reinicio";
                case "recommendationRestartAdvice": return "Reiniciar después de actualizaciones o instalaciones importantes.";
                case "recommendationRestartAction": return "Comprobar reinicios pendientes.";
                case "recommendationRemoteTitle": return "Soporte remoto";
                case "recommendationRemoteAdvice": return "Preparar un informe antes de una ayuda remota.";
                case "recommendationRemoteAction": return "Exportar el informe de TalbeRix.";
                case "securityTitle": return "Recomendaciones de seguridad";
                case "securityNoAv": return "No se detectó ningún antivirus activo. Activa Windows Defender o instala una protección fiable.";
                case "securityBoth": return "Se detectan un antivirus y Windows Defender. Comprueba que las protecciones en tiempo real no se bloqueen.";
                case "securityDefenderOk": return "Windows Defender está activo. Mantén Windows Update al día.";
                case "securityThirdParty": return "Se detecta un antivirus externo. Comprueba que esté actualizado.";
                case "securityAttention": return "revisión recomendada";
                case "avOk": return "Protección detectada. Revisa las actualizaciones.";
                case "avCheck": return "Protección detectada, estado por comprobar.";
                case "defenderOk": return "Windows Defender está activo.";
                case "defenderStoppedAdvice": return "Windows Defender está instalado pero detenido. Revisa la protección en tiempo real.";
                case "defenderMissingAdvice": return "Windows Defender no fue detectado.";
                default: return TextFr(key);
            }
        }

        /// <summary>
        /// English table; keys it lacks go on to the French table rather than coming back as the
        /// key.
        /// </summary>
        private static string TextEn(string key)
        {
            switch (key)
            {
                case "subtitle": return "Windows assistant";
                case "safetyNote": return "Deletion always asks for confirmation. Large files go to the recycle bin.";
                case "scanButton": return "Analyze PC";
                case "requestSupport": return "Request support";
                case "cleanTemp": return "Clean temp files";
                case "deleteSelected": return "Delete selected";
                case "openFolder": return "Open folder";
                case "openUninstall": return "Uninstall...";
                case "exportReport": return "Export report";
                case "restorePoint": return "Restore point";
                case "score": return "PC score";
                case "memory": return "Memory";
                case "space": return "Space";
                case "startup": return "Startup";
                case "security": return "Security";
                case "apps": return "Programs";
                case "largeFiles": return "Large files";
                case "temporary": return "Temporary files";
                case "scoreSub": return "overall status";
                case "memorySub": return "RAM used";
                case "spaceSub": return "to review";
                case "startupSub": return "active items";
                case "nav_overview": return "Overview";
                case "nav_scan": return "Scan";
                case "nav_tools": return "Tools";
                case "nav_options": return "Options";
                case "nav_memory": return "Memory";
                case "nav_files": return "Large files";
                case "nav_apps": return "Programs";
                case "nav_startup": return "Startup";
                case "nav_security": return "Security";
                case "nav_duplicates": return "Duplicates";
                case "nav_updates": return "Updates";
                case "nav_recommendations": return "Recommendations";
                case "nav_cleanup": return "Safe cleanup";
                case "nav_history": return "History";
                case "nav_support": return "Remote support";
                case "tool_overview": return "Technical summary";
                case "tool_memory": return "Memory";
                case "tool_files": return "Large files";
                case "tool_apps": return "Programs";
                case "tool_startup": return "Startup";
                case "tool_security": return "Security";
                case "tool_duplicates": return "Duplicates";
                case "tool_updates": return "Updates";
                case "tool_recommendations": return "Recommendations";
                case "tool_cleanup": return "Safe cleanup";
                case "tool_history": return "History";
                case "ready": return "Ready. Click Analyze PC to begin.";
                case "scanRunning": return "Analyzing...";
                case "scanDone": return "Analysis complete";
                case "scanErrorTitle": return "Analysis failed";
                case "scanInterrupted": return "Analysis interrupted";
                case "notScanned": return "Not analyzed yet";
                case "clickScan": return "Click Analyze PC";
                case "initialRecommendation": return "TalbeRix no longer starts scanning automatically.\n\nClick Analyze PC for a local diagnostic: memory, large files, programs, startup and security.";
                case "scanWelcome": return "Welcome to TalbeRix.\n\nYou can run a simple PC scan or request Lannoro support directly. The scan prepares a clear summary and automatically creates a technical report in the background.";
                case "clientScanDone": return "Scan complete. Here is the simple PC summary.";
                case "autoReportReady": return "A technical report was created automatically for Lannoro. You do not need to do anything with this file.";
                case "alwaysAskTechnician": return "Recommended: ask a Lannoro technician for help interpreting the result and avoiding risky actions.";
                case "technicianShortAdvice": return "Check advised";
                case "recOptions": return "Simple application options.\n\nFor now, only language switching is available.";
                case "recMemory": return "Processes sorted by memory usage.\n\nTip: close applications normally before forcing anything.";
                case "recFiles": return "Large files found in user folders.\n\nSelect one or more files and send them to the recycle bin from the app.";
                case "recApps": return "Installed programs sorted by estimated size.\n\nThe Uninstall button opens the official Windows tool.";
                case "recStartup": return "Items launched at Windows startup.\n\nDisable only what you recognize.";
                case "recCleanup": return "Safe cleanup: user temporary files older than 24 hours.";
                case "recDuplicates": return "Potential duplicates: same names and same sizes.\n\nAlways review before deleting, then send only useless copies to the recycle bin.";
                case "recUpdates": return "Windows Update can affect stability and security.\n\nIf an update or restart is pending, finish it before major optimization.";
                case "recRecommendations": return "Windows maintenance checklist to review from time to time.\n\nLannoro Tools shows the right actions, but does not automatically run sensitive system commands.";
                case "recHistory": return "Local history of scans, reports and cleanups made with TalbeRix.";
                case "recSupport": return "For remote assistance, export a report to prepare the diagnosis.\n\nThe connection never starts without your permission.";
                case "colZone": return "Area";
                case "colResult": return "Result";
                case "colAdvice": return "Advice";
                case "colProcess": return "Process";
                case "colFile": return "File";
                case "colSize": return "Size";
                case "colLocation": return "Location";
                case "colProgram": return "Program";
                case "colPublisher": return "Publisher";
                case "colName": return "Name";
                case "colSource": return "Source";
                case "colCommand": return "Command";
                case "colProtection": return "Protection";
                case "colStatus": return "Status";
                case "colEstimatedSize": return "Estimated size";
                case "colAction": return "Action";
                case "colDate": return "Date";
                case "unknown": return "unknown";
                case "found": return "found";
                case "knownSizes": return "with known size";
                case "items": return "items";
                case "protections": return "protection(s)";
                case "duplicates": return "Duplicates";
                case "restart": return "Restart";
                case "yes": return "Yes";
                case "no": return "No";
                case "report": return "Report";
                case "scan": return "Scan";
                case "language": return "Language";
                case "languageAdvice": return "Change the language with the buttons below.";
                case "currentLanguage": return "Current language";
                case "chooseLanguageBelow": return "Choose with the buttons below";
                case "selectFileFirst": return "Select a file in the list first.";
                case "recommended": return "Recommended";
                case "statusOk": return "OK";
                case "statusReview": return "Review";
                case "statusRecommended": return "Action recommended";
                case "scoreGoodAdvice": return "The PC seems generally fine, but a human check is still useful if it feels slow.";
                case "scoreReviewAdvice": return "A few items should be reviewed before cleanup.";
                case "scoreTechAdvice": return "Several signals deserve a technician's opinion.";
                case "available": return "Available";
                case "enabled": return "Enabled";
                case "detected": return "Detected";
                case "running": return "Running";
                case "stopped": return "Stopped";
                case "notDetected": return "Not detected";
                case "userTemp": return "User temp";
                case "cleanAfterConfirm": return "Cleanup after confirmation";
                case "overviewTitle": return "TalbeRix diagnostic summary";
                case "overviewPrinciple": return "Principle: the app analyzes and explains. Important deletions require confirmation.";
                case "overviewMemoryAdvice": return "Close heavy apps if the PC slows down";
                case "overviewFilesAdvice": return "Review before deleting";
                case "overviewAppsAdvice": return "Uninstall through Windows";
                case "overviewStartupAdvice": return "Reduce unnecessary startup items";
                case "overviewTempAdvice": return "Careful cleanup available";
                case "overviewDuplicatesAdvice": return "Review copies before deleting";
                case "overviewRecommendationsAdvice": return "Follow Windows best practices regularly";
                case "confirmTitle": return "Confirm action";
                case "confirmTemp": return "Delete user temporary files older than 24 hours?";
                case "cleaning": return "Cleaning...";
                case "cleanDone": return "Cleanup complete.";
                case "deletedFiles": return "Deleted files:";
                case "freedSpace": return "Freed space:";
                case "confirmDeleteFiles": return "Send selected files to the recycle bin?";
                case "files": return "file(s)";
                case "deleting": return "Deleting...";
                case "deleteDone": return "Deletion complete.";
                case "failedFiles": return "Failed:";
                case "cannotOpenSettings": return "Could not open Windows settings.";
                case "reportGenerated": return "Report generated on";
                case "reportCreated": return "Report created:";
                case "remoteSupportReportText": return "This report can be sent to Lannoro before a remote support session to prepare assistance.";
                case "restoreConfirm": return "Create a Windows restore point before continuing? This may require administrator rights.";
                case "restoreCreating": return "Creating restore point...";
                case "restoreCreated": return "Restore point created.";
                case "restoreFailed": return "Could not create the restore point. Run the app as administrator or enable system protection.";
                case "historyScan": return "Scan";
                case "historyReport": return "Report exported";
                case "historyRestore": return "Restore point";
                case "success": return "Success";
                case "failed": return "Failed";
                case "updatesOk": return "No updates detected";
                case "updatesPending": return "update(s) available";
                case "updatesOkAdvice": return "Keep Windows up to date.";
                case "updatesAdvice": return "Open Windows Update and install updates.";
                case "updatesUnavailable": return "Check unavailable";
                case "updatesUnavailableAdvice": return "Check manually in Windows settings.";
                case "restartAdvice": return "Restart Windows to finish pending operations.";
                case "restartOk": return "No required restart detected.";
                case "selectedRemoteTool": return "Selected solution";
                case "remoteSupport": return "Remote support";
                case "remoteSupportAdvice": return "Prepare a remote support session if human help is needed.";
                case "exportBeforeSupport": return "Export the report before the session.";
                case "recommendationUpdateTitle": return "Windows Update";
                case "recommendationUpdateAdvice": return "Install security and reliability updates.";
                case "recommendationUpdateAction": return "Open Settings > Windows Update.";
                case "recommendationStorageTitle": return "Storage";
                case "recommendationStorageAdvice": return "Use Storage Sense and review large files.";
                case "recommendationStorageAction": return "Clean temporary files, then review before deleting.";
                case "recommendationAntivirusTitle": return "Antivirus";
                case "recommendationAntivirusAdvice": return "Run a scan if the PC slows down or space disappears abnormally.";
                case "recommendationAntivirusAction": return "Open Windows Security or the installed antivirus.";
                case "recommendationChkdskTitle": return "CHKDSK disk check";
                case "recommendationChkdskAdvice": return "Check the disk if there are errors, crashes or corrupted files.";
                case "recommendationChkdskAction": return "Run only from an administrator terminal when needed.";
                case "recommendationSfcTitle": return "SFC system files";
                case "recommendationSfcAdvice": return "Repair Windows if system errors persist.";
                case "recommendationSfcAction": return "Use SFC/DISM from an administrator terminal.";
                case "recommendationRestoreTitle": return "Restore point";
                case "recommendationRestoreAdvice": return "Create a point before changing or cleaning many items.";
                case "recommendationRestoreAction": return "Use the Restore point button.";
                case "recommendationStartupTitle": return "Startup";
                case "recommendationStartupAdvice": return "Limit apps that start by themselves.";
                case "recommendationStartupAction": return "Review the Startup tab and disable only known items.";
                case "recommendationDriversTitle": return "Drivers";
                case "recommendationDriversAdvice": return "Keep drivers updated through Windows or the manufacturer.";
                case "recommendationDriversAction": return "Avoid unknown driver optimizer tools.";
                case "recommendationRestartTitle": return "Restart";
                case "recommendationRestartAdvice": return "Restart after important updates or installations.";
                case "recommendationRestartAction": return "Check pending restarts.";
                case "recommendationRemoteTitle": return "Remote support";
                case "recommendationRemoteAdvice": return "Prepare a report before remote help.";
                case "recommendationRemoteAction": return "Export the TalbeRix report.";
                case "securityTitle": return "Security recommendations";
                case "securityNoAv": return "No active antivirus was detected. Enable Windows Defender or install trusted protection.";
                case "securityBoth": return "An antivirus and Windows Defender were detected. Check that real-time protections do not conflict.";
                case "securityDefenderOk": return "Windows Defender is active. Keep Windows Update current.";
                case "securityThirdParty": return "A third-party antivirus was detected. Check that it is up to date.";
                case "securityAttention": return "review recommended";
                case "avOk": return "Protection detected. Check updates.";
                case "avCheck": return "Protection detected, status needs checking.";
                case "defenderOk": return "Windows Defender is running.";
                case "defenderStoppedAdvice": return "Windows Defender is installed but stopped. Check real-time protection.";
                case "defenderMissingAdvice": return "Windows Defender was not detected.";
                default: return TextFr(key);
            }
        }
    }
}
