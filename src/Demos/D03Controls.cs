/*
 * Keeps one customer's notes and the October delivery list in step between WinForms host controls
 * and a web page in an EngineView. The constructor picks the starting customer and attaches OnWeb.
 * BuildHost creates the host controls. Nothing goes to the page until it sends "ready"; then
 * PushAll sends the notes, per-country revenue and calendar rows. Later page messages change the
 * notes, the country filter, an order's delivery date or the search results, and each case
 * refreshes the host controls it touches. FillDeliveries and PushCalendar both start from
 * October(), so the host list and the page calendar show the same orders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    /// <summary>#3  Modern controls - HTML controls.
    /// TTCComboBox picks the open order (Customers.CustomerID), Memo edits
    /// Customers.Notes, TTCMap highlights the customer country, TTCCalendar
    /// shows and moves October deliveries, TTCEdit is the search box. Host
    /// Memo, Map filter and drags go out as SetHtml / RunJavascript; the page
    /// Save button (FireJsEvent "saveNotes") and the map, the calendar and
    /// the search box fire Save/GetHtml + lv.send, and WebMessageReceived
    /// writes the Memo and refills the panels.</summary>
    internal sealed class D03Controls : DemoBase
    {
        private readonly EngineView view;
        private Customer customer;
        private string mapCountry;                       // null = all countries
        private ComboBox cbo;
        private TextBox memo;
        private Label saved;
        private Label mapLabel;
        private ListBox deliveries;
        /// <summary>
        /// True only while BuildHost runs. Setting cbo.SelectedItem fires SelectedIndexChanged
        /// before memo and saved exist, so the handler must return early instead of calling
        /// LoadCustomer.
        /// </summary>
        private bool building;

        public D03Controls()
        {
            customer = Data.CustomerById(10482);
            view = NewEngine(Api.DemoControls, "LiteView2Ctrl1");
            // Only the page's "ready" message starts PushAll, so without this handler the page
            // would never receive data.
            view.WebMessage += OnWeb;
            InitLayout(380, new SurfaceFrame(view, null));
        }

        /// <summary>
        /// Shows the last save confirmation. It is empty before BuildHost has created the label and
        /// again after LoadCustomer clears it.
        /// </summary>
        public override string TestState => saved == null ? "" : saved.Text;
        public override int Id { get { return Api.DemoControls; } }
        public override string Title { get { return "Modern Controls"; } }
        public override string What { get { return "Four web controls bound to the host's data. Save asks the page with FireJsEvent \"saveNotes\"; the page answers with lv.send and the host stores the HTML. Map clicks, calendar drags and search keystrokes arrive as WebMessageReceived."; } }
        public override string[] EventProcs { get { return new[] { "WebMessageReceived" }; } }

        protected override void BuildHost()
        {
            building = true;
            Host = new HostPanel("frmCustomerNotes", "Modern Controls",
                new[] { "Customers", "Deliveries" });
            cbo = HostUi.Combo(Data.Customers.OrderBy(c => c.Name).Select(c => c.Name), 240);
            cbo.SelectedItem = customer.Name;
            cbo.SelectedIndexChanged += delegate
            {
                if (building) return;
                // The combo items come from Data.Customers names, so a match exists. If two
                // customers share a name, First picks the earlier one.
                customer = Data.Customers.First(c => c.Name == (string)cbo.SelectedItem);
                LoadCustomer();
            };
            memo = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Top, Height = 92, Font = Theme.Small,
                Text = customer.Notes, BackColor = System.Drawing.Color.FromArgb(250, 250, 250)
            };
            saved = new Label
            {
                Dock = DockStyle.Top, Height = 22, Font = Theme.Small, ForeColor = Theme.Accent
            };
            mapLabel = new Label
            {
                Dock = DockStyle.Top, Height = 22, Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold),
                ForeColor = Theme.Accent, Text = mapCountry == null ? "" : "Filter from the web map: " + mapCountry
            };
            deliveries = new ListBox { Dock = DockStyle.Fill, Font = Theme.Small, IntegralHeight = false };
            // This sends a request, not the notes themselves. The page's reply arrives later as
            // the "notes" case in OnWeb.
            Button save = HostUi.Button("Save notes", delegate { view.Run(Api.D3RequestNotes); });
            // WinForms docks controls in reverse order of adding. The Fill list added first takes
            // the space left over, and the customer row added last sits at the top.
            Host.Body.Controls.Add(deliveries);
            Host.Body.Controls.Add(new Label
            {
                Dock = DockStyle.Top, Height = 22, Text = "Deliveries (October)",
                Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold),
                TextAlign = System.Drawing.ContentAlignment.BottomLeft
            });
            Host.Body.Controls.Add(mapLabel);
            Host.Body.Controls.Add(saved);
            Host.Body.Controls.Add(HostUi.Row(save));
            Host.Body.Controls.Add(memo);
            Host.Body.Controls.Add(new Label
            {
                Dock = DockStyle.Top, Height = 22, Text = "Notes (Memo field, stored as HTML)",
                Font = new System.Drawing.Font(Theme.HostFont, System.Drawing.FontStyle.Bold),
                TextAlign = System.Drawing.ContentAlignment.BottomLeft
            });
            Host.Body.Controls.Add(HostUi.Row(HostUi.Label("Customer"), cbo));
            building = false;
            // Runs after building is cleared. Because mapCountry survives a rebuild, the list
            // starts with any filter already chosen on the map.
            FillDeliveries();
        }

        private IEnumerable<Order> October()
        {
            // Matches month 10 of any year among three statuses, sorted by date, with at most 24
            // orders. An order with a November date or the status "Closed" is left out.
            return Data.Orders.Where(o => o.Status == "Open" || o.Status == "Pending" || o.Status == "Shipped")
                .Where(o => o.Delivery.Month == 10).OrderBy(o => o.Delivery).Take(24);
        }

        private void FillDeliveries()
        {
            // PushCalendar can run from a page message before BuildHost or after the host controls
            // are gone, so the list may not exist yet.
            if (deliveries == null || deliveries.IsDisposed) return;
            deliveries.Items.Clear();
            foreach (Order o in October().Where(o => mapCountry == null || o.Customer.Country == mapCountry))
                deliveries.Items.Add(o.Delivery.ToString("ddd d MMM", CultureInfo.InvariantCulture)
                    + "   #" + o.Id + "  " + o.Customer.Name);
        }

        private void LoadCustomer()
        {
            // The memo and the page receive the same HTML. The saved label is cleared, so an
            // earlier confirmation does not appear to belong to the new customer.
            memo.Text = customer.Notes;
            saved.Text = "";
            view.Run(Api.D3LoadNotes, Json.Obj("customer", customer.Name, "html", customer.Notes));
        }

        /// <summary>All controls, once the page reports ready. Dates are ISO so
        /// the page's JS Date parses them in every culture.</summary>
        private void PushAll()
        {
            LoadCustomer();
            // Sends one row per country, with the code taken from the first order's customer.
            // Revenue is rounded to whole units with Math.Round's default to-even rule, so 30.7
            // becomes 31 and 30.5 becomes 30.
            view.Run(Api.D3PushMap, Json.Rows(Data.Orders.GroupBy(o => o.Customer.Country).Select(g =>
                new Dictionary<string, object>
                { { "Country", g.Key },
                  { "Code", g.First().Customer.Code },
                  { "Revenue", Math.Round(g.Sum(o => o.Total)) } })));
            PushCalendar();
        }

        private void PushCalendar()
        {
            // The customer shows as its first word only, so "Baltic Rope Works" becomes "Baltic".
            // Moved is true for orders whose Stamp was set by the moveDelivery case.
            view.Run(Api.D3PushCalendar, Json.Rows(October().Select(o =>
                new Dictionary<string, object>
                { { "OrderID", o.Id },
                  { "Customer", o.Customer.Name.Split(' ')[0] },
                  { "DeliveryDate", o.Delivery.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                  { "MonthStart", "2026-10-01" },
                  { "Moved", o.Stamp == "moved" } })));
            // The host list is refilled as well, so a moved date shows up on both sides.
            FillDeliveries();
        }

        private void OnWeb(EngineView v, string evt, IDictionary<string, object> p)
        {
            // Event names not listed here are ignored.
            switch (evt)
            {
                case "ready":
                    PushAll();
                    break;
                case "notes":
                    // A reply without "html" stores an empty string rather than null, so the
                    // Length call below cannot fail.
                    customer.Notes = Json.S(p, "html") ?? "";
                    memo.Text = customer.Notes;                       // HTML tags show in plain text
                    saved.Text = "Saved " + customer.Notes.Length + " characters to the Memo field at "
                        + DateTime.Now.ToString("HH:mm:ss");
                    break;
                case "region":
                    // A missing "country" gives null. That removes the filter, although the label
                    // still shows its prefix.
                    mapCountry = Json.S(p, "country");
                    mapLabel.Text = "Filter from the web map: " + mapCountry;
                    FillDeliveries();
                    break;
                case "moveDelivery":
                    Order o = Data.OrderById((int)Json.N(p, "id"));
                    DateTime d;
                    // An unknown order id or a date not in yyyy-MM-dd form is dropped silently,
                    // and nothing is sent back to the page.
                    if (o != null && DateTime.TryParseExact(Json.S(p, "date"), "yyyy-MM-dd",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                    {
                        o.Delivery = d;
                        o.Stamp = "moved";
                        Status("Order #" + o.Id + " delivery moved to " + d.ToString("d MMM", CultureInfo.InvariantCulture) + " (host table updated)");
                        // Resends the whole calendar from October(). An order moved out of month
                        // 10 therefore disappears from both the page and the host list.
                        PushCalendar();
                    }
                    break;
                case "search":
                    string q = (Json.S(p, "text") ?? "").Trim().ToLowerInvariant();
                    var rows = new List<IDictionary<string, object>>();
                    // A blank query sends an empty row list, which clears the page's results.
                    if (q.Length > 0)
                    {
                        // Returns at most 6 customers followed by at most 4 products, so at most
                        // 10 rows. The match is a case-insensitive substring on name or city, and
                        // on name or SKU.
                        foreach (Customer c in Data.Customers.Where(c => c.Name.ToLowerInvariant().Contains(q) || c.City.ToLowerInvariant().Contains(q)).Take(6))
                            rows.Add(new Dictionary<string, object> { { "Kind", "Customer" }, { "Name", c.Name }, { "Detail", c.City + ", " + c.Country } });
                        foreach (Product x in Data.Products.Where(x => x.Name.ToLowerInvariant().Contains(q) || x.Sku.ToLowerInvariant().Contains(q)).Take(4))
                            rows.Add(new Dictionary<string, object> { { "Kind", "Product" }, { "Name", x.Name }, { "Detail", x.Sku + "  " + HarborPoint.MoneyCents(x.Price) } });
                    }
                    view.Run(Api.D3PushResults, Json.Rows(rows));
                    break;
            }
        }
    }
}
