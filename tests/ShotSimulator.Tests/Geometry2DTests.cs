/*
 * Checks the float 2D geometry types by building shapes from literal coordinates. It covers where
 * two lines cross and how far along each, the difference between segment and infinite-line
 * intersection, triangle equality when the start vertex differs, shared edges, collinearity, and
 * quadrilateral convexity and area. It also checks that CALRAREXQuadrilateral undoes the bilinear
 * blend of its corners to three decimals.
 */
using Xunit;
using zaldarel.Geometry2D.Float;

namespace ShotSimulator.Tests;

public class Geometry2DTests
{
    [Fact]
    public void LineIntersectGivesCrossingPointAndParameters()
    {
        // The diagonals of the square [0,2]x[0,2] cross at (1,1), halfway along each, so both
        // parameters are 0.5.
        var p = new Line(new Vector(2, 2), new Vector(0, 0)).Intersect(new Line(new Vector(0, 2), new Vector(2, 0)), out var tA, out var tB);
        Assert.Equal(new Vector(1, 1), p);
        Assert.Equal((0.5f, 0.5f), (tA, tB));
    }

    [Fact]
    public void LineIntersectRejectsParallelLinesAndSegmentsThatDoNotReach()
    {
        var a = new Line(new Vector(0, 0), new Vector(1, 1));
        // Both lines have slope 1 but are offset by 1 in y, so even as infinite lines they never
        // cross.
        Assert.Null(a.Intersect(new Line(new Vector(0, 1), new Vector(1, 2)), LineSegment: false));
        var apart = new Line(new Vector(3, 0), new Vector(4, -1));
        // The line through (3,0) and (4,-1) is y = 3 - x and meets y = x at (1.5,1.5), beyond the
        // end of both segments, so only the LineSegment: false call finds the point.
        Assert.Null(a.Intersect(apart));
        Assert.Equal(new Vector(1.5f, 1.5f), a.Intersect(apart, LineSegment: false));
    }

    [Fact]
    public void TriangleKeepsRotationsEqualAndFindsSharedEdge()
    {
        var t1 = new Triangle(new Vector(1, 0), new Vector(0, 1), new Vector(0, 0));
        var t2 = new Triangle(new Vector(1, 0), new Vector(1, 1), new Vector(0, 1));
        // t1 lists the expected corners starting from the second one, so equality must not depend
        // on which vertex comes first.
        Assert.Equal(new Triangle(new Vector(0, 0), new Vector(1, 0), new Vector(0, 1)), t1);
        Assert.True(t1.IsConnected(t2));
        // The two unit triangles share only the hypotenuse between (0,1) and (1,0), and that edge
        // is what Intersect is expected to return.
        Assert.True(t1.Intersect(t2) == new Line(new Vector(0, 1), new Vector(1, 0)));
        Assert.False(t1.IsCollinear);
        Assert.True(new Triangle(new Vector(0, 0), new Vector(1, 1), new Vector(3, 3)).IsCollinear);
    }

    [Fact]
    public void QuadrilateralIsConvexAndAreaForSquareAndDart()
    {
        var square = new Quadrilateral(new Vector(2, 2), new Vector(0, 2), new Vector(0, 0), new Vector(2, 0));
        Assert.True(square.IsConvex);
        // Corners are given counterclockwise, and the square of side 2 has area 4.
        Assert.Equal(4f, square.Area);
        var dart = new Quadrilateral(new Vector(0, 0), new Vector(2, 1), new Vector(4, 0), new Vector(2, 4));
        Assert.False(dart.IsConvex);
        // The corner (2,1) lies inside the triangle of the other three, so the angle there is
        // reflex. Shoelace: 0 - 4 + 16 + 0 = 12, halved to 6.
        Assert.Equal(6f, dart.Area);
    }

    [Theory]
    [InlineData(10, 10, 110, 20, 5, 90, 120, 100)] // no parallel sides: quadratic branch
    [InlineData(0, 0, 4, 1, 1, 3, 5, 4)]           // parallelogram: linear branch
    public void CALRAREXQuadrilateralInterpolationFactorsInvertBilinearMap(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy)
    {
        var (A, B, C, D) = (new Vector(ax, ay), new Vector(bx, by), new Vector(cx, cy), new Vector(dx, dy));
        var quad = new CALRAREXQuadrilateral(A, B, C, D);
        var (u, v) = (0.3f, 0.6f);
        // p is the bilinear blend at (u,v) = (0.3,0.6), with A, B, C and D weighted as the corners
        // (0,0), (1,0), (0,1) and (1,1) of parameter space. InterpolationFactors must return
        // (u,v).
        var p = A * ((1 - u) * (1 - v)) + B * (u * (1 - v)) + C * ((1 - u) * v) + D * (u * v);
        var f = quad.InterpolationFactors(p);
        Assert.Equal(u, f.x, 3);
        Assert.Equal(v, f.y, 3);
    }
}
