/*
 * Base control for each demo page: a split view whose left pane holds a host window built by the
 * subclass and whose right pane holds the subclass's surfaces. Subclasses call InitLayout, which
 * docks the surfaces, arms a one-time splitter placement and runs the first RebuildHost; theme
 * changes run RebuildHost again, which disposes the old host controls, calls BuildHost and then
 * AfterHostBuilt. Views finds the engine controls anywhere in the control tree. Static events pass
 * status text and popup routes to the main window, and the Wait helpers turn one engine event into
 * an awaitable task with a timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase.Demos
{
    internal abstract class DemoBase : UserControl
    {
        /// <summary>
        /// Shared by all demos through a static field, so every demo reads and changes the same
        /// data set.
        /// </summary>
        public static HarborPoint Data;

        /// <summary>The pane the demo docks into the host window.</summary>
        protected HostPanel Host;

        /// <summary>The engines on screen, ordered by control name.</summary>
        public List<EngineView> Views
        {
            get
            {
                // Walks the whole control tree with an explicit stack, so engines nested at any
                // depth are found, including ones inside the host.
                List<EngineView> r = new List<EngineView>();
                Stack<Control> stack = new Stack<Control>();
                stack.Push(this);
                while (stack.Count > 0)
                {
                    Control c = stack.Pop();
                    if (c is EngineView v) r.Add(v);
                    foreach (Control child in c.Controls) stack.Push(child);
                }
                // The stack walk gives no useful order, so results are sorted ordinally by
                // ControlName to make indexes into the list predictable.
                r.Sort(delegate(EngineView a, EngineView b)
                {
                    return string.CompareOrdinal(a.ControlName, b.ControlName);
                });
                return r;
            }
        }

        public abstract int Id { get; }
        public abstract string Title { get; }
        public abstract string What { get; }

        /// <summary>Extra words under What.</summary>
        public virtual string Note { get { return null; } }

        /// <summary>Extra tools for this demo, shown as the last section of the Tools tab.</summary>
        public virtual RibbonTab Tools { get { return null; } }

        /// <summary>Text the run renders in the Address box: the state this demo is actually showing.</summary>
        public virtual string TestState { get { return ""; } }

        /// <summary>Every ProductEvent/WebMessage name this demo handles, for the Snippets UI.</summary>
        public abstract string[] EventProcs { get; }

        /// <summary>Builds the host window for the active look into Host.</summary>
        protected abstract void BuildHost();

        /// <summary>
        /// Host controls live inside this panel so RebuildHost can swap them without touching the
        /// splitter or the surfaces.
        /// </summary>
        protected readonly Panel HostArea = new Panel { Dock = DockStyle.Fill };
        /// <summary>
        /// Panel1 holds the host and stays fixed in width when the window is resized, while Panel2
        /// takes the rest.
        /// </summary>
        protected readonly SplitContainer Split = new SplitContainer
        {
            Dock = DockStyle.Fill,
            SplitterWidth = 6,
            FixedPanel = FixedPanel.Panel1,
        };

        protected DemoBase()
        {
            BackColor = Theme.Window;
            Padding = new Padding(8);
            Split.BackColor = Theme.Window;
            Split.Panel1.Controls.Add(HostArea);
            Controls.Add(Split);
            // Every theme change rebuilds the host; the handler is removed again in Dispose.
            Theme.Changed += OnLens;
        }

        protected void InitLayout(int hostWidth, Control surfaces)
        {
            Split.Panel2.Controls.Add(surfaces);
            surfaces.Dock = DockStyle.Fill;

            EventHandler place = null;
            place = delegate(object s, EventArgs e)
            {
                // Waits until the split is at least 760 pixels wide, so that both the 260 minimum
                // and the 480 pixels left for the surfaces fit.
                if (Split.Width < 760) return;
                Split.SizeChanged -= place;
                // The handler has removed itself, so this runs once. Example: width 1000 and
                // hostWidth 700 give min(700, 520) = 520.
                Split.SplitterDistance = Math.Max(260, Math.Min(hostWidth, Split.Width - 480));
            };
            Split.SizeChanged += place;
            // BuildHost runs from here for the first time, so anything it reads must be set before
            // InitLayout is called.
            RebuildHost();
        }

        protected static void PlaceSplitter(SplitContainer s, double fraction)
        {
            EventHandler place = null;
            place = delegate(object o, EventArgs e)
            {
                // Placement also runs once; below 400 pixels it waits for a later resize.
                if (s.Width < 400) return;
                s.SizeChanged -= place;
                // Example: width 1200 and fraction 0.35 give a splitter at 420.
                s.SplitterDistance = (int)(s.Width * fraction);
            };
            s.SizeChanged += place;
        }

        private void OnLens()
        {
            if (IsDisposed) return;
            RebuildHost();
        }

        private void RebuildHost()
        {
            SuspendLayout();
            List<Control> old = new List<Control>();
            // The children are copied first because disposing a control removes it from the
            // collection being enumerated.
            foreach (Control c in HostArea.Controls) old.Add(c);
            HostArea.Controls.Clear();
            foreach (Control c in old) c.Dispose();
            // BuildHost is expected to set Host; when it stays null the host area is left empty.
            BuildHost();
            if (Host != null)
            {
                Host.Dock = DockStyle.Fill;
                HostArea.Controls.Add(Host);
            }
            ResumeLayout(true);
            // Called after layout resumes, so overrides see the new host controls in place.
            AfterHostBuilt();
        }

        /// <summary>Runs after the Host GUI or grids exist.</summary>
        protected virtual void AfterHostBuilt() { }

        protected EngineView NewEngine(int demo, string controlName = "LiteView2Ctrl1", int profile = Api.ProfileDefault)
        {
            EngineView v = new EngineView(demo, profile, controlName);
            // Engine failures go to the shared status line with a fixed prefix.
            v.Failed += delegate(EngineView s, string msg) { Status("LiteView2 surface: " + msg); };
            return v;
        }

        #region Shared events

        public static event Action<DemoBase, string> StatusText;
        /// <summary>
        /// The demo passes itself as the sender so the listener can tell which demo spoke.
        /// </summary>
        protected void Status(string text) { if (StatusText != null) StatusText(this, text); }

        /// <summary>A graph node or other host route that opens a demo's popup.</summary>
        public static event Action<string> OpenPopupRoute;

        /// <summary>
        /// Does nothing when no listener is attached.
        /// </summary>
        protected static void RaisePopup(string route) { if (OpenPopupRoute != null) OpenPopupRoute(route); }

        /// <summary>Resolves when the engine posts the named product event, or with null after ms.</summary>
        protected static Task<IDictionary<string, object>> WaitProduct(EngineView v, string name, int ms)
        {
            // Completion is either the first matching event or the timer tick; TrySetResult means
            // that whichever comes second does not throw. The Windows Forms timer needs an
            // interval of at least 1 ms and ticks through the message loop.
            var tcs = new TaskCompletionSource<IDictionary<string, object>>();
            Action<EngineView, string, IDictionary<string, object>> h = null;
            Timer t = new Timer { Interval = ms };
            h = delegate(EngineView s, string e, IDictionary<string, object> p)
            {
                // Events with other names are ignored; the first match detaches the handler and
                // disposes the timer so later events have no effect.
                if (e == name) { v.ProductEvent -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(p); }
            };
            v.ProductEvent += h;
            t.Tick += delegate(object s, EventArgs e)
            {
                // On timeout the task resolves with null rather than failing, so callers must test
                // the result for null.
                v.ProductEvent -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(null);
            };
            t.Start();
            return tcs.Task;
        }

        #endregion

        #region Helpers

        /// <summary>Resolves when the engine posts the named event, or with null after ms.</summary>
        protected static Task<IDictionary<string, object>> WaitWeb(EngineView v, string evt, int ms = 15000)
        {
            TaskCompletionSource<IDictionary<string, object>> tcs = new TaskCompletionSource<IDictionary<string, object>>();
            Action<EngineView, string, IDictionary<string, object>> h = null;
            Timer t = new Timer { Interval = ms };
            h = delegate(EngineView s, string e, IDictionary<string, object> p)
            {
                // Same pattern as WaitProduct, but it listens to WebMessage, and the timeout
                // defaults to 15 seconds.
                if (e == evt) { v.WebMessage -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(p); }
            };
            v.WebMessage += h;
            t.Tick += delegate(object s, EventArgs e)
            {
                v.WebMessage -= h; t.Stop(); t.Dispose(); tcs.TrySetResult(null);
            };
            t.Start();
            return tcs.Task;
        }

        /// <summary>Awaitable delay.</summary>
        protected static Task Delay(int ms)
        {
            return Task.Delay(ms);
        }

        /// <summary>Reads {ok} from an engine reply.</summary>
        protected static bool Ok(IDictionary<string, object> r)
        {
            // A null reply, for example after a Wait timeout, reads as false.
            return Json.B(r, "ok");
        }

        #endregion

        /// <summary>The example source of this demo for the given look.</summary>
        public string Snippet(Lens lens)
        {
            return Snippets.Get(Id, lens);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching here stops later theme changes from reaching this control once it has been
            // disposed.
            Theme.Changed -= OnLens;
            base.Dispose(disposing);
        }
    }
}
