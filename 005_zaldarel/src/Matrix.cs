/*
 * Keeps a fixed-size two-dimensional grid in a flat row-major array, reaching cells through an
 * index delegate that the Tiling setter rebuilds. Constructors assign Tiling after Size, so the
 * delegate exists before any indexer, DrawRectangle or Range call reads a cell. Those methods all
 * go through the indexer, so tiling applies to them too.
 */
using System;
using zaldarel.Geometry2D;
using zaldarel.Num;

namespace zaldarel
{
    public partial class Matrix<T> : IMatrix<T>, IMatrixInf<T>
    {
        /// <summary>
        /// Cell (x, y) is stored at x + y * Size.x.
        /// </summary>
        [Serialize] public T[] Element;

        [Serialize] public Vector<int> Size { get; private set; }
        public int Capacity => Size.x * Size.y;
        protected bool _Tiling;

        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
                return false;
            return this == (Matrix<T>)o;
        }

        public static bool operator !=(Matrix<T> a, Matrix<T> b) => !(a == b);

        [Serialize]
        public bool Tiling
        {
            get => _Tiling;
            // With Size (4, 3), cell (2, 1) maps to 2 + 1 * 4 = 6; in tiling mode each coordinate
            // first goes through Mod against its own dimension.
            set
            {
                _Tiling = value;
                if (Tiling)
                    _Index = (x, y) => x.Mod(Size.x) + y.Mod(Size.y) * Size.x;
                else
                    _Index = (x, y) => x + y * Size.x;
            }
        }

        public Func<int, int, int> _Index;

        public Matrix(Vector<int> Size, T[] Element, bool Tiling) =>
            (this.Size, this.Element, this.Tiling) = (Size, Element, Tiling);

        public Matrix(Vector<int> Size, T Init = default, bool Tiling = true)
        {
            this.Size = Size;
            Element = new T[Size.x * Size.y];

            // A new array already holds default values, so a default Init skips the fill.
            if (!Init.IsDefault())
                foreach (var c in Element.Index())
                    Element[c] = Init;

            this.Tiling = Tiling;
        }

        public Matrix(Matrix<T> beClone)
        {
            Size = beClone.Size;
            // Array Clone copies the slots only, so reference-type cells stay shared with the
            // source.
            Element = (T[])beClone.Element?.Clone();
            Tiling = beClone.Tiling;
        }

        /// <summary>
        /// Swaps in a new array rather than zeroing the old one, so outside references to the old
        /// array keep their contents.
        /// </summary>
        public virtual void Clear() => Element = new T[Capacity];

        public bool IsEmpty
        {
            get
            {
                if (Element == null) return true;
                foreach (var c in Element)
                    if (c.IsDefault() == false)
                        return false;

                return true;
            }
        }

        public int Index(int x, int y)
        {
            return _Index(x, y);
        }

        /// <summary>
        /// Inverse of the non-tiling index: with Size.x 4, index 6 gives (2, 1).
        /// </summary>
        public (int x, int y) Position(int index) => (index % Size.x, index / Size.x);

        public virtual T this[int x, int y]
        {
            get => Element[Index(x, y)];
            set { Element[Index(x, y)] = value; }
        }

        public T this[in Vector<int> pos]
        {
            get => this[pos.x, pos.y];
            set => this[pos.x, pos.y] = value;
        }

        public T this[in Vector<double> pos] => this.ElementAt(pos.x, pos.y);

        public void DrawRectangle(Vector<int> P1 , Vector<int> P2, T v)
        {
            // Corners may come in any order and both are inclusive: P1 (3, 1) and P2 (1, 2) fill x
            // 1..3 and y 1..2, six cells, with one column per parallel task.
            var min = new Vector<int>(Math.Min(P1.x, P2.x), Math.Min(P1.y, P2.y));
            var max = new Vector<int>(Math.Max(P1.x, P2.x) + 1, Math.Max(P1.y, P2.y) + 1);
            System.Threading.Tasks.Parallel.For(min.x, max.x, (x) =>
            {
                for (var Y = min.y; Y < max.y; Y++)
                    this[x, Y] = v;
            });
        }

        public System.Collections.Generic.IEnumerable<(Vector<int> Position, T Element)> Range(
            Vector<int> Min,
            Vector<int> Max)
        {
            // Max is exclusive here, and cells come row by row.
            var v = new Vector<int>(0, 0);
            for (v.y = Min.y; v.y < Max.y; v.y++)
                for (v.x = Min.x; v.x < Max.x; v.x++)
                    yield return (v, this[v.x, v.y]);
        }

        public System.Collections.Generic.IEnumerator<(Vector<int> Position, T Element)> GetEnumerator()
        {
            var v = new Vector<int>(0, 0);
            for (v.y = 0; v.y < Size.y; v.y++)
                for (v.x = 0; v.x < Size.x; v.x++)
                    yield return (v, this[v.x, v.y]);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
