/*
 * Holds the settings used to decide whether an identified line is an inner screen line, along with
 * a per-line statistics helper. GuessIsLine turns the score from Guess into a yes or no by
 * comparing it with a static threshold shared by all instances.
 */
using System.Collections.Generic;
using zaldarel.Geometry2D.Float;

namespace zaldarel.Project {
  public partial class InterLineGuess {
    public static float isLineThreshold = 1;
    public List<Matrix> ScreenLocateMatList;
    public float GradientLength;
    public float MinLineLength;
    public InterLineGuess(List<Matrix> screenLocateMatList, float gradientLength, float minLineLength) {
      this.ScreenLocateMatList = screenLocateMatList;
      this.GradientLength = gradientLength;
      this.MinLineLength = minLineLength;
    }
    #region 数据部分 By Server
    #region 利用四参数筛选内线（正在解决-数据部分）
    /// <summary>
    /// The comparison is strictly greater than, so a score exactly equal to isLineThreshold (1 by
    /// default) counts as not a line. The threshold is static, so changing it affects every
    /// instance.
    /// </summary>
    public bool GuessIsLine(LineIdentified line) {
      return Guess(line) > isLineThreshold;
    }
    #endregion
    #endregion
    /// <summary>
    /// Keeps data and diff values in two parallel lists of equal length. The constructor seeds each
    /// list with one entry, so neither is ever empty.
    /// </summary>
    private class SubLineData {
      public List<float> DataList;
      public List<float> DiffList;
      private float diffExtent = -1;
      private float dataExtent = -1;

      public SubLineData(float data, float diff) {
        DataList = new List<float>() { data };
        DiffList = new List<float>() { diff };
      }

      public void Add(float data, float diff) {
        DataList.Add(data);
        DiffList.Add(diff);
      }


      /// <summary>
      /// Mean of the squared data values, computed once and then stored, with -1 meaning not yet
      /// computed. For data 1 and 3 it gives (1 + 9) / 2 = 5.
      /// </summary>
      public float GetDataExtent() {
        if (dataExtent == -1) {
          float sum = 0;
          foreach (var item in DataList) {
            sum += item * item;
          }
          return dataExtent = sum / DataList.Count;
        }
        return dataExtent;
      }
    }
  }
}
