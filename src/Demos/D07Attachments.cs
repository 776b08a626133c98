using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;
using static LiteView2Showcase.Data.Json;

namespace LiteView2Showcase.Demos
{
    // 7 - Attachments: the host points LiteView2 at a file with SetLocalContentRoot/NavigateToLocalFile;
    //     WebView2's own viewer shows PDF/image; the PDF toolbar is set by the host.
    internal sealed class D07Attachments : DemoBase
    {
        public override int Id { get { return Api.DemoAttachments; } }
        public override string Title { get { return "Attachments"; } }
        public override string What { get { return "Click an attachment: the host points LiteView2 at the file with SetLocalContentRoot and NavigateToLocalFile, and WebView2's own viewer shows the PDF or image. The host trims the PDF toolbar with HiddenPdfToolbarItems."; } }
        public override string[] EventProcs { get { return new[] { "NavigationCompleted" }; } }
        public override string Note { get { return "Not OpenDocument: in the current LiteView2 build it cannot show PDF or image files (Navigate refuses file:// URLs)."; } }

        private readonly EngineView view;
        private ListBox list;
        private Label showing;
        private int hidden;
        /// <summary>
        /// -1 until an attachment is picked, so the NavigationCompleted handler ignores completions
        /// before then.
        /// </summary>
        private int currentIndex = -1;
        public override string TestState { get { return showing == null ? "" : showing.Text; } }

        public D07Attachments()
        {
            view = NewEngine(Api.DemoAttachments, "LiteView2Ctrl1", Api.ProfileDefault);
            view.ProductEvent += delegate(EngineView v, string n, IDictionary<string, object> j)
            {
                // showing is null until BuildHost runs, and a failed navigation leaves the
                // "Opening" text in place.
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
            // Checked is read from hidden so a host rebuilt after a lens change keeps the toolbar
            // choice; it is set before CheckedChanged is wired, so no sync fires here.
            var hideSave = new CheckBox { Text = "Hide Save / Save As", AutoSize = true, Font = Theme.HostFont, Checked = (hidden & 5) == 5 };
            var hidePrint = new CheckBox { Text = "Hide Print", AutoSize = true, Font = Theme.HostFont, Checked = (hidden & 2) == 2 };
            EventHandler sync = async delegate
            {
                // Save / Save As sets 1 | 4 and Print sets 2, so both boxes give 7 and Print alone
                // gives 2.
                hidden = (hideSave.Checked ? 1 | 4 : 0) | (hidePrint.Checked ? 2 : 0);
                await view.Run(Api.D7PdfToolbar, hidden.ToString());
                if (currentIndex == 0) Open(0); // reopen the PDF so the toolbar change applies
            };
            hideSave.CheckedChanged += sync;
            hidePrint.CheckedChanged += sync;
            showing = new Label { Dock = DockStyle.Top, Height = 26, Font = new Font(Theme.HostFont, FontStyle.Bold), ForeColor = Theme.Accent, TextAlign = ContentAlignment.MiddleLeft };
            // Top-docked controls added later sit above earlier ones, so these are added
            // bottom-up: fields end up first and showing last.
            Host.Body.Controls.Add(showing);
            Host.Body.Controls.Add(HostUi.Row(hideSave, hidePrint));
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "PDF toolbar (set by the host)", Font = new Font(Theme.HostFont, FontStyle.Bold), TextAlign = ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(list);
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "Attachments", Font = new Font(Theme.HostFont, FontStyle.Bold), TextAlign = ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(fields);
            // Setting SelectedIndex raises SelectedIndexChanged, so the rebuilt host opens the
            // current attachment again.
            if (currentIndex >= 0) list.SelectedIndex = currentIndex;
        }

        private async void Open(int index)
        {
            if (index < 0) return;
            currentIndex = index;
            if (showing != null) showing.Text = "Opening " + Names[index] + " ...";
            if (!Ok(await view.Run(Api.D7Open, index.ToString())) && showing != null) showing.Text = "Could not open the attachment.";
        }

        /// <summary>
        /// The index is what D7Open receives, and index 0 must stay the PDF because the toolbar
        /// sync reopens only that one.
        /// </summary>
        private static readonly string[] Names =
        {
            "Spec sheet  (PDF, 4 KB)",
            "Product photo  (PNG)",
            "Delivery note DN-20417  (scan, PNG)"
        };
    }
}
