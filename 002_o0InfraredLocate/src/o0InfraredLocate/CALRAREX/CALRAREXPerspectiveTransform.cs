/*
 * Builds a projective (homography) mapping between two quadrilaterals and applies it, or its
 * inverse, to points. The constructor reorders the corners of both quadrilaterals and passes them
 * to basisToPoints. That method solves an 8x8 linear system for eight coefficients, fixes the
 * ninth at 1, and stores both the 3x3 matrix and its inverse. Transform and TransformInverse
 * multiply homogeneous coordinates by these matrices and divide by the third component. The
 * private helpers provide transpose, product and Gauss-Jordan inversion.
 */
using System;
using o0InfraredLocate.CALRAREX;
using Strings;
using OrdinalQuadrilateral = zaldarel.Geometry2D.Float.CALRAREXQuadrilateral;

namespace o0InfraredLocate.CALRAREX
{
    public class CALRAREXPerspectiveTransform
    {
        /// <summary>
        /// Index i of src is paired with index i of dst. Both quadrilaterals get the same A, C, D,
        /// B reorder, so their corners must correspond by name.
        /// </summary>
        public CALRAREXPerspectiveTransform(OrdinalQuadrilateral src, OrdinalQuadrilateral dst)
        {
            //Correction order of intersections
            double[] p1_x = {
                src.A.x,
                src.C.x,
                src.D.x,
                src.B.x
            };
            double[] p1_y = {
                src.A.y,
                src.C.y,
                src.D.y,
                src.B.y
            };
            double[] p2_x = {
                dst.A.x,
                dst.C.x,
                dst.D.x,
                dst.B.x
            };
            double[] p2_y = {
                dst.A.y,
                dst.C.y,
                dst.D.y,
                dst.B.y
            };

            // Both matrix fields stay null until this call returns, so it must finish before any
            // Transform call.
            basisToPoints(p1_x, p1_y, p2_x, p2_y);
        }

        private double[,] _mappingMatrix;
        private double[,] _mappingMatrixInverse;

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public (int x, int y) TransformRound(int x, int y)
        {
            var vector = Transform((double)x, y);
            return ((int)Math.Round(vector.x), ((int)Math.Round(vector.y)));
        }

        public (float x, float y) Transform(float x, float y)
        {
            var vector = Transform((double)x, y);
            return ((float)vector.x, (float)vector.y);
        }

        /// <summary>
        /// Rows 0 and 1 give the numerators and row 2 the denominator. With the identity matrix,
        /// (x, y) comes back unchanged. If d2 is 0 the double division yields infinity or NaN
        /// rather than throwing.
        /// </summary>
        public (double x, double y) Transform(double x, double y)
        {
            double d = _mappingMatrix[0, 0] * x + _mappingMatrix[0, 1] * y + _mappingMatrix[0, 2];
            double num = _mappingMatrix[1, 0] * x + _mappingMatrix[1, 1] * y + _mappingMatrix[1, 2];
            double d2 = _mappingMatrix[2, 0] * x + _mappingMatrix[2, 1] * y + _mappingMatrix[2, 2];

            return (d / d2, num / d2);
        }

        public (float x, float y) TransformInverse(float x, float y)
        {
            var vector = TransformInverse((double)x, y);
            return ((float)vector.x, (float)vector.y);
        }

        /// <summary>
        /// Uses the inverse matrix, so TransformInverse(Transform(p)) returns p up to rounding
        /// error.
        /// </summary>
        public (double x, double y) TransformInverse(double x, double y)
        {
            double d = _mappingMatrixInverse[0, 0] * x + _mappingMatrixInverse[0, 1] * y + _mappingMatrixInverse[0, 2];
            double num = _mappingMatrixInverse[1, 0] * x + _mappingMatrixInverse[1, 1] * y + _mappingMatrixInverse[1, 2];
            double d2 = _mappingMatrixInverse[2, 0] * x + _mappingMatrixInverse[2, 1] * y + _mappingMatrixInverse[2, 2];

            return (d / d2, num / d2);
        }

        //把平行四边形变成正方形
        private void basisToPoints(double[] _x, double[] _y, double[] _u, double[] _v)
        {
            // Each point pair contributes two rows. The relation u = (a x + b y + c) / (g x + h y
            // + 1) is rearranged as a x + b y + c - g x u - h y u = u and written in row i. The
            // same form for v, with coefficients d, e and f, goes in row i + 4. Four pairs give
            // eight equations for eight unknowns.
            double[,] temA = new double[8, 8];
            double[,] temb = new double[8, 1];

            // Populate the square matrix A with the values from the 4 corresponding parallelogram points and the 4 corresponding square points 
            int i;
            for(i = 0;i < 4;i++)
            {
                temA[i, 0] = _x[i];
                temA[i, 1] = _y[i];
                temA[i, 2] = 1;
                temA[i, 6] = -_x[i] * _u[i];
                temA[i, 7] = -_y[i] * _u[i];

                temA[i + 4, 3] = _x[i];
                temA[i + 4, 4] = _y[i];
                temA[i + 4, 5] = 1;
                temA[i + 4, 6] = -_x[i] * _v[i];
                temA[i + 4, 7] = -_y[i] * _v[i];
            }

            //Populate T with the values from the 4 corresponding square points 
            for(i = 0;i < 4;i++)
            {
                // The right-hand side follows the same row order as temA: the u values in rows 0
                // to 3 and the v values in rows 4 to 7.
                temb[i, 0] = _u[i];
                temb[i + 4, 0] = _v[i];
            }

            // Calculate A transpose
            double[,] Atranspose = TransposeMatrix(temA);
            // Calculate (At * A)^-1 * At * T
            double[,] X = Multiply(Multiply(InverseMatrix(Multiply(Atranspose, temA)), Atranspose), temb);

            // Populate the mappingMatrix with the values from the calculated X matrix
            _mappingMatrix = new double[,] {
                {
                    X[0, 0],
                    X[1, 0],
                    X[2, 0]
                },
                {
                    X[3, 0],
                    X[4, 0],
                    X[5, 0]
                },
                {
                    X[6, 0],
                    X[7, 0],
                    1
                }
            };

            // The inverse's last element is not rescaled to 1. This does not affect results,
            // because Transform divides by the third component and the scale cancels.
            _mappingMatrixInverse = InverseMatrix(_mappingMatrix);
        }

