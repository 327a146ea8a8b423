// Stand-in for the Unity engine's ContactPoint (UnityEngine): one point where two colliders touch.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }

        public Vector3 normal { get; internal set; }

        public Collider thisCollider { get; internal set; }

        public Collider otherCollider { get; internal set; }
    }
}
