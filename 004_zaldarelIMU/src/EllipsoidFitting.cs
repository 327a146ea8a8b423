/*
 * Fits an ellipsoid to 3-D samples by least squares. From the fit it derives the centre, the
 * semi-axis lengths, and a symmetric matrix that sends points on the ellipsoid, minus the centre,
 * to unit length. The sample constructor does all the computation, Fit wraps it and turns
 * non-convergence into null, and the other constructor restores a saved result.
 */
using MathNet.Numerics;
using zaldarel.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.IMU
{
    public partial class EllipsoidFitting
    {
        /// <summary>
        /// Only NonConvergenceException becomes null; other failures propagate to the caller.
        /// </summary>
        public static EllipsoidFitting Fit(IEnumerable<Vector<double>> Vector)
        {
            try
            {
                return new EllipsoidFitting(Vector);
            }
            catch (NonConvergenceException Exception)
            {
                return null;
            }
        }

        [Serialize] public Vector<double> Center { get; protected set; }
        public MathNet.Numerics.LinearAlgebra.Matrix<double> CorrectMatrix { get; protected set; }
        /// <summary>
        /// The matrix is serialized as row arrays and rebuilt as a dense matrix by the setter.
        /// </summary>
        [Serialize] public double[][] CorrectMatrixArray
        {
            get => CorrectMatrix.ToRowArrays();
            set => CorrectMatrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfRowArrays(value);
        }
        [Serialize] public Vector<double> Radius { get; protected set; }

        public EllipsoidFitting(Vector<double> Center, MathNet.Numerics.LinearAlgebra.Matrix<double> CorrectMatrix, Vector<double> Radius)
        {
            this.Center = Center;
            this.CorrectMatrix = CorrectMatrix;
            this.Radius = Radius;
        }

        public EllipsoidFitting(IEnumerable<Vector<double>> Vector)
        {
            var n = Vector.Count();
            // Each row holds one sample's terms, so that a·x² + b·y² + c·z² + 2d·xy + 2e·xz +
            // 2f·yz + 2g·x + 2h·y + 2i·z = 1 on the ellipsoid; the nine unknowns need at least
            // nine well-spread samples.
            var D = MathNet.Numerics.LinearAlgebra.CreateMatrix.Dense<double>(n, 9);
            for (int i = 0; i < n; i++)
            {
                var v = Vector.ElementAt(i);
                double x = v.x, y = v.y, z = v.z;
                D[i, 0] = x * x;
                D[i, 1] = y * y;
                D[i, 2] = z * z;
                D[i, 3] = 2 * x * y;
                D[i, 4] = 2 * x * z;
                D[i, 5] = 2 * y * z;
                D[i, 6] = 2 * x;
                D[i, 7] = 2 * y;
                D[i, 8] = 2 * z;
            }

            // step 3 
            var DT = D.Transpose();
            var Ones = MathNet.Numerics.LinearAlgebra.CreateMatrix.Dense<double>(n, 1, 1d);
            // Normal-equations least-squares solution of D·v = 1.
            var v456 = (DT * D).Inverse() * (DT * Ones);
            // M is the symmetric 4x4 matrix of the quadric [x y z 1]·M·[x y z 1]ᵀ = 0, with the
            // right-hand side 1 moved over as -1.
            var M = MathNet.Numerics.LinearAlgebra.CreateMatrix.Dense<double>(4, 4);
            M[0, 0] = v456[0, 0];
            M[0, 1] = v456[3, 0];
            M[0, 2] = v456[4, 0];
            M[0, 3] = v456[6, 0];
            M[1, 0] = v456[3, 0];
            M[1, 1] = v456[1, 0];
            M[1, 2] = v456[5, 0];
            M[1, 3] = v456[7, 0];
            M[2, 0] = v456[4, 0];
            M[2, 1] = v456[5, 0];
            M[2, 2] = v456[2, 0];
            M[2, 3] = v456[8, 0];
            M[3, 0] = v456[6, 0];
            M[3, 1] = v456[7, 0];
            M[3, 2] = v456[8, 0];
            M[3, 3] = -1;
            // The centre is c = -A⁻¹·g, where A is the quadratic block and g holds the linear
            // coefficients. Example: (x-3)²+y²+z²=4 fits as a=b=c=-0.2 and g=0.6, so c = -(-5 ×
            // 0.6) = 3.
            var OffsetVector = -(M.SubMatrix(0, 3, 0, 3).Inverse() * v456.SubMatrix(6, 3, 0, 1));
            var T = MathNet.Numerics.LinearAlgebra.CreateMatrix.DenseIdentity<double>(4, 4);
            T.SetSubMatrix(3, 1, 0, 3, OffsetVector.Transpose());
            // Translating the quadric to the centre leaves the quadratic block plus a constant in
            // R[3,3]; dividing by -R[3,3] gives (p-c)ᵀ·N·(p-c) = 1.
            var R = T * M * T.Transpose();
            var R3 = R.SubMatrix(0, 3, 0, 3);
            var NormalisedMatrix = R3 / -R[3, 3];

            // tep 5 
            var EigenDecom = NormalisedMatrix.Evd();
            var TempDiag = MathNet.Numerics.LinearAlgebra.CreateVector.Dense<double>(3);
            var EigenVectors = EigenDecom.EigenVectors;
            TempDiag[0] = EigenDecom.EigenValues[0].Real;
            TempDiag[1] = EigenDecom.EigenValues[1].Real;
            TempDiag[2] = EigenDecom.EigenValues[2].Real;
            // Each eigenvalue λ gives a semi-axis 1/√|λ|, and Abs prevents a NaN from a slightly
            // negative λ. Example: a radius-2 sphere at the origin gives N = 0.25·I, so every
            // semi-axis is 2.
            var b_vec = TempDiag.Map(x => 1 / Math.Sqrt(Math.Abs(x)));
            var Radius = MathNet.Numerics.LinearAlgebra.CreateMatrix.DenseIdentity<double>(3, 3);

            Radius[0, 0] = b_vec[0];
            Radius[1, 1] = b_vec[1];
            Radius[2, 2] = b_vec[2];

            Radius = Radius.Inverse();
            // The matrix rotates into the ellipsoid's axes, scales each axis by √|λ| and rotates
            // back; for the radius-2 sphere it is 0.5·I, so (2,0,0) becomes (1,0,0).
            var CorrectMatrix = EigenVectors * Radius * EigenVectors.Transpose();

            this.Center = new Vector<double>(OffsetVector[0, 0], OffsetVector[1, 0], OffsetVector[2, 0]);
            this.CorrectMatrix = CorrectMatrix;
            // Radius stores the semi-axis lengths in eigenvalue order, not the inverted matrix.
            this.Radius = new Vector<double>(b_vec[0], b_vec[1], b_vec[2]);
        }
    }
}
