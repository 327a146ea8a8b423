// Only using lines name this namespace (HomeFrameView.cs).
namespace BlurEffect
{
}
