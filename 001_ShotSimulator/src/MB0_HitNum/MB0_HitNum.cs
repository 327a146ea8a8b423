// Only using lines name this namespace (HomeFrameView.cs).
namespace MB0_HitNum
{
}
