/*
 * Loads a catalogue page in one engine view and mirrors its rows in an editable sheet. Import runs
 * the import script, keeps the returned rows array (its first element is the header row) and
 * refills the sheet. OnEdit writes a changed Price back into that array and sends the SKU and
 * price to the page. AddToCart sends the current row's SKU with quantity 2 and shows the total
 * that comes back. The building flag is raised around each Fill so that any CellValueChanged
 * raised while filling is not taken for a user edit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    // 11 — JSON straight into the sheet: one engine call fills the grid, an
    // edited price goes back to the web with FireJsEvent, and a bound host
    // object returns the cart total.
    internal sealed class D11WebToSheet : DemoBase
    {
        public override int Id { get { return Api.DemoCatalogue; } }
        public override string Title { get { return "Web Data → Sheet"; } }
        public override string What { get { return "Import runs ExecuteScript(\"getRows()\") and JsonToRowArray: the whole catalogue lands in the sheet in one call (row 1 = headers). Edit a price: FireJsEvent updates the web. Add 2 to cart: BindScriptObject + CallScriptSync return the cart total as a number."; } }
        public override string[] EventProcs { get { return new string[0]; } }
        public override string Note { get { return "The columns arrive in alphabetical order: WebView2 returns a script's objects with their keys sorted, and JsonToRowArray keeps that order."; } }
        /// <summary>
        /// The count includes the header element, e.g. six elements give "6 rows; " followed by the
        /// last cart text.
        /// </summary>
        public override string TestState { get { return (imported == null ? 0 : imported.Length).ToString() + " rows; " + cartTotal; } }

        /// <summary>
        /// Kept in a field so that a rebuilt host panel's total label starts with the last result.
        /// </summary>
        private string cartTotal = "";

        private readonly EngineView view;
        /// <summary>
        /// Element 0 is the header row and each later element is one data row, all as object[].
        /// OnEdit changes prices in place here.
        /// </summary>
        private object[] imported;
        private SheetGrid sheet;
        private Label total;
        private Label note;
        /// <summary>
        /// True while Fill runs. OnEdit returns early when it is set.
        /// </summary>
        private bool building;

        public D11WebToSheet()
        {
            view = NewEngine(Api.DemoCatalogue, "LiteView2Ctrl1");
            InitLayout(520, new SurfaceFrame(view));
        }

        protected override void BuildHost()
        {
            building = true;
            Host = new HostPanel("frmCatalogue", "Catalogue import", "Sheet1", "Cart");
            sheet = new SheetGrid { Dock = DockStyle.Fill, SelectionMode = DataGridViewSelectionMode.CellSelect };
            sheet.CellValueChanged += OnEdit;
            sheet.SelectionChanged += delegate
            {
                // In the Excel lens the formula bar shows an A1-style reference plus the cell
                // value, e.g. column index 2 and row index 0 give "C1", followed by the value.
                if (sheet.CurrentCell != null && Theme.Lens == Lens.Excel)
                    Host.Formula.Text = ((char)('A' + sheet.CurrentCell.ColumnIndex)).ToString() + (sheet.CurrentCell.RowIndex + 1).ToString() + "    " + Convert.ToString(sheet.CurrentCell.Value);
            };
            total = new Label { Dock = DockStyle.Top, Height = 26, Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold), ForeColor = Theme.Accent, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Text = cartTotal };
            note = new Label { Dock = DockStyle.Top, Height = 22, Font = Theme.Small, ForeColor = Theme.Muted };

            Host.Body.Controls.Add(sheet);
            Host.Body.Controls.Add(note);
            Host.Body.Controls.Add(total);
            Host.Body.Controls.Add(HostUi.Row(
                HostUi.Button("Import to sheet", async delegate { await Import(); }),
                HostUi.Button("Add 2 to cart", async delegate { await AddToCart(); })));
            Fill();
            building = false;
        }

        private void Fill()
        {
            // Before any import, the sheet shows placeholder headers with no rows.
            if (imported == null || imported.Length < 1)
            { sheet.Fill(new[] { "SKU", "Name", "Category", "Price", "Stock" }, new object[0][], "Price", "Stock"); return; }
            var headers = ((object[])imported[0]).Select(x => Convert.ToString(x)).ToList();
            sheet.Fill(headers, imported.Skip(1).Select(r => (object[])r), "Price", "Stock");
            // Price is the only column a user can edit, so OnEdit only has to deal with price
            // changes.
            foreach (DataGridViewColumn c in sheet.Columns) c.ReadOnly = c.Name != "Price";
        }

        public async Task Import()
        {
            var r = await view.Run(Api.D11Import);
            if (!Ok(r)) { note.Text = "Import failed."; return; }
            imported = r["rows"] as object[];
            building = true;
            Fill();
            building = false;
            // The header is left out of the count, e.g. six elements give "5 rows".
            note.Text = (imported.Length - 1).ToString() + " rows in one call. JsonToRowArray returned a " + Json.S(r, "lowerBound") + "-based array; row 1 = headers.";
            Status("Imported " + (imported.Length - 1).ToString() + " catalogue rows with JsonToRowArray");
        }

        private void OnEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores changes made during Fill, changes before any import and changes to header
            // rows.
            if (building || imported == null || e.RowIndex < sheet.FirstDataRow) return;
            if (sheet.Columns[e.ColumnIndex].Name != "Price") return;
            string sku = Convert.ToString(sheet.Rows[e.RowIndex].Cells["SKU"].Value);
            object v = sheet.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            // The euro sign is removed, then the text is parsed in the current culture and, if
            // that fails, in the invariant culture. For example "12,50 €" in a culture that uses a
            // decimal comma gives 12.5. Text that neither culture can parse stops the edit without
            // sending anything.
            string s = Convert.ToString(v, CultureInfo.CurrentCulture).Replace("€", "").Trim();
            double price;
            if (v is double) price = (double)v;
            else if (!double.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out price)
                && !double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out price)) return;
            ((object[])imported[e.RowIndex - sheet.FirstDataRow + 1])[e.ColumnIndex] = price;
            // Not awaited: the page gets the new price while the sheet moves on.
            view.Run(Api.D11PriceChanged, Json.Obj("sku", sku, "price", price));
            note.Text = sku + " price changed in the sheet: the web catalogue follows.";
        }

        public async Task AddToCart()
        {
            // Falls back to this SKU when nothing has been imported or no data row is current.
            string sku = "SKU-100";
            if (imported != null && sheet.CurrentCell != null && sheet.CurrentCell.RowIndex >= sheet.FirstDataRow)
                sku = Convert.ToString(sheet.Rows[sheet.CurrentCell.RowIndex].Cells["SKU"].Value);
            var r = await view.Run(Api.D11AddToCart, Json.Obj("sku", sku, "qty", 2));
            // The total is shown with two decimals in the invariant culture, e.g. 39.8 is shown as
            // "39.80".
            cartTotal = Ok(r) ? "Cart total (a number returned by CallScriptSync):  " + Json.N(r, "total").ToString("0.00", CultureInfo.InvariantCulture) : "CallScriptSync failed.";
            total.Text = cartTotal;
        }
    }
}
