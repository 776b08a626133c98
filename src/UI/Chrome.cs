/*
 * Builds the window chrome around the showcase: a side pane that explains the current action and
 * shows its VBA, an About dialog, a halt screen for a missing WebView2 runtime, and the Demo
 * Gallery. The side pane holds a property-sheet view and a code view in one docked area. It swaps
 * them by visibility and changes its own width to match. Callers feed it through Show and may open
 * the code view with ShowVba; both views read the current lens and accent from Theme, and a Theme
 * change re-colors the pane. The gallery returns the picked demo through Chosen, and the halt
 * screen can render itself into a PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    /// <summary>The expandable "Behind the scenes" pane: what this action does, which LiteView2 calls
    /// it makes, and the VBA for the selected host.</summary>
    internal sealed class BehindPane : Panel
    {
        /// The line shown under every action: this page runs the same code in a
        /// restricted demo runtime; the product is the ActiveX control.
        public const string TruthLine =
            "This showcase runs the same LiteView2 engine code in a restricted demo runtime. The product "
            + "you use from VBA is the LiteView2 ActiveX control.";
        /// <summary>
        /// Show fills what and note for each action; head, selType and truth get fixed text in the
        /// constructor.
        /// </summary>
        private readonly Label head = new Label();
        private readonly Label what = new Label();
        private readonly Label selType = new Label();
        private readonly Label truth = new Label();
        private readonly Label note = new Label();
        /// <summary>
        /// A two-column list pairing each event name with the fixed handler text "[Event
        /// Procedure]".
        /// </summary>
        private readonly ListView events = new ListView();
        private readonly Button showVba = new Button();
        private readonly Button back = new Button();
        private readonly Button copy = new Button();
        private readonly Panel sheet = new Panel();                                     // the normal behind-the-scenes sheet
        private readonly Panel vbaPanel = new Panel();                                  // the VBA view, same pane
        private readonly Label vbaTitle = new Label();
        private readonly Label vbaFooter = new Label();
        /// <summary>
        /// A read-only rich text box that Highlight fills and colors; Copy reads its text.
        /// </summary>
        private readonly RichTextBox code = new RichTextBox();
        /// <summary>
        /// Set by Show. When null, the Show VBA button is disabled and ShowVba skips filling the
        /// code view.
        /// </summary>
        private Func<Lens, string> snippet;                                              // per-lens VBA
        /// <summary>
        /// True while the pane is reduced to the narrow tab; Toggle flips it, and ShowVba clears it
        /// before opening either view.
        /// </summary>
        private bool collapsed;
        /// <summary>
        /// The pane switches between three widths: 330 for the sheet, 26 when collapsed and 640
        /// while the code view is open.
        /// </summary>
        private const int ExpandedWidth = 330;
        private const int CollapsedWidth = 26;                                          // a sliver at the right edge
        private const int VbaWidth = 640;

        /// <summary>True while the VBA view is open.</summary>
        public bool VbaVisible => vbaPanel.Visible;

        public BehindPane()
        {
            Width = ExpandedWidth;
            BackColor = Color.White;
            Padding = new Padding(1, 0, 0, 0);

            // header strip — the click toggles the pane
            head.Dock = DockStyle.Top; head.Height = 30; head.Font = Theme.UiBold; head.ForeColor = Color.White;
            head.TextAlign = ContentAlignment.MiddleLeft; head.Padding = new Padding(10, 0, 0, 0);
            head.Text = "Behind the scenes"; head.Cursor = Cursors.Hand;
            // The whole header is the toggle target, so the collapsed tab stays clickable at 26
            // pixels wide.
            head.Click += (s, e) => Toggle();

            // normal view
            sheet.Dock = DockStyle.Fill; sheet.Padding = new Padding(12, 10, 12, 10); sheet.AutoScroll = true;
            // Starts at 74 pixels, but FitText replaces this height with the wrapped height of the
            // text.
            what.Dock = DockStyle.Top; what.Font = Theme.Ui; what.ForeColor = Theme.Text; what.Height = 74;
            var dl = new Label { Dock = DockStyle.Top, Height = 20, Text = "What happens", Font = Theme.UiBold, ForeColor = Theme.Muted };
            var dp = new Label { Dock = DockStyle.Top, Height = 24, Text = "Property Sheet", Font = Theme.UiBold, ForeColor = Theme.Muted, TextAlign = ContentAlignment.BottomLeft };
            selType.Dock = DockStyle.Top; selType.Height = 22; selType.Font = Theme.Small; selType.ForeColor = Theme.Muted;
            selType.Text = "Selection type:  LiteView2Ctrl";
            // A painted imitation of a property-sheet tab row: one label with no click handling,
            // so the tabs do nothing.
            var tabs = new Label { Dock = DockStyle.Top, Height = 24, Font = Theme.Small, Text = "  Format     Data     [ Event ]     Other     All", ForeColor = Theme.Text, BackColor = Theme.Window, TextAlign = ContentAlignment.MiddleLeft };
            events.Dock = DockStyle.Top; events.Height = 150; events.View = View.Details; events.HeaderStyle = ColumnHeaderStyle.None;
            events.FullRowSelect = true; events.GridLines = true; events.Font = Theme.Small; events.BorderStyle = BorderStyle.FixedSingle;
            events.Columns.Add("Event", 150); events.Columns.Add("Handler", 130);
            showVba.Dock = DockStyle.Top; showVba.Height = 34; showVba.Text = "</>  Show VBA"; showVba.FlatStyle = FlatStyle.Flat; showVba.Font = Theme.UiBold;
            // The sheet's button always opens the code view; Back passes false to return.
            showVba.Click += (s, e) => ShowVba(true);
            var gap = new Panel { Dock = DockStyle.Top, Height = 12 };
            truth.Dock = DockStyle.Top; truth.Height = 64; truth.Font = Theme.Small; truth.ForeColor = Theme.Muted;
            truth.Text = TruthLine;
            // FitText also replaces this height, down to zero when there is no note.
            note.Dock = DockStyle.Top; note.Height = 70; note.Font = Theme.Small; note.ForeColor = Theme.Text;
            var gap2 = new Panel { Dock = DockStyle.Top, Height = 8 };
            // WinForms docks the last-added control first, so controls are added bottom to top: dl
            // ends at the top of the sheet and note at the bottom, with unnamed panels as fixed
            // gaps.
            sheet.Controls.Add(note); sheet.Controls.Add(gap2); sheet.Controls.Add(truth); sheet.Controls.Add(gap); sheet.Controls.Add(showVba); sheet.Controls.Add(new Panel { Dock = DockStyle.Top, Height = 10 });
            sheet.Controls.Add(events); sheet.Controls.Add(tabs); sheet.Controls.Add(selType); sheet.Controls.Add(dp); sheet.Controls.Add(what); sheet.Controls.Add(dl);

            // code view
            vbaPanel.Dock = DockStyle.Fill; vbaPanel.Padding = new Padding(10, 8, 10, 8); vbaPanel.Visible = false;
            vbaTitle.Dock = DockStyle.Top; vbaTitle.Height = 26; vbaTitle.Font = Theme.UiBold;
            code.Dock = DockStyle.Fill; code.ReadOnly = true; code.Font = Theme.Code; code.BackColor = Color.FromArgb(250, 250, 250);
            code.BorderStyle = BorderStyle.FixedSingle; code.WordWrap = false; code.DetectUrls = false;
            // Right-to-left flow puts the first-added Copy button at the far right, with Back to
            // its left.
            var vbaBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 4, 0, 0) };
            copy.Text = "Copy"; copy.Width = 80; copy.FlatStyle = FlatStyle.Flat;
            // Clipboard.SetText throws ExternalException when the clipboard cannot be opened; the
            // button then reads Busy instead of failing, and the next ShowVba resets it to Copy.
            copy.Click += (s, e) => { try { Clipboard.SetText(code.Text); copy.Text = "Copied"; } catch (System.Runtime.InteropServices.ExternalException) { copy.Text = "Busy"; } };
            back.Text = "Back"; back.Width = 80; back.FlatStyle = FlatStyle.Flat;
            back.Click += (s, e) => ShowVba(false);
            vbaBar.Controls.Add(copy); vbaBar.Controls.Add(back);
            vbaFooter.Dock = DockStyle.Bottom; vbaFooter.Height = 36; vbaFooter.Font = Theme.Small; vbaFooter.ForeColor = Theme.Muted;
            vbaFooter.Text = "Use your control's name. Every line calls the public LiteView2 API.";
            // Added in this order so vbaTitle docks at the top, the button bar and footer at the
            // bottom, and code fills what is left.
            vbaPanel.Controls.Add(code); vbaPanel.Controls.Add(vbaFooter); vbaPanel.Controls.Add(vbaBar); vbaPanel.Controls.Add(vbaTitle);

            // head is added last, so it docks first at the top; sheet and vbaPanel both fill the
            // rest and overlap, and visibility decides which one shows.
            Controls.Add(vbaPanel); Controls.Add(sheet); Controls.Add(head);
            // Re-measuring on every size change keeps the text blocks at their wrapped height as
            // the pane width changes.
            sheet.SizeChanged += (s, e) => FitText();
            Theme.Changed += Restyle;
            // Applies the current accent once at start, since Changed only fires on later theme
            // changes.
            Restyle();
        }

        /// <summary>
        /// Pulls the current accent into the header and the Show VBA button; Theme.Changed calls
        /// this on every theme change.
        /// </summary>
        private void Restyle()
        {
            head.BackColor = Theme.Accent;
            showVba.ForeColor = Theme.Accent; showVba.FlatAppearance.BorderColor = Theme.Accent;
            // The title and the snippet also follow Theme.Lens, so reopening the view swaps in the
            // new host's VBA.
            if (vbaPanel.Visible) ShowVba(true);     // re-highlight for the new lens's accent color
        }

        /// <summary>Collapse to a slim tab at the pane's right edge, like any property sheet.</summary>
        private void Toggle() { collapsed = !collapsed; Width = collapsed ? CollapsedWidth : ExpandedWidth; sheet.Visible = !collapsed && !vbaPanel.Visible; vbaPanel.Visible = !collapsed && vbaPanel.Visible; head.Text = collapsed ? "«" : "Behind the scenes"; }

        /// <summary>Size each text block to its wrapped height — never a clipped line.</summary>
        private void FitText()
        {
            // Usable width is the sheet's client width minus its 24 pixels of padding and a
            // scroll-bar allowance, floored at 120; with a 17-pixel scroll bar, a 329-pixel client
            // width gives 288.
            int w = Math.Max(120, sheet.ClientSize.Width - sheet.Padding.Horizontal - SystemInformation.VerticalScrollBarWidth);
            foreach (var l in new[] { what, note })
            {
                // A fixed width with unlimited height makes MeasureText return the wrapped height,
                // breaking words the way a multi-line text box does.
                var sz = TextRenderer.MeasureText(l.Text, l.Font, new Size(w, int.MaxValue),
                    TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
                // Eight pixels of slack keep the last line from clipping; an empty block collapses
                // to zero height so it leaves no gap.
                l.Height = string.IsNullOrEmpty(l.Text) ? 0 : sz.Height + 8;
            }
        }

        /// <param name="snippetFor">The host-specific VBA for the active lens (recorded text).</param>
        public void Show(string whatText, System.Collections.Generic.IEnumerable<string> eventNames, Func<Lens, string> snippetFor, string extraNote)
        {
            // Null texts become empty, so FitText collapses those blocks.
            what.Text = whatText ?? "";
            // The list is rebuilt on each call; a null event list leaves it empty.
            events.Items.Clear();
            if (eventNames != null)
                foreach (var n in eventNames)
                    events.Items.Add(new ListViewItem(new[] { n, "[Event Procedure]" }));
            snippet = snippetFor;
            showVba.Enabled = snippetFor != null;
            note.Text = extraNote ?? "";
            FitText();
            // If the code view is already open, it refreshes to the new action's VBA, or returns
            // to the sheet when this action has none.
            if (vbaPanel.Visible) ShowVba(snippetFor != null);
        }

        /// <param name="show">False returns to the normal behind-the-scenes sheet.</param>
        public void ShowVba(bool show)
        {
            // A collapsed pane is expanded first; the width and visibility Toggle sets are then
            // overwritten by the lines below.
            if (collapsed) Toggle();
            vbaPanel.Visible = show; sheet.Visible = !show;
            Width = show ? VbaWidth : ExpandedWidth;
            // Closing the view or having no snippet stops here, leaving the code box and title as
            // they were.
            if (!show || snippet == null) return;
            // Any lens other than Access or Excel is titled as VB6.
            string host = Theme.Lens == Lens.Access ? "Access VBA  ·  form module"
                        : Theme.Lens == Lens.Excel ? "Excel VBA  ·  UserForm1 module"
                        : "VB6  ·  Form1";
            vbaTitle.Text = host;
            vbaTitle.ForeColor = Theme.Accent;
            copy.Text = "Copy";                                      // back to rest after a previous copy
            // The snippet function receives the current lens; a null result shows a single VBA
            // comment line instead.
            Highlight(snippet(Theme.Lens) ?? "' (no snippet for this lens)");
        }

        /// <summary>A keyword/string/comment coloring pass over the recorded text.</summary>
        private static readonly Regex Keywords = new Regex(
            @"\b(Private|Public|Sub|End|Function|Dim|As|Set|If|Then|Else|ElseIf|For|Each|Next|To|In|With|Call|ByVal|ByRef|Boolean|String|Long|Integer|Double|Variant|Object|New|Nothing|True|False|Me|Not|And|Or|Select|Case|Do|Loop|While|Wend|Exit|Const|Optional|Resize|Option|Explicit)\b");

        /// <summary>
        /// Colors in a fixed order: plain dark text, then keywords blue, string literals dark red,
        /// control names in the accent, and comments green last. Each pass overrides earlier ones
        /// where they overlap, so a keyword inside a string ends red and anything after a comment
        /// mark ends green.
        /// </summary>
        private void Highlight(string text)
        {
            // Clearing and then setting plain text drops colors from the previous snippet; line
            // ends become the single \n that the string and comment patterns stop at.
            code.Clear(); code.Text = text.Replace("\r\n", "\n");
            code.SelectAll(); code.SelectionColor = Color.FromArgb(30, 30, 30);
            // Matching runs on code.Text, the same text the selection positions refer to, so each
            // match index goes straight to Select.
            foreach (Match m in Keywords.Matches(code.Text))
            { code.Select(m.Index, m.Length); code.SelectionColor = Color.FromArgb(0, 0, 200); }
            foreach (Match m in Regex.Matches(code.Text, "\"[^\"\\n]*\""))     // strings are one line in VBA
            { code.Select(m.Index, m.Length); code.SelectionColor = Color.FromArgb(163, 21, 21); }
            // Matches numbered names such as LiteView2Ctrl1 or LiteView2Ctrl2b and the whole word
            // pool; a bare LiteView2Ctrl with no digit stays uncolored.
            foreach (Match m in Regex.Matches(code.Text, @"LiteView2Ctrl\d\w*|\bpool\b"))  // the control names
            { code.Select(m.Index, m.Length); code.SelectionColor = Theme.Accent; }
            // From each line start, the pattern consumes plain characters or whole quoted strings,
            // then captures from ' to line end. In MsgBox "it's" ' done, only ' done is in group
            // 1, and only that group is colored.
            foreach (Match m in Regex.Matches(code.Text, @"^(?:[^'""\n]|""[^""\n]*"")*('[^\n]*)", RegexOptions.Multiline))   // a ' inside a string starts no comment
            { code.Select(m.Groups[1].Index, m.Groups[1].Length); code.SelectionColor = Color.FromArgb(0, 128, 0); }
            // Leaves an empty selection at position 0, so no text shows as selected and the caret
            // sits at the start.
            code.Select(0, 0);
        }
    }

    /// <summary>About. Honest about where this runs — and points at the trial.</summary>
    internal sealed class AboutForm : Form
    {
        /// <summary>
        /// A fixed-size dialog whose text is one docked label; the version lines are filled from
        /// Native.Info each time the form is built.
        /// </summary>
        public AboutForm()
        {
            Text = "About the LiteView2 Showcase";
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent; ClientSize = new Size(560, 430);
            BackColor = Color.White; Font = Theme.Ui;
            var body = new Label
            {
                Dock = DockStyle.Fill, Padding = new Padding(22, 18, 22, 0), Font = Theme.Ui,
                Text = "LiteView2 Showcase"
                    + "\n\nA small business application written the way a VBA developer would write it, "
                    + "with LiteView2 inside it."
                    + "\n\nThis showcase runs the same LiteView2 engine code in a restricted demo runtime. "
                    + "The product you use from VBA is the LiteView2 ActiveX control: get the developer "
                    + "trial to put it on your own Access, Excel or VB6 forms."
                    + "\n\nHarbor Point Supply and every name, order and figure in this showcase are fictional."
                    + "\n\nAccess, Excel and Visual Basic 6 are Microsoft products; this showcase is an independent demonstration."
                    + "\n\nLiteView2 " + Native.Info(Api.InfoControlVersion) + "   ·   WebView2 runtime " + Native.Info(Api.InfoRuntimeVersion)
                    + "\n" + Native.Info(Api.InfoEngineVersion) + "   ·   engine baseline " + Short(Native.Info(Api.InfoBaseline)) + "\n© Solvodor",
            };
            // Right-to-left flow puts Close at the far right and the trial button to its left.
            var okRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(12, 8, 12, 8) };
            // DialogResult OK closes the form when it is shown with ShowDialog, and AcceptButton
            // lets Enter do the same.
            var ok = new Button { Text = "Close", Width = 90, Height = 30, DialogResult = DialogResult.OK };
            var get = new Button { Text = "Get the Developer Trial", Width = 190, Height = 30 };
            // The dialog stays open; MainForm.OpenTrial handles the request.
            get.Click += (s, e) => MainForm.OpenTrial();
            okRow.Controls.Add(ok);
            okRow.Controls.Add(get);
            // okRow is added last, so it docks first at the bottom and body fills the space above
            // it.
            Controls.Add(body); Controls.Add(okRow);
            AcceptButton = ok;
        }

        /// <summary>
        /// Keeps at most the first seven characters, so "abcdef0123" gives "abcdef0"; null or empty
        /// input yields empty text.
        /// </summary>
        private static string Short(string sha) => string.IsNullOrEmpty(sha) ? "" : sha.Substring(0, Math.Min(7, sha.Length));
    }

    /// <summary>
    /// The halt screen shown when the WebView2 runtime is absent and the showcase cannot run.
    /// It can also render itself into a PNG through the print window.
    /// </summary>
    internal sealed class RuntimeMissingForm : Form
    {
        /// <summary>
        /// The target of the Get button, opened through the shell.
        /// </summary>
        private const string EvergreenUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
        /// <summary>
        /// Win32 PrintWindow asks a window to draw itself into a device context; Preview uses it to
        /// capture only this form.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdc, uint flags);

        public RuntimeMissingForm()
        {
            Text = "LiteView2 Showcase";
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 250); BackColor = Color.White; Font = Theme.Ui;
            var body = new Label
            {
                Dock = DockStyle.Fill, Padding = new Padding(22, 20, 22, 0),
                Text = "The Microsoft Edge WebView2 Runtime is not installed on this PC."
                    + "\n\nLiteView2 builds on WebView2, and so does this showcase. The runtime is part of "
                    + "current Windows 10 and 11; on this PC it is missing."
                    + "\n\nInstall Microsoft's Evergreen WebView2 Runtime, then start the showcase again.",
            };
            // Right-to-left flow puts Close at the far right with the runtime button beside it.
            var row = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(12, 8, 12, 8) };
            var close = new Button { Text = "Close", Width = 90, Height = 30, DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => Close();   // shown by Application.Run, not as a dialog: DialogResult alone does not close it
            var get = new Button { Text = "Get the WebView2 Runtime", Width = 200, Height = 30 };
            // UseShellExecute hands the URL to the shell; a Win32Exception from a failed launch is
            // swallowed, so the screen stays up and nothing else happens.
            get.Click += (s, e) => { try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(EvergreenUrl) { UseShellExecute = true }); } catch (System.ComponentModel.Win32Exception) { } };
            row.Controls.Add(close); row.Controls.Add(get);
            Controls.Add(body); Controls.Add(row);
        }

        /// <summary>Render just this screen (not the desktop) into a PNG.</summary>
        public static void Preview(string pngPath)
        {
            // Builds a fresh halt screen, runs it on its own message loop, captures it and closes
            // it; the call returns only after the form has closed. Application.Run throws if the
            // calling thread already runs a message loop, so this needs a thread with none
            // running.
            using (var f = new RuntimeMissingForm())
            {
                // A WinForms timer, so Tick runs on the UI thread that owns the form; the 1200 ms
                // delay lets the form paint before the capture.
                var tick = new Timer { Interval = 1200 };
                tick.Tick += (s, e) =>
                {
                    // Stopped first so the capture runs only once.
                    tick.Stop();
                    // The bitmap uses the outer Width and Height, so the title bar and border are
                    // captured along with the client area.
                    using (var bmp = new Bitmap(f.Width, f.Height))
                    {
                        // The device context is released and the Graphics disposed before Save
                        // reads the bitmap.
                        using (var g = Graphics.FromImage(bmp)) { var dc = g.GetHdc(); PrintWindow(f.Handle, dc, 0x2); g.ReleaseHdc(dc); }
                        bmp.Save(pngPath, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    // Closing the form ends Application.Run below, so Preview can return.
                    f.Close();
                };
                // The timer starts only once the form is first shown, so the delay counts from
                // display.
                f.Shown += (s, e) => tick.Start();
                Application.Run(f);
                // Disposed after the loop ends; the using block then disposes the form.
                tick.Dispose();
            }
        }
    }

    /// <summary>The Demo Gallery: one entry point, one card per demo.</summary>
    internal sealed class GalleryForm : Form
    {
        /// <summary>
        /// Id of the clicked card; stays 0 when the gallery is closed without a choice.
        /// </summary>
        public int Chosen { get; private set; }

        /// <summary>The gallery's eleven demos; the number is the demo chosen.</summary>
        private static readonly (int id, string title, string desc, string icon)[] Cards =
        {
            (Api.DemoCustomer360, "Customer 360", "Select in the form, the web dashboard redraws; click in the web, the form follows.", "customer"),
            (Api.DemoApprovals, "Order Approvals", "A web inbox that changes data; the host table stays the record of truth.", "approve"),
            (Api.DemoControls, "Modern Controls", "Rich text, an offline map, a drag-and-drop calendar, instant search.", "controls"),
            (Api.DemoPortal, "Supplier Portal", "The form fills a supplier's web portal field by field and reads the result.", "portal"),
            (Api.DemoPolicy, "Navigation Policy", "Your app decides where the web view may go, and where pop-ups land.", "shield"),
            (Api.DemoInvoice, "Invoice → PDF", "HTML as your report engine: PDF, print and capture.", "invoice"),
            (Api.DemoAttachments, "Attachments", "PDFs and images inline, with no separate PDF control.", "attach"),
            (Api.DemoDownloads, "Downloads", "The host decides where each download goes, then imports it.", "download"),
            (Api.DemoProfiles, "Profiles & Guest", "Separate sessions side by side, and a guest that forgets.", "profiles"),
            (Api.DemoLocalApp, "Local Web App", "A modern UI shipped as plain files next to your database.", "app"),
            (Api.DemoCatalogue, "Web Data → Sheet", "A whole web table into a sheet in one call; page objects as methods.", "import"),
        };

        public GalleryForm()
        {
            Text = "Demo Gallery";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 560);
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            BackColor = Theme.Window;
            // AutoScroll lets the panel scroll if the cards outgrow the 900 by 560 client area.
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(14), AutoScroll = true };
            foreach (var c in Cards)
            {
                // Each card is 276 by 118 with 6-pixel margins and is painted by hand with no
                // child controls, so a click anywhere on it reaches the card's own Click handler.
                var card = new Panel { Width = 276, Height = 118, Margin = new Padding(6), BackColor = Color.White, Cursor = Cursors.Hand };
                int id = c.id; string icon = c.icon;
                // Redraws from Theme on each paint: a 1-pixel border, a 4-pixel accent stripe on
                // the left, a 30-pixel icon, the title at x 52, and the description wrapped into a
                // 60-pixel-high box below.
                card.Paint += (s, e) =>
                {
                    var g = e.Graphics; g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    using (var p = new Pen(Theme.Border)) g.DrawRectangle(p, 0, 0, card.Width - 1, card.Height - 1);
                    using (var b = new SolidBrush(Theme.Accent)) g.FillRectangle(b, 0, 0, 4, card.Height);
                    Icons.Draw(g, icon, new RectangleF(14, 14f, 30f, 30f), Theme.Accent);
                    using (var b = new SolidBrush(Theme.Text)) g.DrawString(c.title, Theme.Title, b, 52f, 16f);
                    using (var b = new SolidBrush(Theme.Muted)) g.DrawString(c.desc, Theme.Ui, b, new RectangleF(14, 54f, card.Width - 24, 60f));
                };
                // Setting DialogResult closes a form shown with ShowDialog, and the caller then
                // reads Chosen.
                card.Click += (s, e) => { Chosen = id; DialogResult = DialogResult.OK; };
                flow.Controls.Add(card);
            }
            Controls.Add(flow);
        }
    }
}
