/*
 * Stores a triangle mesh as a shared vertex array plus index triples and builds Triangle values
 * from them on demand. Set is the deduplicating path: it gives each distinct vertex one index and
 * rewrites every triangle as three indices into that array. GetConnectedTriangle and
 * GetConnectedPolygon find neighbours across edges by grouping edge uses into forward and backward
 * lists and pairing them after a sort around the edge; IsComplete relies on that pairing throwing.
 * Volume, scaling, reversal and conversion work directly on the two arrays, while the template
 * methods build cuboids and square faces from fixed index tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using zaldarel.Num;

namespace zaldarel.Geometry
{
    public partial class Mesh<T> : IndexedEnumerable<Triangle<T>>, IMesh<T> where T : IComparable<T>
    {
        #region CSG

        /// <summary>
        /// Passes this mesh as the first operand and forwards every flag unchanged, so the flag
        /// meanings are defined entirely by BinarySpacePartitioning.CSG.
        /// </summary>
        public Mesh<T> CSG(Mesh<T> MB, bool AOutside, bool AReverse, bool BOutside, bool BReverse, bool OverlapNonSameDirectionOutside, bool OverlapSameDirectionFirstMeshOutside) => BinarySpacePartitioning.CSG(this, MB, AOutside, AReverse, BOutside, BReverse, OverlapNonSameDirectionOutside, OverlapSameDirectionFirstMeshOutside);

        public static Mesh<T> operator +(Mesh<T> A, IMesh<T> B)
        {
            return A.Union(B);
        }

        public static Mesh<T> operator -(Mesh<T> A, IMesh<T> B)
        {
            return A.Except(B);
        }

        #endregion

        #region Property

        /// <summary>
        /// Shared vertex storage; TriangleVertex entries are indices into this array, so reordering
        /// it without remapping those indices corrupts every triangle.
        /// </summary>
        public Vector<T>[] Vertex { get; protected set; }

        /// <summary>
        /// Each triple indexes Vertex, and its A, B, C order is the winding, which Reversed flips
        /// by swapping B and C.
        /// </summary>
        public (int A, int B, int C)[] TriangleVertex { get; protected set; }

        public override Triangle<T> this[int index]
        {
            get
            {
                (var a, var b, var c) = TriangleVertex[index];
                // A new Triangle is built on every access; an index outside either array surfaces
                // as the array's own IndexOutOfRangeException.
                return new Triangle<T>(in Vertex[a], in Vertex[b], in Vertex[c]);
            }
            // Mesh contents cannot be replaced per triangle; they change only through Set or the
            // protected setters.
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Counts index triples, including degenerate ones that the Triangle property leaves as
        /// null.
        /// </summary>
        public override int Count => TriangleVertex.Length;

        /// <summary>
        /// A null input yields an empty mesh rather than an exception.
        /// </summary>
        protected void Set(IEnumerable<Triangle<T>> value)
        {
            if (value == null)
            {
                Vertex = new Vector<T>[0];
                TriangleVertex = new (int A, int B, int C)[0];
            }
            else
            {
                // Indices follow first appearance, e.g. triangles (P,Q,R),(R,Q,S) give P=0, Q=1,
                // R=2, S=3 and index triples (0,1,2),(2,1,3); equal vectors share one slot through
                // the dictionary's equality.
                Dictionary<Vector<T>, int> VertexIndex = new Dictionary<Vector<T>, int>();
                foreach (var t in value)
                    foreach (var vertex in t)
                        if (!VertexIndex.ContainsKey(vertex))
                            VertexIndex.Add(vertex, VertexIndex.Count);
                // Placing each key at its stored index makes the array order match the
                // first-appearance order assigned above.
                Vertex = new Vector<T>[VertexIndex.Count];
                foreach (var kv in VertexIndex)
                    Vertex[kv.Value] = kv.Key;
                // One slot per input triangle, in input order, so triangle i keeps position i.
                TriangleVertex = new (int A, int B, int C)[value.Count()];
                var i = 0;
                foreach (var t in value)
                {
                    // Every lookup succeeds because the first pass added each vertex of the same
                    // triangles.
                    TriangleVertex[i] = (VertexIndex[t.A], VertexIndex[t.B], VertexIndex[t.C]);
                    i++;
                }
            }
        }

        /// <summary>
        /// Triangles where any two vertices compare equal are left null instead of built, so the
        /// array always has Count entries and index i still matches TriangleVertex[i].
        /// </summary>
        public Triangle<T>[] Triangle
        {
            get
            {
                var triangles = new Triangle<T>[TriangleVertex.Length];
                for (int i = 0; i < triangles.Length; i++)
                    if (Vertex[TriangleVertex[i].A].CompareTo(Vertex[TriangleVertex[i].B]) != 0 &&
                        Vertex[TriangleVertex[i].B].CompareTo(Vertex[TriangleVertex[i].C]) != 0 &&
                        Vertex[TriangleVertex[i].C].CompareTo(Vertex[TriangleVertex[i].A]) != 0)
                        triangles[i] = new Triangle<T>(Vertex[TriangleVertex[i].A], Vertex[TriangleVertex[i].B], Vertex[TriangleVertex[i].C]);
                return triangles;
            }
            // Assigning triangles rebuilds both arrays through the deduplicating Set.
            protected set => Set(value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Goes through Set, so equal vertices across triangles are merged.
        /// </summary>
        public Mesh(IEnumerable<Triangle<T>> Triangle) => Set(Triangle);

        /// <summary>
        /// Each polygon contributes its triangulation, and the combined list is deduplicated once
        /// by Set.
        /// </summary>
        public Mesh(IEnumerable<IPolygon<T>> Polygon)
        {
            var Triangle = new List<Triangle<T>>();
            foreach (var polygon in Polygon)
                Triangle.AddRange(polygon.Triangle);
            Set(Triangle);
        }

        /// <summary>
        /// The given arrays are stored as they are, with no copy and no merging of equal vertices;
        /// null for either becomes an empty array.
        /// </summary>
        public Mesh(Vector<T>[] Vertex = null, (int A, int B, int C)[] TriangleVertex = null)
        {
            this.Vertex = Vertex ?? new Vector<T>[0];
            this.TriangleVertex = TriangleVertex ?? new (int A, int B, int C)[0];
        }

        #endregion

        #region Method

        /// <summary>
        /// Maps each (triangle, edge) to the triangle on the other side of that edge, so every key
        /// gets exactly one partner.
        /// </summary>
        public static Dictionary<(Triangle<T> triangle, Line<T> line), Triangle<T>> GetConnectedTriangle(Triangle<T>[] Triangle)
        {
            var LineToTriangle = new Dictionary<Line<T>, (List<(Triangle<T> triangle, Vector<T> otherVertex)> forward, List<(Triangle<T> triangle, Vector<T> otherVertex)> backward)>();
            // AB is always filed as forward and CA always as backward, while BC is forward only
            // when B compares below C; each entry also keeps the vertex opposite the edge for
            // sorting.
            foreach (var triangle in Triangle)
                foreach (var (line, forward, otherVertex) in new (Line<T> line, bool forward, Vector<T> otherVertex)[] { (triangle.AB, true, triangle.C), (triangle.BC, triangle.B.CompareTo(triangle.C) < 0, triangle.A), (triangle.CA, false, triangle.B) })
                    if (!LineToTriangle.ContainsKey(line))
                        if (forward) LineToTriangle.Add(line, (new List<(Triangle<T> triangle, Vector<T> otherVertex)> { (triangle, otherVertex) }, new List<(Triangle<T> triangle, Vector<T> otherVertex)>()));
                        else LineToTriangle.Add(line, (new List<(Triangle<T> triangle, Vector<T> otherVertex)>(), new List<(Triangle<T> triangle, Vector<T> otherVertex)> { (triangle, otherVertex) }));
                    else
                    if (forward) LineToTriangle[line].forward.Add((triangle, otherVertex));
                    else LineToTriangle[line].backward.Add((triangle, otherVertex));
            var Result = new Dictionary<(Triangle<T> triangle, Line<T> line), Triangle<T>>();
            foreach (var kv in LineToTriangle)
            {
                var forwards = kv.Value.forward;
                var backwards = kv.Value.backward;
                // Every edge needs as many forward uses as backward ones; a mismatch, such as an
                // edge used by only one triangle, throws, and IsComplete reports that as false.
                if (forwards.Count != backwards.Count) throw new Exception("zaldarel ConnectedTriangle Forward Count Not Equal Backward Count " + Triangle.ToJson(null, false) + " On The Line " + kv.ToJson(null, false));
                // Lists are non-empty here because each key was created with one entry and both
                // counts are equal.
                var origin = forwards[0];
                // Entries whose opposite vertex lies on or in front of the origin triangle's plane
                // sort before those behind it; within one side they are ordered by where a's
                // opposite vertex falls against b's plane, with the sign flipped for the backward
                // list.
                Func<(Triangle<T> triangle, Vector<T> otherVertex), (Triangle<T> triangle, Vector<T> otherVertex), int, int> sort = (a, b, forward) =>
                {
                    if (a.otherVertex.IsOn(origin.triangle.Plane) >= 0)
                    {
                        if (b.otherVertex.IsOn(origin.triangle.Plane) >= 0) return a.otherVertex.IsOn(b.triangle.Plane) * forward;
                        else return -1;
                    }
                    else
                    {
                        if (b.otherVertex.IsOn(origin.triangle.Plane) >= 0) return 1;
                        else return a.otherVertex.IsOn(b.triangle.Plane) * forward;
                    }
                };
                // Both lists are sorted around the same origin so that equal positions can be
                // paired afterwards.
                forwards.Sort((a, b) => sort(a, b, 1));
                backwards.Sort((a, b) => sort(a, b, -1));
                // The i-th forward use is paired with the i-th backward use, and the link is
                // stored both ways; Add throws if a (triangle, edge) key comes up twice.
                foreach (var i in kv.Value.forward.Index())
                {
                    Result.Add((backwards[i].triangle, kv.Key), forwards[i].triangle);
                    Result.Add((forwards[i].triangle, kv.Key), backwards[i].triangle);
                }
            }
            return Result;
        }

        /// <summary>
        /// Same pairing as GetConnectedTriangle, but along polygon edges, with both ends identified
        /// by (polygon, vertex index) instead of by triangles.
        /// </summary>
        public static Dictionary<(IPolygon<T> polygon, int vertex), (IPolygon<T> polygon, int vertex)> GetConnectedPolygon(IEnumerable<IPolygon<T>> Polygon)
        {
            var LineToTriangle = new Dictionary<Line<T>, (List<(IPolygon<T> polygon, int vertex)> forward, List<(IPolygon<T> polygon, int vertex)> backward)>();
            Action<IPolygon<T>> addLine = polygon =>
            {
                foreach (var vertexLine in polygon.VertexLine)
                    if (!LineToTriangle.ContainsKey(vertexLine.line))
                        if (vertexLine.forward) LineToTriangle.Add(vertexLine.line, (new List<(IPolygon<T> polygon, int vertex)> { (polygon, vertexLine.vertex) }, new List<(IPolygon<T> polygon, int vertex)>()));
                        else LineToTriangle.Add(vertexLine.line, (new List<(IPolygon<T> polygon, int vertex)>(), new List<(IPolygon<T> polygon, int vertex)> { (polygon, vertexLine.vertex) }));
                    else
                    if (vertexLine.forward) LineToTriangle[vertexLine.line].forward.Add((polygon, vertexLine.vertex));
                    else LineToTriangle[vertexLine.line].backward.Add((polygon, vertexLine.vertex));
            };
            foreach (var polygon in Polygon)
            {
                addLine(polygon);
                // Hole boundaries are added as polygons of their own, so hole edges pair with the
                // edges of neighbouring polygons.
                foreach (var hole in polygon.Hole)
                    addLine(hole);
            }
            Func<List<(IPolygon<T> polygon, int vertex)>, List<(IPolygon<T> polygon, Vector<T> otherVertex, Triangle<T>, int vertex)>> appendOtherVertex = polygons =>
            {
                // For each entry this adds the value the polygon yields for its normal at that
                // vertex, plus a triangle through the next, current and previous vertices whose
                // plane is used in the sort below.
                var result = polygons.Select(b => (b.polygon, b.polygon[b.polygon.Normal, b.vertex], new Triangle<T>(b.polygon[b.vertex + 1], b.polygon[b.vertex], b.polygon[b.vertex - 1]), b.vertex)).ToList();
                return result;
            };
            var Result = new Dictionary<(IPolygon<T> polygon, int vertex), (IPolygon<T> polygon, int vertex)>();
            foreach (var kv in LineToTriangle)
            {
                var forwards = kv.Value.forward;
                var backwards = kv.Value.backward;
                // A count mismatch throws with both lists serialised, so the message shows exactly
                // which polygon edges were left unpaired.
                if (forwards.Count != backwards.Count) throw new Exception("zaldarel ConnectedPolygon Forward Count " + forwards.Count + " Not Equal Backward Count " + backwards.Count + " Where Forward: " + forwards.Select(a => (new Polygon<T>(a.polygon, a.polygon.Hole), a.vertex)).ToList().ToJson(null, false) + " Where Backward: " + backwards.Select(a => (new Polygon<T>(a.polygon, a.polygon.Hole), a.vertex)).ToList().ToJson(null, false) + " On The Line " + kv.Key.ToJson(null, false));
                if (forwards.Count == 1)
                {
                    Result.Add(backwards[0], forwards[0]);
                    Result.Add(forwards[0], backwards[0]);
                    continue;
                    //When Count == 1, Polygon forward and backward the Polygon(Reverse Triangle Direction) is equal, vertex not equal.
                }
                var forwardValueOrigins = appendOtherVertex(kv.Value.forward);
                var backwardValueOrigins = appendOtherVertex(kv.Value.backward);
                // The first forward entry's vertex triangle supplies the reference plane for the
                // whole sort on this edge.
                var origin = forwardValueOrigins[0];
                // Same ordering rule as in GetConnectedTriangle, using Item2 as the test point and
                // Item3's plane as the reference.
                Func<(IPolygon<T>, Vector<T>, Triangle<T>, int), (IPolygon<T>, Vector<T>, Triangle<T>, int), int, int> sort = (a, b, forward) =>
                {
                    if (a.Item2.IsOn(origin.Item3.Plane) >= 0)
                    {
                        if (b.Item2.IsOn(origin.Item3.Plane) >= 0) return a.Item2.IsOn(b.Item3.Plane) * forward;
                        else return -1;
                    }
                    else
                    {
                        if (b.Item2.IsOn(origin.Item3.Plane) >= 0) return 1;
                        else return a.Item2.IsOn(b.Item3.Plane) * forward;
                    }
                };
                forwardValueOrigins.Sort((a, b) => sort(a, b, 1));
                backwardValueOrigins.Sort((a, b) => sort(a, b, -1));
                // Pairs sorted entries by position and records each link in both directions.
                foreach (var i in kv.Value.forward.Index())
                {
                    Result.Add((backwardValueOrigins[i].Item1, backwardValueOrigins[i].Item4), (forwardValueOrigins[i].Item1, forwardValueOrigins[i].Item4));
                    Result.Add((forwardValueOrigins[i].Item1, forwardValueOrigins[i].Item4), (backwardValueOrigins[i].Item1, backwardValueOrigins[i].Item4));
                }
            }
            return Result;
        }

        /// <summary>
        /// Recomputed on every access with nothing cached, and the Triangle array it works from can
        /// hold nulls for degenerate triangles.
        /// </summary>
        public Dictionary<(Triangle<T>, Line<T>), Triangle<T>> ConnectedTriangle => GetConnectedTriangle(Triangle);

        /// <summary>
        /// Any exception from building the adjacency counts as incomplete, whether it is the
        /// forward/backward count mismatch or a duplicate-key error.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                try
                {
                    var ct = ConnectedTriangle;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Walks the triangles through the indexer, so every index triple is checked, and stops at
        /// the first collinear one.
        /// </summary>
        public bool HasCollinearTriangle
        {
            get
            {
                foreach (var triangle in this)
                    if (triangle.IsCollinear)
                        return true;
                return false;
            }
        }

        #endregion

        #region 取値

        /// <summary>
        /// Sums one determinant per triangle with the origin as the shared fourth point; on a
        /// closed surface the choice of that point cancels out, so any fixed point would give the
        /// same total.
        /// </summary>
        public T Volume
        {
            get
            {
                var Volume = Num<T>.Zero;
                var origin = Num<Vector<T>>.Zero;
                foreach (var (a, b, c) in TriangleVertex)
                    Volume = Volume.Plus(Geometry.Determinant(in Vertex[a], in Vertex[b], in Vertex[c], in origin));
                // The sign of the total depends on the winding convention; dividing by -6 outside
                // LeftHand keeps a correctly wound solid positive. For example, the unit cube from
                // Cuboid(1,1,1) gives a total of 6, so its volume is 1 under LeftHand.
                return Geometry.CoordinateSystem == Geometry.CoordinateSystemType.LeftHand
                    ? Volume.Divide(6.To<int, T>())
                    : Volume.Divide((-6).To<int, T>());
            }
        }

        #endregion

        #region To

        /// <summary>
        /// Each vertex is converted, but the new mesh reuses this mesh's TriangleVertex array
        /// rather than a copy.
        /// </summary>
        public Mesh<ToT> To<ToT>() where ToT : IComparable<ToT>
        {
            var vertex = new Vector<ToT>[Vertex.Length];
            foreach (var i in Vertex.Index())
                vertex[i] = Vertex[i].To<ToT>();
            return new Mesh<ToT>(vertex, TriangleVertex);
        }

        #endregion

        #region Operator

        /// <summary>
        /// Scales component-wise, e.g. vertex (1,2,3) times (2,2,2) becomes (2,4,6); the indices
        /// are cloned so the two meshes share no arrays.
        /// </summary>
        public static Mesh<T> operator *(Mesh<T> a, in Vector<T> b)
        {
            var Vertex = new Vector<T>[a.Vertex.Length];
            foreach (var i in Vertex.Index())
                Vertex[i] = new Vector<T>(a.Vertex[i].x.Multiply(b.x), a.Vertex[i].y.Multiply(b.y), a.Vertex[i].z.Multiply(b.z));
            return new Mesh<T>(Vertex, (ValueTuple<int, int, int>[])a.TriangleVertex.Clone());
        }

        /// <summary>
        /// Divides component-wise, so a zero component in b behaves however T's Divide handles
        /// zero.
        /// </summary>
        public static Mesh<T> operator /(Mesh<T> a, in Vector<T> b)
        {
            var Vertex = new Vector<T>[a.Vertex.Length];
            foreach (var i in Vertex.Index())
                Vertex[i] = new Vector<T>(a.Vertex[i].x.Divide(b.x), a.Vertex[i].y.Divide(b.y), a.Vertex[i].z.Divide(b.z));
            return new Mesh<T>(Vertex, (ValueTuple<int, int, int>[])a.TriangleVertex.Clone());
        }
        #endregion

        #region 反転

        /// <summary>
        /// The interface member returns the same reversed mesh as the public property.
        /// </summary>
        IMesh<T> IMesh<T>.Reversed => Reversed;
        /// <summary>
        /// Swapping B and C flips every triangle's winding, e.g. (0,1,2) becomes (0,2,1); the
        /// vertex array is shared with this mesh.
        /// </summary>
        public Mesh<T> Reversed
        {
            get
            {
                var triangleVertex = new ValueTuple<int, int, int>[TriangleVertex.Length];
                foreach (var i in TriangleVertex.Index())
                    triangleVertex[i] = new ValueTuple<int, int, int>(TriangleVertex[i].Item1, TriangleVertex[i].Item3, TriangleVertex[i].Item2);
                return new Mesh<T>(Vertex, triangleVertex);
            }
        }

        #endregion

        #region Template

        /// <summary>
        /// Cuboid halves each size, so this cube spans -0.25 to 0.25 on every axis, an edge length
        /// of 0.5.
        /// </summary>
        public static Mesh<T> Cube => Cuboid(0.5.To<double, T>(), 0.5.To<double, T>(), 0.5.To<double, T>());

        /// <summary>
        /// Sizes are full extents centred on (x, y, z), e.g. x = 0 and width = 2 span -1 to 1; the
        /// corner index is 4·(x positive) + 2·(y positive) + (z positive), and the table holds two
        /// triangles per face, 12 in total.
        /// </summary>
        public static Mesh<T> Cuboid(T x, T y, T z, T width, T height, T depth)
        {
            width = width.Divide(2.To<int, T>());
            height = height.Divide(2.To<int, T>());
            depth = depth.Divide(2.To<int, T>());

            var px = x.Plus(width);
            var py = y.Plus(height);
            var pz = z.Plus(depth);
            var nx = x.Minus(width);
            var ny = y.Minus(height);
            var nz = z.Minus(depth);
            return new Mesh<T>
            (
                new Vector<T>[]
                {
                    new Vector<T>(nx, ny, nz),
                    new Vector<T>(nx, ny, pz),
                    new Vector<T>(nx, py, nz),
                    new Vector<T>(nx, py, pz),

                    new Vector<T>(px, ny, nz),
                    new Vector<T>(px, ny, pz),
                    new Vector<T>(px, py, nz),
                    new Vector<T>(px, py, pz),
                },
                new ValueTuple<int, int, int>[]
                {
                    (0, 1, 2), (3, 2, 1), (6, 5, 4), (5, 6, 7), (4, 1, 0), (1, 4, 5), (2, 3, 6), (7, 6, 3), (0, 2, 4), (6, 4, 2), (5, 3, 1), (3, 5, 7)
                }
            );
        }

        /// <summary>
        /// Same corner layout and triangle table as the positioned overload, centred on the origin.
        /// </summary>
        public static Mesh<T> Cuboid(T width, T height, T depth)
        {
            width = width.Divide(2.To<int, T>());
            height = height.Divide(2.To<int, T>());
            depth = depth.Divide(2.To<int, T>());

            var nx = width.Negative();
            var ny = height.Negative();
            var nz = depth.Negative();
            return new Mesh<T>
            (
                new Vector<T>[]
                {
                    new Vector<T>(nx, ny, nz),
                    new Vector<T>(nx, ny, depth),
                    new Vector<T>(nx, height, nz),
                    new Vector<T>(nx, height, depth),

                    new Vector<T>(width, ny, nz),
                    new Vector<T>(width, ny, depth),
                    new Vector<T>(width, height, nz),
                    new Vector<T>(width, height, depth),
                },
                new ValueTuple<int, int, int>[]
                {
                    (0, 1, 2), (3, 2, 1), (6, 5, 4), (5, 6, 7), (4, 1, 0), (1, 4, 5), (2, 3, 6), (7, 6, 3), (0, 2, 4), (6, 4, 2), (5, 3, 1), (3, 5, 7)
                }
            );
        }

        /// <summary>
        /// Each helper below returns a square of side 2·halfSize in a coordinate plane through the
        /// origin; the paired helpers use the same corners in opposite order, so they face opposite
        /// ways.
        /// </summary>
        private static Polygon<T> PlaneFaceLeft(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(Num<T>.Zero, back, back), new Vector<T>(Num<T>.Zero, back, halfSize), new Vector<T>(Num<T>.Zero, halfSize, halfSize), new Vector<T>(Num<T>.Zero, halfSize, back) });
        }

        /// <summary>
        /// Same corners as the Left face, listed in reverse rotation.
        /// </summary>
        private static Polygon<T> PlaneFaceRight(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(Num<T>.Zero, back, back), new Vector<T>(Num<T>.Zero, halfSize, back), new Vector<T>(Num<T>.Zero, halfSize, halfSize), new Vector<T>(Num<T>.Zero, back, halfSize) });
        }

        /// <summary>
        /// Square in the y = 0 plane, listed opposite to the Up face.
        /// </summary>
        private static Polygon<T> PlaneFaceDown(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(back, Num<T>.Zero, back), new Vector<T>(halfSize, Num<T>.Zero, back), new Vector<T>(halfSize, Num<T>.Zero, halfSize), new Vector<T>(back, Num<T>.Zero, halfSize) });
        }

        private static Polygon<T> PlaneFaceUp(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(back, Num<T>.Zero, back), new Vector<T>(back, Num<T>.Zero, halfSize), new Vector<T>(halfSize, Num<T>.Zero, halfSize), new Vector<T>(halfSize, Num<T>.Zero, back) });
        }

        /// <summary>
        /// Square in the z = 0 plane, listed opposite to the Forward face.
        /// </summary>
        private static Polygon<T> PlaneFaceBack(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(back, back, Num<T>.Zero), new Vector<T>(back, halfSize, Num<T>.Zero), new Vector<T>(halfSize, halfSize, Num<T>.Zero), new Vector<T>(halfSize, back, Num<T>.Zero) });
        }

        private static Polygon<T> PlaneFaceForward(T halfSize)
        {
            var back = halfSize.Negative();
            return new Polygon<T>(new Vector<T>[] { new Vector<T>(back, back, Num<T>.Zero), new Vector<T>(halfSize, back, Num<T>.Zero), new Vector<T>(halfSize, halfSize, Num<T>.Zero), new Vector<T>(back, halfSize, Num<T>.Zero) });
        }

        public static Polygon<T> Plane(Direction90 face, T halfSize)
        {
            // Outside LeftHand the face direction is negated, so the matching face comes out with
            // the opposite winding for the other coordinate system.
            if (Geometry.CoordinateSystem != Geometry.CoordinateSystemType.LeftHand) face = -face;
            // Values 0 to 5 map in order to Left, Right, Down, Up, Back, Forward; any other value
            // throws.
            switch (face.Value)
            {
                case 0: return PlaneFaceLeft(halfSize);
                case 1: return PlaneFaceRight(halfSize);
                case 2: return PlaneFaceDown(halfSize);
                case 3: return PlaneFaceUp(halfSize);
                case 4: return PlaneFaceBack(halfSize);
                case 5: return PlaneFaceForward(halfSize);
                default: throw new ArgumentOutOfRangeException(nameof(face));
            }
        }

        #endregion

        #region ConstructSolid

        public partial class ConstructingSolidGeometry
        {
            /// <summary>
            /// Chooses the chain with the largest AreaSquared, removes it from the set and returns
            /// it; with ties the first one found wins because the comparison is strict.
            /// </summary>
            public static List<Vector<T>> OutSideChain(HashSet<List<Vector<T>>> Chains)
            {
                // A single chain is returned without being removed from the set.
                if (Chains.Count == 1) return Chains.First();
                var maxArea = Num<T>.Zero;
                // If the set is empty or no chain's area exceeds zero, this stays null and null is
                // returned.
                List<Vector<T>> maxAreaChain = null;
                foreach (var chain in Chains)
                {
                    var area = chain.AreaSquared();
                    if (area.CompareTo(maxArea) > 0)
                    {
                        maxArea = area;
                        maxAreaChain = chain;
                    }
                }
                Chains.Remove(maxAreaChain);
                return maxAreaChain;
            }
        }

        #endregion
    }
}
