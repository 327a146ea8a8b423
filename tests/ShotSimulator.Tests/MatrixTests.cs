/*
 * Checks the matrix and grid types: the float Matrix's determinant, transpose, inverse and
 * products; the generic tiling Matrix<int>; unbounded chunked grids in 2D and 3D with byte round
 * trips; and the voxel and sample-table types that store values as indices into a table of
 * distinct samples.
 */
using Xunit;
using zaldarel;
using zaldarel.Compress;
using V3 = zaldarel.Geometry.Vector<int>;

namespace ShotSimulator.Tests;

public class MatrixTests
{
    [Fact]
    public void FloatMatrixProductTransposeInverseAndDeterminant()
    {
        // Rows [2 0 1], [1 3 2], [1 1 2]; not tiling, so det must not lean on the indexer wrapping.
        var a = new Matrix((3, 3), new float[] { 2, 0, 1, 1, 3, 2, 1, 1, 2 }, false);
        // Cofactors along the first row: 2(3x2 - 2x1) + 1(1x1 - 3x1) = 8 - 2 = 6.
        Assert.Equal(6f, a.det, 4);
        // 1x4 - 2x3 = -2.
        Assert.Equal(-2f, new Matrix((2, 2), new float[] { 1, 2, 3, 4 }, true).det, 4);
        Assert.Equal(new float[] { 2, 1, 1, 0, 3, 1, 1, 2, 2 }, a.T.Element);
        // a times its inverse must give the identity to four decimals, element by element.
        Assert.All((a * a.Inverse).Element.Zip(Matrix.Identity(3).Element), p => Assert.Equal(p.Second, p.First, 4));
        // A 3-wide row times a 3x3 gives a 3-wide row.
        Assert.Equal(new float[] { 7, 9, 11 }, (new Matrix((3, 1), new float[] { 1, 2, 3 }, true) * a).Element);
    }

    [Fact]
    public void GenericMatrixAsTilingGrid()
    {
        var g = new Matrix<int>((4, 3));
        // The count of 4 and the later reads show a 2x2 block of 7 covering columns 1-2 and rows
        // 1-2.
        g.DrawRectangle((2, 2), (1, 1), 7);
        // Negative indices wrap, so (-2,-1) in a 4x3 grid is (2,2), inside the block.
        Assert.Equal(7, g[-2, -1]);
        Assert.Equal(4, g.Count(c => c.Element == 7));
        // This Range excludes its end corner: it covers cells (1,2), (2,2) and (3,2), giving 7, 7,
        // 0.
        Assert.Equal(new[] { 7, 7, 0 }, g.Range((1, 2), (4, 3)).Select(c => c.Element));
        // [(1,1),(3,3)] cuts out exactly the block, while the window from (0,0) also takes zeros.
        Assert.True(g[(1, 1), (3, 3)] == new Matrix<int>((2, 2), 7));
        Assert.True(g[(0, 0), (2, 2)] != new Matrix<int>((2, 2), 7));
    }

    [Fact]
    public void VoxelAndCompressTypes()
    {
        var plane = new MatrixInf<int>(4);
        plane[-1, 5] = 3;
        // Cells have size 4, and (-0.5,5.9) reads cell (-1,5), so positions round down, not
        // towards zero.
        Assert.Equal(3, plane[new zaldarel.Geometry2D.Vector<double>(-0.5, 5.9)]);
        // MatrixInf's Range includes both corners, so equal corners give one cell.
        Assert.Equal(new[] { 3 }, plane.Range((-1, 5), (-1, 5)).Select(c => c.Element));
        plane[-1, 5] = 0;
        // Writing 0 back leaves no chunk behind.
        Assert.Empty(plane.Chunk);

        var world = new Matrix3DInf<int>(4);
        world[new V3(-1, 0, 0), true] = new Matrix3D<int>(new V3(3, 1, 1), 9);
        // The 3-wide block placed at x = -1 spans x = -1 to 1, across the chunk border at 0, so it
        // occupies two chunks.
        Assert.Equal(2, world.Chunk.Count);
        Assert.Equal(new V3(-1, 0, 0), world.Face(0, -1).Single(c => c.Value == 9).Key);
        // The 3D Range includes both ends, so x = 0 and 1 give two 9s.
        Assert.Equal(new[] { 9, 9 }, world.Range(new V3(0, 0, 0), new V3(1, 0, 0)).Select(c => c.Value));
        Assert.True(world.ToByte().FromByte<Matrix3DInf<int>>() == world);

        var voxel = new StaticVoxelSampled<string>(new V3(2, 2, 2));
        voxel[0, 0, 0] = "stone";
        voxel[1, 0, 0] = "dirt";
        // Sample lists the distinct values in the order they were first stored.
        Assert.Equal(new[] { "stone", "dirt" }, voxel.Sample);
        // (1.5,0.2,0.9) falls in cell (1,0,0).
        Assert.Equal("dirt", voxel[new zaldarel.Geometry.Vector<double>(1.5, 0.2, 0.9)]);

        var dict = new DictionarySample<string>(new[] { "a", null, "c" });
        // Looking up "b" yields index 1, the slot that held null.
        Assert.Equal(1, dict["b"]);
        dict.Remove(new[] { 2 });
        // Removing index 2 drops "c".
        Assert.Equal(new[] { "a", "b" }, dict.Sample);
        Assert.Equal(dict.Sample, dict.ToByte().FromByte<DictionarySample<string>>().Sample);
        var list = new ListSample<string>(new[] { "a", "b", "c" });
        // Removing indices 1 and 2 leaves only "a".
        list.Remove(new[] { 1, 2 });
        Assert.Equal(new[] { "a" }, list.Sample);
    }

    [Fact]
    public void OverwritingEmptyVoxelsKeepsTheSampleTable()
    {
        // Overwriting cells that were empty (-1) must not hand -1 to the sample table.
        IMatrix3D<string> voxel = new StaticVoxelSampled<string>(new V3(2, 2, 2));
        voxel[0, 0, 0] = "stone";
        voxel[new[] { new V3(0, 0, 0), new V3(1, 1, 1) }] = "dirt";
        // Cell 0's stone had index 0. Overwriting both cells with dirt leaves slot 0 null and dirt
        // at index 1.
        Assert.Equal(new[] { null, "dirt" }, ((StaticVoxelSampled<string>)voxel).Sample);
        // With EmptyAsRemove false an empty cell of the value leaves the target as it was.
        var sand = new Matrix3D<string>(new V3(2, 1, 1));
        sand[1, 0, 0] = "sand";
        voxel[new V3(0, 0, 0), false] = sand;
        // Cells run with x fastest. (0,0,0) keeps dirt because sand's cell 0 is empty, (1,0,0)
        // becomes sand, and (1,1,1), the last cell, keeps dirt.
        Assert.Equal(new[] { "dirt", "sand", null, null, null, null, null, "dirt" }, voxel.Select(c => c.Value));
    }
}
