using zaldarel.Geometry2D;

namespace zaldarel
{
    public partial class MatrixInf<T>
    {
        /// <summary>
        /// Cells that were never set read as default. Writing default erases the cell, and a chunk
        /// left without values is dropped.
        /// </summary>
        public T this[int x, int y]
        {
            get
            {
                if (ChunkSize == 1)
                    return Element.TryGetValue(new Vector<int>(x, y), out var v) ? v : default;
                var (key, lx, ly) = Locate(x, y);
                return Chunk.TryGetValue(key, out var c) ? c[lx, ly] : default;
            }
            set
            {
                if (ChunkSize == 1)
                {
                    if (value.IsDefault()) Element.Remove(new Vector<int>(x, y));
                    else Element[new Vector<int>(x, y)] = value;
                    return;
                }
                var (key, lx, ly) = Locate(x, y);
                if (!Chunk.TryGetValue(key, out var c))
                {
                    if (value.IsDefault()) return;
                    Chunk.Add(key, c = NewChunk);
                }
                c[lx, ly] = value;
                if (c.Count == 0) Chunk.Remove(key);
            }
        }

        /// <summary>The chunk holding (x, y) and the position inside it: (-1, 9) with ChunkSize 8 is chunk (-1, 1), cell (7, 1).</summary>
        (Vector<int> key, int x, int y) Locate(int x, int y)
        {
            var (lx, ly) = (x.Mod(ChunkSize), y.Mod(ChunkSize));
            return (new Vector<int>((x - lx) / ChunkSize, (y - ly) / ChunkSize), lx, ly);
        }

        public T this[in Vector<int> pos]
        {
            get => this[pos.x, pos.y];
            set => this[pos.x, pos.y] = value;
        }

        /// <summary>Copies the block from min to max, max excluded, into a Matrix.</summary>
        public Matrix<T> this[in Vector<int> min, in Vector<int> max] => Matrix<T>.Block(this, min, max);
    }
}
