namespace zaldarel
{
    /// <summary>
    /// Running population variance (Welford). Count is the weight of what has been seen: setting it to 0
    /// restarts, and holding it at n makes each new value weigh 1/(n+1).
    /// </summary>
    public class VarianceMaintainer<T>
    {
        public int Count;
        public T Mean, Variance;
        public void Add(T x)
        {
            Count++;
            var d = x.Minus(Mean);
            Mean = Mean.Plus(d.Multiply(1d / Count));
            Variance = Variance.Plus(d.Multiply(x.Minus(Mean)).Minus(Variance).Multiply(1d / Count));
        }
        public static implicit operator double(VarianceMaintainer<T> v) => v.Variance.To<T, double>();
    }
}
