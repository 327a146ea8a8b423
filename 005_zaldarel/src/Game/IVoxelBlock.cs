/*
 * Declares a voxel block whose only member is a read-only Type.
 */
namespace zaldarel.Game{
	public interface IVoxelBlock<T>{
		T Type{get;}
	}
}