        #region matrix calulate

        //把数学矩阵映射到计算机的内存中，二维数组转置
        private static double[,] TransposeMatrix(double[,] A)
        {
            // An m×n input gives an n×m output, with element (i, j) moved to (j, i).
            int m = A.GetLength(0);
            int n = A.GetLength(1);

            double[,] C = new double[n, m];
            for(int i = 0;i < m;i++)
                for(int j = 0;j < n;j++)
                    C[j, i] = A[i, j];
            return C;
        }

        //改变矩阵，矩阵的大小改变
        private static double[,] SizeMatrix(double[,] A, int m, int n)
        {
            // Reshapes in row-major order: elements are read row by row and written row by row
            // into m×n. For example, [[1,2,3],[4,5,6]] reshaped to 3×2 gives [[1,2],[3,4],[5,6]].
            // It throws when the element counts differ.
            int aM = A.GetLength(0);
            int aN = A.GetLength(1);

            if(aM * aN != m * n)
            {
                throw (new Exception(StringTable.SizeMatrixError()));
            }

            double[,] M = new double[m, n];
            int x = 0;
            int y = 0;
            for(int i = 0;i < aM;i++)
            {
                for(int j = 0;j < aN;j++)
                {
                    M[x, y] = A[i, j];
                    y++;
                    if(y == n)
                    {
                        y = 0;
                        x++;
                    }
                }
            }
            return M;
        }

        private static double[,] SizeMatrix(double[] a, int m, int n)
        {
            // Fills column by column, so a = {1,2,3,4} with m = 2 and n = 2 gives [[1,3],[2,4]].
            // An array shorter than m*n throws IndexOutOfRangeException.
            double[,] M = new double[m, n];
            int k = 0;
            for(int j1 = 0;j1 < n;j1++)
            {
                for(int i1 = 0;i1 < m;i1++)
                {
                    M[i1, j1] = a[k];
                    k++;
                }
            }
            return M;
        }

        /// <summary>
        /// 两个矩阵相乘
        /// </summary>
        private static double[,] Multiply(double[,] A, double[,] B)
        {
            // A plain triple loop; the new array starts zeroed, so the sums start from 0.
            int aRows = A.GetLength(0);
            int aCols = A.GetLength(1);
            int bRows = B.GetLength(0);
            int bCols = B.GetLength(1);
            if(aCols != bRows)
            {
                throw new Exception(StringTable.MultiplyError());
            }

            double[,] C = new double[aRows, bCols];
            for(int i = 0;i < aRows;i++)
            {
                for(int j = 0;j < bCols;j++)
                {
                    for(int k = 0;k < aCols;k++)
                    {
                        C[i, j] = C[i, j] + A[i, k] * B[k, j];
                    }
                }
            }
            return C;
        }

        /// <summary>
        /// 矩阵求逆
        /// </summary>
        private static double[,] InverseMatrix(double[,] A)
        {
            // Gauss-Jordan elimination on [A | I]. Each row is divided by its diagonal element and
            // then eliminated from every other row, leaving [I | A^-1]. Rows are never swapped, so
            // a zero on the diagonal at step i divides by zero and fills the result with infinity
            // or NaN instead of throwing.
            int n = A.GetLength(0);
            double[,] matrix = new double[n, 2 * n];
            for(int i = 0;i < n;i++)
            {
                for(int j = 0;j < n;j++)
                {
                    matrix[i, j] = A[i, j];
                }
                matrix[i, i + n] = 1;
            }
            for(int i = 0;i < n;i++)
            {
                // Row i must have a 1 on its diagonal before it is used to eliminate the other
                // rows.
                double s = matrix[i, i];
                for(int j = 0;j < 2 * n;j++)
                {
                    matrix[i, j] = matrix[i, j] / s;
                }
                for(int j = 0;j < n;j++)
                {
                    if(i != j)
                    {
                        // The factor is read before the row update, because the inner loop
                        // overwrites matrix[j, i] itself.
                        double k = matrix[j, i];
                        for(int kk = 0;kk < 2 * n;kk++)
                        {
                            matrix[j, kk] = matrix[j, kk] - k * matrix[i, kk];
                        }
                    }
                }
            }

            // The right half of the augmented matrix now holds the inverse.
            double[,] M = new double[n, n];
            for(int i = 0;i < n;i++)
            {
                for(int j = 0;j < n;j++)
                {
                    M[i, j] = matrix[i, j + n];
                }
            }

            return M;
        }
        #endregion
    }
}
