/*
 * Groups two small contracts for voxels: whether one is solid, and its type value.
 */
namespace zaldarel
{
    public class Voxel
    {
        public Voxel() { }
        public interface IIsSolid
        {
            bool IsSolid { get; }
        }
        public interface IType<T>
        {
            T Type { get; }
        }
    }
}
