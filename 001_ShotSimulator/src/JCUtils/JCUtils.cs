// Named by `using` lines only.
namespace JCUtils
{
}
