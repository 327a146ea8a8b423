// Stand-in for the Unity engine's Physics (UnityEngine): the gravity setting and geometric queries (rays, lines, spheres)
// against the colliders of active objects in the layers asked for. There is no simulation. Triggers are hit as Unity's
// default query setting does; the "Ignore Raycast" layer is left out of the default mask. Queries see the colliders that
// existed at the last sync: the first query of each frame, SyncTransforms, or every query with autoSyncTransforms.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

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
