/*
 * Intersects the line by passing its two sorted endpoints to the two-point IntersectPoint
 * overload.
 */
using System;

namespace zaldarel.Geometry
{
    using System;
    using static zaldarel.Extension;
    using static zaldarel.Geometry.Geometry;

    public partial class RayPlane<T> : Ray<T>
       where T : IComparable<T>
    {
        new public Vector<T>? IntersectPoint(Line<T> L)
        {
            var A = L.A;
            var B = L.B;
            return IntersectPoint(A, B);
        }
    }
}
