// Named by `using` lines only.
namespace o0NetLib
{
}
