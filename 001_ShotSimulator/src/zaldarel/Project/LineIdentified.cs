/*
 * Carries one detected line with its batch number, gradient values and an optional line to draw,
 * plus an inner-line verdict computed on demand and then kept.
 */
using zaldarel.Geometry2D.Float;

namespace zaldarel.Project {
  public class LineIdentified {
    public int Batch;
    public Line Line;
    public float Gradient;
    public float GradientDegree;
    public float CALRAREXGradient;
    public float DistanceToMiddle;
    public Line DrawLine;
    // [Calrarex] 线条命名
    // 水平内外线。下标0为内线，下标1、2为外线
    // 垂直内外线。下标0为内线，下标1、2为外线
    // 0、3、1、2         4
    public int ScreenLineIndex;
    /// <summary>
    /// Null until GuessIsInterLine first runs, then holds the verdict for the life of the object.
    /// </summary>
    private bool? _isInterLine = null;
    //     0           
    //  3     1     
    //
    //     2            4
    public LineIdentified(int batch, Line line, float gradient, float gradientDegree, bool drawAll = false) {
      Batch = batch;
      Line = line;
      Gradient = gradient;
      GradientDegree = gradientDegree;

      // Without drawAll, DrawLine stays null, so callers drawing it must expect null.
      if (drawAll) {
        DrawLine = line;// 暂时全部直接画线
      }
    }

    /// <summary>
    /// Same as the first constructor, but takes the line, gradient and gradient degree as one
    /// tuple.
    /// </summary>
    public LineIdentified(int batch, (Line line, float grad, float gradDegree) lineParams, bool drawAll = false) {
      Batch = batch;
      Line = lineParams.line;
      Gradient = lineParams.grad;
      GradientDegree = lineParams.gradDegree;

      if (drawAll) {
        DrawLine = lineParams.line;
      }
    }

    /// <summary>
    /// 判断是不是内线
    /// 这个判断可以不需要连续性批次检查，只需要单线四个参数的检测即可
    /// </summary>
    /// <param name="guess"></param>
    /// <returns></returns>
    public bool GuessIsInterLine(InterLineGuess guess) {
      // The verdict is computed on the first call and reused afterwards, so later calls ignore
      // whichever InterLineGuess they pass.
      if (!_isInterLine.HasValue)
        _isInterLine = guess.GuessIsLine(this);

      return _isInterLine.Value;
    }
  }
}
