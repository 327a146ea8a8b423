using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry2D.Float;

namespace zaldarel.Project
{
	using Color = UnityEngine.Color;

	public static partial class Extension
	{
		/// <summary>
		/// Gradient strength (of the 0..1 gradient image) a pixel needs to start a line.
		/// </summary>
		private const float LineStartGradient = 0.3f;

		/// <summary>
		/// Line Segment Detector on a gradient image: from the strongest edge pixel not yet
		/// covered, lineSegGradient follows the edge both ways and FitLine fits it to the edge's
		/// pixels. The band of captureSize.y pixels across the segment (extended by captureSize.x
		/// at both ends) is then covered, so the same edge is not found twice. Segments of at
		/// least minLength are kept, up to maxCount, each with its gradient sum and its gradient
		/// direction in degrees. Coordinates are those of the gradient image.
		/// </summary>
		public static List<(Line line, float gradient, float confidence)> IdentifyLineLSD(this Matrix amp, Matrix angle,
			float minLength, int maxCount, Vector captureSize)
		{
			var lines = new List<(Line line, float gradient, float confidence)>();
			var covered = new bool[amp.Element.Length];
			var band = new Vector(captureSize.x, Math.Max(captureSize.y, 1));
			var starts = amp.Element.Index().Where(i => amp.Element[i] >= LineStartGradient).OrderByDescending(i => amp.Element[i]);
			foreach (var i in starts)
			{
				if (lines.Count >= maxCount) break;
				if (covered[i]) continue;
				var (x, y) = amp.Position(i);
				var direction = angle.Element[i];
				var (line, gradient) = FitLine(amp, angle, lineSegGradient(amp, angle, direction, new Vector(x, y)), direction, band.y);
				covered[i] = true;
				foreach (var (px, py) in LinePixels(line, band))
				{
					if (px >= 0 && py >= 0 && px < amp.Size.x && py < amp.Size.y)
						covered[px + py * amp.Size.x] = true;
				}
				if ((line.B - line.A).Length >= minLength)
					lines.Add((line, gradient, direction));
			}
			return lines;
		}

