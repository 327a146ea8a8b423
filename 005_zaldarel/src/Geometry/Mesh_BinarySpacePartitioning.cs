/*
 * Builds binary space partitioning nodes from triangle meshes and combines two such trees for the
 * mesh boolean operations. GetLineToTriangle indexes every polygon edge by its line, sorted into
 * two lists by vertex order. Build turns the pairs of entries that share a polygon into index
 * pairs in O, takes its plane from the first triangle, and recurses into positive and negative
 * children. The static CSG builds one tree per mesh, stores both on a new instance and passes the
 * six flags to the instance CSG.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;

namespace zaldarel.Geometry
{
    public partial class Mesh<T>
    {
        public partial class BinarySpacePartitioning
        {
            public partial class Node
            {
                /// <summary>
                /// The output dictionary is created fresh on each call, so entries from earlier
                /// calls never carry over.
                /// </summary>
                public static void GetLineToTriangle(IIndexedEnumerable<Triangle<T>> w,
                    out Dictionary<Line<T>, (List<(IPolygon<T>, int)>, List<(IPolygon<T>, int)>)> LineToTriangleOut)
                {
                    var LineToTriangle = LineToTriangleOut = new Dictionary<Line<T>, (List<(IPolygon<T>, int)>, List<(IPolygon<T>, int)>)>();
                    Action<IPolygon<T>> bdy = polygon =>
                    {
                        foreach (var x in polygon.Index())
                        {
                            var p0 = polygon[x];
                            var p1 = polygon[x + 1];
                            var lineKey = new Line<T>(p0, p1);
                            // An edge whose first vertex compares lower than its second goes to
                            // Item1 and the reverse goes to Item2, so one key holds both
                            // directions of edges that map to it.
                            var bHighFirst = p0.CompareTo(p1) < 0;
                            // The first edge seen for a key creates both lists with one of them
                            // empty; later edges for that key are only appended.
                            if (LineToTriangle.ContainsKey(lineKey) == false)
                            {
                                if (bHighFirst)
                                {
                                    LineToTriangle.Add(lineKey, (new List<(IPolygon<T>, int)>() { (polygon, x) },
                                        new List<(IPolygon<T>, int)>()));
                                }
                                else
                                {
                                    LineToTriangle.Add(lineKey, (new List<(IPolygon<T>, int)>(),
                                        new List<(IPolygon<T>, int)>() { (polygon, x) }));
                                }
                            }
                            else
                            {
                                if (bHighFirst)
                                    LineToTriangle[lineKey].Item1.Add((polygon, x));
                                else
                                    LineToTriangle[lineKey].Item2.Add((polygon, x));
                            }
                        }
                    };
                    w.foreach2(bdy);
                }

                /// <summary>
                /// Holds index pairs built by Build; SplitTriangleBySpace reads the first pair as
                /// its reference and every pair as a triangle index plus vertex index.
                /// </summary>
                public List<(int, int)> O { get; private set; } = new List<(int, int)>();

                public Node Positive { get; private set; } = null;
                public Node Negative { get; private set; } = null;
                public RayPlane<T>? Plane { get; private set; } = null;

                (IIndexedEnumerable<Triangle<T>> P, IIndexedEnumerable<Triangle<T>> N) SplitTriangleBySpace(
                    IIndexedEnumerable<Triangle<T>> w)
                {
                    // A node that was never built has no plane, and the default tuple gives null
                    // for both halves.
                    if (Plane == null)
                        return default;
                    var origin = (A: (IPolygon<T>)w[O[0].Item1], B: w[O[0].Item1][O[0].Item2], C: w[O[0].Item2], forward: 1);
                    // Puts points on or in front of the reference triangle's plane before points
                    // behind it. Within one group the order comes from each point's side of the
                    // other triangle's plane, multiplied by forward.
                    Func<(IPolygon<T> A, Vector<T> B, Triangle<T> C, int forward), (IPolygon<T> A, Vector<T> B, Triangle<T> C, int forward), int, int> sort =
                        (a, b, forward) =>
                        {
                            if (a.B.IsOn(origin.C.Plane) >= 0)
                            {
                                if (b.B.IsOn(origin.C.Plane) >= 0)
                                    return a.B.IsOn(b.C.Plane) * forward;
                                return -1;
                            }
                            else
                            {
                                if (b.B.IsOn(origin.C.Plane) >= 0)
                                    return 1;
                                return a.B.IsOn(b.C.Plane) * forward;
                            }
                        };
                    var P = new List<(IPolygon<T>, Vector<T>, Triangle<T>, int forward)>();
                    var N = new List<(IPolygon<T>, Vector<T>, Triangle<T>, int forward)>();
                    // Both lists hold the same triangles; P is sorted with forward 1 and N with
                    // forward -1, so only the ordering within each group differs.
                    P = O.Select(t => ((IPolygon<T>)w[t.Item1], w[t.Item1][t.Item2], w[t.Item1], 1)).ToList();
                    N = O.Select(t => ((IPolygon<T>)w[t.Item1], w[t.Item1][t.Item2], w[t.Item1], -1)).ToList();
                    P.Sort((a, b) => sort(a, b, 1));
                    N.Sort((a, b) => sort(a, b, -1));
                    return (new Mesh<T>(P.Select(t => (t.Item3.A, t.Item3.B, t.Item3.C))),
                        new Mesh<T>(N.Select(t => (t.Item3.A, t.Item3.B, t.Item3.C))));
                }

                public static Node Create(IIndexedEnumerable<Triangle<T>> toCsg)
                {
                    var node = new Node();
                    node.Insert(toCsg);
                    return node;
                }

                /// <summary>
                /// An empty input leaves the node without a plane or children, which is where the
                /// recursion stops.
                /// </summary>
                internal void Build(IIndexedEnumerable<Triangle<T>> T_)
                {
                    if (T_.Count() == 0)
                    {
                        return;
                    }

                    // The node's splitting plane is always the plane of the first input triangle.
                    Plane = T_[0].Plane;
                    O.Clear();
                    {
                        GetLineToTriangle(T_, out var LineToTriangle);
                        foreach (var LineIndex in LineToTriangle)
                        {
                            var a = LineIndex.Value.Item1;
                            var b = LineIndex.Value.Item2;
                            var Except =
                                from LineEq in a
                                where b.Any(LineEq2 => LineEq2.Item1 == LineEq.Item1)
                                from i in Enumerable.Range(0, b.Count)
                                where b[i].Item1 == LineEq.Item1
                                select (i, LineEq.Item2);
                            var Make =
                                from LineEq in a
                                where b.Any(LineEq2 => LineEq2.Item1 == LineEq.Item1) == false
                                select LineEq.Item2;
                            // The indices are sorted in descending order so each RemoveAt leaves
                            // the indices still waiting to be removed unchanged.
                            var Make2 = from i in Enumerable.Range(0, b.Count)
                                where Except.Any(j => j.i == i) == false
                                orderby i descending
                                select i;
                            a.RemoveAll(s => Except.Any(i => i.Item2 == s.Item2));
                            foreach (var i in Make2)
                                b.RemoveAt(i);
                            // When both directions keep entries, every pair sharing the same
                            // polygon object is recorded; otherwise the single remaining side is
                            // recorded with -1 in the other slot.
                            if (a.Count > 0 && b.Count > 0)
                            {
                                var Pair =
                                    from aa in a
                                    from bb in b
                                    where aa.Item1 == bb.Item1
                                    select (aa.Item2, bb.Item2);
                                O.AddRange(Pair);
                            }
                            else
                            {
                                if (a.Count != 0)
                                    O.Add((a[0].Item2, -1));
                                else
                                    O.Add((-1, b[0].Item2));
                            }
                        }
                    }

                    foreach (var i in O.Select((x, y) => (x.Item1 != -1 ? x.Item1 : x.Item2, y)).OrderBy(x => x.Item1)
                        .Select(x => x.y).Reverse())
                        O.RemoveAt(i);

                    var Splitted = SplitTriangleBySpace(T_);
                    // A child is created only for a non-empty half, so the recursion ends when a
                    // split produces no triangles.
                    if (Splitted.P != null && Splitted.P.Count() > 0)
                    {
                        Positive = new Node();
                        Positive.Build(Splitted.P);
                    }

                    if (Splitted.N != null && Splitted.N.Count() > 0)
                    {
                        Negative = new Node();
                        Negative.Build(Splitted.N);
                    }
                }
            };

            /// <summary>
            /// The two trees are kept on the instance so that the instance CSG can work on both of
            /// them.
            /// </summary>
            Node? treeA = null, treeB = null;

            public static Mesh<T> CSG(
                IMesh<T> A,
                IMesh<T> B,
                bool Add23ForAIntersects = false,
                bool Add20AllForAIntersects = false,
                bool Add18ForBIntersects = false,
                bool Add3ForAIntersects = false,
                bool Add5ForBIntersects = false,
                bool Add1ForBIntersects = false)
            {
                // These locals share their names with the fields, so they are assigned to the new
                // instance explicitly through output before the instance CSG runs.
                var treeA = new Node();
                var treeB = new Node();
                treeA.Insert(A.Triangle);
                treeB.Insert(B.Triangle);
                var output = new BinarySpacePartitioning();
                output.treeA = treeA;
                output.treeB = treeB;
                return output.CSG(Add23ForAIntersects, Add20AllForAIntersects, Add18ForBIntersects, Add3ForAIntersects, Add5ForBIntersects, Add1ForBIntersects);
            }
        }
    }
}
