using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;

namespace zaldarel
{
    public partial class Matrix3D<T>
    {
        /// <summary>Equal when both are null, or have the same Size and equal cells.</summary>
        public static bool operator ==(Matrix3D<T> a, Matrix3D<T> b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.Size == b.Size && a.SequenceEqual(b);
        }

        /// <summary>
        /// Copies the block from min to max, max excluded, into a new non-tiling Matrix3D.
        /// </summary>
        public Matrix3D<T> this[in Vector<int> min, in Vector<int> max] => Block(this, min, max);

        internal static Matrix3D<T> Block(IMatrix3DInf<T> m, Vector<int> min, Vector<int> max)
        {
            var r = new Matrix3D<T>(max - min, default(T), false);
            foreach (var (p, _) in Extension.Range(r))
                r[p] = m[min + p];
            return r;
        }

        /// <summary>
        /// Writes every cell of value with its origin at pos. Empty cells of value are written too
        /// when EmptyAsRemove, and skipped otherwise.
        /// </summary>
        public IMatrix3D<T> this[in Vector<int> pos, bool EmptyAsRemove = true]
        {
            set
            {
                foreach (var (p, v) in value)
                    if (EmptyAsRemove || !v.IsDefault())
                        this[pos + p] = v;
            }
        }

        /// <summary>Writes value into every listed cell.</summary>
        public T this[IEnumerable<Vector<int>> pos]
        {
            set
            {
                foreach (var p in pos)
                    this[p] = value;
            }
        }

        /// <summary>Every cell, as the enumerator gives them.</summary>
        public IEnumerable<(Vector<int> Key, T Value)> Range() => Extension.Range((IMatrix3D<T>)this);
    }
}
