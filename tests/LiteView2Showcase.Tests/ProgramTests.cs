using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LiteView2Showcase.Demos;
using LiteView2Showcase.UI;
using Xunit;

namespace LiteView2Showcase.Tests
{
    [Collection("app")]
    public sealed class ProgramTests
    {
        private readonly App app;
        public ProgramTests(App app) { this.app = app; }

        private static int RunProgram(string args, int ms)
        {
            var exe = typeof(MainForm).Assembly.Location;
            using (var p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false }))
            {
                if (!p.WaitForExit(ms)) { p.Kill(); return -1; }
                return p.ExitCode;
            }
        }

        [Fact]
        public void SelfTestRunsTheProofWritesItAndSetsTheExitCode()
        {
            string proof = Path.GetTempFileName();
            Assert.Equal(0, RunProgram("--selftest \"" + proof + "\"", 240000));
            var lines = File.ReadAllLines(proof);
            Assert.Matches(@"^\d+ passed, 0 failed$", lines.Last());
            Assert.True(lines.Length > 40 && lines.Take(lines.Length - 1).All(l => l.StartsWith("PASS ")));
        }

        [Fact]
        public void PreviewRuntimeMissingRendersTheHaltScreenIntoAPng()
        {
            string png = Path.Combine(Path.GetTempPath(), "halt-" + Guid.NewGuid() + ".png");
            Assert.Equal(0, RunProgram("--preview-runtime-missing \"" + png + "\"", 60000));
            using (var bmp = new Bitmap(png))
            {
                var colours = Enumerable.Range(0, bmp.Height / 4).SelectMany(y => Enumerable.Range(0, bmp.Width / 4).Select(x => bmp.GetPixel(x * 4, y * 4).ToArgb())).Distinct().Count();
                Assert.True(colours > 3, "the PNG is blank");
            }
        }

        [Fact]
        public void EveryDemoHasItsSnippetInEveryLens()
        {
            foreach (var c in MainForm.Catalogue)
                foreach (Lens l in Enum.GetValues(typeof(Lens)))
                    Assert.False(string.IsNullOrWhiteSpace(Snippets.Get(c.id, l)), c.title + " / " + l);
        }

        [Fact]
        public void HostLensRebuildsTheOpenDemosFormInThatLook()
        {
            var d = app.Open<D01Customer360>(1);
            try
            {
                app.On(() => app.Form.SetLens(Lens.Excel));
                Assert.True(app.On(() => App.Find<SheetGrid>(d).Any() && !App.Find<ListBox>(d).Any()));
                app.On(() => app.Form.SetLens(Lens.VB6));
                Assert.True(app.On(() => App.Find<RecordNav>(d).Any() && App.Find<ListBox>(d).Any()));
            }
            finally { app.On(() => app.Form.SetLens(Lens.Access)); }
            Assert.True(app.On(() => !App.Find<RecordNav>(d).Any() && !App.Find<SheetGrid>(d).Any()));
        }
    }
}
