// Only a using line names this namespace (HomeFrameView.cs).
namespace VelnoVel.LocalRestful
{
}
