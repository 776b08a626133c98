/*
 * Shows the latest Crossing on a one-line strip and keeps up to 50 recent ones in a list that
 * appears when the strip is expanded. Each EngineView.Crossed event goes through Add, which
 * updates the history, the list rows and the line. LineControl paints from latest and items, and
 * clicking it toggles SetExpanded. A one-shot timer collapses the list four seconds after the last
 * expansion or new entry, unless the cursor is over the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    /// <summary>Docked bottom strip showing the latest call or event crossing the control's edge,
    /// in both directions. Click to expand the recent log; it collapses back on its own after a
    /// few seconds unless the mouse is over it.</summary>
    internal sealed class EventStrip : Panel
    {
        private const int LineH = 28;
        private const int ExpandedH = 210;

        /// <summary>
        /// Oldest first and capped at 50; the ListView holds the same entries newest first.
        /// </summary>
        private readonly List<Crossing> items = new List<Crossing>();
        private readonly ListView list = new ListView();
        private readonly Control line;
        private Crossing latest;
        private bool expanded;
        /// <summary>
        /// Used as a one-shot timer: Tick stops it, and only Add or SetExpanded start it again.
        /// </summary>
        private readonly Timer collapseTimer = new Timer { Interval = 4000 };

        public event Action Changed;

        public EventStrip()
        {
            Height = LineH;
            BackColor = Color.White;

            line = new LineControl(this) { Dock = DockStyle.Bottom, Height = LineH };
            list.Dock = DockStyle.Fill; list.View = View.Details; list.FullRowSelect = true;
            list.Font = Theme.Small; list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            list.BorderStyle = BorderStyle.None;
            list.Columns.Add("Time", 70); list.Columns.Add("Direction", 90);
            list.Columns.Add("Control", 100); list.Columns.Add("Name", 200); list.Columns.Add("Detail", 600);
            list.Visible = false;

            // list is added first so the bottom-docked line is laid out before the list fills the
            // rest.
            Controls.Add(list); Controls.Add(line);

            collapseTimer.Tick += (s, e) =>
            {
                collapseTimer.Stop();
                // If the cursor is over the list, the strip stays open with the timer stopped
                // until the next Add restarts the countdown.
                if (expanded && !list.ClientRectangle.Contains(list.PointToClient(Cursor.Position))) SetExpanded(false);
            };
            // The view argument is ignored; crossings from any view land in this one strip.
            EngineView.Crossed += (v, c) => Add(c);
        }

        public void Add(Crossing c)
        {
            latest = c;
            items.Add(c);
            // Dropping index 0 keeps the newest 50 in arrival order.
            if (items.Count > 50) items.RemoveAt(0);
            var row = new ListViewItem(new[]
            {
                c.Time.ToString("HH:mm:ss"),
                c.AppToWeb ? "App → Web" : "Web → App", c.Control, c.Name, c.Detail
            });
            row.ForeColor = c.AppToWeb ? Theme.AppToWeb : Theme.WebToApp;
            // Rows are inserted at the top and trimmed from the bottom, matching the trim of
            // items.
            list.Items.Insert(0, row);
            while (list.Items.Count > 50) list.Items.RemoveAt(list.Items.Count - 1);
            line.Invalidate();
            // Stopping and then starting restarts the full interval, so each new event while the
            // strip is open gives another four seconds.
            if (expanded) { collapseTimer.Stop(); collapseTimer.Start(); }
            Changed?.Invoke();
        }

        /// <summary>
        /// Exposes the live list rather than a copy, so it changes on each Add.
        /// </summary>
        public IReadOnlyList<Crossing> Items => items;

        public void SetExpanded(bool on)
        {
            expanded = on;
            list.Visible = on;
            // When collapsed, only the 28-pixel line shows; when expanded, the list gets the
            // remaining 182 pixels.
            Height = on ? ExpandedH : LineH;
            line.Invalidate();
            if (on) { collapseTimer.Stop(); collapseTimer.Start(); }
        }

        private sealed class LineControl : Control
        {
            private readonly EventStrip owner;
            public LineControl(EventStrip o)
            {
                owner = o;
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                         | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
                Cursor = Cursors.Hand;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var g = e.Graphics;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.Clear(Color.White);
                using (var border = new Pen(Theme.Border)) g.DrawLine(border, 0, 0, Width, 0);
                var c = owner.latest;
                float x = 10;
                using (var muted = new SolidBrush(Theme.Muted))
                {
                    g.DrawString(owner.expanded ? "▼" : "▲", Theme.Small, muted, x, 7); x += 18;
                    // Until the first crossing arrives, a hint is drawn in place of an entry.
                    if (c == null) { g.DrawString("Events crossing the control's edge appear here: App → Web calls and Web → App events.", Theme.Ui, muted, x, 5); return; }
                    g.DrawString(c.Time.ToString("HH:mm:ss"), Theme.Ui, muted, x, 5); x += 64;
                    using (var dir = new SolidBrush(c.AppToWeb ? Theme.AppToWeb : Theme.WebToApp))
                    {
                        string d = c.AppToWeb ? "App → Web" : "Web → App";
                        // Direction and name share the direction colour. Each step advances by the
                        // measured width plus 12, so the detail follows without overlapping.
                        g.DrawString(d, Theme.UiBold, dir, x, 5); x += g.MeasureString(d, Theme.UiBold).Width + 12;
                        g.DrawString(c.Name, Theme.UiBold, dir, x, 5); x += g.MeasureString(c.Name, Theme.UiBold).Width + 12;
                    }
                    using (var txt = new SolidBrush(Theme.Text))
                        g.DrawString(c.Detail, Theme.Ui, txt, x, 5);
                    // The count at the right edge is the size of the kept history, so it is at
                    // most 50.
                    string n = "[" + owner.items.Count + "]";
                    g.DrawString(n, Theme.Small, muted, Width - g.MeasureString(n, Theme.Small).Width - 10, 7);
                }
            }

            protected override void OnMouseClick(MouseEventArgs e) { owner.SetExpanded(!owner.expanded); }
        }
    }
}
