namespace CVTOOLSExample03 {
    /// <summary>
    /// One match of the model in the image, as PMViewerSample draws it.
    /// </summary>
    public class PMMatch {
        /// <summary>
        /// Row-major 3x3 transform from model to image coordinates.
        /// </summary>
        public double[] H = new double[9];
        /// <summary>
        /// From 0 to 1; it gives the alpha of the drawn match.
        /// </summary>
        public double score;
    }
}
