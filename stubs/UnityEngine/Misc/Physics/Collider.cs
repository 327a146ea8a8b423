// Stand-in for the Unity engine's Collider (UnityEngine): the shape of an object that rays and overlaps test against. There
// is no physics engine: nothing collides by itself, but Physics' queries hit the enabled colliders of active objects.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;

        [field: SerializeField]
        public bool isTrigger { get; set; }

        internal bool isQueryable
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // The largest of the object's scales, which a radius grows by.
        internal float radiusScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        // The point of the collider nearest to position; position itself when it is inside.
        public abstract Vector3 ClosestPoint(Vector3 position);

        // The distance along the ray to where it enters the collider, and the surface normal there.
        internal abstract bool Raycast(Ray ray, out float distance, out Vector3 normal);

        // Where a ray first meets a sphere; a ray starting inside meets it at once.
        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction);
            float c = Vector3.Dot(oc, oc) - radius * radius;
            distance = 0f;
            normal = Vector3.zero;
            if (c <= 0f)
            {
                normal = -ray.direction;
                return true;
            }
            float discriminant = b * b - c;
            if (b > 0f || discriminant < 0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(discriminant);
            normal = (ray.GetPoint(distance) - center).normalized;
            return true;
        }
    }
}
