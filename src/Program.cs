/*
 * Reads command-line switches, removes temp folders left by processes that have ended, loads the
 * native engine into a folder named for this process, then shows either the runtime-missing screen
 * or the main form. Exit codes: 0 after a runtime-missing preview, 1 if the engine fails to load,
 * 2 if no WebView2 runtime version is reported, otherwise SelfTest.ExitCode once the form closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using LiteView2Showcase.Data;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;

namespace LiteView2Showcase
{
    static class Program
    {
        public static string SelfTestOut;          // --selftest <path> runs the proof and exits
        public static System.Drawing.Size WindowSize; // --window WxH (screenshots)

        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            int s = Array.IndexOf(args, "--selftest");
            if (s >= 0 && s + 1 < args.Length) SelfTestOut = args[s + 1];
            int wi = Array.IndexOf(args, "--window");
            if (wi >= 0 && wi + 1 < args.Length)
            {
                var p = args[wi + 1].Split('x');
                // "1280x800" is accepted; values below the form's 1000x620 minimum or malformed
                // text leave WindowSize empty, so the default size is used.
                if (p.Length == 2 && int.TryParse(p[0], out int ww) && int.TryParse(p[1], out int hh)
                    && ww >= 1000 && hh >= 620)
                    WindowSize = new System.Drawing.Size(ww, hh);
            }

            // Preview the install-the-runtime screen without deleting any runtime.
            int prv = Array.IndexOf(args, "--preview-runtime-missing");
            if (prv >= 0 && prv + 1 < args.Length)
            {
                RuntimeMissingForm.Preview(args[prv + 1]);
                return 0;
            }

            string tempRoot = Path.Combine(Path.GetTempPath(), "LiteView2Showcase");
            CleanStale(tempRoot);
            try
            {
                // The folder name ends in this process id so that a later start's CleanStale can
                // tell whether its owner is still running.
                Native.Load(Path.Combine(tempRoot, "app-" + Process.GetCurrentProcess().Id));
            }
            catch (Exception ex)
            {
                MessageBox.Show("The LiteView2 Showcase could not start its engine.\n\n" + ex.Message,
                    "LiteView2 Showcase", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }

            if (string.IsNullOrEmpty(Native.Info(Api.InfoRuntimeVersion)))
            {
                Application.Run(new RuntimeMissingForm());
                return 2;
            }

            DemoBase.Data = new HarborPoint();
            var form = new MainForm();
            if (SelfTestOut != null)
                form.Shown += (s2, e2) => new SelfTest(form, SelfTestOut).Start();
            Application.Run(form);
            // A locked or protected folder is left in place; TryDelete ignores IO and access
            // errors.
            TryDelete(Path.Combine(tempRoot, "run-" + Process.GetCurrentProcess().Id));
            return SelfTest.ExitCode;
        }

        static void CleanStale(string root)
        {
            if (!Directory.Exists(root)) return;
            foreach (string dir in Directory.GetDirectories(root))
            {
                string name = Path.GetFileName(dir);
                int dash = name.IndexOf('-');
                // Folders named like "app-4120" are checked against process 4120; names with no
                // dash or no number after the first dash are left alone.
                if (dash < 0 || !int.TryParse(name.Substring(dash + 1), out int pid)) continue;
                bool alive;
                try { alive = !Process.GetProcessById(pid).HasExited; }
                catch (ArgumentException) { alive = false; }
                catch (InvalidOperationException) { alive = false; }
                catch (System.ComponentModel.Win32Exception) { alive = true; }
                if (!alive) TryDelete(dir);
            }
        }

        static void TryDelete(string dir)
        {
            try { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
