/*
 * Loads the example source for a demo and a look from a resource embedded in the running assembly,
 * returning null when no such resource exists.
 */
using System.IO;
using System.Reflection;

namespace LiteView2Showcase.Demos
{
    /// <summary>The source the selected look runs, one embedded file per demo.</summary>
    internal static class Snippets
    {
        public static string Get(int demo, UI.Lens lens)
        {
            // Excel and Access map to their own names; any other lens value falls back to "vb6".
            string look = lens == UI.Lens.Excel ? "excel" : lens == UI.Lens.Access ? "access" : "vb6";
            // Example: demo 3 under Excel looks for "snippets/d03.excel.bas".
            string resource = "snippets/d" + demo.ToString("00") + "." + look + ".bas";
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                if (s == null) return null;
                // Trailing whitespace and newlines are trimmed from the returned text.
                using (StreamReader r = new StreamReader(s)) return r.ReadToEnd().TrimEnd();
            }
        }
    }
}
