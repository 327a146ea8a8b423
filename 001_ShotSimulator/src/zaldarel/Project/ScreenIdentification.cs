/*
 * Finds the screen's outline in the infrared camera image by showing a full black screen and then
 * white areas, and capturing camera frames of each. LocateScreen arms the frame counters and the
 * black screen. Update is then called once per camera frame: it counts down a settle delay, then
 * captures frames. When a capture finishes it runs CaptureEnd and NextScreen, which shows the next
 * white area or, after the last one, restores the view and calls Reset. Helpers turn the black and
 * white captures into brightness values, textures and detected line candidates, and
 * FindInterLinePair reduces the candidates to one opposite pair. The chosen quadrilateral is held
 * by Screen, which can also be set from the stored manual, semi-automatic or automatic results.
 */
using zaldarel;
using zaldarel.Geometry;
using zaldarel.Geometry2D;
using zaldarel.Geometry2D.Float;
using zaldarel.Geometry2D.Integer;
using o0InfraredLocate.CALRAREX;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Line = zaldarel.Geometry2D.Float.Line;

namespace zaldarel.Project
{
    using Color = UnityEngine.Color;
    public partial class ScreenIdentification
    {
        private const string TAG = "ScreenIdentification#";
        public QuadrilateralInCamera QuadManual;
        public QuadrilateralInCamera QuadAuto;
        public QuadrilateralInCamera QuadSemiAuto;
        public ScreenMap Screen;
        /// <summary>
        /// capture and delay count the frames left in the current phase. maxCapture and maxDelay
        /// hold the values reloaded for each white area.
        /// </summary>
        private int capture;
        private int delay;
        private int maxCapture;
        private int maxDelay;
        /// <summary>
        /// Truncates the float camera size to whole pixels; for example, 640.7 x 480.2 becomes 640
        /// x 480.
        /// </summary>
        public Geometry2D.Vector<int> o0Size => new((int)Size.x, (int)Size.y);
        public Vector Size => ScreenLocate.Main.CameraSize;
        /// <summary>
        /// Width fraction of the locate area currently shown; valid only while locateIndex points
        /// into locateArea.
        /// </summary>
        private float areaPercent => locateArea[locateIndex].size.x;
        private int locateIndex = -1;

        //----------------------------------------------------------------

        /// <summary>
        /// float值转换为颜色值debug用
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static Color FloatValueToColor(float i)
        {
            // Matches the float exactly against 1 to 5, so a value such as 1.5 or 0 falls through
            // to black.
            return i switch
            {
                1 => Color.yellow,
                2 => new Color(0, 1, 1, 1),
                3 => Color.green,
                4 => Color.white,
                5 => Color.red,
                _ => Color.black,
            };
        }

        public event Action OnLocateScreenEnter;

        public event Action OnLocateScreenEnd;

        public bool bStartLocateScreen { get; set; } = false;

        /// <summary>
        /// 选择已存储屏幕包围盒
        /// </summary>
        /// <param name="tag"></param>
        public bool SelectScreenAfterLocate(ScreenLocate.ScreenIdentificationTag tag)
        {
            // Unknown tags map to null. Those tags, and any tag whose quad was never set, return
            // false without touching Screen.
            var quad = tag switch
            {
                ScreenLocate.ScreenIdentificationTag.Manual => QuadManual,
                ScreenLocate.ScreenIdentificationTag.SemiAuto => QuadSemiAuto,
                ScreenLocate.ScreenIdentificationTag.Auto => QuadAuto,
                _ => null
            };
            if (quad == null)
            {
                return false;
            }
            Debug.Log($"<color=aqua>[ScreenIdentification] 选择已识别到的屏幕({Enum.GetName(typeof(ScreenLocate.ScreenIdentificationTag), tag)}), {quad}</color>");
            SetScreenQuad(quad);
            return true;
        }

        public void SetScreenQuad(QuadrilateralInCamera quad)
        {
            Screen.QuadInCamera = quad;
        }
        public ScreenIdentification(o0InfraredCameraHandler cameraHandler)
        {
            Screen = new ScreenMap(cameraHandler);
        }
        //===========================用于定位的区域============================
        private readonly List<Rect> locateArea = new()
        {
            new(0, 0, .5f, .5f),
            new(0.5f, 0, .5f, .5f),
            new(0, 0.5f, .5f, .5f),
            new(0.5f, .5f, .5f, .5f),
        };
        /// <summary>
        /// Stays -1 until NextScreen, in single-step mode, appends the full-screen rect to
        /// locateArea; Reset sets it back to -1.
        /// </summary>
        private int areaSelected = -1;

