// Stand-in for the Unity engine's CanvasGroup (UnityEngine): alpha and pointer blocking for a UI subtree.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [field: SerializeField]
        public float alpha { get; set; } = 1f;

        // When false, the graphics under this group let the pointer through.
        [field: SerializeField]
        public bool blocksRaycasts { get; set; } = true;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }
}
