using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel
{
    /// <summary>
    /// General helpers: counting and picking, defaults and equality, and the matrix helpers.
    /// Declared in namespace zaldarel so that Index(), Min(n) and Max(n) win over System.Linq's.
    /// </summary>
    public static partial class Extension
    {
        #region 计数与选取
        /// <summary>0..n-1</summary>
        public static IEnumerable<int> Range(this int n) => Enumerable.Range(0, n);
        /// <summary>
        /// start toward end, end excluded, in either direction: Range(3, 0) gives 3, 2, 1.
        /// </summary>
        public static IEnumerable<int> Range(int start, int end)
        {
            for (int i = start, step = Math.Sign(end - start); i != end; i += step)
                yield return i;
        }
        /// <summary>Indices 0..Count-1 of the collection.</summary>
        public static IEnumerable<int> Index<T>(this IEnumerable<T> e) => Range(e.Count());
        public static IEnumerable<(int, T)> WithIndex<T>(this IEnumerable<T> e) => e.Select((v, i) => (i, v));

        /// <summary>Elements start..end-1; end -1 means to the end.</summary>
        public static IEnumerable<T> Sub<T>(this IEnumerable<T> e, int start, int end = -1)
            => end == -1 ? e.Skip(start) : e.Skip(start).Take(end - start);
        public static string Sub(this string s, int start, int end = -1)
            => end == -1 ? s.Substring(start) : s.Substring(start, end - start);

        /// <summary>Index of the first smallest element.</summary>
        public static int MinIndex<T>(this IList<T> a) => a.Index().Aggregate((m, i) => Comparer<T>.Default.Compare(a[i], a[m]) < 0 ? i : m);
        public static int MinIndex<T>(params T[] a) => MinIndex((IList<T>)a);
        /// <summary>Index of the first largest element.</summary>
        public static int MaxIndex<T>(this IList<T> a) => a.Index().Aggregate((m, i) => Comparer<T>.Default.Compare(a[i], a[m]) > 0 ? i : m);
        public static T Min<T>(T a, T b) where T : IComparable<T> => a.CompareTo(b) <= 0 ? a : b;
        /// <summary>The n smallest values, ascending.</summary>
        public static float[] Min(this float[] a, int n) => a.OrderBy(x => x).Take(n).ToArray();
        /// <summary>The n largest values, ascending, so First() is the n-th largest.</summary>
        public static float[] Max(this float[] a, int n) => a.OrderByDescending(x => x).Take(n).Reverse().ToArray();

        /// <summary>n distinct elements drawn at random (partial Fisher-Yates over the indices).</summary>
        public static List<T> RandomSub<T>(this IList<T> a, int n, Random r)
        {
            var index = a.Index().ToArray();
            var result = new List<T>(n);
            for (int i = 0; i < n; i++)
            {
                var j = r.Next(i, index.Length);
                (index[i], index[j]) = (index[j], index[i]);
                result.Add(a[index[i]]);
            }
            return result;
        }

        /// <summary>Every element whose key equals the smallest key.</summary>
        public static IEnumerable<T> MinMulti<T, TKey>(this IEnumerable<T> e, Func<T, TKey> key) => Multi(e, key, -1);
        /// <summary>Every element whose key equals the largest key.</summary>
        public static IEnumerable<T> MaxMulti<T, TKey>(this IEnumerable<T> e, Func<T, TKey> key) => Multi(e, key, 1);
        static IEnumerable<T> Multi<T, TKey>(IEnumerable<T> e, Func<T, TKey> key, int sign)
        {
            var result = new List<T>();
            TKey best = default;
            foreach (var v in e)
            {
                var k = key(v);
                var c = result.Count == 0 ? 1 : Math.Sign(Comparer<TKey>.Default.Compare(k, best)) * sign;
                if (c > 0) { result.Clear(); best = k; }
                if (c >= 0) result.Add(v);
            }
            return result;
        }

        public static void foreach2<T>(this IEnumerable<T> e, Action<T> action)
        {
            foreach (var v in e) action(v);
        }
        public static IOrderedEnumerable<T> OrderbyDouble<T>(this IEnumerable<T> e, Func<T, double> key) => e.OrderBy(key);
        #endregion

        #region 数值
        /// <summary>Modulo with a result in 0..b-1 for positive b: (-1).Mod(4) is 3.</summary>
        public static int Mod(this int a, int b) => (a % b + b) % b;
        public static T Mod<T>(this T a, T b) => (T)(((dynamic)a % b + b) % b);
        /// <summary>Population variance.</summary>
        public static double Variance(this double[] a)
        {
            var mean = a.Average();
            return a.Sum(x => (x - mean) * (x - mean)) / a.Length;
        }
        #endregion

        #region 默认值与比较
        public static bool IsDefault<T>(this T v) => EqualityComparer<T>.Default.Equals(v, default);
        /// <summary>
        /// Deep equality: collections (other than strings) compare element by element, anything
        /// else through Equals.
        /// </summary>
        public static bool IsEqual<T>(this T a, T b)
        {
            if (a is System.Collections.IEnumerable ea && b is System.Collections.IEnumerable eb && !(a is string))
            {
                var (ia, ib) = (ea.GetEnumerator(), eb.GetEnumerator());
                while (true)
                {
                    var more = ia.MoveNext();
                    if (more != ib.MoveNext()) return false;
                    if (!more) return true;
                    if (!ia.Current.IsEqual(ib.Current)) return false;
                }
            }
            return Equals(a, b);
        }
        #endregion

        #region 集合
        public static bool TryAdd<T>(this HashSet<T> set, T v) => set.Add(v);
        public static void AddRange<T>(this ICollection<T> c, IEnumerable<T> items)
        {
            foreach (var v in items) c.Add(v);
        }
        /// <summary>a then b; a null a counts as empty, so a null accumulator can start a chain.</summary>
        public static IEnumerable<byte> Combine(this IEnumerable<byte> a, IEnumerable<byte> b) => (a ?? Enumerable.Empty<byte>()).Concat(b);
        #endregion

        #region 矩阵
        /// <summary>Samples the cell that contains the fractional position.</summary>
        public static T ElementAt<T>(this IMatrixInf<T> m, double x, double y)
            => m[(int)Math.Floor(x), (int)Math.Floor(y)];
        public static T ElementAt<T>(this IMatrix3DInf<T> m, double x, double y, double z)
            => m[(int)Math.Floor(x), (int)Math.Floor(y), (int)Math.Floor(z)];

        /// <summary>Every cell, x fastest, then y, then z.</summary>
        public static IEnumerable<(Geometry.Vector<int> Key, T Value)> Range<T>(IMatrix3D<T> m) => Range(m, default, m.Size);
        /// <summary>Cells from Min to Max, Max excluded.</summary>
        public static IEnumerable<(Geometry.Vector<int> Key, T Value)> Range<T>(IMatrix3D<T> m, Geometry.Vector<int> Min, Geometry.Vector<int> Max)
        {
            for (var z = Min.z; z < Max.z; z++)
                for (var y = Min.y; y < Max.y; y++)
                    for (var x = Min.x; x < Max.x; x++)
                        yield return (new Geometry.Vector<int>(x, y, z), m[x, y, z]);
        }
        /// <summary>The cells whose coordinate on Axis (0 x, 1 y, 2 z) is Position.</summary>
        public static IEnumerable<(Geometry.Vector<int> Key, T Value)> Face<T>(IMatrix3D<T> m, byte Axis, int Position)
        {
            int[] min = { 0, 0, 0 }, max = m.Size.ToArray();
            (min[Axis], max[Axis]) = (Position, Position + 1);
            return Range(m, min, max);
        }
        public static IEnumerable<(Geometry.Vector<int> Key, T Value)> Face<T>(StaticVoxelSampled<T> m, byte Axis, int Position)
            => Face((IMatrix3D<T>)m, Axis, Position);

        /// <summary>
        /// Writes value into the sampled voxel with its origin at pos. Empty cells of value clear
        /// the target when EmptyAsRemove, and are skipped otherwise. Samples no cell uses any more
        /// are removed from the table.
        /// </summary>
        public static void Set<T>(this Matrix3D<int> voxel, Compress.ISample<T> sample, IMatrix3D<T> value, Geometry.Vector<int> pos, bool EmptyAsRemove)
        {
            var old = new HashSet<int>();
            foreach (var (p, v) in value)
            {
                if (!EmptyAsRemove && v.IsDefault()) continue;
                var i = voxel.Index(pos + p);
                old.Add(voxel.Element[i]);
                voxel.Element[i] = sample[v];
            }
            old.Remove(-1);
            old.ExceptWith(voxel.Element);
            sample.Remove(old);
        }

        /// <summary>Rows and columns of the matrix laid out as an image: each z slice's rows below the last.</summary>
        public static (int height, int width) TwoDSize<T>(this Matrix3D<T> m) => (m.Size.y * m.Size.z, m.Size.x);
        /// <summary>An enumerated cell flattened to its value.</summary>
        public static IEnumerable<T> Flatten<T>(this (Geometry.Vector<int> Key, T Value) cell)
        {
            yield return cell.Value;
        }
        /// <summary>
        /// A targetSize matrix holding the 2x2 block at `at` copied from the sample cells that
        /// matched it: (uk.x, uk.y, hk.y) and the next along z for the top row, (Z0.x, Z0.y, Z1.y)
        /// and the next along z for the bottom row, wrapped into SampleSize.
        /// </summary>
        public static Matrix3D<T> CopyIndex<T>(this Matrix3D<T> m, Geometry.Vector<int> SampleSize, Geometry.Vector<int> targetSize,
            Geometry.Vector<int> uk, Geometry.Vector<int> hk, Geometry.Vector<int> Z0, Geometry.Vector<int> Z1, Geometry.Vector<int> at)
        {
            T Get(int x, int y, int z) => m[x.Mod(SampleSize.x), y.Mod(SampleSize.y), z.Mod(SampleSize.z)];
            var r = new Matrix3D<T>(targetSize);
            (r[at.x, at.y, at.z], r[at.x + 1, at.y, at.z], r[at.x, at.y + 1, at.z], r[at.x + 1, at.y + 1, at.z]) =
                (Get(uk.x, uk.y, hk.y), Get(uk.x, uk.y, hk.y + 1), Get(Z0.x, Z0.y, Z1.y), Get(Z0.x, Z0.y, Z1.y + 1));
            return r;
        }
        #endregion
    }
}
