/*
 * Tracks how many cells hold a non-default value, dropping the element array when none remain and
 * allocating it on the first non-default write; the indexer keeps Count current, and ReCount
 * rebuilds it by a scan.
 */
using zaldarel.Geometry2D;
using System.Linq;

namespace zaldarel {
    public class MatrixCounted<T> : Matrix<T>
    {
        public int Count;
        public int ReCount() { return Count =Element?.Where(x => !x.IsDefault()).Count()??0; }
        public MatrixCounted(Vector<int> Size, T[] Element, bool Tiling) : base(Size, Element, Tiling) => ReCount();
        /// <summary>
        /// A default Init leaves storage unallocated; any other Init fills every cell, so all
        /// Capacity cells count.
        /// </summary>
        public MatrixCounted(in Vector<int> Size, T Init = default, bool Tiling = true) : base(Size, null, Tiling) {if (Init.IsDefault()) {Count = 0; return;}
            Element = new T[Capacity]; foreach (var i in Element.Index()) Element[i] = Init; Count = Element.Length;
        }
        public MatrixCounted(MatrixCounted<T> beClone) : base(beClone) => Count = beClone.Count;
        public override void Clear() {Element = null; Count=0; }
        public override T this[int x, int y] {
            get => Element == null ? default : Element[Index(x, y)];
            set {if (value.IsDefault()) { if (Element == null) return;
                    var i = Index(x, y);
                    // Clearing the last non-default cell releases the array, so reads fall back to
                    // default.
                    if (Element[i].IsDefault()) return; Element[i] = default; Count--; if (Count == 0) Element = null;
                } else if (Element == null) { Element = new T[Capacity]; Element[Index(x, y)] = value; Count = 1; } 
                else { var i = Index(x, y); if (Element[i].IsDefault()) Count++; Element[i] = value; }
            }
        }
    }
}
