/*
 * Turns a grey-level image held as a flat row-major float array into an edge-strength map.
 * FindLines slides a 3×3 window over every position where it fits and takes each ConvEdge's
 * Variance as the strength there. It then histogram-equalises the map over 10240 levels so the
 * values spread across 0 to 1. The bounds-checked indexers let window code read the image by flat
 * index or by (column, row).
 */
using System;
using o0.Num;
using System.Linq;
using UnityEngine;

namespace CALRAREX.Image
{
	public class ImgProcessGray
	{
		private int width, height;
		/// <summary>
		/// Row-major: pixel (i, j) sits at i + j * width; the caller's array is kept as is, without
		/// a copy.
		/// </summary>
		private float[] pixels;

		// 生成索引器，这样索引越界时将返回 0 而不是 ArgumentOutOfRangeException
		public float this[int index]
		{
			get => 0 <= index && index < pixels.Count() ? pixels[index] : 0;
		}
		public float this[int i, int j]
		{
			get => this[i + j * width];
		}

		// 构造函数
		public ImgProcessGray(float[] pixels, int width, int height)
		{
			if (pixels.Length != width * height)
				throw new ArgumentException("Input array length must be equal to width * height");
			this.width = width;
			this.height = height;
			this.pixels = pixels;
		}

		// 寻找墙壁的边缘线
		public (float[], int, int) FindLines()
		{
			// 定义了卷积核，是方阵
			int kernel_size = 3;
			int half_size = kernel_size / 2;

			//进行卷积
			int conv_width = width - kernel_size + 1;
			// The map shrinks by kernel_size - 1 each way, e.g. a 640×480 image gives 638×478,
			// with map cell (i, j) centred on image pixel (i + 1, j + 1).
			int conv_height = height - kernel_size + 1;
			var p = new ConvEdge[conv_width * conv_height];
			var result = new float[conv_width * conv_height];
			// Each column runs on its own task and writes only its own slots, so the arrays need
			// no locking.
			System.Threading.Tasks.Parallel.For(0, conv_width, i =>
			{
				for (int j = 0; j < conv_height; j++)
				{
					var convolution = new ConvEdge(this, (i + half_size, j + half_size), kernel_size, 1);
					p[i + j * conv_width] = convolution;
					result[i + j * conv_width] = convolution.Variance;
				}
			});

			LevelEqualization(result, 1024 * 10);

			return (result, conv_width, conv_height);
		}

		// Sigmod 曲线变换
		private void SigmodAdjust(float[] p)
		{
			float mean = p.Mean();
			// A value equal to the mean maps to about 0.73, and zero maps to 0.5.
			System.Threading.Tasks.Parallel.For(0, p.Length, i => p[i] = 1f / (1f + (float)Math.Exp(-p[i] / mean)));
		}

		// 先求平方根然后再归一化
		private void LevelAdjust(float[] p)
		{
			float pmax = p.Max();
			// An all-zero input has nothing to scale and is left as it is.
			if (!(pmax > 0)) return;
			float scale = 1f / (float)Math.Sqrt(pmax);
			// Dividing by the square root of the peak sends the peak to 1, e.g. a value of a
			// quarter of the peak becomes 0.5.
			System.Threading.Tasks.Parallel.For(0, p.Length, i => p[i] = (float)Math.Sqrt(p[i]) * scale);
		}

		// 直方均衡化处理
		private void LevelEqualization(float[] p, int bit = 256)
		{
			bit -= 1;

			// 归一化，确保最大值为 1
			float pmax = p.Max();
			// An all-zero input has nothing to equalise and is left as it is.
			if (!(pmax > 0)) return;
			float scale = 1f / pmax;
			System.Threading.Tasks.Parallel.For(0, p.Length, i => p[i] *= scale);

			// 分割 p 份，生成像素分布图，其中 idx 代表是一个索引
			var pint = new int[p.Length];
			// After scaling, the largest value is 1 and lands in the top bin, bit, so the
			// histogram needs bit + 1 slots.
			System.Threading.Tasks.Parallel.For(0, p.Length, i => pint[i] = (int)(p[i] * bit));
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
			System.Threading.Tasks.Parallel.For(0, p.Length, i => p[i] = area_bright[pint[i]] / area_bright.Last());
		}
	} // End of CALRAREX.Image.ImgProcessGray
} // End of CALRAREX.Image
