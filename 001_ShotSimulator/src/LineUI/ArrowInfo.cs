/*
 * Mutable holder that pairs a 2D position with a 2D direction, both set in the constructor.
 */
using UnityEngine;

namespace LineUI
{
    public class ArrowInfo
    {
        public Vector2 Position { get; set; }
        public Vector2 Direction { get; set; }

        public ArrowInfo(Vector2 position, Vector2 direction)
        {
            Position = position;
            Direction = direction;
        }
    }    
}
