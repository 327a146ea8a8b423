/*
 * Stores a triangle mesh split into consecutive groups of triangles. All groups share one Vertex
 * array and one flat TriangleVertex index list, and SubTriangleIndex records where each group
 * except the last ends. Constructors and Set build these from nested triangle or polygon lists and
 * merge equal vertices. The SubTriangleVertex and SubTriangle getters slice the flat list back
 * into groups. The scaling operators and Reversed return new meshes that keep the same grouping.
 */
using System;

namespace zaldarel.Geometry
{
	using System.Collections.Generic;
	using System.Linq;
	using static zaldarel.Geometry.Geometry;

	public class MeshSub<T> : Mesh<T>
		where T : IComparable<T>
	{
		/// <summary>
		/// Holds running end offsets into TriangleVertex, one per group except the last. Groups of
		/// 2, 3 and 1 triangles give [2, 5].
		/// </summary>
		protected int[] SubTriangleIndex;
		/// <summary>
		/// There is one more group than stored offsets, because the last group ends at the end of
		/// the list. An empty TriangleVertex means no groups.
		/// </summary>
		public int SubTriangleCount => TriangleVertex.Length == 0 ? 0 : SubTriangleIndex.Length + 1;
		public (int, int, int)[][] SubTriangleVertex
		{
			get
			{
				var ret = new (int, int, int)[SubTriangleCount][];
				if (ret.Length == 0) return ret;
				int lastIndex = 0;
				for (int i = 0; i < SubTriangleIndex.Length; i++)
				{
					int index = SubTriangleIndex[i];
					ret[i] = TriangleVertex.Sub(lastIndex, index).ToArray();
					lastIndex = index;
				}
				// The last group runs from the final offset, with -1 passed as the end argument of
				// Sub.
				ret[SubTriangleIndex.Length] = TriangleVertex.Sub(lastIndex, -1).ToArray();
				return ret;
			}
			protected set
			{
				var triangles = new List <(int, int, int)>();
				if (value.Length == 0)
				{
					SubTriangleIndex = new int[0];
					TriangleVertex = new (int, int, int)[0];
				}
				else
				{
					// Only value.Length-1 offsets are stored; the final group is appended after
					// the loop without one.
					SubTriangleIndex = new int[value.Length - 1];
					foreach (var k in SubTriangleIndex.Index())
					{
						triangles.AddRange(value[k]);
						SubTriangleIndex[k] = triangles.Count;
					}
					triangles.AddRange(value[SubTriangleIndex.Length]);
					TriangleVertex = triangles.ToArray();
				}
			}
		}

		protected void Set(IEnumerable<IEnumerable<Triangle<T>>> value)
		{
			// Maps each distinct vertex to its index in first-seen order, so corners shared
			// between triangles, even across groups, are stored once. Two triangles on a shared
			// edge yield four vertices.
			var hash = new Dictionary<Vector<T>, int>();
			int triangleCounter = 0;
			// A first pass sizes TriangleVertex and fills the cumulative offsets before any vertex
			// is indexed.
			SubTriangleIndex = new int[value.Count() - 1];
			foreach (var i in SubTriangleIndex.Index())
			{
				triangleCounter += (value?.ElementAt(i).Count()).GetValueOrDefault();
				SubTriangleIndex[i] = triangleCounter;
			}
			triangleCounter += (value?.ElementAt(SubTriangleIndex.Length).Count()).GetValueOrDefault();
			TriangleVertex = new (int, int, int)[triangleCounter];
			triangleCounter = 0;
			foreach (var groupSub in value)
			{
				// Null groups are skipped in this filling pass.
				if (groupSub == null) continue;
				foreach (var tri in groupSub)
					foreach (var vert in tri)
						if (!hash.ContainsKey(vert))
							hash.Add(vert, hash.Count);
				foreach (var tri in groupSub)
				{
					TriangleVertex[triangleCounter] = (hash[tri.A], hash[tri.B], hash[tri.C]);
					triangleCounter++;
				}
			}
			Vertex = new Vector<T>[hash.Count];
			foreach (var kv in hash)
				Vertex[kv.Value] = kv.Key;
		}
		public Triangle<T>[][] SubTriangle
		{
			get
			{
				var subTri = SubTriangleVertex;
				var ret = new Triangle<T>[subTri.Length][];
				for (int i = 0; i < ret.Length; i++)
				{
					var result = new Triangle<T>[subTri[i].Length];
					var subsub = subTri[i];
					for (int j = 0; j < result.Length; j++)
					{
						// A triangle with two corners that compare equal is left null. The inner
						// arrays keep their positions but may hold nulls.
						if (Vertex[subsub[j].Item1].CompareTo(Vertex[subsub[j].Item2]) != 0 &&
							Vertex[subsub[j].Item2].CompareTo(Vertex[subsub[j].Item3]) != 0 &&
							Vertex[subsub[j].Item3].CompareTo(Vertex[subsub[j].Item1]) != 0)
							result[j] = (Triangle<T>)Activator.CreateInstance(typeof(Triangle<T>), new object[] { Vertex[subsub[j].Item1], Vertex[subsub[j].Item2], Vertex[subsub[j].Item3] });
					}
					ret[i] = result;
				}
				return ret;
			}
			protected set => Set(value);
		}
		public MeshSub() : base() { SubTriangleIndex = new int[0]; TriangleVertex = new (int, int, int)[0]; Vertex = new Vector<T>[0]; }
		public MeshSub(IEnumerable<IEnumerable<Triangle<T>>> Triangle) : base() => Set(Triangle);
		public MeshSub(IEnumerable<IEnumerable<IPolygon<T>>> Polygon) : base()
		{
			var temp = new List<List<Triangle<T>>>();
			foreach (var groupSub in Polygon)
			{
				var tempInner = new List<Triangle<T>>();
				foreach (var poly in groupSub)
				{
					tempInner.AddRange(poly.Triangle);
				}
				temp.Add(tempInner);
			}
			Set(temp);
		}
		/// <summary>
		/// SubMesh is kept as given, not copied, so the caller's array stays shared with this mesh.
		/// </summary>
		public MeshSub(Vector<T>[] Vertex, (int, int, int)[] TriangleVertex, int[] SubMesh) : base(Vertex, TriangleVertex)
		{
			SubTriangleIndex = SubMesh;
		}
		public static MeshSub<T> operator *(MeshSub<T> a, in Vector<T> b)
		{
			var newVert = new Vector<T>[a.Vertex.Length];
			foreach (var i in newVert.Index())
				newVert[i] = new Vector<T>(a.Vertex[i].x.Multiply(b.x), a.Vertex[i].y.Multiply(b.y), a.Vertex[i].z.Multiply(b.z));
			// Vertices are scaled per axis. TriangleVertex is cloned, but SubTriangleIndex is
			// shared with a.
			return new MeshSub<T>(newVert, (ValueTuple<int, int, int>[])a.TriangleVertex.Clone(), a.SubTriangleIndex);
		}

		public static MeshSub<T> operator /(MeshSub<T> a, in Vector<T> b)
		{
			var newVert = new Vector<T>[a.Vertex.Length];
			foreach (var i in newVert.Index())
				newVert[i] = new Vector<T>(a.Vertex[i].x.Divide(b.x), a.Vertex[i].y.Divide(b.y), a.Vertex[i].z.Divide(b.z));
			return new MeshSub<T>(newVert, (ValueTuple<int, int, int>[])a.TriangleVertex.Clone(), a.SubTriangleIndex);
		}
		public new MeshSub<T> Reversed
		{
			get
			{
				// Swapping the second and third index of each triangle flips its winding. The
				// Vertex and SubTriangleIndex arrays are shared with this mesh.
				var newVert = new ValueTuple<int, int, int>[TriangleVertex.Length];
				foreach (var i in newVert.Index())
					newVert[i] = (TriangleVertex[i].Item1, TriangleVertex[i].Item3, TriangleVertex[i].Item2);
				return new MeshSub<T>(Vertex, newVert, SubTriangleIndex);
			}
		}
	}
}
