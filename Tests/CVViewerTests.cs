/*
 * Drives the CVViewer control without a visible window to pin down its behaviour. It covers
 * fitting an image with its aspect ratio kept, grey and 32-bit buffers, cross-thread SetImageData,
 * and zoom by keys and wheel. It also covers panning, fitting on key press and resize, edge
 * overlays and the PaintEnd event. ViewerProbe calls the protected input and paint handlers
 * directly. Hi2c and Hc2i give the image-to-control and control-to-image matrices as row-major 3x3
 * arrays, which AssertMatrix compares.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Windows.Forms;
using CVTOOLSUtils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CVTOOLS.Tests
{
    /// <summary>Raises keys, mouse and paint on the viewer as the running window would.</summary>
    public class ViewerProbe : CVViewer
    {
        /// <summary>
        /// 400x300 is the control size that all the expected matrices below are computed for.
        /// </summary>
        public ViewerProbe() { Size = new Size(400, 300); }
        public void Key(char c) { OnKeyPress(new KeyPressEventArgs(c)); }
        /// <summary>
        /// The wheel event sits at (200, 150), the centre of the control.
        /// </summary>
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 200, 150, delta)); }
        /// <summary>
        /// One left press, one move and one release, so the pan covers the whole drag in a single
        /// step.
        /// </summary>
        public void Drag(int x0, int y0, int x1, int y1)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x1, y1, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
        }
        public Bitmap Shot()
        {
            Bitmap b = new Bitmap(Width, Height);
            // Paints into an offscreen bitmap through OnPaint over the client area, so pixels can
            // be checked without showing a form.
            using (Graphics g = Graphics.FromImage(b)) OnPaint(new PaintEventArgs(g, ClientRectangle));
            return b;
        }
    }

    public class CVViewerTests
    {
        // A 200x100 image in a 400x300 control: scale 2, centred vertically.
        static readonly double[] Fit = { 2, 0, 0, 0, 2, 50, 0, 0, 1 };

        /// <summary>
        /// Compares entry by entry to 9 decimal places; only the expected length is walked.
        /// </summary>
        internal static void AssertMatrix(double[] expected, double[] actual)
        {
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 9);
        }

        static ViewerProbe WithImage()
        {
            ViewerProbe viewer = new ViewerProbe();
            viewer.Image = new Bitmap(200, 100);
            return viewer;
        }

        /// <summary>
        /// Maps the image point (u, v) to the nearest control pixel through the current
        /// image-to-control matrix.
        /// </summary>
        static Point ControlOf(CVViewer viewer, double u, double v)
        {
            double x = 0, y = 0;
            CVMath.MATHTransformPoint(ref x, ref y, u, v, viewer.Hi2c());
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }

        [Fact]
        public void Image_IsFittedKeepingAspectAndCentred()
        {
            // Fit: the scale is min(400/200, 300/100) = 2, so the image becomes 400x200 and sits
            // (300 - 200) / 2 = 50 down. Hc2i is the inverse, with scale 0.5 and offset -50 * 0.5
            // = -25.
            ViewerProbe viewer = WithImage();
            AssertMatrix(Fit, viewer.Hi2c());
            AssertMatrix(new double[] { 0.5, 0, 0, 0, 0.5, -25, 0, 0, 1 }, viewer.Hc2i());

            // A tall 100x150 image: the scale is min(400/100, 300/150) = 2, and the 200-wide
            // result is centred at (400 - 200) / 2 = 100.
            viewer.Image = new Bitmap(100, 150);
            AssertMatrix(new double[] { 2, 0, 100, 0, 2, 0, 0, 0, 1 }, viewer.Hi2c());

            // a format the viewer doesn't handle is refused, and the shown image stays whole
            Bitmap shown = viewer.Image;
            Assert.Throws<ArgumentException>(() => viewer.Image = new Bitmap(10, 10, PixelFormat.Format16bppRgb565));
            Assert.Same(shown, viewer.Image);
            // A valid image set after the refusal is fitted normally again.
            viewer.Image = new Bitmap(200, 100);
            AssertMatrix(Fit, viewer.Hi2c());
        }

        [Fact]
        public void SetImageData_ShowsGrayscaleWithAGreyPalette()
        {
            ViewerProbe viewer = new ViewerProbe();
            byte[] data = { 0, 60, 120, 250, 10, 20, 30, 40 };
            // The arguments are width 4, height 2, depth 1 and row step 4. Pixel (u, v) is data[v
            // * step + u], so (3, 0) is 250 and (1, 1) is 20.
            viewer.SetImageData(data, 4, 2, 1, 4, cv_pixel_format.GRAYSCALE);

            Assert.Equal(PixelFormat.Format8bppIndexed, viewer.Image.PixelFormat);
            // Palette entry i is the grey (i, i, i), so each byte value shows as its own
            // brightness.
            Assert.Equal(Color.FromArgb(120, 120, 120).ToArgb(), viewer.Image.Palette.Entries[120].ToArgb());
            Assert.Equal(Color.FromArgb(250, 250, 250).ToArgb(), viewer.Image.GetPixel(3, 0).ToArgb());
            Assert.Equal(Color.FromArgb(20, 20, 20).ToArgb(), viewer.Image.GetPixel(1, 1).ToArgb());

            // same size with padded rows: the new step is used
            viewer.SetImageData(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0, 5, 6, 7, 8, 0, 0, 0, 0 }, 4, 2, 1, 8, cv_pixel_format.GRAYSCALE);
            // With step 8 the second row starts at byte 8, whose value is 5; reusing the earlier
            // step of 4 would read byte 4, which is 0.
            Assert.Equal(Color.FromArgb(5, 5, 5).ToArgb(), viewer.Image.GetPixel(0, 1).ToArgb());

            // a depth it can't show drops the image instead of keeping it over a freed buffer
            viewer.SetImageData(new byte[16], 4, 2, 2, 8, cv_pixel_format.UNDEFINED);
            Assert.Null(viewer.Image);
        }

        /// <summary>
        /// Builds a 40x30 four-byte buffer split into thirds by u * 3 / 40: columns 0-13 are red,
        /// 14-26 green and 27-39 blue, all with alpha 255. For BGRA the channel index is mirrored
        /// to 2 - third, so the same colours land in blue-green-red byte order.
        /// </summary>
        static byte[] RgbaThirds(cv_pixel_format format = cv_pixel_format.RGBA_32)
        {
            byte[] data = new byte[40 * 30 * 4];
            for (int v = 0; v < 30; v++)
                for (int u = 0; u < 40; u++)
                {
                    int i = (v * 40 + u) * 4;
                    data[i + (format == cv_pixel_format.BGRA_32 ? 2 - u * 3 / 40 : u * 3 / 40)] = 255;
                    data[i + 3] = 255;
                }
            return data;
        }

        static void AssertThirds(Bitmap image)
        {
            Color[] expected = { Color.Red, Color.Lime, Color.Blue };
            // Checks rows 0, 7, 14, 21 and 28 across every column, comparing only red, green and
            // blue.
            for (int v = 0; v < 30; v += 7)
                for (int u = 0; u < 40; u++)
                {
                    Color c = image.GetPixel(u, v), e = expected[u * 3 / 40];
                    Assert.Equal(new[] { e.R, e.G, e.B }, new[] { c.R, c.G, c.B });
                }
        }

        [Theory]
        [InlineData(cv_pixel_format.RGBA_32)]
        [InlineData(cv_pixel_format.BGRA_32)]
        public void SetImageData_Shows32BitInItsColours(cv_pixel_format format)
        {
            ViewerProbe viewer = new ViewerProbe();
            // Step 160 is 40 pixels times 4 bytes, so the rows are unpadded.
            viewer.SetImageData(RgbaThirds(format), 40, 30, 4, 160, format);
            AssertThirds(viewer.Image);
        }

        [Fact]
        public void SetImageData_FromAnotherThreadRunsOnTheOwningThread()
        {
            ViewerProbe viewer = new ViewerProbe();
            // Reading Handle creates the window handle on the test thread, which makes it the
            // owning thread.
            IntPtr handle = viewer.Handle;
            // SetImageData is called from a pool thread. If the call is passed to the owning
            // thread, it can only finish while this thread pumps messages, which the loop does for
            // up to 20 seconds.
            Task call = Task.Run(() => viewer.SetImageData(RgbaThirds(), 40, 30, 4, 160, cv_pixel_format.RGBA_32));
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!call.IsCompleted && DateTime.Now < end) Application.DoEvents();

            Assert.True(call.IsCompleted);
            AssertThirds(viewer.Image);
        }

        [Fact]
        public void KeysAndWheel_ZoomBy1Point2AboutTheCentre()
        {
            ViewerProbe viewer = WithImage();
            // '+' scales by 1.2, from 2 to 2.4, about the control centre. The image point (100,
            // 50) under the centre stays put, so the offsets are 200 - 2.4 * 100 = -40 and 150 -
            // 2.4 * 50 = 30.
            viewer.Key('+');
            AssertMatrix(new double[] { 2.4, 0, 200 - 2.4 * 100, 0, 2.4, 150 - 2.4 * 50, 0, 0, 1 }, viewer.Hi2c());
            // A wheel step of 120 zooms in once more, to 2.4 * 1.2 = 2.88, still about the centre.
            viewer.Wheel(120);
            Assert.Equal(2.88, viewer.Hi2c()[0], 9);
            Assert.Equal(new Point(200, 150), ControlOf(viewer, 100, 50));
            // One step down by wheel and one by key divide by 1.2 twice, back to 2.0.
            viewer.Wheel(-120);
            viewer.Key('-');
            Assert.Equal(2.0, viewer.Hi2c()[0], 9);
        }

        [Fact]
        public void ZoomingOutPastTheFit_SnapsBackToFit()
        {
            ViewerProbe viewer = WithImage();
            // Zooming out from the fit would give 2 / 1.2 ≈ 1.67, below the fitted scale, so the
            // matrix returns to Fit exactly.
            viewer.Key('-');
            AssertMatrix(Fit, viewer.Hi2c());
            viewer.Wheel(-120);
            AssertMatrix(Fit, viewer.Hi2c());
        }

        [Fact]
        public void LeftDrag_PansByTheDragInControlPixels()
        {
            ViewerProbe viewer = WithImage();
            viewer.Key('+');
            double[] before = viewer.Hi2c();
            // A drag of (30, 20) control pixels adds exactly that to the translation and leaves
            // the scale unchanged.
            viewer.Drag(10, 10, 40, 30);
            AssertMatrix(new[] { 2.4, 0, before[2] + 30, 0, 2.4, before[5] + 20, 0, 0, 1 }, viewer.Hi2c());
        }

        [Fact]
        public void FKeyAndResize_FitTheImage()
        {
            ViewerProbe viewer = WithImage();
            viewer.Key('+');
            viewer.Drag(10, 10, 40, 30);
            viewer.Key('f');
            AssertMatrix(Fit, viewer.Hi2c());

            // At 200x300 the scale is min(200/200, 300/100) = 1, and the 100-pixel-high image sits
            // (300 - 100) / 2 = 100 down.
            viewer.Size = new Size(200, 300);
            AssertMatrix(new double[] { 1, 0, 0, 0, 1, 100, 0, 0, 1 }, viewer.Hi2c());

            // a minimised window leaves the control with no area; restoring it fits again
            viewer.Size = new Size(0, 0);
            viewer.Size = new Size(400, 300);
            AssertMatrix(Fit, viewer.Hi2c());
        }

        /// <summary>
        /// Accepts anti-aliased pixels close to lime rather than only the exact colour (0, 255, 0).
        /// </summary>
        static bool IsLime(Color c) { return c.G > 200 && c.R < 60 && c.B < 60; }

        [Fact]
        public void Edges_AreDrawnInImageCoordinatesAndCleared()
        {
            ViewerProbe viewer = new ViewerProbe();
            // A single polyline of three points, (10, 10) to (50, 10) to (50, 40); (30, 10) lies
            // on its first segment and (50, 25) on its second.
            double[] uu = { 10, 50, 50 }, vv = { 10, 10, 40 };
            int[] lengths = { 3 };
            // With no image, SetEdgesData refuses the data and returns false.
            Assert.False(viewer.SetEdgesData(3, 1, uu, vv, lengths));

            viewer.Image = new Bitmap(200, 100);
            Assert.True(viewer.SetEdgesData(3, 1, uu, vv, lengths));
            viewer.Key('+');
            Point onEdge = ControlOf(viewer, 30, 10), onOtherEdge = ControlOf(viewer, 50, 25);
            Bitmap shot = viewer.Shot();
            Assert.True(IsLime(shot.GetPixel(onEdge.X, onEdge.Y)));
            Assert.True(IsLime(shot.GetPixel(onOtherEdge.X, onOtherEdge.Y)));
            // Ten control pixels below the first segment, off the line.
            Assert.False(IsLime(shot.GetPixel(onEdge.X, onEdge.Y + 10)));

            viewer.ResetEdgesData();
            Assert.False(IsLime(viewer.Shot().GetPixel(onEdge.X, onEdge.Y)));

            viewer.SetEdgesData(3, 1, uu, vv, lengths);
            // Assigning a new image clears edges that were set before it.
            viewer.Image = new Bitmap(200, 100);
            Assert.Equal(0, viewer.numEdges);
            Assert.False(IsLime(viewer.Shot().GetPixel(onEdge.X, onEdge.Y)));
        }

        [Fact]
        public void PaintEnd_IsRaisedOnceAPaint()
        {
            ViewerProbe viewer = WithImage();
            int ended = 0;
            viewer.PaintEnd += () => ended++;
            // Shot paints once, so exactly one PaintEnd is expected.
            viewer.Shot();
            Assert.Equal(1, ended);
        }
    }
}
