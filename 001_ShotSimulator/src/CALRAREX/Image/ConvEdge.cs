namespace CALRAREX.Image
{
	/// <summary>
	/// One convolution window of a grey image: the variance of the pixels in a square of
	/// kernelSize around the centre, read every step pixels. Edges show as high variance;
	/// pixels outside the image read as 0.
	/// </summary>
	public class ConvEdge
	{
		public readonly float Variance;

		public ConvEdge(ImgProcessGray img, (int x, int y) centre, int kernelSize, int step)
		{
			int half = kernelSize / 2;
			float sum = 0, squareSum = 0;
			int count = 0;
			for (int i = -half; i <= half; i += step)
			{
				for (int j = -half; j <= half; j += step)
				{
					float v = img[centre.x + i, centre.y + j];
					sum += v;
					squareSum += v * v;
					count++;
				}
			}
			float mean = sum / count;
			Variance = squareSum / count - mean * mean;
		}
	}
}
