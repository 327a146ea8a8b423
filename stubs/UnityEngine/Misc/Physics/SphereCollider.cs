// Stand-in for the Unity engine's SphereCollider (UnityEngine): a sphere of radius (scaled by the object's largest scale)
// around center, in the object's local space.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; } = Vector3.zero;

        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        private Vector3 worldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 offset = position - worldCenter;
            float r = radius * radiusScale;
            return offset.magnitude <= r ? position : worldCenter + offset.normalized * r;
        }

        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            return RaySphere(ray, worldCenter, radius * radiusScale, out distance, out normal);
        }
    }
}
