/*
 * Checks whole-program behaviour. Two tests launch the built assembly as a separate process under
 * mono with command-line switches, then inspect its exit code and the file it writes; one checks
 * static catalogue data; the rest drive the shared App window through app.On. Those reach into the
 * code-behind pane, the ribbon and the events strip, and one reads the Ribbon's private tabs field
 * by reflection. Lens switches go through InLens so the window returns to Access.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LiteView2Showcase.Demos;
using LiteView2Showcase.Engine;
using LiteView2Showcase.UI;
using Xunit;

namespace LiteView2Showcase.Tests
{
    [Collection("app")]
    public sealed class ProgramTests
    {
        private readonly App app;
        public ProgramTests(App app) { this.app = app; }

        /// <summary>
        /// Starts MainForm's assembly under mono with the exe path quoted and the given arguments;
        /// returns the exit code, or -1 after killing a process still running after ms
        /// milliseconds.
        /// </summary>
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
            // GetTempFileName creates an empty temp file whose path is passed to the program as
            // the proof target.
            string proof = Path.GetTempFileName();
            Assert.Equal(0, RunProgram("--selftest \"" + proof + "\"", 240000));
            var lines = File.ReadAllLines(proof);
            Assert.Matches(@"^\d+ passed, 0 failed$", lines.Last());
            // There must be more than 40 lines in all, and every line but the final summary must
            // begin with "PASS ".
            Assert.True(lines.Length > 40 && lines.Take(lines.Length - 1).All(l => l.StartsWith("PASS ")));
        }

        [Fact]
        public void PreviewRuntimeMissingRendersTheHaltScreenIntoAPng()
        {
            string png = Path.Combine(Path.GetTempPath(), "halt-" + Guid.NewGuid() + ".png");
            Assert.Equal(0, RunProgram("--preview-runtime-missing \"" + png + "\"", 60000));
            using (var bmp = new Bitmap(png))
            {
                // Samples every fourth pixel across the whole image; e.g. a 400×300 PNG gives
                // 100×75 = 7500 samples, and more than three distinct colours counts as not blank.
                var colours = Enumerable.Range(0, bmp.Height / 4).SelectMany(y => Enumerable.Range(0, bmp.Width / 4).Select(x => bmp.GetPixel(x * 4, y * 4).ToArgb())).Distinct().Count();
                Assert.True(colours > 3, "the PNG is blank");
            }
        }

        [Fact]
        public void EveryDemoHasItsSnippetInEveryLens()
        {
            // Pairs each catalogue entry with every value of the Lens enum, so a new lens or demo
            // needs a snippet for each pair.
            foreach (var c in MainForm.Catalogue)
                foreach (Lens l in Enum.GetValues(typeof(Lens)))
                    Assert.False(string.IsNullOrWhiteSpace(Snippets.Get(c.id, l)), c.title + " / " + l);
        }

        [Fact]
        public void ShowVbaColoursCommentsButNotAQuoteInsideAString()
        {
            app.Open<D01Customer360>(Api.DemoCustomer360);
            try
            {
                var colours = app.On(() =>
                {
                    app.Form.Behind.ShowVba(true);
                    var code = App.Find<RichTextBox>(app.Form.Behind).Single();
                    // Selects the first character of the first match of s and reads the colour
                    // applied to it.
                    Func<string, Color> at = s => { code.Select(code.Text.IndexOf(s), 1); return code.SelectionColor; };
                    // The first probe starts a comment line; the second starts on an apostrophe
                    // inside a string literal, which must keep the plain text colour rather than
                    // the comment green.
                    return new[] { at("' Customer 360"), at("& Payload(\"country\") & \"'\": PushOrders") };
                });
                Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), colours[0].ToArgb());
                Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), colours[1].ToArgb());
            }
            finally { app.On(() => app.Form.Behind.ShowVba(false)); }
        }

        [Fact]
        public void EventsPaneOnTheRibbonExpandsTheStripIntoTheLog()
        {
            var ribbon = app.On(() => App.Find<Ribbon>(app.Form).Single());
            // tabs is private, so it is read by reflection; renaming the field makes GetField
            // return null and the test throw.
            var tabs = (List<RibbonTab>)typeof(Ribbon).GetField("tabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ribbon);
            // The button text holds a newline, giving its two-line label.
            var events = tabs.SelectMany(t => t.Groups).SelectMany(g => g.Buttons).Single(b => b.Text == "Events\nPane");
            app.On(() => events.Click());
            // Expanded means the strip's single ListView is visible and the strip is taller than
            // 100 pixels.
            Assert.True(app.On(() => App.Find<ListView>(app.Form.Strip).Single().Visible && app.Form.Strip.Height > 100));
        }

        [Fact]
        public void HostLensRebuildsTheOpenDemosFormInThatLook()
        {
            var d = app.Open<D01Customer360>(Api.DemoCustomer360);
            Assert.True(app.Until(() => d.TestState.Contains("drill=France")));   // the page's click has come
            // List index 2 is expected to show in the Excel grid as row index 3, one past the list
            // position.
            app.On(() => d.SelectCustomerAt(2));
            string selected = app.On(() => d.TestState);
            app.InLens(Lens.Excel, () =>
            {
                Assert.True(app.On(() => App.Find<SheetGrid>(d).Single().CurrentRow.Index == 3 && !App.Find<ListBox>(d).Any()));
                // Switches straight from Excel to VB6 inside the block; InLens still restores
                // Access afterwards.
                app.On(() => app.Form.SetLens(Lens.VB6));
                Assert.True(app.On(() => App.Find<RecordNav>(d).Any() && App.Find<ListBox>(d).Any()));
                Assert.Equal(selected, app.On(() => d.TestState));
            });
            // Back in Access, neither the VB6 record navigator nor the Excel grid remains on the
            // form.
            Assert.True(app.On(() => !App.Find<RecordNav>(d).Any() && !App.Find<SheetGrid>(d).Any()));
        }
    }
}
