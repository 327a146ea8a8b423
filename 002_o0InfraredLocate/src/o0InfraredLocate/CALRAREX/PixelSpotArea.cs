using System.Collections.Generic;
using UnityEngine;

namespace o0InfraredLocate.CALRAREX
{
    /// <summary>
    /// A connected area of bright pixels in a camera frame: the candidate of an infrared spot.
    /// Pixels0 holds all its pixels, Pixels1 those on its edge.
    /// </summary>
    public class PixelSpotArea
    {
        public readonly List<Vector2> Pixels0 = new List<Vector2>();
        public readonly List<Vector2> Pixels1 = new List<Vector2>();
        private Vector2 weightedSum;
        private float weight;

        /// <summary>Radius of a disc with the area's pixel count.</summary>
        public float Radius => Mathf.Sqrt(Pixels0.Count / Mathf.PI);

        /// <summary>Brightness-weighted centre of the area, in pixels.</summary>
        public Vector2 Centre => weightedSum / weight;

        public void Add(int x, int y, float brightness, bool edge)
        {
            var pixel = new Vector2(x, y);
            Pixels0.Add(pixel);
            if (edge)
            {
                Pixels1.Add(pixel);
            }
            weightedSum += pixel * brightness;
            weight += brightness;
        }
    }
}
