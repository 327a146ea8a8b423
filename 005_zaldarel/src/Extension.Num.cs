using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;
using zaldarel.Num;

namespace zaldarel
{
    /// <summary>
    /// Arithmetic for a T without constraints, dispatched at run time through Num&lt;T&gt;, and the
    /// statistics built on it.
    /// </summary>
    public static partial class Extension
    {
        public static T Plus<T>(this T a, T b) => Num<T>.Plus(a, b);
        public static T Minus<T>(this T a, T b) => Num<T>.Minus(a, b);
        public static T Multiply<T>(this T a, T b) => Num<T>.Multiply(a, b);
        public static T Multiply<T>(this T a, double b) => Num<T>.Rate(a, b);
        public static T Divide<T>(this T a, T b) => Num<T>.Divide(a, b);
        public static T Negative<T>(this T a) => Num<T>.Negative(a);
        public static T Abs<T>(this T a) => Num<T>.Abs(a);
        public static T Sqrt<T>(this T a) => Math.Sqrt(a.To<T, double>()).To<double, T>();
        /// <summary>
        /// Cast semantics, as (TTo)value would give: 2.7 to int is 2. A string target takes ToString().
        /// </summary>
        public static TTo To<TFrom, TTo>(this TFrom a)
        {
            if (a is TTo same) return same;
            if (typeof(TTo) == typeof(string)) return (TTo)(object)a?.ToString();
            return (TTo)(dynamic)a;
        }

        public static T Mean<T>(this List<T> a) => a.Aggregate(Num<T>.Zero, (s, v) => s.Plus(v)).Multiply(1d / a.Count);
        /// <summary>Population variance of each component.</summary>
        public static Vector<double> Variance(this List<Vector<double>> a)
        {
            var mean = a.Mean();
            return a.Aggregate(Vector<double>.Zero, (s, v) => s + (v - mean) * (v - mean)) * (1d / a.Count);
        }
        /// <summary>
        /// Squared area of the closed chain, from half the sum of the normals of its edges seen from
        /// the origin (the chain need not be flat for the sum, only for it to be an area).
        /// </summary>
        public static T AreaSquared<T>(this List<Vector<T>> a) where T : IComparable<T>
            => a.Select((v, i) => v.NormalNonNormalized(a[(i + 1) % a.Count])).Aggregate(Vector<T>.Zero, (s, n) => s + n).LengthSquared.Multiply(0.25);
    }
}
