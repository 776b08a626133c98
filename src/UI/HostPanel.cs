/*
 * Builds a mock host window around a demo's Body panel. The header and footer are chosen from
 * Theme.Lens once, in the constructor, so changing the lens later does not rebuild them. Callers
 * put their content in Body and may set Formula's text. AddNavigator docks a RecordNav above the
 * footer. RecordNav only reports button steps through Navigate and shows whatever index and count
 * the caller passes to Set.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    /// <summary>Mock host form around a demo: its header and footer follow the active form lens.</summary>
    internal sealed class HostPanel : Panel
    {
        /// <summary>
        /// Fills whatever the header, footer and any navigator leave; demo content goes here.
        /// </summary>
        public readonly Panel Body = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        /// <summary>
        /// Only placed in the layout in the Lens.Excel case; under other lenses its text is never
        /// shown.
        /// </summary>
        public readonly Label Formula = new Label();
        private readonly Control header, footer;

        public HostPanel(string formName, string caption, params string[] sheetTabs)
        {
            BackColor = Theme.HostBack;
            Font = Theme.HostFont;
            Body.BackColor = Theme.HostBack;
            Body.Padding = new Padding(10, 8, 10, 8);
            switch (Theme.Lens)
            {
                case Lens.Excel:
                    // formula bar with the cell address, then the sheet tabs
                    var formulaBar = new Panel { Dock = DockStyle.Top, Height = 28, BackColor = System.Drawing.Color.White };
                    var cell = new Label { Text = "A1", Width = 56, Dock = DockStyle.Left, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.FixedSingle, Font = Theme.Small };
                    var fx = new Label { Text = "fx", Width = 30, Dock = DockStyle.Left, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Font = new System.Drawing.Font("Cambria", 10f, System.Drawing.FontStyle.Italic), ForeColor = Theme.Muted };
                    Formula.Dock = DockStyle.Fill; Formula.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    Formula.Font = new System.Drawing.Font("Calibri", 10.5f); Formula.BorderStyle = BorderStyle.FixedSingle;
                    // Added in reverse of their on-screen order, because docking lays out the
                    // last-added control first: the cell box sits leftmost, then fx, then Formula
                    // fills the rest.
                    formulaBar.Controls.Add(Formula); formulaBar.Controls.Add(fx); formulaBar.Controls.Add(cell);
                    header = formulaBar;
                    var tabsBar = new Panel { Dock = DockStyle.Bottom, Height = 26, BackColor = System.Drawing.Color.FromArgb(243, 243, 243) };
                    // Sheet tabs start at x 34, just right of the arrow label.
                    int tx = 34;
                    tabsBar.Controls.Add(new Label { Text = "◀ ▶", Left = 4, Top = 5, Width = 28, Font = Theme.Small, ForeColor = Theme.Muted });
                    // A caller passing no sheet names gets an empty params array and no tabs; the
                    // default sheet appears only when null is passed explicitly.
                    foreach (var s in sheetTabs ?? new[] { "Sheet1" })
                    {
                        var t = new Label { Text = s, Left = tx, Top = 0, Height = 24, AutoSize = false };
                        var sz = TextRenderer.MeasureText(s, Theme.Small);
                        // Each tab is its measured text width plus 22, and the next one starts 2
                        // pixels later: text 40 wide gives a 62-wide tab and the next at 98.
                        t.Width = sz.Width + 22; t.TextAlign = System.Drawing.ContentAlignment.MiddleCenter; t.Font = Theme.Small;
                        // tx is still 34 only for the first tab, so only that one gets the
                        // selected style.
                        if (tx == 34) { t.BackColor = System.Drawing.Color.White; t.ForeColor = Theme.Accent; t.Font = new System.Drawing.Font("Segoe UI", 8f, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline); }
                        tabsBar.Controls.Add(t); tx += t.Width + 2;
                    }
                    // The add glyph follows the last tab, or sits right after the arrows when
                    // there are no tabs.
                    tabsBar.Controls.Add(new Label { Text = "+", Left = tx + 4, Top = 3, Width = 16, Font = Theme.Ui, ForeColor = Theme.Muted });
                    footer = tabsBar;
                    break;
                case Lens.VB6:
                    // formName is not used under this lens; the caption always carries the fixed
                    // form prefix.
                    var cap = new Label { Dock = DockStyle.Top, Height = 22, Text = "  Form1 - " + caption,
                        Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold), ForeColor = System.Drawing.Color.White, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                    // classic gradient title bar
                    cap.Paint += (s, e) =>
                    {
                        // Paint runs after the label has drawn its own text, so the horizontal
                        // gradient covers that text and the caption is drawn again in white on
                        // top.
                        using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(cap.ClientRectangle, System.Drawing.Color.FromArgb(10, 36, 106), System.Drawing.Color.FromArgb(166, 202, 240), 0f))
                            e.Graphics.FillRectangle(b, cap.ClientRectangle);
                        TextRenderer.DrawText(e.Graphics, cap.Text, cap.Font, cap.ClientRectangle, System.Drawing.Color.White, TextFormatFlags.VerticalCenter);
                    };
                    var toolbar = new Panel { Dock = DockStyle.Top, Height = 28, BackColor = System.Drawing.Color.FromArgb(236, 233, 216), BorderStyle = BorderStyle.Fixed3D };
                    int bx = 4;
                    // A "|" entry only adds a 6-pixel gap. Each button is 42 wide and advances 44,
                    // so New, Open and Save sit at 4, 48 and 92, Print at 142 and Help at 192.
                    foreach (var item in new[] { "New", "Open", "Save", "|", "Print", "|", "Help" })
                        if (item == "|") bx += 6;
                        else { toolbar.Controls.Add(new Label { Text = item, Left = bx, Top = 4, Width = 42, Height = 18, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.None, Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f) }); bx += 44; }
                    // One top-docked panel holds both rows. toolbar is added before cap, so the
                    // caption docks first and sits above the toolbar.
                    header = new Panel { Dock = DockStyle.Top, Height = 22 + 28 };
                    header.Controls.Add(toolbar); header.Controls.Add(cap);
                    var dataBar = new Panel { Dock = DockStyle.Bottom, Height = 28, BackColor = System.Drawing.Color.FromArgb(236, 233, 216) };
                    dataBar.Controls.Add(new Label { Text = "|◀  ◀   Data1   ▶  ▶|", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Padding = new Padding(8, 0, 0, 0), BorderStyle = BorderStyle.Fixed3D, Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f) });
                    footer = dataBar;
                    break;
                default:
                    var band = new Label { Dock = DockStyle.Top, Height = 30, Text = "   " + formName + "  ·  " + caption,
                        TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Font = Theme.UiBold,
                        BackColor = System.Drawing.Color.FromArgb(242, 242, 242), ForeColor = Theme.Accent };
                    // Draws a 2-pixel accent rule along the bottom edge of the band.
                    band.Paint += (s, e) => { using (var p = new System.Drawing.Pen(Theme.Accent, 2)) e.Graphics.DrawLine(p, 0, band.Height - 1, band.Width, band.Height - 1); };
                    header = band; footer = null;
                    break;
            }
            // Body is added first so it is docked last and fills the space that header and footer
            // leave.
            Controls.Add(Body);
            if (footer != null) Controls.Add(footer);
            Controls.Add(header);
        }

        /// <summary>Adds a record-navigator footer along the host's lower edge.</summary>
        public RecordNav AddNavigator()
        {
            var nav = new RecordNav { Dock = DockStyle.Bottom };
            // BringToFront makes nav dock after the header and footer, so it sits just above the
            // footer. Bringing Body forward again keeps Body docked last, so it still fills only
            // the space that remains.
            Controls.Add(nav); nav.BringToFront(); Body.BringToFront();
            return nav;
        }
    }

    /// <summary>Access-style record navigator: << < n of N > >>.</summary>
    internal sealed class RecordNav : FlowLayoutPanel
    {
        private readonly Label text = new Label();
        public event System.Action<int> Navigate;

        public RecordNav()
        {
            Height = 26; BackColor = System.Drawing.Color.White; BorderStyle = BorderStyle.FixedSingle;
            WrapContents = false;
            Controls.Add(new Label { Text = "Record:", Width = 56, Height = 22, TextAlign = System.Drawing.ContentAlignment.MiddleRight, Font = Theme.Small, Margin = new Padding(0) });
            // Steps -2 and -1 point backward and 1 and 2 forward; the Navigate handler decides
            // what each step does, and the outer glyphs mark the ends.
            Add("|◀", -2); Add("◀", -1);
            text.Width = 90; text.Height = 22; text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            text.Font = Theme.Small; text.Margin = new Padding(0); text.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(text);
            Add("▶", 1); Add("▶|", 2);
        }

        private void Add(string glyph, int step)
        {
            var b = new Label { Text = glyph, Width = 26, Height = 22, TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Font = Theme.Small, Cursor = Cursors.Hand, Margin = new Padding(0) };
            // Each label's closure captures its own step value.
            b.Click += (s, e) => Navigate?.Invoke(step);
            Controls.Add(b);
        }

        /// <summary>
        /// index is zero-based and shown one-based, so Set(0, 5) shows 1 of 5; a count of 0 shows 0
        /// of 0 whatever the index.
        /// </summary>
        public void Set(int index, int count) => text.Text = count == 0 ? "0 of 0" : (index + 1) + " of " + count;
    }
}
