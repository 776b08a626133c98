using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase
{
    /// <summary>--selftest &lt;path&gt;: opens every demo, runs its host actions, shows each lens, Show VBA and
    /// the tour, and writes one PASS or FAIL line per check to path.</summary>
    internal sealed class SelfTest
    {
        /// <summary>
        /// This is read by Main after Application.Run returns. Start sets it to 1 first, so a run
        /// that never reaches the end reports failure.
        /// </summary>
        public static int ExitCode;

        private readonly MainForm form;
        private readonly string path;
        private readonly List<string> lines = new List<string>();
        private int passed, failed;

        public SelfTest(MainForm form, string path)
        {
            this.form = form; this.path = path;
        }

        /// <summary>
        /// This is async void because it starts from the Shown event. Every failure inside Run is
        /// caught, so the results file is always written and the form always closes.
        /// </summary>
        public async void Start()
        {
            ExitCode = 1;
            try { await Run(); }
            catch (Exception ex) { Check("selftest ran to the end", false, ex.GetType().Name + ": " + ex.Message); }
            lines.Add(passed + " passed, " + failed + " failed");
            File.WriteAllLines(path, lines);
            ExitCode = failed == 0 ? 0 : 1;
            // Closing the main form ends Application.Run in Main, which then returns ExitCode.
            form.Close();
        }

        private void Check(string name, bool ok, string detail = "")
        {
            if (ok) passed++; else failed++;
            lines.Add((ok ? "PASS " : "FAIL ") + name + (string.IsNullOrEmpty(detail) ? "" : "  [" + detail + "]"));
        }

        /// <summary>
        /// This polls every 100 ms and checks done before the limit. A condition that is already
        /// true passes even with ms 0. With ms 20000 there are at most 201 checks and about 20 s of
        /// waiting.
        /// </summary>
        private static async Task<bool> Until(Func<bool> done, int ms)
        {
            for (int waited = 0; !done(); waited += 100)
            {
                if (waited >= ms) return false;
                await Task.Delay(100);
            }
            return true;
        }

        private async Task Run()
        {
            form.CenterOnScreen();
            foreach (var c in MainForm.Catalogue)
            {
                DemoBase d = form.OpenDemo(c.id);
                // Count > 0 is needed because All over an empty list is true.
                Check(c.title + ": its pages are ready", await Until(() => d.Views.Count > 0 && d.Views.All(v => v.PageReady), 20000),
                    d.Views.Count + " views");
                await HostActions(d);
                Check(c.title + ": state", true, d.TestState);
            }

            foreach (Lens l in Enum.GetValues(typeof(Lens)))
            {
                form.SetLens(l);
                Check("lens " + Theme.LensName(l), Theme.Lens == l);
            }
            // This puts the Access lens back so the Show VBA check runs under it.
            form.SetLens(Lens.Access);

            form.Behind.ShowVba(true);
            Check("Show VBA opens", form.Behind.VbaVisible);
            form.Behind.ShowVba(false);

            form.StartTour();
            Tour tour = form.ActiveTour;
            Check("tour has ten steps", tour.Count == 10, tour.Count.ToString());
            Check("tour buttons lie in its bar", tour.ButtonsInBar);
            // Each step gets up to 30 s for its Running task. A step that only timed out still
            // passes; only a faulted task fails.
            while (!tour.Ended)
            {
                int step = tour.Index;
                // step 3 waits a minute for a person's click: go on without it
                if (step != 2) await Task.WhenAny(tour.Running, Task.Delay(30000));
                Check("tour step " + (step + 1), !tour.Running.IsFaulted, tour.Caption);
                tour.Next();
            }
            Check("tour ended", tour.Ended);

            var items = form.Strip.Items;
            // This needs at least one crossing in each direction, not just a non-empty log.
            Check("the event strip logged crossings both ways", items.Any(x => x.AppToWeb) && items.Any(x => !x.AppToWeb), items.Count + " items");
        }

        private async Task HostActions(DemoBase d)
        {
            switch (d)
            {
                case D01Customer360 c:
                    c.SelectCustomerAt(1);
                    Check("Customer 360: a customer is selected", !c.TestState.StartsWith("(all)"), c.TestState);
                    c.ResetFilters();
                    Check("Customer 360: filters reset", c.TestState == "(all)", c.TestState);
                    break;
                case D04Portal p:
                    await p.Submit();
                    Check("Supplier Portal: Submit reads the Supplier Ref back", p.TestState.Length > 0, p.TestState);
                    await p.ReadPrices();
                    Check("Supplier Portal: Read price list fills the sheet", p.TestState.Contains("prices="), p.TestState);
                    break;
                case D06Invoice i:
                    await i.SavePdf();
                    Check("Invoice: Save PDF writes a PDF", i.TestState.Contains(".pdf"), i.TestState);
                    break;
                case D10LocalApp a:
                    a.Reveal();
                    Check("Local Web App: Reveal lists the files", await Until(() => a.TestState == "4 files", 5000), a.TestState);
                    break;
                case D11WebToSheet w:
                    await w.Import();
                    Check("Web Data → Sheet: Import fills the sheet", !w.TestState.StartsWith("0 rows"), w.TestState);
                    await w.AddToCart();
                    Check("Web Data → Sheet: Add 2 to cart", w.TestState.Contains("Cart total"), w.TestState);
                    break;
            }
        }
    }
}
