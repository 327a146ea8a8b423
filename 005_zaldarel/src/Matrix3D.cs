/*
 * Stores a 3D grid in one flat array, ordered x fastest, then y, then z. Every coordinate access
 * goes through the _Index delegate, which the Tiling setter builds. That delegate reads Size, so
 * each constructor sets Size before Tiling.
 */
using zaldarel.Geometry;
using zaldarel.Num;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace zaldarel {

    public partial class Matrix3D<T> : IMatrix3D<T> {

        [Serialize] public T[] Element;

        /// <summary>
        /// Objects of different runtime types are never equal, even if both are Matrix3D.
        /// </summary>
        public override bool Equals(object o) { if (o == null || GetType() != o.GetType()) return false; return this == (Matrix3D<T>)o; }
        public static bool operator !=(Matrix3D<T> a, Matrix3D<T> b) => !(a == b);

        [Serialize] public Vector<int> Size { get; private set; }
        public int Capacity => Size.x *Size.y *Size.z;

        protected bool _Tiling;
        /// <summary>
        /// Tiling wraps each coordinate with Mod per axis. Otherwise the offset is plain row-major:
        /// with Size (4,3,2), position (1,2,1) gives 1 + 2*4 + 1*12 = 21.
        /// </summary>
        [Serialize] public bool Tiling { get => _Tiling; set { _Tiling = value; if (Tiling) _Index = (x, y, z) => x.Mod(Size.x) + y.Mod(Size.y) * Size.x + z.Mod(Size.z) * Size.x * Size.y; else _Index = (x, y, z) => x + y * Size.x + z * Size.x * Size.y; } }

        /// <summary>
        /// Stays null until Tiling is assigned, and it reads Size on each call rather than
        /// capturing it.
        /// </summary>
        public System.Func<int, int, int, int> _Index;

        public Matrix3D(Vector<int> Size, T[] Element, bool Tiling) {
            this.Size = Size;
            this.Element = Element;
            // Assigned last because its setter builds _Index from Size.
            this.Tiling = Tiling;
        }

        public Matrix3D(Vector<int> Size, T Init = default, bool Tiling = true) {
            this.Size = Size;
            // Capacity comes from Size, so Size must already be set.
            this.Element = new T[Capacity];
            // A new array already holds default values, so a default Init skips the fill.
            if (!Init.IsDefault())
                foreach (var i in Element.Index())
                    Element[i] = Init;
            this.Tiling = Tiling;
        }

        public Matrix3D(Matrix3D<T> beClone) {
            Size = beClone.Size;
            // Array Clone copies only the array, so reference-type elements are shared, and a null
            // Element stays null.
            Element = (T[])beClone.Element?.Clone();
            Tiling = beClone.Tiling;
        }

        public virtual void Clear() => Element = new T[Capacity];

        /// <summary>
        /// True when the array is null or every element is default.
        /// </summary>
        public bool IsEmpty { get { if (Element == null) return true; foreach (var it in Element) if (!it.IsDefault()) return false; return true; } }

        public int Index(int x, int y, int z) => _Index(x, y, z);

        public int Index(Vector<int> pos) => Index(pos.x, pos.y, pos.z);

        /// <summary>
        /// Checks real bounds whether or not Tiling is on.
        /// </summary>
        public bool IndexValid(int x, int y, int z) => 0 <= x && 0 <= y && 0 <= z && x < Size.x && y < Size.y && z < Size.z;

        public bool IndexValid(Vector<int> pos) => IndexValid(pos.x, pos.y, pos.z);

        public virtual T this[int x, int y, int z] { get => Element[Index(x, y, z)]; set { Element[Index(x, y, z)] = value; } }
        public T this[in Vector<int> pos] { get => this[pos.x, pos.y, pos.z]; set => this[pos.x, pos.y, pos.z] = value; }

        public T this[in Vector<double> pos] { get => Extension.ElementAt((IMatrix3DInf<T>)this, pos.x, pos.y, pos.z); }

        public IEnumerator<(Vector<int> Key, T Value)> GetEnumerator() => Extension.Range((IMatrix3D<T>)this).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerable<(Vector<int> pos, T v)> Range(in Vector<int> Min, in Vector<int> Max) => Extension.Range((IMatrix3D<T>)this, Min, Max);

        public IEnumerable<(Vector<int> Key, T Value)> Face(byte Axis, int Position) => Extension.Face(this, Axis, Position);

        IEnumerable<(Vector<int> Key, T Value)> IMatrix3DInf<T>.Range(in Vector<int> Min, in Vector<int> Max) => Range(Min, Max);
    }
}
