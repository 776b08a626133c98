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
    // 6 - Invoice -> PDF: PrintToPdfWithSettings + PrintToPdfCompleted, a second LiteView2, captures.
    internal sealed class D06Invoice : DemoBase
    {
        public override int Id { get { return Api.DemoInvoice; } }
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
                        new RibbonButton("Print…", "print", delegate { invoice.Run(Api.D6PrintDialog, null); }),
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
            // The 30 orders with the highest Id, newest first. At least one order is required, or
            // orders[0] throws.
            orders = Data.Orders.OrderByDescending(delegate(Order o) { return o.Id; }).Take(30).ToList();
            current = orders[0];
            invoice = NewEngine(Api.DemoInvoice, "LiteView2Ctrl1", Api.ProfileDefault);
            viewer = NewEngine(Api.DemoPdfViewer, "LiteView2Ctrl2", Api.ProfileDefault);
            // Every "ready" renders the current order, so a reload redraws the selected invoice.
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
            // The selection is set before the handler is attached, so building the list does not
            // render. The first render comes from "ready".
            list.SelectedIndex = orders.IndexOf(current);
            // A cleared selection gives -1 and is ignored.
            list.SelectedIndexChanged += delegate { if (list.SelectedIndex >= 0) { current = orders[list.SelectedIndex]; Render(); } };
            var orientationBox = HostUi.Combo(new[] { "Portrait", "Landscape" }, 100);
            orientationBox.SelectedItem = orientation;
            orientationBox.SelectedIndexChanged += delegate { orientation = (string)orientationBox.SelectedItem; };
            var marginsBox = HostUi.Combo(new[] { "Normal", "Narrow", "Wide" }, 100);
            marginsBox.SelectedItem = margins;
            marginsBox.SelectedIndexChanged += delegate { margins = (string)marginsBox.SelectedItem; };
            var pdf = HostUi.Button("Save PDF", async delegate { await SavePdf(); });
            var cap = HostUi.Button("Capture", delegate { CaptureNow(); });
            var bat = HostUi.Button("Batch PDFs", async delegate { await Batch(); });
            thumb = new PictureBox { Dock = DockStyle.Top, Height = 110, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
            files = new ListBox { Dock = DockStyle.Top, Height = 80, Font = Theme.Small, IntegralHeight = false };
            status = new Label { Dock = DockStyle.Top, Height = 36, Font = Theme.Small, ForeColor = Theme.Accent };
            var sized = new Control[]
            {
                HostUi.Fields(("Orientation", orientationBox), ("Margins", marginsBox)),
                HostUi.Row(pdf, cap, bat),
                new Label { Dock = DockStyle.Top, Height = 20, Text = "Orders", Font = new Font(Theme.HostFont, FontStyle.Bold) },
                list, status,
                new Label { Dock = DockStyle.Top, Height = 18, Text = "Files written", Font = Theme.Small, ForeColor = Theme.Muted },
                files,
                new Label { Dock = DockStyle.Top, Height = 18, Text = "Capture (thumbnail in the host)", Font = Theme.Small, ForeColor = Theme.Muted },
                thumb
            };
            // Everything is forced to Top, the list included; its height is set by fit instead of
            // Fill.
            foreach (var c in sized) c.Dock = DockStyle.Top;
            // Added in reverse because the last Top control added docks topmost, so the panel
            // shows the array in order from top to bottom.
            for (int i = sized.Length - 1; i >= 0; i--) Host.Body.Controls.Add(sized[i]);
            EventHandler fit = delegate
            {
                // The list gets what the other controls and padding leave, but never less than 150
                // px. Example: body 600, others 440, padding 10 → list 150; with others 400 → 190.
                int taken = sized.Where(delegate(Control c) { return c != list; }).Sum(delegate(Control c) { return c.Height; }) + Host.Body.Padding.Vertical;
                list.Height = Math.Max(150, Host.Body.ClientSize.Height - taken);
            };
            Host.Body.Resize += fit;
            // Runs once here so the list is sized before the first Resize.
            fit(null, EventArgs.Empty);
        }

        private void Render()
        {
            invoice.Run(Api.D6Render, Json.Rows(HarborPoint.InvoiceRows(current)));
        }

        public async Task SavePdf()
        {
            if (busy) return;
            busy = true;
            // Shares busy with Batch, so Save PDF during a batch does nothing.
            try { await SaveOne(current); }
            finally { busy = false; }
        }

        private async Task<bool> SaveOne(Order o)
        {
            // The wait starts before the request, so a PrintToPdfCompleted arriving while Run is
            // still pending can still be matched. It gives up after 25000 ms.
            var done = WaitProduct(invoice, "PrintToPdfCompleted", 25000);
            // Settings are sent lower-cased, e.g. "Landscape" → "landscape".
            var res = await invoice.Run(Api.D6SavePdf, Json.Obj("orderId", o.Id, "orientation", orientation.ToLowerInvariant(), "margins", margins.ToLowerInvariant()));
            if (!Ok(res)) { status.Text = "PrintToPdfWithSettings failed."; return false; }
            var d = await done;
            // No event, or one without success, counts as a failure and stops a batch.
            if (d == null || !B(d, "success")) { status.Text = "The PDF was not written."; return false; }
            string path = S(d, "path");
            // Newest entry goes first; the size is shown in KB to one decimal, e.g. 1536 bytes →
            // "1.5 KB".
            files.Items.Insert(0, Path.GetFileName(path) + "   " + (new FileInfo(path).Length / 1024.0).ToString("0.0") + " KB");
            status.Text = "Saved " + Path.GetFileName(path) + ". PrintToPdfCompleted fired; the second control shows it.";
            // The second control is asked to show the PDF only after a confirmed write.
            await viewer.Run(Api.ViewPdf, Json.Obj("orderId", o.Id));
            return true;
        }

        private void CaptureNow()
        {
            invoice.Run(Api.D6Capture, Json.Obj("orderId", current.Id));
        }

        private void OnInvoiceEvent(EngineView v, string name, IDictionary<string, object> j)
        {
            // Only successful capture completions are handled; every other event is ignored here.
            if (name != "CaptureScreenshotCompleted" || !B(j, "success")) return;
            string path = S(j, "path");
            try
            {
                // The bytes are read up front and the image copied into a new Bitmap. The file is
                // then not held open, and the stream can be disposed.
                byte[] bytes = File.ReadAllBytes(path);
                using (var ms = new MemoryStream(bytes))
                {
                    // The old image is disposed only after the replacement is in place, so the
                    // PictureBox never shows a disposed image.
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
                // Only the first 10 of the listed orders are written.
                foreach (var o in orders.Take(10))
                {
                    status.Text = "Batch: invoice " + (done + 1) + " of 10 (#" + o.Id + ")";
                    current = o;
                    // Changing the selection fires SelectedIndexChanged, which renders this order.
                    // The loop then waits up to 8000 ms for the page's "rendered" message before
                    // printing.
                    list.SelectedIndex = orders.IndexOf(o);
                    await WaitWeb(invoice, "rendered", 8000);
                    // Stops at the first failed PDF, so done counts only files actually written.
                    if (!await SaveOne(o)) break;
                    done++;
                }
                status.Text = "Batch finished: " + done + " PDFs written.";
            }
            finally { busy = false; }
        }

        private void OpenFolder()
        {
            // Explorer opens only if the output subfolder exists. The path is quoted so a folder
            // with spaces arrives as one argument.
            string dir = Path.Combine(Native.Info(Api.InfoOutputFolder), "output");
            if (Directory.Exists(dir)) System.Diagnostics.Process.Start("explorer.exe", "\"" + dir + "\"");
        }
    }
}
