using System;
using System.Collections.Generic;
using System.Linq;
using SixLabors.ImageSharp.PixelFormats;

namespace zaldarel.Geometry
{
    public static partial class Extension
    {
        /// <summary>
        /// zaldarel.Extension.Index for arrays. Files of this namespace that import System.Linq inside
        /// it (MeshSub.cs) would otherwise reach .NET's Enumerable.Index first.
        /// </summary>
        public static IEnumerable<int> Index<T>(this T[] a) => zaldarel.Extension.Index(a);

        /// <summary>
        /// The sample cut into 2x2 blocks across x and y, each the full depth, in reading order (x
        /// first), with the colours as ImageSharp's. The blocks tile, so their indexes wrap.
        /// </summary>
        static Matrix3D<RgbaVector>[] SplitXYSize_2x2(Matrix3D<Color> sample)
        {
            var blocks = new List<Matrix3D<RgbaVector>>();
            for (int y = 0; y + 1 < sample.Size.y; y += 2)
                for (int x = 0; x + 1 < sample.Size.x; x += 2)
                {
                    var block = new Matrix3D<RgbaVector>(new Vector<int>(2, 2, sample.Size.z));
                    foreach (var (p, _) in zaldarel.Extension.Range(block))
                    {
                        var c = sample[x + p.x, y + p.y, p.z];
                        block[p] = new RgbaVector(c.r, c.g, c.b, c.a);
                    }
                    blocks.Add(block);
                }
            return blocks.ToArray();
        }

        /// <summary>
        /// One entry for each 2x2 block of the target (x and y in steps of 2, every z). P holds the
        /// compareCount cells from the block's corner on, in reading order, and N the compareCount
        /// cells before it, each as (the cell wrapped into the sample, the cell in the target).
        /// </summary>
        static List<(List<(Vector<int>, Vector<int>)> N, List<(Vector<int>, Vector<int>)> P)> CompareAndCopyPos(Vector<int> targetSize, Vector<int> sampleSize, int compareCount)
        {
            (Vector<int>, Vector<int>) Cell(int i)
            {
                i = i.Mod(targetSize.x * targetSize.y * targetSize.z);
                var target = new Vector<int>(i % targetSize.x, i / targetSize.x % targetSize.y, i / targetSize.x / targetSize.y);
                return (new Vector<int>(target.x % sampleSize.x, target.y % sampleSize.y, target.z % sampleSize.z), target);
            }
            return (from z in Enumerable.Range(0, targetSize.z)
                    from y in Enumerable.Range(0, targetSize.y / 2)
                    from x in Enumerable.Range(0, targetSize.x / 2)
                    let corner = 2 * x + 2 * y * targetSize.x + z * targetSize.x * targetSize.y
                    select (Enumerable.Range(1, compareCount).Select(k => Cell(corner - k)).ToList(),
                        Enumerable.Range(0, compareCount).Select(k => Cell(corner + k)).ToList())).ToList();
        }
    }
}
