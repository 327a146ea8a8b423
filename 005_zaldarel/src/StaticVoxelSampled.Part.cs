namespace zaldarel
{
    public partial class StaticVoxelSampled<T>
    {
        /// <summary>Copies the sampled values from min to max, max excluded, into a Matrix3D.</summary>
        Matrix3D<T> IMatrix3DInf<T>.this[in Geometry.Vector<int> min, in Geometry.Vector<int> max] => Matrix3D<T>.Block(this, min, max);
    }
}
