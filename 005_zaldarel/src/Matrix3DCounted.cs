/*
 * Holds a 3D grid whose backing array exists only while at least one cell is non-default, and
 * keeps Count equal to the number of non-default cells. The indexer keeps both rules. Setting a
 * default value lowers Count only if the cell was filled, and drops the array when Count reaches
 * zero. Setting a non-default value allocates the array on demand and raises Count only when the
 * cell was empty.
 */
using System.Linq;

namespace zaldarel
{
    public class Matrix3DCounted<T> : Matrix3D<T>
    {
        public int Count;
        /// <summary>
        /// Rescans every element, for arrays supplied from outside. A null array counts as 0.
        /// </summary>
        public int ReCount() => Count = Element?.Count(x => !x.IsDefault()) ?? 0;
        public Matrix3DCounted(Geometry.Vector<int> Size, T[] Element, bool Tiling) : base(Size, Element, Tiling) { ReCount(); }
        public Matrix3DCounted(Geometry.Vector<int> Size, T Init = default, bool Tiling = true) : base(Size, null, Tiling)
        {
            if (!Init.IsDefault())
            {
                Element = new T[Capacity];
                foreach (var i in Element.Index()) Element[i] = Init;
                // Every cell holds the non-default Init, so the count is the full capacity.
                Count = Element.Length;
            }
            else Count = 0;
        }
        public Matrix3DCounted(Matrix3DCounted<T> beClone) : base(beClone) => this.Count = beClone.Count;
        public override void Clear()
        {
            Element = null;
            Count = 0;
        }
        public override T this[int x, int y, int z]
        {
            // With no array, every cell reads as default, so an empty grid looks all-default.
            get => Element != null ? Element[Index(x, y, z)] : default(T);
            set
            {
                if (value.IsDefault())
                {
                    if (Element == null) return;
                    var vi = Index(x, y, z);
                    // Clearing a cell that is already default must not lower Count, or Count would
                    // drift below the real number of filled cells.
                    if (Element[vi].IsDefault()) return;
                    Element[vi] = default(T);
                    Count--;
                    if (Count == 0) Element = null;
                }
                else
                {
                    if (Element == null) { Element = new T[Capacity]; Element[Index(x, y, z)] = value; Count = 1; }
                    else { var vi = Index(x, y, z); if (Element[vi].IsDefault()) Count++; Element[vi] = value; }
                }
            }
        }
    }
}
