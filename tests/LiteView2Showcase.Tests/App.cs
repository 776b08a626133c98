using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;
using Xunit;

namespace LiteView2Showcase.Tests
{
    // The program as Program.Main joins it (engine loaded, data set, main window shown), on a UI thread of
    // its own; the tests hand their steps to that thread and wait for what the window shows.
    public sealed class App : IDisposable
    {
        private MainForm form;

        public App()
        {
            Environment.SetEnvironmentVariable("LV2_PAGE_CLICKS", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clicks.txt"));
            var shown = new ManualResetEventSlim();
            Exception failed = null;
            // WinForms needs an STA thread. As a background thread, it cannot keep the test
            // process alive if the window never closes.
            var ui = new Thread(() =>
            {
                try { Start(shown); }
                catch (Exception ex) { failed = ex; shown.Set(); }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(30000), "the main window did not open");
            Assert.Null(failed);
        }

        private void Start(ManualResetEventSlim shown)
        {
            Native.Load(Path.Combine(Path.GetTempPath(), "LiteView2Showcase", "app-" + Process.GetCurrentProcess().Id));
            DemoBase.Data = new HarborPoint();
            form = new MainForm();
            form.Shown += (s, e) => shown.Set();
            Application.Run(form);
        }

        /// <summary>
        /// Invoke runs f on the UI thread, blocks until it returns, and rethrows its exceptions on
        /// the calling thread.
        /// </summary>
        public T On<T>(Func<T> f) { return (T)form.Invoke(f); }
        public void On(Action a) { form.Invoke(a); }

        /// <summary>
        /// Polls every 100 ms, 20 s by default. done is evaluated on the UI thread.
        /// </summary>
        public bool Until(Func<bool> done, int ms = 20000)
        {
            for (var w = Stopwatch.StartNew(); w.ElapsedMilliseconds < ms; Thread.Sleep(100))
                if (On(done)) return true;
            return false;
        }

        // Opens a demo the way the navigation pane does and waits until its pages are ready.
        internal T Open<T>(int id) where T : DemoBase
        {
            var d = On(() => form.OpenDemo(id));
            // All is true for an empty list, so Count > 0 is needed to wait for the pages to exist
            // at all.
            Assert.True(Until(() => d.Views.Count > 0 && d.Views.All(v => v.PageReady)), "demo " + id + " never got ready");
            return (T)d;
        }

        internal MainForm Form { get { return form; } }

        // Runs a check in another host lens and switches back to Access, whether the check passes or not.
        internal void InLens(Lens lens, Action check)
        {
            try
            {
                On(() => form.SetLens(lens));
                check();
            }
            finally { On(() => form.SetLens(Lens.Access)); }
        }

        /// <summary>
        /// Copied on the UI thread so the caller never enumerates the live list.
        /// </summary>
        internal IEnumerable<Crossing> Strip { get { return On(() => form.Strip.Items.ToList()); } }

        internal static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            // Lazy, depth-first walk of the control tree. It must be enumerated on the UI thread.
            foreach (Control c in root.Controls)
            {
                if (c is T t) yield return t;
                foreach (var x in Find<T>(c)) yield return x;
            }
        }

        internal void Click(Control root, string text)
        {
            // Throws when no button's text matches exactly.
            On(() => Find<Button>(root).First(b => b.Text == text).PerformClick());
        }

        public void Dispose()
        {
            if (form != null) On(() => form.Close());
        }
    }

    /// <summary>
    /// Every class in this collection shares one App and one window. They do not run in parallel,
    /// and the lens and open demos carry over between tests.
    /// </summary>
    [CollectionDefinition("app")]
    public sealed class AppCollection : ICollectionFixture<App> { }
}
