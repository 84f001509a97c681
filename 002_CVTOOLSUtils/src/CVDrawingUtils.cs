/*
 * Fills a disc of the given radius centred on (x, y) with the caller's brush and, when drawContour
 * is set, outlines it with the one-pixel black pen.
 */
using System.Drawing;

namespace CVTOOLSUtils
{
    public class CVDrawingUtils
    {
        public static void DrawPoint(Graphics g, double x, double y, double radius, SolidBrush br, bool drawContour)
        {
            g.FillEllipse(br, (float)(x - radius), (float)(y - radius), (float)(2.0 * radius), (float)(2.0 * radius));
            if (drawContour) g.DrawEllipse(Pens.Black, (float)(x - radius), (float)(y - radius), (float)(2.0 * radius), (float)(2.0 * radius));
        }
    }
}
