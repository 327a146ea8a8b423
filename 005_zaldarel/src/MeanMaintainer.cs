namespace zaldarel
{
    /// <summary>
    /// Running mean of the added values; T is a number or a Geometry.Vector.
    /// </summary>
    public class MeanMaintainer<T>
    {
        public int Count;
        public T Mean;
        public void Add(T x)
        {
            Count++;
            Mean = Mean.Plus(x.Minus(Mean).Multiply(1d / Count));
        }
    }
}
