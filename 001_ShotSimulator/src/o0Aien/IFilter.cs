/*
 * Generic filter contract that updates a value in place, by ref, from a measured value.
 */
namespace o0Aien
{
    public interface IFilter<T>
    {
        void Update(ref T value, T measuredValue);
    }
}
