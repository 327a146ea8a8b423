using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Simple flat polygon given by its vertex loop, and the holes cut out of it. Indexes wrap.
	/// </summary>
	public class Polygon<T> : IndexedEnumerable<Vector<T>>, IPolygon<T> where T : IComparable<T>
	{
		public Vector<T>[] Vertex { get; }
		public IEnumerable<IPolygon<T>> Hole { get; }
		public Polygon(IEnumerable<Vector<T>> Vertex, IEnumerable<IPolygon<T>> Hole = null)
		{
			this.Vertex = Vertex.ToArray();
			this.Hole = Hole?.ToArray() ?? new IPolygon<T>[0];
		}
		public override int Count => Vertex.Length;
		public override Vector<T> this[int index] { get => Vertex[index.Mod(Count)]; set => Vertex[index.Mod(Count)] = value; }
		/// <summary>
		/// Ear clipping of the vertex loop: cuts off a corner that turns the polygon's way and holds no
		/// other vertex, until one triangle is left. The triangles keep the polygon's winding.
		/// </summary>
		public virtual IEnumerable<Triangle<T>> Triangle
		{
			get
			{
				var normal = ((IPolygon<T>)this).Normal;
				var loop = Vertex.ToList();
				var result = new List<Triangle<T>>();
				while (loop.Count > 3)
				{
					var n = loop.Count;
					var ear = loop.Index().First(i =>
					{
						var (a, b, c) = (loop[(i + n - 1) % n], loop[i], loop[(i + 1) % n]);
						return a.NormalNonNormalized(b, c).Dot(normal).CompareTo(Num.Num<T>.Zero) > 0
							&& loop.All(p => p == a || p == b || p == c || p.IsInTriangle(a, b, c, normal) < 0);
					});
					result.Add(new Triangle<T>(loop[(ear + n - 1) % n], loop[ear], loop[(ear + 1) % n]));
					loop.RemoveAt(ear);
				}
				result.Add(new Triangle<T>(loop[0], loop[1], loop[2]));
				return result;
			}
		}
	}
}
