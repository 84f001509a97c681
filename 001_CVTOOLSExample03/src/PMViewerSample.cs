/*
 * Draws the results of a pattern match over the viewer: for each match it draws the model's edge
 * polylines, its ROI rectangle and a center marker, all mapped through a 3x3 matrix built from
 * Hi2c() and that match's H. SetModelEdgesData copies the model points, edge lengths and ROI
 * corners into fields, and OnPaint reads those fields on every repaint. Edge points are stored
 * flat, and model_lengths says how many consecutive points each edge takes. The t_ buffers are
 * scratch space that is overwritten for each match before it is drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CVTOOLSUtils;

namespace CVTOOLSExample03 {
    public class PMViewerSample : CVViewer {
        // model
        private int model_n_edges;
        /// <summary>
        /// Total point count over all edges, while model_n_edges counts the edges; zeroing both
        /// stops edge drawing.
        /// </summary>
        private int model_n_pp;
        private double[] model_uu;
        private double[] model_vv;

        /// <summary>
        /// Per-match transformed copies of model_uu/model_vv, sized model_n_pp.
        /// </summary>
        private double[] t_model_uu;
        private double[] t_model_vv;

        /// <summary>
        /// Point count of each edge in order; OnPaint walks edges back to back, so the lengths must
        /// sum to no more than model_n_pp.
        /// </summary>
        private int[] model_lengths;

        // roi
        private double[] roi_p1 = new double[2];
        /// <summary>
        /// Corners go clockwise in image coordinates: p1 top-left, p2 top-right, p3 bottom-right,
        /// p4 bottom-left.
        /// </summary>
        private double[] roi_p2 = new double[2];
        private double[] roi_p3 = new double[2];
        private double[] roi_p4 = new double[2];

        private double[] t_roi_p1 = new double[2];
        private double[] t_roi_p2 = new double[2];
        private double[] t_roi_p3 = new double[2];
        private double[] t_roi_p4 = new double[2];

        // center
        private double[] t_model_center = new double[2];
        /// <summary>
        /// Transformed model origin, used as the center of the marker.
        /// </summary>
        private double tx, ty;

        // matches
        public List<PMMatch> Matches {
            get {
                return matches;
            }
            set {
                matches = value;
            }
        }

        // enables switching model color
        private Pen modelPen = new Pen(Color.Magenta, 2);
        private List<PMMatch> matches = new List<PMMatch>();

        private System.ComponentModel.IContainer components = null;

        public PMViewerSample() {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the inputs, so the caller may reuse its arrays; Array.Copy throws if lengths, uu
        /// or vv hold fewer than n_ed or n_pp items.
        /// </summary>
        public void SetModelEdgesData(double[] uu, double[] vv, int[] lengths, int n_ed, int n_pp, cv_roi m_roi) {
            model_n_pp = n_pp;
            model_n_edges = n_ed;

            model_lengths = new int[model_n_edges];
            model_uu = new double[model_n_pp];
            model_vv = new double[model_n_pp];
            t_model_uu = new double[model_n_pp];
            t_model_vv = new double[model_n_pp];

            Array.Copy(lengths, model_lengths, n_ed);
            Array.Copy(uu, model_uu, n_pp);
            Array.Copy(vv, model_vv, n_pp);

            roi_p1[0] = m_roi.u0;
            roi_p1[1] = m_roi.v0;

            // Width minus one gives the last pixel inside the ROI: u0=10 and width=20 give a right
            // edge at 29.
            roi_p2[0] = m_roi.u0 + m_roi.width - 1;
            roi_p2[1] = m_roi.v0;

            roi_p3[0] = m_roi.u0 + m_roi.width - 1;
            roi_p3[1] = m_roi.v0 + m_roi.height - 1;

            roi_p4[0] = m_roi.u0;
            roi_p4[1] = m_roi.v0 + m_roi.height - 1;
        }

        /// <summary>
        /// Only the counts are zeroed; with matches present the ROI and the center marker are still
        /// drawn.
        /// </summary>
        public void ResetModelEdgesData() {
            model_n_pp = 0;
            model_n_edges = 0;
        }

        // PaintEvent =============================================================

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double[] H = new double[9];

            int loc = 0;

            if (matches != null && matches.Count > 0) {
                foreach (PMMatch m in matches) {
                    // Combines Hi2c() with the match's H into one matrix used for every point of
                    // this match.
                    CVTOOLSwrapper.CVMATHMatrixMultiply(H, Hi2c(), 3, 3, m.H, 3, 3);
                    CVTOOLSwrapper.CVMATHTransformPoints(t_model_uu, t_model_vv, model_uu, model_vv, model_n_pp, H);

                    CVTOOLSwrapper.CVMATHTransformPoint(ref t_roi_p1[0], ref t_roi_p1[1], roi_p1[0], roi_p1[1], H);
                    CVTOOLSwrapper.CVMATHTransformPoint(ref t_roi_p2[0], ref t_roi_p2[1], roi_p2[0], roi_p2[1], H);
                    CVTOOLSwrapper.CVMATHTransformPoint(ref t_roi_p3[0], ref t_roi_p3[1], roi_p3[0], roi_p3[1], H);
                    CVTOOLSwrapper.CVMATHTransformPoint(ref t_roi_p4[0], ref t_roi_p4[1], roi_p4[0], roi_p4[1], H);

                    // The model origin (0,0) is mapped to find where the center marker goes.
                    CVTOOLSwrapper.CVMATHTransformPoint(ref t_model_center[0], ref t_model_center[1], 0, 0, H);


                    // Alpha follows the score with RGB kept: a score of 0.8 gives 204. FromArgb
                    // throws unless the score lies in [0,1].
                    modelPen.Color = Color.FromArgb((int)(255d * m.score), modelPen.Color);

                    // loc is the index of the first point of the current edge.
                    loc = 0;
                    for (int le = 0; le < model_n_edges; le++) {
                        // Single-point edges draw nothing but still advance loc: lengths {3,1,2}
                        // draw 0-1, 1-2 and 4-5.
                        if (model_lengths[le] > 1) {
                            for (int l = 0; l < model_lengths[le] - 1; l++) {
                                e.Graphics.DrawLine(modelPen,
                                                    (float)t_model_uu[loc + l], (float)t_model_vv[loc + l],
                                                    (float)t_model_uu[loc + l + 1], (float)t_model_vv[loc + l + 1]);
                            }
                            loc += model_lengths[le];
                        } else {
                            loc += model_lengths[le];
                        }
                    }

                    e.Graphics.DrawLine(modelPen, (float)t_roi_p1[0], (float)t_roi_p1[1], (float)t_roi_p2[0], (float)t_roi_p2[1]);
                    e.Graphics.DrawLine(modelPen, (float)t_roi_p2[0], (float)t_roi_p2[1], (float)t_roi_p3[0], (float)t_roi_p3[1]);
                    e.Graphics.DrawLine(modelPen, (float)t_roi_p3[0], (float)t_roi_p3[1], (float)t_roi_p4[0], (float)t_roi_p4[1]);
                    // This last side closes the quadrilateral from p4 back to p1.
                    e.Graphics.DrawLine(modelPen, (float)t_roi_p1[0], (float)t_roi_p1[1], (float)t_roi_p4[0], (float)t_roi_p4[1]);

                    tx = t_model_center[0];
                    ty = t_model_center[1];
                    // The marker is a 10-pixel circle with a cross through its center.
                    e.Graphics.DrawEllipse(modelPen,
                                           (float)(tx - 5), (float)(ty - 5),
                                           10, 10);

                    e.Graphics.DrawLine(modelPen,
                                        (float)(tx - 5), (float)ty,
                                        (float)(tx + 5), (float)ty);
                    e.Graphics.DrawLine(modelPen,
                                        (float)tx, (float)(ty - 5),
                                        (float)tx, (float)(ty + 5));
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The viewer owns modelPen, so it is released here.
            if (disposing) modelPen.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }

    public delegate void ModelSelectedDelegate();
    public delegate void UpdateParametersDelegate(UpdateParametersArg arg);
}