        /// <summary>
        /// Static, so the replacement made in NextScreen is shared by every instance and persists.
        /// Reset uses the length of this table's first row to trim locateArea.
        /// </summary>
        private static Rect[][] LocateAreaData = new[]
        {
            new [] { new Rect(0, 0, .3f, .3f), new Rect(0, 0, .4f, .4f), new Rect(0, 0, .5f, .5f) },
            new [] { new Rect(.7f, 0, .3f, .3f), new Rect(.6f, 0, .4f, .4f), new Rect(.5f, 0, .5f, .5f) },
            new [] { new Rect(0, .7f, .3f, .3f), new Rect(0, .6f, .4f, .4f), new Rect(0, .5f, .5f, .5f) },
            new [] { new Rect(.7f, .7f, .3f, .3f), new Rect(.6f, .6f, .4f, .4f), new Rect(.5f, .5f, .5f, .5f) }
        };

        /// <summary>
        /// With this set, locating uses one full-screen white pass after the black pass instead of
        /// stepping through the four quadrants.
        /// </summary>
        private static bool LocateSingleStep = true;


        //===========================屏幕定位============================

        private readonly List<float> sumTemp = new();//最终求和的结果
        private readonly List<QuadrilateralInCamera> quadTemp = new();//临时，定位过程被选择的四边形。
        public bool[] LastQuadSemiAutoState;

        public void LocateScreen(int Capture = 30, int Delay = 30)
        {
            // Demo shortcut. With test images loaded, the quad is fitted straight from the images
            // and all locate state is cleared, so no frames are captured. quadTemp[0] is read
            // after DebugImage, so the fit must produce at least one quad.
            if (ScreenLocate.Main.DebugScreenImages.Count != 0 && ScreenLocate.Main.DebugOnCALRAREXDemo)
            {
                ScreenLocate.Main.SetCameraSize(new(ScreenLocate.Main.DebugScreenImages[0].width, ScreenLocate.Main.DebugScreenImages[0].height));
                DebugImage(ScreenLocate.Main.DebugScreenImages);
                Screen.QuadInCamera = quadTemp[0];
                ScreenLocate.SetScreen(null);
                ScreenLocate.Main.ShowScreen(ScreenLocate.Main.ScreenQuad, Screen.QuadInCamera);
                delay = 0;
                capture = 0;
                this.ScreenWhiteTexture = null;
                this.ScreenBlackTexture = null;
                locateIndex = -1;
                areaSelected = -1;
                quadTemp.Clear();
                sumTemp.Clear();
                return;
            }
            this.delay = Math.Max(Delay, 5);//覆盖过渡时间
            this.capture = Math.Max(Capture, 5);//采集时间
            // Only the first phase is raised to at least 5 frames. maxDelay and maxCapture keep
            // the raw values, which NextScreen reloads for later phases. LocateScreen(3, 3)
            // therefore gives 5-frame first phases and 3-frame later ones.
            this.maxDelay = Delay;
            this.maxCapture = Capture;
            // The screen starts fully black. While locateIndex is -1, CaptureStay stores each
            // frame as the black reference.
            ScreenLocate.SetScreen(new(0f, 0f, 1f, 1f), Color.black);
            this.ScreenWhiteTexture = null;
            this.ScreenBlackTexture = null;
            OnLocateScreenEnter?.Invoke();
        }

        public bool isInitLocateScreen()
        {
            // True only while both counters are nonzero, that is, after LocateScreen or NextScreen
            // and before the delay has run out.
            return this.capture != 0 && this.delay != 0;
        }
        /// <summary>
        /// 测试模式下，startLocateScreen后直接使用测试图片，并直接计算矩形四边形
        /// </summary>
        /// <param name="images"></param>
        private void DebugImage(List<Texture2D> images)
        {
            // QuadrilateralFit is expected to fill quadTemp; the preview is drawn only when it
            // did.
            QuadrilateralFit(images);
            if (quadTemp.Count > 0)
                ScreenLocate.Main.ShowScreen(ScreenLocate.Main.outputRawImages[4].transform.GetChild(0) as RectTransform, quadTemp[0]);
        }

