/*
 * Adds a constructor from plain vertex triples, wrapping each in a Triangle before Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Geometry
{
    public partial class Mesh<T>
    {
        public Mesh(IEnumerable<(Vector<T>, Vector<T>, Vector<T>)> Triangle) => Set(Triangle.Select(t => new Triangle<T>(t.Item1, t.Item2, t.Item3)));
    }
}
