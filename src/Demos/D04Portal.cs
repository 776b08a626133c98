/*
 * Operates a supplier's web page from the host, either to submit a purchase order or to read back
 * a price table. Submit and ReadPrices both begin with SignIn, which reloads the page, waits for
 * "ready" and runs four sign-in steps. Each Step sends one named instruction through view.Run and
 * waits for the reply, and the boolean chains stop at the first false result. The busy flag and
 * the disabled buttons stop the two flows from overlapping on the same view and progress label.
 * The text boxes, combo and date picker write their values into fields as they change, so a
 * submission always uses the current header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    /// <summary>#4  The "Supplier Portal" record. A purchase order leaves the
    /// host for the supplier's own web application and the answer comes back.
    /// Submit drives the portal's order form one field at a time
    /// (SetElementValueById for the text boxes, SelectOptionById for the
    /// country list, SetCheckboxById for the consent box, ClickElementById
    /// for navigation), waits for the confirmation (WaitForElement) and reads
    /// it back (GetElementTextById). Read price list is the other direction
    /// of the same agreement: ExecuteScript pulls the supplier's price table
    /// in one call and JsonToRowArray turns it into the host sheet.</summary>
    internal sealed class D04Portal : DemoBase
    {
        /// <summary>
        /// These fixed order lines fill the order grid and supply Total. 40×28.00 + 200×7.70 +
        /// 60×3.45 + 12×19.90 = 1120 + 1540 + 207 + 238.8 = 3105.80.
        /// </summary>
        private readonly (string sku, string description, int qty, double unit)[] lines = new[]
        {
            ("DC-316", "Deck cleat, stainless 316", 40, 28.00),
            ("RP-12", "Mooring rope 12 mm", 200, 7.70),
            ("SH-08", "Shackle, galvanised 8 mm", 60, 3.45),
            ("FB-22", "Fender, cylindrical 22 cm", 12, 19.90)
        };
        private readonly EngineView view;
        private string po = "PO-2026-0917";
        private string contact = "Dana Moreno";
        private string country = "Germany";
        /// <summary>
        /// Written only from the portal's confirmation text, and reported through TestState.
        /// </summary>
        private string supplierRef = "";
        private DateTime deliverBy = new DateTime(2026, 10, 15);
        private TextBox txtRef;
        private Label progress;
        private SheetGrid prices;
        private Button submit, read;
        /// <summary>
        /// Set for the whole of Submit or ReadPrices, so a second click returns at once.
        /// </summary>
        private bool busy;

        public D04Portal()
        {
            view = NewEngine(Api.DemoPortal, "LiteView2Ctrl1");
            InitLayout(470, new SurfaceFrame(view, "the supplier's web portal, driven by your code"));
        }

        public override string TestState
        {
            // For example, a reference followed by " prices=5" once five rows have been read. The
            // count is omitted while the grid is empty.
            get { return supplierRef + (prices != null && prices.Rows.Count > 0 ? " prices=" + prices.Rows.Count : ""); }
        }
        public override int Id { get { return Api.DemoPortal; } }
        public override string Title { get { return "Supplier Portal"; } }
        public override string What { get { return "Submit fills the supplier's web form from the purchase order, one field at a time (SetElementValueById, SelectOptionById, SetCheckboxById, ClickElementById), waits for the confirmation (WaitForElement) and reads it back (GetElementTextById)."; } }
        public override string[] EventProcs { get { return new[] { "WebViewReady", "DOMContentLoaded" }; } }
        public override string Note { get { return "GetElementTextById returns the page's JSON string (quoted); the host removes the quotes, as the snippet shows."; } }

        private double Total { get { return lines.Sum(l => l.qty * l.unit); } }

        protected override void BuildHost()
        {
            Host = new HostPanel("frmPurchaseOrder", "Purchase Order",
                new[] { "PO", "Price list" });
            var supplier = HostUi.Combo(new[] { "Northgate Components", "Baltic Rope Works", "Iberia Marine Supplies" }, 200);
            var txtPo = HostUi.Text(po);
            // Each handler copies the control into its field, so Submit sends what the user
            // currently sees.
            txtPo.TextChanged += delegate { po = txtPo.Text; };
            var txtContact = HostUi.Text(contact);
            txtContact.TextChanged += delegate { contact = txtContact.Text; };
            var cboCountry = HostUi.Combo(
                new[] { "Germany", "France", "Netherlands", "United Kingdom", "Spain", "Italy", "Sweden", "Poland" }, 150);
            cboCountry.SelectedItem = country;
            cboCountry.SelectedIndexChanged += delegate { country = (string)cboCountry.SelectedItem; };
            var dDeliver = new DateTimePicker
            {
                Format = DateTimePickerFormat.Short, Width = 110,
                Value = deliverBy, Font = Theme.HostFont
            };
            // Only the date part is kept. Step 10 formats it as yyyy-MM-dd.
            dDeliver.ValueChanged += delegate { deliverBy = dDeliver.Value.Date; };
            txtRef = HostUi.Text(supplierRef, 150, true);
            submit = HostUi.Button("Submit to supplier portal ▶", async delegate { await Submit(); });
            read = HostUi.Button("Read price list", async delegate { await ReadPrices(); });
            progress = new Label
            {
                Dock = DockStyle.Top, Height = 24, Text = "",
                Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold),
                ForeColor = Theme.Accent, TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };
            var order = new SheetGrid { Dock = DockStyle.Top, Height = 150 };
            order.Fill(new[] { "Item", "Description", "Qty", "Price", "Amount" },
                lines.Select(l => new object[] { l.sku, l.description, l.qty, HarborPoint.MoneyCents(l.unit), HarborPoint.MoneyCents(l.qty * l.unit) }),
                "Qty", "Price", "Amount");
            prices = new SheetGrid { Dock = DockStyle.Fill };
            // Docking runs in reverse order of adding. The price grid added first fills the
            // remaining space, and the supplier fields added last sit at the top.
            Host.Body.Controls.Add(prices);
            Host.Body.Controls.Add(new Label
            {
                Dock = DockStyle.Top, Height = 22, Text = "Price list (read from the portal)",
                Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold),
                TextAlign = System.Drawing.ContentAlignment.BottomLeft
            });
            Host.Body.Controls.Add(progress);
            Host.Body.Controls.Add(HostUi.Fields(new (string, Control)[] { ("Supplier Ref", txtRef) }));
            Host.Body.Controls.Add(HostUi.Row(submit, read));
            Host.Body.Controls.Add(new Label
            {
                Dock = DockStyle.Top, Height = 22,
                Text = "Lines: " + lines.Length + "  ·  Total " + HarborPoint.MoneyCents(Total),
                Font = Theme.HostFont, TextAlign = System.Drawing.ContentAlignment.BottomLeft
            });
            Host.Body.Controls.Add(order);
            Host.Body.Controls.Add(HostUi.Fields(
                ("Supplier", supplier), ("PO number", txtPo), ("Contact", txtContact),
                ("Delivery country", cboCountry), ("Deliver by", dDeliver)));
        }

        /// <summary>One round trip per browser instruction; the host waits for
        /// the page's answer before the next one, and shows where it is.</summary>
        private async Task<bool> Step(int n, int of, string step, string value = "")
        {
            // The label is updated before the wait, so it names the step in progress.
            progress.Text = "Step " + n + " of " + of + ":  " + step;
            IDictionary<string, object> r = await view.Run(Api.D4Step,
                Json.Obj("step", step, "value", value));
            if (!Ok(r))
            {
                // The reason shown is the reply's "error" if present, then "hr", then "failed".
                progress.Text = "Stopped at " + step + " (" + (Json.S(r, "error") ?? Json.S(r, "hr") ?? "failed") + ")";
                return false;
            }
            return true;
        }

        /// <summary>Open the portal (fresh session) and sign in as the buyer.</summary>
        private async Task<bool> SignIn(int of)
        {
            // Reloading gives every flow a fresh portal session. It must wait for "ready" before
            // the first Step, or the instruction has no page to act on.
            view.Load(Api.DemoPortal);
            await WaitWeb(view, "ready");
            // Steps are numbered 1 to 4 out of the caller's total: 13 for Submit and 7 for
            // ReadPrices.
            return await Step(1, of, "signin.user", "harborpoint")
                && await Pace()
                && await Step(2, of, "signin.password", "demo")
                && await Pace()
                && await Step(3, of, "signin.submit", "")
                && await Step(4, of, "wait.order", "");
        }

        /// <summary>
        /// Always returns true, so it can sit inside the &amp;&amp; and || chains without changing
        /// their result. It only slows the steps so the user can follow them.
        /// </summary>
        private static async Task<bool> Pace()
        {
            await Task.Delay(420);
            return true;
        }

        /// <summary>Sign in, fill the portal's order form (selects, text boxes,
        /// checkbox) and submit it; read the reference from the confirmation.</summary>
        public async Task Submit()
        {
            if (busy) return;
            busy = true;
            submit.Enabled = read.Enabled = false;
            txtRef.Text = "";                     // only the supplier's answer may fill this field
            try
            {
                double total = Total;
                string amount = total.ToString("0.00", CultureInfo.InvariantCulture);
                // A false step returns immediately. The finally block still clears busy and
                // re-enables both buttons. The amount string is culture-invariant, for example
                // "3105.80".
                if (!await SignIn(13) || !await Pace()
                    || !await Step(5, 13, "order.company", "Harbor Point Supply") || !await Pace()
                    || !await Step(6, 13, "order.po", po) || !await Pace()
                    || !await Step(7, 13, "order.contact", contact) || !await Pace()
                    || !await Step(8, 13, "order.country", country) || !await Pace()
                    || !await Step(9, 13, "order.amount", amount) || !await Pace()
                    || !await Step(10, 13, "order.delivery", deliverBy.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) || !await Pace()
                    || !await Step(11, 13, "order.terms", "") || !await Pace()
                    || !await Step(12, 13, "order.submit", ""))
                    return;
                // Step 13 does not go through Step. Its success is judged below with Ok(r), not by
                // the "Stopped at" message.
                progress.Text = "Step 13 of 13:  WaitForElement #confirmation, GetElementTextById";
                IDictionary<string, object> r = await view.Run(Api.D4Step,
                    Json.Obj("step", "read.confirmation", "value", ""));
                string text = Json.S(r, "text") ?? "";
                // Removes the JSON quotes, so a text of "\"AB12\"" becomes AB12. Substring runs
                // only when all three checks pass, so a lone quote character is left unchanged.
                if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length >= 2)
                    text = text.Substring(1, text.Length - 2);
                supplierRef = text;
                txtRef.Text = text;
                // Highlights the field so the portal's value stands out from the values typed in
                // the host.
                txtRef.BackColor = System.Drawing.Color.FromArgb(255, 243, 205);
                progress.Text = Ok(r) ? "Done: the portal's reference " + text + " is now in the form." : "The portal did not confirm.";
                if (Ok(r)) Status("Supplier Ref " + text + " read back from the portal");
            }
            finally { busy = false; submit.Enabled = read.Enabled = true; }
        }

        /// <summary>One script pulls the supplier's price list and turns it
        /// into the host's rows - one round trip for all of it.</summary>
        public async Task ReadPrices()
        {
            if (busy) return;
            busy = true;
            submit.Enabled = read.Enabled = false;
            try
            {
                // Uses the same sign-in as Submit, then two steps open the price page and wait for
                // its table.
                if (!await SignIn(7) || !await Step(5, 7, "prices.open", "")
                    || !await Step(6, 7, "wait.prices", ""))
                    return;
                progress.Text = "Step 7 of 7:  ExecuteScript getPriceRows(), JsonToRowArray";
                IDictionary<string, object> r = await view.Run(Api.D4Step,
                    Json.Obj("step", "prices.read", "value", ""));
                // rows is null if the key is missing or its value is not an object array.
                object[] rows = r != null && r.ContainsKey("rows") ? r["rows"] as object[] : null;
                // Fewer than two rows means at most a header and no data, so the grid is left as
                // it was.
                if (rows == null || rows.Length < 2)
                {
                    progress.Text = "No price rows came back.";
                    return;
                }
                List<string> header = ((object[])rows[0]).Select(x => Convert.ToString(x)).ToList();
                // The first row becomes the column names, and each later row must be an object
                // array. "Price" and "Stock" are column names passed on to Fill.
                prices.Fill(header, rows.Skip(1).Select(x => (object[])x), "Price", "Stock");
                // The header is excluded from the count, so six rows report 5.
                progress.Text = "Done: " + (rows.Length - 1) + " rows in one call (row 1 = headers).";
            }
            finally { busy = false; submit.Enabled = read.Enabled = true; }
        }
    }
}
