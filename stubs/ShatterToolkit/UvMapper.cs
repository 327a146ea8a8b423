// Stand-in for the Shatter Toolkit's UvMapper (ShatterToolkit): the base of the components that give cut faces
// their texture coordinates. No mesh is cut here, so it maps nothing.
using UnityEngine;

namespace ShatterToolkit
{
    public abstract class UvMapper : MonoBehaviour
    {
    }
}
