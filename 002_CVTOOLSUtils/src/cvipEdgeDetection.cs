/*
 * Defines two edge-detection parameter structs that hold the same settings and differ only in the
 * name of the threshold field. Each struct converts implicitly into the other. Each conversion
 * builds a new value and copies every field across, so a value converted there and back keeps all
 * its settings.
 */
using System;
using System.Windows.Forms;

namespace CVTOOLSUtils
{
    public struct cvip_edge_detection_parameters
    {
        public Int32 gray_threshold;
        public bool use_subpixel_refinement;
        public Int32 subpixel_refinement_win;
        public bool use_edge_smoothing;
        public Int32 edge_smoothing_win;
        public bool use_roi;
        public cv_roi roi;
        public bool use_time_bound;
        public Int32 max_millisec;
        /// <summary>
        /// Each flag and its value are copied separately, so point_distance survives a conversion
        /// even when normalize_point_distance is false.
        /// </summary>
        public bool normalize_point_distance;
        public double point_distance;

        /// <summary>
        /// Lets this set be passed where the gradient-based set is expected. gray_threshold lands
        /// in gradient_threshold (for example, 40 stays 40), and every other field is copied by
        /// name.
        /// </summary>
        public static implicit operator cvip_gb_edge_detection_parameters(cvip_edge_detection_parameters value)
        {
            cvip_gb_edge_detection_parameters p = new cvip_gb_edge_detection_parameters();
            p.gradient_threshold = value.gray_threshold;
            p.use_subpixel_refinement = value.use_subpixel_refinement;
            p.subpixel_refinement_win = value.subpixel_refinement_win;
            p.use_edge_smoothing = value.use_edge_smoothing;
            p.edge_smoothing_win = value.edge_smoothing_win;
            p.use_roi = value.use_roi;
            p.roi = value.roi;
            p.use_time_bound = value.use_time_bound;
            p.max_millisec = value.max_millisec;
            p.normalize_point_distance = value.normalize_point_distance;
            p.point_distance = value.point_distance;
            return p;
        }
    }

    public struct cvip_gb_edge_detection_parameters
    {
        public Int32 gradient_threshold;
        public bool use_subpixel_refinement;
        public Int32 subpixel_refinement_win;
        public bool use_edge_smoothing;
        public Int32 edge_smoothing_win;
        public bool use_roi;
        public cv_roi roi;
        public bool use_time_bound;
        public Int32 max_millisec;
        public bool normalize_point_distance;
        public double point_distance;

        /// <summary>
        /// This is the reverse mapping: gradient_threshold goes back into gray_threshold. A field
        /// added to either struct must be copied in both operators, or it silently takes its
        /// default value during conversion.
        /// </summary>
        public static implicit operator cvip_edge_detection_parameters(cvip_gb_edge_detection_parameters value)
        {
            cvip_edge_detection_parameters p = new cvip_edge_detection_parameters();
            p.gray_threshold = value.gradient_threshold;
            p.use_subpixel_refinement = value.use_subpixel_refinement;
            p.subpixel_refinement_win = value.subpixel_refinement_win;
            p.use_edge_smoothing = value.use_edge_smoothing;
            p.edge_smoothing_win = value.edge_smoothing_win;
            p.use_roi = value.use_roi;
            p.roi = value.roi;
            p.use_time_bound = value.use_time_bound;
            p.max_millisec = value.max_millisec;
            p.normalize_point_distance = value.normalize_point_distance;
            p.point_distance = value.point_distance;
            return p;
        }
    }
}