		/// <summary>
		/// The walk of lineSegGradient keeps to the few directions of the gradient image, so it
		/// drifts off a slanted edge and stops short. This fits the line to the edge's pixels:
		/// along the whole line, as far as it runs inside the image, the pixels within width/2 of
		/// it that are strong enough and whose direction is within 45 degrees of the edge's. Of
		/// those, the run around the middle of the line is kept (a gap wider than width ends a
		/// run), and the line becomes their principal axis, weighted by strength, from the first
		/// pixel to the last, and its gradient the sum of their strengths. This is repeated three
		/// times; with fewer than two pixels the line and gradient of the walk are kept.
		/// </summary>
		private static (Line, float) FitLine(Matrix amp, Matrix angle, (Line, float) walk, float direction, float width)
		{
			var (line, gradient) = walk;
			for (int iteration = 0; iteration < 3; iteration++)
			{
				var d = line.B - line.A;
				float length = d.Length;
				if (length == 0) return (line, gradient);
				var along = d / length;
				var across = new Vector(-along.y, along.x);
				float t0 = float.MinValue, t1 = float.MaxValue;
				foreach (var (a, u, size) in new[] { (line.A.x, along.x, amp.Size.x), (line.A.y, along.y, amp.Size.y) })
				{
					if (u == 0) continue;
					float ta = -a / u, tb = (size - 1 - a) / u;
					t0 = Math.Max(t0, Math.Min(ta, tb));
					t1 = Math.Min(t1, Math.Max(ta, tb));
				}
				var hits = new Dictionary<int, float>();
				for (float t = t0; t <= t1; t += 0.5f)
				{
					for (float s = -width / 2; s <= width / 2; s += 0.5f)
					{
						var p = line.A + along * t + across * s;
						int x = (int)Math.Round(p.x), y = (int)Math.Round(p.y);
						if (x < 0 || y < 0 || x >= amp.Size.x || y >= amp.Size.y) continue;
						int i = x + y * amp.Size.x;
						float turn = Math.Abs(angle.Element[i] - direction) % 360;
						if (amp.Element[i] >= LineStartGradient && Math.Min(turn, 360 - turn) <= 45)
							hits[i] = t;
					}
				}
				// The run of hits that holds the middle of the line, or the nearest one.
				var sorted = hits.OrderBy(h => h.Value).ToList();
				var run = new List<int>();
				var best = new List<int>();
				float bestDistance = float.MaxValue;
				for (int k = 0; k < sorted.Count; k++)
				{
					run.Add(sorted[k].Key);
					if (k + 1 < sorted.Count && sorted[k + 1].Value - sorted[k].Value <= width) continue;
					float first = hits[run[0]], last = sorted[k].Value;
					float distance = Math.Max(0, Math.Max(first - length / 2, length / 2 - last));
					if (distance < bestDistance)
					{
						bestDistance = distance;
						best = run;
					}
					run = new List<int>();
				}
				if (best.Count < 2) return (line, gradient);
				float weight = 0, mx = 0, my = 0;
				foreach (var i in best)
				{
					weight += amp.Element[i];
					mx += amp.Element[i] * (i % amp.Size.x);
					my += amp.Element[i] * (i / amp.Size.x);
				}
				var mean = new Vector(mx / weight, my / weight);
				float sxx = 0, syy = 0, sxy = 0;
				foreach (var i in best)
				{
					float dx = i % amp.Size.x - mean.x, dy = i / amp.Size.x - mean.y;
					sxx += amp.Element[i] * dx * dx;
					syy += amp.Element[i] * dy * dy;
					sxy += amp.Element[i] * dx * dy;
				}
				// Principal axis of the weighted pixels: the direction of the fitted line.
				float theta = 0.5f * MathF.Atan2(2 * sxy, sxx - syy);
				var axis = new Vector(MathF.Cos(theta), MathF.Sin(theta));
				float min = float.MaxValue, max = float.MinValue;
				foreach (var i in best)
				{
					float t = (i % amp.Size.x - mean.x) * axis.x + (i / amp.Size.x - mean.y) * axis.y;
					min = Math.Min(min, t);
					max = Math.Max(max, t);
				}
				line = new Line(mean + axis * min, mean + axis * max);
				gradient = weight;
			}
			return (line, gradient);
		}

		/// <summary>
		/// The pixels of a band around a segment: width.y across it and width.x beyond each end.
		/// </summary>
		private static IEnumerable<(int x, int y)> LinePixels(Line line, Vector width)
		{
			var d = line.B - line.A;
			float length = d.Length;
			var along = length > 0 ? d / length : new Vector(1, 0);
			var across = new Vector(-along.y, along.x);
			for (float t = -width.x; t <= length + width.x; t += 0.5f)
			{
				for (float s = -width.y / 2; s <= width.y / 2; s += 0.5f)
				{
					var p = line.A + along * t + across * s;
					yield return ((int)Math.Round(p.x), (int)Math.Round(p.y));
				}
			}
		}

		/// <summary>
		/// Draws a segment into the matrix: every pixel of its band (see LinePixels) inside the
		/// matrix gets value(x, y).
		/// </summary>
		public static void DrawLine(this Matrix mat, Line line, Func<int, int, float> value, Vector width)
		{
			foreach (var (x, y) in LinePixels(line, width))
			{
				if (x >= 0 && y >= 0 && x < mat.Size.x && y < mat.Size.y)
					mat[x, y] = value(x, y);
			}
		}

		/// <summary>The colour's r, g, b as a vector.</summary>
		public static Geometry.Vector<float> V3(this Color c) => new Geometry.Vector<float>(c.r, c.g, c.b);

