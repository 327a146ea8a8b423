// Stand-in for the Unity engine's Gizmos (UnityEngine): editor drawings. There is no editor view: the wire spheres drawn
// are kept, with the colour they were drawn in.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        private static readonly List<KeyValuePair<Color, Vector4>> s_WireSpheres = new List<KeyValuePair<Color, Vector4>>();

        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            s_WireSpheres.Add(new KeyValuePair<Color, Vector4>(color, new Vector4(center.x, center.y, center.z, radius)));
        }
    }
}
