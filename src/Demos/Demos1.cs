using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;
using static LiteView2Showcase.Data.Json;

namespace LiteView2Showcase.Demos
{
    // 5 - Navigation policy & pop-ups: NavigationStarting gating, blocked resources, find-in-page.
    internal sealed class D05Policy : DemoBase
    {
        public override int Id { get { return 5; } }
        public override string Title { get { return route != null ? "Pop-up: " + route.Substring(route.LastIndexOf('/') + 1) : "Navigation Policy"; } }
        public override string What { get { return "Every navigation raises NavigationStarting and every pop-up NewWindowRequested; the host's policy decides with Cancel. Trackers are refused in WebResourceRequested and counted (BlockedRequestCount)."; } }
        public override string[] EventProcs { get { return new[] { "NavigationStarting", "NewWindowRequested", "WebResourceRequested", "SourceChanged" }; } }
        public override string Note { get { return "The showcase has no network: an allowed partner page is shown from embedded content. The decision you see is the real one."; } }

        public override RibbonTab Tools
        {
            get
            {
                return new RibbonTab("Demo Tools",
                    new RibbonGroup("Navigate",
                        new RibbonButton("Back", "back", delegate { view.Run(151, null); }),
                        new RibbonButton("Forward", "forward", delegate { view.Run(152, null); }),
                        new RibbonButton("Refresh", "refresh", delegate { view.Load(5); })),
                    new RibbonGroup("Find",
                        new RibbonButton("Find", "find", delegate { if (findBox != null) findBox.Focus(); })));
            }
        }

        private readonly EngineView view;
        private readonly string route;
        private bool allowPartner = true;
        private int popups = 1; // 0 view, 1 tab, 2 block
        private int blocked;
        private Label decision, trackers, findResult;
        private TextBox findBox;
        public override string TestState { get { return (decision == null ? "" : decision.Text.Replace("\n", " ")) + " | " + (trackers == null ? "" : trackers.Text); } }

