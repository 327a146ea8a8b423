using System.Linq;

namespace o0.Num
{
    public static class Extension
    {
        /// <summary>Arithmetic mean of the values.</summary>
        public static float Mean(this float[] values) => values.Average();
    }
}
