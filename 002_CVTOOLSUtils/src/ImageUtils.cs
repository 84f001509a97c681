/*
 * Maps GDI+ pixel formats to a byte depth and to cv_pixel_format, returning -1 or UNDEFINED when
 * there is no mapping.
 */
using System.Drawing.Imaging;

namespace CVTOOLSUtils
{
    public class ImageUtils
    {
        /// <summary>
        /// Returns 3 for 24-bit, 4 for the listed 32-bit formats including premultiplied and
        /// Canonical, and 1 for 8-bit indexed. It accepts more 32-bit formats than
        /// CVViewer.GetImageDepth.
        /// </summary>
        public static int GetImageDepth(ref BitmapData imdata)
        {
            int depth = -1;
            switch (imdata.PixelFormat)
            {
                case PixelFormat.Format24bppRgb: 
                    depth = 3;
                    break;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Canonical:
                case PixelFormat.Format32bppArgb:
                    depth = 4;
                    break;
                case PixelFormat.Format8bppIndexed:
                    depth = 1;
                    break;
                default: break;
            }
            return depth;
        }

        /// <summary>
        /// Canonical and Format32bppRgb both report RGBA_32, while Format32bppArgb reports ARGB_32.
        /// Every other format, Format32bppPArgb included, gives UNDEFINED.
        /// </summary>
        public static cv_pixel_format GetCVTOOLSPixelFormat(PixelFormat pf)
        {
            cv_pixel_format res = cv_pixel_format.UNDEFINED;
            switch (pf)
            {
                case PixelFormat.Format24bppRgb:
                    res = cv_pixel_format.RGB_24;
                    break;
                case PixelFormat.Canonical:
                    res = cv_pixel_format.RGBA_32;
                    break;
                case PixelFormat.Format32bppArgb:
                    res = cv_pixel_format.ARGB_32;
                    break;
                case PixelFormat.Format32bppRgb: 
                    res = cv_pixel_format.RGBA_32;
                    break;
                case PixelFormat.Format8bppIndexed:
                    res = cv_pixel_format.GRAYSCALE;
                    break;
                default: break;
            }
            return res;
        }
    }
}