        public void NextScreen()
        {
            // Runs once per locate session. It replaces the area table with a single full-screen
            // rect and appends that rect after the four quadrants as index 4. It then sets
            // locateIndex to 3 so the increment below lands on the new rect.
            if (LocateSingleStep && areaSelected == -1)
            {
                LocateAreaData = new[]
                {
                    new [] { new Rect(0, 0, 1f, 1f) },
                };
                this.locateIndex = 3;
                this.areaSelected = 0;
                locateArea.AddRange(LocateAreaData[0]);
            }

            locateIndex++;
            // Order in single-step mode: the black pass runs at -1, the white pass at 4, and 5 is
            // past the end, so the session finishes through Reset.
            if (locateIndex < locateArea.Count)
            {
                ScreenLocate.SetScreen(locateArea[locateIndex], Color.white);//显示屏幕
                // Later phases reload the raw Delay and Capture values that were given to
                // LocateScreen.
                delay = maxDelay;
                capture = maxCapture;
            }
            else
            {
                ScreenLocate.SetScreen(null);
                ScreenLocate.Main.ShowScreen(ScreenLocate.Main.ScreenQuad, Screen.QuadInCamera);
                Reset();
            }
        }
        public void ClearQuadCache()
        {
            SetScreenQuad(null);
            QuadManual = null;
            QuadSemiAuto = null;
            QuadAuto = null;
        }

        public void Reset()
        {
            delay = 0;
            capture = 0;
            ScreenWhiteTexture = null;
            ScreenBlackTexture = null;
            locateIndex = -1;
            areaSelected = -1;
            // Only the entries appended by NextScreen are removed, so the four quadrants remain.
            // The count uses the current first-row length of LocateAreaData, which is 1 after the
            // single-step replacement.
            if (locateArea.Count > 4)
            {
                locateArea.RemoveRange(4, LocateAreaData[0].Length);
            }
            quadTemp.Clear();
            sumTemp.Clear();
        }

        private Geometry.Vector<float>[] ScreenBlackTexture;

        public void CaptureBlack(Texture2D cam)
        {
            // The buffer is allocated once per session at the recorded camera size, and Reset
            // nulls it so the next session reallocates. cam must hold at least Size.x * Size.y
            // pixels, because the loop reads that many from GetPixels.
            if (ScreenBlackTexture == null)
                ScreenBlackTexture = new Geometry.Vector<float>[(int)(Size.x * Size.y)];
            var pixel = cam.GetPixels();
            Parallel.For(0, (int)(Size.x * Size.y), index =>
            {
                var color = pixel[index];
                ScreenBlackTexture[index] = new(color.r, color.g, color.b);
            });
        }
        private Geometry.Vector<float>[] ScreenWhiteTexture;

        public void CaptureWhite(Texture2D cam)
        {
            if (ScreenWhiteTexture == null)
                ScreenWhiteTexture = new Geometry.Vector<float>[(int)(Size.x * Size.y)];
            var pixel = cam.GetPixels();
            Parallel.For(0, (int)(Size.x * Size.y), index =>
            {
                var color = pixel[index];
                ScreenWhiteTexture[index] = new(color.r, color.g, color.b);
            });
        }

