using System;
using System.Collections.Generic;

namespace o0Project
{
    /// <summary>
    /// Variance of the last values given to Update, over a sliding window.
    /// </summary>
    public class Variance
    {
        private readonly int Window;
        private readonly Queue<double> Values = new Queue<double>();
        private double Sum;
        private double SquareSum;

        public Variance(int window)
        {
            Window = window;
        }

        /// <summary>
        /// Adds a value, drops the oldest once the window is full, and returns the variance of the
        /// values held. Example: 1, 2, 3 give 2/3.
        /// </summary>
        public double Update(double value)
        {
            Values.Enqueue(value);
            Sum += value;
            SquareSum += value * value;
            if (Values.Count > Window)
            {
                var old = Values.Dequeue();
                Sum -= old;
                SquareSum -= old * old;
            }
            var mean = Sum / Values.Count;
            // Rounding in the running sums can leave a tiny negative result for constant input.
            return Math.Max(SquareSum / Values.Count - mean * mean, 0);
        }
    }
}
