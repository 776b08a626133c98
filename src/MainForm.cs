/*
 * Builds the main window of the showcase: a brand bar with host-lens buttons, a ribbon, a
 * navigation pane, a tab area for demo pages, a side pane describing the active demo, an event
 * strip and a status bar. Demo pages are created on demand by catalogue id and cached, so
 * reopening a demo activates its existing tab. The tab control's Closing and ActiveChanged events
 * keep that cache, the nav selection, the ribbon's contextual tools and the side pane in step.
 * Lens choices are stored on Theme, and the lens buttons and brand bar repaint when Theme raises
 * Changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase
{
    internal sealed class MainForm : Form
    {
        /// <summary>
        /// Opened in the default browser by OpenTrial.
        /// </summary>
        public const string TrialUrl = "https://www.liteview2-vendor.example/products/liteview2/";

        // Demos grouped so the nav builds by group.
        public static readonly (int id, string group, string title)[] Catalogue =
        {
            (Api.DemoCustomer360, "Start here", "Customer 360"),
            (Api.DemoApprovals, "Talk to the Web", "Order Approvals"),
            (Api.DemoCatalogue, "Data & UI", "Web Data → Sheet"),
            (Api.DemoControls, "Data & UI", "Modern Controls"),
            (Api.DemoLocalApp, "Data & UI", "Local Web App"),
            (Api.DemoPortal, "Automate", "Supplier Portal"),
            (Api.DemoPolicy, "Control", "Navigation Policy"),
            (Api.DemoDownloads, "Control", "Downloads"),
            (Api.DemoProfiles, "Control", "Profiles & Guest"),
            (Api.DemoInvoice, "Output", "Invoice → PDF"),
            (Api.DemoAttachments, "Output", "Attachments"),
        };

        /// <summary>
        /// The current guided tour, or null before the first StartTour; replaced and disposed by
        /// StartTour, disposed again when the form closes.
        /// </summary>
        Tour tour;

        readonly Ribbon ribbon = new Ribbon { Dock = DockStyle.Top };
        readonly NavPane nav = new NavPane { Dock = DockStyle.Left };
        readonly DocTabs tabs = new DocTabs { Dock = DockStyle.Fill };
        readonly BehindPane behind = new BehindPane { Dock = DockStyle.Right };
        readonly EventStrip strip = new EventStrip { Dock = DockStyle.Bottom };
        readonly StatusStrip status = new StatusStrip();
        readonly ToolStripStatusLabel stReady = new ToolStripStatusLabel("Ready");
        readonly ToolStripStatusLabel stView = new ToolStripStatusLabel("Form View");
        readonly ToolStripStatusLabel stControl = new ToolStripStatusLabel();
        readonly ToolStripStatusLabel stRuntime = new ToolStripStatusLabel();
        readonly ToolStripStatusLabel stContent = new ToolStripStatusLabel("Content: inside the showcase engine (offline)")
        { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        readonly Panel top = new Panel { Dock = DockStyle.Top, Height = 40 };
        /// <summary>
        /// Demo pages created by OpenDemo, keyed by catalogue id. Popups from OpenPopup are never
        /// stored here, so handlers compare the stored instance with the page before acting on it.
        /// </summary>
        readonly Dictionary<int, DemoBase> open = new Dictionary<int, DemoBase>();

        public MainForm()
        {
            Text = "Harbor Point Supply — Sales Desk  ·  LiteView2 Showcase";
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            StartPosition = FormStartPosition.CenterScreen;
            var wa = Screen.PrimaryScreen.WorkingArea;
            // Without a --window size, the default is 1560x960 kept 40 pixels inside the primary
            // screen's working area; a 1366x728 working area gives 1326x688.
            Size = Program.WindowSize.IsEmpty ? new Size(Math.Min(1560, wa.Width - 40), Math.Min(960, wa.Height - 40))
                                              : Program.WindowSize;
            MinimumSize = new Size(1000, 620);
            SizeChanged += (s, e) => nav.FitWindow(Width);
            // Size was already set above, before this handler was attached, so the nav is fitted
            // once here for the starting width.
            nav.FitWindow(Width);
            BackColor = Theme.Window;
            Font = Theme.Ui;
            // Lets the form see key events before the focused child control does.
            KeyPreview = true;

            BuildTop();
            BuildRibbon();

            // Nav entries are added in catalogue order, each under its group heading.
            foreach (var c in Catalogue)
                nav.Add(c.group, c.title, c.id);
            nav.OpenDemo += id => OpenDemo(id);

            status.Items.AddRange(new ToolStripItem[] { stReady, new ToolStripSeparator(), stView,
                new ToolStripSeparator(), stControl, new ToolStripSeparator(), stRuntime,
                new ToolStripSeparator(), stContent });
            status.BackColor = Color.White;

            // WinForms docks controls in reverse order of addition, so the status bar and top bar
            // take the outer edges first and the Fill tab area, added first, gets whatever space
            // remains.
            Controls.Add(tabs);
            Controls.Add(behind);
            Controls.Add(nav);
            Controls.Add(strip);
            Controls.Add(ribbon);
            Controls.Add(top);
            Controls.Add(status);

            tabs.ActiveChanged += OnActiveChanged;
            tabs.Closing += page =>
            {
                // Only forget the cached page if it is this exact instance; a closing popup or an
                // already replaced page must not remove the live entry.
                if (page is DemoBase d && open.ContainsKey(d.Id) && open[d.Id] == d)
                    open.Remove(d.Id);
            };

            // Static event: status text from any demo page lands in the first status label.
            DemoBase.StatusText += (d, text) => stReady.Text = text;
            DemoBase.OpenPopupRoute += route =>
            {
                // Posted to the form's message loop so the popup tab opens on the UI thread, after
                // the raising handler has returned.
                BeginInvoke(new Action(() => OpenPopup(route)));
            };
            Theme.Changed += () => { top.Invalidate(true); ribbon.Invalidate(); UpdateBehind(); };
            stControl.Text = "LiteView2 " + Native.Info(Api.InfoControlVersion);
            stRuntime.Text = "WebView2 " + Native.Info(Api.InfoRuntimeVersion);

            // The first demo opens only once the window is visible.
            Shown += (s, e) => OpenDemo(Api.DemoCustomer360);
        }

        // ---- top bar: brand + the definitive lens switch ----

        void BuildTop()
        {
            top.BackColor = Color.White;
            // Paints the brand bar: an accent square with initials, the title, a muted subtitle
            // and a one-pixel bottom border.
            top.Paint += (s, e) =>
            {
                var g = e.Graphics;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                using (var mark = new SolidBrush(Theme.Accent))
                    g.FillRectangle(mark, 12, 8, 24, 24);
                g.DrawString("HP", Theme.UiBold, Brushes.White, 13f, 12f);
                using (var t = new SolidBrush(Theme.Text))
                    g.DrawString("Harbor Point Supply — Sales Desk", Theme.Title, t, 44f, 9f);
                using (var m = new SolidBrush(Theme.Muted))
                    g.DrawString("LiteView2 Showcase: a VBA-style business app with LiteView2 inside", Theme.Small,
                        m, 330f, 14f);
                using (var pen = new Pen(Theme.Border))
                    g.DrawLine(pen, 0, top.Height - 1, top.Width, top.Height - 1);
            };

            var lensBar = new FlowLayoutPanel
            {
                Dock = DockStyle.Right,
                Width = 360,
                FlowDirection = FlowDirection.LeftToRight,
                Padding = new Padding(0, 6, 8, 0),
                BackColor = Color.White
            };
            lensBar.Controls.Add(new Label { Text = "Host lens:", AutoSize = true,
                Margin = new Padding(0, 6, 6, 0), ForeColor = Theme.Muted });
            // One flat button per Lens value; its Tag holds the lens so paintLens can compare it
            // with Theme.Lens.
            foreach (Lens l in Enum.GetValues(typeof(Lens)))
            {
                var b = new Button
                {
                    Text = Theme.LensName(l), AutoSize = true,
                    FlatStyle = FlatStyle.Flat, Height = 28,
                    Margin = new Padding(0, 0, 4, 0), Tag = l
                };
                Lens lens = l;
                b.Click += (s, e) => SetLens(lens);
                lensBar.Controls.Add(b);
            }
            Action paintLens = () =>
            {
                foreach (Control c in lensBar.Controls)
                    if (c is Button b)
                    {
                        bool on = (Lens)b.Tag == Theme.Lens;
                        b.BackColor = on ? Theme.Accent : Color.White;
                        b.ForeColor = on ? Color.White : Theme.Text;
                        b.FlatAppearance.BorderColor = on ? Theme.Accent : Theme.Border;
                    }
            };
            // Restyles the buttons whenever Theme raises Changed, so the highlighted button
            // follows lens changes made from the ribbon too.
            Theme.Changed += () => paintLens();
            paintLens();
            top.Controls.Add(lensBar);
        }

        public void SetLens(Lens l)
        {
            Theme.Lens = l;
            UpdateBehind();
        }

        // ---- the designer-style ribbon ----

        RibbonButton Demo(string text, string icon, int id)
        {
            // Ribbon buttons for demos open by id and show as checked while that demo's page is
            // active.
            return new RibbonButton(text, icon, () => OpenDemo(id), null)
            {
                IsChecked = () => tabs.ActivePage is DemoBase d && d.Id == id
            };
        }

        void BuildRibbon()
        {
            // Home
            ribbon.AddTab(new RibbonTab("Home",
                new RibbonGroup("Start",
                    new RibbonButton("Start Tour", "tour", () => StartTour()),
                    new RibbonButton("Demo Gallery", "gallery", () => ShowGallery())),
                new RibbonGroup("Data",
                    new RibbonButton("Reset Demo\nData", "reset", () => ResetData())),
                new RibbonGroup("View",
                    new RibbonButton("Access", "app", () => SetLens(Lens.Access))
                        { IsChecked = () => Theme.Lens == Lens.Access },
                    new RibbonButton("Excel VBA", "table", () => SetLens(Lens.Excel))
                        { IsChecked = () => Theme.Lens == Lens.Excel },
                    new RibbonButton("VB6", "controls", () => SetLens(Lens.VB6))
                        { IsChecked = () => Theme.Lens == Lens.VB6 }),
                new RibbonGroup("Help",
                    new RibbonButton("About", "about", () => new AboutForm().ShowDialog(this)),
                    new RibbonButton("Get the\nDeveloper Trial", "trial", () => OpenTrial()))));

            // Talk to the Web
            ribbon.AddTab(new RibbonTab("Talk to the Web",
                new RibbonGroup("Two-way",
                    Demo("Customer 360", "customer", Api.DemoCustomer360),
                    Demo("Approvals", "approve", Api.DemoApprovals)),
                new RibbonGroup("Bridge",
                    Demo("Call JavaScript\nas an Object", "vba", Api.DemoCatalogue))));

            // Data & UI
            ribbon.AddTab(new RibbonTab("Data & UI",
                new RibbonGroup("Show data",
                    Demo("Web Data →\nTable/Sheet", "import", Api.DemoCatalogue)),
                new RibbonGroup("Modern UI",
                    Demo("Modern\nControls", "controls", Api.DemoControls)),
                new RibbonGroup("Ship it",
                    Demo("Local Web\nApp", "app", Api.DemoLocalApp))));

            // Automate
            ribbon.AddTab(new RibbonTab("Automate",
                new RibbonGroup("Portals",
                    Demo("Supplier\nPortal", "portal", Api.DemoPortal)),
                new RibbonGroup("Extract",
                    new RibbonButton("Read Price\nList", "price", async () =>
                    {
                        // OpenDemo always leaves an entry under this id, so the lookup below
                        // cannot miss; prices are read only if the entry is a D04Portal.
                        OpenDemo(Api.DemoPortal);
                        if (open[Api.DemoPortal] is D04Portal d) await d.ReadPrices();
                    }))));

            // Control
            ribbon.AddTab(new RibbonTab("Control",
                new RibbonGroup("Navigation",
                    Demo("Navigation\nPolicy", "shield", Api.DemoPolicy)),
                new RibbonGroup("Files",
                    Demo("Downloads", "download", Api.DemoDownloads)),
                new RibbonGroup("Sessions",
                    Demo("Profiles &\nGuest", "profiles", Api.DemoProfiles))));

            // Output
            ribbon.AddTab(new RibbonTab("Output",
                new RibbonGroup("Reports",
                    Demo("Invoice →\nPDF", "invoice", Api.DemoInvoice)),
                new RibbonGroup("Documents",
                    Demo("Attachments\nViewer", "attach", Api.DemoAttachments))));

            // Developer
            ribbon.AddTab(new RibbonTab("Developer",
                new RibbonGroup("Proof",
                    new RibbonButton("Show VBA", "vba", () => behind.ShowVba(true)),
                    new RibbonButton("Events\nPane", "events", () => { strip.SetExpanded(true); }))));
        }

        // ---- demo management ----

        public DemoBase OpenDemo(int id)
        {
            // A missing or disposed entry gets a new page and tab; a live one just has its tab
            // activated.
            if (!open.TryGetValue(id, out var d) || d.IsDisposed)
            {
                d = Create(id);
                open[id] = d;
                tabs.Open(d, d.Title);
            }
            else tabs.Activate(d);
            return d;
        }

        static DemoBase Create(int id)
        {
            switch (id)
            {
                case Api.DemoCustomer360: return new D01Customer360();
                case Api.DemoApprovals: return new D02Approvals();
                case Api.DemoControls: return new D03Controls();
                case Api.DemoPortal: return new D04Portal();
                case Api.DemoPolicy: return new D05Policy(null);
                case Api.DemoInvoice: return new D06Invoice();
                case Api.DemoAttachments: return new D07Attachments();
                case Api.DemoDownloads: return new D08Downloads();
                case Api.DemoProfiles: return new D09Profiles();
                case Api.DemoLocalApp: return new D10LocalApp();
                // Any id not listed, including Api.DemoCatalogue, gets the web-to-sheet demo.
                default: return new D11WebToSheet();
            }
        }

        void OpenPopup(string route)
        {
            // Popups are never cached: each route opens a new policy page in its own tab, and an
            // empty route is ignored.
            if (string.IsNullOrEmpty(route)) return;
            var d = new D05Policy(route);
            tabs.Open(d, d.Title);
        }

        void OnActiveChanged(Control page)
        {
            var d = page as DemoBase;
            // The nav highlights only cached demo pages; popups and non-demo pages give -1, which
            // selects nothing.
            nav.Selected = d != null && open.ContainsKey(d.Id) && open[d.Id] == d ? d.Id : -1;
            // Null tools clear the contextual ribbon tabs when the active page is not a demo.
            ribbon.SetContextual(d != null ? d.Tools : null, false);
            UpdateBehind();
            ribbon.Invalidate();
        }

        void UpdateBehind()
        {
            var d = tabs.ActivePage as DemoBase;
            if (d == null)
            {
                behind.Show("Open a demo from the ribbon or the navigation pane.", null, null, null);
                return;
            }
            // The snippet is passed as a function so the pane can render code for whichever lens
            // it shows.
            behind.Show(d.What, d.EventProcs, lens => d.Snippet(lens), d.Note);
        }

        // ---- ribbon actions ----

        void ShowGallery()
        {
            // The gallery opens a demo only when closed with OK, and is disposed either way.
            using (var g = new GalleryForm())
                if (g.ShowDialog(this) == DialogResult.OK)
                    OpenDemo(g.Chosen);
        }

        void ResetData()
        {
            // Pages is copied first because closing a tab changes it while it is being walked.
            foreach (var d in tabs.Pages.ToList()) tabs.Close(d);
            open.Clear();
            // A fresh data set shared by every demo through DemoBase; the cache is cleared first
            // so no old page keeps showing stale data.
            DemoBase.Data = new HarborPoint();
            OpenDemo(Api.DemoCustomer360);
            stReady.Text = "Demo data reset.";
        }

        public static void OpenTrial()
        {
            // Shell execute hands the URL to the default browser; a Win32Exception, such as when
            // no handler exists, is ignored.
            try { Process.Start(new ProcessStartInfo(TrialUrl) { UseShellExecute = true }); }
            catch (System.ComponentModel.Win32Exception) { }
        }

        public void StartTour()
        {
            // A running tour is disposed before a new one starts, so only one is ever active.
            if (tour != null) tour.Dispose();
            tour = new Tour(this, tabs);
            tour.Start();
        }

        public Tour ActiveTour => tour;

        public BehindPane Behind => behind;
        public EventStrip Strip => strip;

        public void CenterOnScreen()
        {
            CenterToScreen();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (tour != null) tour.Dispose();
            // Every tab is closed before the form goes away, on a copy of Pages for the same
            // reason as in ResetData.
            foreach (var p in tabs.Pages.ToList()) tabs.Close(p);
            base.OnFormClosing(e);
        }
    }
}
