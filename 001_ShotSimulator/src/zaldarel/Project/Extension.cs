/*
 * Converts Unity webcam and texture images into single-channel Matrix values and back, and finds
 * edges and line segments in such grayscale matrices. The converters copy one colour channel per
 * pixel in parallel, with element i matching pixel i. The edge detectors slide a square window
 * over the matrix, producing a smaller strength matrix that goes through Map(0, 1, 10); the public
 * ones also return a direction matrix of angles in degrees. The line searches take a strength and
 * direction pair and walk from a start point, adding up strength while nearby directions stay
 * close to a target angle. The AutoLight overloads stretch contrast by clamping values between a
 * low and a high cut-off and rescaling them to 0..1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry2D;
using zaldarel.Geometry2D.Float;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;


namespace zaldarel.Project
{
	using Color = UnityEngine.Color;
	/// <summary>
	/// 调测数组用的函数
	/// </summary>
	public static partial class Extension
	{
		/// <summary>
		/// 相机影像矩阵
		/// </summary>
		/// <param name="Tex"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static Matrix Too0Mat(this WebCamTexture Tex, ColorChannel channel = ColorChannel.Red)
		{
			// The matrix is sized width by height and filled by flat index, so element i takes
			// pixel i of GetPixels. Unity lays those pixels out left to right starting from the
			// bottom row, so matrix row 0 is the bottom row of the image.
			Matrix mat = new Matrix(new Vector<int>(Tex.width, Tex.height));
			int size = Tex.width * Tex.height;
			var pixel = Tex.GetPixels();
			// Each Parallel.For iteration writes only its own element, so no locking is needed. A
			// channel value other than Red, Green or Blue matches no case and leaves Element as
			// the Matrix constructor set it.
			switch (channel)
			{
				case ColorChannel.Red:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].r;
					});
					break;
				case ColorChannel.Green:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].g;
					});
					break;
				case ColorChannel.Blue:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].b;
					});
					break;
			}

			return mat;
		}

		/// <summary>
		/// Same copy as the WebCamTexture overload, reading a Texture2D instead; Unity's GetPixels
		/// needs the texture to be readable on the CPU.
		/// </summary>
		public static Matrix Too0Mat(this Texture2D Tex, ColorChannel channel = ColorChannel.Red)
		{
			Matrix mat = new Matrix(new Vector<int>(Tex.width, Tex.height));
			int size = Tex.width * Tex.height;
			var pixel = Tex.GetPixels();
			switch (channel)
			{
				case ColorChannel.Red:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].r;
					});
					break;
				case ColorChannel.Green:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].g;
					});
					break;
				case ColorChannel.Blue:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						mat.Element[i] = pixel[i].b;
					});
					break;
			}

			return mat;
		}


		/// <summary>
		///转换为任意通道的，灰度图像
		/// </summary>
		/// <param name="mat"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static Texture2D ToTex(this Matrix mat, ColorChannel channel = ColorChannel.Red)
		{
			// pixel has one colour per element, in the same bottom-row-first order that Too0Mat
			// reads, so a Too0Mat then ToTex round trip keeps rows in place.
			int size = mat.Size.x * mat.Size.y;
			float[] iele = mat.Element;
			Color[] pixel = new Color[size];
			// The value goes into the chosen channel only, with the other two at 0 and alpha at 1;
			// for example 0.5 on Green gives (0, 0.5, 0, 1). Any other channel value leaves pixel
			// holding default colours, with every component 0.
			switch (channel)
			{
				case ColorChannel.Red:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(iele[i], 0, 0, 1);
					});
					break;
				case ColorChannel.Green:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(0, iele[i], 0, 1);
					});
					break;
				case ColorChannel.Blue:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(0, 0, iele[i], 1);
					});
					break;
			}

			// The texture is created, filled and applied on the calling thread after the parallel
			// loop has returned, because Unity texture calls belong on the main thread; SetPixels
			// fills the CPU copy and Apply uploads it.
			Texture2D texture = new Texture2D(mat.Size.x, mat.Size.y);
			texture.SetPixels(pixel);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// 转换为任意通道的，不一定是灰度图像
		/// </summary>
		/// <param name="mat"></param>
		/// <param name="ToColorFunc"></param>
		/// <returns></returns>
		public static Texture2D ToTexRGBA(this Matrix mat, Func<float, Color> ToColorFunc)
		{
			int size = mat.Size.x * mat.Size.y;
			float[] iele = mat.Element;
			Color[] pixel = new Color[size];
			// ToColorFunc runs on worker threads, once per element, so it must not touch Unity
			// objects or shared mutable state; for example x => new Color(x, x, x, 1) gives a gray
			// picture.
			System.Threading.Tasks.Parallel.For(0, size, (i) =>
			{
				pixel[i] = ToColorFunc(iele[i]);
			});

			Texture2D texture = new Texture2D(mat.Size.x, mat.Size.y);
			texture.SetPixels(pixel);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// 指定单一通道为纯红色，并转换为纯RGB图像
		/// </summary>
		/// <param name="Tex"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static Texture2D ToRGB(this Texture2D Tex, ColorChannel channel = ColorChannel.Red)
		{
			// Copies one channel of Tex into a new texture, setting the other two channels to 0
			// and alpha to 1, and leaves Tex unchanged. A pixel (0.2, 0.7, 0.4, 0.5) with channel
			// Green becomes (0, 0.7, 0, 1).
			int size = Tex.width * Tex.height;
			Color[] ele = Tex.GetPixels();
			Color[] pixel = new Color[size];
			switch (channel)
			{
				case ColorChannel.Red:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(ele[i].r, 0, 0, 1);//指定的通道保持原样
					});
					break;
				case ColorChannel.Green:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(0, ele[i].g, 0, 1);
					});
					break;
				case ColorChannel.Blue:
					System.Threading.Tasks.Parallel.For(0, size, (i) =>
					{
						pixel[i] = new Color(0, 0, ele[i].b, 1);
					});
					break;
			}

			Texture2D texture = new Texture2D(Tex.width, Tex.height);
			texture.SetPixels(pixel);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度的数值波动性
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		private static Matrix IdentifyEdgeVariance(this Matrix mat)
		{
			// +---> x
			// |
			// |  a b c
			// |  d e f
			// v  g h i
			// y

			int conSize = 3;
			int conArea = conSize * conSize;

			// Only full 3x3 windows are used, so the output loses one cell on every side: a
			// 640x480 input gives 638x478. Output (x, y) describes the window whose top-left input
			// cell is (x, y), centred on input (x + 1, y + 1).
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				// Turns the flat output index back into a window position; convolutionWidth is the
				// output width, while input cells are addressed with mat.Size.x.
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;
				float avg = 0;
				List<float> eles = new List<float>();
				// ic steps across columns and ir down rows, so all nine cells a..i are read and
				// their sum is collected in avg.
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						int index = (x + ic) + ((y + ir) * mat.Size.x);
						float ele = mat.Element[index];
						avg += ele;
						eles.Add(ele);
					}
				}

				// dora becomes the population variance of the window divided by its mean. Eight
				// cells at 0 and one at 0.9 give mean 0.1, squared deviations 8 × 0.01 + 0.64 =
				// 0.72, variance 0.08 and a result of 0.8. A uniform window gives 0, and an
				// all-zero window divides 0 by 0, giving NaN.
				avg /= conArea;
				float dora = 0;
				foreach (var ele in eles)
				{
					float a = ele - avg;
					dora += a * a;
				}

				dora /= conArea;
				dora /= avg;

				pixelC[i] = dora;
			});
			// As in every detector here, the value returned is mat_.Map(0, 1, 10), not the raw
			// values written into pixelC.
			return mat_.Map(0, 1, 10);
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		private static Matrix IdentifyEdgeGradientX(this Matrix mat)
		{
			// +---> x
			// |
			// |  a b c
			//y|  d e f
			// v  g h i

			int conSize = 3;
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;
				// Absolute difference between d and f, the left and right neighbours of the window
				// centre on the middle row y + 1; d = 0.2 and f = 0.9 give 0.7.
				pixelC[i] = MathF.Abs(mat.Element[x + ((y + 1) * mat.Size.x)]
				                    - mat.Element[x + 2 + ((y + 1) * mat.Size.x)]);
			});
			return mat_.Map(0, 1, 10);
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		private static Matrix IdentifyEdgeGradientY(this Matrix mat)
		{
			// +---> x
			// |
			// |  a b c
			//y|  d e f
			// v  g h i

			int conSize = 3;
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;
				// Absolute difference between b and h, the cells above and below the centre, taken
				// from column x + 1 at rows y and y + 2.
				pixelC[i] = MathF.Abs(mat.Element[x + 1 + (y * mat.Size.x)]
				                    - mat.Element[x + 1 + ((y + 2) * mat.Size.x)]);
			});
			return mat_.Map(0, 1, 10);
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		private static Matrix IdentifyEdgeGradient(this Matrix mat)
		{
			// +---> x
			// |
			// |  a b c
			//y|  d e f
			// v  g h i

			int conSize = 3;
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;
				// x_ is twice f minus d and y_ is twice h minus b. The diagonals are i minus a and
				// g minus c, each multiplied by dire12. Only the largest magnitude of the four is
				// kept, so the sign and the winning direction are lost.
				float x_ = mat.Element[x + 2 + ((y + 1) * mat.Size.x)] * 2
				         - mat.Element[x + ((y + 1) * mat.Size.x)] * 2;
				float y_ = mat.Element[x + 1 + ((y + 2) * mat.Size.x)] * 2
				         - mat.Element[x + 1 + (y * mat.Size.x)] * 2;
				float dire12 = 1.4142135F;
				float _x_ = mat.Element[x + 2 + ((y + 2) * mat.Size.x)]
				          - mat.Element[x + (y * mat.Size.x)];
				_x_ *= dire12;
				float _y_ = mat.Element[x + ((y + 2) * mat.Size.x)]
				          - mat.Element[x + 2 + (y * mat.Size.x)];
				_y_ *= dire12;

				pixelC[i] = new[]
				{
					MathF.Abs(x_), MathF.Abs(y_), MathF.Abs(_x_), MathF.Abs(_y_)
				}.Max();
			});
			return mat_.Map(0, 1, 10);
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		public static (Matrix gradient, Matrix direction) IdentifyEdge(this Matrix mat)
		{
			// +---> x
			// |
			// |  a b c
			//y|  d e f
			// v  g h i

			int conSize = 3;
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			// mDire has the same size as the strength output, so index i addresses matching cells
			// in both.
			Matrix mDire = new Matrix(mat_.Size);
			float[] pixelDir = mDire.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;

				// tol sums the nine window cells. A window that sums to 0 (all black, for
				// non-negative input) returns early and leaves pixelC[i] and pixelDir[i] as the
				// Matrix constructor set them.
				float tol = 0;
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0)
				{
					return;
				}


				// x_ is the right column (c + 2f + i) minus the left column (a + 2d + g), and y_
				// is the row below (g + 2h + i) minus the row above (a + 2b + c); these are the
				// Sobel weights.
				float x_ = mat.Element[x + 2 + (y * mat.Size.x)]
				         + mat.Element[x + 2 + ((y + 1) * mat.Size.x)] * 2
				         + mat.Element[x + 2 + ((y + 2) * mat.Size.x)]
				         - mat.Element[x + (y * mat.Size.x)]
				         - mat.Element[x + ((y + 1) * mat.Size.x)] * 2
				         - mat.Element[x + ((y + 2) * mat.Size.x)];

				float y_ = mat.Element[x + ((y + 2) * mat.Size.x)]
				         + mat.Element[x + 1 + ((y + 2) * mat.Size.x)] * 2
				         + mat.Element[x + 2 + ((y + 2) * mat.Size.x)]
				         - mat.Element[x + (y * mat.Size.x)]
				         - mat.Element[x + 1 + (y * mat.Size.x)] * 2
				         - mat.Element[x + 2 + (y * mat.Size.x)];

				float dire12 = 1.4142135F;
				// _x_ compares the lower-right trio h, i, f with the upper-left trio b, a, d, and
				// _y_ compares the lower-left trio h, g, d with the upper-right trio b, c, f. Both
				// are multiplied by dire12 before they are compared with x_ and y_.
				float _x_ = mat.Element[x + 1 + ((y + 2) * mat.Size.x)]
				          + mat.Element[x + 2 + ((y + 2) * mat.Size.x)]
				          + mat.Element[x + 2 + ((y + 1) * mat.Size.x)]
				          - mat.Element[x + 1 + (y * mat.Size.x)]
				          - mat.Element[x + (y * mat.Size.x)]
				          - mat.Element[x + ((y + 1) * mat.Size.x)];
				_x_ *= dire12;

				float _y_ =
					  mat.Element[x + 1 + ((y + 2) * mat.Size.x)]
					+ mat.Element[x + ((y + 2) * mat.Size.x)]
					+ mat.Element[x + ((y + 1) * mat.Size.x)]
					- mat.Element[x + 1 + (y * mat.Size.x)]
					- mat.Element[x + 2 + (y * mat.Size.x)]
					- mat.Element[x + 2 + ((y + 1) * mat.Size.x)];
				_y_ *= dire12;

				float[] tem = new[]
				{
					MathF.Abs(x_), MathF.Abs(y_), MathF.Abs(_x_), MathF.Abs(_y_)
				};
				// The strongest of the four responses sets the strength, and its sign picks one of
				// eight angles, measured from +x toward +y (rising row index). 0 means brighter to
				// the right, 90 brighter below, 45 brighter to the lower right and 135 to the
				// lower left; 180 is added when the sum is 0 or negative.
				int maxIndex = tem.MaxIndex();
				pixelC[i] = tem[maxIndex];

				switch (maxIndex)
				{
					case 0:
						pixelDir[i] = x_ > 0 ? 0 : 180;
						break;
					case 1:
						pixelDir[i] = y_ > 0 ? 90 : 270;
						break;
					case 2:
						pixelDir[i] = _x_ > 0 ? 45 : 225;
						break;
					case 3:
						pixelDir[i] = _y_ > 0 ? 135 : 315;
						break;
				}

				// Strength is divided by the window mean plus 1. Example: a, b, d, e, g, h at 0
				// and c, f, i at 1 give x_ = 4, y_ = 0 and |_x_| = |_y_| = 2 × dire12. x_ wins
				// with direction 0, tol is 3, and the strength is 4 / (3 / 9 + 1) = 3.
				pixelC[i] /= (tol / 9) + 1;
			});
			return (mat_.Map(0, 1, 10), mDire);
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		public static (Matrix gradient, Matrix direction) IdentifyEdge55GradientFull(this Matrix mat)
		{
			// 从左往右，从上往下，从0开始标x，y

			int conSize = 5;
			// A 5x5 window trims two cells from each side: a 640x480 input gives 636x476. Output
			// (x, y) is centred on input (x + 2, y + 2).
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			Matrix mDire = new Matrix(mat_.Size);
			float[] pixelDir = mDire.Element;
			int convolutionWidth = mat_.Size.x;
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;

				// tol sums all 25 window cells, and a zero sum returns early as in IdentifyEdge.
				float tol = 0;
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0)
				{
					return;
				}

				// x_ takes column 4 minus column 0 over rows 1 to 3 with weights 1, 2, 1, and y_
				// takes row 4 minus row 0 over columns 1 to 3. None of the four sums reads the
				// inner 3x3 cells.
				float x_ = mat.Element[x + 4 + ((y + 1) * mat.Size.x)]
				         + mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * 2
				         + mat.Element[x + 4 + ((y + 3) * mat.Size.x)]
				         - mat.Element[x + 0 + ((y + 1) * mat.Size.x)]
				         - mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * 2
				         - mat.Element[x + 0 + ((y + 3) * mat.Size.x)];

				float y_ = mat.Element[x + 1 + ((y + 4) * mat.Size.x)]
				         + mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * 2
				         + mat.Element[x + 3 + ((y + 4) * mat.Size.x)]
				         - mat.Element[x + 1 + ((y + 0) * mat.Size.x)]
				         - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * 2
				         - mat.Element[x + 3 + ((y + 0) * mat.Size.x)];

				float dire12 = 1.4142135F;
				// Offsets are written as (column, row). _x_ pairs the lower-right trio (3,4),
				// (4,4), (4,3) against the upper-left trio (1,0), (0,0), (0,1), and _y_ pairs the
				// lower-left trio against the upper-right one. Both are multiplied by dire12.
				float _x_ = mat.Element[x + 3 + ((y + 4) * mat.Size.x)]
				          + mat.Element[x + 4 + ((y + 4) * mat.Size.x)]
				          + mat.Element[x + 4 + ((y + 3) * mat.Size.x)]
				          - mat.Element[x + 1 + ((y + 0) * mat.Size.x)]
				          - mat.Element[x + 0 + ((y + 0) * mat.Size.x)]
				          - mat.Element[x + 0 + ((y + 1) * mat.Size.x)];
				_x_ *= dire12;

				float _y_ = mat.Element[x + 1 + ((y + 4) * mat.Size.x)]
				          + mat.Element[x + 0 + ((y + 4) * mat.Size.x)]
				          + mat.Element[x + 0 + ((y + 3) * mat.Size.x)]
				          - mat.Element[x + 3 + ((y + 0) * mat.Size.x)]
				          - mat.Element[x + 4 + ((y + 0) * mat.Size.x)]
				          - mat.Element[x + 4 + ((y + 1) * mat.Size.x)];
				_y_ *= dire12;

				float[] tem = new[]
				{
					MathF.Abs(x_), MathF.Abs(y_), MathF.Abs(_x_), MathF.Abs(_y_)
				};
				// Angles are chosen as in IdentifyEdge: 0/180, 90/270, 45/225 and 135/315.
				int maxIndex = tem.MaxIndex();
				pixelC[i] = tem[maxIndex];

				switch (maxIndex)
				{
					case 0:
						pixelDir[i] = x_ > 0 ? 0 : 180;
						break;
					case 1:
						pixelDir[i] = y_ > 0 ? 90 : 270;
						break;
					case 2:
						pixelDir[i] = _x_ > 0 ? 45 : 225;
						break;
					case 3:
						pixelDir[i] = _y_ > 0 ? 135 : 315;
						break;
				}

				// The divisor is tol / 9 + 1, where tol is summed over 25 cells; for a window
				// whose cells are all 0.36, tol is 9 and the strength is halved.
				pixelC[i] /= (tol / 9) + 1;
			});
			return (mat_.Map(0, 1, 10), mDire);
		}

		/// <summary>
		/// Walks along x from near start toward end on the straight line between them. At each step
		/// it adds the strongest value found in four rows around the line, and keeps going while
		/// any of those cells has a direction within 45 degrees of gradient. It returns the last
		/// accepted point on the line and the total score, which starts from mat at the rounded
		/// start. With reverseXY the matrix is read with x and y swapped, so start, end and the
		/// result are all in swapped coordinates.
		/// </summary>
		public static (global::zaldarel.Geometry2D.Float.Vector, float) lineSegGradient(Matrix mat, Matrix dir, float gradient,
		                                                                  global::zaldarel.Geometry2D.Float.Vector start,
		                                                                  global::zaldarel.Geometry2D.Float.Vector end,
		                                                                  bool reverseXY)
		{
			// 单向为步长为1的搜索，找到最亮的线条，暂时仅允许直线
			int sx, ex;
			// The first column visited is one past the rounded start in the direction of travel,
			// and the end bound is shifted the same way; start.x 3.6 and end.x 9.2 give sx 5 and
			// ex 10.
			if (start.x < end.x)
			{
				sx = Mathf.RoundToInt(start.x) + 1;
				ex = Mathf.RoundToInt(end.x) + 1;
			}
			else
			{
				sx = Mathf.RoundToInt(start.x) - 1;
				ex = Mathf.RoundToInt(end.x) - 1;
			}

			// When start and end round to the same column, including start.x equal to end.x, start
			// is returned with score 0, so xToYRate below is never computed with a zero divisor.
			if (sx == ex)
			{
				return (new global::zaldarel.Geometry2D.Float.Vector(start.x, start.y), 0);
			}

			float xToYValue = end.x - start.x;
			float xToYRate = (end.y - start.y) / xToYValue;
			// xToY gives the line's y at any x, passing through start; start (2, 5) and end (6, 7)
			// give rate 0.5 and xToY(4) = 6.
			Func<float, float> xToY = (x) => { return ((x - start.x) * xToYRate) + start.y; };
			int x0 = Mathf.RoundToInt(start.x);
			// mat is indexed with the coordinates swapped when reverseXY is set, matching the
			// swapped Index calls below.
			float bestValue = reverseXY ? mat[Mathf.RoundToInt(start.y), x0] : mat[x0, Mathf.RoundToInt(start.y)];

			// Range comes from zaldarel.Extension and supplies the x values visited between sx and
			// ex.
			foreach (int x in global::zaldarel.Extension.Range(sx, ex))
			{
				// The rows floor(yA) - 1, floor(yA), ceil(yA) and ceil(yA) + 1 are sampled. For yA
				// = 6.3 that is 5, 6, 7, 8, and for a whole yA such as 6 it is 5, 6, 6, 7.
				float yA = xToY(x);
				int down4 = Mathf.FloorToInt(yA);
				int down2 = Mathf.CeilToInt(yA);
				int down1 = down4 - 1;
				int down3 = down2 + 1;

				int i1, i2, i3, i4;
				if (reverseXY)
				{
					i1 = mat.Index(down1, x);
					i2 = mat.Index(down4, x);
					i3 = mat.Index(down2, x);
					i4 = mat.Index(down3, x);
				}
				else
				{
					i1 = mat.Index(x, down1);
					i2 = mat.Index(x, down4);
					i3 = mat.Index(x, down2);
					i4 = mat.Index(x, down3);
				}

				float dir1 = dir.Element[i1];
				float dir2 = dir.Element[i2];
				float dir3 = dir.Element[i3];
				float dir4 = dir.Element[i4];
				// value is the largest strength among the four cells and is taken before the
				// direction test.
				float value = new[]
							  {
								  mat.Element[i1], mat.Element[i2], mat.Element[i3], mat.Element[i4]
							  }
							 .Max();
				//方向判定
				int sameNumber = 90 / 2;
				// The walk continues if any of the four directions lies within 45 degrees of
				// gradient. Each is checked raw and also shifted by 360 each way, so angles near
				// the 0/360 seam match; gradient 350 and direction 10 match through 10 + 360 - 350
				// = 20. If none match, the loop stops and the current x is not counted.
				if ((MathF.Abs(dir1 - gradient) <= sameNumber)
				 || (MathF.Abs(dir1 - 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir1 + 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir2 - gradient) <= sameNumber)
				 || (MathF.Abs(dir2 - 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir2 + 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir3 - gradient) <= sameNumber)
				 || (MathF.Abs(dir3 - 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir3 + 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir4 - gradient) <= sameNumber)
				 || (MathF.Abs(dir4 - 360 - gradient) <= sameNumber)
				 || (MathF.Abs(dir4 + 360 - gradient) <= sameNumber))
				{
				}
				else
				{
					break;
				}
				// Only accepted columns move x0 and add to bestValue. The returned point is
				// therefore the last column that passed the test, or the rounded start x if the
				// first column failed.
				x0 = x;
				bestValue += value;
			}
			return (new global::zaldarel.Geometry2D.Float.Vector(x0, xToY(x0)), bestValue);
		}

		/// <summary>
		/// 按指定起点，自动寻找最强的相连线条
		/// </summary>
		/// <param name="mat">图像</param>
		/// <param name="dir">图像每个像素对应的梯度方向</param>
		/// <param name="start">起始点</param>
		/// <returns></returns>
		public static (Line, float) lineSegGradient(Matrix mat, Matrix dir, float gradient,
		                                            global::zaldarel.Geometry2D.Float.Vector start)
		{
			// The search axis is perpendicular to gradient and folded by % 180: gradient 30 gives
			// 120 and gradient 200 gives 110. C# % keeps the sign, so gradient -100 gives -10,
			// which falls below 45.
			float xSearchGradient = gradient + 90;
			xSearchGradient %= 180;
			// MaskLine supplies the Line whose end points A and B serve as the far ends of the two
			// searches from start.
			Line line = mat.MaskLine(start, xSearchGradient);
			// range (6, 2) makes CALRAREXLineSegGradient read 6 rows across the line and 2 columns
			// ahead at each step.
			var range = (6, 2);

			float bestGradent1;//最佳方向定位
			global::zaldarel.Geometry2D.Float.Vector fromEdge1;

			float bestGradent2;
			global::zaldarel.Geometry2D.Float.Vector fromEdge2;

			// Search angles below 45 or above 135 are walked along x directly. The two halves run
			// from start toward A and from start toward B, and their scores are added.
			if ((xSearchGradient < 45) || (xSearchGradient > 135))
			{
				(fromEdge1, bestGradent1) = CALRAREXLineSegGradient(mat, dir, gradient, start, line.A, range, false);

				(fromEdge2, bestGradent2) = CALRAREXLineSegGradient(mat, dir, gradient, start, line.B, range, false);

				return (new Line(fromEdge1, fromEdge2), bestGradent1 + bestGradent2);
			}

			// For angles from 45 to 135, start and both end points have x and y swapped and
			// reverseXY is set, so the walk steps along the image's y. The results are swapped
			// back when the Line is built.
			global::zaldarel.Geometry2D.Float.Vector startReverse = new global::zaldarel.Geometry2D.Float.Vector(start.y, start.x);
			(fromEdge1, bestGradent1) = CALRAREXLineSegGradient(mat, dir, gradient, startReverse,
			                                               new global::zaldarel.Geometry2D.Float.Vector(line.A.y, line.A.x), range,
			                                               true);

			(fromEdge2, bestGradent2) = CALRAREXLineSegGradient(mat, dir, gradient, startReverse,
			                                               new global::zaldarel.Geometry2D.Float.Vector(line.B.y, line.B.x), range,
			                                               true);
			return (new Line(new global::zaldarel.Geometry2D.Float.Vector(fromEdge1.y, fromEdge1.x),
					new global::zaldarel.Geometry2D.Float.Vector(fromEdge2.y, fromEdge2.x)),
					bestGradent1 + bestGradent2);
		}


		/// <summary>
		/// 通过LSD检测器，查找所有的直线，基于方向和亮度参数生成
		/// </summary>
		/// <param name="mat">灰度图</param>
		/// <param name="minLength">最小长度</param>
		/// <returns></returns>
		public static List<(Line line, float gradient, float confidence)>
			IdentifyLineLSD(this Matrix mat, float minLength = 100)
		{
			// Runs IdentifyEdge first, then passes its strength and direction matrices to the
			// other IdentifyLineLSD overload with int.MaxValue and a default vector.
			var dire = mat.IdentifyEdge();
			var gradient = dire.gradient;
			var direction = dire.direction;
			return IdentifyLineLSD(gradient, direction, minLength, int.MaxValue,
				default(global::zaldarel.Geometry2D.Float.Vector));
		}

		public static Texture2D AutoLight(this Texture2D texture, int ignoreExtremum = 10, int sampleCount = -1)
		{
			// GetPixels returns a new array, so the in-place rewrite done by the Color[] overload
			// leaves the source texture unchanged; a new Texture2D of the same size is returned.
			return texture.GetPixels().AutoLight(new Vector<int>(texture.width, texture.height), ignoreExtremum,
				sampleCount);
		}

		public static Texture2D AutoLight(this WebCamTexture texture, int ignoreExtremum = 10, int sampleCount = -1)
		{
			// Same as the Texture2D overload, applied to the camera frame current at the time of
			// the call.
			return texture.GetPixels().AutoLight(new Vector<int>(texture.width, texture.height), ignoreExtremum,
				sampleCount);
		}


		/// <summary>
		/// 将待优化非线性的图像的灰度平均化
		/// </summary>
		/// <param name="pixel"></param>
		/// <param name="ignoreExtremum">指示从极大或极小值开始，往绝对值趋近方向偏移n项</param>
		/// <param name="sampleCount">抽样数量，单次抽样强制1个pixel，默认值为1次也不抽样，-1时抽样会略小于采样数</param>
		/// <returns></returns>
		public static Texture2D AutoLight(this Color[] pixel, Vector<int> size, int ignoreExtremum = 10,
			int sampleCount = -1)
		{
			// There are six lists, a low and a high one per channel, each seeded below with
			// ignoreExtremum entries: 0 for the low lists and 1 for the high ones. Every
			// replacement adds one value and removes one, so each list always holds ignoreExtremum
			// entries.
			SortedList<float> minR = new SortedList<float>();
			SortedList<float> maxR = new SortedList<float>();
			SortedList<float> minG = new SortedList<float>();
			SortedList<float> maxG = new SortedList<float>();
			SortedList<float> minB = new SortedList<float>();
			SortedList<float> maxB = new SortedList<float>();
			foreach (int i in global::zaldarel.Extension.Range(ignoreExtremum))
			{
				minR.Add(0);
				maxR.Add(1);
				minG.Add(0);
				maxG.Add(1);
				minB.Add(0);
				maxB.Add(1);
			}

			// With sampleCount 1000 on a 640x480 frame the step is 307, so about 1000 pixels are
			// read. A sampleCount above the pixel count gives step 1, reading every pixel.
			int sampleStep = sampleCount < 1 ? 1 : Math.Max(1, pixel.Length / sampleCount);
			// Reads pixel 0, sampleStep, 2 × sampleStep and so on; FloorToInt only turns the float
			// counter back into an index.
			for (float i = 0; i < pixel.Length; i += sampleStep)
			{
				var index = Mathf.FloorToInt(i);
				var p = pixel[index];
				// A red value above minR.First() is added and the entry at index 0 removed. A red
				// value below maxR.Last() is added and the last entry removed. Green and blue
				// follow the same pattern.
				if (p.r > minR.First())
				{
					minR.Add(p.r);
					minR.RemoveAt(0);
				}

				if (p.r < maxR.Last())
				{
					maxR.Add(p.r);
					maxR.RemoveAt(maxR.Count - 1);
				}

				if (p.g > minG.First())
				{
					minG.Add(p.g);
					minG.RemoveAt(0);
				}

				if (p.g < maxG.Last())
				{
					maxG.Add(p.g);
					maxG.RemoveAt(maxG.Count - 1);
				}

				if (p.b > minB.First())
				{
					minB.Add(p.b);
					minB.RemoveAt(0);
				}

				if (p.b < maxB.Last())
				{
					maxB.Add(p.b);
					maxB.RemoveAt(maxB.Count - 1);
				}
			}

			// max and min hold one cut-off per channel, read from maxR.Last() and minR.First() and
			// their green and blue counterparts, indexed 0 for red, 1 for green and 2 for blue.
			global::zaldarel.Geometry.Vector<float> max = new global::zaldarel.Geometry.Vector<float>(maxR.Last(), maxG.Last(), maxB.Last());
			global::zaldarel.Geometry.Vector<float> min = new global::zaldarel.Geometry.Vector<float>(minR.First(), minG.First(), minB.First());

			// remap clamps at its bounds before dividing, so equal bounds never reach the
			// division. With bounds 0.2 and 0.6, 0.5 maps to 0.75, 0.1 to 0 and 0.9 to 1.
			var remap = new Func<float, float, float, float>((value, min, max) =>
			{
				if (value <= min)
					return 0;
				if (value >= max)
					return 1;
				return (value - min) / (max - min);
			});
			// The caller's pixel array is overwritten in place before it is copied into the new
			// texture. new Color(r, g, b) sets alpha to 1, so the original alpha is dropped.
			foreach (var index in pixel.Index())
			{
				var p = pixel[index];
				pixel[index] = new Color(remap(p.r, max[0], min[0]), remap(p.g, max[1], min[1]), remap(p.b, max[2], min[2]));
			}

			// size must match pixel.Length for SetPixels to fill the texture, and the texture is
			// created and applied on the calling thread.
			Texture2D newTex = new Texture2D(size.x, size.y);
			newTex.SetPixels(pixel);
			newTex.Apply();
			return newTex;
		}

		/// <summary>
		/// 优化矩阵的对比度等
		/// </summary>
		/// <param name="mat"></param>
		/// <param name="ignoreExtremum">指示从极大或极小值开始，往绝对值趋近方向偏移n项</param>
		/// <returns></returns>
		public static Matrix AutoLight(this Matrix mat, int ignoreExtremum = 10)
		{
			float[] Element = mat.Element;
			// Element.Min and Element.Max take ignoreExtremum. The low cut-off is the last entry
			// of the list Min returns, and the high cut-off is the first entry of the list Max
			// returns.
			var minList = Element.Min(ignoreExtremum);
			var maxList = Element.Max(ignoreExtremum);
			var minC = minList.Last();
			var maxC = maxList.First();
			// map2 clamps, then scales linearly: with minC 0.2 and maxC 0.6, an element of 0.5
			// becomes 0.75. When minC is not below maxC, every value hits one of the clamps and
			// gives 0 or 1 without any division.
			var map2 = new Func<float, float, float, float>((value, min, max) =>
			{
				if (value <= min)
					return 0;
				if (value >= max)
					return 1;
				return (value - min) / (max - min);
			});
			// Results go into a new matrix of the same size, so mat is left unchanged.
			Matrix newMat = new Matrix(mat.Size);
			float[] newMatElement = newMat.Element;
			System.Threading.Tasks.Parallel.For(0, Element.Length, (i) =>
			{
				newMatElement[i] = map2(Element[i], minC, maxC);
			});
			return newMat;
		}

		/// <summary>
		/// 检测边界，取消二值检测法，采用采集识别的灰度方向,面积求和
		/// </summary>
		/// <param name="mat">输入矩阵，必须是灰度</param>
		/// <returns></returns>
		public static (Matrix gradient, Matrix direction) calrarexIdentifyEdge55GradientFull(this Matrix mat)
		{
			// 从左往右，从上往下，从0开始标x，y
			//计算梯度图，梯度图各个像素点的梯度方向为原灰度图中以此像素点为中心的5×5矩阵的主导梯度方向

			int conSize = 5;//卷积核尺寸
			// The 5x5 window again trims two cells from each side. Output (x, y) is centred on
			// input (x + 2, y + 2), and the matching direction goes into mDire at the same index.
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			Matrix mDire = new Matrix(mat_.Size);
			float[] pixelDir = mDire.Element;
			int convolutionWidth = mat_.Size.x;

			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;

				// A zero sum over the 25 cells returns early and leaves both outputs at their
				// constructed values.
				float tol = 0;//为白色通道之和
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0)
				{
					return;
				}

				// mults weights the five cells along a side 1, 1.5, 2, 1.5, 1, so the middle cell
				// counts most; diag and unDiag weight the tilted sums.
				float[] mults = new[]
								{
									1F, 1.5F, 2F
								};
				float[] diag = new[]//斜边系数
							   {
								   0.9486833F, 1.3416408F, 1.7888544F
							   };
				float[] unDiag = new[]//直角边系数
								 {
									 0.70710677F, 1.0606601F, 1.4142135F
								 };
				//狭长的梯度求和
				float x_ = mat.Element[x + 4 + (y * mat.Size.x)] * mults[0]
				         + mat.Element[x + 4 + ((y + 1) * mat.Size.x)] * mults[1]
				         + mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * mults[2]
				         + mat.Element[x + 4 + ((y + 3) * mat.Size.x)] * mults[1]
				         + mat.Element[x + 4 + ((y + 4) * mat.Size.x)] * mults[0]
				         - mat.Element[x + 0 + (y * mat.Size.x)] * mults[0]
				         - mat.Element[x + 0 + ((y + 1) * mat.Size.x)] * mults[1]
				         - mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * mults[2]
				         - mat.Element[x + 0 + ((y + 3) * mat.Size.x)] * mults[1]
				         - mat.Element[x + 0 + ((y + 4) * mat.Size.x)] * mults[0];

				// Offsets are (column, row). Each of the eight sums takes five cells of the
				// window's outer ring and subtracts the five point-mirrored cells. x_ uses all of
				// column 4 against column 0, and x1_y3_ moves that set one step round the ring,
				// centred on (4,3) against (0,1).
				float x1_y3_ = mat.Element[x + 4 + ((y + 1) * mat.Size.x)] * diag[0]
				             + mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 4 + ((y + 3) * mat.Size.x)] * diag[2]
				             + mat.Element[x + 4 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 3 + ((y + 4) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 0 + ((y + 3) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 0 + ((y + 1) * mat.Size.x)] * diag[2]
				             - mat.Element[x + 0 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 1 + ((y + 0) * mat.Size.x)] * diag[0];

				// x2_y4_ centres the five-cell pattern on the corner (4,4) with unDiag weights,
				// against the corner (0,0).
				float x2_y4_ = mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * unDiag[0]
				             + mat.Element[x + 4 + ((y + 3) * mat.Size.x)] * unDiag[1]
				             + mat.Element[x + 4 + ((y + 4) * mat.Size.x)] * unDiag[2]
				             + mat.Element[x + 3 + ((y + 4) * mat.Size.x)] * unDiag[1]
				             + mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * unDiag[0]
				             - mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * unDiag[0]
				             - mat.Element[x + 0 + ((y + 1) * mat.Size.x)] * unDiag[1]
				             - mat.Element[x + 0 + ((y + 0) * mat.Size.x)] * unDiag[2]
				             - mat.Element[x + 1 + ((y + 0) * mat.Size.x)] * unDiag[1]
				             - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * unDiag[0];

				// Going on round the ring, the positive centre cell is (3,4) for x3_y3_, (2,4) for
				// y_, (1,4) for x3_y1_, (0,4) for x2_y0_ and (0,3) for x1_y1_. Each is set against
				// the mirrored cell on the far side.
				float x3_y3_ = mat.Element[x + 4 + ((y + 3) * mat.Size.x)] * diag[0]
				             + mat.Element[x + 4 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 3 + ((y + 4) * mat.Size.x)] * diag[2]
				             + mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 1 + ((y + 4) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 0 + ((y + 1) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 0 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 1 + ((y + 0) * mat.Size.x)] * diag[2]
				             - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 3 + ((y + 0) * mat.Size.x)] * diag[0];

				float y_ = mat.Element[x + 4 + ((y + 4) * mat.Size.x)] * mults[0]
				         + mat.Element[x + 3 + ((y + 4) * mat.Size.x)] * mults[1]
				         + mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * mults[2]
				         + mat.Element[x + 1 + ((y + 4) * mat.Size.x)] * mults[1]
				         + mat.Element[x + 0 + ((y + 4) * mat.Size.x)] * mults[0]
				         - mat.Element[x + 0 + ((y + 0) * mat.Size.x)] * mults[0]
				         - mat.Element[x + 1 + ((y + 0) * mat.Size.x)] * mults[1]
				         - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * mults[2]
				         - mat.Element[x + 3 + ((y + 0) * mat.Size.x)] * mults[1]
				         - mat.Element[x + 4 + ((y + 0) * mat.Size.x)] * mults[0];

				float x3_y1_ = mat.Element[x + 3 + ((y + 4) * mat.Size.x)] * diag[0]
				             + mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 1 + ((y + 4) * mat.Size.x)] * diag[2]
				             + mat.Element[x + 0 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 0 + ((y + 3) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 1 + ((y + 0) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 3 + ((y + 0) * mat.Size.x)] * diag[2]
				             - mat.Element[x + 4 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 4 + ((y + 1) * mat.Size.x)] * diag[0];

				float x2_y0_ = mat.Element[x + 2 + ((y + 4) * mat.Size.x)] * unDiag[0]
				             + mat.Element[x + 1 + ((y + 4) * mat.Size.x)] * unDiag[1]
				             + mat.Element[x + 0 + ((y + 4) * mat.Size.x)] * unDiag[2]
				             + mat.Element[x + 0 + ((y + 3) * mat.Size.x)] * unDiag[1]
				             + mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * unDiag[0]
				             - mat.Element[x + 2 + ((y + 0) * mat.Size.x)] * unDiag[0]
				             - mat.Element[x + 3 + ((y + 0) * mat.Size.x)] * unDiag[1]
				             - mat.Element[x + 4 + ((y + 0) * mat.Size.x)] * unDiag[2]
				             - mat.Element[x + 4 + ((y + 1) * mat.Size.x)] * unDiag[1]
				             - mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * unDiag[0];

				float x1_y1_ = mat.Element[x + 1 + ((y + 4) * mat.Size.x)] * diag[0]
				             + mat.Element[x + 0 + ((y + 4) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 0 + ((y + 3) * mat.Size.x)] * diag[2]
				             + mat.Element[x + 0 + ((y + 2) * mat.Size.x)] * diag[1]
				             + mat.Element[x + 0 + ((y + 1) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 3 + ((y + 0) * mat.Size.x)] * diag[0]
				             - mat.Element[x + 4 + ((y + 0) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 4 + ((y + 1) * mat.Size.x)] * diag[2]
				             - mat.Element[x + 4 + ((y + 2) * mat.Size.x)] * diag[1]
				             - mat.Element[x + 4 + ((y + 3) * mat.Size.x)] * diag[0];
				float[] tem = new[]
							  {
								  MathF.Abs(x_), MathF.Abs(x1_y3_), MathF.Abs(x2_y4_), MathF.Abs(x3_y3_),
								  MathF.Abs(y_), MathF.Abs(x3_y1_), MathF.Abs(x2_y0_), MathF.Abs(x1_y1_)
							  };
				// The largest of the eight magnitudes wins. Its angle is 0, 26.565, 45, 63.435,
				// 90, 116.565, 135 or 153.435 degrees, with 180 added when the winning sum is 0 or
				// negative. A uniform window makes all eight sums 0, so the strength is 0 and the
				// angle is one of the 180-plus values.
				int maxIndex = tem.MaxIndex();
				pixelC[i] = tem[maxIndex];

				switch (maxIndex)
				{
					case 0:
						pixelDir[i] = x_ > 0 ? 0 : 180;
						break;
					case 1:
						pixelDir[i] = x1_y3_ > 0 ? 26.565F : 206.565F;
						break;
					case 2:
						pixelDir[i] = x2_y4_ > 0 ? 45 : 225;
						break;
					case 3:
						pixelDir[i] = x3_y3_ > 0 ? 63.435F : 243.435F;
						break;
					case 4:
						pixelDir[i] = y_ > 0 ? 90 : 270;
						break;
					case 5:
						pixelDir[i] = x3_y1_ > 0 ? 116.565F : 296.565F;
						break;
					case 6:
						pixelDir[i] = x2_y0_ > 0 ? 135 : 315;
						break;
					case 7:
						pixelDir[i] = x1_y1_ > 0 ? 153.435F : 333.435F;
						break;
				}

				// Divides by the 25-cell mean plus 1; a window averaging 0.5 divides the strength
				// by 1.5.
				pixelC[i] /= (tol / 25) + 1;
			});
			return (mat_.Map(0, 1, 10), mDire);
		}

		public static (Matrix gradient, Matrix direction) calrarexIdentifyEdgeGradient45(this Matrix mat,
																					int conSizeLevel = 2)
		{
			// 坐标系 +---> x
			//       |
			//       |  A # # B # # C
			//       |  # # # # # # #
			//       |  # # # # # # #
			//       |  D # # E # # F
			//       |  # # # # # # #
			//       |  # # # # # # #
			//       |  G # # H # # I
			//       v
			//       y
			// 从左往右，从上往下，从0开始标 x，y，使用3x3矩阵识别梯度并映射到8个方向区间中的1个
			// '#' 表示中间会有0-conSizeLevel个像素
			// 计算梯度图，梯度图各个像素点的梯度方向为原灰度图中以此像素点为中心的矩阵的主导梯度方向
			int conSize = 4 * conSizeLevel + 1;//卷积核尺寸

			// conSize is 4 × conSizeLevel + 1: 9 for the default level 2 and 5 for level 1. The
			// output shrinks by conSize - 1 in each direction. Every cell read sits at a multiple
			// of conSizeLevel from the window corner.
			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			Matrix mDire = new Matrix(mat_.Size);
			float[] pixelDir = mDire.Element;
			int convolutionWidth = mat_.Size.x;

			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (i) =>
			{
				int x = i % convolutionWidth;
				int y = i / convolutionWidth;

				// tol sums all conSize × conSize cells, and a zero sum returns early as in the
				// other detectors.
				float tol = 0;//为白色通道之和
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0)
				{
					return;
				}

				float diag12 = 1.4142135F;//斜边长度
				float hor23 = 1.118034F;//直角边长度

				// Each series sums three border points on one side with weights 1, 1.5, 1 and
				// subtracts three on the opposite side, in units of conSizeLevel. series_AD takes
				// column 4 at rows 1 to 3 against column 0 at rows 3 to 1.
				float series_AD = mat.Element[x + 4 * conSizeLevel + ((y + conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + 4 * conSizeLevel + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + 4 * conSizeLevel + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1.5F
				                - mat.Element[x + 0 + ((y + conSizeLevel) * mat.Size.x)] * 1;

				// series_GB, series_BC, series_CF and series_FI move the positive trio from
				// (4,2)-(4,4) round the lower-right corner to (3,4)-(1,4), with the negative trio
				// mirrored through the centre. The last three carry on along the bottom edge and
				// up the left edge.
				float series_GB = mat.Element[x + 4 * conSizeLevel + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + 4 * conSizeLevel + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + 4 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + ((y + conSizeLevel) * mat.Size.x)] * 1.5F
				                - mat.Element[x + 0 + (y * mat.Size.x)] * 1;

				// A trio centred on a corner, (4,4) or (0,4), is divided by diag12. One centred
				// between a corner and an edge midpoint is divided by hor23. Trios centred on an
				// edge midpoint are left as they are.
				series_GB /= hor23;

				float series_BC = mat.Element[x + 4 * conSizeLevel + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + 4 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + 3 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + ((y + conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + (y * mat.Size.x)] * 1.5F
				                - mat.Element[x + conSizeLevel + (y * mat.Size.x)] * 1;

				series_BC /= diag12;

				float series_CF = mat.Element[x + 4 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + 3 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + 2 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 0 + (y * mat.Size.x)] * 1
				                - mat.Element[x + conSizeLevel + (y * mat.Size.x)] * 1.5F
				                - mat.Element[x + 2 * conSizeLevel + (y * mat.Size.x)] * 1;
				series_CF /= (float)hor23;

				float series_FI = mat.Element[x + 3 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + 2 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + conSizeLevel + (y * mat.Size.x)] * 1
				                - mat.Element[x + 2 * conSizeLevel + (y * mat.Size.x)] * 1.5F
				                - mat.Element[x + 3 * conSizeLevel + (y * mat.Size.x)] * 1;

				float series_EH = mat.Element[x + 2 * conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 2 * conSizeLevel + (y * mat.Size.x)] * 1
				                - mat.Element[x + 3 * conSizeLevel + (y * mat.Size.x)] * 1.5F
				                - mat.Element[x + 4 * conSizeLevel + (y * mat.Size.x)] * 1;
				series_EH /= hor23;

				float series_IH = mat.Element[x + conSizeLevel + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 3 * conSizeLevel + (y * mat.Size.x)] * 1
				                - mat.Element[x + 4 * conSizeLevel + (y * mat.Size.x)] * 1.5F
				                - mat.Element[x + 4 * conSizeLevel + ((y + conSizeLevel) * mat.Size.x)] * 1;
				series_IH /= diag12;

				float series_HG = mat.Element[x + ((y + 4 * conSizeLevel) * mat.Size.x)] * 1
				                + mat.Element[x + ((y + 3 * conSizeLevel) * mat.Size.x)] * 1.5F
				                + mat.Element[x + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1
				                - mat.Element[x + 4 * conSizeLevel + (y * mat.Size.x)] * 1
				                - mat.Element[x + 4 * conSizeLevel + ((y + conSizeLevel) * mat.Size.x)] * 1.5F
				                - mat.Element[x + 4 * conSizeLevel + ((y + 2 * conSizeLevel) * mat.Size.x)] * 1;
				series_HG /= (float)hor23;

				float[] tem = new[]
				{
					MathF.Abs(series_AD), MathF.Abs(series_GB), MathF.Abs(series_BC), MathF.Abs(series_CF),
					MathF.Abs(series_FI), MathF.Abs(series_EH), MathF.Abs(series_IH), MathF.Abs(series_HG)
				};
				// Angles follow the same eight-step table as calrarexIdentifyEdge55GradientFull.
				int maxIndex = tem.MaxIndex();
				pixelC[i] = tem[maxIndex];

				switch (maxIndex)
				{
					case 0:
						pixelDir[i] = series_AD > 0 ? 0 : 180;
						break;
					case 1:
						pixelDir[i] = series_GB > 0 ? 26.565F : 206.565F;
						break;
					case 2:
						pixelDir[i] = series_BC > 0 ? 45 : 225;
						break;
					case 3:
						pixelDir[i] = series_CF > 0 ? 63.435F : 243.435F;
						break;
					case 4:
						pixelDir[i] = series_FI > 0 ? 90 : 270;
						break;
					case 5:
						pixelDir[i] = series_EH > 0 ? 116.565F : 296.565F;
						break;
					case 6:
						pixelDir[i] = series_IH > 0 ? 135 : 315;
						break;
					case 7:
						pixelDir[i] = series_HG > 0 ? 153.435F : 333.435F;
						break;
				}

				// The divisor is tol / 25 + 1 for every conSizeLevel. At level 2, tol covers 81
				// cells, so a window averaging 0.5 has tol 40.5 and a divisor of 2.62.
				pixelC[i] /= (tol / 25) + 1;
			});
			return (mat_.Map(0, 1, 10), mDire);
		}

		public static (Matrix gradient, Matrix direction) calrarexIdentifyEdgeGradientAny(this Matrix mat, int conSize = 7)
		{
			// 坐标系 +---> x
			//       |
			//       |  A # # # B
			//       |  #   #   #
			//       |  #     #  #
			//       |  #       #
			//       |  #     #  #
			//       |  #   #   #
			//       |  C # # # D
			//       v
			//       y
			//
			// 从左往右，从上往下，从0开始标 x，y，使用5*5矩阵识别梯度并映射到7个方向上
			// '#' 表示中间会有0-conSizeLevel个像素
			// 计算梯度图，梯度图各个像素点的梯度方向为原灰度图中以此像素点为中心的矩阵的主导梯度方向

			var mSize = mat.Size;
			Matrix mat_ = new Matrix(new Vector<int>(mSize.x - (conSize - 1), mSize.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			var tempDire = new Matrix(mat_.Size);
			float[] pixelDir = tempDire.Element;
			int convolutionWidth = mat_.Size.x;
			// sampleCount is 2 × conSize - 6: eight for the default 7 and four for 5. conSize must
			// be at least 4 so that series[0] exists in the loop below.
			int sampleCount = conSize + conSize - 6;
			(Vector, Vector)[] samples = new (Vector, Vector)[sampleCount];
			int[] angles = new int[sampleCount];
			float[] scales = new float[sampleCount];

			#region 根据大小生成采样坐标

			int sampleLength = conSize - 2;
			int sampleWidth = (conSize - 1) / 2;
			{
				int A_X, A_Y;
				for (int i = 0; i < samples.Length; i++)
				{
					// For conSize 7 the (u, d) pairs come out as ((5,3),(1,3)), ((5,4),(1,2)),
					// ((5,5),(1,1)), ((4,5),(2,1)), ((3,5),(3,1)), ((2,5),(4,1)), ((1,5),(5,1)),
					// ((1,4),(5,2)). u runs round the lower-right half of the window, and d is its
					// mirror through the centre (3,3).
					A_X = conSize - sampleLength - 1;
					A_Y = conSize - sampleWidth - 1;
					samples[i] = (new Vector(sampleLength, sampleWidth), new Vector(A_X, A_Y));
					// AB runs from d to u; scales[i] is its length and angles[i] its direction in
					// whole degrees. AB (4,0) gives 0, (4,4) gives 45, equal x gives 90, and
					// (-4,4) gives 180 + (-45) = 135.
					Vector AB = new Vector(sampleLength - A_X, sampleWidth - A_Y);
					scales[i] = AB.Length;
					if (sampleLength > A_X)
					{
						angles[i] = (int)(Math.Atan(AB.y / AB.x) * 180 / Math.PI);
					}
					else if (sampleLength < A_X)
					{
						angles[i] = 180 + (int)(Math.Atan(AB.y / AB.x) * 180 / Math.PI);
					}
					else
					{
						angles[i] = 90;
					}

					// sampleWidth grows until u reaches row conSize - 2, then sampleLength shrinks
					// until u reaches column 1, then sampleWidth shrinks again; this is what moves
					// u along the border.
					if (sampleLength == 1)
					{
						sampleWidth--;
					}
					else if (sampleWidth == conSize - 2)
					{
						sampleLength--;
					}
					else
					{
						sampleWidth++;
					}
				}
			} // 将samples中的值，从中心位置向x右下，y下，从上向下
			#endregion

			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, (computingIndex) =>
			{
				int x = computingIndex % convolutionWidth;
				int y = computingIndex / convolutionWidth;

				float tol = 0;//为白色通道之和
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0) // 根据卷积和为0时，则为全黑
				{
					return;
				}

				// From here on, tol holds the window mean rather than the sum.
				tol /= conSize * conSize;

				float[] series = new float[sampleCount];
				for (int i = 0; i < samples.Length; i++)
				{
					// 移动 1+1  y 是全部+1
					var u = samples[i].Item1;
					var d = samples[i].Item2;
					float valueU = 0, valueD = 0;
					// u and d each average a 3x3 block around their offset. The offsets stay
					// between 1 and conSize - 2, so the blocks stay inside the window.
					for (int j = -1; j <= 1; j++)
					{
						for (int k = -1; k <= 1; k++)
						{
							valueU += mat.Element[x + (int)u.x + j + ((y + (int)u.y + k) * mat.Size.x)];
							valueD += mat.Element[x + (int)d.x + j + ((y + (int)d.y + k) * mat.Size.x)];
						}
					}

					valueU /= 9;
					valueD /= 9;
					// This is the difference of the two block means divided by their distance;
					// means 0.8 and 0.2 four cells apart give 0.15.
					series[i] = (valueU - valueD) / scales[i];
				}

				int maxIndex = 0;
				// maxValue starts from the absolute value of series[0], so every entry is
				// compared by magnitude and pixelC is never negative.
				float maxValue = Math.Abs(series[0]);
				for (int i = 1; i < series.Length; i++)
				{
					float absValue = Math.Abs(series[i]);
					if (maxValue < absValue)
					{
						maxIndex = i;
						maxValue = absValue;
					}
				}

				// Strength is the largest magnitude divided by mean plus 1. The direction is
				// angles[maxIndex] when that series is positive and that angle plus 180 otherwise.
				// On ties the earlier index is kept, because the comparison above is strict.
				pixelC[computingIndex] = maxValue / (tol + 1);
				pixelDir[computingIndex] = series[maxIndex] > 0 ? angles[maxIndex] : angles[maxIndex] + 180;
			});
			return (mat_.Map(0, 1, 10), tempDire);
		}

		public static (Matrix gradient, Matrix direction) calrarexIdentifyEdgeGradientGroup(this Matrix mat,
																					int conSize = 5)
		{
			// 坐标系 +---> x
			//       |
			//       | A # # B
			//       | # # # #
			//       | # # # #
			//       | C # # D
			//       v
			//       y
			// 从左往右，从上往下，从0开始标 x，y，使用5*5矩阵识别梯度并映射到8个方向上
			// '#' 表示中间会有0-conSizeLevel个像素
			// 计算梯度图，梯度图各个像素点的梯度方向为原灰度图中以此像素点为中心的矩阵的主导梯度方向

			Matrix mat_ = new Matrix(new Vector<int>(mat.Size.x - (conSize - 1), mat.Size.y - (conSize - 1)));
			float[] pixelC = mat_.Element;
			var tempDire = new Matrix(mat_.Size);
			float[] pixelDir = tempDire.Element;
			int convolutionWidth = mat_.Size.x;
			// Parallel.For below runs dd once per output index; each call sums the conSize ×
			// conSize window into tol and returns early when it is 0.
			Action<int> dd = (computingIndex) =>
			{
				int x = computingIndex % convolutionWidth;
				int y = computingIndex / convolutionWidth;

				float tol = 0;//为白色通道之和
				for (int ic = 0; ic < conSize; ic++)
				{
					for (int ir = 0; ir < conSize; ir++)
					{
						float mele = mat.Element[x + ic + ((y + ir) * mat.Size.x)];
						tol += mele;
					}
				}

				if (tol == 0) // 根据卷积和为0时，则为全黑
				{
					return;
				}

				float diagX = 1 / (conSize - 3);
				float diagY = (conSize - 1) / 2;
				float diagXAvg = 0;
				int diag = 1;
				int diagP = (conSize - 1) / 2;
				int diagC = conSize - 1;
				int diagCC = diagC;
				int cp;
				for (; diag <= diagC; diag++)
				{
					cp = (diagCC - diag) * (diagCC - diag);
				}
			};
			System.Threading.Tasks.Parallel.For(0, mat_.Size.x * mat_.Size.y, dd);
			return (mat_.Map(0, 1, 10), tempDire);
		}

		/// <summary>
		/// 在一条单向不可变非整数直线 `固定start - 滑动end` 上，以gradient角度区域搜索出查找到的最大匹配长度
		/// 这个查找的值 必须大于等于 当前查找的最大值
		/// 这个查找的值还要与 gradient 完全匹配
		/// </summary>
		/// <param name="mat">灰度图像值的矩阵</param>
		/// <param name="dir">矩阵上每个位置对应的梯度方向</param>
		/// <param name="gradient">搜索角度</param>
		/// <param name="start">固定起点</param>
		/// <param name="end">滑动终点</param>
		/// <param name="range">搜索范围</param>
		/// <param name="reverseXY">是否将 x，y轴交换，使得查找结果在 start - end 的 y 轴余量上</param>
		/// <returns></returns>
		public static (global::zaldarel.Geometry2D.Float.Vector, float) CALRAREXLineSegGradient(Matrix mat, Matrix dir,
		                                                                     float gradient,
		                                                                     global::zaldarel.Geometry2D.Float.Vector start,
		                                                                     global::zaldarel.Geometry2D.Float.Vector end,
		                                                                     (int, int) range,
		                                                                     bool reverseXY)
		{
			#region 确认遍历范围

			// Column bounds and the early return for start and end rounding to the same column
			// work as in the four-row lineSegGradient.
			int sx, ex;
			if (start.x < end.x)
			{
				sx = Mathf.RoundToInt(start.x) + 1;
				ex = Mathf.RoundToInt(end.x) + 1;
			}
			else
			{
				sx = Mathf.RoundToInt(start.x) - 1;
				ex = Mathf.RoundToInt(end.x) - 1;
			}

			// 当传入的点合二为一时，返回
			if (sx == ex)
			{
				return (new global::zaldarel.Geometry2D.Float.Vector(start.x, start.y), 0);
			}
			#endregion

			#region 遍历
			float xToYValue = end.x - start.x;
			float xToYRate = (end.y - start.y) / xToYValue;//计算斜率
			Func<float, float> xToY = (x) => ((x - start.x) * xToYRate) + start.y;// 简易函数 y = xToYRate * x, 使用时，将 x - start.x 或者 x + start.x 则可以实现跟随起始点移动
			int x0 = Mathf.RoundToInt(start.x);
			float bestValue = reverseXY ? mat[Mathf.RoundToInt(start.y), x0] : mat[x0, Mathf.RoundToInt(start.y)];//0轴的值

			// 遍历每个在x轴的坐标点
			foreach (int x in global::zaldarel.Extension.Range(sx, ex))
			{
				// Each step reads a block of range.Item1 rows by range.Item2 columns. The columns
				// are x, then the next ones toward end. Half the rows are counted down from
				// floor(yA) and half are counted up from ceil(yA).
				int[,] ret = new int[range.Item1, range.Item2];
				float[] val = new float[range.Item1 * range.Item2];
				float[] nums = new float[range.Item1 * range.Item2];
				for (int i = 0; i < range.Item2; i++)
				{
					int diffX = xToYValue > 0 ? x + i : x - i;
					float yA = xToY(diffX);
					// radix and radix2 place the two halves. With range (6, 2) and yA = 10.3, rows
					// 8, 9, 10 come from down4 and rows 11, 12, 13 from down2. For a whole yA of
					// 10 the rows are 8, 9, 10, 10, 11, 12.
					int radix = (range.Item1 / 2 - 1);
					int radix2 = (range.Item1 / 2);
					int down4 = Mathf.FloorToInt(yA);
					int down2 = Mathf.CeilToInt(yA);
					for (int ix = 0; ix < (range.Item1 / 2); ix++)
					{
						if (reverseXY)
						{
							ret[ix, i] = mat.Index(down4 + ix - radix, diffX);
						}
						else
						{
							ret[ix, i] = mat.Index(diffX, down4 + ix - radix);
						}

						// val holds directions and nums holds strengths, both flattened as ix + i
						// × range.Item1, so each cell of the block has its own slot.
						val[ix + (i * range.Item1)] = dir.Element[ret[ix, i]];
						nums[ix + (i * range.Item1)] = mat.Element[ret[ix, i]];
					}

					for (int ix = range.Item1 / 2; ix < range.Item1; ix++)
					{
						if (reverseXY)
						{
							ret[ix, i] = mat.Index(down2 + ix - radix2, diffX);
						}
						else
						{
							ret[ix, i] = mat.Index(diffX, down2 + ix - radix2);
						}

						val[ix + (i * range.Item1)] = dir.Element[ret[ix, i]];
						nums[ix + (i * range.Item1)] = mat.Element[ret[ix, i]];
					}
				}

				// value is the strongest cell in the whole block, taken before the direction test.
				float value = nums.Max();
				int sameNumber = 60 / 2;//30度
				bool breaker = true;
				// The step is accepted as soon as one direction in the block lies within 30
				// degrees of gradient, using the same ±360 wrap as before. If none does, the walk
				// stops and this x is not counted.
				foreach (var item in val)
				{
					if ((MathF.Abs(item - gradient) <= sameNumber)
					 || (MathF.Abs(item - 360 - gradient) <= sameNumber)
					 || (MathF.Abs(item + 360 - gradient) <= sameNumber))
					{
						breaker = false;
						break;
					}
				}

				if (breaker)
				{
					break;
				}

				// x0 advances only on accepted steps, so the look-ahead columns past x never move
				// the returned point; they only feed value.
				x0 = x;
				bestValue += value;
			}

			return (new global::zaldarel.Geometry2D.Float.Vector(x0, xToY(x0)), bestValue);
			#endregion
		}
	}
}
