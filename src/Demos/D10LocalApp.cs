/*
 * Shows a local multi-file web app in one engine view, and uses the host panel to list its files
 * and show the index.html source. Reveal runs the reveal script and, on success, fills the file
 * list and the source box from the result. SendTheme runs the theme script with "light" or "dark".
 * The host buttons and the Demo Tools ribbon tab both call these two methods. The mapping label
 * shows a folder expression chosen by the current Theme.Lens.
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
    // 10 — A multi-tab web app from four plain files with a Light/Dark switch.
    internal sealed class D10LocalApp : DemoBase
    {
        public override int Id { get { return Api.DemoLocalApp; } }
        public override string Title { get { return "Local Web App"; } }
        public override string What { get { return "A multi-tab web app made of four plain files. In your application they sit in a web folder next to your database and LiteView2 serves them as https://lv2.example/ (SetLocalContentRoot). Light / Dark: the host sends the theme with PostWebMessageAsJson."; } }
        public override string[] EventProcs { get { return new[] { "WebViewReady" }; } }
        public override string Note { get { return "In the showcase the four files are embedded in its engine. The theme uses PostWebMessageAsJson because PreferredColorScheme does not work in the current LiteView2 build."; } }
        /// <summary>
        /// Counts the listed files. It is empty before BuildHost and "0 files" until Reveal
        /// succeeds.
        /// </summary>
        public override string TestState { get { return files != null ? files.Items.Count.ToString() + " files" : ""; } }

        public override RibbonTab Tools
        {
            get
            {
                // Each read builds a new tab whose buttons call this instance's SendTheme and
                // Reveal.
                return new RibbonTab("Demo Tools",
                    new RibbonGroup("Theme",
                        new RibbonButton("Light", "theme", delegate { SendTheme("light"); }),
                        new RibbonButton("Dark", "theme", delegate { SendTheme("dark"); })),
                    new RibbonGroup("Files",
                        new RibbonButton("Reveal", "reveal", () => Reveal())));
            }
        }

        private readonly EngineView view;
        private ListView files;
        private TextBox source;
        private Label mapping;

        public D10LocalApp()
        {
            view = NewEngine(Api.DemoLocalApp, "LiteView2Ctrl1");
            InitLayout(400, new SurfaceFrame(view, "your app's own UI (plain HTML, CSS and JS files)"));
        }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmLocalApp", "Local Web App", "App");
            // Access and Excel each get their own path expression; every other lens falls back to
            // the App.Path form.
            string path = Theme.Lens == Lens.Access ? "CurrentProject.Path & \"\\web\"" : Theme.Lens == Lens.Excel ? "ThisWorkbook.Path & \"\\web\"" : "App.Path & \"\\web\"";
            mapping = new Label { Dock = DockStyle.Top, Height = 58, Font = Theme.HostFont, Text = "In your application:\nhttps://lv2.example/  →  " + path + "\nNetwork: not used." };
            files = new ListView { Dock = DockStyle.Top, Height = 118, View = System.Windows.Forms.View.Details, FullRowSelect = true, Font = Theme.Small };
            files.Columns.Add("File", 150);
            files.Columns.Add("Bytes", 80);
            source = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = Theme.Code, BackColor = System.Drawing.Color.FromArgb(250, 250, 250) };
            // The source box fills and the rest dock to the top, with the control added last at
            // the very top. From the top the panel shows the mapping label, the button row, the
            // file list, the "index.html" caption and then the source.
            Host.Body.Controls.Add(source);
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, Text = "index.html", Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold), TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(files);
            Host.Body.Controls.Add(HostUi.Row(
                HostUi.Button("Reveal the files", delegate { Reveal(); }),
                HostUi.Button("Light", delegate { SendTheme("light"); }),
                HostUi.Button("Dark", delegate { SendTheme("dark"); })));
            Host.Body.Controls.Add(mapping);
        }

        /// <summary>
        /// The task that Run returns is not awaited, so the outcome of the theme script is not
        /// looked at here.
        /// </summary>
        private void SendTheme(string t) { view.Run(Api.D10Theme, t); }

        public async void Reveal()
        {
            var r = await view.Run(Api.D10Reveal);
            // If the reveal fails, the file list and the source box keep whatever they showed
            // before.
            if (!Ok(r)) return;
            files.Items.Clear();
            // A "files" value that is not an array gives an empty list. Entries that are not
            // dictionaries are skipped.
            var list = r["files"] as object[] ?? new object[0];
            foreach (var f in list.OfType<IDictionary<string, object>>())
                files.Items.Add(new ListViewItem(new[] { Json.S(f, "name"), Json.S(f, "bytes") }));
            // Turns every line ending into CRLF so the multiline TextBox breaks lines correctly.
            // For example "a\r\nb\nc" first becomes "a\nb\nc" and then "a\r\nb\r\nc". A missing
            // source becomes empty text.
            string src = (Json.S(r, "source") ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            source.Text = src;
            Status("These plain files are the whole app. In your application: a web folder next to your database.");
        }
    }
}
