using System.Linq;
using zaldarel.Geometry2D;

namespace zaldarel
{
    public partial class Matrix<T>
    {
        /// <summary>Equal when both are null, or have the same Size and equal cells.</summary>
        public static bool operator ==(Matrix<T> a, Matrix<T> b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.Size.Equals(b.Size) && a.SequenceEqual(b);
        }

        /// <summary>
        /// Copies the block from min to max, max excluded, into a new non-tiling Matrix.
        /// </summary>
        public Matrix<T> this[in Vector<int> min, in Vector<int> max] => Block(this, min, max);

        internal static Matrix<T> Block(IMatrixInf<T> m, Vector<int> min, Vector<int> max)
        {
            var r = new Matrix<T>(new Vector<int>(max.x - min.x, max.y - min.y), default(T), false);
            for (var y = 0; y < r.Size.y; y++)
                for (var x = 0; x < r.Size.x; x++)
                    r[x, y] = m[min.x + x, min.y + y];
            return r;
        }
    }
}
