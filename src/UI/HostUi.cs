/*
 * Static factory for the WinForms controls that the host screens are built from. Each factory
 * reads Theme.Lens and the Theme fonts at the moment it is called, so controls made before a lens
 * change keep the old look. Row and Fields both dock to the top and auto-size, so several of them
 * placed in one container stack one under another.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LiteView2Showcase.UI
{
    internal static class HostUi
    {
        /// <summary>
        /// A width of 0 leaves the button auto-sized to its text. Any positive width turns AutoSize
        /// off and fixes the width, and Height stays 28 either way. A null click handler leaves the
        /// button unwired.
        /// </summary>
        public static Button Button(string text, System.EventHandler click, int width = 0)
        {
            var b = new Button { Text = text, AutoSize = width == 0, Height = 28, Margin = new Padding(0, 0, 8, 6) };
            if (width > 0) b.Width = width;
            // The VB6 lens keeps the standard 3D button. Every other lens gets a flat white button
            // with an accent border and accent text, except Excel, which uses a grey border and
            // black text.
            if (Theme.Lens == Lens.VB6)
            {
                b.FlatStyle = FlatStyle.Standard;
                b.Font = Theme.HostFont;
                b.BackColor = Color.FromArgb(236, 233, 216);
            }
            else
            {
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderColor = Theme.Lens == Lens.Excel ? Color.FromArgb(171, 171, 171) : Theme.Accent;
                b.BackColor = Color.White;
                b.ForeColor = Theme.Lens == Lens.Excel ? Color.Black : Theme.Accent;
                b.Font = Theme.UiBold;
            }
            if (click != null) b.Click += click;
            return b;
        }

        public static Label Label(string text, bool bold = false)
        {
            return new Label
            {
                Text = text,
                AutoSize = true,
                Font = bold ? new Font(Theme.HostFont, FontStyle.Bold) : Theme.HostFont,
                Margin = new Padding(0, 6, 6, 0),
                ForeColor = Theme.Lens == Lens.VB6 ? Color.Black : Color.FromArgb(50, 50, 50)
            };
        }

        public static ComboBox Combo(System.Collections.Generic.IEnumerable<string> items, int width = 160)
        {
            var c = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = width,
                Font = Theme.HostFont,
                Margin = new Padding(0, 2, 12, 4)
            };
            if (Theme.Lens != Lens.VB6) c.FlatStyle = FlatStyle.Flat;
            foreach (var i in items) c.Items.Add(i);
            // An empty list leaves nothing selected, so SelectedIndex stays -1; otherwise the
            // first item is preselected.
            if (c.Items.Count > 0) c.SelectedIndex = 0;
            return c;
        }

        public static TextBox Text(string value, int width = 160, bool readOnly = false)
        {
            return new TextBox
            {
                Text = value,
                Width = width,
                Font = Theme.HostFont,
                ReadOnly = readOnly,
                Margin = new Padding(0, 2, 12, 4),
                BorderStyle = Theme.Lens == Lens.VB6 ? BorderStyle.Fixed3D : BorderStyle.FixedSingle,
                BackColor = readOnly ? Color.FromArgb(248, 248, 248) : Color.White
            };
        }

        public static FlowLayoutPanel Row(params Control[] controls)
        {
            var p = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = true,
                Padding = new Padding(0, 2, 0, 2)
            };
            p.Controls.AddRange(controls);
            return p;
        }

        /// <summary>
        /// Each tuple is a caption and the control shown beside it. The caption column is fixed at
        /// 118 px and the control column takes the remaining width.
        /// </summary>
        public static TableLayoutPanel Fields(params (string, Control)[] rows)
        {
            var t = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                ColumnCount = 2,
                Padding = new Padding(0, 4, 0, 4)
            };
            t.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 118));
            t.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // With two columns, controls added in pairs fill each row from left to right, so every
            // caption lands in column 0 and its control in column 1. Anchoring the caption only to
            // the left keeps it vertically centred in its cell.
            foreach (var r in rows)
            {
                var l = Label(r.Item1);
                l.Anchor = AnchorStyles.Left;
                l.Margin = new Padding(0, 6, 6, 0);
                t.Controls.Add(l);
                t.Controls.Add(r.Item2);
            }
            return t;
        }

        /// <summary>
        /// Height is fixed at 38 px with AutoSize off, so text that needs more room is cut off
        /// rather than growing the label.
        /// </summary>
        public static Label Note(string text)
        {
            return new Label
            {
                Text = text,
                Dock = DockStyle.Top,
                AutoSize = false,
                Height = 38,
                Font = Theme.Small,
                ForeColor = Theme.Muted,
                Padding = new Padding(0, 4, 0, 0)
            };
        }
    }
}