        public D05Policy(string popupRoute = null)
        {
            route = popupRoute;
            view = NewEngine(5, "LiteView2Ctrl1", 0);
            view.WebMessage += delegate(EngineView v, string e, IDictionary<string, object> p) { if (e == "ready") OnReady(); };
            view.ProductEvent += OnProduct;
            InitLayout(330, new SurfaceFrame(view, null));
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmIntranet", "Navigation Policy", new[] { "Policy" });
            var partner = new CheckBox { Text = "Allow partner site", Checked = allowPartner, AutoSize = true, Font = Theme.HostFont };
            partner.CheckedChanged += delegate { allowPartner = partner.Checked; SendPolicy(); };
            var radios = new GroupBox { Text = "Pop-ups open in", Dock = DockStyle.Top, Height = 104, Font = Theme.HostFont };
            var labels = new[] { "This view", "A new host tab", "Nowhere (block)" };
            for (int i = 0; i < 3; i++)
            {
                int idx = i;
                var rb = new RadioButton { Text = labels[i], Left = 12, Top = 22 + i * 24, AutoSize = true, Checked = popups == i, Font = Theme.HostFont };
                rb.CheckedChanged += delegate { if (rb.Checked) { popups = idx; SendPolicy(); } };
                radios.Controls.Add(rb);
            }
            decision = new Label { Dock = DockStyle.Top, Height = 64, Font = new Font(Theme.HostFont, FontStyle.Bold), ForeColor = Theme.Accent, Text = "Policy: click the links in the knowledge base." };
            trackers = new Label { Dock = DockStyle.Top, Height = 24, Font = Theme.HostFont, Text = "Tracker requests blocked: " + blocked };
            findBox = HostUi.Text("", 140);
            findResult = new Label { AutoSize = true, Font = Theme.Small, Margin = new Padding(0, 7, 0, 0) };
            var findBtn = HostUi.Button("Find", delegate
            {
                if (findBox.Text.Trim().Length > 0) view.Run(102, findBox.Text.Trim());
            });
            findBox.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return) { findBtn.PerformClick(); e.SuppressKeyPress = true; }
            };
            Host.Body.Controls.Add(HostUi.Row(HostUi.Label("Find in page"), findBox, findBtn, findResult));
            Host.Body.Controls.Add(trackers);
            Host.Body.Controls.Add(decision);
            Host.Body.Controls.Add(radios);
            Host.Body.Controls.Add(HostUi.Row(partner));
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 26, Text = "Company navigation policy", Font = new Font(Theme.HostFont, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft });
        }

        private void SendPolicy()
        {
            view.Run(150, Json.Obj("allowPartner", allowPartner, "popups", popups == 0 ? "view" : popups == 1 ? "tab" : "block"));
        }

        private void OnReady()
        {
            SendPolicy();
            if (route != null) view.Run(153, route);
        }

        private void OnProduct(EngineView v, string name, IDictionary<string, object> j)
        {
            string url = S(j, "url") ?? "";
            switch (name)
            {
                case "NavigationStarting":
                case "NewWindowRequested":
                    string policy = S(j, "policy"), reason = S(j, "reason");
                    if (policy == null) break;
                    decision.Text = policy == "blocked" ? "Blocked by company policy:\n" + url + "\n(" + reason + ")"
                        : policy == "newtab" ? "Pop-up opened in a new host tab:\n" + url
                        : "Allowed:\n" + url + "\n(" + reason + ")";
                    decision.ForeColor = policy == "blocked" ? Color.FromArgb(0xB4, 0x1E, 0x1E) : Theme.Accent;
                    if (policy == "newtab") RaisePopup(S(j, "route"));
                    break;
                case "WebResourceRequested":
                    if (url.Contains("tracker.example")) { blocked++; RefreshState(); }
                    break;
                case "FindMatchCountChanged":
                    findResult.Text = S(j, "count") + " matches";
                    break;
            }
        }

        private async void RefreshState()
        {
            var s = await view.Run(154, null);
            if (Ok(s)) trackers.Text = "Tracker requests blocked: " + blocked + "   (BlockedRequestCount " + Json.S(s, "blockedRequestCount") + ")";
        }
    }

    // 6 - Invoice -> PDF: PrintToPdfWithSettings + PrintToPdfCompleted, a second LiteView2, captures.
    internal sealed class D06Invoice : DemoBase
    {
        public override int Id { get { return 6; } }
        public override string Title { get { return "Invoice → PDF"; } }
        public override string What { get { return "Select an order: PushRecordset renders the invoice. Save PDF calls PrintToPdfWithSettings; when PrintToPdfCompleted fires, a second LiteView2 on the same form shows the file. Capture and Print… use CaptureScreenshot and ShowPrintDialog."; } }
        public override string[] EventProcs { get { return new[] { "WebMessageReceived", "PrintToPdfCompleted", "CaptureScreenshotCompleted" }; } }
        public override string Note { get { return "PDFs and captures go to the showcase's temporary folder, which is deleted when the showcase closes."; } }

        public override RibbonTab Tools
        {
            get
            {
                return new RibbonTab("Demo Tools",
                    new RibbonGroup("Output",
                        new RibbonButton("Preview", "refresh", delegate { Render(); }),
                        new RibbonButton("Save PDF", "pdf", async delegate { await SavePdf(); }),
                        new RibbonButton("Capture", "capture", delegate { CaptureNow(); }),
                        new RibbonButton("Print…", "print", delegate { invoice.Run(163, null); }),
                        new RibbonButton("Batch PDFs", "batch", async delegate { await Batch(); }),
                        new RibbonButton("Open Folder", "folder", OpenFolder)));
            }
        }

        private readonly EngineView invoice, viewer;
        private readonly List<Order> orders;
        private Order current;
        private ListBox list;
        private PictureBox thumb;
        private ListBox files;
        private Label status;
        private string orientation = "Portrait";
        private string margins = "Normal";
        public override string TestState { get { return files == null ? "" : string.Join(" ; ", files.Items.Cast<object>()); } }
        private bool busy;

        public D06Invoice()
        {
            orders = Data.Orders.OrderByDescending(delegate(Order o) { return o.Id; }).Take(30).ToList();
            current = orders[0];
            invoice = NewEngine(6, "LiteView2Ctrl1", 0);
            viewer = NewEngine(12, "LiteView2Ctrl2", 0);
            invoice.WebMessage += delegate(EngineView v, string e, IDictionary<string, object> p) { if (e == "ready") Render(); };
            invoice.ProductEvent += OnInvoiceEvent;
            var split = new SplitContainer { Dock = DockStyle.Fill, SplitterWidth = 6, BackColor = Theme.Window };
            split.Panel1.Controls.Add(new SurfaceFrame(invoice, "the invoice (your report)") { Dock = DockStyle.Fill });
            split.Panel2.Controls.Add(new SurfaceFrame(viewer, "a second LiteView2: the saved PDF") { Dock = DockStyle.Fill });
            PlaceSplitter(split, 0.5);
            InitLayout(300, split);
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmInvoices", "Invoices", new[] { "Orders" });
            list = new ListBox { Dock = DockStyle.Fill, Font = Theme.HostFont, IntegralHeight = false };
            foreach (var o in orders) list.Items.Add(o.Id + "   " + o.Customer.Name);
            list.SelectedIndex = orders.IndexOf(current);
            list.SelectedIndexChanged += delegate { if (list.SelectedIndex >= 0) { current = orders[list.SelectedIndex]; Render(); } };
            var o2 = HostUi.Combo(new[] { "Portrait", "Landscape" }, 100);
            o2.SelectedItem = orientation;
            o2.SelectedIndexChanged += delegate { orientation = (string)o2.SelectedItem; };
            var m2 = HostUi.Combo(new[] { "Normal", "Narrow", "Wide" }, 100);
            m2.SelectedItem = margins;
            m2.SelectedIndexChanged += delegate { margins = (string)m2.SelectedItem; };
            var pdf = HostUi.Button("Save PDF", async delegate { await SavePdf(); });
            var cap = HostUi.Button("Capture", delegate { CaptureNow(); });
            var bat = HostUi.Button("Batch PDFs", async delegate { await Batch(); });
            thumb = new PictureBox { Dock = DockStyle.Top, Height = 110, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
            files = new ListBox { Dock = DockStyle.Top, Height = 80, Font = Theme.Small, IntegralHeight = false };
            status = new Label { Dock = DockStyle.Top, Height = 36, Font = Theme.Small, ForeColor = Theme.Accent };
            var sized = new Control[]
            {
                HostUi.Fields(("Orientation", o2), ("Margins", m2)),
                HostUi.Row(pdf, cap, bat),
                new Label { Dock = DockStyle.Top, Height = 20, Text = "Orders", Font = new Font(Theme.HostFont, FontStyle.Bold) },
                list, status,
                new Label { Dock = DockStyle.Top, Height = 18, Text = "Files written", Font = Theme.Small, ForeColor = Theme.Muted },
                files,
                new Label { Dock = DockStyle.Top, Height = 18, Text = "Capture (thumbnail in the host)", Font = Theme.Small, ForeColor = Theme.Muted },
                thumb
            };
            foreach (var c in sized) c.Dock = DockStyle.Top;
            for (int i = sized.Length - 1; i >= 0; i--) Host.Body.Controls.Add(sized[i]);
            EventHandler fit = delegate
            {
                int taken = sized.Where(delegate(Control c) { return c != list; }).Sum(delegate(Control c) { return c.Height; }) + Host.Body.Padding.Vertical;
                list.Height = Math.Max(150, Host.Body.ClientSize.Height - taken);
            };
            Host.Body.Resize += fit;
            fit(null, EventArgs.Empty);
        }

        private void Render()
        {
            invoice.Run(160, Json.Rows(HarborPoint.InvoiceRows(current)));
        }

        public async Task SavePdf()
        {
            if (busy) return;
            busy = true;
            try { await SaveOne(current); }
            finally { busy = false; }
        }

        private async Task<bool> SaveOne(Order o)
        {
            var done = WaitProduct(invoice, "PrintToPdfCompleted", 25000);
            var res = await invoice.Run(161, Json.Obj("orderId", o.Id, "orientation", orientation.ToLowerInvariant(), "margins", margins.ToLowerInvariant()));
            if (!Ok(res)) { status.Text = "PrintToPdfWithSettings failed."; return false; }
            var d = await done;
            if (d == null || !B(d, "success")) { status.Text = "The PDF was not written."; return false; }
            string path = S(d, "path");
            files.Items.Insert(0, Path.GetFileName(path) + "   " + (new FileInfo(path).Length / 1024.0).ToString("0.0") + " KB");
            status.Text = "Saved " + Path.GetFileName(path) + ". PrintToPdfCompleted fired; the second control shows it.";
            await viewer.Run(165, Json.Obj("orderId", o.Id));
            return true;
        }

        private void CaptureNow()
        {
            invoice.Run(162, Json.Obj("orderId", current.Id));
        }

        private void OnInvoiceEvent(EngineView v, string name, IDictionary<string, object> j)
        {
            if (name != "CaptureScreenshotCompleted" || !B(j, "success")) return;
            string path = S(j, "path");
            try
            {
                byte[] bytes = File.ReadAllBytes(path);
                using (var ms = new MemoryStream(bytes))
                {
                    var old = thumb.Image;
                    thumb.Image = new Bitmap(Image.FromStream(ms));
                    if (old != null) old.Dispose();
                }
                files.Items.Insert(0, Path.GetFileName(path) + "   " + (bytes.Length / 1024.0).ToString("0.0") + " KB");
                status.Text = "CaptureScreenshotCompleted: the host shows the capture.";
            }
            catch (IOException) { status.Text = "The capture could not be read."; }
        }

        public async Task Batch()
        {
            if (busy) return;
            busy = true;
            try
            {
                int done = 0;
                foreach (var o in orders.Take(10))
                {
                    status.Text = "Batch: invoice " + (done + 1) + " of 10 (#" + o.Id + ")";
                    current = o;
                    list.SelectedIndex = orders.IndexOf(o);
                    await WaitWeb(invoice, "rendered", 8000);
                    if (!await SaveOne(o)) break;
                    done++;
                }
                status.Text = "Batch finished: " + done + " PDFs written.";
            }
            finally { busy = false; }
        }

        private void OpenFolder()
        {
            string dir = Path.Combine(Native.Info(6), "output");
            if (Directory.Exists(dir)) System.Diagnostics.Process.Start("explorer.exe", "\"" + dir + "\"");
        }
    }

    // 7 - Attachments: the host points LiteView2 at a file with SetLocalContentRoot/NavigateToLocalFile;
    //     WebView2's own viewer shows PDF/image; the PDF toolbar is set by the host.
    internal sealed class D07Attachments : DemoBase
    {
        public override int Id { get { return 7; } }
        public override string Title { get { return "Attachments"; } }
        public override string What { get { return "Click an attachment: the host points LiteView2 at the file with SetLocalContentRoot and NavigateToLocalFile, and WebView2's own viewer shows the PDF or image. The host trims the PDF toolbar with HiddenPdfToolbarItems."; } }
        public override string[] EventProcs { get { return new[] { "NavigationCompleted" }; } }
        public override string Note { get { return "Not OpenDocument: in the current LiteView2 build it cannot show PDF or image files (Navigate refuses file:// URLs)."; } }

        private readonly EngineView view;
        private ListBox list;
        private Label showing;
        private int hidden;
        private int currentIndex = -1;
        public override string TestState { get { return showing == null ? "" : showing.Text; } }

        public D07Attachments()
        {
            view = NewEngine(7, "LiteView2Ctrl1", 0);
            view.ProductEvent += delegate(EngineView v, string n, IDictionary<string, object> j)
            {
                if (n == "NavigationCompleted" && B(j, "success") && currentIndex >= 0 && showing != null) showing.Text = "Showing: " + Names[currentIndex];
            };
            InitLayout(340, new SurfaceFrame(view, null));
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmProduct", "Product record", new[] { "Products" });
            var fields = HostUi.Fields(
                ("Item", HostUi.Text("DC-316", 150, true)),
                ("Description", HostUi.Text("Deck cleat, stainless 316", 180, true)),
                ("Supplier", HostUi.Text("Northgate Components", 180, true)),
                ("Unit price", HostUi.Text("€28.00", 90, true)));
            list = new ListBox { Dock = DockStyle.Top, Height = 72, Font = Theme.HostFont, IntegralHeight = false };
            list.Items.AddRange(Names);
            list.SelectedIndexChanged += delegate { Open(list.SelectedIndex); };
            var hideSave = new CheckBox { Text = "Hide Save / Save As", AutoSize = true, Font = Theme.HostFont, Checked = (hidden & 5) == 5 };
            var hidePrint = new CheckBox { Text = "Hide Print", AutoSize = true, Font = Theme.HostFont, Checked = (hidden & 2) == 2 };
            EventHandler sync = async delegate
            {
                hidden = (hideSave.Checked ? 1 | 4 : 0) | (hidePrint.Checked ? 2 : 0);
                await view.Run(171, hidden.ToString());
                if (currentIndex == 0) Open(0); // reopen the PDF so the toolbar change applies
            };
            hideSave.CheckedChanged += sync;
            hidePrint.CheckedChanged += sync;
            showing = new Label { Dock = DockStyle.Top, Height = 26, Font = new Font(Theme.HostFont, FontStyle.Bold), ForeColor = Theme.Accent, TextAlign = ContentAlignment.MiddleLeft };
            Host.Body.Controls.Add(showing);
            Host.Body.Controls.Add(HostUi.Row(hideSave, hidePrint));
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "PDF toolbar (set by the host)", Font = new Font(Theme.HostFont, FontStyle.Bold), TextAlign = ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(list);
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "Attachments", Font = new Font(Theme.HostFont, FontStyle.Bold), TextAlign = ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(fields);
            if (currentIndex >= 0) list.SelectedIndex = currentIndex;
        }

        private async void Open(int index)
        {
            if (index < 0) return;
            currentIndex = index;
            if (showing != null) showing.Text = "Opening " + Names[index] + " ...";
            if (!Ok(await view.Run(170, index.ToString())) && showing != null) showing.Text = "Could not open the attachment.";
        }

        private static readonly string[] Names =
        {
            "Spec sheet  (PDF, 4 KB)",
            "Product photo  (PNG)",
            "Delivery note DN-20417  (scan, PNG)"
        };
    }
}
