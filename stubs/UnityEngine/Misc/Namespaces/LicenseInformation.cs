// Stand-in for the Unity engine's Windows Store types (UnityEngine.Windows): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.Windows
{
    public static class LicenseInformation { }
}
