// Named by `using` lines only.
namespace JC.UGUI
{
}