        public void CaptureStay(Texture2D cam)
        {
            // -1 means the black phase started by LocateScreen is running; any other index means a
            // white area is shown.
            if (locateIndex == -1)
                CaptureBlack(cam);
            else
                CaptureWhite(cam);
        }
        public bool Update(Texture2D cam)
        {
            // Each call is one camera frame. With counters of 30 and 30, there are 30 delay
            // frames, and the last of these only records the camera size. Then come 30 capture
            // frames, and the 30th ends the capture and moves to the next screen.
            if (delay != 0)//覆盖阶段
            {
                delay--;
                if (delay == 0)
                {
                    ScreenLocate.Main.SetCameraSize(new(cam.width, cam.height));//记录采样的分辨率，这个数据用于定位计算用
                    Debug.Log("[ScreenIdentification] 采样纹理，记录采样分辨率: [" + Size.x + ", " + Size.y + "]");
                }
                return true;
            }
            if (capture != 0)
            {
                CaptureStay(cam);
                capture--;
                if (capture == 0)
                {
                    CaptureEnd();
                    NextScreen();
                }
                return true;
            }
            // False means no locate phase is running.
            return false;
        }
        private float GetBrightness()
        {
            // Needs both captures. Each pixel's white-minus-black difference is written to its own
            // slot in parallel, then summed in a plain loop, giving the mean brightness over all
            // pixels.
            Color[] differPixel = new Color[(int)(Size.x * Size.y)];
            Parallel.For(0, (int)(Size.x * Size.y), index =>
            {
                var differ = ScreenWhiteTexture[index] - ScreenBlackTexture[index];
                differPixel[index] = new(differ.x, differ.y, differ.z);
            });
            float avgBrightness = 0;
            foreach (var v in differPixel)
            {
                avgBrightness += v.Brightness();
            }
            avgBrightness /= differPixel.Length;
            return avgBrightness;
        }

        private Texture2D ToLocateTex(Color[] pixels)
        {
            // The texture is built at the truncated camera size, so pixels must have exactly
            // o0Size.x * o0Size.y entries for SetPixels. Apply uploads the pixels before
            // AutoLight.
            Texture2D tex = new(o0Size.x, o0Size.y);
            tex.SetPixels(pixels);
            tex.Apply();
            return tex.AutoLight();
        }
        private int CALRAREXIdentifyQuadLSD(ref List<LineIdentified> allLines, int batch, (Matrix amp, Matrix angle) edgeGradient, float minLength, Vector LineCaptureSize)
        {
            // Lines come from the gradient amplitude and angle matrices. Each found line is
            // wrapped with its batch number, so lines from different passes can be told apart in
            // allLines.
            List<(Line line, float confidence, float likehook)> IdentifyLines = edgeGradient.amp.IdentifyLineLSD(edgeGradient.angle, minLength
                    , 25, LineCaptureSize);

            // Returns 0 and leaves allLines unchanged when nothing is found.
            if (IdentifyLines == null || IdentifyLines.Count == 0) return 0;

            allLines.AddRange(IdentifyLines.Select(i => new LineIdentified(batch, i)));
            return IdentifyLines.Count;
        }

        private void UpdateResultlines(LineIdentified[] result, (LineIdentified a, LineIdentified b) inter)
        {
            // Each line goes into the slot for its screen side; a null entry leaves that side's
            // earlier value in place.
            if (inter.a != null)
                result[inter.a.ScreenLineIndex] = inter.a;
            if (inter.b != null)
                result[inter.b.ScreenLineIndex] = inter.b;
        }
        /// <summary>
        /// Sorts candidates by CALRAREX gradient sum, looks at about the first maxCountToSelect + 1 of
        /// them, keeps per screen side the one nearest the middle, then returns one opposite pair.
        /// </summary>
        private (LineIdentified LineA, LineIdentified LineB) FindInterLinePair(InterLineGuess lineGuess, List<LineIdentified> interSelectable, int maxCountToSelect = 8)
        {
            // The sort below reorders the caller's list in place, highest CALRAREXGradient first.
            Debug.Log($"[ScreenIdentification] selectable inter line count: " + interSelectable.Count);
            //线段更具zim梯度总和几个排序，选择最优先的几个备选，四边分别选取一个
            interSelectable.Sort((a, b) => b.CALRAREXGradient.CompareTo(a.CALRAREXGradient));
            //最终有效的结果
            int count = 0;
            // Slots 0 to 3 are indexed by ScreenLineIndex. Slots 0 and 2, and slots 1 and 3, form
            // the opposite pairs returned below.
            LineIdentified[] result = new LineIdentified[4];
            foreach (var i in interSelectable)
            {
                //若线段是直线，先选距离中心近的，再看梯度大的
                if (i.GuessIsInterLine(lineGuess))
                {
                    if (ScreenLocate.Main.DebugOnCALRAREXDemo)
                        Debug.Log($"[ScreenIdentification] {interSelectable.IndexOf(i)}, guess is line: (index)" + i.ScreenLineIndex);
                    // Within a side, the candidate closer to the middle wins regardless of its
                    // gradient rank.
                    if (result[i.ScreenLineIndex] == null || result[i.ScreenLineIndex].DistanceToMiddle > i.DistanceToMiddle)
                        result[i.ScreenLineIndex] = i;
                }
                // The post-increment check runs after the candidate is handled, so with the
                // default of 8 up to nine candidates are examined.
                if (count++ >= maxCountToSelect) break;
            }

            List<LineIdentified> tempLines = new();
            foreach (var i in result)
            {
                if (i != null) tempLines.Add(i);
            }
            if (tempLines.Count == 4)//若都识别出来，则要看哪组符合屏幕定位
            {
                // With all four sides found, the pair with the larger gradient sum wins, and a tie
                // goes to sides 1 and 3. For example, 5+4 against 6+2 picks sides 0 and 2.
                if (result[0].CALRAREXGradient + result[2].CALRAREXGradient > result[1].CALRAREXGradient + result[3].CALRAREXGradient)
                {
                    return (result[0] , result[2]);
                }
                else
                {
                    return (result[1], result[3]);
                }
            }
            else
            {
                //若有一组完整，则返回这组
                if (result[0] != null && result[2] != null)
                {
                    return (result[0], result[2]);
                }
                if (result[1] != null && result[3] != null)
                {
                    return (result[1], result[3]);
                }
                // Two lines reach this point only when they lie on adjacent sides. Three lines
                // always leave one complete pair, which is returned above.
                if (tempLines.Count == 2)
                {
                    return tempLines[0].CALRAREXGradient > tempLines[1].CALRAREXGradient ? (tempLines[0], null) : (tempLines[1], null);
                }
                if (tempLines.Count == 1)
                {
                    return (tempLines[0], null);
                }
            }
            // Empty input, or no candidate that passes GuessIsInterLine, gives (null, null).
            return (null, null);
        }


