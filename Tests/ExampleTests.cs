/*
 * Runs the example end to end on a drawn scene. Learning from a region around one shape must find
 * that shape and its turned copy with either edge type. A region with no edges must fail with the
 * learn call named in the exception, and Main must exit with 1 on bad input. A last test checks
 * that PMViewerSample draws the model region through each match's transform, with opacity
 * following the score.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CVTOOLSExample03;
using CVTOOLSUtils;
using Xunit;

namespace CVTOOLS.Tests
{
    public class ExampleTests
    {
        // A shape with no symmetry, around its own centre.
        static readonly Point[] Shape = {
            new Point(-30, -35), new Point(30, -35), new Point(30, -20), new Point(-10, -20), new Point(-10, 5),
            new Point(15, 5), new Point(15, 17), new Point(-10, 17), new Point(-10, 35), new Point(-30, 35) };

        /// <summary>
        /// xUnit builds a new instance for each test, so the library is initialised before every
        /// one.
        /// </summary>
        public ExampleTests()
        {
            Assert.True(CVTOOLSwrapper.CVTOOLS_Init() >= 0);
        }

        /// <summary>The shape at (60, 65), the same shape turned 90 degrees at (230, 70) and a disc.</summary>
        static Bitmap Scene()
        {
            Bitmap b = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Black);
                g.FillPolygon(Brushes.White, Shape.Select(p => new Point(60 + p.X, 65 + p.Y)).ToArray());
                // (230 - y, 70 + x) turns each corner by 90 degrees about (230, 70). The disc adds
                // edges that must not count as a match, since exactly two matches are expected.
                g.FillPolygon(Brushes.White, Shape.Select(p => new Point(230 - p.Y, 70 + p.X)).ToArray());
                g.FillEllipse(Brushes.White, 200, 150, 60, 60);
            }
            return b;
        }

        static UpdateParametersArg Arg(ed_type type, int u0, int v0)
        {
            UpdateParametersArg arg = new UpdateParametersArg();
            arg.edge_type = type;
            // A 70x80 region: at (25, 25) it spans 25..95 by 25..105 and encloses the first shape,
            // which spans 30..90 by 30..100.
            arg.roi = new cv_roi { u0 = u0, v0 = v0, width = 70, height = 80 };
            return arg;
        }

        [Theory]
        [InlineData(ed_type.ed_threshold)]
        [InlineData(ed_type.ed_gradient)]
        public void Example_FindsTheModelAndItsTurnedCopy(ed_type type)
        {
            PMExampleForm form = new PMExampleForm(Scene());
            form.UpdateParameters(Arg(type, 25, 25));

            List<PMMatch> matches = form.Viewer.Matches;
            // Exactly two matches, the original and the turned copy; m.H[2] and m.H[5] are the
            // translation, which must fall within 2 pixels of each shape centre.
            Assert.Equal(2, matches.Count);
            foreach (PointF expected in new[] { new PointF(60, 65), new PointF(230, 70) })
                Assert.Contains(matches, m => Math.Abs(m.H[2] - expected.X) <= 2 && Math.Abs(m.H[5] - expected.Y) <= 2);
            Assert.All(matches, m => Assert.True(m.score >= 0.7));
            Assert.NotNull(form.Viewer.Image);
            Assert.True(form.Viewer.numEdges > 0);
        }

        [Fact]
        public void Example_RefusesAModelRegionWithNoEdges()
        {
            PMExampleForm form = new PMExampleForm(Scene());
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(
                () => form.UpdateParameters(Arg(ed_type.ed_threshold, 100, 150)));
            Assert.Contains("CVPM_LearnNewModel_UV", e.Message);
            Assert.Contains("-1", e.Message);
        }

        [Fact]
        public void Main_ExitsWithOneOnAMistake()
        {
            string image = Path.Combine(Path.GetTempPath(), "cvtools-scene.png");
            Scene().Save(image);
            // First four arguments, which are too few; then a missing file; then the empty region,
            // which fails in UpdateParameters before any window opens.
            Assert.Equal(1, Program.Main(new[] { image, "0", "0", "5" }));
            Assert.Equal(1, Program.Main(new[] { image + ".missing", "0", "0", "5", "5" }));
            Assert.Equal(1, Program.Main(new[] { image, "100", "150", "70", "80" }));
        }

        public class ViewerProbe : PMViewerSample
        {
            public ViewerProbe() { Size = new Size(400, 300); }
            public Bitmap Shot()
            {
                Bitmap b = new Bitmap(Width, Height);
                using (Graphics g = Graphics.FromImage(b)) OnPaint(new System.Windows.Forms.PaintEventArgs(g, ClientRectangle));
                return b;
            }
        }

        static PMMatch Match(double angle, double tx, double ty, double score)
        {
            PMMatch m = new PMMatch();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            // Rotation by angle plus translation (tx, ty), laid out row-major like the matcher's
            // H.
            m.H = new[] { c, -s, tx, s, c, ty, 0, 0, 1 };
            m.score = score;
            return m;
        }

        [Fact]
        public void PMViewerSample_DrawsEachMatchThroughItsTransformWithAlphaFromScore()
        {
            ViewerProbe viewer = new ViewerProbe();
            viewer.Image = new Bitmap(200, 100);   // scale 2, offset (0, 50)
            // One model edge from (-5, 0) to (5, 0), with a model region spanning u -10..11 and v
            // -6..7 around the model origin.
            viewer.SetModelEdgesData(new double[] { -5, 5 }, new double[] { 0, 0 }, new[] { 2 }, 1, 2,
                                     new cv_roi { u0 = -10, v0 = -6, width = 21, height = 13 });
            viewer.Matches = new List<PMMatch> { Match(0, 40, 30, 1.0), Match(Math.PI / 2, 140, 40, 0.5) };
            Bitmap shot = viewer.Shot();

            // Left side of the first outline at image (30, 30); the second is turned, so its
            // top side (v0 = -6) lies at image u = 140 + 6.
            Color full = shot.GetPixel(60, 110), half = shot.GetPixel(292, 130);
            Assert.True(full.R > 200 && full.B > 200 && full.G < 60, full.ToString());
            // A score of 0.5 draws at about half opacity over the black image, so red and blue
            // land mid-range.
            Assert.True(half.R > 90 && half.R < 170 && half.B > 90 && half.B < 170 && half.G < 60, half.ToString());
            // Image u 33 lies inside the first outline and left of the model edge, which starts at
            // u 35, so nothing is drawn there.
            Color notDrawn = shot.GetPixel(60 + 6, 110);
            Assert.True(notDrawn.R < 60, notDrawn.ToString());
        }
    }
}
