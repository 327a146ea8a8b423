// Stand-in for the Unity engine's MaterialPropertyType (UnityEngine): the kinds of a material's properties that
// Material.GetPropertyNames lists.
namespace UnityEngine
{
    public enum MaterialPropertyType
    {
        Float,
        Int,
        Vector
    }
}
