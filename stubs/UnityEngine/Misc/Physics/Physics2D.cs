// Stand-in for the Unity engine's Physics2D (UnityEngine): point queries against the enabled 2D colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && collider.OverlapPoint(point))
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }
    }
}
