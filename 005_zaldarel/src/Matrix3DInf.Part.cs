using System.Collections.Generic;
using zaldarel.Geometry;

namespace zaldarel
{
    public partial class Matrix3DInf<T>
    {
        /// <summary>
        /// Cells that were never set read as default. Writing default erases the cell, and a chunk
        /// left without values is dropped.
        /// </summary>
        public T this[int x, int y, int z]
        {
            get
            {
                if (ChunkSize == 1)
                    return Element.TryGetValue(new Vector<int>(x, y, z), out var v) ? v : default;
                var (key, local) = Locate(x, y, z);
                return Chunk.TryGetValue(key, out var c) ? c[local] : default;
            }
            set
            {
                if (ChunkSize == 1)
                {
                    if (value.IsDefault()) Element.Remove(new Vector<int>(x, y, z));
                    else Element[new Vector<int>(x, y, z)] = value;
                    return;
                }
                var (key, local) = Locate(x, y, z);
                if (!Chunk.TryGetValue(key, out var c))
                {
                    if (value.IsDefault()) return;
                    Chunk.Add(key, c = NewChunk);
                }
                c[local] = value;
                if (c.Count == 0) Chunk.Remove(key);
            }
        }

        /// <summary>The chunk holding the cell and the position inside it: x -1 with ChunkSize 8 is chunk -1, cell 7.</summary>
        (Vector<int> key, Vector<int> local) Locate(int x, int y, int z)
        {
            var local = new Vector<int>(x.Mod(ChunkSize), y.Mod(ChunkSize), z.Mod(ChunkSize));
            return (new Vector<int>((x - local.x) / ChunkSize, (y - local.y) / ChunkSize, (z - local.z) / ChunkSize), local);
        }

        public T this[in Vector<int> pos]
        {
            get => this[pos.x, pos.y, pos.z];
            set => this[pos.x, pos.y, pos.z] = value;
        }

        /// <summary>Copies the block from min to max, max excluded, into a Matrix3D.</summary>
        public Matrix3D<T> this[in Vector<int> min, in Vector<int> max] => Matrix3D<T>.Block(this, min, max);

        /// <summary>
        /// Writes every cell of value with its origin at pos. Empty cells of value erase the
        /// target when EmptyAsRemove, and are skipped otherwise.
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
    }
}
