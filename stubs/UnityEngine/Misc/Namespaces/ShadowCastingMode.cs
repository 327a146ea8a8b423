// Stand-in for the Unity engine's rendering types (UnityEngine.Rendering): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
