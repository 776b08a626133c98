/*
 * Customer 360 demo: the host keeps a name-sorted customer list, filtered by region and by a
 * country drilled from the web chart, and pushes the matching orders to the web dashboard as rows.
 * Refill rebuilds the list and whichever view the lens chose (a list box or a spreadsheet grid),
 * then Push sends the orders of the selected customer, or of every listed customer, within the
 * date range. Web "drill" and "openCustomer" messages change the filters or selection and run
 * Refill before Push, so Push always reads the new list. Push is skipped until the page reports
 * ready, and the "ready" event sends the first batch.
 */
namespace LiteView2Showcase.Demos
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using LiteView2Showcase.Data;
    using LiteView2Showcase.Engine;
    using LiteView2Showcase.UI;

    /// <summary>
    /// DATABASE LINKING, form half. The form picks the rows and PUSHES them into
    /// the dashboard - no static data. A click on a bar in the web comes back
    /// through WebMessageReceived, which filters the host the same way the
    /// dropdowns do, and the dashboard redraws for the form's own selection.
    /// </summary>
    internal sealed class D01Customer360 : DemoBase
    {
        readonly EngineView view;
        List<Customer> list = new List<Customer>();
        string region = "All regions";
        /// <summary>
        /// Country filter set only by a web "drill" message; null means no country filter, and a
        /// region change clears it.
        /// </summary>
        string drillCountry;
        /// <summary>
        /// Null puts every listed customer in scope for Push; otherwise only this customer's orders
        /// are sent.
        /// </summary>
        Customer selected;
        /// <summary>
        /// Inclusive bounds compared against each order's Date in Push.
        /// </summary>
        DateTime from = new DateTime(2026, 1, 1), to = HarborPoint.Today;
        ListBox box;
        SheetGrid sheet;
        Label filter;
        RecordNav nav;
        ComboBox cboRegion;
        /// <summary>
        /// True while code changes selections itself, so the selection handlers return early
        /// instead of re-entering Refill or Push.
        /// </summary>
        bool building;

        public override string TestState
        {
            get
            {
                // Reads "(all)" or the selected name, plus " drill=" and the country when one is
                // drilled.
                return (selected == null ? "(all)" : selected.Name)
                    + (drillCountry == null ? "" : " drill=" + drillCountry);
            }
        }
        public D01Customer360()
        {
            view = NewEngine(Api.DemoCustomer360, "LiteView2Ctrl1");
            view.WebMessage += OnWeb;
            InitLayout(430, new SurfaceFrame(view));
        }

        public override int Id { get { return Api.DemoCustomer360; } }
        public override string Title { get { return "Customer 360"; } }
        public override string What
        {
            get
            {
                return "Pick a customer or a region: the form pushes the orders with "
                    + "PushRecordset and the dashboard redraws. Click a country bar or "
                    + "\"Open customer\" in the web: WebMessageReceived drives the form.";
            }
        }
        public override string[] EventProcs
        {
            get { return new[] { "WebMessageReceived", "WebViewReady" }; }
        }

        protected override void BuildHost()
        {
            building = true;
            Host = new HostPanel("frmCustomer360", "Customer 360",
                new[] { "Customers", "Orders" });
            // "All regions" is the sentinel Refill tests for to skip the region filter, so the
            // literal must match there.
            cboRegion = HostUi.Combo(new[] { "All regions"}.Concat(HarborPoint.Regions), 190);
            cboRegion.SelectedItem = region;
            cboRegion.SelectedIndexChanged += delegate
            {
                // Ignore the change made by setting SelectedItem while the host is being built.
                if (building) return;
                region = (string)cboRegion.SelectedItem;
                // A new region drops the drilled country and the selection, so Push sends every
                // customer in the new region.
                drillCountry = null;
                selected = null;
                Refill();
                Push();
            };

            var dFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 104,
                Value = from, Font = Theme.HostFont };
            var dTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 104,
                Value = to, Font = Theme.HostFont };
            // Only the date part is kept, so the bounds sit at midnight.
            dFrom.ValueChanged += delegate { from = dFrom.Value.Date; Push(); };
            dTo.ValueChanged += delegate { to = dTo.Value.Date; Push(); };
            var refresh = HostUi.Button("Refresh", delegate { Push(); });

            filter = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(Theme.HostFont,
                FontStyle.Bold), ForeColor = Theme.Accent, TextAlign = ContentAlignment.MiddleLeft };

            var lens = Theme.Lens;
            var controls = HostUi.Row(
                HostUi.Label("Region", false), cboRegion,
                HostUi.Label("From", false), dFrom,
                HostUi.Label("To", false), dTo,
                refresh);

            // The lens is captured once; the grid handler compares it with Theme.Lens and ignores
            // events after the lens changes.
            if (lens == Lens.Excel)
            {
                sheet = new SheetGrid { Dock = DockStyle.Fill };
                sheet.SelectionChanged += delegate
                {
                    if (building || Theme.Lens != lens || sheet.CurrentRow == null) return;
                    // Grid rows above FirstDataRow are not customers; with FirstDataRow 1, row 3
                    // maps to list[2].
                    int i = sheet.CurrentRow.Index - sheet.FirstDataRow;
                    // Re-landing on the same customer does not push again.
                    if (i >= 0 && i < list.Count && list[i] != selected)
                    {
                        selected = list[i];
                        // The sheet row is one past the list index, so list[0] shows as
                        // Customers!A2.
                        Host.Formula.Text = "=Customers!A" + (i + 2) + "   " + selected.Name;
                        Push();
                    }
                };
                Host.Body.Controls.Add(sheet);
                box = null;
            }
            else
            {
                box = new ListBox { Dock = DockStyle.Fill, Font = Theme.HostFont,
                    IntegralHeight = false,
                    BorderStyle = lens == Lens.VB6
                        ? BorderStyle.Fixed3D : BorderStyle.FixedSingle };
                box.SelectedIndexChanged += delegate
                {
                    // SelectedIndex is -1 when Refill clears the selection; that case is skipped.
                    if (building || box.SelectedIndex < 0) return;
                    selected = list[box.SelectedIndex];
                    if (nav != null) nav.Set(box.SelectedIndex, list.Count);
                    Push();
                };
                Host.Body.Controls.Add(box);
                sheet = null;
            }

            // WinForms docks the last-added Top control outermost, so the control row ends up
            // topmost, then the heading, then the filter label, with the list filling the rest.
            Host.Body.Controls.Add(filter);
            Host.Body.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22,
                Text = "Customers", Font = new Font(Theme.HostFont, FontStyle.Bold),
                TextAlign = ContentAlignment.BottomLeft });
            Host.Body.Controls.Add(controls);

            if (lens == Lens.VB6)
            {
                nav = Host.AddNavigator();
                nav.Navigate += delegate(int step)
                {
                    if (list.Count == 0 || box == null) return;
                    int i = box.SelectedIndex;
                    // Step -2 jumps to the first customer and 2 to the last; others are clamped,
                    // so with 5 customers at index 4, step 1 stays at 4.
                    i = step == -2 ? 0 : step == 2 ? list.Count - 1
                        : Math.Max(0, Math.Min(list.Count - 1, i + step));
                    // Setting SelectedIndex fires the list box handler, which updates the
                    // selection, the navigator and the dashboard.
                    box.SelectedIndex = i;
                };
            }
            else
            {
                nav = null;
            }
            building = false;
        }

        protected override void AfterHostBuilt() { Refill(); }

        // ---- database ----

        void Refill()
        {
            // Suppresses the selection handlers while the views are refilled and reselected.
            building = true;
            list = Data.Customers.Where(delegate(Customer c)
                    {
                        return (region == "All regions" || c.Region == region)
                            && (drillCountry == null || c.Country == drillCountry);
                    })
                .OrderBy(delegate(Customer c) { return c.Name; }).ToList();

            // A drilled country takes precedence over the region in the label; no filter leaves it
            // blank.
            filter.Text = drillCountry != null ? "Country: " + drillCountry + "   (set from the web chart)"
                : region == "All regions" ? ""
                : "Region: " + region;

            if (box != null)
            {
                box.Items.Clear();
                foreach (Customer c in list) box.Items.Add(c.Name + "  —  " + c.City);
                // IndexOf gives -1 when the selected customer is not in the filtered list, which
                // clears the list box; the navigator then shows position 0.
                int k = selected != null ? list.IndexOf(selected) : -1;
                box.SelectedIndex = k;
                if (nav != null) nav.Set(Math.Max(0, k), list.Count);
            }

            if (sheet != null)
            {
                sheet.Fill(new[] { "Customer", "Country", "City", "Revenue" },
                    list.Select(delegate(Customer c)
                    {
                        // Revenue sums all of the customer's orders, not only those inside the
                        // date range.
                        return new object[] { c.Name, c.Country, c.City,
                            HarborPoint.Money(Data.Orders.Where(delegate(Order o) { return o.Customer == c; })
                                .Sum(delegate(Order o) { return o.Total; })) };
                    }), new[] { "Revenue" });
                int k = selected != null ? list.IndexOf(selected) : -1;
                if (k >= 0)
                {
                    sheet.ClearSelection();
                    sheet.Rows[k + sheet.FirstDataRow].Selected = true;
                    sheet.CurrentCell = sheet.Rows[k + sheet.FirstDataRow].Cells[0];
                }
            }
            building = false;
        }

        // ---- the bridge back out ----

        void Push()
        {
            // Before the page is ready nothing is sent; the "ready" web event calls Push again.
            if (!view.PageReady) return;
            var scope = selected == null ? list : new List<Customer> { selected };
            var rows = Data.Orders.Where(delegate(Order o)
                {
                    // Both date bounds are inclusive.
                    return scope.Contains(o.Customer) && o.Date >= from && o.Date <= to;
                })
                .Select(HarborPoint.OrderRow);
            view.Run(Api.D1PushOrders, Json.Rows(rows));
        }

        void OnWeb(EngineView v, string evt, IDictionary<string, object> payload)
        {
            if (evt == "ready") { Push(); return; }
            if (evt == "drill")
            {
                // A drill replaces the country filter and drops the selection, keeping the current
                // region.
                drillCountry = Json.S(payload, "country");
                selected = null;
                Refill();
                Push();
                Status("The web asked the form to filter: " + drillCountry);
                return;
            }
            if (evt == "openCustomer")
            {
                var c = Data.CustomerById((int)Json.N(payload, "id"));
                if (c != null)
                {
                    // A customer outside the current filters would not be in the refilled list, so
                    // both filters are reset first.
                    if (!list.Contains(c))
                    {
                        drillCountry = null;
                        region = "All regions";
                        if (cboRegion != null)
                        {
                            // Guarded so the combo's handler does not clear the selection just
                            // made by the web.
                            building = true;
                            cboRegion.SelectedItem = region;
                            building = false;
                        }
                    }
                    selected = c;
                    Refill();
                    Push();
                    Status("The web opened customer #" + c.Id + " in the form");
                }
            }
        }

        // ---- test hooks ----

        public void SelectCustomerAt(int index)
        {
            // Out-of-range indexes are ignored.
            if (index < 0 || index >= list.Count) return;
            // In list box mode the change goes through the box's handler; the sheet path sets the
            // selection and refreshes directly.
            if (box != null) box.SelectedIndex = index;
            else
            {
                selected = list[index]; Refill(); Push();
            }
        }

        public void ResetFilters()
        {
            region = "All regions";
            drillCountry = null;
            selected = null;
            if (cboRegion != null)
            {
                // Keeps the combo's handler from running a second Refill and Push.
                building = true;
                cboRegion.SelectedItem = region;
                building = false;
            }
            Refill();
            Push();
        }

        public EngineView Surface { get { return view; } }
    }
}
