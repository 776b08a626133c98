/*
 * Frames an EngineView with a one-line tag above it whose text and colours follow Theme.Lens.
 * Restyle runs once in the constructor and again on every Theme.Changed, and Dispose unsubscribes
 * it.
 */
using System.Windows.Forms;

using LiteView2Showcase.Engine;

namespace LiteView2Showcase.UI
{
    /// <summary>A demo surface framed like a form's client area, with a tag line above it.
    /// The tag reflects the active form lens.</summary>
    internal sealed class SurfaceFrame : Panel
    {
        public readonly EngineView View;
        private readonly string controlName, purpose;
        private readonly Label tag = new Label();

        public SurfaceFrame(EngineView view, string purpose = null)
        {
            // The control name is read once here, so the tag does not follow later changes to
            // view.ControlName.
            View = view; controlName = view.ControlName; this.purpose = purpose;
            // The one-pixel padding lets the frame's BackColor show as a border around the tag and
            // the view.
            Padding = new Padding(1);
            tag.Dock = DockStyle.Top; tag.Height = 24; tag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            tag.Padding = new Padding(8, 0, 0, 0); tag.Font = Theme.Small; tag.AutoEllipsis = true;
            view.Dock = DockStyle.Fill;
            // view is added first, so tag docks at the top before view fills the rest.
            Controls.Add(view); Controls.Add(tag);
            Theme.Changed += Restyle;
            Restyle();
        }

        private void Restyle()
        {
            // A null purpose falls back to a fixed default sentence.
            string n = controlName + " — " + (purpose ?? "this is where LiteView2 sits in your VBA form");
            switch (Theme.Lens)
            {
                case Lens.Excel:
                    tag.Text = "UserForm1  ·  " + n;
                    tag.BackColor = System.Drawing.Color.FromArgb(242, 242, 242);
                    tag.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
                    BackColor = System.Drawing.Color.FromArgb(170, 170, 170);
                    break;
                case Lens.VB6:
                    tag.Text = "Form1  ·  " + n;
                    tag.BackColor = System.Drawing.Color.FromArgb(10, 36, 106);
                    tag.ForeColor = System.Drawing.Color.White;
                    BackColor = System.Drawing.Color.FromArgb(128, 128, 128);
                    break;
                default:
                    tag.Text = n;
                    tag.BackColor = Theme.AccentSoft;
                    tag.ForeColor = Theme.Accent;
                    BackColor = Theme.Accent;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handler stops Theme.Changed from restyling a disposed frame and from
            // keeping a reference to it.
            Theme.Changed -= Restyle;
            base.Dispose(disposing);
        }
    }
}
