// Stand-in for the Shatter Toolkit's TargetUvMapper (ShatterToolkit.Helpers): the UvMapper that maps cut faces
// into one area of the texture. No mesh is cut here, so it maps nothing.
namespace ShatterToolkit.Helpers
{
    public class TargetUvMapper : UvMapper
    {
    }
}
