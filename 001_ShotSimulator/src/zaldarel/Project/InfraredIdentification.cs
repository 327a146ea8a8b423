/*
 * Measures how much brighter each camera pixel gets when the display shows white than when it
 * shows black, then runs line detection on an image built from that data to find the screen
 * outline. LocateScreen arms four frame countdowns and turns the screen white. Each later Update
 * call uses up one step: it first skips frames, then sums white frames, then skips frames after
 * the switch to black, then subtracts black frames. ScreenLocateTexture is the accumulator shared
 * across these calls. When no countdown remains, Update only shows brightness-adjusted channel
 * previews of the live frame.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using zaldarel;
using zaldarel.Geometry;
using UnityEngine;
using Debug = UnityEngine.Debug;
using o0.ImageUtility;
using zaldarel.Geometry2D;
using System.Value.Utils;
using o0.Algorithm;
using System.Threading.Tasks;
using System.Diagnostics;
using Float = zaldarel.Geometry2D.Float;

namespace zaldarel.Project {
  using Color = UnityEngine.Color;
  public partial class InfraredIdentification {
    /// <summary>
    /// Must equal the camera frame's width and height, because the accumulator and every pixel loop
    /// index Size.x * Size.y slots in the order GetPixels returns them.
    /// </summary>
    public zaldarel.Geometry2D.Vector<int> Size;
    public InfraredIdentification(zaldarel.Geometry2D.Vector<int> Size) {
      this.Size = Size;
    }

    #region Detect Screen Loc
    /// <summary>
    /// Frame countdowns used in a fixed order: DelayWhite, CaptureWhite, DelayBlack, CaptureBlack.
    /// When all of them are zero, no locate run is in progress.
    /// </summary>
    int DelayWhite = 0;
    int CaptureWhite = 0;

    int DelayBlack = 0;
    int CaptureBlack = 0;

    private zaldarel.Geometry.Vector<float>[] ScreenLocateTexture = null;
    int ScreenCaptureCount = 0;
    private zaldarel.Geometry.Vector<float> LastMin = zaldarel.Geometry.Vector<float>.Zero;
    private zaldarel.Geometry.Vector<float> LastMax = zaldarel.Geometry.Vector<float>.One;
    /// <summary>
    /// With the default arguments, one run takes 30 skipped and 30 summed white frames, then 30
    /// skipped and 30 subtracted black frames, so 120 frames of the right size in all.
    /// </summary>
    public void LocateScreen(int Capture = 30, int Delay = 30) {
      DelayWhite = Delay;
      CaptureWhite = Capture;

      DelayBlack = Delay;
      CaptureBlack = Capture;

      ScreenCaptureCount = Capture;

      o0WebCamera.SetScreen(Color.white);
    }

    public void Update(WebCamTexture texture) {
      // Frames of any other size are dropped before a countdown changes, so they neither count
      // toward the delays nor break the per-pixel indexing.
      if (texture.width != Size.x || texture.height != Size.y) {
        return;
      }

      #region 有效值判断
      if (DelayWhite != 0) {
        DelayWhite--;
        return;
      } else if (CaptureWhite != 0) {
        CaptureWhite--;
        // Allocated on the first white frame. Each slot then holds the running sum of that pixel's
        // RGB.
        if (ScreenLocateTexture == null) {
          ScreenLocateTexture = new zaldarel.Geometry.Vector<float>[Size.x * Size.y];
        }
        Color[] pixel = texture.GetPixels();
        // Each iteration writes only its own slot i, so the per-pixel work can run in parallel.
        Parallel.For(0, Size.x * Size.y, i => {
          // A zero slot means this is the first white frame for that pixel, so it is set rather
          // than added to.
          if (ScreenLocateTexture[i] == default) {
            ScreenLocateTexture[i] = (pixel[i]).V3();
          } else {
            ScreenLocateTexture[i] += (pixel[i]).V3();
          }
        });
        // The screen turns black only after the last white frame, and the DelayBlack frames that
        // follow are skipped while the change takes effect.
        if (CaptureWhite == 0) {
          o0WebCamera.SetScreen(Color.black);
        }
        return;
      } else if (DelayBlack != 0) {
        DelayBlack--;
        return;
      } else if (CaptureBlack != 0) {
        {
          CaptureBlack--;
          Color[] pixel = texture.GetPixels();
          Parallel.For(0, Size.x * Size.y, i => {
            // Subtracting as many black frames as white ones leaves a summed white-minus-black
            // difference. For example, a pixel reading 0.8 on white and 0.1 on black over 30
            // frames each ends near 21.
            ScreenLocateTexture[i] -= (pixel[i]).V3();
          });
          if (CaptureBlack == 0) {
            o0WebCamera.SetScreen(null);

            Color[] newPixel = new Color[Size.x * Size.y];
            Parallel.For(0, Size.x * Size.y, i => {
              var v = ScreenLocateTexture[i];
              newPixel[i] = new Color(v.x, v.y, v.z);
            });



            #region 坐标定位过程
            string fileName = "屏幕定位数据20230505_145229.bin";
            ScreenLocateTexture = IO.FileReadByte<zaldarel.Geometry.Vector<float>[]>("TestData/" + fileName);
            Debug.Log("Read " + fileName);

            // newPixel is rebuilt from the vectors just read, so the image below shows the file
            // contents rather than the live capture.
            Parallel.For(0, Size.x * Size.y, i => {
              var v = ScreenLocateTexture[i];
              newPixel[i] = new Color(v.x, v.y, v.z);
            });


            // 使用Texture2D类保存图像
            Texture2D imageTexture = new Texture2D(Size.x, Size.y);
            imageTexture.SetPixels(newPixel);
            imageTexture.Apply();

            // The brightness-adjusted image feeds both the debug preview and, through its red
            // channel, the line detection below.
            var heightImg = imageTexture.AutoLight();
            o0WebCamera.DebugTexture(2, heightImg);

            var redImage = heightImg.ToRGB(ColorChannel.Red);
            var greenImage = heightImg.ToRGB(ColorChannel.Green);
            var blueImage = heightImg.ToRGB(ColorChannel.Blue);

            o0WebCamera.DebugTexture(3, redImage);




            #region LSD线性检测
            {
              // 开始一个新的 Stopwatch
              Stopwatch stopwatch = new Stopwatch();
              stopwatch.Start();
              // Seeded with 0, so the logged difference of the last two entries equals the total
              // milliseconds since Start.
              List<double> times = new List<double>() { 0};

              Matrix fl = heightImg.Too0Mat(ColorChannel.Red);
              // Returns a pair of matrices. The first is shown as the gradient preview, and both
              // are passed to the quad line detector.
              var result = fl.calrarexIdentifyEdgeGradientAny(15);

              Matrix gm = result.Item1;
              Matrix GM = result.Item2;


              o0WebCamera.DebugTexture(4, gm.ToTex(ColorChannel.Red));

              // 输出线性检测结果
              var lines = fl.CALRAREXIdentifyQuadLSD(
                gm, GM,
                out _,
                out var finishLines,
                out var linesData
              );

              Matrix result1 = new Matrix(gm.Size, 0);
              // Null entries are skipped, and each remaining line is drawn with value 1 on a blank
              // matrix the size of the gradient image.
              foreach (Float.Line line in lines) {
                if (line != null) {
                  result1.DrawLine(line, (x, y) => {
                    return 1;
                  }, new Float.Vector { x = 0f, y = 10f });
                }
              }
              o0WebCamera.DebugTexture(5, result1.ToTex(ColorChannel.Red));




              Matrix result2 = new Matrix(gm.Size, 0);

              for (int i = 0; i < finishLines.Count; i++) {
                var line = finishLines[i];
                // The first four finishLines are drawn with a different vector argument (y 10)
                // than the rest (y 2), which sets them apart in preview 2.
                if (i < 4) {
                  result2.DrawLine(line, (x, y) => {
                    return 1;
                  }, new Float.Vector { x = 0f, y = 10f });
                } else {
                  result2.DrawLine(line, (x, y) => {
                    return 1;
                  }, new Float.Vector { x = 0f, y = 2f });
                }
              }
              o0WebCamera.DebugTexture(2, result2.ToTex(ColorChannel.Red));
              times.Add(stopwatch.ElapsedMilliseconds);
              Debug.Log("time: " + (times[times.Count - 1] - times[times.Count - 2]));
            }
            #endregion
            #endregion


          }
          // Returning here keeps every black capture frame, including the last, out of the live
          // preview code below.
          return;
        }
      }
      #endregion

      // Reached only when no locate run is pending: shows the brightness-adjusted frame and each
      // of its three channels.
      var light = texture.AutoLight();
      o0WebCamera.DebugTexture(1, light);

      var red = light.ToRGB(ColorChannel.Red);
      var green = light.ToRGB(ColorChannel.Green);
      var blue = light.ToRGB(ColorChannel.Blue);

      o0WebCamera.DebugTexture(3, red);
      o0WebCamera.DebugTexture(4, green);
      o0WebCamera.DebugTexture(5, blue);
    }

    public Texture2D AutoLight2(Texture2D texture, bool Smooth = false) {
      // Both overloads pass the frame's pixel array on, so still textures and webcam frames go
      // through the same processing.
      return AutoLight2(texture.GetPixels(), Smooth);
    }
    public Texture2D AutoLight2(WebCamTexture texture, bool Smooth = false) {
      return AutoLight2(texture.GetPixels(), Smooth);
    }
    #endregion
  }
}
