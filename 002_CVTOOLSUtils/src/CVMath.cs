/*
 * Static geometry helpers that work on flat double arrays, with matrices read in row-major order:
 * point transforms, 2×2 and 3×3 inverses, and 3-vector operations. Results go into
 * caller-allocated arrays or ref doubles rather than new objects. The int returns are 0 on
 * success, and -1 only when an inverse finds a determinant near zero. RotFromVZ chains vprod and
 * normalize to build its axes.
 */
using System;
using System.Windows.Forms;

namespace CVTOOLSUtils
{
    public class CVMath
    {
#region constants

        /// <summary>
        /// An ordinary finite double, unlike double.NaN, so it compares equal to itself. It is
        /// static but not readonly, so any caller can reassign it.
        /// </summary>
        public static double NAN = -1.111111111E9;

#endregion


        /// <summary>
        /// Applies H as a projective map, (u, v, w) = H·(px, py, 1), then divides by w. For an
        /// affine H with last row 0 0 1, w is 1 and the result is scale·p + offset: scale 2 and
        /// offset (10, 5) take (3, 4) to (16, 13).
        /// </summary>
        public static int MATHTransformPoint(ref double t_px, ref double t_py, double px, double py, double[] H)
        {
            t_px = H[0] * px + H[1] * py + H[2];
            t_py = H[3] * px + H[4] * py + H[5];
            double t_z = H[6] * px + H[7] * py + H[8];

            t_px /= t_z;
            t_py /= t_z;
            
            return 0;
        }
        /// <summary>
        /// R is applied as a row-major 3×3 matrix, then T is added. Nothing checks that R is a
        /// rotation, and the return value is always 0.
        /// </summary>
        public static int MATHTransformPoint3D(ref double t_px, ref double t_py, ref double t_pz, double px, double py, double pz, double[] R, double[] T)
        {
            t_px = R[0] * px + R[1] * py + R[2] * pz + T[0];
            t_py = R[3] * px + R[4] * py + R[5] * pz + T[1];
            t_pz = R[6] * px + R[7] * py + R[8] * pz + T[2];

            return 0;
        }
        public static int MATHInv2x2(ref double[] IM_out, double[] M_in)
        {
            double a = M_in[0], b = M_in[1], c = M_in[2], d = M_in[3];
            double det = a * d - b * c;
            // A determinant below 1e-6 in magnitude counts as singular: the method returns -1 and
            // leaves IM_out unchanged.
            if (Math.Abs(det) < 1.0E-6) return -1;
            double one_over_det = 1.0 / det;
            // This is the adjugate divided by the determinant: [2 0; 0 4] has det 8 and gives [0.5
            // 0; 0 0.25].
            IM_out[0] = one_over_det * d;
            IM_out[1] = one_over_det * (-b);
            IM_out[2] = one_over_det * (-c);
            IM_out[3] = one_over_det * a;

            return 0;
        }
        public static int MATHInv3x3(ref double[] IM_out, double[] M_in)
        {
            // All nine inputs are read into locals before any output is written, so IM_out may be
            // the same array as M_in.
            double a = M_in[0], b = M_in[1], c = M_in[2], d = M_in[3];
            double e = M_in[4], f = M_in[5], g = M_in[6], h = M_in[7], i = M_in[8];
            // The determinant is expanded along the first column, which equals the usual first-row
            // expansion.
            double det = a * (i * e - h * f) - d * (i * b - h * c) + g * (f * b - e * c);
            if (Math.Abs(det) < 1.0E-6) return -1;
            double one_over_det = 1.0 / det;
            // The adjugate entries are written unscaled here, and the loop below divides all nine
            // by the determinant.
            IM_out[0] = (i * e - h * f);
            IM_out[1] = -(i * b - h * c);
            IM_out[2] = (f * b - e * c);
            IM_out[3] = -(i * d - g * f);
            IM_out[4] = (i * a - g * c);
            IM_out[5] = -(f * a - d * c);
            IM_out[6] = (h * d - g * e);
            IM_out[7] = -(h * a - g * b);
            IM_out[8] = (e * a - d * b);
            for (int i1 = 0; i1 < 9; i1++)
            {
                IM_out[i1] *= one_over_det;
            }
            return 0;
        }
        /// <summary>
        /// Writes the cross product v1 × v2, e.g. (1,0,0) × (0,1,0) = (0,0,1). v_out must be a
        /// different array from v1 and v2, because its first entry is written before their
        /// components are read again.
        /// </summary>
        public static void vprod(ref double[] v_out, double[] v1, double[] v2)
        {
            v_out[0] = v1[1] * v2[2] - v1[2] * v2[1];
            v_out[1] = v1[2] * v2[0] - v1[0] * v2[2];
            v_out[2] = v1[0] * v2[1] - v1[1] * v2[0];
        }
        /// <summary>
        /// Euclidean length of a vector of any length; an empty array gives 0.
        /// </summary>
        public static double vnorm(double[] v)
        {
            int n = v.Length;

            double vn = 0.0;

            for (int i = 0; i < n; i++)
            {
                vn += v[i] * v[i];
            }
            vn = Math.Sqrt(vn);
            return vn;
        }
        public static void normalize(ref double[] v_in_out)
        {
            // A zero vector has norm 0, so 0/0 puts NaN in every entry.
            double vn = vnorm(v_in_out);
            int n = v_in_out.Length;
            for (int i = 0; i < n; i++)
            {
                v_in_out[i] /= vn;
            }

        }
        /// <summary>
        /// The columns of R_out are VY, VX and VZ_in, with VZ_in used as given, so R_out is
        /// orthonormal only when VZ_in already has unit length.
        /// </summary>
        public static void RotFromVZ(ref double[] R_out, double[] VZ_in)
        {
            double[] tmp = new double[3];
            double[] VY = new double[3];
            double[] VX = new double[3];

            // tmp is VZ_in with its y and z components swapped, giving a second vector to cross
            // with. If tmp is parallel to VZ_in, as when VZ_in[1] equals VZ_in[2], VY comes out
            // zero and normalize turns it into NaN.
            tmp[0] = VZ_in[0];
            tmp[1] = VZ_in[2];
            tmp[2] = VZ_in[1];
            vprod(ref VY, tmp, VZ_in);
            normalize(ref VY);
            // VX = VZ × VY, which is perpendicular to both, completing the axes.
            vprod(ref VX, VZ_in, VY);
            normalize(ref VX);

            R_out[0] = VY[0];
            R_out[1] = VX[0];
            R_out[2] = VZ_in[0];
            R_out[3] = VY[1];
            R_out[4] = VX[1];
            R_out[5] = VZ_in[1];
            R_out[6] = VY[2];
            R_out[7] = VX[2];
            R_out[8] = VZ_in[2];
        }
        /// <summary>
        /// Projects p − l onto the normal (−lvy, lvx) and takes its absolute value, which is a true
        /// distance only when (lvx, lvy) has unit length. Line through (0, 0) along (1, 0) and
        /// point (3, 4): 3·0 + 4·1 = 4.
        /// </summary>
        public static double point_line_dist(double lx, double ly, double lvx, double lvy, double px, double py)
        {
            return Math.Abs((px - lx) * (-lvy) + (py - ly) * lvx);
        }

    }
}
