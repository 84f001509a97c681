/*
 * Loads a copy of a bitmap into a window that learns a shape model from the edges inside a region
 * and then finds that model over the whole image. UpdateParameters locks the pixels and creates a
 * CV_IP item for edge detection and a CV_PM item for matching. It runs DetectEdges twice: once
 * limited to the region to learn the model, and once over the whole image to get the scene, which
 * it then matches. After unlocking, it reads back the matches and the learnt model's edges and
 * region and hands everything to the viewer. Every library call goes through Check, so the first
 * negative cv_return aborts the run with an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using CVTOOLSUtils;

namespace CVTOOLSExample03 {
    /// <summary>
    /// The example's window: learns the model in the given region, matches it over the whole image
    /// and shows the image, its edges and every match in a PMViewerSample.
    /// </summary>
    public class PMExampleForm : Form {
        /// <summary>
        /// Passed to the matcher as the most matches it may report; the read-back loop uses
        /// whatever count CVPM_GetNMatches returns.
        /// </summary>
        private const int max_n_matches = 20;

        private PMViewerSample viewer = new PMViewerSample();
        /// <summary>
        /// The copy the whole example works on: it is locked during UpdateParameters and then
        /// handed to the viewer for display.
        /// </summary>
        private Bitmap image;

        /// <summary>
        /// Lets callers read back what the last UpdateParameters put into the viewer, such as
        /// Matches and the edge count.
        /// </summary>
        public PMViewerSample Viewer {
            get {
                return viewer;
            }
        }

        public PMExampleForm(Bitmap source) {
            // libgdiplus can't show 24-bit bitmaps over a buffer, so the example works on a 32-bit
            // ARGB copy.
            image = new Bitmap(source);

            Text = "CVTOOLS Example 03";
            ClientSize = new Size(800, 600);
            // The viewer fills the client area, so resizing the window resizes the viewer with it.
            viewer.Dock = DockStyle.Fill;
            Controls.Add(viewer);
            // As the active control the viewer gets the zoom and fit key presses without a click
            // first.
            ActiveControl = viewer;
        }

        /// <summary>
        /// Runs the example with the given parameters. A negative cv_return from any call throws an
        /// InvalidOperationException naming the call and the code.
        /// </summary>
        public unsafe void UpdateParameters(UpdateParametersArg arg) {
            // The item ids are filled by CVTOOLS_NewItem, and the counts are filled by the
            // Get*Infos calls before their arrays are allocated.
            int ip_id = 0, pm_id = 0, model_id = 0;
            double[] uu, vv, model_uu, model_vv;
            int[] lengths, model_lengths;
            int n_matches = 0, n_edges = 0, n_pp = 0;
            cv_roi model_roi = new cv_roi();
            List<PMMatch> matches = new List<PMMatch>();

            // The pixel pointer taken from this lock is only valid until UnlockBits, so both edge
            // detections run inside the try. The lock keeps the bitmap's own format, so the depth
            // and format below describe the real memory layout.
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                                             ImageLockMode.ReadOnly, image.PixelFormat);
            try {
                // Depth in bytes per pixel and the library's pixel format both come from the
                // locked layout; the edge calls also get Stride, so padded rows are stepped over
                // correctly.
                int depth = ImageUtils.GetImageDepth(ref data);
                cv_pixel_format format = ImageUtils.GetCVTOOLSPixelFormat(data.PixelFormat);
                byte* pixels = (byte*)data.Scan0;

                cvip_init_parameters ip_init = new cvip_init_parameters();
                ip_init.im_width = image.Width;
                ip_init.im_height = image.Height;
                // One image-processing item sized to the image and one matching item; every later
                // call addresses its item by the id returned here.
                Check("CVTOOLS_NewItem", CVTOOLSwrapper.CVTOOLS_NewItem(ref ip_id, cv_tool_type.CV_IP, &ip_init));
                Check("CVTOOLS_NewItem", CVTOOLSwrapper.CVTOOLS_NewItem(ref pm_id, cv_tool_type.CV_PM, null));

                // model: the edges inside the region
                cvip_edge_detection_parameters ed_pars = new cvip_edge_detection_parameters();
                // The same threshold serves both edge types: on the gradient path it becomes
                // gradient_threshold through the conversion in DetectEdges.
                ed_pars.gray_threshold = arg.threshold;
                ed_pars.use_roi = true;
                ed_pars.roi = arg.roi;
                // With use_roi set, only edges inside arg.roi are returned, and those arrays
                // become the model.
                DetectEdges(ip_id, arg.edge_type, pixels, data, depth, format, ed_pars, out uu, out vv, out lengths);
                cvpm_learn_parameters lpars = new cvpm_learn_parameters();
                // Uses the default learn parameters. The returned model_id is needed by every
                // later CVPM call, and a region with no edges makes this call fail and throw
                // through Check.
                Check("CVPM_LearnNewModel_UV", CVTOOLSwrapper.CVPM_LearnNewModel_UV(pm_id, ref model_id, uu, vv, lengths,
                                                                                    uu.Length, lengths.Length, ref lpars));

                // scene: the edges over the whole image
                ed_pars.use_roi = false;
                // Overwrites uu, vv and lengths with the scene edges; it is these scene arrays,
                // not the model ones, that are later given to the viewer.
                DetectEdges(ip_id, arg.edge_type, pixels, data, depth, format, ed_pars, out uu, out vv, out lengths);
                cvpm_match_parameters mpars = new cvpm_match_parameters();
                mpars.min_score = arg.min_score;
                mpars.max_n_matches = max_n_matches;
                Check("CVPM_MatchModel_UV", CVTOOLSwrapper.CVPM_MatchModel_UV(pm_id, model_id, uu, vv, lengths,
                                                                              uu.Length, lengths.Length, mpars));
            } finally {
                // Runs even when a call throws, so the bitmap is never left locked when the viewer
                // paints it.
                image.UnlockBits(data);
            }

            // These results are read after unlocking because the calls only need the item ids, not
            // the pixels.
            Check("CVPM_GetNMatches", CVTOOLSwrapper.CVPM_GetNMatches(pm_id, model_id, ref n_matches));
            for (int i = 0; i < n_matches; i++) {
                PMMatch m = new PMMatch();
                double alpha_rad = 0, scale = 0;
                double[] T = new double[2];
                // Fills the angle, the translation T, the scale, the match's 3x3 transform m.H and
                // its score; m.H is passed as the array to be filled.
                Check("CVPM_GetMatch", CVTOOLSwrapper.CVPM_GetMatch(pm_id, model_id, i, ref alpha_rad, T, ref scale, m.H, ref m.score));
                matches.Add(m);
                // T is printed as the match centre and the angle is shown in degrees; for example,
                // an alpha_rad of π/2 prints as 90.0 deg.
                Console.WriteLine("match {0}: score {1:F3}, centre ({2:F1}, {3:F1}), angle {4:F1} deg",
                                  i, m.score, T[0], T[1], alpha_rad * 180.0 / Math.PI);
            }

            // Two-step read: first the edge and point counts, then arrays of exactly those sizes
            // for the next call to fill, with one lengths entry per edge and one uu/vv entry per
            // point.
            Check("CVPM_GetModelEdgesInfos", CVTOOLSwrapper.CVPM_GetModelEdgesInfos(pm_id, model_id, ref n_edges, ref n_pp));
            model_uu = new double[n_pp];
            model_vv = new double[n_pp];
            model_lengths = new int[n_edges];
            Check("CVPM_GetModelEdges_UV", CVTOOLSwrapper.CVPM_GetModelEdges_UV(pm_id, model_id, model_uu, model_vv, model_lengths));
            Check("CVPM_GetModelROI", CVTOOLSwrapper.CVPM_GetModelROI(pm_id, model_id, ref model_roi.u0, ref model_roi.v0,
                                                                       ref model_roi.width, ref model_roi.height));
            // Model edges stay in model coordinates together with their region; the viewer draws
            // them through each match's transform.
            viewer.SetModelEdgesData(model_uu, model_vv, model_lengths, n_edges, n_pp, model_roi);

            // The image must be set before the scene edges, because assigning Image clears any
            // edges already set; in the reverse order no edges would be shown.
            viewer.Image = image;
            // uu.Length and lengths.Length equal the scene's point and edge counts, because
            // DetectEdges sized the arrays from them.
            viewer.SetEdgesData(uu.Length, lengths.Length, uu, vv, lengths);
            viewer.Matches = matches;
        }

        /// <summary>
        /// Detects the edges by the edge type and reads them back from the CV_IP item.
        /// </summary>
        private static unsafe void DetectEdges(int ip_id, ed_type type, byte* pixels, BitmapData data, int depth,
                                               cv_pixel_format format, cvip_edge_detection_parameters ed_pars,
                                               out double[] uu, out double[] vv, out int[] lengths) {
            // The gradient detector takes its own parameter type, converted field for field from
            // ed_pars with gray_threshold becoming gradient_threshold; any other edge type uses
            // the threshold detector.
            if (type == ed_type.ed_gradient) {
                cvip_gb_edge_detection_parameters gb_pars = ed_pars;
                Check("CVIP_DetectEdges_GradientBased", CVTOOLSwrapper.CVIP_DetectEdges_GradientBased(ip_id, pixels,
                      data.Width, data.Height, depth, data.Stride, format, ref gb_pars));
            } else {
                Check("CVIP_DetectEdges_ThresholdBased", CVTOOLSwrapper.CVIP_DetectEdges_ThresholdBased(ip_id, pixels,
                      data.Width, data.Height, depth, data.Stride, format, ref ed_pars));
            }

            // Both detectors leave their result in the CV_IP item. The counts size the arrays the
            // next call fills, and with no edges the arrays are empty.
            int n_edges = 0, n_pp = 0;
            Check("CVIP_GetEdgesInfos", CVTOOLSwrapper.CVIP_GetEdgesInfos(ip_id, ref n_edges, ref n_pp));
            uu = new double[n_pp];
            vv = new double[n_pp];
            lengths = new int[n_edges];
            Check("CVIP_GetEdges", CVTOOLSwrapper.CVIP_GetEdges(ip_id, uu, vv, lengths, new int[n_edges]));
        }

        /// <summary>
        /// Only negative codes count as failures; zero and positive pass. The message holds the
        /// call name, the code as the enum formats it, and its integer value in brackets, for
        /// example "... failed: ... (-1)".
        /// </summary>
        private static void Check(string call, cv_return result) {
            if (result < 0) {
                throw new InvalidOperationException(string.Format("{0} failed: {1} ({2})", call, result, (int)result));
            }
        }
    }
}
