// Stand-in for the Unity engine's ParticleSystem (UnityEngine): whether the effect emits, whether it has particles and how
// long it lasts, as plain state; no particle is simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            // Seconds one cycle of the effect lasts.
            public float duration
            {
                get { return m_System.m_Duration; }
            }
        }

        [SerializeField] private float m_Duration = 5f;

        internal bool emitting { get; private set; }

        internal bool hasParticles { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            emitting = true;
            hasParticles = true;
        }

        // Emission stops; the particles already out remain.
        public void Stop()
        {
            emitting = false;
        }

        public void Clear()
        {
            hasParticles = false;
        }
    }
}
