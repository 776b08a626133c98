/*
 * Grid control whose look and layout follow Theme.Lens. The constructor fixes its behaviour:
 * single full-row selection, no adding, deleting or resizing of rows by the user, and columns that
 * fill the width. It then applies lens styling through Style. Fill rebuilds the columns and rows
 * from field names and row arrays. Under the Excel lens the grid shows letter column headers, a
 * bold read-only first row holding the field names, and 1-based row numbers, which is why
 * FirstDataRow is 1 there and 0 otherwise. Style, Fill and NumberRows read the lens when they are
 * called, so they must run again after a lens change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LiteView2Showcase.UI
{
    internal sealed class SheetGrid : DataGridView
    {
        public SheetGrid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            BorderStyle = BorderStyle.FixedSingle;
            BackgroundColor = Color.White;
            EnableHeadersVisualStyles = false;
            RowTemplate.Height = 22;
            ColumnHeadersHeight = 26;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Style();
        }

        public void Style()
        {
            Font = Theme.HostFont;
            GridColor = Theme.GridLine;
            DefaultCellStyle.SelectionBackColor = Theme.Lens == Lens.Excel
                ? Color.FromArgb(214, 234, 221) : Theme.Lens == Lens.VB6 ? Color.FromArgb(10, 36, 106) : Theme.AccentSoft;
            DefaultCellStyle.SelectionForeColor = Theme.Lens == Lens.VB6 ? Color.White : Color.Black;
            ColumnHeadersDefaultCellStyle.BackColor = Theme.Lens == Lens.VB6
                ? Color.FromArgb(236, 233, 216) : Color.FromArgb(243, 243, 243);
            ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(60, 60, 60);
            ColumnHeadersDefaultCellStyle.Font = Theme.Lens == Lens.Access ? Theme.UiBold : Theme.HostFont;
            ColumnHeadersDefaultCellStyle.Alignment = Theme.Lens == Lens.Excel
                ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft;
            RowHeadersDefaultCellStyle.BackColor = ColumnHeadersDefaultCellStyle.BackColor;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            RowHeadersWidth = Theme.Lens == Lens.Excel ? 54 : 28;
            RowHeadersVisible = true;
            ColumnHeadersBorderStyle = Theme.Lens == Lens.VB6
                ? DataGridViewHeaderBorderStyle.Raised : DataGridViewHeaderBorderStyle.Single;
        }

        /// <summary>
        /// numeric lists the field names whose columns are right-aligned; a null array or names not
        /// found in fields are ignored.
        /// </summary>
        public void Fill(IList<string> fields, IEnumerable<object[]> rows, params string[] numeric)
        {
            Columns.Clear();
            Rows.Clear();
            var excel = Theme.Lens == Lens.Excel;
            for (int i = 0; i < fields.Count; i++)
            {
                // Under Excel, column i is headed by the character 'A' + i, so the third column
                // reads C.
                var c = new DataGridViewTextBoxColumn
                {
                    Name = fields[i],
                    HeaderText = excel ? ((char)('A' + i)).ToString() : fields[i],
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
                if (numeric != null && numeric.Contains(fields[i]))
                    c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                Columns.Add(c);
            }
            if (excel)
            {
                int h = Rows.Add(fields.Cast<object>().ToArray());
                Rows[h].DefaultCellStyle.Font = new Font(Theme.HostFont, FontStyle.Bold);
                Rows[h].ReadOnly = true;
            }
            // Decimal values are stored in the cells as double; all other values go in unchanged.
            foreach (var r in rows)
                Rows.Add(r.Select(v => v is decimal
                    ? (object)(double)(decimal)v : v).ToArray());
            NumberRows();
        }

        public int FirstDataRow { get { return Theme.Lens == Lens.Excel ? 1 : 0; } }

        public void NumberRows()
        {
            var excel = Theme.Lens == Lens.Excel;
            // With 3 data rows under Excel there are 4 rows, numbered 1 to 4, and the field-name
            // row is 1; other lenses clear the header text.
            for (int i = 0; i < Rows.Count; i++)
                Rows[i].HeaderCell.Value = excel ? (i + 1).ToString() : "";
        }

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            // Only the Access lens gets the marker. It is drawn centred in the row-header area of
            // the selected row, after the row has painted.
            if (Theme.Lens != Lens.Access || !Rows[e.RowIndex].Selected) return;
            TextRenderer.DrawText(e.Graphics, "▶", Theme.Small,
                new Rectangle(e.RowBounds.Left, e.RowBounds.Top, RowHeadersWidth, e.RowBounds.Height),
                Theme.Accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
