/*
 * Runs end-to-end checks of each demo against the shared App fixture, which owns a live main
 * window on its own UI thread. Each test opens a demo through App.Open, drives its controls and
 * reads its state through app.On, which runs each call on that thread. Results that arrive later
 * are awaited by polling with app.Until or Crossed. The checks read each demo's TestState string,
 * find controls by type, and match the Name and Detail of the crossing records on the main form's
 * strip. Lens switches go through InLens so the next test starts in Access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;
using Xunit;

namespace LiteView2Showcase.Tests
{
    // Each demo's job, run through its own form and the engine stand-in, as a person's clicks would run it.
    [Collection("app")]
    public sealed class DemoTests
    {
        /// <summary>
        /// One App is shared by every test in the "app" collection, so the window and data persist
        /// from test to test.
        /// </summary>
        private readonly App app;
        public DemoTests(App app) { this.app = app; }

        /// <summary>
        /// Starts the async action on the UI thread, then blocks the test thread, not the UI
        /// thread, for up to 30 seconds; a timeout fails the assertion before Result is read, so a
        /// hung action ends as a failure message.
        /// </summary>
        private T Wait<T>(Func<Task<T>> start)
        {
            var t = app.On(start);
            Assert.True(t.Wait(30000), "the action never finished");
            return t.Result;
        }

        private void Wait(Func<Task> start) { Assert.True(app.On(start).Wait(30000), "the action never finished"); }

        /// <summary>
        /// Polls through Until, every 100 ms for up to 20 s, for any strip item whose Name matches
        /// exactly and whose Detail contains the text; returns false on timeout instead of failing.
        /// </summary>
        private bool Crossed(string name, string detail)
        {
            return app.Until(() => app.Form.Strip.Items.Any(c => c.Name == name && c.Detail.Contains(detail)));
        }

        [Fact]
        public void Customer360DrillFiltersTheFormAndTheSelectedCustomersOrdersArePushed()
        {
            var d = app.Open<D01Customer360>(Api.DemoCustomer360);
            // TestState then holds the selected customer's name followed by " drill=France".
            Assert.True(app.Until(() => d.TestState.Contains("drill=France")), d.TestState);
            // Moves to row 1 and back, so row 0 ends up selected by a change made within this
            // test.
            app.On(() => { d.SelectCustomerAt(1); d.SelectCustomerAt(0); });
            // Removing the suffix leaves only the name, e.g. "Name drill=France" becomes "Name";
            // Single then requires that name to be unique in the data.
            string name = app.On(() => d.TestState).Replace(" drill=France", "");
            var customer = DemoBase.Data.Customers.Single(c => c.Name == name);
            Assert.Equal("France", customer.Country);
            // Expected count is this customer's orders from the start of the year in the code
            // through HarborPoint.Today, both ends inclusive.
            int orders = DemoBase.Data.Orders.Count(o => o.Customer == customer && o.Date >= new DateTime(2026, 1, 1) && o.Date <= HarborPoint.Today);
            // Only the latest PushRecordset crossing counts, so an earlier push for the row-1
            // customer can't satisfy it; its Detail must read exactly "<n> rows".
            Assert.True(app.Until(() => app.Form.Strip.Items.LastOrDefault(c => c.Name == "PushRecordset")?.Detail == orders + " rows"));
        }

        [Fact]
        public void ApprovalsStatusChangedInTheDatasheetReachesTheWebCard()
        {
            var d = app.Open<D02Approvals>(Api.DemoApprovals);
            // Single fails the test if the demo holds more than one grid.
            var grid = app.On(() => App.Find<SheetGrid>(d).Single());
            int id = app.On(() => (int)grid.Rows[grid.FirstDataRow].Cells["Order"].Value);
            // The edit is made on the UI thread; the resulting FireJsEvent detail must contain
            // "orderUpdated  #<id>", with two spaces.
            app.On(() => grid.Rows[grid.FirstDataRow].Cells["Status"].Value = "On hold");
            Assert.True(Crossed("FireJsEvent", "orderUpdated  #" + id));
            Assert.StartsWith("Order #" + id + ": On hold", app.On(() => d.TestState));
        }

        [Fact]
        public void ModernControlsSaveNotesRoundTripFillsTheMemo()
        {
            var d = app.Open<D03Controls>(Api.DemoControls);
            // The expected text is taken from the shared data for customer id 10482, so the check
            // follows whatever that data holds.
            string notes = DemoBase.Data.CustomerById(10482).Notes;
            app.Click(d, "Save notes");
            Assert.True(app.Until(() => d.TestState.StartsWith("Saved ")), d.TestState);
            // The character count in the message must equal the notes' length.
            Assert.StartsWith("Saved " + notes.Length + " characters", app.On(() => d.TestState));
            Assert.True(app.On(() => App.Find<TextBox>(d).Any(t => t.Text == notes)));
            Assert.True(app.Until(() => App.Find<Label>(d).Any(l => l.Text == "Filter from the web map: Germany")));
            // Under VB6 the label must still carry the filter set earlier in Access.
            app.InLens(Lens.VB6, () => Assert.True(app.On(() => App.Find<Label>(d).Any(l => l.Text == "Filter from the web map: Germany"))));
        }

        [Fact]
        public void SupplierPortalSubmitBringsTheReferenceBackAndReadsThePriceList()
        {
            var d = app.Open<D04Portal>(Api.DemoPortal);
            Wait(() => d.Submit());
            // The reference returned must be NG-2026- followed by exactly five digits.
            Assert.Matches(@"^NG-2026-\d{5}$", app.On(() => d.TestState));
            Wait(() => d.ReadPrices());
            Assert.EndsWith(" prices=6", app.On(() => d.TestState));
            // The price sheet is picked as the first grid with a Stock column, since the demo can
            // hold several grids.
            var sheet = app.On(() => App.Find<SheetGrid>(d).First(g => g.Columns.Contains("Stock")));
            Assert.True(app.On(() => sheet.Columns.Contains("Price") && sheet.Rows.Count == 6));
        }

        [Fact]
        public void SupplierPortalStopsAtSignInWithAWrongPassword()
        {
            var d = app.Open<D04Portal>(Api.DemoPortal);
            var v = app.On(() => d.Views[0]);
            // Runs one D4Step script call on the first view with a {step, value} object and waits
            // for its result dictionary.
            Func<string, string, IDictionary<string, object>> step = (s, value) => Wait(() => v.Run(Api.D4Step, Json.Obj("step", s, "value", value)));
            Assert.True(Json.B(step("signin.user", "harborpoint"), "ok"));
            Assert.True(Json.B(step("signin.password", "wrong"), "ok"));
            var r = step("signin.submit", "");
            Assert.False(Json.B(r, "ok"));
            // A wrong password gives ok=false with an error containing "Sign-in failed".
            Assert.Contains("Sign-in failed", Json.S(r, "error"));
            // After the failed sign-in a later order step is refused as well.
            Assert.False(Json.B(step("order.po", "PO-1"), "ok"));
        }

        [Fact]
        public void NavigationPolicyBlocksAnOutsideLinkCountsTheTrackerAndOpensAPopupTab()
        {
            var d = app.Open<D05Policy>(Api.DemoPolicy);
            Assert.True(app.Until(() => d.TestState.StartsWith("Blocked by company policy: https://news.example/industry")), d.TestState);
            // In Access the line adds the engine's BlockedRequestCount in parentheses; the Excel
            // check below expects it to end at the tracker count without that part.
            Assert.True(app.Until(() => d.TestState.EndsWith("Tracker requests blocked: 1   (BlockedRequestCount 2)")), d.TestState);
            app.InLens(Lens.Excel, () => Assert.EndsWith("Tracker requests blocked: 1", app.On(() => d.TestState)));
            // The pop-up is a separate D05Policy found anywhere under the main form by its title.
            Assert.True(app.Until(() => App.Find<D05Policy>(app.Form).Any(p => p.Title == "Pop-up: returns")));
        }

        [Fact]
        public void InvoiceSavePdfWritesTheInvoiceAndTheListShowsIt()
        {
            var d = app.Open<D06Invoice>(Api.DemoInvoice);
            // The saved invoice belongs to the order with the highest id, so both the file name
            // and the invoice number use that id.
            int id = DemoBase.Data.Orders.Max(o => o.Id);
            Wait(() => d.SavePdf());
            Assert.StartsWith("invoice-" + id + ".pdf", app.On(() => d.TestState));
            // Reads the file as text from the output subfolder of the folder the engine reports
            // for InfoOutputFolder; only the header and the invoice number are checked.
            string pdf = File.ReadAllText(Path.Combine(Native.Info(Api.InfoOutputFolder), "output", "invoice-" + id + ".pdf"));
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("INV-26-" + id, pdf);
            // another order picked while the batch waits: its first save fails, and none is counted
            var batch = app.On(() => { var t = d.Batch(); App.Find<ListBox>(d).First(l => l.Items.Count == 30).SelectedIndex = 5; return t; });
            Assert.True(batch.Wait(30000));
            Assert.True(app.On(() => App.Find<Label>(d).Any(l => l.Text == "Batch finished: 0 PDFs written.")));
        }

        [Fact]
        public void AttachmentsShowsTheChosenFile()
        {
            var d = app.Open<D07Attachments>(Api.DemoAttachments);
            app.On(() => App.Find<ListBox>(d).Single().SelectedIndex = 1);
            // Index 1 of the only list box must be the PNG product photo.
            Assert.True(app.Until(() => d.TestState == "Showing: Product photo  (PNG)"), d.TestState);
        }

        [Fact]
        public void DownloadsFilesTheCsvAndImportsItIntoTheTable()
        {
            var d = app.Open<D08Downloads>(Api.DemoDownloads);
            // The download finishes with no action from the test; TestState names the file and its
            // state.
            Assert.True(app.Until(() => d.TestState == "price-list.csv Completed"), d.TestState);
            app.Click(d, "Import selected CSV");
            // The imported table is told apart from the demo's other grids by being docked to
            // fill.
            var imported = app.On(() => App.Find<SheetGrid>(d).Single(g => g.Dock == DockStyle.Fill));
            Assert.Equal(8, app.On(() => imported.Rows.Count));
            Assert.Equal("SKU-100", app.On(() => imported.Rows[0].Cells["SKU"].Value));
        }

        [Fact]
        public void ProfilesKeepTheirSessionOnReloadAndTheGuestForgetsWhenReopened()
        {
            var d = app.Open<D09Profiles>(Api.DemoProfiles);
            app.Click(d, "Sign in Sales as Sam");
            Assert.True(app.Until(() => d.TestState.StartsWith("Sales: cookies: session=sess_sam-sales")), d.TestState);
            Assert.True(app.Until(() => d.TestState.Contains("Guest (InPrivate-like): cookies: session=sess_gus-guest")), d.TestState);
            // Counts GetCookies crossings before the reload, so the wait below can require at
            // least three new ones, one per profile.
            int reads = app.Strip.Count(c => c.Name == "GetCookies");
            app.Click(d, "Reload all three");
            Assert.True(app.Until(() => app.Form.Strip.Items.Count(c => c.Name == "GetCookies") >= reads + 3));
            Assert.StartsWith("Sales: cookies: session=sess_sam-sales", app.On(() => d.TestState));
            app.Click(d, "Close and reopen Guest");
            // Reopening recreates the guest's view, so the wait also requires every view to be
            // page-ready before the guest's cookie line must read "(none)".
            Assert.True(app.Until(() => d.Views.All(v => v.PageReady) && d.TestState.EndsWith("Guest (InPrivate-like): cookies: (none)")), d.TestState);
        }

        [Fact]
        public void LocalWebAppRevealListsItsFourFiles()
        {
            var d = app.Open<D10LocalApp>(Api.DemoLocalApp);
            app.On(() => d.Reveal());
            // Reveal returns at once and the listing fills in later, hence the polling.
            Assert.True(app.Until(() => d.TestState == "4 files"), d.TestState);
            var names = app.On(() => App.Find<ListView>(d).Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
            // Order matters, since Assert.Equal compares the arrays element by element.
            Assert.Equal(new[] { "index.html", "app.css", "app.js", "data.json" }, names);
            Assert.True(app.On(() => App.Find<TextBox>(d).Any(t => t.Text.StartsWith("<!doctype html>"))));
        }

        [Fact]
        public void WebToSheetImportsRepricesAndTotalsTheCart()
        {
            var d = app.Open<D11WebToSheet>(Api.DemoCatalogue);
            Wait(() => d.Import());
            Assert.StartsWith("9 rows", app.On(() => d.TestState));
            var sheet = app.On(() => App.Find<SheetGrid>(d).Single());
            app.On(() =>
            {
                // The static Equals compares the boxed cell value with the string and returns
                // false instead of throwing when a cell holds null.
                var row = sheet.Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells["SKU"].Value, "SKU-101"));
                row.Cells["Price"].Value = 10.5;
                sheet.CurrentCell = row.Cells["Price"];
            });
            // The new price must reach the page as a priceChanged event.
            Assert.True(Crossed("FireJsEvent", "priceChanged  SKU-101 = 10.5"));
            Wait(() => d.AddToCart());
            Assert.EndsWith("  21.00", app.On(() => d.TestState));
            // After the Excel rebuild the sheet must still hold the edited 10.5.
            app.InLens(Lens.Excel, () => Assert.Equal(10.5, app.On(() => App.Find<SheetGrid>(d).Single().Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells["SKU"].Value, "SKU-101")).Cells["Price"].Value)));
        }
    }
}
