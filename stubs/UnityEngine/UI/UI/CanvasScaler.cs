// Stand-in for uGUI's CanvasScaler (UnityEngine.UI): holds the scaling settings and each frame hands its scale factor to the canvas.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [field: SerializeField]
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        [field: SerializeField]
        public float matchWidthOrHeight { get; set; }

        [field: SerializeField]
        public float scaleFactor { get; set; } = 1f;

        protected virtual void Update()
        {
            GetComponent<Canvas>().scaleFactor = scaleFactor;
        }
    }
}
