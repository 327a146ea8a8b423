/*
 * Gives a mean squared distance between two trajectories aligned at their ends. Leading points of
 * the longer sequence are skipped so that only the last minCount points of each are paired. Each
 * pair's distance is squared, and the squares are averaged. One overload takes a caller's point
 * distance. The other treats each point as a sequence of T, using the absolute difference for one
 * coordinate and the Euclidean distance otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Num;

namespace zaldarel
{
    public static class TrajectorySimilarity<T>
    {
        public interface IDistance
        {
            /// <summary>
            /// Евклидово расстояние от this до distance
            /// </summary>
            T Distance(IDistance distance);
        }
        public static T PairDistance<TPoint>(IEnumerable<TPoint> a, IEnumerable<TPoint> b, Func<TPoint, TPoint, T> distanceFunc)
        {
            if (a == null || b == null) throw new ArgumentNullException("zaldarel TrajectorySimilarity PairDistance Trajectory Null a a");
            int minCount = Math.Min(a.Count(), b.Count());
            if (minCount == 0) throw new ArgumentException("zaldarel TrajectorySimilarity PairDistance Trajectory Count 0");
            // Advancing a.Count()-minCount times aligns the ends. With 5 and 3 points, a skips 2,
            // and the loop below pairs a[2..4] with b[0..2].
            var aee = a.GetEnumerator(); foreach (var v in (a.Count() - minCount).Range()) aee.MoveNext();
            var bee = b.GetEnumerator(); foreach (var v in (b.Count() - minCount).Range()) bee.MoveNext();
            var sum = new List<T>();
            while (aee.MoveNext() && bee.MoveNext())
            {
                var distance = distanceFunc(aee.Current, bee.Current);
                sum.Add(distance.Multiply(distance));
            }
            var mean = sum.Mean();
            return mean;
        }
        public static T PairDistance<T2>(IEnumerable<T2> a, IEnumerable<T2> b) where T2 : IEnumerable<T>
        {
            if (a == null || b == null) throw new ArgumentNullException("zaldarel TrajectorySimilarity PairDistance Trajectory Null a a");
            int minCount = Math.Min(a.Count(), b.Count());
            if (minCount == 0) throw new ArgumentException("zaldarel TrajectorySimilarity PairDistance Trajectory Count 0");
            // The dimension comes from the last point of a. Later pairs are compared only up to
            // the shorter point's coordinates, because the inner loop stops at the first exhausted
            // enumerator.
            var dimension = a.Last().Count();
            if (dimension == 0) throw new Exception("zaldarel TrajectorySimilarity PairDistance Dimension 0");
            Func<IEnumerable<T>, IEnumerable<T>, T> distanceFunc;
            if (dimension == 1)
                distanceFunc = (ia, ib) => (ia.ElementAt(0).Minus(ib.ElementAt(0))).Abs();
            else
                distanceFunc = (ia, ib) =>
                {
                    // default(T) serves as the starting zero of the sum of squares.
                    var total = default(T);
                    var iea = ia.GetEnumerator();
                    var ieb = ib.GetEnumerator();
                    while (iea.MoveNext() && ieb.MoveNext())
                    {
                        var d = iea.Current.Minus(ieb.Current);
                        total = total.Plus(d.Multiply(d));
                    }
                    // Taking the square root here and squaring again at the sum gives the sum of
                    // squared coordinate differences. For example, (0,0) against (3,4) contributes
                    // 25.
                    return total.Sqrt();
                };
            var ied = a.GetEnumerator(); foreach (var v in (a.Count() - minCount).Range()) ied.MoveNext();
            var ibd = b.GetEnumerator(); foreach (var v in (b.Count() - minCount).Range()) ibd.MoveNext();
            var sum = new List<T>();
            while (ied.MoveNext() && ibd.MoveNext())
            {
                var distance = distanceFunc(ied.Current, ibd.Current);
                sum.Add(distance.Multiply(distance));
            }
            var mean = sum.Mean();
            return mean;
        }
    }
}
