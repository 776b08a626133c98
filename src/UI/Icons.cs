/*
 * Draws named single-colour vector icons with GDI+ into a rectangle the caller supplies. Every
 * shape is laid out on a 32-unit grid and mapped into the rectangle through the local helpers P
 * and R, which multiply by the scale r.Width / 32 and add the rectangle's origin. Strokes use one
 * round-capped pen, solid parts use the full colour, and softer fills use the same colour at low
 * alpha, so each icon stays monochrome at any size. A name with no case draws a plain square
 * outline.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LiteView2Showcase.UI
{
    internal static class Icons
    {
        public static void Draw(Graphics g, string name, RectangleF r, Color c)
        {
            // Smoothing is set on the passed Graphics itself, so it stays in effect for whatever
            // the caller draws afterwards.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Only the width sets the scale, for both axes, so icons keep their proportions and
            // r.Height is never read. For a 64-wide rectangle s is 2, and P(13, 10) becomes (r.X +
            // 26, r.Y + 20).
            float s = r.Width / 32f;
            PointF P(float x, float y) { return new PointF(r.X + x * s, r.Y + y * s); }
            RectangleF R(float x, float y, float w, float h) { return new RectangleF(r.X + x * s, r.Y + y * s, w * s, h * s); }
            // Pen width scales with the icon: 1.9 px at 32 px wide, 0.95 px at 16 px. The soft
            // brush is c at alpha 40 out of 255. The pen and both brushes are disposed when
            // drawing ends.
            using (var pen = new Pen(c, 1.9f * s) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
            using (var fill = new SolidBrush(c))
            using (var soft = new SolidBrush(Color.FromArgb(40, c)))
            {
                switch (name)
                {
                    case "tour":
                        g.FillEllipse(soft, R(3, 3, 26, 26)); g.DrawEllipse(pen, R(3, 3, 26, 26));
                        g.FillPolygon(fill, new[] { P(13, 10), P(23, 16), P(13, 22) });
                        break;
                    case "gallery":
                        // Four 10-unit squares with a 4-unit gap form a 2 by 2 grid. DrawRectangle
                        // receives each RectangleF's parts as separate floats.
                        var cells = new[] { R(4, 4, 10, 10), R(18, 4, 10, 10), R(4, 18, 10, 10), R(18, 18, 10, 10) };
                        foreach (var q in cells) { g.FillRectangle(soft, q); g.DrawRectangle(pen, q.X, q.Y, q.Width, q.Height); }
                        break;
                    case "reset":
                        // GDI+ measures angles clockwise from the positive x axis with y pointing
                        // down. Starting at 40° and sweeping 290° therefore leaves a 70° gap on
                        // the right side, and the filled triangle marks the arc's end at the upper
                        // right.
                        g.DrawArc(pen, R(6, 6, 20, 20), 40, 290);
                        g.FillPolygon(fill, new[] { P(24, 3), P(27, 11), P(19, 10) });
                        break;
                    case "customer":
                        // An arc from 180° sweeping 180° runs over the top half of its 16–36 box
                        // and ends at y 26. The line at y 26 joins those two ends to close the
                        // shoulders.
                        g.DrawEllipse(pen, R(11, 4, 10, 10)); g.DrawArc(pen, R(5, 16, 22, 20), 180, 180); g.DrawLine(pen, P(5, 26), P(27, 26));
                        break;
                    case "approve":
                        g.FillRectangle(soft, R(4, 5, 24, 22)); g.DrawRectangle(pen, r.X + 4 * s, r.Y + 5 * s, 24 * s, 22 * s);
                        g.DrawLines(pen, new[] { P(9, 16), P(14, 21), P(23, 10) });
                        break;
                    case "controls":
                        g.DrawLine(pen, P(5, 9), P(27, 9)); g.DrawLine(pen, P(5, 16), P(27, 16)); g.DrawLine(pen, P(5, 23), P(27, 23));
                        g.FillEllipse(fill, R(9, 6, 6, 6)); g.FillEllipse(fill, R(19, 13, 6, 6)); g.FillEllipse(fill, R(12, 20, 6, 6));
                        break;
                    case "table":
                        // Only the strip above y 11 gets the soft fill. Rules at y 11 and y 19 and
                        // one at x 13 split the frame into cells.
                        g.FillRectangle(soft, R(4, 5, 24, 6)); g.DrawRectangle(pen, r.X + 4 * s, r.Y + 5 * s, 24 * s, 22 * s); g.DrawLine(pen, P(4, 11), P(28, 11)); g.DrawLine(pen, P(4, 19), P(28, 19)); g.DrawLine(pen, P(13, 5), P(13, 27));
                        break;
                    case "app":
                        g.FillRectangle(soft, R(4, 6, 24, 5)); g.DrawRectangle(pen, r.X + 4 * s, r.Y + 6 * s, 24 * s, 20 * s); g.DrawLine(pen, P(4, 11), P(28, 11)); g.DrawLine(pen, P(9, 16), P(15, 16)); g.DrawLine(pen, P(9, 20), P(21, 20));
                        break;
                    case "portal":
                        g.DrawEllipse(pen, R(4, 4, 24, 24)); g.DrawEllipse(pen, R(11, 4, 10, 24)); g.DrawLine(pen, P(4, 16), P(28, 16));
                        break;
                    case "price":
                        g.FillPolygon(soft, new[] { P(4, 16), P(14, 5), P(27, 5), P(27, 17), P(16, 28) }); g.DrawPolygon(pen, new[] { P(4, 16), P(14, 5), P(27, 5), P(27, 17), P(16, 28) }); g.FillEllipse(fill, R(20, 9, 4, 4));
                        break;
                    case "shield":
                        g.FillPolygon(soft, new[] { P(16, 3), P(27, 7), P(26, 18), P(16, 29), P(6, 18), P(5, 7) }); g.DrawPolygon(pen, new[] { P(16, 3), P(27, 7), P(26, 18), P(16, 29), P(6, 18), P(5, 7) }); g.DrawLines(pen, new[] { P(11, 16), P(15, 20), P(22, 12) });
                        break;
                    case "download":
                        g.DrawLine(pen, P(16, 4), P(16, 20)); g.DrawLines(pen, new[] { P(9, 13), P(16, 20), P(23, 13) }); g.DrawLines(pen, new[] { P(5, 21), P(5, 27), P(27, 27), P(27, 21) });
                        break;
                    case "profiles":
                        g.DrawEllipse(pen, R(6, 6, 8, 8)); g.DrawArc(pen, R(2, 16, 16, 16), 180, 180); g.DrawEllipse(pen, R(18, 6, 8, 8)); g.DrawArc(pen, R(14, 16, 16, 16), 180, 180);
                        break;
                    case "invoice":
                        g.FillPolygon(soft, new[] { P(7, 3), P(20, 3), P(26, 9), P(26, 29), P(7, 29) }); g.DrawPolygon(pen, new[] { P(7, 3), P(20, 3), P(26, 9), P(26, 29), P(7, 29) }); g.DrawLine(pen, P(11, 14), P(22, 14)); g.DrawLine(pen, P(11, 19), P(22, 19)); g.DrawLine(pen, P(11, 24), P(17, 24));
                        break;
                    case "attach":
                        g.DrawArc(pen, R(9, 3, 14, 12), 180, 180); g.DrawLine(pen, P(23, 9), P(23, 22)); g.DrawArc(pen, R(9, 16, 14, 12), 0, 180); g.DrawLine(pen, P(9, 9), P(9, 20)); g.DrawLine(pen, P(16, 9), P(16, 21));
                        break;
                    case "vba":
                        g.DrawLines(pen, new[] { P(11, 8), P(4, 16), P(11, 24) }); g.DrawLines(pen, new[] { P(21, 8), P(28, 16), P(21, 24) }); g.DrawLine(pen, P(18, 6), P(14, 26));
                        break;
                    case "events":
                        // Three rows are placed 8 units apart. The dots sit at y 7, 15 and 23, and
                        // each line is drawn at its dot's centre height of y 9, 17 or 25.
                        for (int i = 0; i < 3; i++) { g.FillEllipse(fill, R(4, 7 + i * 8, 4, 4)); g.DrawLine(pen, P(11, 9 + i * 8), P(28, 9 + i * 8)); }
                        break;
                    case "about":
                        g.DrawEllipse(pen, R(4, 4, 24, 24)); g.FillEllipse(fill, R(14.5f, 8, 3, 3)); g.DrawLine(pen, P(16, 14), P(16, 23));
                        break;
                    case "trial":
                        // The ten points alternate between outer tips and inner corners, starting
                        // at the top, to trace a five-pointed star.
                        g.FillPolygon(soft, new[] { P(16, 3), P(19.5f, 12), P(29, 12.5f), P(21.5f, 18.5f), P(24, 28), P(16, 22.5f), P(8, 28), P(10.5f, 18.5f), P(3, 12.5f), P(12.5f, 12) });
                        g.DrawPolygon(pen, new[] { P(16, 3), P(19.5f, 12), P(29, 12.5f), P(21.5f, 18.5f), P(24, 28), P(16, 22.5f), P(8, 28), P(10.5f, 18.5f), P(3, 12.5f), P(12.5f, 12) });
                        break;
                    case "pdf":
                        g.DrawPolygon(pen, new[] { P(7, 3), P(20, 3), P(26, 9), P(26, 29), P(7, 29) });
                        // The red band is drawn after the page outline, so it covers the page's
                        // left edge at x 7. Its colour is fixed and does not follow c. The label's
                        // font size is 5.5 × s, so the text scales together with the band.
                        using (var red = new SolidBrush(Color.FromArgb(196, 43, 28))) g.FillRectangle(red, R(3, 15, 18, 9));
                        using (var f = new Font("Segoe UI", 5.5f * s, FontStyle.Bold))
                        g.DrawString("PDF", f, Brushes.White, P(4, 15.5f));
                        break;
                    case "capture":
                        g.DrawRectangle(pen, r.X + 4 * s, r.Y + 9 * s, 24 * s, 17 * s); g.DrawEllipse(pen, R(11, 12, 10, 10)); g.DrawLine(pen, P(10, 9), P(13, 5)); g.DrawLine(pen, P(13, 5), P(19, 5)); g.DrawLine(pen, P(19, 5), P(22, 9));
                        break;
                    case "print":
                        g.DrawRectangle(pen, r.X + 9 * s, r.Y + 4 * s, 14 * s, 8 * s); g.FillRectangle(soft, R(4, 12, 24, 11)); g.DrawRectangle(pen, r.X + 4 * s, r.Y + 12 * s, 24 * s, 11 * s); g.DrawRectangle(pen, r.X + 9 * s, r.Y + 19 * s, 14 * s, 9 * s);
                        break;
                    case "batch":
                        g.DrawRectangle(pen, r.X + 10 * s, r.Y + 3 * s, 17 * s, 20 * s); g.DrawRectangle(pen, r.X + 7 * s, r.Y + 6 * s, 17 * s, 20 * s); g.FillRectangle(soft, R(4, 9, 17, 20)); g.DrawRectangle(pen, r.X + 4 * s, r.Y + 9 * s, 17 * s, 20 * s);
                        break;
                    case "folder":
                        g.FillPolygon(soft, new[] { P(3, 8), P(12, 8), P(15, 11), P(29, 11), P(29, 26), P(3, 26) }); g.DrawPolygon(pen, new[] { P(3, 8), P(12, 8), P(15, 11), P(29, 11), P(29, 26), P(3, 26) });
                        break;
                    case "back":
                        g.DrawLine(pen, P(26, 16), P(6, 16)); g.DrawLines(pen, new[] { P(13, 9), P(6, 16), P(13, 23) });
                        break;
                    case "forward":
                        g.DrawLine(pen, P(6, 16), P(26, 16)); g.DrawLines(pen, new[] { P(19, 9), P(26, 16), P(19, 23) });
                        break;
                    case "refresh":
                        // Starting at 300° and sweeping 300° leaves a 60° gap centred on the top.
                        // The arrowhead sits at the arc's start, on the right side of that gap.
                        g.DrawArc(pen, R(6, 6, 20, 20), 300, 300); g.FillPolygon(fill, new[] { P(25, 4), P(27, 12), P(19, 11) });
                        break;
                    case "find":
                        g.DrawEllipse(pen, R(5, 5, 15, 15)); g.DrawLine(pen, P(18, 18), P(27, 27));
                        break;
                    case "theme":
                        // FillPie from 90° sweeping 180° fills the half from the bottom through
                        // the left to the top, which gives a half-filled disc inside the outline.
                        g.DrawEllipse(pen, R(5, 5, 22, 22)); g.FillPie(fill, r.X + 5 * s, r.Y + 5 * s, 22 * s, 22 * s, 90, 180);
                        break;
                    case "reveal":
                        g.DrawArc(pen, R(3, 9, 26, 18), 180, 180); g.DrawArc(pen, R(3, 5, 26, 18), 0, 180); g.FillEllipse(fill, R(12, 12, 8, 8));
                        break;
                    case "import":
                        g.DrawRectangle(pen, r.X + 14 * s, r.Y + 5 * s, 14 * s, 22 * s); g.DrawLine(pen, P(3, 16), P(18, 16)); g.DrawLines(pen, new[] { P(12, 10), P(18, 16), P(12, 22) });
                        break;
                    case "cart":
                        // One open polyline draws the handle, the basket bottom and the rim,
                        // ending at x 9 on the rim; the two filled dots sit below at y 23.
                        g.DrawLines(pen, new[] { P(3, 6), P(8, 6), P(11, 20), P(25, 20), P(28, 10), P(9, 10) });
                        g.FillEllipse(fill, R(10, 23, 4, 4)); g.FillEllipse(fill, R(22, 23, 4, 4));
                        break;
                    case "signin":
                        g.DrawEllipse(pen, R(9, 4, 14, 14)); g.DrawArc(pen, R(4, 18, 24, 18), 180, 180);
                        break;
                    case "clear":
                        g.DrawLine(pen, P(8, 8), P(24, 24)); g.DrawLine(pen, P(24, 8), P(8, 24));
                        break;
                    case "open":
                        g.DrawRectangle(pen, r.X + 5 * s, r.Y + 5 * s, 22 * s, 22 * s);
                        // The corner at (21, 11) and the diagonal from it toward (11, 21) form an
                        // arrow pointing to the upper right inside the square.
                        g.DrawLines(pen, new[] { P(14, 11), P(21, 11), P(21, 18) });
                        g.DrawLine(pen, P(21, 11), P(11, 21));
                        break;
                    // Any name without a case, including null, draws only a square outline, so a
                    // mistyped name still shows something.
                    default:
                        g.DrawRectangle(pen, r.X + 5 * s, r.Y + 5 * s, 22 * s, 22 * s);
                        break;
                }
            }
        }
    }
}
