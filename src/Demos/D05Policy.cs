using System.Collections.Generic;
using System.Drawing;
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
        public override int Id { get { return Api.DemoPolicy; } }
        /// <summary>
        /// A pop-up instance is titled after the text following the last '/' of its route, e.g.
        /// "kb/returns" → "Pop-up: returns". With no '/', LastIndexOf gives -1 and the whole route
        /// is used.
        /// </summary>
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
                        new RibbonButton("Back", "back", delegate { view.Run(Api.D5Back, null); }),
                        new RibbonButton("Forward", "forward", delegate { view.Run(Api.D5Forward, null); }),
                        new RibbonButton("Refresh", "refresh", delegate { view.Load(Api.DemoPolicy); })),
                    new RibbonGroup("Find",
                        new RibbonButton("Find", "find", delegate { if (findBox != null) findBox.Focus(); })));
            }
        }

        private readonly EngineView view;
        private readonly string route;
        private bool allowPartner = true;
        /// <summary>
        /// The index follows the radio button order and maps in SendPolicy to "view", "tab" or
        /// "block".
        /// </summary>
        private int popups = 1; // 0 view, 1 tab, 2 block
        private int blocked;
        private Label decision, trackers, findResult;
        private TextBox findBox;
        /// <summary>
        /// Newlines in the decision text are flattened so the state fits on one line.
        /// </summary>
        public override string TestState { get { return (decision == null ? "" : decision.Text.Replace("\n", " ")) + " | " + (trackers == null ? "" : trackers.Text); } }

        public D05Policy(string popupRoute = null)
        {
            route = popupRoute;
            view = NewEngine(Api.DemoPolicy, "LiteView2Ctrl1", Api.ProfileDefault);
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
                // A C# for loop shares one variable across iterations. Without this copy, every
                // handler would see i after the loop ended, i.e. 3.
                int idx = i;
                var rb = new RadioButton { Text = labels[i], Left = 12, Top = 22 + i * 24, AutoSize = true, Checked = popups == i, Font = Theme.HostFont };
                // CheckedChanged fires on both the button being cleared and the one being checked.
                // Acting only on the checked one sends one policy per change.
                rb.CheckedChanged += delegate { if (rb.Checked) { popups = idx; SendPolicy(); } };
                radios.Controls.Add(rb);
            }
            decision = new Label { Dock = DockStyle.Top, Height = 64, Font = new Font(Theme.HostFont, FontStyle.Bold), ForeColor = Theme.Accent, Text = "Policy: click the links in the knowledge base." };
            trackers = new Label { Dock = DockStyle.Top, Height = 24, Font = Theme.HostFont, Text = "Tracker requests blocked: " + blocked };
            findBox = HostUi.Text("", 140);
            findResult = new Label { AutoSize = true, Font = Theme.Small, Margin = new Padding(0, 7, 0, 0) };
            var findBtn = HostUi.Button("Find", delegate
            {
                // Text is trimmed; an empty or all-space search sends nothing.
                if (findBox.Text.Trim().Length > 0) view.Run(Api.Find, findBox.Text.Trim());
            });
            findBox.KeyDown += delegate(object s, KeyEventArgs e)
            {
                // SuppressKeyPress keeps the Enter key from reaching the text box after the search
                // runs.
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
            view.Run(Api.D5SetPolicy, Json.Obj("allowPartner", allowPartner, "popups", popups == 0 ? "view" : popups == 1 ? "tab" : "block"));
        }

        private void OnReady()
        {
            // The policy goes out on every "ready", so a reload or a new pop-up instance works
            // with the current settings before any route is shown.
            SendPolicy();
            // The route is sent only after the policy, so the page is routed under the current
            // settings.
            if (route != null) view.Run(Api.D5Route, route);
        }

        private void OnProduct(EngineView v, string name, IDictionary<string, object> j)
        {
            string url = S(j, "url") ?? "";
            switch (name)
            {
                case "NavigationStarting":
                case "NewWindowRequested":
                    string policy = S(j, "policy"), reason = S(j, "reason");
                    // Events that carry no "policy" field leave the decision label as it was.
                    if (policy == null) break;
                    decision.Text = policy == "blocked" ? "Blocked by company policy:\n" + url + "\n(" + reason + ")"
                        : policy == "newtab" ? "Pop-up opened in a new host tab:\n" + url
                        : "Allowed:\n" + url + "\n(" + reason + ")";
                    decision.ForeColor = policy == "blocked" ? Color.FromArgb(0xB4, 0x1E, 0x1E) : Theme.Accent;
                    if (policy == "newtab") RaisePopup(S(j, "route"));
                    break;
                case "WebResourceRequested":
                    // The host counts by URL substring on its own. RefreshState then shows that
                    // count next to the engine's BlockedRequestCount.
                    if (url.Contains("tracker.example")) { blocked++; RefreshState(); }
                    break;
                case "FindMatchCountChanged":
                    findResult.Text = S(j, "count") + " matches";
                    break;
            }
        }

        /// <summary>
        /// Fire-and-forget. If the call is not Ok, the label keeps its previous text.
        /// </summary>
        private async void RefreshState()
        {
            var s = await view.Run(Api.D5State, null);
            if (Ok(s)) trackers.Text = "Tracker requests blocked: " + blocked + "   (BlockedRequestCount " + Json.S(s, "blockedRequestCount") + ")";
        }
    }
}
