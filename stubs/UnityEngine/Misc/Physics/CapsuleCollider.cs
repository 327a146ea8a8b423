// Stand-in for the Unity engine's CapsuleCollider (UnityEngine): a capsule of radius and height around center, its axis
// along the object's local X, Y or Z (direction 0, 1 or 2), in the object's local space.
namespace UnityEngine
{
    /// <summary>
    /// Answers ClosestPoint and Raycast from the capsule's core segment, whose ends are the centres
    /// of the two end spheres, with the surface lying one world radius away from it.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; } = Vector3.zero;

        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        [field: SerializeField]
        public float height { get; set; } = 2f;

        [field: SerializeField]
        public int direction { get; set; } = 1;

        private float worldRadius
        {
            // The radius grows by the largest of all three scales, the one along the axis
            // included; Unity takes only the two scales across the capsule's axis.
            get { return radius * radiusScale; }
        }

        // The ends of the capsule's core segment, in world space.
        private void Segment(out Vector3 a, out Vector3 b)
        {
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            Vector3 scale = transform.lossyScale;
            float axisScale = Mathf.Abs(direction == 0 ? scale.x : direction == 2 ? scale.z : scale.y);
            float half = Mathf.Max(0f, height * axisScale * 0.5f - worldRadius);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = (transform.rotation * axis).normalized * half;
            a = c - d;
            b = c + d;
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float length = Vector3.Dot(ab, ab);
            float t = length > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / length) : 0f;
            return a + ab * t;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Segment(out Vector3 a, out Vector3 b);
            Vector3 core = ClosestOnSegment(a, b, position);
            Vector3 offset = position - core;
            return offset.magnitude <= worldRadius ? position : core + offset.normalized * worldRadius;
        }

        // The nearest of the hits on the two end spheres and on the cylinder between them.
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b);
            float r = worldRadius;
            bool hit = false;
            distance = float.MaxValue;
            normal = Vector3.zero;
            foreach (Vector3 end in new[] { a, b })
            {
                if (RaySphere(ray, end, r, out float d, out Vector3 n) && d < distance)
                {
                    hit = true;
                    distance = d;
                    normal = n;
                }
            }
            Vector3 axis = b - a;
            float length = axis.magnitude;
            if (length > 0f)
            {
                axis /= length;
                Vector3 oc = ray.origin - a;
                Vector3 dPerp = ray.direction - axis * Vector3.Dot(ray.direction, axis);
                Vector3 oPerp = oc - axis * Vector3.Dot(oc, axis);
                float qa = Vector3.Dot(dPerp, dPerp);
                float qb = 2f * Vector3.Dot(dPerp, oPerp);
                float qc = Vector3.Dot(oPerp, oPerp) - r * r;
                float discriminant = qb * qb - 4f * qa * qc;
                if (qa > 0f && discriminant >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(discriminant)) / (2f * qa);
                    float along = Vector3.Dot(oc + ray.direction * t, axis);
                    if (t >= 0f && along >= 0f && along <= length && t < distance)
                    {
                        hit = true;
                        distance = t;
                        normal = (ray.GetPoint(t) - (a + axis * along)).normalized;
                    }
                }
            }
            return hit;
        }
    }
}
