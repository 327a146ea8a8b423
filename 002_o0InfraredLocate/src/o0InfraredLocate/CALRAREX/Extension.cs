/*
 * Helpers around Unity types: conversions between the zaldarel Vector and Vector2, color naming,
 * brightness measures, per-pixel blending of two same-sized textures, and mapping between pixel
 * positions and positions inside a rectangle. It also includes an exposure routine that scales
 * pixels using a brightness histogram built from a sparse sample. The texture routines read pixels
 * with GetPixels, work on the arrays, and return a new Texture2D after SetPixels and Apply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using zaldarel.Geometry2D.Float;
using Strings;
using UnityEngine;
using Math = System.Math;
using Random = System.Random;

namespace o0InfraredLocate.CALRAREX
{
    public static class Extension
    {
        public static UnityEngine.Vector2 UnityVector(this zaldarel.Geometry2D.Float.Vector v)
        {
            return new UnityEngine.Vector2(v.x, v.y);
        }

        public static Vector o0Vector(this UnityEngine.Vector2 v)
        {
            return new Vector(v.x, v.y);
        }

        public static Color RGBMutiply(this Color c,float multiplier)
        {
            return new Color(c.r * multiplier, c.g * multiplier, c.b * multiplier, c.a);
        }

        public static Vector2 Size(this Texture tex) => new Vector2(tex.width, tex.height);

        #region ColorExt

        /// <summary>
        /// Keys are exact Color values, so only colors equal in every component to Unity's presets
        /// match. Building this dictionary calls StringTable, which triggers its static
        /// constructor.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Color, string> _unityColorDictionary =
            new System.Collections.Generic.Dictionary<Color, string>()
            {
                {Color.red, StringTable.Red()},
                {Color.green, StringTable.Green()},
                {Color.blue, StringTable.Blue()},
                {Color.black, StringTable.Black()},
                {Color.white, StringTable.White()},
                {Color.yellow, StringTable.Yellow()},
                {Color.cyan, StringTable.Cyan()},
                {Color.magenta, StringTable.Magenta()}
            };

        /// <summary> 获得颜色名字，未知颜色为十六进制数 </summary>
        public static string GetColorName(this Color c)
        {
            // Unmatched colors fall back to Color.ToString.
            if(_unityColorDictionary.TryGetValue(c, out var o))
                return o;
            return c.ToString();
        }

        public static string GetColorName(this Color? c)
        {
            if(!c.HasValue)
                return StringTable.NullColorName();
            return c.Value.GetColorName();
        }

        /// <summary>
        /// The weights sum to 1, so components in 0 to 1 give a result in 0 to 1.
        /// </summary>
        public static float Brightness(this Color c)
        {
            //颜色亮度来区分颜色区间
            return 0.59f * c.r + 0.30f * c.g + 0.11f * c.b;
        }

        public static float Lightness(this Color c)
        {
            return Mathf.Max(c.r, c.g, c.b);
        }

        /// <summary>只计算亮度部分</summary>
        public static int Brightness(this Color c, int colorBits)
        {
            // Components are scaled to 0..colorBits-1 and truncated. With colorBits 256 and
            // components in 0 to 1, the result stays within 0 to 255, which lets
            // calrarexAutoLightSimple use it directly as a histogram index.
            colorBits -= 1;
            var r = (int)(c.r * colorBits);
            var g = (int)(c.g * colorBits);
            var b = (int)(c.b * colorBits);
            return (int)(0.59f * r + 0.30f * g + 0.11f * b);
        }

        /// <summary> 算法：两图颜色相加 </summary>
        public static Texture2D Merge(this Texture2D a, Texture2D b)
        {
            if(a.width != b.width || a.height != b.height)
                throw new InvalidOperationException(StringTable.MergeSizeError());
            var p1 = a.GetPixels();
            var p2 = b.GetPixels();
            // Color addition adds all four channels, including alpha, without clamping.
            for(var index = 0; index < p1.Length; index++)
                p1[index] += p2[index];
            var tex = new Texture2D(a.width, a.height);
            tex.SetPixels(p1);
            tex.Apply();
            return tex;
        }

        /// <summary> 算法：通过前图的亮度将两张图叠加  </summary>
        public static Texture2D Overlay(this Texture2D a, Texture2D b)
        {
            if(a.width != b.width || a.height != b.height)
                throw new InvalidOperationException(StringTable.OverlaySizeError());
            var pixel1 = a.GetPixels();
            var pixel2 = b.GetPixels();
            for(var index = 0; index < pixel1.Length; index++)
            {
                // The multiplier rises linearly from 0 at lightness 0.2 to 1 at lightness 0.8,
                // then is scaled by alpha. For example, lightness 0.5 with alpha 1 gives 0.3 / 0.6
                // = 0.5: half of a's RGB (its alpha is kept) plus half of every channel of b.
                var mutiplier = Mathf.Clamp((pixel1[index].Lightness() - 0.2f) / 0.6f, 0, 1) * pixel1[index].a;
                pixel1[index] = pixel1[index].RGBMutiply(mutiplier) + pixel2[index] * (1 - mutiplier);
            }

            var tex = new Texture2D(a.width, a.height);
            tex.SetPixels(pixel1);
            tex.Apply();
            return tex;
        }

        /// <summary> 计算颜色3个分量的平方平均值 </summary>
        public static float LengthSquare(this Color c) => (c.r * c.r + c.g * c.g + c.b * c.b) / 3;

        /// <summary> 通过一个点在图像中的位置，得到该点相对于父物体中心的位置（父物体是真实光学平面的全屏物体） </summary>
        public static Vector2 pixelToLocalPosition_AnchorCenter(this UnityEngine.Vector2 pixel, UnityEngine.Vector2 size
              , UnityEngine.Rect dstRect)
        {
            // Returns the offset from the rectangle's center, scaled from image size to rectangle
            // size. The center pixel maps to (0, 0) and pixel (0, 0) maps to (-width/2,
            // -height/2).
            var xMultiplier = pixel.x / size.x - 0.5f;
            var yMultiplier = pixel.y / size.y - 0.5f;
            return new UnityEngine.Vector2(dstRect.width * xMultiplier
                , dstRect.height * yMultiplier);
        }

        public static Vector2 pixelToLocalPosition_AnchorCenter(this Vector pixel, Vector size, Rect dstRect)
        {
            var xMultiplier = pixel.x / size.x - 0.5f;
            var yMultiplier = pixel.y / size.y - 0.5f;
            return new Vector2(dstRect.width * xMultiplier
                , dstRect.height * yMultiplier);
        }

        public static Vector2 localPositionToPixel_AnchorCenter(this Vector2 localPosition, Vector2 size, Rect dstRect)
        {
            // Inverse of the center-anchored mapping: a local position of (0, 0) returns the image
            // center.
            var xMultiplier = localPosition.x / dstRect.width + 0.5f;
            var yMultiplier = localPosition.y / dstRect.height + 0.5f;
            return new Vector2(xMultiplier * size.x, yMultiplier * size.y);
        }

        public static Vector2 pixelToLocalPosition_AnchorCenter(this Vector2 pixel, Vector size, Rect dstRect)
        {
            var xMultiplier = pixel.x / size.x - 0.5f;
            var yMultiplier = pixel.y / size.y - 0.5f;
            return new Vector2(dstRect.width * xMultiplier
                , dstRect.height * yMultiplier);
        }

        public static Vector2 pixelToLocalPosition_AnchorLeftBottom(this Vector2 pixel, Vector size, Rect dstRect)
        {
            // Anchored at the bottom-left, so there is no 0.5 shift and pixel (0, 0) maps to (0,
            // 0).
            var xMultiplier = pixel.x / size.x;
            var yMultiplier = pixel.y / size.y;
            return new Vector2(dstRect.width * xMultiplier
                , dstRect.height * yMultiplier);
        }

        public static float DegreeToXAxis(this Vector2 v)
        {
            var degree = Math.Atan2(v.y, v.x) * 180 / Math.PI;
            degree = degree < 0 ? (360 + degree) : degree;
            return (float)degree;
        }

        public static Texture2D calrarexAutoLightSimple(this Color[] pixel, int width, int height)
        {
            var pixelsOutPix = new Color[pixel.Length];
            var brightness = new int[256];
            // Samples every 7th pixel in both directions using index y*width + x, so the array
            // must hold width*height pixels in row order.
            for(var x = 0; x < width / 7; x++)
            {
                for(var y = 0; y < height / 7; y++)
                {
                    var index = y * 7 * width + x * 7;
                    var brightnessLevel = pixel[index].Brightness(256);
                    brightness[brightnessLevel]++;
                }
            }

            // The number of brightest samples to skip is 0.1% of the sample count. For 1920×1080:
            // 2073600 / 49 = 42318 (integer division), times 0.001 gives 42.3, truncated to 42.
            var cutPixelNum = (int)(width * height / 49 * 0.001f);
            int topPixelBrightness;
            // Walks the histogram down from level 255 until the skip count is used up.
            // topPixelBrightness ends at the level where the brightest ~0.1% of samples begins.
            for(topPixelBrightness = 255; topPixelBrightness >= 0; topPixelBrightness--)
            {
                cutPixelNum -= brightness[topPixelBrightness];
                if(cutPixelNum <= 0) break;
            }

            // Scales so that this level maps to 0.85. For example, level 128 gives 0.85 / 0.5 =
            // 1.7. Level 0 makes the scale infinite, and the method returns null.
            var scaleSetting = 0.85f / (topPixelBrightness / 256f);
            if(float.IsInfinity(scaleSetting)) return null;
            // Each iteration writes only its own index, so the parallel writes do not overlap.
            Parallel.For(0, pixelsOutPix.Length, t => { pixelsOutPix[t] = pixel[t].RGBMutiply(scaleSetting); });
            var texScale = new Texture2D(width, height);
            texScale.SetPixels(pixelsOutPix);
            texScale.Apply();
            return texScale;
        }

        #endregion
    }
}
