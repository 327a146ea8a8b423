using zaldarel.Geometry;

namespace zaldarel.IMU
{
    public partial class MagnetometerAutoCalibrater
    {
        /// <summary>
        /// The block a sample falls in: CountPerLength blocks per unit length on each axis.
        /// </summary>
        protected Vector<int> Key(Vector<double> Mag) => (Mag * CountPerLength).RoundToInt();
    }
}
