using CVTOOLSUtils;

namespace CVTOOLSExample03 {
    /// <summary>
    /// The parameters of a run of the example: edge detection, model region and minimum score.
    /// </summary>
    public class UpdateParametersArg {
        public ed_type edge_type = ed_type.ed_threshold;
        public int threshold = 128;
        /// <summary>
        /// The model region, in image pixels.
        /// </summary>
        public cv_roi roi;
        public double min_score = 0.7;
    }
}
