/*
 * Order approval demo: takes the fourteen pending or open orders with the highest ids, shows them
 * in a datasheet whose Status column is a combo box, and mirrors them as cards in the web inbox.
 * Status changes from either side go through Apply, which updates the order, stamps it, writes the
 * grid cells under the building flag, and sends an "orderUpdated" call to the web. The web's
 * "ready" event sends the whole inbox; "approve" and "reject" find the order by id and call Apply.
 */
namespace LiteView2Showcase.Demos
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using LiteView2Showcase.Data;
    using LiteView2Showcase.Engine;
    using LiteView2Showcase.UI;

    /// <summary>
    /// A Status column is a combo box in the datasheet: approve or reject in the
    /// web inbox and the cell, the brush and the selection land together; edit a
    /// status here and the card in the web updates through FireJsEvent.
    /// </summary>
    internal sealed class D02Approvals : DemoBase
    {
        readonly EngineView view;
        readonly List<Order> rows;
        SheetGrid grid;
        Label last;
        bool building;
        /// <summary>
        /// The only choices offered by the Status combo column.
        /// </summary>
        static readonly string[] Statuses = new[] { "Pending", "Approved", "Rejected", "On hold" };

        public override string TestState
        {
            get { return last == null ? "" : last.Text; }
        }
        public D02Approvals()
        {
            // Sorts by id descending to take the fourteen newest, then back to ascending for
            // display.
            rows = Data.Orders.Where(delegate(Order o)
                    {
                        return o.Status == "Pending" || o.Status == "Open";
                    })
                .OrderByDescending(delegate(Order o) { return o.Id; }).Take(14)
                .OrderBy(delegate(Order o) { return o.Id; }).ToList();
            // The nine lowest ids of those fourteen are forced to Pending; this changes the shared
            // Order objects themselves.
            foreach (var o in rows.Take(9)) o.Status = "Pending";

            view = NewEngine(Api.DemoApprovals, "LiteView2Ctrl1");
            view.WebMessage += OnWeb;
            InitLayout(520, new SurfaceFrame(view));
        }

        public override int Id { get { return Api.DemoApprovals; } }
        public override string Title { get { return "Order Approvals"; } }
        public override string What
        {
            get
            {
                return "Approve or reject in the web inbox: WebMessageReceived updates "
                    + "the host table, which answers with FireJsEvent \"orderUpdated\". "
                    + "Change a Status in the host datasheet and the web card follows.";
            }
        }
        public override string[] EventProcs
        {
            get { return new[] { "WebMessageReceived" }; }
        }

        protected override void BuildHost()
        {
            building = true;
            Host = new HostPanel("tblOrders", "Order Approvals (datasheet)",
                new[] { "Orders", "Approvals" });
            grid = new SheetGrid { Dock = DockStyle.Fill };
            grid.Fill(new[] { "Order", "Customer", "Total", "Status", "Stamp" },
                rows.Select(delegate(Order o)
                {
                    return new object[] { o.Id, o.Customer.Name, HarborPoint.Money(o.Total),
                        o.Status, o.Stamp ?? "" };
                }), new[] { "Total" });

            // The Status column becomes a combo box; the read-only ones stay text.
            var old = grid.Columns["Status"];
            // The combo column replaces the text column at the same index so the column order is
            // kept.
            int at = old.Index;
            var combo = new DataGridViewComboBoxColumn
            {
                Name = "Status",
                HeaderText = old.HeaderText,
                FlatStyle = FlatStyle.Flat,
                DisplayStyleForCurrentCellOnly = true
            };
            combo.Items.AddRange(Statuses);
            grid.Columns.RemoveAt(at);
            grid.Columns.Insert(at, combo);
            for (int r = 0; r < grid.Rows.Count; r++)
            {
                // Rows above FirstDataRow get a plain text cell holding the header word, which is
                // not one of the Statuses.
                if (r < grid.FirstDataRow)
                    grid.Rows[r].Cells[at] = new DataGridViewTextBoxCell { Value = "Status" };
                else
                    grid.Rows[r].Cells[at].Value = rows[r - grid.FirstDataRow].Status;
            }
            // Only Status is editable; every other column is read-only.
            foreach (DataGridViewColumn col in grid.Columns)
                col.ReadOnly = col.Name != "Status";
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            // Committing as soon as the cell turns dirty makes CellValueChanged fire when a status
            // is picked, not when the cell loses focus.
            grid.CurrentCellDirtyStateChanged += delegate
            {
                if (grid.IsCurrentCellDirty) grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            grid.CellValueChanged += OnCellChanged;

            last = new Label { Dock = DockStyle.Bottom, Height = 28,
                Font = new Font(Theme.HostFont, FontStyle.Bold), ForeColor = Theme.Accent,
                TextAlign = ContentAlignment.MiddleLeft };
            Host.Body.Controls.Add(grid);
            Host.Body.Controls.Add(last);
            Host.Body.Controls.Add(HostUi.Note("The host table is the record of truth. "
                + "Pending orders appear as cards in the web inbox; the Status column "
                + "is editable here too."));
            building = false;
        }

        void OnCellChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores changes during building, in header rows, and in any column other than
            // Status.
            if (building || e.RowIndex < grid.FirstDataRow
                || grid.Columns[e.ColumnIndex].Name != "Status") return;
            var o = rows[e.RowIndex - grid.FirstDataRow];
            string newStatus = Convert.ToString(grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            // Picking the same status again does nothing, so no stamp or web update.
            if (newStatus == o.Status) return;
            Apply(o, newStatus, "changed in the host datasheet");
        }

        void Apply(Order o, string status, string how)
        {
            o.Status = status;
            // Stamp is day, short month and 24-hour time in invariant culture.
            o.Stamp = DateTime.Now.ToString("d MMM HH:mm", CultureInfo.InvariantCulture);
            // Converts the list index back to a grid row by adding the header offset.
            int row = rows.IndexOf(o) + grid.FirstDataRow;
            // Writing the cells would fire OnCellChanged; building makes it return early.
            building = true;
            grid.Rows[row].Cells["Status"].Value = status;
            grid.Rows[row].Cells["Stamp"].Value = o.Stamp;
            grid.ClearSelection();
            grid.Rows[row].Cells["Status"].Selected = true;
            building = false;
            last.Text = "Order #" + o.Id + ": " + status + "  (" + how + ")";
            view.Run(Api.D2OrderUpdated, Json.Obj(HarborPoint.InboxRow(o)));
        }

        void OnWeb(EngineView v, string evt, IDictionary<string, object> p)
        {
            if (evt == "ready")
            {
                view.Run(Api.D2PushInbox, Json.Rows(rows.Select(HarborPoint.InboxRow)));
                return;
            }
            // The id arrives as a number and is cast to int; an unknown id ends handling.
            var o = rows.FirstOrDefault(delegate(Order x) { return x.Id == (int)Json.N(p, "id"); });
            if (o == null) return;
            if (evt == "approve")
            {
                DateTime due;
                // A missing or unparsable due date leaves Due unchanged; the approval still
                // applies.
                if (DateTime.TryParse(Json.S(p, "due"), CultureInfo.InvariantCulture, DateTimeStyles.None, out due))
                    o.Due = due;
                Apply(o, "Approved", "approved in the web");
            }
            else if (evt == "reject")
            {
                Apply(o, "Rejected", "rejected in the web: " + Json.S(p, "reason"));
            }
        }
    }
}
