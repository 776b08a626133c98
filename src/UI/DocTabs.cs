/*
 * Hosts page controls behind a custom-drawn tab strip and shows only the active page. Open adds a
 * tab or reuses one, then activates it. Close raises Closing, disposes the page and activates a
 * neighbour. Both reach the private Activate, which raises ActiveChanged. The strip's OnPaint
 * works out each tab's Bounds and Close rectangles. The mouse handlers hit-test against those
 * stored rectangles, so clicks are matched against the layout of the last paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    /// <summary>Document tabs: one page shows at a time, each page closes individually,
    /// and the page order is kept stable.</summary>
    internal sealed class DocTabs : Control
    {
        /// <summary>
        /// One entry per open page. Bounds and Close stay empty until the strip first paints, so a
        /// tab cannot be clicked before then.
        /// </summary>
        private sealed class Tab
        {
            public Control Page;
            public string Title;
            public RectangleF Bounds;   // strip coordinates, refreshed on every paint
            public RectangleF Close;
        }

        private const int StripH = 30;

        /// <summary>
        /// Kept in opening order, which sets both the drawing order and the neighbour chosen on
        /// close.
        /// </summary>
        private readonly List<Tab> tabs = new List<Tab>();
        private readonly Control strip;
        private readonly Panel host = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Window };
        /// <summary>
        /// hover is the tab under the mouse; it is set by the strip's mouse handlers and only
        /// changes the paint colour.
        /// </summary>
        private Tab active, hover;

        public event Action<Control> ActiveChanged;
        public event Action<Control> Closing;

        public DocTabs()
        {
            strip = new StripControl(this) { Dock = DockStyle.Top, Height = StripH };
            // host is added before strip so it is docked last and fills whatever the top-docked
            // strip leaves.
            Controls.Add(host);
            Controls.Add(strip);
            Theme.Changed += () => strip.Invalidate();
        }

        public Control ActivePage => active?.Page;

        public void Open(Control page, string title)
        {
            // A page that is already open is only reactivated; its title is not updated.
            var t = tabs.Find(x => x.Page == page);
            if (t == null)
            {
                t = new Tab { Page = page, Title = title };
                tabs.Add(t);
                page.Dock = DockStyle.Fill;
                // New pages start hidden so that only the page chosen by Activate is visible.
                page.Visible = false;
                host.Controls.Add(page);
            }
            Activate(t);
        }

        public void Activate(Control page)
        {
            var t = tabs.Find(x => x.Page == page);
            if (t != null) Activate(t);
        }

        private void Activate(Tab t)
        {
            // Returning early keeps ActiveChanged from firing again for the tab that is already
            // active.
            if (active == t) return;
            active = t;
            t.Page.Visible = true;
            t.Page.BringToFront();
            foreach (var o in tabs) if (o != t) o.Page.Visible = false;
            strip.Invalidate();
            ActiveChanged?.Invoke(t.Page);
        }

        public void Close(Control page)
        {
            var t = tabs.Find(x => x.Page == page);
            if (t == null) return;
            // Raised before removal and disposal so handlers still receive a live page.
            Closing?.Invoke(page);
            // The index is taken before removal, so afterwards it points at the right-hand
            // neighbour. Closing the active C of A,B,C gives idx 2 and Min(2,1)=1, so B is
            // activated; closing A gives idx 0, so B again.
            int idx = tabs.IndexOf(t);
            tabs.Remove(t);
            host.Controls.Remove(page);
            page.Dispose();
            if (active == t)
            {
                // Cleared first so ActivePage no longer returns the disposed page, and it stays
                // null when no tab remains.
                active = null;
                if (tabs.Count > 0) Activate(tabs[Math.Min(idx, tabs.Count - 1)]);
                else ActiveChanged?.Invoke(null);
            }
            strip.Invalidate();
        }

        /// <summary>
        /// Enumerates the live list lazily, so closing a page during iteration makes the list
        /// enumerator throw; copy the pages first.
        /// </summary>
        public IEnumerable<Control> Pages { get { foreach (var t in tabs) yield return t.Page; } }

        private sealed class StripControl : Control
        {
            private readonly DocTabs owner;
            public StripControl(DocTabs o)
            {
                owner = o;
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                         | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var g = e.Graphics;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.Clear(Theme.Window);
                float x = 6f;
                // A tab's natural width is its bold title width plus 50 for the icon, padding and
                // close box.
                var widths = owner.tabs.Select(t => g.MeasureString(t.Title, Theme.UiBold).Width + 50f).ToList();
                // Each tab is followed by a 2-pixel gap, and 6 pixels of margin are kept at each
                // end.
                float total = widths.Sum() + 2 * widths.Count, avail = Width - 12 - 2 * widths.Count;
                // When the tabs overflow, they all shrink by one factor to fill the space exactly.
                // At Width 412 with natural widths 300 and 250, total 554 exceeds 400, avail is
                // 396 and scale is 0.72, giving 216 and 180.
                float scale = (total > Width - 12 && widths.Sum() > 0) ? avail / widths.Sum() : 1f;
                var fmt = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter };
                int i = 0;
                foreach (var t in owner.tabs)
                {
                    // No tab is drawn narrower than 96, even after shrinking.
                    float w = Math.Max(96f, widths[i++] * scale);
                    t.Bounds = new RectangleF(x, 4f, w, 26f);
                    t.Close = new RectangleF(t.Bounds.Right - 22, 9, 16, 16);
                    bool on = t == owner.active;
                    using (var b = new SolidBrush(on ? Color.White : t == owner.hover ? Theme.Hover : Theme.Window))
                        g.FillRectangle(b, t.Bounds);
                    if (on)
                    {
                        using (var acc = new SolidBrush(Theme.Accent))
                            g.FillRectangle(acc, t.Bounds.X, t.Bounds.Y, t.Bounds.Width, 2f);   // top accent
                        using (var divider = new Pen(Theme.Border))
                        {
                            g.DrawLine(divider, t.Bounds.Left, t.Bounds.Top, t.Bounds.Left, t.Bounds.Bottom);
                            g.DrawLine(divider, t.Bounds.Right, t.Bounds.Top, t.Bounds.Right, t.Bounds.Bottom);
                        }
                    }
                    using (var b = new SolidBrush(Theme.Accent))
                        g.FillRectangle(b, t.Bounds.X + 8, 12, 9, 9);
                    g.FillRectangle(Brushes.White, t.Bounds.X + 10, 14, 5, 2);
                    using (var tb = new SolidBrush(Theme.Text))
                        g.DrawString(t.Title, on ? Theme.UiBold : Theme.Ui, tb, new RectangleF(t.Bounds.X + 22, 9, w - 48, 18), fmt);
                    using (var m = new SolidBrush(Theme.Muted))
                        g.DrawString("×", Theme.Ui, m, t.Close.X + 3, t.Close.Y - 1);
                    x += w + 2f;
                }
                fmt.Dispose();
                using (var b = new Pen(Theme.Border))
                    g.DrawLine(b, 0, StripH - 1, Width, StripH - 1);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                // Hit-tests against the Bounds stored by the last paint; invalidates only when the
                // hovered tab changes.
                var t = owner.tabs.Find(x => x.Bounds.Contains(e.Location));
                if (t != owner.hover) { owner.hover = t; Invalidate(); }
                base.OnMouseMove(e);
            }

            protected override void OnMouseLeave(EventArgs e) { owner.hover = null; Invalidate(); base.OnMouseLeave(e); }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                var t = owner.tabs.Find(x => x.Bounds.Contains(e.Location));
                if (t == null) return;
                // A middle click anywhere on a tab closes it, as does a click on its close box.
                if (t.Close.Contains(e.Location) || e.Button == MouseButtons.Middle) owner.Close(t.Page);
                else owner.Activate(t);
            }
        }
    }
}
