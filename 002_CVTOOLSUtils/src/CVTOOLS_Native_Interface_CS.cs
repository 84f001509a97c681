/*
 * Declares the enums and value types exchanged with unmanaged code: tool kinds, status codes,
 * pixel formats, and parameter blocks for the tools. The structs use C#'s default sequential
 * layout, so field order and field types fix the binary layout and must not be reordered or
 * retyped. Their bool fields marshal as 4-byte Win32 BOOL values unless a MarshalAs attribute says
 * otherwise.
 */
using System;
using System.Runtime.InteropServices;

namespace CVTOOLSUtils
{
    /// <summary>
    /// Members take 0, 1, 2 and so on in declaration order, so inserting or reordering a member
    /// changes the numbers seen on the other side.
    /// </summary>
    public enum cv_tool_type
    {
        CV_IP,
        CV_PM,
        CV_TC,
        CV_PH,
        CV_MT,
        CV_IP_TSL,
        CV_XIMERA,
        CV_XIMERA_D,
        CV_360,
        CV_3D
    };

    /// <summary>
    /// The sign carries the outcome: negative values are errors, zero is success, and positive
    /// values are non-error results of license or key checks. A caller that tests for result &lt; 0
    /// therefore treats the positive codes as success.
    /// </summary>
    public enum cv_return
    {
        CV_INVALID_ITEM_ID_ERROR = -19,

        CV_LICENSE_ERROR = -18,
        CV_HW_KEY_ERROR = -17,

        CV_NULL_POINTER_ERROR = -16,        
        CV_UNRECOGNIZED_ITEM_TYPE_ERROR = -15,

        CV_INDEX_OUT_OF_BOUND_ERROR = -14,
        CV_LIB_NOT_INITED_ERROR = -13,
        CV_MAX_N_ITEMS_ERROR= -12,


        CV_RUNTIME_LICENSE_ERROR = -11,
        CV_DEMO_LICENSE_ERROR = -10,
        CV_GENERIC_LICENSE_ERROR = -9,

        CV_GENERIC_ERROR = -1,

        CV_NO_ERROR = 0,


        CV_DEMO_LICENSE_NO_ERROR = 10,
        CV_RUNTIME_LICENSE_NO_ERROR = 11,
        CV_LICENSE_NO_ERROR = 12,
        CV_HW_KEY_NO_ERROR = 13
    };


    public enum cv_pixel_format
    {
        /// <summary>
        /// ImageUtils.GetCVTOOLSPixelFormat returns UNDEFINED for unmapped formats. The members
        /// after RGB_24 take 2 through 6 implicitly, so inserting one shifts the later values.
        /// </summary>
        UNDEFINED = -1,
        GRAYSCALE = 0,
        RGB_24 = 1,
        RGBA_32,
        BGR_24,
        BGRA_32,
        ABGR_32,
        ARGB_32
    };


    public enum cvip_connectivity
    {
        /// <summary>
        /// The explicit values are the plain integers 4 and 8, so a member can be passed where a
        /// count is expected.
        /// </summary>
        cc4 = 4,
        cc8 = 8
    }

    /// <summary>
    /// Four Int32 fields, 16 bytes, embedded by value in the detection parameter structs below.
    /// </summary>
    public struct cv_roi
    {
        public Int32 u0;
        public Int32 v0;
        public Int32 width;
        public Int32 height;
    }

    public enum cv_geometric_type
    {
        segment,
        arc
    }

    /// <summary>
    /// One record type serves both geometric kinds, and type tells which one a record is.
    /// </summary>
    public struct cv_geometric
    {
        public cv_geometric_type type;
        public double u1;
        public double v1;
        public double u2;
        public double v2;
        public double arc_ref_angle;
        public double arc_width;
        public double radius;
    }

    public enum cv_float_to_byte_conversion_type
    {
        cv_no_scale,
        cv_scale_min_max_to_0_255,
        cv_scale_0_max_to_0_255
    }

    public struct cvmetric_init_parameters
    {
        public Int32 im_width;
        public Int32 im_height;
    }

    public enum cvmetric_estimation_type
    {
        least_squares,
        robust
    }

    public enum cvph_correction_mode
    {
        PH_DISTORTION,
        PH_PERSPECTIVE,
        PH_DISTORTION_PERSPECTIVE
    }

    public struct cvph_init_parameters
    {
        public Int32 im_width;
        public Int32 im_height;
        public Int32 im_step;
        public Int32 im_depth;
    }

    public struct cvip_init_parameters
    {
        public Int32 im_width;
        public Int32 im_height;
    }

