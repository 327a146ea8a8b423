using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using o0InfraredLocate.CALRAREX;
using UnityEngine;
using zaldarel.Geometry2D.Float;
using Line = zaldarel.Geometry2D.Float.Line;

namespace zaldarel.Project
{
    using Color = UnityEngine.Color;

    public partial class ScreenIdentification
    {
        /// <summary>
        /// Mean white-minus-black brightness below which the camera is taken not to see the
        /// screen change, and nothing is fitted.
        /// </summary>
        private const float MinScreenBrightness = 0.01f;
        /// <summary>Kernel size of the gradient used to find the screen's edges.</summary>
        private const int EdgeKernelSize = 7;
        /// <summary>Folder, under the program's working folder, that SaveImages writes to when
        /// ScreenLocate's save toggle is on.</summary>
        private const string SaveImagesFolder = "ScreenLocateImages/";

        /// <summary>
        /// Runs when the capture frames of a phase are in. After the black phase a pass starts, so
        /// the automatic quads of an earlier pass are dropped. After a white phase the
        /// white-minus-black image is fitted; after the last one the best quad (automatic, else
        /// semi-automatic, else the manual one) becomes the screen and the pass is reported ended.
        /// </summary>
        private void CaptureEnd()
        {
            if (locateIndex == -1)
            {
                QuadAuto = null;
                QuadSemiAuto = null;
                LastQuadSemiAutoState = null;
                return;
            }
            float brightness = GetBrightness();
            sumTemp.Add(brightness);
            Debug.Log($"[ScreenIdentification] 区域{locateIndex}黑白亮度差: {brightness}");
            if (brightness >= MinScreenBrightness)
            {
                var pixels = new Color[(int)(Size.x * Size.y)];
                Parallel.For(0, pixels.Length, index =>
                {
                    var differ = ScreenWhiteTexture[index] - ScreenBlackTexture[index];
                    pixels[index] = new Color(differ.x, differ.y, differ.z);
                });
                QuadrilateralFit(new List<Texture2D> { ToLocateTex(pixels) });
            }
            if (locateIndex == locateArea.Count - 1)
            {
                var quad = QuadAuto ?? QuadSemiAuto ?? QuadManual;
                if (quad != null)
                    SetScreenQuad(quad);
                OnLocateScreenEnd?.Invoke();
            }
        }

        /// <summary>
        /// Fits the screen quad in images of the lit screen (white minus black). QuadAuto takes
        /// the four inner screen lines found; QuadSemiAuto is the manual quad (else the automatic
        /// one) with the sides of the best opposite pair of inner lines put in, which
        /// LastQuadSemiAutoState marks (top, right, bottom, left). The quad of each image goes to
        /// quadTemp; the image, the choosable lines, the edges and the image with the quad drawn go
        /// to the debug outputs 0 to 3, that image again and the lines found to 4 and 5.
        /// </summary>
        private void QuadrilateralFit(List<Texture2D> images)
        {
            foreach (var image in images)
            {
                var size = new Vector(image.width, image.height);
                var mat = image.Too0Mat();
                var edgeGradient = mat.calrarexIdentifyEdgeGradientAny(EdgeKernelSize);
                float minLength = Math.Min(size.x, size.y) * Extension.ScreenMinLineRate;
                var allLines = new List<LineIdentified>();
                CALRAREXIdentifyQuadLSD(ref allLines, 0, edgeGradient, minLength, new Vector(0, Extension.ScreenLineBand));
                float offset = (EdgeKernelSize - 1) / 2f;
                allLines.ToImage(new Vector(offset, offset), size);
                var lineGuess = new InterLineGuess(new List<Matrix> { mat }, Extension.ScreenLineBand, minLength);

                var autoSides = allLines.ScreenSides(lineGuess).Select(l => l?.Line).ToArray();
                QuadAuto = ToQuad(autoSides, size);

                var baseQuad = QuadManual ?? QuadAuto;
                if (baseQuad != null)
                {
                    var c = baseQuad.Quad;
                    var scale = new Vector(size.x / baseQuad.CameraSize.x, size.y / baseQuad.CameraSize.y);
                    Vector P(Vector v) => new Vector(v.x * scale.x, v.y * scale.y);
                    var sides = new[] { new Line(P(c.C), P(c.D)), new Line(P(c.B), P(c.D)), new Line(P(c.A), P(c.B)), new Line(P(c.A), P(c.C)) };
                    LastQuadSemiAutoState = new bool[4];
                    var (lineA, lineB) = FindInterLinePair(lineGuess, allLines);
                    foreach (var l in new[] { lineA, lineB }.Where(l => l != null))
                    {
                        sides[l.ScreenLineIndex] = l.Line;
                        LastQuadSemiAutoState[l.ScreenLineIndex] = true;
                    }
                    QuadSemiAuto = ToQuad(sides, size);
                }
                var quad = QuadAuto ?? QuadSemiAuto;
                if (quad != null)
                    quadTemp.Add(quad);

                var allLinesMat = new Matrix(mat.Size, 0);
                foreach (var l in allLines)
                    allLinesMat.DrawLine(l.DrawLine, (x, y) => 1, new Vector(0, 2));
                var choosableMat = new Matrix(mat.Size, 0);
                foreach (var l in allLines.Where(l => l.GuessIsInterLine(lineGuess)))
                    choosableMat.DrawLine(l.DrawLine, (x, y) => 1, new Vector(0, 2));
                var quadMat = new Matrix(mat);
                if (quad != null)
                {
                    var q = quad.Quad;
                    foreach (var side in new[] { new Line(q.A, q.B), new Line(q.B, q.D), new Line(q.D, q.C), new Line(q.C, q.A) })
                        quadMat.DrawLine(side, (x, y) => 0.5f, new Vector(0, 4));
                }
                var allLinesTex = allLinesMat.ToTex();
                var quadTex = quadMat.ToTex();
                // The debug panel's images A to D: the lit screen, the lines the semi-automatic quad can take, the
                // edges, and the result.
                ScreenLocate.DebugTexture(0, image);
                ScreenLocate.DebugTexture(1, choosableMat.ToTex());
                ScreenLocate.DebugTexture(2, edgeGradient.gradient.ToTex());
                ScreenLocate.DebugTexture(3, quadMat.ToTex());
                ScreenLocate.DebugTexture(4, quadTex);
                ScreenLocate.DebugTexture(5, allLinesTex);
                if (ScreenLocate.Main.SaveToggle != null && ScreenLocate.Main.SaveToggle.isOn)
                {
                    string log = $"QuadAuto: {QuadAuto}\r\nQuadSemiAuto: {QuadSemiAuto}\r\nQuadManual: {QuadManual}\r\nlines: {allLines.Count}";
                    SaveImages(SaveImagesFolder, log, image, allLinesTex, choosableMat.ToTex(), quadTex);
                }
            }
        }

        /// <summary>
        /// The quad whose sides (top, right, bottom, left) are given, in an image of the given
        /// size; null unless they meet in a fitting quadrilateral.
        /// </summary>
        private static QuadrilateralInCamera ToQuad(Line[] sides, Vector size)
        {
            var corners = sides.QuadCorners(size);
            return corners == null ? null : new QuadrilateralInCamera(corners[0], corners[1], corners[2], corners[3], size);
        }
    }
}
