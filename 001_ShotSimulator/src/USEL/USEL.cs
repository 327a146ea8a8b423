// Named by `using` lines only.
namespace USEL
{
}
