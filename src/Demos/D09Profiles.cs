/*
 * Shows three engine views side by side in a 3×2 table. Each view is created with its own profile
 * value and has a cookie label beneath it. Each pane listens for web messages: "ready" runs the
 * session script and shows the cookies it returns, and "signin" runs the sign-in script for the
 * user named in the message. The host buttons use the same SignIn and ShowCookies path. They can
 * also reload every view, clear the Admin view's cookies, or rebuild the Guest pane through
 * CreatePane. A rebuild puts a new view and label on the same Pane object and swaps them into that
 * table column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    // 9 — Profiles & InPrivate, shown as three separate views.
    internal sealed class D09Profiles : DemoBase
    {
        public override int Id { get { return Api.DemoProfiles; } }
        public override string Title { get { return "Profiles & Guest"; } }
        public override string What { get { return "Three views of the same portal, each with its own cookie jar. Sign in differently in each: the host sets and reads the session cookie (SetCookie, GetCookies). Reload keeps each session; the Guest forgets everything when reopened."; } }
        public override string[] EventProcs { get { return new[] { "WebMessageReceived" }; } }
        public override string Note { get { return "In your application the pool's CreateWithProfile gives each view its own profile. The showcase gives each pane its own WebView2 data folder instead: the windowed control in this build does not apply profile names."; } }

        /// <summary>
        /// Per-view state that the message handler, SignIn and ShowCookies all share. View and
        /// Cookies are set by CreatePane, and each rebuild replaces them.
        /// </summary>
        private sealed class Pane { public string Name; public int Profile; public EngineView View; public Label Cookies; }
        private readonly Pane[] panes;
        private readonly TableLayoutPanel grid3 = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
        private Label info;

        public override string TestState
        {
            // Gives, for example, "Sales: cookies: sid=1 | Admin: cookies: (none) | Guest
            // (InPrivate-like): cookies: (none)". A pane with no label yet contributes only its
            // name.
            get { return string.Join(" | ", panes.Select(p => p.Name + ": " + (p.Cookies == null ? "" : p.Cookies.Text))); }
        }

        public D09Profiles()
        {
            panes = new[]
            {
                new Pane { Name = "Sales", Profile = Api.ProfileSales },
                new Pane { Name = "Admin", Profile = Api.ProfileAdmin },
                new Pane { Name = "Guest (InPrivate-like)", Profile = Api.ProfileGuest }
            };
            // Three equal percentage columns. Row 0 takes the remaining height for the views, and
            // row 1 is a fixed 58 pixels for the cookie labels.
            for (int i = 0; i < 3; i++) grid3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            grid3.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            grid3.RowStyles.Add(new RowStyle(SizeType.Absolute, 58));
            for (int i = 0; i < 3; i++) CreatePane(i);
            InitLayout(250, grid3);
        }

        private void CreatePane(int i)
        {
            var p = panes[i];
            // Control names count from 1, so the panes get LiteView2Ctrl1, LiteView2Ctrl2 and
            // LiteView2Ctrl3.
            p.View = NewEngine(Api.DemoProfiles, "LiteView2Ctrl" + (i + 1), p.Profile);
            // The handler captures this Pane, so its cookie text goes to whichever label the pane
            // holds when the message arrives.
            p.View.WebMessage += async delegate(EngineView v, string e, IDictionary<string, object> payload)
            {
                if (e == "ready") ShowCookies(p, await v.Run(Api.D9Session));
                else if (e == "signin") SignIn(p, Json.S(payload, "user"));
            };
            var frame = new SurfaceFrame(p.View, p.Name + " view") { Dock = DockStyle.Fill };
            p.Cookies = new Label { Dock = DockStyle.Fill, Font = Theme.Small, BackColor = System.Drawing.Color.White, BorderStyle = BorderStyle.FixedSingle, Text = "cookies: (none)", Padding = new Padding(4) };
            // Anything already in column i is removed and disposed. This lets the same method
            // serve both the first build, when the cells are empty, and a Guest reopen, which
            // discards the old frame and label.
            var old = grid3.GetControlFromPosition(i, 0);
            if (old != null) { grid3.Controls.Remove(old); old.Dispose(); }
            var oldc = grid3.GetControlFromPosition(i, 1);
            if (oldc != null) { grid3.Controls.Remove(oldc); oldc.Dispose(); }
            grid3.Controls.Add(frame, i, 0);
            grid3.Controls.Add(p.Cookies, i, 1);
        }

        private async void SignIn(Pane p, string user)
        {
            // The cookie label is refreshed from the result whether or not it succeeded. The info
            // text changes only on success, and only once BuildHost has created the label.
            var r = await p.View.Run(Api.D9SignIn, user);
            ShowCookies(p, r);
            if (info != null && Ok(r)) info.Text = p.Name + " signed in as " + user + " (session cookie set by the host).";
        }

        private void ShowCookies(Pane p, IDictionary<string, object> r)
        {
            // A null result, a missing "cookies" key or a value that is not an array all show
            // "(none)". Entries that are not dictionaries are skipped, e.g.
            // [{name:"sid",value:"42"}] shows "cookies: sid=42".
            object list = r != null && r.ContainsKey("cookies") ? r["cookies"] : null;
            object[] a = list as object[];
            p.Cookies.Text = a == null || a.Length == 0
                ? "cookies: (none)"
                : "cookies: " + string.Join("; ", a.OfType<IDictionary<string, object>>().Select(c => Json.S(c, "name") + "=" + Json.S(c, "value")));
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmSessions", "Sessions", "Sessions");
            info = new Label { Dock = DockStyle.Top, Height = 60, Font = Theme.Small, ForeColor = Theme.Accent };
            Host.Body.Controls.Add(info);
            // Each sign-in button is tied to one pane by its index: 0 is Sales and 1 is Admin.
            Host.Body.Controls.Add(HostUi.Row(HostUi.Button("Sign in Sales as Sam", delegate { SignIn(panes[0], "Sam Sales"); }, 200)));
            Host.Body.Controls.Add(HostUi.Row(HostUi.Button("Sign in Admin as Ada", delegate { SignIn(panes[1], "Ada Admin"); }, 200)));
            Host.Body.Controls.Add(HostUi.Row(HostUi.Button("Reload all three", delegate
            {
                // Loads the demo page again in every view without touching cookies, so each view's
                // session survives the reload.
                foreach (var p in panes) p.View.Load(Api.DemoProfiles);
                info.Text = "Reloaded: each view kept its own session.";
            }, 200)));
            Host.Body.Controls.Add(HostUi.Row(HostUi.Button("Clear Admin only", async delegate
            {
                // The clear script runs on the Admin view alone. Its result refreshes only that
                // pane's label.
                var r = await panes[1].View.Run(Api.D9Clear);
                ShowCookies(panes[1], r);
                info.Text = "ClearCookies on the Admin view only.";
            }, 200)));
            Host.Body.Controls.Add(HostUi.Row(HostUi.Button("Close and reopen Guest", delegate
            {
                // Replaces the Guest view and label with new ones; the previous frame is disposed
                // inside CreatePane.
                CreatePane(2);
                info.Text = "The guest view was closed and reopened: it has forgotten everything.";
            }, 200)));
            Host.Body.Controls.Add(HostUi.Note("Each pane is a separate view with its own cookie jar. The host decides which session each view uses."));
        }
    }
}
