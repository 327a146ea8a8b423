using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Num;

namespace zaldarel.Geometry
{
    public partial class Mesh<T>
    {
        public partial class BinarySpacePartitioning
        {
            public partial class Node
            {
                /// <summary>
                /// The polygons lying on Plane, facing either way.
                /// </summary>
                public List<IPolygon<T>> Coplanar { get; } = new List<IPolygon<T>>();

                /// <summary>
                /// Sorts polygons into the tree: the first one gives an empty node its plane, those on
                /// the plane stay here, the others go in front (Positive) or behind (Negative), cut in
                /// two where they cross it. Null and flat-to-a-line polygons are left out.
                /// </summary>
                public void Insert(IEnumerable<IPolygon<T>> Polygon)
                {
                    List<IPolygon<T>> positive = new List<IPolygon<T>>(), negative = new List<IPolygon<T>>();
                    foreach (var polygon in Polygon)
                    {
                        if (polygon == null || polygon.Normal == Vector<T>.Zero) continue;
                        if (Plane == null) Plane = new RayPlane<T>(polygon[0], polygon.Normal);
                        switch (polygon.IsOn(Plane))
                        {
                            case 0: Coplanar.Add(polygon); break;
                            case 1: positive.Add(polygon); break;
                            case -1: negative.Add(polygon); break;
                            default:
                                var (P, N) = polygon.SplitByPlane_Lite(Plane);
                                positive.Add(P);
                                negative.Add(N);
                                break;
                        }
                    }
                    if (positive.Count > 0) (Positive ??= new Node()).Insert(positive);
                    if (negative.Count > 0) (Negative ??= new Node()).Insert(negative);
                }

                public IEnumerable<IPolygon<T>> AllPolygon => Coplanar
                    .Concat(Positive?.AllPolygon ?? Enumerable.Empty<IPolygon<T>>())
                    .Concat(Negative?.AllPolygon ?? Enumerable.Empty<IPolygon<T>>());

                /// <summary>
                /// Cuts the polygon by the solid whose surface this tree holds, and adds each part with
                /// its place: 1 outside, -1 inside, 0 on the surface facing the same way, 2 on the
                /// surface facing the other way. Past the last plane, the front is outside and the back
                /// inside.
                /// </summary>
                public void Classify(IPolygon<T> polygon, List<(IPolygon<T> polygon, int place)> result)
                {
                    switch (polygon.IsOn(Plane))
                    {
                        case 1: Down(Positive, polygon, 1, result); break;
                        case -1: Down(Negative, polygon, -1, result); break;
                        case 0:
                            // What lies just in front of a part and just behind it tells whether the
                            // part is on the surface, and which way the surface faces there.
                            var front = new List<(IPolygon<T> polygon, int place)>();
                            Down(Positive, polygon, 1, front);
                            foreach (var f in front)
                            {
                                var back = new List<(IPolygon<T> polygon, int place)>();
                                Down(Negative, f.polygon, -1, back);
                                foreach (var b in back)
                                    result.Add((b.polygon, b.place == f.place ? f.place
                                        : Math.Sign(b.polygon.Normal.Dot(Plane.Direction).CompareTo(Num<T>.Zero)) == f.place ? 0 : 2));
                            }
                            break;
                        default:
                            var (P, N) = polygon.SplitByPlane_Lite(Plane);
                            Down(Positive, P, 1, result);
                            Down(Negative, N, -1, result);
                            break;
                    }
                }

                static void Down(Node node, IPolygon<T> polygon, int leaf, List<(IPolygon<T> polygon, int place)> result)
                {
                    if (node == null) result.Add((polygon, leaf));
                    else node.Classify(polygon, result);
                }
            }

            /// <summary>
            /// Keeps the parts of A's polygons outside B's solid when AOutside, else those inside,
            /// turned round when AReverse; the same for B's against A. A part on the other's surface
            /// facing the other way counts as outside when OverlapNonSameDirectionOutside. One facing
            /// the same way counts as outside for A and inside for B when
            /// OverlapSameDirectionFirstMeshOutside, and the other way round otherwise, so that such a
            /// face is kept at most once.
            /// </summary>
            public Mesh<T> CSG(bool AOutside, bool AReverse, bool BOutside, bool BReverse, bool OverlapNonSameDirectionOutside, bool OverlapSameDirectionFirstMeshOutside)
            {
                var result = new List<IPolygon<T>>();
                Keep(treeA, treeB, AOutside, AReverse, OverlapSameDirectionFirstMeshOutside, OverlapNonSameDirectionOutside, result);
                Keep(treeB, treeA, BOutside, BReverse, !OverlapSameDirectionFirstMeshOutside, OverlapNonSameDirectionOutside, result);
                return new Mesh<T>(result);
            }

            static void Keep(Node from, Node against, bool outside, bool reverse, bool sameOutside, bool otherOutside, List<IPolygon<T>> result)
            {
                var parts = new List<(IPolygon<T> polygon, int place)>();
                foreach (var polygon in from.AllPolygon)
                    against.Classify(polygon, parts);
                foreach (var (polygon, place) in parts)
                    if ((place == 1 || place == 0 && sameOutside || place == 2 && otherOutside) == outside)
                        result.Add(reverse ? new SimpleConvexPolygon<T>(polygon.Reverse().ToList()) : polygon);
            }
        }
    }
}
