using System.Threading.Tasks;
using UnityEngine;

namespace zaldarel.Project {
  using Color = UnityEngine.Color;

  public partial class InfraredIdentification {
    /// <summary>
    /// Contrast stretch of a frame of Size (see Extension.AutoLight); with Smooth each pixel is
    /// first averaged with its 3x3 neighbours that lie inside the frame.
    /// </summary>
    public Texture2D AutoLight2(Color[] pixels, bool Smooth = false) {
      if (Smooth) {
        var source = pixels;
        pixels = new Color[source.Length];
        Parallel.For(0, source.Length, i => {
          int x = i % Size.x, y = i / Size.x, count = 0;
          var sum = new Color(0, 0, 0, 0);
          for (int dy = -1; dy <= 1; dy++) {
            for (int dx = -1; dx <= 1; dx++) {
              if (x + dx < 0 || y + dy < 0 || x + dx >= Size.x || y + dy >= Size.y)
                continue;
              sum += source[x + dx + (y + dy) * Size.x];
              count++;
            }
          }
          pixels[i] = sum / count;
        });
      }
      return pixels.AutoLight(Size);
    }
  }
}
