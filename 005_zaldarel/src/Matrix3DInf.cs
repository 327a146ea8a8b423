/*
 * Stores a sparse, unbounded 3D grid of values keyed by integer vectors. When ChunkSize is 1, each
 * cell is kept directly in Element. Otherwise cells are grouped into cubic Matrix3DCounted chunks
 * keyed by chunk coordinate, and a cell's global position is its chunk key times ChunkSize plus
 * its local key. Clear and both constructors choose which of the two dictionaries is used, and
 * equality, serialization, enumeration and face queries all branch on ChunkSize to reach that one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace zaldarel
{
    public partial class Matrix3DInf<T> : IMatrix3DInf<T>, IEnumerable<(Geometry.Vector<int> Key, T Value)>, ISerializeAsArray, ISerializeAsType<IEnumerable<(object, Type)>>
    {
        #region Serialisation
        public override bool Equals(object o)
        {
            // The exact runtime types must match, so an instance of a derived type never equals a
            // base instance even when their contents agree.
            if (o == null || GetType() != o.GetType())
                return false;
            else
                return this == (Matrix3DInf<T>)o;
        }
        public static bool operator ==(Matrix3DInf<T> a, Matrix3DInf<T> b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            else if (ReferenceEquals(b, null))
                return false;
            else if (a.ChunkSize != b.ChunkSize)
                return false;
            else
            {
                if (a.ChunkSize == 1)
                {
                    // The counts are compared first, so checking that every key of a exists in b
                    // is enough to prove both key sets are the same.
                    if (a.Element.Count != b.Element.Count)
                        return false;

                    foreach (var element in a.Element)
                    {
                        if (!b.Element.ContainsKey(element.Key))
                            return false;
                        // Values are compared with IsEqual, not ==, because T is unconstrained and
                        // has no == operator.
                        if (!element.Value.IsEqual(b.Element[element.Key]))
                            return false;
                    }
                }
                else
                {
                    if (a.Chunk.Count != b.Chunk.Count)
                        return false;

                    foreach (var chunk in a.Chunk)
                    {
                        if (!b.Chunk.ContainsKey(chunk.Key))
                            return false;
                        if (!chunk.Value.IsEqual(b.Chunk[chunk.Key]))
                            return false;
                    }
                }

                return true;
            }
        }
        public static bool operator !=(Matrix3DInf<T> a, Matrix3DInf<T> b) => !(a == b);
        IEnumerable<(object, Type)> ISerializeAsType<IEnumerable<(object, Type)>>.Serialize()
        {
            // ChunkSize is emitted first because the deserializing constructor needs it to know
            // which dictionary type follows.
            yield return (ChunkSize, typeof(int));
            if (ChunkSize == 1)
                yield return (Element, typeof(Dictionary<Geometry.Vector<int>, T>));
            else
                yield return (Chunk, typeof(Dictionary<Geometry.Vector<int>, Matrix3DCounted<T>>));
        }

        public Matrix3DInf(IEnumerator<IElementDeserializer> e)
        {
            // If the enumerator is already exhausted, ChunkSize becomes 0, which takes the chunked
            // branch below.
            ChunkSize = e.MoveNext() ? e.Current.DeserializeNew<int>() : 0;
            if (ChunkSize == 1)
            {
                Element = e.MoveNext() ? e.Current.DeserializeNew<Dictionary<Geometry.Vector<int>, T>>() : null;
                Chunk = null;
            }
            else
            {
                Element = null;
                Chunk = e.MoveNext() ? e.Current.DeserializeNew<Dictionary<Geometry.Vector<int>, Matrix3DCounted<T>>>() : null;
            }
        }
        #endregion

        /// <summary>
        /// Each new chunk is a ChunkSize cube built with default(T) and false.
        /// </summary>
        private Matrix3DCounted<T> NewChunk => new Matrix3DCounted<T>(new Geometry.Vector<int>(ChunkSize, ChunkSize, ChunkSize), default(T), false);
        /// <summary>
        /// ChunkSize is readonly, so the storage mode an instance starts with never changes.
        /// </summary>
        public readonly int ChunkSize;
        public Dictionary<Geometry.Vector<int>, T> Element;
        public Dictionary<Geometry.Vector<int>, Matrix3DCounted<T>> Chunk;
        public Matrix3DInf(int ChunkSize = 8)
        {
            this.ChunkSize = ChunkSize;
            // Clear runs here because it is what allocates the dictionary matching ChunkSize.
            Clear();
        }
        public void Clear()
        {
            if (ChunkSize == 1)
            {
                Element = new Dictionary<Geometry.Vector<int>, T>();
                Chunk = null;
            }
            else
            {
                Element = null;
                Chunk = new Dictionary<Geometry.Vector<int>, Matrix3DCounted<T>>();
            }
        }

        /// <summary>
        /// Fractional positions are handed to the interface's ElementAt, which does the lookup.
        /// </summary>
        public T this[in Geometry.Vector<double> pos] => ((IMatrix3DInf<T>)this).ElementAt(pos.x, pos.y, pos.z);

        public IEnumerator<(Geometry.Vector<int> Key, T Value)> GetEnumerator() => Range().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerable<(Geometry.Vector<int> Key, T Value)> Range()
        {
            if (ChunkSize == 1)
                foreach (var blockPos in Element)
                    yield return (blockPos.Key, blockPos.Value);
            else
                foreach (var chunk in Chunk)
                    foreach (var blockPos in chunk.Value.Range())
                        yield return ((chunk.Key * ChunkSize + blockPos.Key), blockPos.Value);
        }

        /// <summary>
        /// Both bounds are inclusive on every axis. Each check takes Min() of a difference vector
        /// and requires it to be non-negative.
        /// </summary>
        public IEnumerable<(Geometry.Vector<int> Key, T Value)> Range(Geometry.Vector<int> Min, Geometry.Vector<int> Max)
        {
            if (ChunkSize == 1)
            {
                foreach (var blockPos in Element)
                    if ((blockPos.Key - Min).Min() >= 0 && (Max - blockPos.Key).Min() >= 0)
                        yield return (blockPos.Key, blockPos.Value);
            }
            else
            {
                foreach (var chunk in Chunk)
                {
                    // This first filters whole chunks: the chunk's span from origin to origin plus
                    // ChunkSize minus one must reach Min and start at or before Max. With
                    // ChunkSize 8 and Min.x 5, chunk x 0 gives 0-5+8=3 and is kept, while chunk x
                    // -1 gives -8-5+8=-5 and is skipped.
                    if ((chunk.Key * ChunkSize - Min).Min() + ChunkSize > 0 && (Max - chunk.Key * ChunkSize).Min() >= 0)
                        foreach (var blockPos in chunk.Value.Range())
                            if ((blockPos.Key + chunk.Key * ChunkSize - Min).Min() >= 0 && (Max - blockPos.Key - chunk.Key * ChunkSize).Min() >= 0)
                                yield return ((chunk.Key * ChunkSize + blockPos.Key), blockPos.Value);
                }
            }
        }
        IEnumerable<(Geometry.Vector<int> Key, T Value)> IMatrix3DInf<T>.Range(in Geometry.Vector<int> Min, in Geometry.Vector<int> Max) => Range(Min, Max);

        /// <summary>
        /// Yields the cells whose coordinate on Axis (0=x, 1=y, 2=z) equals Position; any other
        /// Axis yields nothing.
        /// </summary>
        public IEnumerable<(Geometry.Vector<int> Key, T Value)> Face(byte Axis, int Position)
        {
            if (ChunkSize == 1)
            {
                switch (Axis)
                {
                    case 0:
                        {
                            int BlockPos = Position;
                            // In this mode every key is scanned, so the cost grows with the whole
                            // element count.
                            foreach (var blockPos in Element.Keys.Where(blockPos => blockPos.x == BlockPos))
                                yield return (blockPos, Element[blockPos]);
                            break;
                        }
                    case 1:
                        {
                            int BlockPos = Position;
                            foreach (var blockPos in Element.Keys.Where(blockPos => blockPos.y == BlockPos))
                                yield return (blockPos, Element[blockPos]);
                            break;
                        }
                    case 2:
                        {
                            int BlockPos = Position;
                            foreach (var blockPos in Element.Keys.Where(blockPos => blockPos.z == BlockPos))
                                yield return (blockPos, Element[blockPos]);
                            break;
                        }
                }
            }
            else
            {
                switch (Axis)
                {
                    case 0:
                        foreach (var chunk in Chunk)
                            if (chunk.Key.x * ChunkSize <= Position && Position < (chunk.Key.x + 1) * ChunkSize)
                                foreach (var blockPos in chunk.Value.Face(0, Position - chunk.Key.x * ChunkSize))
                                    yield return ((chunk.Key * ChunkSize + blockPos.Key), blockPos.Value);
                        break;
                    case 1:
                        foreach (var chunk in Chunk)
                            if (chunk.Key.y * ChunkSize <= Position && Position < (chunk.Key.y + 1) * ChunkSize)
                                foreach (var blockPos in chunk.Value.Face(1, Position - chunk.Key.y * ChunkSize))
                                    yield return ((chunk.Key * ChunkSize + blockPos.Key), blockPos.Value);
                        break;
                    case 2:
                        foreach (var chunk in Chunk)
                            if (chunk.Key.z * ChunkSize <= Position && Position < (chunk.Key.z + 1) * ChunkSize)
                                foreach (var blockPos in chunk.Value.Face(2, Position - chunk.Key.z * ChunkSize))
                                    yield return ((chunk.Key * ChunkSize + blockPos.Key), blockPos.Value);
                        break;
                }
            }
        }
    }
}
