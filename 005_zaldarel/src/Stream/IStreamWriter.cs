/*
 * Declares a generic sink that takes values one at a time.
 */
namespace zaldarel.Stream
{
    public interface IStreamWriter<T>
    {
        void Write(T value);
    }
}
