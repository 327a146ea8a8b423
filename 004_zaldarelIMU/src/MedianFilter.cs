/*
 * Keeps recent samples in a sorted queue and, once more than MaxCount are held, accepts a new
 * sample only if it lies strictly within a band around their median.
 */
using zaldarel.Num;
using System;

namespace zaldarel.IMU
{
	public class MedianFilter<T> where T : IComparable<T>
	{
		/// <summary>
		/// 无论是否采纳结果，本体都会被替换
		/// </summary>
		public SortedQueue<T> SortedQueue;
		public int MaxCount;
		public double ThresholdRate;
		public MedianFilter(int MaxCount, double ThresholdRate = 2)
		{
			if (ThresholdRate < 1)
				throw new Exception($"zaldarel MedianFilter ThresholdRate Cannot Less Than 1");
			SortedQueue = new SortedQueue<T>();
			this.MaxCount = MaxCount;
			this.ThresholdRate = ThresholdRate;
		}
		/// <summary>
		/// 将item替换序列中最老的，如果序列满了，再进行阈值比较并返回
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Enqueue(T item)
		{
			SortedQueue.Enqueue(item);
			// The median is read after inserting item, so it includes the new sample.
			var center = SortedQueue[SortedQueue.Count >> 1];
			// Before the window overflows, nothing is judged and false is returned.
			if (SortedQueue.Count > MaxCount)
				SortedQueue.Dequeue();
			else
				return false;
			// With rate 2 and median 10, only items strictly between 5 and 20 pass.
			return
				item.CompareTo(center.Multiply(ThresholdRate)) < 0
				&& item.CompareTo(center.Multiply(1 / ThresholdRate)) > 0;
		}
	}
}
