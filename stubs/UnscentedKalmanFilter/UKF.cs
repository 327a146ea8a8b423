// Stand-in for the unscented Kalman filter library's UKF (UnscentedKalmanFilter): filters a stream of
// measurements. The state follows a random walk (process noise q per component) and is measured directly
// (measurement noise r per component). Each Update predicts the state through the unscented transform (sigma
// points, alpha 1e-3, beta 2, kappa 0) and corrects it with the measurement; getState gives the filtered state.
// The state starts at zero with unit covariance. new UKF(L) filters L values; L = 0 takes the size of the first
// measurement.
using MathNet.Numerics.LinearAlgebra;

namespace UnscentedKalmanFilter
{
    public class UKF
    {
        private const double q = 0.05;
        private const double r = 0.3;
        private const double alpha = 1e-3;
        private const double beta = 2;
        private const double kappa = 0;

        private int L;
        private Vector<double> x;
        private Matrix<double> P;

        public UKF(int L = 0)
        {
            if (L > 0) Init(L);
        }

        private void Init(int size)
        {
            L = size;
            x = Vector<double>.Build.Dense(L);
            P = Matrix<double>.Build.DenseIdentity(L);
        }

        public void Update(double[] measurements)
        {
            if (x == null) Init(measurements.Length);
            Vector<double> z = Vector<double>.Build.DenseOfArray(measurements);
            double lambda = alpha * alpha * (L + kappa) - L;
            double c = L + lambda;
            Vector<double> wm = Vector<double>.Build.Dense(2 * L + 1, 1 / (2 * c));
            Vector<double> wc = wm.Clone();
            wm[0] = lambda / c;
            wc[0] = lambda / c + (1 - alpha * alpha + beta);

            // Predict: the random walk carries every sigma point over unchanged.
            Matrix<double> X = SigmaPoints(x, P, c);
            Vector<double> xPred = X * wm;
            Matrix<double> Px = Covariance(X, xPred, X, xPred, wc) + Matrix<double>.Build.DenseIdentity(L) * q;

            // Correct: the measurement model reads the state, on sigma points drawn from the prediction.
            Matrix<double> Xp = SigmaPoints(xPred, Px, c);
            Matrix<double> Z = Xp;
            Vector<double> zPred = Z * wm;
            Matrix<double> Pzz = Covariance(Z, zPred, Z, zPred, wc) + Matrix<double>.Build.DenseIdentity(L) * r;
            Matrix<double> Pxz = Covariance(Xp, xPred, Z, zPred, wc);
            Matrix<double> K = Pxz * Pzz.Inverse();
            x = xPred + K * (z - zPred);
            P = Px - K * Pzz * K.Transpose();
        }

        public double[] getState()
        {
            return x.ToArray();
        }

        // Columns: the mean, then the mean plus and minus each column of the square root of c * cov.
        private Matrix<double> SigmaPoints(Vector<double> mean, Matrix<double> cov, double c)
        {
            Matrix<double> A = (cov * c).Cholesky().Factor;
            Matrix<double> X = Matrix<double>.Build.Dense(L, 2 * L + 1);
            X.SetColumn(0, mean);
            for (int k = 0; k < L; k++)
            {
                X.SetColumn(1 + k, mean + A.Column(k));
                X.SetColumn(1 + L + k, mean - A.Column(k));
            }
            return X;
        }

        private static Matrix<double> Covariance(Matrix<double> A, Vector<double> a, Matrix<double> B, Vector<double> b, Vector<double> w)
        {
            Matrix<double> sum = Matrix<double>.Build.Dense(A.RowCount, B.RowCount);
            for (int k = 0; k < A.ColumnCount; k++)
            {
                sum += w[k] * (A.Column(k) - a).OuterProduct(B.Column(k) - b);
            }
            return sum;
        }
    }
}
