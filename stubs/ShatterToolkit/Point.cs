// Stand-in for the Shatter Toolkit's Point (ShatterToolkit): a hull vertex; Edge (ShatterToolkit/JobComponents.cs)
// reads its position.
using UnityEngine;

namespace ShatterToolkit
{
    public class Point
    {
        public Vector3 position;
    }
}
