using System;
using System.Linq;
using zaldarel.Geometry2D.Float;

namespace zaldarel.Project {
  public partial class InterLineGuess {
    /// <summary>
    /// Parts a line is cut into for the guess.
    /// </summary>
    private const int SubLineCount = 4;

    /// <summary>
    /// Scores how much a line looks like the edge of the lit screen. Each located image is read
    /// GradientLength pixels to both sides of the line: along the screen edge one side is bright
    /// and the other dark. The line is cut into SubLineCount parts; a part counts when its mean
    /// difference across the line is over 0.1 and over half the root mean square of its bright
    /// side. The score is twice the share of parts that count, so it is over 1 only when most of
    /// the line is such a step: 3 of 4 parts give 1.5, 2 of 4 give 1. Lines shorter than
    /// MinLineLength score 0.
    /// </summary>
    public float Guess(LineIdentified line) {
      var a = line.Line.A;
      var d = line.Line.B - a;
      float length = d.Length;
      if (length < MinLineLength)
        return 0;
      var along = d / length;
      var across = new Vector(-along.y, along.x) * GradientLength;
      var parts = new SubLineData[SubLineCount];
      foreach (var mat in ScreenLocateMatList) {
        for (float t = 0; t < length; t++) {
          var p = a + along * t;
          var side1 = Sample(mat, p + across);
          var side2 = Sample(mat, p - across);
          if (!side1.HasValue || !side2.HasValue)
            continue;
          float data = Math.Max(side1.Value, side2.Value);
          float diff = Math.Abs(side1.Value - side2.Value);
          int i = Math.Min((int)(t / length * SubLineCount), SubLineCount - 1);
          if (parts[i] == null)
            parts[i] = new SubLineData(data, diff);
          else
            parts[i].Add(data, diff);
        }
      }
      int counted = parts.Count(part => {
        if (part == null)
          return false;
        float meanDiff = part.DiffList.Average();
        return meanDiff > 0.1f && meanDiff > 0.5f * MathF.Sqrt(part.GetDataExtent());
      });
      return 2f * counted / SubLineCount;
    }

    /// <summary>
    /// The pixel under p, or null outside the image.
    /// </summary>
    private static float? Sample(Matrix mat, Vector p) {
      int x = (int)Math.Floor(p.x), y = (int)Math.Floor(p.y);
      if (x < 0 || y < 0 || x >= mat.Size.x || y >= mat.Size.y)
        return null;
      return mat[x, y];
    }
  }
}