    public enum cvip_interp_type
    {
        CVIP_NN,
        CVIP_LIN
    }

    /// <summary>
    /// The bool is marshalled as 4 bytes by default, which places the Int32 and the trailing byte
    /// after it.
    /// </summary>
    public struct cvip_image_variation_parameters
    {
        public bool use_scaling;
        public Int32 inverse_scale_coefficient;
        public byte pixel_variation_threshold;
    }

    public enum cvip_sharpness_algorithm
    {
        CVIP_DCT,
        CVIP_GRADIENT
    }

    public struct cv_geometric_fitting_parameters
    {
        public Int32 min_n_segment_fitting_pp;
	    public Int32 min_n_arc_fitting_pp;
        public double min_segment_length;
	    public double min_arc_radius;
	    public double max_arc_radius;
	    public double min_arc_width;
	    public double fitting_tolerance;
    }

    public struct cvip_chessboard_features_detection_parameters
    {
        public Int32 h_adapt_thr_win;
        public Int32 loThr;
        public Int32 hiThr;
        public Int32 h_quad_f_win;
        public double peak_percent;
        /// <summary>
        /// This bool sits between Int32 fields, so its default 4-byte marshalled size keeps the
        /// later fields on their native offsets.
        /// </summary>
        public bool use_subpixel_refinement;
        public Int32 h_refine_win;
        public bool use_roi;
        public cv_roi roi;
    }

    public struct cvip_laz_detection_parameters
    {
        public Int32 gray_threshold;
	    public bool use_subpixel_refinement;
	    public Int32 subpixel_refinement_win;
	    public bool use_roi;
	    public cv_roi roi;
    }

    //360
    public enum cv360_lens_type
    {
        cv360_polyview,
        cv360_micropolyview
    }

    public enum cv360_crop_and_transform_type
    {
        cv360_separate_lateral_sector,
        cv360_joined_image
    }

    /// <summary>
    /// Its field order (width, height, depth, step) differs from cvph_init_parameters (width,
    /// height, step, depth), so the two cannot be filled by the same positional code.
    /// </summary>
    public struct cv360_init_parameters
    {
        public Int32 im_width;
        public Int32 im_height;
        public Int32 im_depth;
        public Int32 im_step;
    }

    /// <summary>
    /// Sixteen doubles, 128 bytes: four (u, v) points followed by four bb_ (u, v) points.
    /// </summary>
    public struct cv360_polyview_sector
    {
        public double p1_u;
        public double p1_v;
        public double p2_u;
        public double p2_v;
        public double p3_u;
        public double p3_v;
        public double p4_u;
        public double p4_v;
        public double bb_p1_u;
        public double bb_p1_v;
        public double bb_p2_u;
        public double bb_p2_v;
        public double bb_p3_u;
        public double bb_p3_v;
        public double bb_p4_u;
        public double bb_p4_v;
    }
    /// <summary>
    /// Same shape as the lateral sector, but with six (u, v) points before the four bb_ points.
    /// </summary>
    public struct cv360_polyview_central_sector
    {
        public double p1_u;
        public double p1_v;
        public double p2_u;
        public double p2_v;
        public double p3_u;
        public double p3_v;
        public double p4_u;
        public double p4_v;
        public double p5_u;
        public double p5_v;
        public double p6_u;
        public double p6_v;
        public double bb_p1_u;
        public double bb_p1_v;
        public double bb_p2_u;
        public double bb_p2_v;
        public double bb_p3_u;
        public double bb_p3_v;
        public double bb_p4_u;
        public double bb_p4_v;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct cv360_polyview_config_data
    {
        public cv360_lens_type lens_type;
        /// <summary>
        /// ByValArray with SizeConst 8 lays exactly eight sectors inline in the struct, so the
        /// array is expected to hold eight elements when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public cv360_polyview_sector[] lateral_sectors;
        public cv360_polyview_central_sector central_sector;
    }

    public enum ker3x3_type
    {
    }

    public struct tsl_parameters
    {
    }

    public struct tsl_mcell
    {
    }

    public struct cvpm_learn_parameters
    {
    }

    /// <summary>
    /// Passed by value to the matching functions: poses scoring below min_score are dropped, and
    /// at most max_n_matches are kept, best first.
    /// </summary>
    public struct cvpm_match_parameters
    {
        public double min_score;
        public Int32 max_n_matches;
    }

    public struct cvtc_calibration_parameters
    {
    }

    public struct cvph_intrinsic_calib_data
    {
    }

    public struct cvph_perspective_calibration_parameters
    {
    }

    public struct cvph_perspective_calib_data
    {
    }
}
