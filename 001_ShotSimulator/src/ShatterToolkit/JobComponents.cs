/*
 * Provides a point-in-triangle test for 3D points, and an Edge type that joins two Point objects
 * and stores the vector between their positions.
 */
using UnityEngine;

namespace ShatterToolkit
{
    public static class Tools
    {
        public static bool IsPointInsideTriangle(
            ref Vector3 point,
            ref Vector3 triangle0,
            ref Vector3 triangle1,
            ref Vector3 triangle2
            )
        {
            // The normal follows the vertex winding; the overload below uses it to decide which
            // side counts as inside.
            Vector3 triangleNormal = Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0);
            return Tools.IsPointInsideTriangle(
                ref point,
                ref triangle0,
                ref triangle1,
                ref triangle2,
                ref triangleNormal
                );
        }

        public static bool IsPointInsideTriangle(
            ref Vector3 point,
            ref Vector3 triangle0,
            ref Vector3 triangle1,
            ref Vector3 triangle2,
            ref Vector3 triangleNormal
            )
        {
            // A zero cross product means the vertices are collinear or coincident, so such
            // triangles contain no point; this check ignores the passed normal.
            if (Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0) == Vector3.zero)
            {
                return false;
            }

            Vector3 s0 = triangle0 - point;
            Vector3 s1 = triangle1 - point;
            Vector3 s2 = triangle2 - point;

            // Each product is positive when the point is on the inner side of that edge, and zero
            // (the point lies on the edge) still passes. Height above the plane cancels out, so
            // what is tested is the point's projection. A normal opposite to the winding makes
            // interior points fail.
            if (Vector3.Dot(Vector3.Cross(s0, s1), triangleNormal) < 0.0f || Vector3.Dot(Vector3.Cross(s1, s2), triangleNormal) < 0.0f || Vector3.Dot(Vector3.Cross(s2, s0), triangleNormal) < 0.0f)
            {
                return false;
            }

            return true;
        }

    }

    public class Edge
    {

        public int index;
        public Point point0;
        public Point point1;
        public Vector3 line;

        public Edge(Point point0, Point point1)
        {
            this.point0 = point0;
            this.point1 = point1;
            // The line is computed once, from point0 to point1; index stays 0 until something
            // assigns it.
            this.line = point1.position - point0.position;
        }

    }

}
