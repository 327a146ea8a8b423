// Stand-in for the Unity engine's Collision (UnityEngine): what an OnCollision message tells: the other collider, the
// contact points and the relative velocity.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }

        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];

        public Vector3 relativeVelocity { get; internal set; }
    }
}
