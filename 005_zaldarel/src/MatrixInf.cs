/*
 * Holds an unbounded sparse grid in one of two layouts chosen by ChunkSize. With 1 it uses a
 * dictionary from position to value; otherwise it uses a dictionary from chunk coordinate to a
 * ChunkSize-square sub-matrix. Clear sets one of Element and Chunk and nulls the other, and every
 * other method branches on ChunkSize to pick the live one. Serialize writes ChunkSize and then the
 * live dictionary, and the enumerator constructor reads them back in that order. Enumeration turns
 * chunk-local positions into global ones by scaling the chunk key.
 */
using System;
using System.Collections.Generic;

namespace zaldarel
{
    public partial class MatrixInf<T> : IMatrixInf<T>, ISerializeAsArray,
        ISerializeAsType<System.Collections.Generic.IEnumerable<(object, System.Type)>>
    {
        /// <summary>
        /// Fixed at construction; 1 selects the per-position dictionary, and any other value
        /// selects the chunked layout.
        /// </summary>
        public readonly int ChunkSize;
        public Dictionary<Geometry2D.Vector<int>, T> Element; //位置のチャンク。ChunkSize==1なら連続要素と同じ
        public Dictionary<Geometry2D.Vector<int>, MatrixCounted<T>> Chunk;

        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
                return false;
            return this == (MatrixInf<T>)o;
        }

        public static bool operator ==(MatrixInf<T> a, MatrixInf<T> b)
        {
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;
            // Grids with the same contents but a different ChunkSize compare unequal, because
            // their layouts are never compared across.
            if (a.ChunkSize != b.ChunkSize)
                return false;
            if (a.ChunkSize == 1)
            {
                // Equal counts plus every key of a being found in b with an IsEqual value means
                // both dictionaries hold the same key set.
                if (!(a.Element.Count == b.Element.Count))
                    return false;
                foreach (var kv in a.Element)
                {
                    if (!b.Element.ContainsKey(kv.Key))
                        return false;
                    if (!kv.Value.IsEqual(b.Element[kv.Key]))
                        return false;
                }
            }
            else
            {
                if (!(a.Chunk.Count == b.Chunk.Count))
                    return false;
                foreach (var kv in a.Chunk)
                {
                    if (!b.Chunk.ContainsKey(kv.Key))
                        return false;
                    if (!kv.Value.IsEqual(b.Chunk[kv.Key]))
                        return false;
                }
            }

            return true;
        }

        public static bool operator !=(MatrixInf<T> a, MatrixInf<T> b) => !(a == b);

        System.Collections.Generic.IEnumerable<(object, System.Type)>
            ISerializeAsType<System.Collections.Generic.IEnumerable<(object, System.Type)>>.Serialize()
        {
            yield return (ChunkSize, typeof(int));
            if (ChunkSize == 1)
                yield return (Element,
                    typeof(System.Collections.Generic.Dictionary<Geometry2D.Vector<int>, T>));
            else
                yield return (Chunk,
                    typeof(System.Collections.Generic.Dictionary<Geometry2D.Vector<int>,
                        MatrixCounted<T>>));
        }

        public MatrixInf(System.Collections.Generic.IEnumerator<IElementDeserializer> e)
        {
            // A stream that ends early yields ChunkSize 0, which falls into the chunked branch; a
            // dictionary that is missing from the stream is left null.
            ChunkSize = e.MoveNext() ? e.Current.DeserializeNew<int>() : 0;
            if (ChunkSize == 1)
            {
                Element = e.MoveNext()
                    ? e.Current
                        .DeserializeNew<Dictionary<Geometry2D.Vector<int>,
                            T>>()
                    : null;
                Chunk = null;
            }
            else
            {
                Element = null;
                Chunk = e.MoveNext()
                    ? e.Current
                        .DeserializeNew<Dictionary<Geometry2D.Vector<int>,
                            MatrixCounted<T>>>()
                    : null;
            }
        }

        /// <summary>
        /// Chunks are built default-filled and without tiling, so local coordinates run from 0 to
        /// ChunkSize - 1.
        /// </summary>
        private MatrixCounted<T> NewChunk => new MatrixCounted<T>(
            new Geometry2D.Vector<int>(ChunkSize, ChunkSize), default, false);

        public MatrixInf(int ChunkSize = 8)
        {
            this.ChunkSize = ChunkSize;
            Clear();
        }

        public void Clear()
        {
            if (ChunkSize == 1)
            {
                Element = new Dictionary<Geometry2D.Vector<int>, T>();
                Chunk = null;
            }
            else
            {
                Element = null;
                Chunk = new Dictionary<Geometry2D.Vector<int>, MatrixCounted<T>>();
            }
        }

        public T this[in Geometry2D.Vector<double> pos] => this.ElementAt(pos.x, pos.y);

        public System.Collections.Generic.IEnumerable<(Geometry2D.Vector<int> Position, T Element)> Range()
        {
            if (ChunkSize == 1)
            {
                foreach (var kv in Element)
                    yield return (kv.Key, kv.Value);
            }
            else
            {
                // Global position is the chunk key times ChunkSize plus the local position: with
                // ChunkSize 8, chunk (-1, 2) and local (3, 5) give (-5, 21). Order follows
                // dictionary enumeration, not position.
                foreach (var Ch in Chunk)
                foreach (var (key, value) in Ch.Value)
                    yield return (Ch.Key * ChunkSize + key, value);
            }
        }

        public System.Collections.Generic.IEnumerator<(Geometry2D.Vector<int> Position, T Element)> GetEnumerator() =>
            Range().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public System.Collections.Generic.IEnumerable<(Geometry2D.Vector<int> Position, T Element)> Range(
            Geometry2D.Vector<int> Min, Geometry2D.Vector<int> Max)
        {
            if (ChunkSize == 1)
            {
                // Both bounds are inclusive here, unlike Matrix.Range, and every stored entry is
                // tested, so the cost follows the amount stored rather than the area asked for.
                foreach (var kv in Element)
                    if (kv.Key.x >= Min.x && kv.Key.y >= Min.y && Max.x >= kv.Key.x && Max.y >= kv.Key.y)
                        yield return (kv.Key, kv.Value);
            }
            else
            {
                foreach (var Ch in Chunk)
                foreach (var (local, value) in Ch.Value)
                {
                    var key = Ch.Key * ChunkSize + local;
                    if (key.x >= Min.x && key.y >= Min.y && Max.x >= key.x &&
                        Max.y >= key.y)
                        yield return (key, value);
                }
            }
        }

        /// <summary>
        /// Forwards the interface call to the public overload above.
        /// </summary>
        System.Collections.Generic.IEnumerable<(Geometry2D.Vector<int> Position, T Element)> IMatrixInf<T>.Range(
            Geometry2D.Vector<int> Min, Geometry2D.Vector<int> Max) => Range(Min, Max);
    }
}
