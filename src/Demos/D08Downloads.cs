/*
 * Runs one engine view for the downloads demo and keeps an in-memory list of downloads that the
 * inbox grid shows. OnProduct handles two engine events: DownloadStarting adds a row built from
 * the result path the host chose, and DownloadCompleted finds the newest row with the same file
 * name, sets its status and size, selects the last grid row and asks about importing. Import maps
 * the selected grid row back to the list and loads that file's comma-separated lines into the
 * second grid. RefreshGrid does nothing if the grid has not been built yet or has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    // 8 — DownloadStarting chooses the file, DownloadCompleted files it away.
    internal sealed class D08Downloads : DemoBase
    {
        public override int Id { get { return Api.DemoDownloads; } }
        public override string Title { get { return "Downloads"; } }
        public override string What { get { return "Click Download in the web: DownloadStarting lets the host choose the file's path and name (resultFilePath) with the browser's download bar hidden; DownloadCompleted tells the host it can import the file."; } }
        public override string[] EventProcs { get { return new[] { "DownloadStarting", "DownloadCompleted" }; } }
        public override string Note { get { return "The host names each file itself: LiteView2 currently reports suggestedFileName as \"download\" for every download."; } }
        /// <summary>
        /// Pairs each file name with its status, e.g. "a.csv Completed ; b.pdf Started".
        /// </summary>
        public override string TestState { get { return string.Join(" ; ", downloads.Select(d => d[0] + " " + d[3])); } }

        private readonly EngineView view;
        private SheetGrid grid, imported;
        private Label info;
        /// <summary>
        /// Slot 2 (size) starts empty and slot 3 starts as "Started" until the completion event
        /// updates both. The list order is the grid's row order, and Import depends on that when it
        /// turns a row index into a list index.
        /// </summary>
        private readonly List<string[]> downloads = new List<string[]>();   // name, mime, size, status, folder

        public D08Downloads()
        {
            view = NewEngine(Api.DemoDownloads, "LiteView2Ctrl1");
            view.ProductEvent += OnProduct;
            InitLayout(470, new SurfaceFrame(view));
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmInbox", "Downloads inbox", "Inbox", "Import");
            grid = new SheetGrid { Dock = DockStyle.Top, Height = 170 };
            imported = new SheetGrid { Dock = DockStyle.Fill };
            info = new Label { Dock = DockStyle.Top, Height = 24, Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold), ForeColor = Theme.Accent, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

            var imp = HostUi.Button("Import selected CSV", delegate { Import(); });
            var open = HostUi.Button("Open folder", delegate
            {
                string dir = Path.Combine(Native.Info(Api.InfoOutputFolder), "inbox");
                if (Directory.Exists(dir)) Process.Start("explorer.exe", "\"" + dir + "\"");
            });
            // Fill is added first and the top-docked controls after it; the control added last
            // docks highest. From the top the panel shows the caption, the downloads grid, the
            // button row and the info label, and the imported grid fills the rest.
            Host.Body.Controls.Add(imported);
            Host.Body.Controls.Add(info);
            Host.Body.Controls.Add(HostUi.Row(imp, open));
            Host.Body.Controls.Add(grid);
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "Downloads (filed by the host)", Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold), TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            RefreshGrid();
        }

        private void RefreshGrid()
        {
            if (grid == null || grid.IsDisposed) return;
            grid.Fill(new[] { "File", "Type", "Size", "Status", "Saved to" }, downloads.Select(d => d.Cast<object>().ToArray()), "Size");
        }

        private void OnProduct(EngineView v, string name, IDictionary<string, object> j)
        {
            if (name == "DownloadStarting")
            {
                // A download the event marks as cancelled is not recorded.
                if (Json.B(j, "cancel")) return;
                string path = Json.S(j, "resultFilePath") ?? "";
                downloads.Add(new[] { Path.GetFileName(path), Json.S(j, "mimeType"), "", "Started", Path.GetDirectoryName(path) });
                RefreshGrid();
            }
            else if (name == "DownloadCompleted")
            {
                string path = Json.S(j, "path") ?? "";
                // The match uses the file name only and takes the last one. If two downloads are
                // both named "report.csv", the most recent entry is updated.
                var d = downloads.LastOrDefault(x => x[0] == Path.GetFileName(path));
                // A completion whose file name matches no started entry changes nothing.
                if (d == null) return;
                d[3] = Json.B(j, "success") ? "Completed" : "Failed";
                // The size is read from disk when the download completes, e.g. a 2048-byte file
                // shows as "2048 B". It stays empty if the file is not there.
                d[2] = File.Exists(path) ? new FileInfo(path).Length.ToString() + " B" : "";
                RefreshGrid();
                // Selects the newest row so Import can act without another click. That row is the
                // completed entry only when it was also the last download to start.
                if (grid.Rows.Count > 0) { grid.ClearSelection(); grid.Rows[grid.Rows.Count - 1].Selected = true; }
                info.Text = d[0] + " is ready. Import it into the table?";
            }
        }

        private void Import()
        {
            // Rows above FirstDataRow are header rows and have no download behind them.
            if (grid.SelectedRows.Count == 0 || grid.SelectedRows[0].Index < grid.FirstDataRow) { info.Text = "Select a downloaded file first."; return; }
            // Subtracting FirstDataRow turns the grid index into a list index, e.g. FirstDataRow 1
            // and selected row 3 give downloads[2].
            string[] d = downloads[grid.SelectedRows[0].Index - grid.FirstDataRow];
            string path = Path.Combine(d[4], d[0]);
            if (!path.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
            { info.Text = "Only the CSV downloads can be imported here."; return; }
            // Blank lines are dropped and each line is split on every comma with no quote
            // handling, so a quoted field that contains a comma spreads over two cells.
            var lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
            // A header line plus at least one data line are needed; with fewer, the grid and the
            // message stay as they were.
            if (lines.Count < 2) return;
            imported.Fill(lines[0], lines.Skip(1).Select(l => l.Cast<object>().ToArray()), null);
            info.Text = "Imported " + (lines.Count - 1).ToString() + " rows from " + d[0] + ".";
        }
    }
}
