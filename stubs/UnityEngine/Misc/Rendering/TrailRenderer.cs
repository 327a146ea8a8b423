// Stand-in for the Unity engine's TrailRenderer (UnityEngine): a trail behind a moving object; holds how long it lasts.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        // Seconds a point of the trail lasts.
        [field: SerializeField]
        public float time { get; set; } = 5f;
    }
}
