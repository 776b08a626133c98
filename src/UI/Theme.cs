/*
 * Holds the showcase's shared colours and fonts in static members, with one static lens value
 * choosing the accent colours, the host background and the host font. Setting Lens to a new value
 * raises Changed, and from then on Accent, AccentSoft, HostBack and HostFont return that lens's
 * values, while the other colours and fonts stay fixed.
 */
using System;
using System.Drawing;

namespace LiteView2Showcase.UI
{
    /// <summary>Colours and fonts of the showcase; the accent and the host form follow the lens.</summary>
    internal static class Theme
    {
        /// <summary>
        /// Starts at Access, so until Lens is set the lens-dependent getters return their final
        /// fallback branch.
        /// </summary>
        private static Lens lens = Lens.Access;

        public static event Action Changed;

        public static Lens Lens
        {
            get { return lens; }
            // Assigning the current lens returns early without raising Changed; on a real change
            // the field is stored before the event fires, so handlers that read Accent or HostFont
            // already see the new lens.
            set { if (value == lens) return; lens = value; Changed?.Invoke(); }
        }

        public static string LensName(Lens l)
        {
            // Any value other than Excel or VB6 yields "Access", the same fallback the getters
            // below use.
            return l == Lens.Excel ? "Excel VBA" : l == Lens.VB6 ? "VB6" : "Access";
        }

        public static readonly Color Window = Color.FromArgb(243, 242, 241);
        public static readonly Color Text = Color.FromArgb(32, 31, 30);
        public static readonly Color Muted = Color.FromArgb(105, 103, 101);
        public static readonly Color Border = Color.FromArgb(210, 208, 206);
        public static readonly Color Hover = Color.FromArgb(230, 229, 228);
        public static readonly Color GridLine = Color.FromArgb(218, 218, 218);
        public static readonly Color AppToWeb = Color.FromArgb(0, 99, 177);
        public static readonly Color WebToApp = Color.FromArgb(16, 124, 16);

        // Access red, Excel green, VB6 navy.
        public static Color Accent
        {
            // Worked out on every read rather than stored, so it follows the current lens; any
            // lens other than Excel or VB6 falls through to the last colour.
            get { return lens == Lens.Excel ? Color.FromArgb(33, 115, 70) : lens == Lens.VB6 ? Color.FromArgb(10, 36, 106) : Color.FromArgb(164, 55, 58); }
        }
        public static Color AccentSoft
        {
            get { return lens == Lens.Excel ? Color.FromArgb(225, 240, 231) : lens == Lens.VB6 ? Color.FromArgb(222, 228, 243) : Color.FromArgb(246, 228, 229); }
        }
        public static Color HostBack
        {
            get { return lens == Lens.Excel ? Color.White : lens == Lens.VB6 ? Color.FromArgb(236, 233, 216) : Color.FromArgb(250, 250, 250); }
        }

        private static readonly Font AccessFont = new Font("Segoe UI", 9f);
        private static readonly Font ExcelFont = new Font("Calibri", 10.5f);
        private static readonly Font VB6Font = new Font("Microsoft Sans Serif", 8.25f);
        public static Font HostFont
        {
            // Hands back one of three Font instances built once when the class loads, so every
            // caller gets the same object for a given lens.
            get { return lens == Lens.Excel ? ExcelFont : lens == Lens.VB6 ? VB6Font : AccessFont; }
        }

        public static readonly Font Ui = new Font("Segoe UI", 9f);
        public static readonly Font UiBold = new Font("Segoe UI", 9f, FontStyle.Bold);
        public static readonly Font Small = new Font("Segoe UI", 8f);
        public static readonly Font Title = new Font("Segoe UI Semibold", 12f);
        public static readonly Font Code = new Font("Consolas", 9.5f);
    }
}