		/// <summary>
		/// Finds the screen's four sides in an image of the lit screen: LSD lines on the gradient
		/// image (given with its directions), moved into the image's coordinates, tagged by side
		/// and sorted by gradient sum (finishLines, the chosen sides first). Returns the sides
		/// (top, right, bottom, left; null where none was found) and, when all four meet, the
		/// corners left-bottom, right-bottom, left-top, right-top.
		/// </summary>
		public static Line[] CALRAREXIdentifyQuadLSD(this Matrix mat, Matrix gradient, Matrix direction, out Vector[] corners,
			out List<Line> finishLines, out List<LineIdentified> linesData)
		{
			var size = new Vector(mat.Size.x, mat.Size.y);
			float minLength = Math.Min(size.x, size.y) * ScreenMinLineRate;
			linesData = gradient.IdentifyLineLSD(direction, minLength, 25, new Vector(0, ScreenLineBand))
				.Select(l => new LineIdentified(0, l)).ToList();
			linesData.ToImage(new Vector((mat.Size.x - gradient.Size.x) / 2f, (mat.Size.y - gradient.Size.y) / 2f), size);
			var sides = linesData.ScreenSides(new InterLineGuess(new List<Matrix> { mat }, ScreenLineBand, minLength))
				.Select(s => s?.Line).ToArray();
			finishLines = sides.Where(s => s != null)
				.Concat(linesData.OrderByDescending(l => l.CALRAREXGradient).Select(l => l.Line).Where(l => !sides.Contains(l))).ToList();
			corners = sides.QuadCorners(size);
			return sides;
		}

		/// <summary>Shortest screen side that counts, as a share of the image's smaller side.</summary>
		internal const float ScreenMinLineRate = 0.125f;
		/// <summary>Width in pixels of the band that covers a found line; also the distance at
		/// which InterLineGuess samples either side of it.</summary>
		internal const float ScreenLineBand = 10;

		/// <summary>
		/// Moves lines found on a gradient image by its offset into the image, and tags each with
		/// its side of the image's middle: 0 top, 1 right, 2 bottom, 3 left (y grows upward), its
		/// distance to the middle and its gradient sum.
		/// </summary>
		internal static void ToImage(this List<LineIdentified> lines, Vector offset, Vector size)
		{
			var middle = size * 0.5f;
			foreach (var l in lines)
			{
				l.Line = new Line(l.Line.A + offset, l.Line.B + offset);
				l.DrawLine = l.Line;
				var d = l.Line.B - l.Line.A;
				var centre = (l.Line.A + l.Line.B) * 0.5f;
				l.ScreenLineIndex = Math.Abs(d.x) >= Math.Abs(d.y) ? (centre.y > middle.y ? 0 : 2) : (centre.x > middle.x ? 1 : 3);
				var m = middle - l.Line.A;
				l.DistanceToMiddle = Math.Abs(d.x * m.y - d.y * m.x) / d.Length;
				l.CALRAREXGradient = l.Gradient;
			}
		}

		/// <summary>
		/// For each side (top, right, bottom, left) the inner screen line nearest the middle among
		/// that side's strongest maxCount lines; null where none is an inner line.
		/// </summary>
		internal static LineIdentified[] ScreenSides(this List<LineIdentified> lines, InterLineGuess guess, int maxCount = 8)
		{
			var sides = new LineIdentified[4];
			for (int side = 0; side < 4; side++)
			{
				sides[side] = lines.Where(l => l.ScreenLineIndex == side).OrderByDescending(l => l.CALRAREXGradient).Take(maxCount)
					.Where(l => l.GuessIsInterLine(guess)).OrderBy(l => l.DistanceToMiddle).FirstOrDefault();
			}
			return sides;
		}

		/// <summary>
		/// Corners where the sides (top, right, bottom, left) meet, in the order left-bottom,
		/// right-bottom, left-top, right-top; null unless all four sides exist and meet in a
		/// convex quadrilateral of at least a hundredth of the image.
		/// </summary>
		internal static Vector[] QuadCorners(this Line[] sides, Vector size)
		{
			if (sides.Any(s => s == null)) return null;
			var corners = new[]
			{
				sides[3].Intersect(sides[2], false), sides[1].Intersect(sides[2], false),
				sides[3].Intersect(sides[0], false), sides[1].Intersect(sides[0], false),
			};
			if (corners.Any(c => !c.HasValue)) return null;
			var quad = new Quadrilateral(corners[0].Value, corners[1].Value, corners[3].Value, corners[2].Value);
			if (!quad.IsConvex || quad.Area < size.x * size.y / 100) return null;
			return corners.Select(c => c.Value).ToArray();
		}
	}
}
