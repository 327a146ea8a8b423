// Stand-in for the Unity engine's Physics (UnityEngine): the gravity setting and geometric queries (rays, lines, spheres)
// against the colliders of active objects in the layers asked for, and trigger contacts: after each FixedUpdate, two
// colliders that overlap, one of them a trigger and one of them on a Rigidbody (on its object or a parent), send
// OnTriggerEnter (the first step they touch) and OnTriggerExit (the first step they don't) to both their objects, each
// given the other collider. There is no other simulation: nothing moves by itself. Triggers are hit as Unity's
// default query setting does; the "Ignore Raycast" layer is left out of the default mask. Queries see the colliders that
// existed at the last sync: the first query of each frame, SyncTransforms, or every query with autoSyncTransforms.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;

        // The project's setting, which a new run of the player starts with (EngineHost.Reset); a game may change it.
        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get; set; } = DefaultGravity;

        private static Collider[] s_Colliders = new Collider[0];
        private static int s_SyncedFrame = -1;

        public static bool autoSyncTransforms { get; set; }

        public static void SyncTransforms()
        {
            s_Colliders = Object.FindObjectsOfType<Collider>();
            s_SyncedFrame = Time.frameCount;
        }

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            if (autoSyncTransforms || s_SyncedFrame != Time.frameCount)
            {
                SyncTransforms();
            }
            foreach (Collider collider in s_Colliders)
            {
                if (collider != null && collider.isQueryable && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    yield return collider;
                }
            }
        }

        // Every hit within maxDistance, in no particular order.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders(layerMask))
            {
                if (collider.Raycast(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = collider });
                }
            }
            return hits.ToArray();
        }

        // The nearest hit within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude);
        }

        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        // The trigger contacts of one physics step.
        internal static void Step()
        {
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            List<Collider> colliders = new List<Collider>(Object.FindObjectsOfType<Collider>()).FindAll(c => c.isQueryable);
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.GetComponentInParent<Rigidbody>(), bodyB = b.GetComponentInParent<Rigidbody>();
                    if ((a.isTrigger || b.isTrigger) && (bodyA != null || bodyB != null) && (bodyA == null || bodyA != bodyB) && Touch(a, b))
                    {
                        touching.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in touching)
            {
                if (!s_Touching.Contains((a, b))) Contact("OnTriggerEnter", a, b);
            }
            foreach ((Collider a, Collider b) in s_Touching)
            {
                if (!touching.Contains((a, b)) && a != null && b != null) Contact("OnTriggerExit", a, b);
            }
            s_Touching = touching;
        }

        // Whether two convex shapes share a point: a point of a taken to b, back to a, and so on, meets itself.
        private static bool Touch(Collider a, Collider b)
        {
            Vector3 p = a.ClosestPoint(b.transform.position);
            for (int k = 0; k < 8; k++)
            {
                Vector3 q = b.ClosestPoint(p);
                if ((q - p).sqrMagnitude < 1e-8f) return true;
                p = a.ClosestPoint(q);
            }
            return (b.ClosestPoint(p) - p).sqrMagnitude < 1e-6f;
        }

        private static void Contact(string message, Collider a, Collider b)
        {
            foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            {
                if (self == null || other == null) continue;
                self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = self.GetComponentInParent<Rigidbody>();
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The colliders that reach within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Colliders(layerMask))
            {
                if ((collider.ClosestPoint(position) - position).magnitude <= radius)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }
    }
}
