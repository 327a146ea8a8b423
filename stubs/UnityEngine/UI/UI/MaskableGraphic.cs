// Stand-in for uGUI's MaskableGraphic (UnityEngine.UI): the base of the graphics a Mask can clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
