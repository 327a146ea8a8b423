/*
 * Brightness helpers for camera frames and textures. Each reads the pixels, measures brightness or
 * the red channel, rescales the values and writes them into a new Texture2D. Also converts between
 * zaldarel.Color and Unity's Color.
 */
using UnityEngine;
using System.Linq;
using System.Threading.Tasks;

namespace CALRAREX.Unity
{
	// Infrared 的扩展
	public static class Extension
	{
		/// <summary>
		/// Both conversions copy the four channels one to one.
		/// </summary>
		public static UnityEngine.Color UnityColor(this zaldarel.Color c) => new UnityEngine.Color(c.r, c.g, c.b, c.a);
		public static zaldarel.Color o0Color(this UnityEngine.Color c) => new zaldarel.Color(c.r, c.g, c.b, c.a);

		// 获得图片的亮度与纯度信息，然后亮度变为最大值的 1.3 倍，亮度如果不足以到达 0.5 则放大至 0.5 为止
		public static Texture2D calrarexAutoLightSimple(this WebCamTexture texture)
			=> o0InfraredLocate.CALRAREX.Extension.calrarexAutoLightSimple(texture.GetPixels(), texture.width, texture.height);

		// 获得图片的亮度与纯度信息，然后亮度变为最大值的 1.3 倍，亮度如果不足以到达 0.5 则放大至 0.5 为止
		public static Texture2D calrarexAutoLightSimple(this Texture2D texture)
			=> o0InfraredLocate.CALRAREX.Extension.calrarexAutoLightSimple(texture.GetPixels(), texture.width, texture.height);

		// 获得宽度与高度的向量
		public static Vector2 Size(this Texture2D texture) => new Vector2(texture.width, texture.height);

		// 详见 calrarexAutoLight
		public static Texture2D calrarexAutoLightSpot(this WebCamTexture texture)
		{
			var pixel = texture.GetPixels();
			var brightness = new float[pixel.Length];
			Parallel.For(0, pixel.Length, i => brightness[i] = o0InfraredLocate.CALRAREX.Extension.Brightness(pixel[i]));
			float b = brightness.Max();
			// 最大亮度达到 0.5 时归一化到 1，否则放大 1.3 倍
			float scale = b >= 0.5f ? 1f / b : 1.3f;
			// E.g. a peak of 0.8 gives scale 1.25, while a peak of 0.3 gives scale 1.3.
			Parallel.For(0, pixel.Length, i => pixel[i] = o0InfraredLocate.CALRAREX.Extension.RGBMutiply(pixel[i], scale));
			var result = new Texture2D(texture.width, texture.height);
			result.SetPixels(pixel);
			result.Apply();
			return result;
		}

		// 详见 calrarexAutoLight
		public static Texture2D calrarexAutoLight(this WebCamTexture texture) => texture.GetPixels().calrarexAutoLight(texture.width, texture.height, 0);

		// 详见 calrarexAutoLight
		public static Texture2D calrarexAutoLight(this Texture2D texture, int brightness) => texture.GetPixels().calrarexAutoLight(texture.width, texture.height, brightness);

		// 自动调整亮度，对图像的映射关系是直线
		public static Texture2D calrarexAutoLight(this Color[] pixel, int width, int height, int brightness = 0)
		{
			// 读取亮度
			var p = new float[pixel.Length];
			Parallel.For(0, pixel.Length, i => p[i] = o0InfraredLocate.CALRAREX.Extension.Brightness(pixel[i]));

			// 亮度调整到最大
			float scale = 1 / p.Max() * (2 + brightness);
			// scale is (2 + brightness) / peak, e.g. a peak of 0.5 with brightness 0 gives 4. An
			// all-black frame makes it infinite and the method returns null, so callers must check
			// for null.
			if (float.IsInfinity(scale))
				return null;
			// Scales the passed array in place, so a caller's Color[] is changed as well.
			Parallel.For(0, p.Length, i => pixel[i] = o0InfraredLocate.CALRAREX.Extension.RGBMutiply(pixel[i], scale));

			// 生成映射后的图像
			var result = new Texture2D(width, height);
			result.SetPixels(pixel);
			result.Apply();
			return result;
		}

		// 要求传入的是只有 R 分量
		public static Texture2D calrarexAutoLevelEqualization(this WebCamTexture texture, int bit = 256)
		{
			// 读取 R 分量
			var pixel = texture.GetPixels();
			var p = new float[pixel.Length];
			Parallel.For(0, pixel.Length, i => p[i] = pixel[i].r);

			// 亮度调整到最大
			bit -= 1;
			float scale = 1 / p.Max();
			// Null is returned when no pixel has any red.
			if (float.IsInfinity(scale))
				return null;
			Parallel.For(0, p.Length, i => p[i] *= scale);

			// 分割 p 份，生成像素分布图，其中 idx 代表是一个索引
			var pint = new int[p.Length];
			// Same equalisation as in ImgProcessGray: with bit 256 the red values fall into bins 0
			// to 255. Each pixel then takes the share of pixels in bins 1 up to its own, so the
			// lowest bin maps to 0 and the top bin to 1.
			Parallel.For(0, p.Length, i => pint[i] = (int)(p[i] * bit));
			var hist_bright = new int[bit + 1];
			for (int i = 0; i < p.Length; i++) ++hist_bright[pint[i]];

			// 把分布图变为概率分布图
			var pdf_bright = new float[bit + 1];
			for (int i = 0; i <= bit; i++) pdf_bright[i] = (float)hist_bright[i] / (float)p.Length;

			// 将概率分布图转为区间图
			float pre = 0;
			var area_bright = new float[bit + 1];
			for (int i = 1; i <= bit; i++)
			{
				pre += pdf_bright[i];
				area_bright[i] = pre;
			}

			// 线性映射
			Parallel.For(0, p.Length, i => p[i] = area_bright[pint[i]] / area_bright.Last());
			var pixelLighted = new Color[pixel.Length];
			// Only red carries the result; green and blue are 0 and alpha is 1.
			Parallel.For(0, pixel.Length, i => pixelLighted[i] = new Color(p[i], 0, 0));

			// 生成映射后的图像
			var result = new Texture2D(texture.width, texture.height);
			result.SetPixels(pixelLighted);
			result.Apply();
			return result;
		}

		// 把 RenderTexture 的内容复制到 Texture2D
		public static void CopyTo(this RenderTexture src, Texture2D dst)
		{
			// ReadPixels reads from RenderTexture.active, so src is made active first and the
			// previous target is restored afterwards.
			var previous = RenderTexture.active;
			RenderTexture.active = src;
			dst.ReadPixels(new Rect(0, 0, src.width, src.height), 0, 0);
			dst.Apply();
			RenderTexture.active = previous;
		}
	} // End of CALRAREX.Unity.Extension
} // End of CALRAREX.Unity
