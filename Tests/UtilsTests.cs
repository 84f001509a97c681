/*
 * Pins down the numeric and drawing helpers: point transforms with and without a homogeneous
 * divide, and 2x2 and 3x3 inverses that refuse singular input. It also covers the vector
 * utilities, the mapping from GDI+ pixel formats to byte depth and library format, and DrawPoint's
 * disc and contour. Finally it checks the two-way conversion between the threshold and gradient
 * edge parameter types.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CVTOOLSUtils;
using Xunit;

namespace CVTOOLS.Tests
{
    public class CVMathTests
    {
        [Fact]
        public void TransformPoint_DividesByTheThirdCoordinate_And3DRotatesThenTranslates()
        {
            double x = 0, y = 0, z = 0;
            // Row-major H applied to (1, 2): x = 1 + 3 = 4, y = 4 + 1 = 5, w = 0.5 * 1 + 1 = 1.5,
            // so the result is (4/1.5, 5/1.5).
            CVMath.MATHTransformPoint(ref x, ref y, 1, 2, new double[] { 1, 0, 3, 0, 2, 1, 0.5, 0, 1 });
            Assert.Equal(4 / 1.5, x, 12);
            Assert.Equal(5 / 1.5, y, 12);

            // R turns (1, 2, 3) into (-2, 1, 3), and adding (10, 20, 30) gives (8, 21, 33).
            CVMath.MATHTransformPoint3D(ref x, ref y, ref z, 1, 2, 3, new double[] { 0, -1, 0, 1, 0, 0, 0, 0, 1 }, new double[] { 10, 20, 30 });
            Assert.Equal(new double[] { 8, 21, 33 }, new[] { x, y, z });
        }

        [Fact]
        public void Inverses_InvertOrRefuseASingularMatrixLeavingTheOutput()
        {
            double[] inv2 = new double[4];
            // det = 4 * 6 - 7 * 2 = 10, so the inverse is (6, -7, -2, 4) / 10; a return of 0 means
            // success.
            Assert.Equal(0, CVMath.MATHInv2x2(ref inv2, new double[] { 4, 7, 2, 6 }));
            CVViewerTests.AssertMatrix(new[] { 0.6, -0.7, -0.2, 0.4 }, inv2);

            double[] m = { 2, 1, 0, 1, 3, 1, 0, 1, 4 }, inv3 = new double[9], product = new double[9];
            Assert.Equal(0, CVMath.MATHInv3x3(ref inv3, m));
            // m times its inverse must give the identity.
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    for (int k = 0; k < 3; k++) product[r * 3 + c] += m[r * 3 + k] * inv3[k * 3 + c];
            CVViewerTests.AssertMatrix(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, product);

            double[] untouched2 = { 9, 9, 9, 9 }, untouched3 = { 9, 9, 9, 9, 9, 9, 9, 9, 9 };
            // Both matrices have proportional rows, so their determinant is 0; the calls return
            // -1, and the output arrays keep their 9s.
            Assert.Equal(-1, CVMath.MATHInv2x2(ref untouched2, new double[] { 1, 2, 2, 4 }));
            Assert.Equal(-1, CVMath.MATHInv3x3(ref untouched3, new double[] { 1, 2, 3, 2, 4, 6, 0, 1, 1 }));
            Assert.All(untouched2, v => Assert.Equal(9, v));
            Assert.All(untouched3, v => Assert.Equal(9, v));
        }

        [Fact]
        public void VectorHelpers_CrossNormRotationAndLineDistance()
        {
            double[] cross = new double[3];
            // x cross y is z.
            CVMath.vprod(ref cross, new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 });
            Assert.Equal(new double[] { 0, 0, 1 }, cross);
            Assert.Equal(5, CVMath.vnorm(new double[] { 3, 4 }), 12);
            double[] v = { 3, 0, 4 };
            // (3, 0, 4) has length 5, so it becomes (0.6, 0, 0.8).
            CVMath.normalize(ref v);
            CVViewerTests.AssertMatrix(new[] { 0.6, 0, 0.8 }, v);

            double[] R = new double[9];
            CVMath.RotFromVZ(ref R, v);
            // Entry (a, b) is column a dotted with column b, so the columns must be orthonormal;
            // the third column must also equal v.
            for (int a = 0; a < 3; a++)
                for (int b = 0; b < 3; b++)
                    Assert.Equal(a == b ? 1 : 0, R[a] * R[b] + R[3 + a] * R[3 + b] + R[6 + a] * R[6 + b], 9);
            Assert.Equal(new[] { 0.6, 0, 0.8 }, new[] { R[2], R[5], R[8] });

            Assert.Equal(3, CVMath.point_line_dist(1, 1, 1, 0, 5, 4), 12);
        }
    }

    public class ImageUtilsTests
    {
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb, 3, cv_pixel_format.RGB_24)]
        [InlineData(PixelFormat.Format32bppArgb, 4, cv_pixel_format.ARGB_32)]
        [InlineData(PixelFormat.Format32bppRgb, 4, cv_pixel_format.RGBA_32)]
        [InlineData(PixelFormat.Format8bppIndexed, 1, cv_pixel_format.GRAYSCALE)]
        [InlineData(PixelFormat.Format16bppRgb565, -1, cv_pixel_format.UNDEFINED)]
        public void DepthAndPixelFormat_OfAGdiFormat(PixelFormat format, int depth, cv_pixel_format cvFormat)
        {
            BitmapData data = new BitmapData();
            // Only PixelFormat is set. Depth is in bytes per pixel, and an unhandled format such
            // as 16-bit 565 gives -1 and UNDEFINED.
            data.PixelFormat = format;
            Assert.Equal(depth, ImageUtils.GetImageDepth(ref data));
            Assert.Equal(cvFormat, ImageUtils.GetCVTOOLSPixelFormat(format));
        }
    }

    public class DrawingAndParametersTests
    {
        [Fact]
        public void DrawPoint_FillsADiscWithAnOptionalBlackContour()
        {
            Bitmap b = new Bitmap(40, 20);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                // Radius 5 at (10, 10) with a contour, and at (30, 10) without.
                CVDrawingUtils.DrawPoint(g, 10, 10, 5, new SolidBrush(Color.Red), true);
                CVDrawingUtils.DrawPoint(g, 30, 10, 5, new SolidBrush(Color.Red), false);
            }
            foreach (int x in new[] { 10, 30 })
            {
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(x, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(x + 3, 10).ToArgb());
                // (x + 3, 10) is inside the disc and (x + 3, 16) is 6 below the centre, outside
                // it; only the first disc is black at its top edge, (10, 5).
                Assert.Equal(Color.White.ToArgb(), b.GetPixel(x + 3, 16).ToArgb());
            }
            Assert.Equal(Color.Black.ToArgb(), b.GetPixel(10, 5).ToArgb());
            Assert.NotEqual(Color.Black.ToArgb(), b.GetPixel(30, 5).ToArgb());
        }

        [Fact]
        public void EdgeDetectionParameters_ConvertBothWaysFieldForField()
        {
            cvip_edge_detection_parameters p = new cvip_edge_detection_parameters();
            p.gray_threshold = 70;
            p.use_subpixel_refinement = true;
            p.subpixel_refinement_win = 3;
            p.use_edge_smoothing = true;
            p.edge_smoothing_win = 5;
            p.use_roi = true;
            p.roi = new cv_roi { u0 = 1, v0 = 2, width = 30, height = 40 };
            p.use_time_bound = true;
            p.max_millisec = 250;
            p.normalize_point_distance = true;
            p.point_distance = 1.5;

            // Every field carries over, with gray_threshold becoming gradient_threshold, and
            // converting back must give a value equal to the original.
            cvip_gb_edge_detection_parameters gb = p;
            Assert.Equal(new object[] { 70, true, 3, true, 5, true, p.roi, true, 250, true, 1.5 },
                new object[] { gb.gradient_threshold, gb.use_subpixel_refinement, gb.subpixel_refinement_win,
                    gb.use_edge_smoothing, gb.edge_smoothing_win, gb.use_roi, gb.roi, gb.use_time_bound,
                    gb.max_millisec, gb.normalize_point_distance, gb.point_distance });

            cvip_edge_detection_parameters back = gb;
            Assert.Equal(p, back);
        }
    }
}
