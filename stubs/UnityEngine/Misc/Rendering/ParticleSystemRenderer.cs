// Stand-in for the Unity engine's ParticleSystemRenderer (UnityEngine): draws a particle system; holds the particle size
// limits, as fractions of the view's size.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        [field: SerializeField]
        public float minParticleSize { get; set; }

        [field: SerializeField]
        public float maxParticleSize { get; set; } = 0.5f;
    }
}
