/*
 * Binds the native CVTOOLSlib.dll library to C# through P/Invoke declarations, covering start-up
 * and licensing, tool creation, image processing, edge and connected-component analysis, pattern
 * matching, camera calibration, measurement fitting, matrix helpers and 360 image transforms. A
 * tool is created with CVTOOLS_NewItem, and the id it returns is the first argument of later calls
 * for that tool. Many operations keep their result inside the library: a count query such as
 * CVIP_GetEdgesInfos, CVPM_GetNMatches or CVIP_CCGet_NCC tells the caller how large to make the
 * managed arrays, and a matching getter then fills them. Many image functions come in pairs. A
 * byte[] overload is pinned by the marshaller for the duration of the call, while a byte* overload
 * expects memory the caller already keeps fixed. Every declaration returns a cv_return status
 * straight to the caller, because these are bare extern bindings with no checking around them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CVTOOLSUtils
{
    /// <summary>
    /// Holds only static extern bindings and one static field, so instances carry no state. Each
    /// binding looks up CVTOOLSlib.dll and its export by name at the first call. A missing library
    /// or entry point therefore surfaces as DllNotFoundException or EntryPointNotFoundException at
    /// that call, not when the class loads.
    /// </summary>
    public class CVTOOLSwrapper
    {
        /// <summary>
        /// Public, static and neither const nor readonly, so any code can reassign it and every
        /// reader sees the change. Being a field rather than a const, its value is read at run time
        /// instead of being copied into calling assemblies at compile time.
        /// </summary>
        public static  int NAN = -99999999;
        // --- Init/stop, licensing and module management functions

        // Initializes the library
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_Init(byte[] license_filename = null);

        // Closes thee library: it cannot be used anymore
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_Stop();

        // Creates a new tool and returns it in the tool library
        // assigning it a identification number
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVTOOLS_NewItem(ref int item_id_out,
                                         cv_tool_type type_in,
                                         void* init_parameters_in);

        // Removes the item from the tool library. It is no more usable
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_ClearItem(cv_tool_type type_in,
                                         int item_id_in);

        // Returns the number of (non null) items in the tool library
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_GetNItems(ref int n_item_out,
                                         cv_tool_type type_in);

        // Returns the license status for the tool/module
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_GetLicenseStatus(ref int status_out,
                                             cv_tool_type type_in, byte[] license_filename = null);


        // Returns true for inited lib
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_IsInited(ref bool isinited
                                     );
        // Returns the expiration status vector for an array of tools
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_GetAllLicensesStatus(int[] status_vect,
                                               int[] tool_mask,
                                               byte[] license_filename = null);

        // Returns the library version
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_GetVersion(ref int v1_out,
                                         ref int v2_out,
                                         ref int v3_out,
                                         ref int v4_out);
        // Returns the module version
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLS_GetModuleVersion(ref int v1_out,
                                           ref int v2_out,
                                           ref int v3_out,
                                           ref int v4_out,
                                           cv_tool_type type_in);

        // Returns the status of TIE license modules stored into the dongle
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVTOOLSGetTIELicenseModuleStatus(int module_index,
                                        ref UInt16 module_status_out, 
                                        ref UInt64 key_id_out);



        // --- Computer vision functions

        // EDGE DETECTION
        // Detects edges on depth images using a
        // threshold-based method.
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVIP_DetectEdges_ThresholdBased(int ip_ind_in,
                                                byte[] image_in,
                                                int width_in,
                                                int height_in,
                                                int depth_in,
                                                int step_in,
                                                cv_pixel_format format_in,
                                                ref cvip_edge_detection_parameters ed_params_in);
        /// <summary>
        /// Binds the same native export as the byte[] overload above; C# chooses between them by
        /// argument type, and the native side receives a plain pointer either way. Here the caller
        /// is responsible for pinning: the buffer must stay fixed, for example inside a fixed
        /// block, until the call returns. The library cannot check the buffer's length against
        /// width, height and step.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_DetectEdges_ThresholdBased(int ip_ind_in,
                                                byte* image_in,
                                                int width_in,
                                                int height_in,
                                                int depth_in,
                                                int step_in,
                                                cv_pixel_format format_in,
                                                ref cvip_edge_detection_parameters ed_params_in);
        //detect edges on depth image using a
        //gradient - based method
        [DllImport("CVTOOLSlib.dll")]
        public extern static unsafe cv_return CVIP_DetectEdges_GradientBased(int ip_ind_in,
                                                byte* image_in,
                                                int width_in,
                                                int height_in,
                                                int depth_in,
                                                int step_in,
                                                cv_pixel_format format_in,
                                                ref cvip_gb_edge_detection_parameters ed_params_in);

        /// <summary>
        /// Array overload of the gradient-based detector. A blittable array is pinned and passed by
        /// address, so no copy is made. ed_params_in is passed by ref, so the native code reads the
        /// caller's struct in place, and anything it writes back is visible in that variable
        /// afterwards.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public extern static cv_return CVIP_DetectEdges_GradientBased(int ip_ind_in,
                                                byte[] image_in,
                                                int width_in,
                                                int height_in,
                                                int depth_in,
                                                int step_in,
                                                cv_pixel_format format_in,
                                                ref cvip_gb_edge_detection_parameters ed_params_in);

        /// <summary>
        /// Takes only the tool index, so it reports on edges the library already holds for that
        /// index. The two counts size the getter arrays. For 3 edges holding 40 points in all,
        /// CVIP_GetEdges needs uu_out and vv_out of 40 entries and edges_lengths_out and
        /// edges_types_out of 3. Both outputs are ref, so the variables must be assigned, for
        /// example to 0, before the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetEdgesInfos(int ip_ind_in,
                                        ref int n_edges_out,
                                        ref int overall_n_points_out);

        /// <summary>
        /// Gives the same result as CVIP_GetEdges, but pp_out replaces the separate uu_out and
        /// vv_out arrays, so it must hold both coordinates of every point. No array length is
        /// passed, so size all three arrays from CVIP_GetEdgesInfos before calling.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetEdges_PP(
            int ip_ind_in,
            double[] pp_out,
            int[] edges_lengths_out,
            int[] edges_types_out);

        /// <summary>
        /// Writes the points of all edges into one flat pair of arrays, with edges_lengths_out
        /// giving how many consecutive points belong to each edge. Lengths {10, 30} therefore cover
        /// 40 points in total. The arrays are blittable, so the library writes straight into the
        /// pinned managed memory.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetEdges(int ip_ind_in,
                                            double[] uu_out, double[] vv_out,
                                            int[] edges_lengths_out,
                                            int[] edges_types_out);

        /// <summary>
        /// Returns normal components for the same points as CVIP_GetEdges, so nuu_out and nvv_out
        /// are sized from the same overall point count. The pair is what the WithNormals learning
        /// and matching calls of the pattern matcher take.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetNormals(int ip_ind_in, double[] nuu_out, double[] nvv_out);


        /// <summary>
        /// Has no output array. Its result is therefore either kept in the library's state for
        /// ip_ind_in or written into the passed arrays, which are pinned so that native writes
        /// would appear in them. n_edges_in must agree with edge_lengths_in, and the lengths must
        /// add up to the number of points used in uu_in and vv_in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_NormalizeEdgePointsDistance(
            int ip_ind_in,
            double[] uu_in, double[] vv_in,
            int[] edge_lengths_in, int n_edges_in,
            double normalization_distance_in);

        /// <summary>
        /// Takes the same flat edge layout as the normalisation call above, plus a shift length. No
        /// normal arrays are passed, so any normals it uses come from state the library already
        /// holds for ip_ind_in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformEdgeNormalShift(
            int ip_ind_in,
            double[] uu_in, double[] vv_in,
            int[] edge_lengths_in, int n_edges_in,
            double shift_length_in);

        /// <summary>
        /// The selection polygon is given as n_poly_pp vertices in poly_uu and poly_vv, listed in
        /// order around the shape; a rectangle, for example, is 4 vertices. The edge arrays follow
        /// the same flat layout as the other edge calls.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformEdgePolygonalSelection(
            int ip_ind_in,
            double[] uu_in, double[] vv_in,
            int[] edge_lengths_in, int n_edges_in,
            double[] poly_uu,
            double[] poly_vv, int n_poly_pp);

        /// <summary>
        /// Takes no tool index, so it is a computation on the given points alone. The four corners
        /// come back in p1_out to p4_out, each a caller-allocated array. npp_in says how many
        /// entries of uu_in and vv_in to use.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputePrincipalAxesBoundingBoxOnEdges(
            double[] p1_out, double[] p2_out, double[] p3_out, double[] p4_out,
            double[] uu_in, double[] vv_in, int npp_in);

        /// <summary>
        /// Has the same calling shape as the principal-axes box, so the two can be swapped at a
        /// call site. A box aligned with the principal axes is not in general the smallest box
        /// around the points, so the two can return different corners for the same input.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeMinimumBoundingBoxOnEdges(
            double[] p1_out, double[] p2_out, double[] p3_out, double[] p4_out,
            double[] uu_in, double[] vv_in, int npp_in);

        /// <summary>
        /// Works in place: the point arrays, the length array and the edge count are all inputs and
        /// outputs. The managed arrays keep their original length, so afterwards read only the
        /// first n_edges_in_out entries of edge_lengths_in_out and the points they cover.
        /// n_edges_in_out is ref, so it must hold the input edge count before the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformEdgeLengthFilter(
            double[] uu_in_out, double[] vv_in_out, int[] edge_lengths_in_out, ref int n_edges_in_out,
            int min_len_in, int max_len_in);


        // IMAGE SEGMENTATION

        //COMPUTE INTEGRAL FOR AT LEAST TWO THRESHOLDING
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_IntegralCompute(int ip_ind_in, 
            float* integral_image_out, byte* im_in,
            int width_in, int height_in,
            int step_in, ref cv_roi roi_in);

       //========= TWO AT LEAST THRESHOLDING FUNCTIONS ==========
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_THRComputeSingle(int ip_ind_in, 
                byte* thr_im_out, byte* im_in,
                int width_in, int height_in,
                int step_in,
                byte thr_in,
                ref cv_roi roi_in,
                byte out_low_val_in, byte out_high_val_in);

        /// <summary>
        /// Pointer overload of the range threshold. The result pixels take out_low_val_in or
        /// out_high_val_in, for example 0 and 255, which gives a mask the logical operations below
        /// can combine. thr_im_out and im_in share one width, height and step, since only one set
        /// is given.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_THRComputeRange(int ip_ind_in,
                byte* thr_im_out, byte* im_in,
                int width_in, int height_in,
                int step_in,
                byte low_thr_in, byte high_thr_in,
                ref cv_roi roi_in,
                byte out_low_val_in, byte out_high_val_in);

        /// <summary>
        /// integral_image_in is the float buffer that CVIP_IntegralCompute fills for the same image
        /// and ROI, so that call has to come first. Both image buffers and the integral buffer must
        /// stay fixed for the whole call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_THRComputeAdaptive(int ip_ind_in, 
                byte* thr_im_out, byte* im_in,
                int width_in, int height_in,
                int step_in,
                int half_win_in,
                byte low_thr_in, byte high_thr_in,
                ref cv_roi roi_in,
                float* integral_image_in,
                byte out_low_val_in, byte out_high_val_in);
        //overload for C# arrays
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_THRComputeSingle(int ip_ind_in,
                byte[] thr_im_out, byte[] im_in,
                int width_in, int height_in,
                int step_in,
                byte thr_in,
                ref cv_roi roi_in,
                byte out_low_val_in, byte out_high_val_in);

        /// <summary>
        /// Array overload of the range threshold. Both arrays are pinned for the call, so
        /// thr_im_out receives the result directly. roi_in is passed by ref, so any native write to
        /// the ROI shows up in the caller's variable.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_THRComputeRange(int ip_ind_in,
                byte[] thr_im_out, byte[] im_in,
                int width_in, int height_in,
                int step_in,
                byte low_thr_in, byte high_thr_in,
                ref cv_roi roi_in,
                byte out_low_val_in, byte out_high_val_in);

        /// <summary>
        /// Array overload of the adaptive threshold, taking the integral image as a float[].
        /// CVIP_IntegralCompute is declared only with pointers, so producing this array from
        /// managed code means pinning it with fixed and passing its address to that call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_THRComputeAdaptive(int ip_ind_in,
                byte[] thr_im_out, byte[] im_in,
                int width_in, int height_in,
                int step_in,
                int half_win_in,
                byte low_thr_in, byte high_thr_in,
                ref cv_roi roi_in,
                float[] integral_image_in,
                byte out_low_val_in, byte out_high_val_in);
        //================= BEST VALUE THRESHOLDING
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_THRComputeBestTHRValue(
                byte[] thr_out,
                byte[] im_in,
                int width_in, int height_in,
                int step_in,
                int depth_in);
        /// <summary>
        /// Pointer overload for the image, while thr_out stays a managed array, so the two
        /// parameters are marshalled differently in the same call. The threshold comes back through
        /// thr_out rather than a ref byte, so the array must have room for the result, at least one
        /// element.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_THRComputeBestTHRValue(
                byte[] thr_out,
                byte* im_in,
                int width_in, int height_in,
                int step_in,
                int depth_in);

        //================= LOGICAL OPERATIONS
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformImageAND(int ip_ind_in, 
            byte* I_out, byte* I1_in, byte* I2_in,
            int width_in, int height_in, int step_in);
        /// <summary>
        /// Array overload of AND. All three arrays are pinned for the call and described by a
        /// single width, height and step, so the inputs and the output must share that layout.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformImageAND(int ip_ind_in,
            byte[] I_out, byte[] I1_in, byte[] I2_in,
            int width_in, int height_in, int step_in);

        /// <summary>
        /// Pointer overload of OR. The marshaller does nothing for raw pointers, so each of the
        /// three buffers must stay fixed until the call returns.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformImageOR(int ip_ind_in, 
            byte* I_out, byte* I1_in, byte* I2_in,
            int width_in, int height_in, int step_in);

        /// <summary>
        /// Array overload of OR, with the same single-layout rule as AND; each array is pinned by
        /// the marshaller for the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformImageOR(int ip_ind_in,
            byte[] I_out, byte[] I1_in, byte[] I2_in,
            int width_in, int height_in, int step_in);

        /// <summary>
        /// Overwrites its one buffer with the result, so the input pixels are lost afterwards; use
        /// CVIP_PerformImageNOT when the source must be kept.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformImageNOT_inplace(int ip_ind_in,
            byte* I_in_out, int width_in, int height_in, int step_in);

        /// <summary>
        /// Array overload of the in-place NOT. The pinned array is passed by address, so the
        /// negation lands in the caller's own array with no copy-back step.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformImageNOT_inplace(int ip_ind_in,
            byte[] I_in_out, int width_in, int height_in, int step_in);

        /// <summary>
        /// Writes the negated image to a separate buffer and leaves I_in as it was, at the cost of
        /// a second image-sized buffer.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformImageNOT(int ip_ind_in,
            byte* I_out, byte* I_in, int width_in, int height_in, int step_in);

        /// <summary>
        /// Array overload of the two-buffer NOT; I_out and I_in are separate arrays sized for the
        /// same width, height and step.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformImageNOT(int ip_ind_in,
            byte[] I_out, byte[] I_in, int width_in, int height_in, int step_in);

        /// <summary>
        /// Pointer overload of XOR, with the same layout rule as AND and OR.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformImageXOR(int ip_ind_in, 
            byte* I_out, byte* I1_in, byte* I2_in,
            int width_in, int height_in, int step_in);
        /// <summary>
        /// Array overload of XOR; all three arrays are pinned for the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformImageXOR(int ip_ind_in,
            byte[] I_out, byte[] I1_in, byte[] I2_in,
            int width_in, int height_in, int step_in);

        //================= CONNECTED COMPONENTS LABELLING TOOLS
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_CCLabel_bool(int ip_ind_in, int[] ccmap_out, bool* bin_image_in,
            byte* image_in,
            int width_in, int height_in, int step_in, cvip_connectivity connectivity_in, ref cv_roi roi_in);
        /// <summary>
        /// Labelling from an 8-bit binary image, the byte counterpart of CVIP_CCLabel_bool.
        /// ccmap_out is a managed int[] even in this pointer overload, so the marshaller pins it,
        /// while the two image pointers are left to the caller. CVIP_CCGetMeanValue takes no image,
        /// so any per-component mean it returns must come from values the library kept from the
        /// image_in given here.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_CCLabel_byte(int ip_ind_in, int[] ccmap_out, byte* bin_image_in,
            byte* image_in,
            int width_in, int height_in, int step_in, cvip_connectivity connectivity_in, ref cv_roi roi_in);
        /// <summary>
        /// The managed bool[] is not blittable, so its elements are marshalled as 1-byte values,
        /// the same layout that the bool* overload above passes as it lies in memory. Mono 6.8
        /// ignores ArraySubType for bool arrays and still passes 4-byte values.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCLabel_bool(int ip_ind_in, int[] ccmap_out,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] bool[] bin_image_in, 
            byte[] image_in, int width_in, int height_in, int step_in, 
            cvip_connectivity connectivity_in, ref cv_roi roi_in);
        /// <summary>
        /// Array overload of byte labelling. ccmap_out has no size argument, so allocate it for the
        /// whole image. roi_in is passed by ref, so the library may update the caller's ROI.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCLabel_byte(int ip_ind_in, int[] ccmap_out, byte[] bin_image_in,
            byte[] image_in, int width_in, int height_in, int step_in,
            cvip_connectivity connectivity_in, ref cv_roi roi_in);

        /// <summary>
        /// Takes only the tool index, so it counts the components from the last labelling on that
        /// index. This count bounds cc_ind_in for every per-component getter that follows.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGet_NCC(int ip_ind_in, ref int ncc_out);

        /// <summary>
        /// Returns one component's bounding box as origin plus size, through four ref ints. Each of
        /// them must be an assigned variable before the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetBounds(int ip_ind_in, int cc_ind_in,
                        ref int u0_out, ref int v0_out, ref int width_out, ref int height_out);

        /// <summary>
        /// Returns the area as an int through ref, while the centroid and mean getters return
        /// floats.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetArea(int ip_ind_in, int cc_ind_in, ref int area_out);

        /// <summary>
        /// Follows the same calling pattern as CVIP_CCGetArea: a component index in and one int out
        /// through ref.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetPerimeter(int ip_ind_in, int cc_ind_in, ref int perimeter_out);

        /// <summary>
        /// The centroid is a float, so it can fall between pixels; a component covering columns 10
        /// and 11 equally, for example, has its u centroid at 10.5.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetCentroid(int ip_ind_in, int cc_ind_in,
                   ref float centroid_u_out, ref float centroid_v_out);

        /// <summary>
        /// Returns the centroid and two axis vectors in one call, six ref floats in all, so it can
        /// replace CVIP_CCGetCentroid when the orientation is also needed. For a round component
        /// the axes are not unique, so their directions can vary.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetCentroidAndPrincipalAxes(int ip_ind_in, int cc_ind_in,
                    ref float centroid_u_out, ref float centroid_v_out,
                    ref float axis1_u_out, ref float axis1_v_out,
                    ref float axis2_u_out, ref float axis2_v_out);

        /// <summary>
        /// Returns one float mean per call; to read every component, loop over the indices bounded
        /// by CVIP_CCGet_NCC.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CCGetMeanValue(int ip_ind_in, int cc_ind_in, ref float mean_v_out);

        /// <summary>
        /// Array overload of chessboard extraction with explicit parameters. cb_params_in is passed
        /// by ref, so a struct filled by CVIP_SetDefaultChessboardFeatureExtractionParameters can
        /// be adjusted and passed straight in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformChessboardFeatureExtraction(int ip_ind_in,
                        byte[] I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        ref cvip_chessboard_features_detection_parameters cb_params_in);

        /// <summary>
        /// Pointer overload with the same parameter struct; the image buffer must stay fixed while
        /// the call runs.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformChessboardFeatureExtraction(int ip_ind_in,
                        byte* I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        ref cvip_chessboard_features_detection_parameters cb_params_in);

        /// <summary>
        /// Variant without a parameter struct. n_cols_in and n_rows_in are C# optional arguments,
        /// so leaving them out passes -1 for each. Optional values are compiled into the caller, so
        /// a changed default reaches only callers that are recompiled.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformChessboardFeatureExtractionNoParameters(int ip_ind_in,
                        byte* I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        int n_cols_in = -1, int n_rows_in = -1);

        /// <summary>
        /// Array overload of the parameterless extraction, with the same -1 defaults for both board
        /// counts.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformChessboardFeatureExtractionNoParameters(int ip_ind_in,
                        byte[] I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        int n_cols_in = -1, int n_rows_in = -1);

        /// <summary>
        /// Telecentric variant with the same arguments and defaults as the parameterless
        /// extraction, so the two can be swapped at a single call site.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_PerformChessboardFeatureExtractionNoParametersTelecentric(int ip_ind_in,
                        byte* I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        int n_cols_in = -1, int n_rows_in = -1);

        /// <summary>
        /// Array overload of the telecentric variant; the array is pinned for the call, and the -1
        /// defaults apply as above.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_PerformChessboardFeatureExtractionNoParametersTelecentric(int ip_ind_in,
                        byte[] I_in,
                        int width_in, int height_in, int depth_in, int step_in,
                        cv_pixel_format format_in,
                        int n_cols_in = -1, int n_rows_in = -1);

        /// <summary>
        /// Returns the number of features from the last extraction on this index. Use it to size
        /// all four arrays of CVIP_GetChessboardFeatures, for example 48 entries each for 48
        /// features.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetNChessboardFeatures(int ip_ind_in, ref int n_out);

        /// <summary>
        /// Returns coordinates in ff_uu_out and ff_vv_out and integer grid labels in labels_uu_out
        /// and labels_vv_out. These are the same four kinds of array that CVTC_PerformCalibration
        /// and CVPH_PerformIntrinsicCalibration take. Features from several plate positions can
        /// therefore be appended into one set, with nn_ff holding each position's count.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_GetChessboardFeatures(int ip_ind_in,
                                                 double[] ff_uu_out, double[] ff_vv_out,
                                                 int[] labels_uu_out, int[] labels_vv_out);


        /// <summary>
        /// Fills cb_params_out through ref, so the struct must already be a declared variable. The
        /// filled copy is a starting point for the parameterised extraction calls.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_SetDefaultChessboardFeatureExtractionParameters(int ip_ind_in,
                                                    ref cvip_chessboard_features_detection_parameters cb_params_out);


        /// <summary>
        /// Detects vertical stripes on a fixed image pointer, with pars passed by ref. The getters
        /// that follow take no image, so the results stay with the tool and are read back through
        /// them.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_LAZDetectVerticalStripes(int ip_ind_in,
                                        byte* I,
                                        int width, int height, int depth, int step,
                                        cv_pixel_format format,
                                        ref cvip_laz_detection_parameters pars);

        /// <summary>
        /// Horizontal counterpart with the same signature; both detections share the getter pair
        /// that follows.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_LAZDetectHorizontalStripes(int ip_ind_in,
                                        byte* I,
                                        int width, int height, int depth, int step,
                                        cv_pixel_format format,
                                        ref cvip_laz_detection_parameters pars);

        /// <summary>
        /// No EntryPoint is set, so the method name is the export name looked up at the first call.
        /// Renaming this method in any way would make that lookup fail with
        /// EntryPointNotFoundException. nstripes and overall_npp size the arrays of the next call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_LAZGetSripesInfos(int ip_ind_in,
                                          ref int nstripes, ref int overall_npp);

        /// <summary>
        /// Uses the same flat layout as the edge getters: overall_npp entries in stripes_uu and
        /// stripes_vv, and nstripes entries in stripes_lengths. Its name is also the export name,
        /// so it must stay exactly as written.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_LAZGetSripes(int ip_ind_in,
                                     double[] stripes_uu, double[] stripes_vv,
                                     int[] stripes_lengths);


        // SINGLE-CHANNEL IMAGE CLASS

        //Sets a mask on the image
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_SetMask(int ip_ind_in, byte[] mask_in);

        //Resets the mask on the image
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ResetMask(int ip_ind_in);


        //Warps an image using four points
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_WarpImage_Byte(int ip_ind_in,
                                byte* wimage_out, int wi_width_in, int wi_height_in, int wi_step_in,
                                byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                                float[] p1_in, float[] p2_in, float[] p3_in, float[] p4_in,
                                cvip_interp_type itype_in);

        //overload for C#, pass image in byte[]
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_WarpImage_Byte(int ip_ind_in,
                                byte[] wimage_out,  int wi_width_in, int wi_height_in, int wi_step_in,
                                byte[] image_in,  int width_in, int height_in, int depth_in, int step_in,
                                float[] p1_in, float[] p2_in, float[] p3_in, float[] p4_in,
                                cvip_interp_type itype_in);

        //Resizes an image
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ResizeImage_Byte(int ip_ind_in,
                            byte* r_image_out,
                            byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                            int r_width_in, int r_height_in, int r_step_in,
                            cvip_interp_type itype_in);

        /// <summary>
        /// Array overload of resize. The output layout is given separately by r_width_in,
        /// r_height_in and r_step_in, so r_image_out needs room for r_height_in rows of r_step_in
        /// bytes. A 320 by 240 8-bit target with step 320, for example, needs 76800 bytes.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ResizeImage_Byte(int ip_ind_in,
                            byte[] r_image_out,
                            byte[] image_in, int width_in, int height_in, int depth_in, int step_in,
                            int r_width_in, int r_height_in, int r_step_in,
                            cvip_interp_type itype_in);

        // Crops an image
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_CropImage_Byte(int ip_ind_in,
                            byte* c_image_out,
                            byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                            int c_step_in,
                            cv_roi crop_roi_in);

        /// <summary>
        /// crop_roi_in is passed by value, unlike the ref ROI of most calls, so the library gets a
        /// copy and any change it makes does not come back. The crop size comes from the ROI, while
        /// c_step_in gives the row step of c_image_out.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CropImage_Byte(int ip_ind_in,
                            byte[] c_image_out,
                            byte[] image_in, int width_in, int height_in, int depth_in, int step_in,
                            int c_step_in,
                            cv_roi crop_roi_in);


        /// <summary>
        /// Pointer overload returning mean and standard deviation inside roi_in. mean_out and
        /// std_out are ref, so both must be assigned, for example to 0, before the call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ComputeMeanStdOnImage(ref double mean_out, ref double std_out,
                                    byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                                    cv_pixel_format format_in,
                                    ref cv_roi roi_in);

        /// <summary>
        /// Array overload of the mean and deviation computation, with the same ROI restriction and
        /// the same two ref outputs.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeMeanStdOnImage(ref double mean_out, ref double std_out,
                                    byte[] image_in, int width_in, int height_in, int depth_in, int step_in,
                                    cv_pixel_format format_in,
                                    ref cv_roi roi_in);


        //Computes the sharpness value for an image based on the
        //specified algorithm
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeImageSharpness(int ip_ind_in,
                                ref double sharpness_out,
                                byte[] image_in, int width_in, int height_in, int depth_in, int step_in,
                                cv_pixel_format format_in,
                                cvip_sharpness_algorithm alg_in, ref cv_roi roi_in);

        /// <summary>
        /// Pointer overload of the sharpness measure, where alg_in selects the algorithm. Values
        /// from different algorithms need not share a scale, so compare results only within one
        /// choice of alg_in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ComputeImageSharpness(int ip_ind_in,
                                ref double sharpness_out,
                                byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                                cv_pixel_format format_in,
                                cvip_sharpness_algorithm alg_in, ref cv_roi roi_in);

        /// <summary>
        /// Converts between two pixel formats, with separate source and target steps. image_out has
        /// no size argument, so it must be allocated for height_in rows of new_step_in bytes.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ChangeImageFormat(byte[] image_out,
                                byte[] image_in, int width_in, int height_in, int depth_in, int step_in,
                                cv_pixel_format format_in, cv_pixel_format new_format_in, int new_step_in);

        /// <summary>
        /// Pointer overload of the format change; unlike most calls it takes no tool index.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ChangeImageFormat(byte* image_out,
                                byte* image_in, int width_in, int height_in, int depth_in, int step_in,
                                cv_pixel_format format_in, cv_pixel_format new_format_in, int new_step_in);

        // Computes the average image over a given set  of consecutive images
        [DllImport("CVTOOLSlib.dll")]
        public static unsafe extern cv_return CVIP_ComputeAverageImage(int ip_id_in,
                                byte* avg_image_out,
                                byte*[] sample_images_in,
                                int height_in, int step_in,
                                int n_sample_images);

        /// <summary>
        /// Updates avg_image_in_out in place from one new image, so the running average is held in
        /// the caller's buffer and must be kept between calls. n_sample_images is passed again on
        /// every call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_UpdateMovingAverageImage(int ip_id_in,
                                byte* avg_image_in_out,
                                byte* image_in,
                                int height_in, int step_in,
                                int n_sample_images);

        /// <summary>
        /// Pointer overload that averages the image along the segment from p1_in to p2_in, with
        /// itype_in choosing how values between pixels are read.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ComputeImageLineAverage(ref double avg_val_out,
                                    byte* image_in, int width_in, int height_in, int step_in,
                                    double[] p1_in, double[] p2_in,
                                    cvip_interp_type itype_in);
        /// <summary>
        /// Array overload of the line average; its end points are double arrays, while the window
        /// average below takes float arrays.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeImageLineAverage(ref double avg_val_out,
                                    byte[] image_in, int width_in, int height_in, int step_in,
                                    double[] p1_in, double[] p2_in,
                                    cvip_interp_type itype_in);

        // Computes the average on a sample window on the image
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeImageWindowAverage(int ip_id_in,
                                    double[] avg_vals_out,
                                    byte[] image_in, int width_in, int height_in, int step_in,
                                    float[] p1_in, float[] p2_in, int avg_width_in,
                                    cvip_interp_type itype_in);

        /// <summary>
        /// Averages under a mask at each of npp edge points, so avg_vals_out needs npp entries. The
        /// mask is described by mask_width and mask_height, the same two sizes
        /// CVIP_CreateEllipticalBinaryMask and CVIP_CreatePolygonalBinaryMask take.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ComputeAverageWithMaskOnEdge(int ip_id_in,
                                    double[] avg_vals_out,
                                    byte[] image_in,
                                    int width_in, int height_in, int step_in,
                                    double[] uu_in, double[] vv_in, int npp,
                                    byte[] mask_in,
                                    int mask_width, int mask_height);

        // Returns a binary elliptical mask
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CreateEllipticalBinaryMask(byte[] mask_out, int mask_width_in, int mask_height_in);

        // Returns a binary polygonal mask
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CreatePolygonalBinaryMask(byte[] mask_out, int mask_width_in, int mask_height_in,
            double[] uu, double[] vv, int npp);

        /// <summary>
        /// Pointer overload for the image only; mask_in and avg_vals_out stay managed arrays pinned
        /// by the marshaller.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ComputeAverageWithMaskOnEdge(int ip_id_in,
                                    double[] avg_vals_out,
                                    byte* image_in,
                                    int width_in, int height_in, int step_in,
                                    double[] uu_in, double[] vv_in, int npp,
                                    byte[] mask_in,
                                    int mask_width, int mask_height);


        /// <summary>
        /// Downsamples out of place: the output arrays are separate, and n_edges_out reports how
        /// many edges they hold. An edge of 100 points with sample_period_in 10 keeps about 10
        /// points, so output arrays sized like the input leave enough room.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_DownSampleEdgesPoints(double[] uu_out, double[] vv_out,
                                    int[] edges_lengths_out, ref int n_edges_out,
                                    double[] uu_in, double[] vv_in,
                                    int[] edge_lengths_in, int n_edges_in,
                                    int sample_period_in);

        /// <summary>
        /// Compares two images that share one layout and returns a single double through ref.
        /// pars_in is passed by value, so the library reads a copy of the struct.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_CheckImageVariation(int ip_ind_in, ref double variation_quantity_out,
                                byte* image1_in, byte* image2_in,
                                int width_in, int height_in, int depth_in, int step_in,
                                cvip_image_variation_parameters pars_in);

        /// <summary>
        /// Array overload of the variation check, with the same by-value parameter struct.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_CheckImageVariation(int ip_ind_in, ref double variation_quantity_out,
                                byte[] image1_in, byte[] image2_in,
                                int width_in, int height_in, int depth_in, int step_in,
                                cvip_image_variation_parameters pars_in);

        //Image 3x3 filter starting from byte image and producing float image
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ImFilter3x3_inByte_outFloat(int ip_id_in, 
            float* im_out, byte* im_in,
            int width_in, int height_in, int im_in_step, int im_out_step,
            float[] ker_3x3);
        /// <summary>
        /// Array overload of the byte-to-float 3x3 filter. The input and output steps are separate
        /// because one image holds bytes and the other floats. ker_3x3 holds nine coefficients and
        /// can come from CVIP_Get3x3Kernel.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ImFilter3x3_inByte_outFloat(int ip_id_in, 
            float[] im_out, byte[] im_in,
            int width_in, int height_in, int im_in_step, int im_out_step,
            float[] ker_3x3);

        //Image 3x3 filter starting from float image and producing a float image
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ImFilter3x3_inFloat_outFloat(int ip_id_in, 
            float* im_out, float* im_in,
            int width_in, int height_in, int im_in_step, int im_out_step,
            float[] ker_3x3);
        /// <summary>
        /// Float-to-float filter, so the output of one pass can be filtered again without
        /// converting back to bytes; it takes the same nine-coefficient kernel array.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ImFilter3x3_inFloat_outFloat(int ip_id_in, 
            float[] im_out, float[] im_in,
            int width_in, int height_in, int im_in_step, int im_out_step,
            float[] ker_3x3);

        /// <summary>
        /// Writes a predefined kernel into ker_out, which must have room for the nine floats of a
        /// 3x3 kernel.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_Get3x3Kernel(float* ker_out, ker3x3_type ktype_in);
        /// <summary>
        /// Array overload of the kernel getter: pass new float[9], and the pinned array receives
        /// the kernel.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_Get3x3Kernel(float[] ker_out, ker3x3_type ktype_in);

        /// <summary>
        /// Converts a float image back to bytes, with ctype choosing how float values are brought
        /// into the byte range; this is the last step after the float filters.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIP_ImConvertFloatToByte(int ip_id_in, byte* im_out, float* im_in,
                            int width_in, int height_in, int im_in_step, int im_out_step,
                            cv_float_to_byte_conversion_type ctype);
        /// <summary>
        /// Array overload of the float-to-byte conversion, with separate input and output steps.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIP_ImConvertFloatToByte(int ip_id_in, byte[] im_out, float[] im_in,
                            int width_in, int height_in, int im_in_step, int im_out_step,
                            cv_float_to_byte_conversion_type ctype);

       // TESSELLATION BASED COUNTING CLASS
        //Automatically computes the tessellation anchor on a rectified image
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIPTSL_ComputeTessellationAnchorOnImage(int iptsl_id_in,
                                            double[] p0_out, double[] p1_out, double[] p2_out, 
                                            byte* Image_in, int width_in, int height_in,
                                             ref tsl_parameters tsl_pars_in);

        //Generates the parallelogram tessellation using three anchor points
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GenerateTessellationWithAnchor(int iptsl_id_in,
                                            double[] anchor_p0, double[] anchor_p1, double[] anchor_p2,
                                            int width, int height);


        // Returns the number of tessellation cells used in manual tessellation based counting
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GetNManualTessels(int iptsl_id_in, ref int n_out);

        // Returns the tessels used in manual tessellation based counting
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GetManualTessels(int iptsl_id_in, tsl_mcell[] tsls_out);

        // Returns the tessels used in manual tessellation based counting
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GetManualTessel(int iptsl_id_in, ref tsl_mcell tsl_out, int tsl_ind);

        //Computes the votes for all the tessels based on a circular mask
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIPTSL_ComputeManualTessellationVotesCircMask(int iptsl_id_in,
                                            double[] votes_out,
                                            tsl_mcell[] tsls_in, int ntsls, byte* Im, int width, int height,
                                            double[] anchor_p0, double[] anchor_p1, double[] anchor_p2,
                                            double mask_radius);

        // As above, supplying a settings file
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVIPTSL_ComputeManualTessellationVotesCircMaskSettingsFile(int iptsl_id_in,
                                            byte* RectIm, int width, int height,
                                            byte[] settings_filename);

        //Loads manual tessellation and mask data from a settings file
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_LoadManualTessellationCircMask(int iptsl_id_in,
                                            byte[] settings_filename);

        // Gets the votes returned by counter
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GetManualTesselVotes(int iptsl_id_in,
                                     double[] votes_out);

        // Gets the vote for a given tessel
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVIPTSL_GetManualTesselVote(int iptsl_id_in,
                                        ref double vote_out,
                                        int tsl_ind_in);






        // PATTERN MATCHING CLASS
        // Learns a new model
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnNewModel(int pm_ind_in, ref int new_model_id_out,
                                        double[] pp_in, int[] pp_lengths_in,
                                        int npp_in, int nedges_in,
                                        ref cvpm_learn_parameters lpars);

        // Learns the given model
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnModel(int pm_ind_in, int model_ind,
                                    double[] pp, int[] pp_lengths,
                                    int npp, int nedges,
                                    ref cvpm_learn_parameters lpars);

        // Given some uu and vv
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnNewModel_UV(int pm_ind_in, ref int new_model_id_out,
                                        double[] uu_in, double[] vv_in, 
                                        int[] pp_lengths_in,
                                        int npp_in, int nedges_in,
                                        ref cvpm_learn_parameters lpars);

        // Learns a new model with normals
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnNewModelWithNormals(int pm_ind_in, ref int new_model_id_out,
                                         double[] uu_in, double[] vv_in,
                                         double[] nuu_in, double[] nvv_in,
                                         int[] pp_lengths_in,
                                         int npp_in, int nedges_in,
                                         ref cvpm_learn_parameters lpars);

        // for given uu and vv
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnModel_UV(int pm_ind_in, int model_ind,
                                     double[] uu_in, double[] vv_in, int[] pp_lengths,
                                     int npp, int nedges,
                                     ref cvpm_learn_parameters lpars);

        // Learns the given model with normals
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LearnModelWithNormals(int pm_ind_in, int model_ind,
                                         double[] uu_in, double[] vv_in,
                                         double[] nuu_in, double[] nvv_in,
                                         int[] pp_lengths,
                                         int npp, int nedges,
                                         ref cvpm_learn_parameters lpars);

        // Clears the given model
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_ClearModel(int pm_ind_in, int model_ind);

        // Gets model ROI
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetModelROI(int pm_ind_in, int model_ind,
                                   ref int u0_out, ref int v0_out,
                                   ref int width_out, ref int height_out);

        // Loads a model from file
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LoadModel(int pm_ind_in, int model_ind, byte[] filename);

        // Saves a model to file
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_SaveModel(int pm_ind_in, int model_ind, byte[] filename);

        // Loads a new model from file
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_LoadNewModel(int pm_ind_in, ref int new_model_id_out,
                                      byte[] filename);

        // Gets the number of created models
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetNModels(int pm_ind_in, ref int n);


        /// <summary>
        /// Matches against edges in the layout CVIP_GetEdges_PP produces: points in pp and per-edge
        /// lengths, npp points over nedges edges. mpars is passed by value, so the library receives
        /// a copy. Matches are read back afterwards with CVPM_GetNMatches and CVPM_GetMatch.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_MatchModel(int pm_ind_in, int model_ind,
                                    double[] pp, int[] pp_lengths, int npp, int nedges,
                                    cvpm_match_parameters mpars);

        /// <summary>
        /// Same as CVPM_MatchModel, but with coordinates split into uu and vv, the layout
        /// CVIP_GetEdges produces.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_MatchModel_UV(int pm_ind_in, int model_ind,
                                     double[] uu, double[] vv, int[] pp_lengths,
                                     int npp, int nedges,
                                     cvpm_match_parameters mpars);

        /// <summary>
        /// Adds per-point normals in nuu and nvv, sized like uu and vv, which is the layout
        /// CVIP_GetNormals returns.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_MatchModelWithNormals(int pm_ind_in, int model_ind,
                                         double[] uu, double[] vv,
                                         double[] nuu, double[] nvv,
                                         int[] pp_lengths, int npp, int nedges,
                                         cvpm_match_parameters mpars);

        // Obtain the number of matches
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetNMatches(int pm_ind_in, int model_ind, ref int nmatches_out);

        /// <summary>
        /// Reads one match by index: angle, translation, scale, a transform H and a score. The four
        /// scalars are ref doubles that must be assigned beforehand, while T_out and H_out are
        /// caller-sized arrays. H_out is the kind of array CVPM_TransformPoints takes as H_in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetMatch(int pm_ind_in, int model_ind, int match_ind,
                                ref double alpha_rad_out,
                                double[] T_out,
                                ref double scale_out,
                                double[] H_out,
                                ref double score_out);

        /// <summary>
        /// Returns counts for the model's stored edges. They size pp_out and edges_lengths_out of
        /// CVPM_GetModelEdges, the same way CVIP_GetEdgesInfos sizes the image edge getters.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetModelEdgesInfos(int pm_ind_in, int model_ind,
                                         ref int n_edges_out, ref int overall_n_points_out);

        /// <summary>
        /// Returns the model edges in the combined pp layout; CVPM_GetModelEdges_UV returns them
        /// split into uu and vv.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetModelEdges(int pm_ind_in, int model_ind,
                                    double[] pp_out, int[] edges_lengths_out);

        // Given model and edges
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetModelEdges_UV(int pm_ind_in, int model_id_in,
                                        double[] uu_out, double[] vv_out, int[] edges_lengths_out);

        // Obtain the center of a given model
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_GetModelCenter(int pm_ind_in, int model_ind, double[] center_out);

        // Transforms given points
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPM_TransformPoints(int pm_ind_in,
                                        double[] tpp_out, double[] pp_in, int npp_in,
                                        double[] H_in);


        // CAMERA CALIBRATION TOOLS CLASS


        // Performs the camera calibration by using a n-positions calibration plate
        // NEW CALIBRATION
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCalibration(int tc_ind_in,
                                        double[] ff_uu, double[] ff_vv,
                                        int[] ll_uu, int[] ll_vv,
                                        int[] nn_ff, int n_positions,
                                        ref cvtc_calibration_parameters tc_cal_params);

        // CORRECTION NET
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCalibrationCorrectionNet(int tc_ind_in,
                                                 double[] ff_uu, double[] ff_vv,
                                                 int[] ll_uu, int[] ll_vv,
                                                 int[] nn_ff, int n_positions, double f2f_distance);

        // ADVANCED CORRECTION NET
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCalibration_Spline(int tc_ind_in,
                                                 double[] ff_uu_in, double[] ff_vv_in,
                                                 int[] ll_uu_in, int[] ll_vv_in,
                                                 int[] nn_ff_in, int n_positions_in, double f2f_distance);

        // GET RESIDUAL ERROR MAP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_GetResidualCalibrationErrorMap(int tc_ind_in, byte[] map_out,
                                                       byte[] color_palette_out,
                                                       ref double min_error_out, ref double max_error_out,
                                                       ref double avg_error_out);

        // GET INITIAL ERROR MAP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_GetInitialErrorMap(int tc_ind_in, byte[] map_out,
                                                byte[] color_palette_out,
                                                ref double min_error_out, ref double max_error_out,
                                                ref double avg_error_out);

        // GET RESIDUAL ERROR MAP MM
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_GetResidualCalibrationErrorMapMM(int tc_ind_in, byte[] map_out,
                                                       byte[] color_palette_out,
                                                       ref double min_error_out, ref double max_error_out,
                                                       ref double avg_error_out);

        // GET INITIAL ERROR MAP MM
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_GetInitialErrorMapMM(int tc_ind_in, byte[] map_out,
                                                byte[] color_palette_out,
                                                ref double min_error_out, ref double max_error_out,
                                                ref double avg_error_out);


        // SAVE CALIBRATION DATA
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_SaveCalibrationData(int tc_ind_in, byte[] filename_in);

        // LOAD CALIBRATION DATA
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_LoadCalibrationData(int tc_ind_in, byte[] filename_in);

        // PERFORM POINT CALIBRATION UPIX-CPIX
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionUPIXtoCPIX(int tc_ind_in, double[] cuu_out, double[] cvv_out,
                                                     double[] uu_in, double[] vv_in, int npp_in);

        // PERFORM POINT CALIBRATION UPIX-CPIX PP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionUPIXtoCPIX_PP(int tc_ind_in, double[] pp_out, double[] pp_in, int npp_in);

        // PERFORM POINT CALIBRATION UPIX-CMM
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionUPIXtoCMM(int tc_ind_in, double[] cxx_out, double[] cyy_out,
                                                    double[] uu_in, double[] vv_in, int npp_in);

        // PERFORM POINT CALIBRATION UPIX-CMM PP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionUPIXtoCMM_PP(int tc_ind_in, double[] pp_out, double[] pp_in, int npp_in);

        // PERFORM POINT CALIBRATION CMM-CPIX
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionCMMtoCPIX(int tc_ind_in, double[] cuu_out, double[] cvv_out,
                                                    double[] cxx_in, double[] cyy_in, int npp_in);

        // PERFORM POINT CALIBRATION CMM-CPIX PP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionCMMtoCPIX_PP(int tc_ind_in, double[] pp_out, double[] pp_in, int npp_in);

        // PERFORM POINT CALIBRATION CPIX-CMM
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionCPIXtoCMM(int tc_ind_in, double[] cxx_out, double[] cyy_out,
                                                    double[] cuu_in, double[] cvv_in, int npp_in);

        // PERFORM POINT CALIBRATION CPIX-CMM PP
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformCorrectionCPIXtoCMM_PP(int tc_ind_in, double[] pp_out, double[] pp_in, int npp_in);

        // PERFORM IMAGE CALIBRATION
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformImageCorrection(int tc_ind_in, byte[] CI_out, byte[] I_in,
                                                int width_in, int height_in, int depth_in, int step_in);
        /// <summary>
        /// Pointer overload of the image correction. CI_out and I_in share one width, height, depth
        /// and step, so the corrected image keeps the input's layout.
        /// CVTC_PerformImageCorrectionInitialization takes the same four sizes without an image, so
        /// it can prepare for that layout before the first correction.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVTC_PerformImageCorrection(int tc_ind_in, byte* CI_out, byte* I_in,
                                                int width_in, int height_in, int depth_in, int step_in);


        // PERFORM IMAGE CALIBRATION INITIALIZATION
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_PerformImageCorrectionInitialization(int tc_ind_in,
                                                 int width_in, int height_in, int depth_in, int step_in);


        // Returns the intrinsic parameter matrix (3x3)
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVTC_GetIntrinsicParameterMatrix(int tc_ind_in, double[] A_out);

        /// <summary>
        /// Works directly on the image pointer, using the segment from p1 to p2 and a width value,
        /// and returns a single double in k_out.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVMETRIC_IntersectImageBorder(int metric_ind_in, ref double k_out,
                        byte* I_in, int width_in, int height_in,
                        double[] p1, double[] p2,
                        double width);

        /// <summary>
        /// Runs the same search on edges passed with the call (ed_pp_in with ed_lengths_in over
        /// nedges_in edges), so it does not depend on an earlier CVMETRIC_SetEdges.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_IntersectImageBorder_Edge(int metric_ind_in, ref double k_out,
                          double[] ed_pp_in, int[] ed_lengths_in, int nedges_in,
                          double[] p1_in, double[] p2_in, double width_in);

        /// <summary>
        /// Takes no edges and no image, so it works on the edges stored with CVMETRIC_SetEdges or
        /// CVMETRIC_SetEdges_PP for this index. It returns the crossing as two ref doubles.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_IntersectImageBorder_EdgePreSet(int metric_ind_in, ref double int_px_out, ref double int_py_out,
                        double[] p1_in, double[] p2_in);

        /// <summary>
        /// Fits a line from the image and returns it as a point p0_out and a direction v_out, the
        /// point-and-direction form that the angle, distance and intersection calls take.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVMETRIC_FitBorderLine(int metric_ind_in, double[] p0_out, double[] v_out,
                        byte* I_in, int width_in, int height_in,
                        double[] p1, double[] p2,
                        double width);

        /// <summary>
        /// Image-based circle fit. The seed circle and width_in come in by value, and the result
        /// comes out through center_out and a ref radius.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVMETRIC_FitBorderCircle(int metric_ind_in, double[] center_out, ref double radius_out,
                byte* I_in, int imwidth_in, int imheight_in,
                double[] center_in, double radius_in,
                double width_in);

        /// <summary>
        /// Fits a circle to npp_in points with no tool index; defining a circle needs at least
        /// three points that are not on one line.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitCircle(double[] center_out, ref double radius_out,
                  double[] xx_in, double[] yy_in, int npp_in);

        /// <summary>
        /// Fits a line to npp_in points, which needs at least two distinct points. The result is a
        /// point and a direction rather than a slope, so vertical lines are representable.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitLine(double[] P0_out, double[] V_out,
               double[] xx_in, double[] yy_in, int npp_in);

        /// <summary>
        /// Line fit on edges passed with the call. Here the edge arguments come last, whereas
        /// CVMETRIC_IntersectImageBorder_Edge takes them before the segment.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderLine_Edge(int metric_ind_in, double[] p0_out, double[] v_out,
                double[] p1_in, double[] p2_in,
                double width_in,
                double[] ed_pp_in, int[] ed_lengths_in, int nedges_in);

        /// <summary>
        /// Circle fit seeded with a center and radius, on edges passed with the call rather than
        /// stored ones.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderCircle_Edge(int metric_ind_in, double[] center_out, ref double radius_out,
                double[] center_in, double radius_in, double width_in,
                double[] ed_pp_in, int[] ed_lengths_in, int nedges_in);

        /// <summary>
        /// Stores edges in the library for metric_ind_in, so the EdgePreSet calls can reuse them
        /// without passing them again. lengths_in must sum to npp_in: lengths {4, 6} over 2 edges
        /// give npp_in = 10, with 10 entries in uu_in and vv_in.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_SetEdges(int metric_ind_in,
                            double[] uu_in, double[] vv_in, int[] lengths_in, int nedges_in, int npp_in);

        /// <summary>
        /// Same as CVMETRIC_SetEdges, but with both coordinates in the single pp_in array.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_SetEdges_PP(int metric_ind_in,
                            double[] pp_in, int[] lengths_in, int nedges_in, int npp_in);

        /// <summary>
        /// Line fit on the stored edges. etype selects the estimation method and is the same enum
        /// the other EdgePreSet and OnBorder fits take.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderLine_EdgePreSet(int metric_ind_in, double[] p0_out, double[] v_out,
                            double[] p1_in, double[] p2_in, double width_in,
                            cvmetric_estimation_type etype);

        /// <summary>
        /// Circle fit on the stored edges, guided by four point arrays and p_width_in rather than
        /// by a seed circle.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderCircle_EdgePreSet(int metric_ind_in, double[] center_out, ref double radius_out,
                      double[] p1_in, double[] p2_in, double[] p3_in, double[] p4_in, double[] p_width_in,
                      cvmetric_estimation_type etype);

        /// <summary>
        /// Like the previous fit, but it also returns minimum and maximum radii besides the
        /// best-fit one: four outputs counting the center, three of them ref doubles.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderCircle_EdgePreSet_MINMAX(int metric_ind_in, double[] center_out,
                      ref double radius_bf_out, ref double min_radius_out, ref double max_radius_out,
                      double[] p1_in, double[] p2_in, double[] p3_in, double[] p4_in, double[] p_width_in,
                      cvmetric_estimation_type etype);

        /// <summary>
        /// Computes the angle between two lines in point-and-direction form, as the line fits
        /// produce them. It also writes direction vectors v1_out and v2_out and a crossing point
        /// int_p_out, with P_ref as a reference point. Parallel lines have no crossing point.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_ComputeAngleBetweenLines(int metric_ind_in, ref double angle_out,
                            double[] v1_out, double[] v2_out, double[] int_p_out,
                            double[] p1_in, double[] v1_in, double[] p2_in, double[] v2_in,
                            double[] P_ref);

        /// <summary>
        /// Computes the distance between two lines in point-and-direction form and returns one
        /// point on each line in int_p1_out and int_p2_out, with P_ref as a reference point.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_ComputeDistanceBetweenLines(int metric_ind_in, ref double dist_out,
                            double[] int_p1_out, double[] int_p2_out,
                            double[] p1_in, double[] v1_in,
                            double[] p2_in, double[] v2_in,
                            double[] P_ref);

        /// <summary>
        /// Returns three lines at once (best fit, minimum and maximum), each as a point and a
        /// direction, which makes six caller-allocated arrays. direction_v_in supplies a direction
        /// for the fit.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitLineOnBorder(int metric_ind_in,
                    double[] P0_bf_line_out, double[] v_bf_line_out,
                    double[] P0_min_line_out, double[] v_min_line_out,
                    double[] P0_max_line_out, double[] v_max_line_out,
                    double[] uu_in, double[] vv_in, int npp_in, double[] direction_v_in,
                    cvmetric_estimation_type etype);

        /// <summary>
        /// Circle counterpart of the border line fit: from npp_in points it returns a best-fit
        /// center and radius plus minimum and maximum radii.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitCircleOnBorder(int metric_ind_in,
                    double[] center_bf_out, ref double radius_bf_out,
                    ref double radius_min_out, ref double radius_max_out,
                    double[] uu_in, double[] vv_in, int npp_in,
                    cvmetric_estimation_type etype);

        /// <summary>
        /// force_inner_border is a C# bool with no MarshalAs, so it is marshalled as a 4-byte Win32
        /// BOOL. The three ref ints return an edge index and the first and last point indices of
        /// the chosen portion.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_SelectBorderPortion(int metric_ind_in,
                        ref int edge_ind_out, ref int first_p_ind_out, ref int last_p_ind_out,
                        double[] segment1_p1_in, double[] segment1_p2_in, double[] segment2_p1_in, double[] segment2_p2_in,
                        bool force_inner_border);

        //Given a reference line finds the nearest and the farthest points from the line respectively.
        //Optionally a direction vector can be specified to specify which direction to look for.
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FindNearestAndFarthestPointsFromLine(int metric_ind_in,
                                    ref int nearest_p_ind_out,
                                    ref int farthest_p_ind_out,
                                    double[] uu_in, double[] vv_in, int npp_in,
                                    double[] ref_line_v_in, double[] ref_line_P0_in,
                                    double[] direction_v_in);

        //Compares two border
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_CompareBorders(int metric_ind_in,
                            double[] ref_border_normals_uu_out,
                             double[] ref_border_normals_vv_out,
                             double[] ref_border_distances_out,
                             double[] ref_border_uu_in,
                             double[] ref_border_vv_in,
                             int ref_npp,
                             double[] sample_border_uu_in,
                             double[] sample_border_vv_in,
                             int sample_npp);

        //Gets the number of fitting inliers from the fitting algorithms
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_GetFittingInliers(int metric_ind_in,
                     ref int n_inliers_out);

        /// <summary>
        /// Fits an ellipse to npp_in points, which needs at least five points in general position.
        /// It returns a center, two half axes and a rotation angle.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitEllipse(double[] center_out,
                    ref double h_maj_axis_out, ref double h_min_axis_out, ref double rot_angle_out,
                    double[] uu_in, double[] vv_in, int npp_in,
                    cvmetric_estimation_type etype);

        /// <summary>
        /// Takes the ellipse in the same form CVMETRIC_FitEllipse returns, so fitted values can be
        /// passed straight in; it measures one point per call.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_EllipsePointDistance(ref double dist_out,
                                   double[] center_in,
                                   double h_maj_axis_in,
                                   double h_min_axis_in,
                                   double rot_angle_in,
                                   double u_in, double v_in);

        /// <summary>
        /// Ellipse fit on the stored edges, seeded with a reference ellipse in the same center,
        /// half-axes and angle form that it returns.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderEllipse_EdgePreSet(int metric_ind_in, double[] center_out,
                             ref double h_maj_axis_out, ref double h_min_axis_out, ref double rot_angle_out,
                             double[] ref_center_in,
                              double ref_half_maj_axis_in, double ref_half_min_axis_in, double ref_rot_angle_in,
                             double width_in,
                            cvmetric_estimation_type etype);

        /// <summary>
        /// Second ellipse fit on the stored edges, seeded by three point arrays and a width array
        /// instead of a reference ellipse.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitBorderEllipse_EdgePreSet2(int metric_ind_in, double[] center_out,
                            ref double h_maj_axis_out, ref double h_min_axis_out,
                            ref double rot_angle_out,
                            double[] p1_in, double[] p2_in, double[] p3_in, double[] p_width_in,
                            cvmetric_estimation_type etype);

        /// <summary>
        /// Fits two circles that share one radius, returned as two centers and a single ref radius,
        /// from the stored edges and three point arrays.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitIntersectedCirclePair_EdgePreSet(int metric_ind_in,
                    double[] center1_out, double[] center2_out, ref double radius_out,
                    double[] p1_in, double[] p2_in, double[] p3_in);

        // Fits basic geometrci models using the given fitting parameters
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_FitGeometricModels(int metric_ind_in,
                            cv_geometric_fitting_parameters fit_pars);

        // Gets the number of fitted geometric models
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_GetNFittedGeometricModels(int metric_ind_in, ref int n_fm_out);

        // Gets a fitted geometric model by its index
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMETRIC_GetFittedGeometricModel(int metric_ind_in,
                                ref cv_geometric gm_out,
                                int model_index_in);

        // Performs the intrinsic camera calibration using the calibration plate positions
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_PerformIntrinsicCalibration(int ph_ind_in,
                                     double[] ff_uu_in, double[] ff_vv_in,
                                     int[] ll_uu_in, int[] ll_vv_in,
                                     int[] nn_ff_in, int npos_in, double f2f_dist_in);

        // Returns true in the return variables if the intrinsic parameters for
        // the object already exist (they have been computed or loaded from file)
        // and if the perspective calibration results are already available
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetCalibrationStatus(int ph_ind_in,
                                     ref bool intrinsic_calibrated,
                                     ref bool perspective_calibrated);

        // Returns a structure with the results of the intrinsic camera calibration computation
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetIntrinsicCalibrationResult(int ph_ind_in,
                                         ref cvph_intrinsic_calib_data data_out);

        // Returns the rotation and translation matrices for the given calibration object
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetExtrinsicCalibrationResult(int ph_ind_in,
                                   double[] RR_out, double[] TT_out);

        // Performs the perspective calibration
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_PerformPerspectiveCalibration(int ph_ind_in,
                                     ref cvph_perspective_calibration_parameters ph_cal_params);

        // Performs the Working plane Calibration with a Chessboard Calibration plate
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_PerformWorkingPlaneCalibrationWithChessboard(int ph_ind_in,
                                   double[] uu_in, double[] vv_in,
                                   int[] luu_in, int[] lvv_in,
                                   int npp_in, double f2f_dist_in);

        // Returns a structure with the results of the perspective calibration
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetPerspectiveCalibrationResult(int ph_ind_in,
                                             ref cvph_perspective_calib_data data_out);

        // Performs the calibrated image computation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVPH_PerformImageCorrection(int ph_ind_in,
                        byte* cimage_out, int cimwidth_in, int cimheight_in, int cimstep_in,
                        byte* image_in, int imwidth_in, int imheight_in, int imstep_in,
                        int imdepth_in,
                        cv_pixel_format im_pix_format_in,
                        cvph_correction_mode cmode_in,
                        cvip_interp_type itype_in
                        );
        /// <summary>
        /// Array overload of the perspective image correction. Input and output sizes are passed
        /// separately, so the corrected image may differ in size from the source. cmode_in picks
        /// the correction mode and itype_in the interpolation.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_PerformImageCorrection(int ph_ind_in,
                        byte[] cimage_out, int cimwidth_in, int cimheight_in, int cimstep_in,
                        byte[] image_in, int imwidth_in, int imheight_in, int imstep_in,
                        int imdepth_in,
                        cv_pixel_format im_pix_format_in,
                        cvph_correction_mode cmode_in,
                        cvip_interp_type itype_in
                        );

        // Performs the correction between the reference system WPIX, CPIX and CMM SPACE
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_PerformPointsCorrection(int ph_ind_in,
                                     double[] cuu_out, double[] cvv_out,
                                     double[] uu_in, double[] vv_in, int npp_in,
                                     cvph_correction_mode cmode_in);

        /// <summary>
        /// The file name is a raw byte[], so no string marshalling happens and no terminator is
        /// added. Any encoding must already be applied, and if the library reads a C string the
        /// array must end in a zero byte, for example from Encoding.ASCII.GetBytes(name + "\0").
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_SaveCalibrationData(int ph_ind_in, byte[] filename);

        /// <summary>
        /// Loads data in the form CVPH_SaveCalibrationData writes, under the same raw byte[] name
        /// rule. CVPH_GetCalibrationStatus afterwards reports which calibration data are present.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_LoadCalibrationData(int ph_ind_in, byte[] filename);

        /// <summary>
        /// Computes the map from calibration data passed in (A_in, kk_in, RR_in, TT_in and the
        /// plate points) rather than only from state. uu_in, vv_in, luu_in and lvv_in hold
        /// overall_npp_in entries, split by position in nnpp_in. Three positions of 48 points each,
        /// for example, give nnpp_in {48, 48, 48}, npos_in 3 and overall_npp_in 144.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVPH_GetInitialErrorMap(int ph_ind_in, byte* map_out,
                byte[] color_palette,
                ref double min_error_out, ref double max_error_out,
                ref double avg_error_out,
                double[] errors_out,
                int width, int height, double[] uu_in, double[] vv_in,
                int[] luu_in, int[] lvv_in,
                int overall_npp_in, int[] nnpp_in, int npos_in,
                double[] A_in, double[] kk_in, double[] RR_in, double[] TT_in, double f2f_dist_in);
        /// <summary>
        /// Residual counterpart with an identical argument list, so one set of prepared arrays
        /// serves both maps.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CVPH_GetResidualErrorMap(int ph_ind_in, byte* map_out,
                byte[] color_palette,
                ref double min_error_out, ref double max_error_out,
                ref double avg_error_out,
                double[] errors_out,
                int width, int height, double[] uu_in, double[] vv_in,
                int[] luu_in, int[] lvv_in,
                int overall_npp_in, int[] nnpp_in, int npos_in,
                double[] A_in, double[] kk_in, double[] RR_in, double[] TT_in, double f2f_dist_in);

        /// <summary>
        /// Array overload of the initial map: map_out is a pinned managed array here, while
        /// color_palette is a byte[] in both overloads.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetInitialErrorMap(int ph_ind_in, byte[] map_out,
                byte[] color_palette,
                ref double min_error_out, ref double max_error_out,
                ref double avg_error_out,
                double[] errors_out,
                int width, int height, double[] uu_in, double[] vv_in,
                int[] luu_in, int[] lvv_in,
                int overall_npp_in, int[] nnpp_in, int npos_in,
                double[] A_in, double[] kk_in, double[] RR_in, double[] TT_in, double f2f_dist_in);

        /// <summary>
        /// Array overload of the residual map, taking the same prepared arrays as the initial map.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVPH_GetResidualErrorMap(int ph_ind_in, byte[] map_out,
                byte[] color_palette,
                ref double min_error_out, ref double max_error_out,
                ref double avg_error_out,
                double[] errors_out,
                int width, int height, double[] uu_in, double[] vv_in,
                int[] luu_in, int[] lvv_in,
                int overall_npp_in, int[] nnpp_in, int npos_in,
                double[] A_in, double[] kk_in, double[] RR_in, double[] TT_in, double f2f_dist_in);

        /// <summary>
        /// Computes AB from A and B. Acols must equal Brows, and AB must hold Arows times Bcols
        /// values: a 2x3 times a 3x4 needs 12 doubles.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHMatrixMultiply(double[] AB,
                                    double[] A, int Arows, int Acols,
                                    double[] B, int Brows, int Bcols);

        /// <summary>
        /// The pseudo-inverse of an Arows by Acols matrix has Acols rows and Arows columns, so a
        /// 4x2 A needs a pinvA of 8 doubles, shaped 2x4.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHComputePseudoInverse(double[] pinvA, double[] A, int Arows, int Acols);

        /// <summary>
        /// Transforms a single point with H and returns the result through two ref doubles;
        /// CVMATHTransformPoints does the same for arrays.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHTransformPoint(ref double t_px, ref double t_py,
                                        double px, double py,
                                        double[] H);

        /// <summary>
        /// Array form of the point transform: t_pxx and t_pyy need npp entries each, matching the
        /// input count.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHTransformPoints(double[] t_pxx, double[] t_pyy,
                                        double[] xx, double[] yy,
                                        int npp, double[] H);

        /// <summary>
        /// Vector counterpart of CVMATHTransformPoint with the same H. A direction, unlike a
        /// position, is not shifted by a translation, which is what sets a vector transform apart.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHTransformVector(ref double t_vx, ref double t_vy,
                                         double vx, double vy,
                                         double[] H);

        /// <summary>
        /// Both lines are in point-and-direction form. Parallel lines have no single crossing, so
        /// p_out is meaningful only when the directions differ.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHLineLineIntersection(double[] p_out,
                                          double[] P1_in, double[] v1_in,
                                          double[] P2_in, double[] v2_in);

        /// <summary>
        /// A line meets a circle in zero, one or two points; n_intersection_points_out says how
        /// many, and only that many of p1_out and p2_out hold results.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHCircleLineIntersection(double[] p1_out, double[] p2_out,
                               ref int n_intersection_points_out,
                               double[] circ_p0_in, double circ_radius_in,
                               double[] line_p0_in, double[] line_v_in);

        /// <summary>
        /// A rotation about a point other than the origin includes a translation, so R_out must
        /// hold more than the 2x2 rotation part.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHGetRotationMatrix(double[] R_out,
                                     double angle_in, double rot_center_x_in, double rot_center_y_in);

        /// <summary>
        /// Principal axes of a 2D point set: directions v1_out and v2_out with lengths len1_out and
        /// len2_out about P0_out. For points lying almost on one line, the second length is near
        /// zero.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHComputePrincipalAxes2D(double[] v1_out, double[] v2_out,
                                       ref double len1_out, ref double len2_out,
                                       double[] P0_out, double[] uu, double[] vv, int npp);

        /// <summary>
        /// 3D form of the principal axes: three axes, three lengths and a center computed from npp
        /// points in xx, yy and zz.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHComputePrincipalAxes3D(double[] v1_out, double[] v2_out, double[] v3_out,
                                       ref double len1_out, ref double len2_out, ref double len3_out,
                                       double[] P0_out, double[] xx, double[] yy, double[] zz, int npp);


        // Gets the point of intersection for the circle-line intersection problem while using index to select which
        //point to output
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CVMATHCircleLineIntersectionByInd(double[] p_out,
                                       int intersection_ind,
                                        double[] circ_p0_in, double circ_radius_in,
                                        double[] line_p0_in, double[] line_v_in);

        // POLYVIEW AND 360 TOOLS CLASS
        // Computes the bounding rectangles inside and outside the limit circles for the given point sector
        [DllImport("CVTOOLSlib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern cv_return CV360_ComputeBoundingBoxesFromSectorPointsPV(int _360_id_in,
                                                ref cv360_polyview_config_data config_data_in_out);

        // Prepares basic structure for 360 and PV image transformation
        [DllImport("CVTOOLSlib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern cv_return CV360_Initialize360CropAndTransformPV(int _360_id_in,
                                                ref cv360_polyview_config_data config_data_in_out);

        // Transforms an input image into more suitable images
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_Perform360CropAndTransformPV(int _360_id_in,
                                                byte* image,
                                                int width, int height, int depth, int step,
                                                cv360_crop_and_transform_type transform_type,
                                                cvip_interp_type itype_in);
        /// <summary>
        /// Array overload of the 360 crop and transform. The lateral and central getters that
        /// follow take no image, so they read the results of this last transformation.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_Perform360CropAndTransformPV(int _360_id_in,
                                                byte[] image,
                                                int width, int height, int depth, int step,
                                                cv360_crop_and_transform_type transform_type,
                                                cvip_interp_type itype_in);

        // Gets the size of the joined image of lateral sections for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralJoinedImageSizePV(int _360_id_in, ref int imwidth_out, ref int imheight_out);

        // Gets the result joined image of the lateral section for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetLateralJoinedResultImagePV(int _360_id_in,
                                                 byte* image_out,
                                                 int step_in);
        /// <summary>
        /// Size image_out from CV360_GetLateralJoinedImageSizePV, with step_in as its row step.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralJoinedResultImagePV(int _360_id_in,
                                                 byte[] image_out,
                                                 int step_in);

        // Gets the result joined mask of the lateral section for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetLateralJoinedMaskPV(int _360_id_in,
                                            byte* mask_out,
                                            int step_in);
        /// <summary>
        /// Mask matching the joined lateral image, sized the same way from
        /// CV360_GetLateralJoinedImageSizePV.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralJoinedMaskPV(int _360_id_in,
                                            byte[] mask_out,
                                            int step_in);

        // Gets output rois for vertically joined lateral images
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralJoinedROIPV(int _360_id_in, ref cv_roi roi_out, int index_in);


        // Gets the size of the given lateral section image for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralSectorImageSizePV(int _360_id_in, ref int imwidth_out,
                                                                      ref int imheight_out, int sector_index_in);

        // Gets the result image of the given lateral section for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetLateralSectorResultImagePV(int _360_id_in, byte* image_out,
                                                   int step_in, int sector_index_in);
        /// <summary>
        /// Per-sector image: sector_index_in picks the sector, and its size comes from
        /// CV360_GetLateralSectorImageSizePV with the same index.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralSectorResultImagePV(int _360_id_in, byte[] image_out,
                                                   int step_in, int sector_index_in);

        // Gets the result mask of the given lateral section for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetLateralSectorMaskPV(int _360_id_in, byte* mask_out,
                                            int step_in, int sector_index_in);
        /// <summary>
        /// Per-sector mask, sized like the sector image with the same index.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetLateralSectorMaskPV(int _360_id_in, byte[] mask_out,
                                            int step_in, int sector_index_in);


        // Gets the size of the central section image
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetCentralSectorImageSizePV(int _360_id_in, ref int imwidth_out, ref int imheight_out);

        // Gets the central section result image for the last transformation
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetCentralSectorResultImagePV(int _360_id_in, byte* image_out, int step_in);
        /// <summary>
        /// Central image, sized from CV360_GetCentralSectorImageSizePV. This getter's name says
        /// Sector while the mask getter's says Section, and each must stay as written to match its
        /// export.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetCentralSectorResultImagePV(int _360_id_in, byte[] image_out, int step_in);



        // Gets the central mask (inside the first circle)
        [DllImport("CVTOOLSlib.dll")]
        public static extern unsafe cv_return CV360_GetCentralSectionMaskPV(int _360_id_in, byte* mask_out, int step_in);
        /// <summary>
        /// Array overload of the central mask; allocate it for the central image size.
        /// </summary>
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetCentralSectionMaskPV(int _360_id_in, byte[] mask_out, int step_in);



        // Save the input point to file (XML)
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_SavePVConfigToFile(int _360_id_in, byte[] filename);
        // Loads the input point from file (XML)
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_LoadPVConfigFromFile(int _360_id_in, byte[] filename);


        // Returns a structure with the transformation results
        [DllImport("CVTOOLSlib.dll")]
        public static extern cv_return CV360_GetConfigData(int _360_id_in,
                                ref cv360_polyview_config_data config_data_out);
    }
}
