using zaldarel.Geometry;

namespace zaldarel.IMU
{
    public partial class EllipsoidFitting
    {
        /// <summary>
        /// Moves the vector to the centre, then scales each ellipsoid axis to unit length: (v − Center) × CorrectMatrix.
        /// </summary>
        public Vector<double> Map(Vector<double> v)
        {
            var r = MathNet.Numerics.LinearAlgebra.CreateVector.Dense(new[] { v.x - Center.x, v.y - Center.y, v.z - Center.z }) * CorrectMatrix;
            return new Vector<double>(r[0], r[1], r[2]);
        }
    }
}