        /// <summary>
        /// 保存图片到本地
        /// </summary>
        private void SaveImages(string FileDirectory, string log, Texture2D ScreenLocateTex
            , Texture2D allLinesTex, Texture2D ChoosableLineTex, Texture2D ScreenQuadTex)
        {
            //创建目录
            if (!Directory.Exists(FileDirectory))
            {
                Directory.CreateDirectory(FileDirectory);
            }
            // File names are built by plain concatenation, so FileDirectory needs a trailing
            // separator. Saves within the same second reuse the timestamp and overwrite one
            // another.
            string fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            //原图
            var rawImage = ScreenLocate.Main.OutputTextures[7]?.EncodeToPNG();
            // Each image is skipped when its source texture is null. The flags appended to the log
            // record which images were written.
            if (rawImage != null)
                File.WriteAllBytes($"{FileDirectory}{fileName}A屏幕原图.png", rawImage);
            //黑白色差
            byte[] diffImage = ScreenLocateTex?.EncodeToPNG();
            if (diffImage != null)
                File.WriteAllBytes($"{FileDirectory}{fileName}B黑白色差.png", diffImage);
            //所有线段
            byte[] allLines = allLinesTex?.EncodeToPNG();
            if (allLines != null)
                File.WriteAllBytes($"{FileDirectory}{fileName}C全部识别线段_半自动.png", allLines);
            //备选线段
            byte[] choos = ChoosableLineTex?.EncodeToPNG();
            if (choos != null)
                File.WriteAllBytes($"{FileDirectory}{fileName}D备选线段_半自动.png", choos);
            //识别结果截图
            byte[] quadRes = ScreenQuadTex?.EncodeToPNG();
            if (quadRes != null)
                File.WriteAllBytes($"{FileDirectory}{fileName}E识别结果.png", quadRes);

            Debug.Log($"<color=aqua>({fileName}) 屏幕识别图片保存至：程序根目录/{FileDirectory}</color>");
            log +=
                $"\r\n屏幕原图保存{rawImage != null}, " +
                $"\r\n黑白色差保存{diffImage != null}, " +
                $"\r\n全部识别线段（半自动）保存{allLines != null}, " +
                $"\r\n备选线段（半自动）保存{choos != null}, " +
                $"\r\n识别结果保存{quadRes != null}";
            File.WriteAllText($"{FileDirectory}{fileName}屏幕自动定位_日志.log", log);
        }
    }

    internal class o0Extension
    {
    }
}
