/*
 * Gathers geometry extension methods: mesh boolean operations, plane-side tests, vector rounding,
 * polygon moving and splitting, angle conversion, and a colour-sample matching routine. Union,
 * Except and Intersect return early when either mesh has no triangle vertices. Otherwise they pass
 * both meshes to Mesh<T>.BinarySpacePartitioning.CSG, each with its own set of boolean flags. The
 * plane tests compare a point's dot product with the plane direction against the origin's dot
 * product. SplitByPlane_Lite uses that same comparison to put each vertex on the positive or
 * negative side. CombineSample works on colour matrices in parallel, scoring 2x2 windows with the
 * ColorDifference helpers and copying matching blocks through CopyIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;

namespace zaldarel.Geometry
{
    public static partial class Extension
    {
        /// <summary>
        /// Union
        /// </summary>
        public static Mesh<T> Union<T>(this IMesh<T> A, IMesh<T> B) where T : IComparable<T>
            => A.TriangleVertex.Length == 0
                ? new Mesh<T>(B.Triangle)
                : B.TriangleVertex.Length == 0
                    ? new Mesh<T>(A.Triangle)
                    : Mesh<T>.BinarySpacePartitioning.CSG(A, B, true, false, true, false, false, true);

        /// <summary>
        /// A - B에 해당하는 Mesh를 반환
        /// </summary>
        public static Mesh<T> Except<T>(this IMesh<T> A, IMesh<T> B) where T : IComparable<T>
            => A.TriangleVertex.Length == 0
                ? new Mesh<T>(A.Triangle)
                : B.TriangleVertex.Length == 0
                    ? new Mesh<T>(A.Triangle)
                    : Mesh<T>.BinarySpacePartitioning.CSG(A, B, true, false, false, true, true);

        /// <summary>
        /// intersection mesh 반환
        /// </summary>
        public static Mesh<T> Intersect<T>(this IMesh<T> A, IMesh<T> B) where T : IComparable<T>
            => A.TriangleVertex.Length == 0
                ? new Mesh<T>(null,null)
                : B.TriangleVertex.Length == 0
                    ? new Mesh<T>(null, null)
                    : Mesh<T>.BinarySpacePartitioning.CSG(A, B);

        /// <summary>
        /// vs Plane
        /// 0: inside
        /// -1: 면과 교차 하지 않고 음수 리턴 측에 있는 경우
        /// 1: 면과 교차 하지 않고 양수 리턴 측에 있는 경우
        /// null: 면과 교차하는 경우
        /// </summary>
        public static int? IsOn<T>(this IIndexedEnumerable<Vector<T>> self,
            RayPlane<T> RP) where T : IComparable<T>
        {
            // Origin·Direction is the plane's constant term, so it is computed once here and the
            // overload compares every vertex against it without recomputing it per point.
            return IsOn(self, RP, RP.Origin.Dot(RP.Direction));
        }
        /// <summary>
        /// vs Plane
        /// 0: inside
        /// -1: 면과 교차 하지 않고 음수 리턴 측에 있는 경우
        /// 1: 면과 교차 하지 않고 양수 리턴 측에 있는 경우
        /// null: 면과 교차하는 경우
        /// </summary>
        public static int? IsOn<T>(this IIndexedEnumerable<Vector<T>> self,
            RayPlane<T> RP,
            T OriginDotDirection) where T : IComparable<T>
        {
            // The two flags record which strict sides have been seen; vertices lying on the plane
            // (0) set neither, so a polygon touching the plane from one side still counts as that
            // side.
            var hasNegative = false;
            var hasPositive = false;
            foreach (var i in self)
            {
                var ip = i.IsOn(RP, OriginDotDirection);
                // Returns null as soon as both signs have appeared, so the rest of the vertices is
                // not examined; for sides {-1, 0, 1} the third vertex triggers the null.
                switch (ip)
                {
                    case -1: hasNegative = true;
                        if (hasPositive) return null;
                        break;
                    case 0:
                        break;
                    case 1: hasPositive = true;
                        if (hasNegative) return null;
                        break;
                }
            }

            // Reached only when no mixed signs were found: e.g. sides {0, 1, 1} give 1, {-1, 0}
            // give -1, and an empty sequence or all-zero sides give 0.
            if (hasNegative)
            {
                if (hasPositive)
                {
                    return null;
                }
                else return -1;
            }
            else
            {
                if (hasPositive) return 1;
                else return 0;
            }
        }

        #region Rounding
        /// <summary>
        /// Math.Round with no mode rounds midpoints to the even neighbour, so 2.5 becomes 2 and 3.5
        /// becomes 4, component by component.
        /// </summary>
        public static Vector<double> Round(this Vector<double> v)
            => new Vector<double>(Math.Round(v.x), Math.Round(v.y), Math.Round(v.z));

        public static Vector<float> Round(this Vector<float> v)
            => new Vector<float>((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));

        /// <summary>
        /// Rounds first and then casts, so the cast only drops an already-zero fraction; (1.6,
        /// -1.6, 2.5) becomes (2, -2, 2).
        /// </summary>
        public static Vector<int> RoundToInt(this Vector<double> v)
            => new Vector<int>((int)Math.Round(v.x), (int)Math.Round(v.y), (int)Math.Round(v.z));

        public static Vector<int> RoundToInt(this Vector<float> v)
            => new Vector<int>((int)Math.Round(v.x), (int)Math.Round(v.y), (int)Math.Round(v.z));
        #endregion
        #region Transformation
        /// <summary>
        /// Every outer vertex and every hole are moved by the same vector v, so the polygon's shape
        /// and hole layout stay the same.
        /// </summary>
        public static Polygon<T> Move<T>(this IPolygon<T> self, Vector<T> v) where T : IComparable<T>
            => new Polygon<T>(self.Vertex.Select(i => i.Move(v)), self.Hole.Select(i => i.Move(v)));

        // 선을 반으로 나누게 되므로 원래 점을 만족하는 평면의 교점은 리턴 쪽에 항상 있다.
        // 즉 Plane = positive 가 리턴의 Item1 이다.
        public static (IPolygon<T> positive, IPolygon<T> negative) SplitByPlane_Lite<T>(
            this IPolygon<T> self,
            RayPlane<T> RP) where T : IComparable<T>
        {
            // Stays null until an edge starts at a vertex strictly off the plane; that first
            // non-zero side decides where an uncut polygon is returned.
            bool? HasFirstDir = null;
            List<(IList<Vector<T>>, int)> NewVertex = new List<(IList<Vector<T>>, int)>();
            // All keys share the single list Last as their first element, and ValueTuple equality
            // compares that list by reference, so a key identifies one position inside Last.
            Dictionary<(IList<Vector<T>>, int), bool> Side = new Dictionary<(IList<Vector<T>>, int), bool>();
            var RDotP = RP.Direction.Dot(RP.Origin);
            // Last rebuilds the outline with crossing points inserted, beginning with vertex 0;
            // its side is the sign of v·Direction compared with Origin·Direction.
            var Last = new List<Vector<T>>() { self.Vertex[0] };
            int LastSide = self.Vertex[0].Dot(RP.Direction).CompareTo(RDotP);
            for (int i = 0; i < self.Vertex.Length; ++i)
            {
                int NextI = i == self.Vertex.Length - 1 ? 0 : i + 1;
                var Cur = self.Vertex[NextI];
                var CurSide = Cur.Dot(RP.Direction).CompareTo(RDotP);
                // Detects an edge whose end is strictly on the other side from its start, where a
                // start lying on the plane counts as either side.
                if ((LastSide <= 0 && CurSide > 0) || (LastSide >= 0 && CurSide < 0))
                {
                    // When the start vertex already lies on the plane, it is itself the crossing
                    // point and no intersection is added; otherwise the computed point is appended
                    // and its index in Last is recorded.
                    if (LastSide != 0)
                        Last.Add(RP.IntersectPoint(self.Vertex[i], self.Vertex[NextI]).Value);
                    NewVertex.Add((Last, Last.Count - 1));
                    // The stored flag is true when the edge goes into the negative side, which
                    // later picks the output list that the walk from this crossing fills.
                    Side.Add((Last, Last.Count - 1), CurSide < 0);
                }

                if (HasFirstDir == null && LastSide != 0)
                    HasFirstDir = LastSide > 0;
                if (NextI == 0) break;
                // After two crossings the rest of the outline is appended in one step through
                // Sub(NextI, -1) and the scan stops.
                if (NewVertex.Count == 2)
                {
                    Last.AddRange(self.Vertex.Sub(NextI, -1));
                    break;
                }

                Last.Add(self.Vertex[NextI]);
                LastSide = CurSide;
            }

            // With fewer than two crossings the polygon is not cut and is returned whole; if no
            // vertex is strictly off the plane, HasFirstDir stays null and the polygon goes to the
            // negative slot.
            if (NewVertex.Count < 2)
                return HasFirstDir == true ? (self, null) : (null, self);
            List<Vector<T>> FirstIntersection = new List<Vector<T>>(),
                SecondIntersection = new List<Vector<T>>();
            // Example: square (0,0),(2,0),(2,2),(0,2) cut by x=1 with Direction +x. Crossings
            // (1,0) into positive and (1,2) into negative are inserted, the walk from (1,0)
            // collects (1,0),(2,0),(2,2),(1,2), and the walk from (1,2) fills the other list.
            foreach (var k in new[] {NewVertex.First(), NewVertex.Last()})
            {
                var Sd = Side[k];
                var Target = Sd ? SecondIntersection : FirstIntersection;
                (IList<Vector<T>>, int ConnectedVertexId) Back = k;
                // Each walk moves forward through Last, wrapping at the end. It stops after adding
                // the first crossing whose flag differs from the starting one, so both pieces
                // contain both crossing points.
                while (true)
                {
                    Target.Add(Back.Item1[Back.ConnectedVertexId]);
                    if (Side.TryGetValue(Back, out var Exist))
                    {
                        if (Exist != Sd)
                            break;
                    }

                    var NewPos = Back.ConnectedVertexId;
                    NewPos++;
                    if (NewPos == Back.Item1.Count) NewPos = 0;
                    Back = (Back.Item1, NewPos);
                }
            }

            // The first list is filled from crossings into the positive side, so it becomes the
            // positive piece.
            return (new SimpleConvexPolygon<T>(FirstIntersection), new SimpleConvexPolygon<T>(SecondIntersection));
        }
        #endregion

        /// <summary>
        /// Multiplies by π/180, so 180 degrees gives about 3.14159 radians; ToDegree multiplies by
        /// 180/π.
        /// </summary>
        public static float ToRadian(this float degree)
            => 0.017453292f * degree;
        public static float ToDegree(this float radian)
            => 57.29577951308232f * radian;
        public static double ToRadian(this double degree)
            => 0.017453292519943295 * degree;
        public static double ToDegree(this double radian)
            => 57.29577951308232286464066212930733487645424680242662420554851219873375821865872880169788761297783698 * radian;


        static Color ToColor(SixLabors.ImageSharp.PixelFormats.RgbaVector v) => new Color(v.R, v.G, v.B, v.A);
        /// <summary>
        /// Squared Euclidean distance over the four RGBA channels; (1,0,0,1) against (0,0,0,1)
        /// gives 1, and matching colours give 0.
        /// </summary>
        static double ColorDifference(SixLabors.ImageSharp.PixelFormats.RgbaVector a,
            SixLabors.ImageSharp.PixelFormats.RgbaVector b) =>
            new zaldarel.Geometry4D.Vector<float>(a.R - b.R, a.G - b.G, a.B - b.B, a.A - b.A)
                .LengthSquared;

        static double ColorDifference(Color a, SixLabors.ImageSharp.PixelFormats.RgbaVector b) =>
            new zaldarel.Geometry4D.Vector<float>(a.r - b.R, a.g - b.G, a.b - b.B, a.a - b.A)
                .LengthSquared;

        static double ColorDifference(Color a, Color b) =>
            new zaldarel.Geometry4D.Vector<float>(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a)
                .LengthSquared;

        /// <summary>
        /// Returns the input matrices for which at least one 2x2 window matched a sampled block, in
        /// the order the parallel workers finish.
        /// </summary>
        public static List<Matrix3D<Color>> CombineSample(List<Matrix3D<Color>> sample, Vector<int> targetSize,
            int compareCount, int optimizeMaxCount = 999999)
        {
            // One Random is shared by all parallel workers, so every draw from it below is taken
            // under lock(r).
            Random r = new Random();
            int count = 0;
            Vector<int> SampleSize = sample[0].Size;
            var compareAndCopyPos = CompareAndCopyPos(targetSize, SampleSize, compareCount);
            Console.WriteLine("targetSize: " + targetSize.ToString());
            var rotatedSamples = new List<Matrix3D<Color>>(sample);
            foreach (var i in sample)
            {
                Matrix3D<Color> b = new Matrix3D<Color>(i.Size);
                foreach (var j in i)
                    b[j.Item1.z, j.Item1.x, j.Item1.y] = j.Item2;
                foreach (var j in i)
                    b[j.Item1.y, j.Item1.z, j.Item1.x] = j.Item2;
                rotatedSamples.Add(b);
            }

            // With the default optimizeMaxCount of 999999, every sample is searched unless there
            // are more samples than that; otherwise a random subset of that size is taken.
            Func<int, IEnumerable<Matrix3D<Color>>> searchSample = searchCount =>
            {
                if (searchCount < sample.Count)
                    return sample.RandomSub(searchCount, r);
                return sample;
            };

            List<Matrix3D<Color>> newSamples = new List<Matrix3D<Color>>();
            System.Threading.Tasks.Parallel.ForEach(searchSample(optimizeMaxCount), t =>
            {
                var block22 = SplitXYSize_2x2(t);
                bool finded = false;
                var imgPotentialPos = new List<Vector<int>>();
                var (height, width) = t.TwoDSize();
                // Each channel is divided by float.MaxValue / 2 before the pixels are packed row
                // by row into an image of the matrix's two-dimensional size.
                var img = SixLabors.ImageSharp.Image.LoadPixelData(
                    t.SelectMany(x => x.Flatten().Select(m =>
                    {
                        var (R, G, B, A) = (((float)m.r) / (float.MaxValue / 2), ((float)m.g) / (float.MaxValue / 2),
                            ((float)m.b) / (float.MaxValue / 2),
                            ((float)m.a) / (float.MaxValue / 2));
                        return new SixLabors.ImageSharp.PixelFormats.RgbaVector(R, G, B, A);
                    })).ToArray(), width, height);
                // Candidate positions are the top-left corners of every 2x2 window, so the last
                // column and last row are excluded.
                for (int x = 0; x < width - 1; ++x)
                for (int y = 0; y < height - 1; ++y)
                    imgPotentialPos.Add(new Vector<int>(x, y));
                for (int i = 0; i < compareAndCopyPos.Count; ++i)
                {
                    if (++count % 16384 == 0)
                        Console.WriteLine($"search @ {count} / {compareAndCopyPos.Count * sample.Count}");
                    int SampleIndex;
                    lock (r) SampleIndex = r.Next(sample.Count);
                    // A ref local is used so the 2x2 block of the randomly chosen sample is read
                    // in place.
                    ref var matrix = ref block22[SampleIndex];
                    var copyPos = compareAndCopyPos[i];
                    // Returns the first vector of a random entry among the first compareCount
                    // entries of the P list when k1 is 0, and of the N list otherwise.
                    Vector<int> G(int k1, (List<(Vector<int>, Vector<int>)> N, List<(Vector<int>, Vector<int>)> P) k2)
                    {
                        lock (r) return (k1 == 0 ? k2.P : k2.N)[r.Next(compareCount)].Item1;
                    }

                    // Scores each window by summing the colour differences along its two
                    // horizontal and two vertical neighbour pairs, so flat windows score near 0.
                    var j = imgPotentialPos
                        .Select(k => (a: k, b: ColorDifference(img[k.x, k.y], img[k.x + 1, k.y]) +
                                               ColorDifference(img[k.x, k.y + 1], img[k.x + 1, k.y + 1]) +
                                               ColorDifference(img[k.x, k.y], img[k.x, k.y + 1]) +
                                               ColorDifference(img[k.x + 1, k.y], img[k.x + 1, k.y + 1]))
                        ).ToArray();
               

                    Random lr3r = new Random();
          
                    // Candidates are visited in the order of a random key drawn from each score,
                    // then each candidate is compared against the sampled block using four random
                    // positions.
                    foreach (var b in j.OrderbyDouble(x => lr3r.ThreeBinominalDistribution(x.b)))
                    {
                        var uk = G(lr3r.Next(2), copyPos);
                        var hk = G(lr3r.Next(2), copyPos);
                        var Z0 = G(lr3r.Next(2), copyPos);
                        var Z1 = G(lr3r.Next(2), copyPos);
                        // The four tests move the second pixel of each row or column by one step
                        // in different index slots; a candidate is accepted when any of them has a
                        // total difference below 3.
                        if (ColorDifference(img[b.a.x, b.a.y], matrix[uk.x, uk.y, hk.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y], matrix[uk.x, uk.y, hk.y + 1]) +
                            ColorDifference(img[b.a.x, b.a.y + 1], matrix[Z0.x, Z0.y, Z1.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y + 1], matrix[Z0.x, Z0.y, Z1.y + 1]) < 3 ||
                            ColorDifference(img[b.a.x, b.a.y], matrix[uk.x, uk.y, hk.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y], matrix[uk.x, uk.y + 1, hk.y]) +
                            ColorDifference(img[b.a.x, b.a.y + 1], matrix[Z0.x, Z0.y, Z1.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y + 1], matrix[Z0.x, Z0.y + 1, Z1.y]) < 3 ||
                            ColorDifference(img[b.a.x, b.a.y], matrix[uk.x, uk.y, hk.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y], matrix[uk.x, uk.y, hk.y + 1]) +
                            ColorDifference(img[b.a.x, b.a.y + 1], matrix[Z0.x, Z0.y + 1, Z1.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y + 1], matrix[Z0.x, Z0.y + 1, Z1.y + 1]) < 3 ||
                            ColorDifference(img[b.a.x, b.a.y], matrix[uk.x, uk.y, hk.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y], matrix[uk.x, uk.y + 1, hk.y]) +
                            ColorDifference(img[b.a.x, b.a.y + 1], matrix[Z0.x, Z0.y + 1, Z1.y]) +
                            ColorDifference(img[b.a.x + 1, b.a.y + 1], matrix[Z0.x, Z0.y + 1, Z1.y + 1]) < 3)
                        {
                            {
                                finded = true;
                                // On a match the block is copied into the target at the candidate
                                // position and the position is removed, so it cannot be filled
                                // twice.
                                sample[SampleIndex]
                                    .CopyIndex(SampleSize, targetSize, uk, hk, Z0, Z1, b.a);
                                imgPotentialPos.Remove(b.a);
                                break;
                            }
                        }
                    }

   
                    // Once every window position has been filled, the remaining compare positions
                    // are skipped.
                    if (imgPotentialPos.Count == 0)
                    {
                        finded = true;
                        break;
                    }
                }

                // A matrix with no accepted match is logged and left out of the result.
                if (!finded)
                {
                    Console.WriteLine($"Cannot calculate {count}");
                    return;
                }
                else lock (newSamples) newSamples.Add(t);
            });

            return newSamples;
        }
    }
}
