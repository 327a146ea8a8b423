/*
 * Immutable 4D vector over a comparable T. LengthSquared is x·x + y·y + z·z + w·w, built with T's
 * Multiply and Plus.
 */
using System;

namespace zaldarel.Geometry4D
{
    public readonly struct Vector<T> where T : IComparable<T>
    {
        public readonly T x, y, z, w;
        public Vector(T x, T y, T z, T w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
        public T LengthSquared => x.Multiply(x).Plus(y.Multiply(y)).Plus(z.Multiply(z)).Plus(w.Multiply(w));
    }
}
