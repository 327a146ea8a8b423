/*
 * Fits an ellipsoid to 3D points by linear least squares on the general quadric, then derives its
 * centre, its three semi-axis lengths and a matrix that undoes its scaling along its principal
 * axes. The point-based constructor does all the work in one pass: design matrix, coefficient
 * solve, centring, then eigen decomposition. Fit wraps that constructor and turns non-convergence
 * into null. The other constructor just stores ready-made values.
 */
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using zaldarel.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel._9Axis
{
    public class EllipsoidFitting
    {
        /// <summary>
        /// Center[3]
        /// </summary>
        [Serialize]
        public Geometry.Vector<double> Center
        {
            get;
            protected set;
        }
        public Matrix<double> CorrectMatrix
        {
            get;
            protected set;
        }
        /// <summary>
        /// Row-array view of CorrectMatrix for serialization; assigning it replaces CorrectMatrix
        /// with a dense matrix built from those rows.
        /// </summary>
        [Serialize]
        public double[][] CorrectMatrixArray
        {
            get => CorrectMatrix.ToRowArrays();
            set => CorrectMatrix = DenseMatrix.OfRowArrays(value);
        }
        /// <summary>
        /// Radius[3]
        /// </summary>
        [Serialize]
        public Geometry.Vector<double> Radius
        {
            get;
            protected set;
        }
        public EllipsoidFitting(Geometry.Vector<double> Center, Matrix<double> CorrectMatrix, Geometry.Vector<double> Radius)
        {
            this.Center = Center;
            this.CorrectMatrix = CorrectMatrix;
            this.Radius = Radius;
        }
        public EllipsoidFitting(IEnumerable<Geometry.Vector<double>> Vector)
        {
            var n = Vector.Count();
            double x, y, z;
            //Ax^2 + By^2 + Cz^2 + 2Dxy + 2Exz + 2Fyz + 2Gx + 2Hy + 2Iz - 1 = 0
            var D = CreateMatrix.Dense<double>(n, 9);
            for(int i = 0; i < n; ++i)
            {
                var point = Vector.ElementAt(i);
                x = point.x;
                y = point.y;
                z = point.z;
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
            var DT = D.Transpose();
            var I = CreateMatrix.Dense<double>(n, 1, 1);
            //v Fit
            var v = (DT * D).Inverse() * (DT * I);
            //A矩陣
            var A = CreateMatrix.Dense<double>(4, 4);
            A[0, 0] = v[0, 0];
            A[0, 1] = v[3, 0];
            A[0, 2] = v[4, 0];
            A[0, 3] = v[6, 0];
            A[1, 0] = v[3, 0];
            A[1, 1] = v[1, 0];
            A[1, 2] = v[5, 0];
            A[1, 3] = v[7, 0];
            A[2, 0] = v[4, 0];
            A[2, 1] = v[5, 0];
            A[2, 2] = v[2, 0];
            A[2, 3] = v[8, 0];
            A[3, 0] = v[6, 0];
            A[3, 1] = v[7, 0];
            A[3, 2] = v[8, 0];
            A[3, 3] = -1;
            //中心（-Inverse（A’）* [v(7),v(8),v(9)]
            var center = -A.SubMatrix(0, 3, 0, 3).Inverse() * v.SubMatrix(6, 3, 0, 1);
            //計算特徵值
            var dioM = CreateMatrix.DenseIdentity<double>(4, 4);
            dioM.SetSubMatrix(3, 1, 0, 3, center.Transpose());
            var gee = dioM * A * dioM.Transpose();
            // Dividing by −gee[3,3] brings the centred form to uᵀMu = 1, so each eigenvalue of M
            // equals 1/r² along its eigenvector.
            var vag = gee.SubMatrix(0, 3, 0, 3) / -gee[3, 3];
            var evd = vag.Evd();
            var cv = CreateVector.Dense<double>(3);
            var eigenVectors = evd.EigenVectors;
            cv[0] = evd.EigenValues[0].Real;
            cv[1] = evd.EigenValues[1].Real;
            cv[2] = evd.EigenValues[2].Real;

            // Radius is 1/√|λ|, so λ = 0.25 gives radius 2; the absolute value keeps the square
            // root defined when an eigenvalue comes out negative.
            var radii = cv.Map(value => 1 / Math.Sqrt(Math.Abs(value)));

            var sizeMatrix = CreateMatrix.DenseIdentity<double>(3, 3);
            sizeMatrix[0, 0] = radii[0];
            sizeMatrix[1, 1] = radii[1];
            sizeMatrix[2, 2] = radii[2];
            // V·diag(1/r)·Vᵀ divides each principal axis by its radius, so any centred point u on
            // the fitted ellipsoid has length 1 after multiplication.
            var correctMatrix = eigenVectors * sizeMatrix.Inverse() * eigenVectors.Transpose();


            // Components pass through float, so the stored centre and radii keep only single
            // precision.
            Center = new Geometry.Vector<double>(
                (float)center[0, 0],
                (float)center[1, 0],
                (float)center[2, 0]);
            CorrectMatrix = correctMatrix;
            Radius = new Geometry.Vector<double>(
                (float)radii[0],
                (float)radii[1],
                (float)radii[2]);
        }
        /// <summary>
        /// Only NonConvergenceException becomes null; any other exception from the fit propagates
        /// to the caller.
        /// </summary>
        public static EllipsoidFitting Fit(IEnumerable<Geometry.Vector<double>> Vector)
        {
            try
            {
                return new EllipsoidFitting(Vector);
            }
            catch (NonConvergenceException)
            {
                return null;
            }
        }
    }
}
