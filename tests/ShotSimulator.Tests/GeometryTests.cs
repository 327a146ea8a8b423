/*
 * Checks the generic 3D geometry on doubles: union, difference and intersection of cuboid meshes,
 * judged by volume and bounding box; line-line and line-triangle intersection; and the Direction90
 * axis type. Cube wraps Mesh<double>.Cuboid, and Bounds takes the per-axis minimum and maximum
 * over a mesh's vertices for comparison with expected boxes.
 */
using Xunit;
using zaldarel.Geometry;

namespace ShotSimulator.Tests;

public class GeometryTests
{
    /// <summary>
    /// The expected bounds treat the first three arguments as a centre and the last three as full
    /// sizes: centre 1 with size 2 spans [0,2].
    /// </summary>
    static Mesh<double> Cube(double x, double y, double z, double w, double h, double d) => Mesh<double>.Cuboid(x, y, z, w, h, d);

    static (Vector<double> min, Vector<double> max) Bounds(Mesh<double> m)
        => (new Vector<double>(m.Vertex.Min(v => v.x), m.Vertex.Min(v => v.y), m.Vertex.Min(v => v.z)),
            new Vector<double>(m.Vertex.Max(v => v.x), m.Vertex.Max(v => v.y), m.Vertex.Max(v => v.z)));

    [Fact]
    public void MeshCsgOfTwoOverlappingCubes()
    {
        // [0,2]^3 and [1,3]^3 share the unit cube [1,2]^3.
        var a = Cube(1, 1, 1, 2, 2, 2);
        var b = Cube(2, 2, 2, 2, 2, 2);
        // 2 x 2 x 2 = 8.
        Assert.Equal(8, a.Volume);
        var union = a + b;
        var except = a - b;
        var intersect = Extension.Intersect(a, b);
        // Union is 8 + 8 - 1 = 15 and difference is 8 - 1 = 7, compared to nine decimals.
        Assert.Equal(15, union.Volume, 9);
        Assert.Equal(7, except.Volume, 9);
        Assert.Equal(1, intersect.Volume, 9);
        Assert.Equal((new Vector<double>(0, 0, 0), new Vector<double>(3, 3, 3)), Bounds(union));
        Assert.Equal((new Vector<double>(0, 0, 0), new Vector<double>(2, 2, 2)), Bounds(except));
        Assert.Equal((new Vector<double>(1, 1, 1), new Vector<double>(2, 2, 2)), Bounds(intersect));
    }

    [Fact]
    public void MeshCsgKeepsFacesTheCubesShareOnce()
    {
        // [0,2]x[0,2]x[0,2] and [1,3]x[0,2]x[0,2] lie on the same planes at y and z = 0 and 2.
        var a = Cube(1, 1, 1, 2, 2, 2);
        var b = Cube(2, 1, 1, 2, 2, 2);
        // The overlap is [1,2]x[0,2]x[0,2], volume 4, so the union is 8 + 8 - 4 = 12. Faces lying
        // on the shared planes must neither disappear nor be counted twice for these volumes to
        // hold.
        Assert.Equal(12, Extension.Union(a, b).Volume, 9);
        Assert.Equal(4, Extension.Except(a, b).Volume, 9);
        Assert.Equal(4, Extension.Intersect(a, b).Volume, 9);
        // What remains of a is the slab with x in [0,1].
        Assert.Equal((new Vector<double>(0, 0, 0), new Vector<double>(1, 2, 2)), Bounds(Extension.Except(a, b)));
    }

    [Fact]
    public void LineIntersectGivesPointSharedPartOrNothing()
    {
        var l = new Line<double>(new Vector<double>(0, 0, 0), new Vector<double>(2, 2, 0));
        // The crossing at (1,1,0) lies halfway along both segments, so both parameters are 0.5.
        Assert.Equal(new Vector<double>(1, 1, 0), l.Intersect(new Line<double>(new Vector<double>(0, 2, 0), new Vector<double>(2, 0, 0)), out var a, out var b, true));
        Assert.Equal((0.5, 0.5), (a, b));
        // The second segment lies in the plane z = 1, parallel to the first one's plane z = 0, so
        // they have no common point.
        Assert.Null(l.Intersect(new Line<double>(new Vector<double>(0, 2, 1), new Vector<double>(2, 0, 1))));
        // Collinear overlapping segments yield their shared part as a Line, from (1,1,0) to
        // (2,2,0), instead of a point.
        Assert.Equal(new Line<double>(new Vector<double>(1, 1, 0), new Vector<double>(2, 2, 0)), l.Intersect(new Line<double>(new Vector<double>(3, 3, 0), new Vector<double>(1, 1, 0))));
        var triangle = new Triangle<double>(new Vector<double>(0, 0, 1), new Vector<double>(4, 0, 1), new Vector<double>(0, 4, 1));
        // The vertical segment at x = y = 1 pierces the triangle's plane z = 1 inside it.
        Assert.Equal(new Vector<double>(1, 1, 1), new Line<double>(new Vector<double>(1, 1, 0), new Vector<double>(1, 1, 2)).IntersectPoint(triangle));
        // At x = y = 3, x + y = 6 is past the hypotenuse x + y = 4, so the segment misses the
        // triangle.
        Assert.False(new Line<double>(new Vector<double>(3, 3, 0), new Vector<double>(3, 3, 2)).IsIntersect(triangle));
    }

    [Fact]
    public void Direction90FollowsTheLargestComponent()
    {
        // The largest component of (1,-3,2) in magnitude is y, and it is negative, so the cast
        // gives Down. Indexing by Down then reads 3, the component along that direction.
        Assert.Equal(Direction90.Down.Value, ((Direction90)new Vector<double>(1, -3, 2)).Value);
        Assert.Equal(Direction90.Up.Value, (-Direction90.Down).Value);
        Assert.Equal(3.0, new Vector<double>(1, -3, 2)[Direction90.Down]);
        Assert.Equal(new Vector<double>(0, 0, 1), (Vector<double>)Direction90.Forward);
    }
}
