// Stand-in for the Shatter Toolkit's ColorMapper (ShatterToolkit): the base of the components that give cut
// faces their vertex colours. No mesh is cut here, so it maps nothing.
using UnityEngine;

namespace ShatterToolkit
{
    public abstract class ColorMapper : MonoBehaviour
    {
    }
}
