/*
 * Runs a scripted ten-step guided tour in a bar docked at the top of the main form. Each step
 * pairs a caption with an async action that opens a demo through the form, drives it and waits. Go
 * shows the caption, counter and button states, then starts the step. Back and Next call Go with
 * the neighbouring index. Stepping past the last step, or pressing End tour, disposes the tour and
 * removes the bar. A step keeps running after the viewer moves on, so some steps check disposed
 * and index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    // A caption bar: narration, Back/Next/End, step counter. It drives the demo panes through their own
    // operations and watches the event strip, so "here is the VBA-to-Web framing" narrates exactly what
    // happens and then lets the viewer click.
    internal sealed class Tour : IDisposable
    {
        private readonly MainForm form;
        private readonly DocTabs tabs;
        private readonly Panel bar = new Panel { Dock = DockStyle.Top, Height = 64 };
        private readonly Label text = new Label();
        private readonly Label count = new Label();
        private readonly Button next = new Button(), prev = new Button(), end = new Button();
        private readonly List<Step> steps = new List<Step>();
        /// <summary>
        /// Stays at -1 until Start shows the first step.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// The task of the current step. It starts out completed, so Running can be awaited before
        /// any step has run.
        /// </summary>
        private Task running = Task.CompletedTask;
        private bool disposed;

        public int Index { get { return index; } }
        public int Count { get { return steps.Count; } }
        public string Caption { get { return text.Text; } }
        /// <summary>
        /// True after any disposal, whether from End tour, Finish or an outside call to Dispose.
        /// </summary>
        public bool Ended { get { return disposed; } }
        public Task Running { get { return running; } }
        public void Next() { Go(index + 1); }
        public bool ButtonsInBar
        {
            get
            {
                // Visible alone is not enough: check that each button actually lies inside the bar.
                var barRect = new Rectangle(Point.Empty, bar.ClientSize);
                // Each button's client area is mapped to screen coordinates and back into the
                // bar's, and it must lie wholly inside the bar's client rectangle. A hidden button
                // fails the check.
                Func<Button, bool> inBar = b => b.Visible && barRect.Contains(bar.RectangleToClient(b.RectangleToScreen(b.ClientRectangle)));
                return (new Button[] { prev, next, end }).All(inBar);
            }
        }

        public Tour(MainForm f, DocTabs t)
        {
            form = f; tabs = t;
            bar.BackColor = Theme.AccentSoft;
            text.Dock = DockStyle.Fill; text.Font = new Font("Segoe UI", 10.5f); text.ForeColor = Theme.Text;
            text.Padding = new Padding(14, 8, 8, 0);
            count.Dock = DockStyle.Left; count.Width = 70; count.Font = Theme.UiBold; count.ForeColor = Theme.Accent;
            count.TextAlign = ContentAlignment.MiddleCenter;
            // Right-to-left flow puts the first-added button, End tour, at the right edge, with
            // Next and then Back to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 310, FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8, 16, 10, 0), WrapContents = false };
            foreach (var b in new[] { end, next, prev })
            {
                b.Height = 30; b.Width = 86; b.FlatStyle = FlatStyle.Flat; b.Font = Theme.UiBold;
                buttons.Controls.Add(b);
            }
            end.Text = "End tour";
            next.Text = "Next ▶"; prev.Text = "◀ Back";
            next.BackColor = Theme.Accent; next.ForeColor = Color.White;
            next.Click += delegate { Go(index + 1); };
            prev.Click += delegate { Go(index - 1); };
            end.Click += delegate { Dispose(); };
            // text is added first, so it is frontmost in z-order. count and the button panel
            // therefore dock first, and the Fill label takes the space left between them.
            bar.Controls.Add(text); bar.Controls.Add(buttons); bar.Controls.Add(count);
            BuildSteps();
        }

        private T Demo<T>(int id) where T : DemoBase
        {
            // as T yields null when the opened demo is of another type.
            return form.OpenDemo(id) as T;
        }

        private void BuildSteps()
        {
            // Each caption sentence is true at the moment it appears.

            // 1
            steps.Add(new Step { Caption = "This is an Access-style form. The right half is where the LiteView2 control sits on your form: the host pushes data in, the web page talks back.",
                Run = async delegate { form.SetLens(Lens.Access); Demo<D01Customer360>(Api.DemoCustomer360).ResetFilters(); await Task.Delay(10); } });

            // 2
            steps.Add(new Step { Caption = "The form selects three customers, one after another. Each time the dashboard redraws: App → Web  PushRecordset → renderOrders (watch the event strip).",
                Run = async delegate
                {
                    var d = Demo<D01Customer360>(Api.DemoCustomer360);
                    // Selects rows 0, 3 and 6, 1.6 s apart, and stops early if the tour ends.
                    for (int i = 0; i < 3 && !disposed; i++) { d.SelectCustomerAt(i * 3); await Task.Delay(1600); }
                } });

            // 3
            steps.Add(new Step { Caption = "Your turn: click a country bar in the web chart (Revenue by country). The form filters its list: Web → App  WebMessageReceived  event=drill.",
                Run = async delegate
                {
                    var d = Demo<D01Customer360>(Api.DemoCustomer360);
                    d.ResetFilters();
                    // Waits up to 60000 ms, one minute, for the page to post a drill message.
                    bool clicked = await Wait(d.Surface, "drill", 60000);
                    // The caption changes only if the tour is still running and the viewer is
                    // still on this step; index 2 is step 3.
                    if (clicked && !disposed && index == 2)
                        text.Text = "That was a real WebMessageReceived: the page asked, your VBA decided. First \"ah\": VBA and JavaScript talk both ways.";
                } });

            // 4
            steps.Add(new Step { Caption = "Show VBA: about a dozen lines - one PushRecordset and one WebMessageReceived handler. That is all it takes.",
                Run = async delegate { form.OpenDemo(Api.DemoCustomer360); form.Behind.ShowVba(true); await Task.Delay(10); } });

            // 5
            steps.Add(new Step { Caption = "Automate: the form fills the supplier's web portal from the purchase order, field by field, submits, and reads the confirmation number back into the form.",
                Run = async delegate
                {
                    form.Behind.ShowVba(false);
                    var d = Demo<D04Portal>(Api.DemoPortal);
                    // Gives the page 1.5 s on screen before the automated submit starts.
                    await Task.Delay(1500);
                    await d.Submit();
                } });

            // 6
            steps.Add(new Step { Caption = "Output: the invoice is HTML. Save PDF writes a real PDF, and a second LiteView2 on the same form shows it.",
                Run = async delegate
                {
                    var d = Demo<D06Invoice>(Api.DemoInvoice);
                    await Task.Delay(2500);
                    await d.SavePdf();
                } });

            // 7
            steps.Add(new Step { Caption = "Control: click \"Industry news (outside site)\" - the app blocks it with its own message. Click the pop-up link - it lands in a new host tab. Your application stays in charge.",
                Run = async delegate { form.OpenDemo(Api.DemoPolicy); await Task.Delay(10); } });

            // 8
            steps.Add(new Step { Caption = "The reveal: every page you saw is plain HTML, CSS and JavaScript shipped inside this application - no web server, no internet. In your app it is a web folder next to your database.",
                Run = async delegate { var d = Demo<D10LocalApp>(Api.DemoLocalApp); await Task.Delay(1500); d.Reveal(); } });

            // 9
            steps.Add(new Step { Caption = "Same engine, your host: the Customer 360 form again, now in the Excel VBA lens - a worksheet beside the same dashboard, and Show VBA writes to a Range.",
                Run = async delegate { form.SetLens(Lens.Excel); form.OpenDemo(Api.DemoCustomer360); form.Behind.ShowVba(true); await Task.Delay(10); } });

            // 10
            steps.Add(new Step { Caption = "Get the developer trial and put LiteView2 on your own Access, Excel or VB6 forms. The Show VBA code uses the real, public LiteView2 API. (Ribbon: Home ▸ Get the Developer Trial.)",
                Run = async delegate { form.Behind.ShowVba(false); await Task.Delay(10); } });
        }

        /// <summary>
        /// Completes with true on the first WebMessage named evt, or with false when the timer
        /// fires first. Whichever comes first unsubscribes the handler and disposes the timer, and
        /// TrySetResult makes a late second signal harmless. The Windows Forms timer ticks on the
        /// UI thread.
        /// </summary>
        private static Task<bool> Wait(EngineView v, string evt, int ms)
        {
            var tcs = new TaskCompletionSource<bool>();
            Action<EngineView, string, IDictionary<string, object>> h = null;
            var t = new Timer { Interval = ms };
            h = delegate(EngineView s, string e, IDictionary<string, object> p)
            {
                if (e == evt) { v.WebMessage -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(true); }
            };
            v.WebMessage += h;
            t.Tick += delegate { v.WebMessage -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(false); };
            t.Start();
            return tcs.Task;
        }

        public void Start()
        {
            // The bar joins the form and is brought to the front. The tab host and any Fill
            // control are then brought in front of it, because Windows Forms docks from back to
            // front, and a Fill control must come last to take only the space the bar leaves.
            form.Controls.Add(bar);
            bar.BringToFront();
            foreach (Control c in form.Controls) if (c is DocTabs || c.Dock == DockStyle.Fill) c.BringToFront();
            Go(0);
        }

        private async void Go(int i)
        {
            // Back from the first step asks for -1, which is ignored. Next past the last step ends
            // the tour, which is what the Finish label does.
            if (disposed || i < 0) return;
            if (i >= steps.Count) { Dispose(); return; }
            index = i;
            count.Text = (i + 1) + " / " + steps.Count;
            text.Text = steps[i].Caption;
            prev.Enabled = i > 0;
            next.Text = i == steps.Count - 1 ? "Finish" : "Next ▶";
            bar.BackColor = Theme.AccentSoft; count.ForeColor = Theme.Accent; next.BackColor = Theme.Accent;
            // Go does not wait for an earlier step, so a new step can start while the previous one
            // is still running. An ObjectDisposedException from a step ends it quietly; other
            // exceptions are not caught here.
            try { running = steps[i].Run(); await running; } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            // The bar is removed only while the form still exists, but it is disposed either way.
            if (!form.IsDisposed) form.Controls.Remove(bar);
            bar.Dispose();
        }

        private sealed class Step { public string Caption; public Func<Task> Run; }
    }
}
